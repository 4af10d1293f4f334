// Stand-in for Unity UI's scroll view (UnityEngine.UI.ScrollRect): while a finger is held and moved, its content follows the finger vertically (a screen pixel a canvas unit); nothing else.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        float m_LastY;

        public RectTransform content { get; set; }

        void Update()
        {
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
                content.anchoredPosition += new Vector2(0, Input.mousePosition.y - m_LastY);
            m_LastY = Input.mousePosition.y;
        }
    }
}
