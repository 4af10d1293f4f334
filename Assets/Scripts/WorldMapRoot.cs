/*
 * Keeps this map root moving with a panel by setting its anchored position each frame from its
 * starting position and the panel's offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldMapRoot : MonoBehaviour
{
    private Vector2 m_RootPos;
    private RectTransform m_RectTransform;
    public RectTransform m_PanelRect;

    // Use this for initialization
    void Start()
    {
        m_RectTransform = GetComponent<RectTransform>();
        m_RootPos = m_RectTransform.anchoredPosition;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // This runs in LateUpdate, after Update has moved the panel this frame. Subtracting (0,
        // -959.9999) adds 959.9999 to y, so a panel at y = -960 puts the root 0.0001 below its
        // start.
        m_RectTransform.anchoredPosition = m_RootPos + m_PanelRect.anchoredPosition - new Vector2(0, -959.9999f);
    }
}
