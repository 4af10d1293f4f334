using UnityEngine;
using UnityEngine.UI;

public class UIMessageBox : MonoBehaviour {

	public Text		m_MessageText;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Sets the text before showing the popup.
	/// </summary>
	public void Show( string s )
	{
		m_MessageText.text = s;
		GetComponent<UIPopup>().Show();
	}

	public void Hide()
	{
		SoundManager.Instance.PlayButtonClick();
		GetComponent<UIPopup>().Hide();
	}


}
