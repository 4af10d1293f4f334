// Stand-in for Unity's renderers (UnityEngine.Renderer, SpriteRenderer, MeshRenderer, LineRenderer, ParticleSystem): components that hold their values and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        bool instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        // As in Unity, reading material gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material();
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = false; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// The body is empty. Unity draws the icon in the Scene view.
        /// </summary>
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
