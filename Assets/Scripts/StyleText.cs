/*
 * Copies the inspector text, font, colors and effect colors onto a child Text named TextContent
 * and its optional Shadow and Outline. Because of ExecuteInEditMode, Update reapplies everything
 * inside the editor on every frame, font size included. Outside the editor, values are applied
 * only at Start and in SetText, through Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class StyleText : MonoBehaviour {
    public  string  m_Text;
    public Font     m_Font;
    public int      m_Size;
    public int  m_ShadowSizeOffset;
    public Vector2  m_ShadowOffset;
    public Color    m_TextColor;
    public Color    m_ShadowColor;
    public Color    m_OutlineColor;

    Shadow          m_Shadow;
    Outline         m_Outline;
    Text            m_TextContent;

	// Use this for initialization
	void Start () 
    {
        // Requires a child called TextContent that has a Text component.
        m_TextContent = transform.Find("TextContent").GetComponent<Text>();
        m_Shadow = m_TextContent.GetComponent<Shadow>();
        m_Outline = m_TextContent.GetComponent<Outline>();
        Refresh();
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Application.isEditor is also true in play mode inside the editor, so inspector edits
        // show live there as well.
        if (Application.isEditor)
        {
            if (m_TextContent == null)
            {
                m_TextContent = transform.Find("TextContent").GetComponent<Text>();
            }
            if (m_TextContent != null)
            {
                // The effects are looked up again each frame, so adding or removing them in the
                // editor takes effect straight away.
                m_Shadow = m_TextContent.GetComponent<Shadow>();
                m_Outline = m_TextContent.GetComponent<Outline>();
            }
            //refesh
            m_TextContent.text = m_Text;
            m_TextContent.font = m_Font;
            m_TextContent.fontSize = m_Size;
            m_TextContent.color = m_TextColor;
            SetShadowColor(m_ShadowColor);
            SetOutlineColor(m_OutlineColor);
        }
        
	}

    public void Refresh()
    {
        if (m_TextContent == null)
        {
            m_TextContent = transform.Find("TextContent").GetComponent<Text>();
        }
            //refesh
        m_TextContent.text = m_Text;
        m_TextContent.font = m_Font;
        m_TextContent.color = m_TextColor;
        SetShadowColor(m_ShadowColor);
        SetOutlineColor(m_OutlineColor);
    }

    public void SetText(string text)
    {
		m_Text = text;
        Refresh();
    }

    /// <summary>
    /// Shadow and Outline are optional; when a component is absent, its color is ignored.
    /// </summary>
    public void SetShadowColor(Color c)
    {
        if(m_Shadow!=null)
        {
            m_Shadow.effectColor = c;
        }
    }

    public void SetOutlineColor(Color c)
    {
        if (m_Outline != null)
        {
            m_Outline.effectColor = c;
        }
    }
}
