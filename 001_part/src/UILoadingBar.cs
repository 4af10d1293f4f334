using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar kept for the loading scene; SetProgress currently does nothing.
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
	}
}
