using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar: SetProgress (0 to 100) slides m_ProgressImage from m_StartPos to m_EndPos.
/// </summary>
public class UILoadingBar : MonoBehaviour {

	public float 		m_StartPos;
	public float		m_EndPos;

	float			    m_Progress = 0;

	public RectTransform m_ProgressImage;

	public int startProgres= 0;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetProgress( float progress)
	{
		m_Progress = Mathf.Clamp(progress, 0, 100);
		m_ProgressImage.anchoredPosition = new Vector2(Mathf.Lerp(m_StartPos, m_EndPos, m_Progress / 100f), m_ProgressImage.anchoredPosition.y);
	}
}
