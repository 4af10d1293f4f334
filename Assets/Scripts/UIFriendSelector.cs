/*
 * One checkable friend entry in a selection list. SetInfo fills in the name and avatar, and
 * SetChecked or a click sets or toggles the check icon. GetFacebookID and IsSelected let the owner
 * gather the chosen IDs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Facebook.MiniJSON;


public class UIFriendSelector : MonoBehaviour {

	private string m_FacebookID;
	private string m_Name;
	
	public FriendAvatar m_FriendAvatar;
	
	public Text m_NameText;
	
	public Image m_Icon;
	
	private bool m_Selected;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetInfo(string name, string id)
	{
		m_Name = name;
		m_FacebookID = id;


		m_NameText.text = name;
		
		m_FriendAvatar.SetFacebookID(id);
	}
	
	public void SetChecked(bool check)
	{
		m_Selected = check;
		
		RefreshCheckIcon();
	}
	
	private void RefreshCheckIcon()
	{
		if (m_Selected)
		{
			m_Icon.gameObject.SetActive(true);
		}
		else
		{
			m_Icon.gameObject.SetActive(false);
		}
		
	}
	
	public void OnClick()
	{
		SoundManager.Instance.PlayButtonClick();
		
		// Toggling uses the same icon refresh as SetChecked, so the icon stays in step with
		// m_Selected.
		m_Selected = !m_Selected;
		RefreshCheckIcon();
	}
	
	public string GetFacebookID()
	{
		return m_FacebookID;
	}
	
	public bool IsSelected()
	{
		return m_Selected;
	}
}
