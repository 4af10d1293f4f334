// Stand-in for Unity UI's scroll view (UnityEngine.UI.ScrollRect): while a finger is held and moved, its content follows the finger vertically (a screen pixel a canvas unit); nothing else.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        bool m_Dragging;
        float m_LastY;

        public RectTransform content { get; set; }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
                m_Dragging = true;
            else if (m_Dragging && Input.GetMouseButton(0) && content != null)
                content.anchoredPosition += new Vector2(0, Input.mousePosition.y - m_LastY);
            else
                m_Dragging = false;
            m_LastY = Input.mousePosition.y;
        }
    }
}
