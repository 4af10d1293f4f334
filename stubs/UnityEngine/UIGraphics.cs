// Stand-in for Unity UI's graphics (UnityEngine.UI.Graphic, Text, Image, RawImage, Shadow, Outline): components that hold their values; nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string t = string.Empty;

        public string text { get => t; set => t = value ?? string.Empty; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }

    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }

        // The sprite's size in canvas units (100 pixels a unit in the canvas, as Unity's default).
        public void SetNativeSize()
        {
            if (sprite == null || rectTransform == null) return;
            float scale = 100f / sprite.pixelsPerUnit;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width * scale, sprite.rect.height * scale);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }
}
