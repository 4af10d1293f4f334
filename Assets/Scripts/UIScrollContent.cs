/*
 * Every frame lays out the content's children as a vertical list, deactivates those outside the
 * main camera's viewport and resizes the content to fit. Children in m_IgnoreList keep their
 * position and active state. In normal order the first child sits at startY and later ones follow
 * by m_SkipHeight entries, then m_ContentHeight; in reverse order the last child is on top with
 * uniform spacing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollContent : MonoBehaviour {

    RectTransform m_ScrollContent;
    public float m_ContentHeight;
    public float m_StartPosY;
    public float m_TopOffsetY;
    public float m_BottomOffsetY;
    public float[] m_SkipHeight;
    public List<GameObject> m_IgnoreList = new List<GameObject>();
    public bool IsReverse;
    // Use this for initialization
    void Start () {
        m_ScrollContent = GetComponent<RectTransform>();
        
    }
	
	// Update is called once per frame
	void Update () {
        float x = m_ScrollContent.sizeDelta.x;
        float y = m_ScrollContent.sizeDelta.y;
        int count = m_ScrollContent.childCount;
        
        float startY = -m_ContentHeight / 2 - m_StartPosY;
        int active = 0;
        float makeUpOffset = 0;
        if (!IsReverse) {
            for (int j = 0; j < count; j++) {
                Transform t = m_ScrollContent.GetChild(j);
                if (m_IgnoreList.Contains(t.gameObject)) continue;
                float offset = m_ContentHeight;
                // The gap follows the child index, ignored children included: m_SkipHeight {50}
                // and m_ContentHeight 100 put children 0, 1, 2 at startY, startY - 50 and startY -
                // 150.
                if (j < m_SkipHeight.Length + 1 && j > 0) {
                    offset = m_SkipHeight[j - 1];
                }
                else if (j == 0) {
                    offset = 0;
                }
                makeUpOffset += offset;
                t.localPosition = new Vector3(0, startY - makeUpOffset, 0);
                Vector3 pos = t.position;
                pos.z = Camera.main.transform.position.z;
                Vector2 viewPos = Camera.main.WorldToViewportPoint(pos);
                // Only the viewport y decides visibility, strictly between the bottom (0) and top
                // (1).
                if (viewPos.y < 1 && viewPos.y > 0) {
                    t.gameObject.SetActive(true);
                }
                else {
                    t.gameObject.SetActive(false);
                }
                active++;

            }
            m_ScrollContent.sizeDelta = new Vector2(x, makeUpOffset + m_StartPosY / 2 + m_ContentHeight);
        } else {
            
          
            active = 0;
            makeUpOffset = 0;
            for (int i = count - 1; i >= 0; i--) {
                Transform t = m_ScrollContent.GetChild(i);
                if (m_IgnoreList.Contains(t.gameObject)) continue;
                t.localPosition = new Vector3(0, startY - active * m_ContentHeight, 0);
                Vector3 pos = t.position;
                pos.z = Camera.main.transform.position.z;
                float topOffset = 1 + m_TopOffsetY;
                float bottomOffset = m_BottomOffsetY;
                Vector2 viewPos = Camera.main.WorldToViewportPoint(pos);
                // Reverse mode widens the visible band by m_TopOffsetY above and moves its lower
                // edge to m_BottomOffsetY.
                if (viewPos.y < topOffset && viewPos.y > bottomOffset) {
                    t.gameObject.SetActive(true);
                }
                else {
                    t.gameObject.SetActive(false);
                }
                active++;
            }
            m_ScrollContent.sizeDelta = new Vector2(x, m_ContentHeight * active + m_StartPosY / 2);
        }

        
    }

    public void AddIgnoreList(GameObject go) {
        if (!m_IgnoreList.Contains(go))
            m_IgnoreList.Add(go);
    }
}
