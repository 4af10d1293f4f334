/*
 * Drives a friend picker with two tabs: in-game friends, whose selection goes to
 * ProfileManager.AskLives, and invitable friends, whose selection goes to SendInvites. Each tab
 * has its own selector list, built from ProfileManager data in Start and rebuilt whenever the
 * matching load event fires; the listeners are removed in OnDestroy. Switching tabs shows one
 * panel, moves the check mark and selects every entry in that tab. ShowAsInvite and ShowAsAskLives
 * pick the tab and set the title and button label.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIPanelAsk : MonoBehaviour {

	public GameObject m_FriendPrefab;
	public RectTransform m_IngameRoot;
	public RectTransform m_InviteAbleRoot;
	public GameObject m_PanelInviteAble;
	public GameObject m_PanelIngame;

	public Image m_CheckIngame;
	public Image m_CheckInviteAble;
	
	public StyleText m_Title;
	public StyleText m_ButtonText;

	/// <summary>
	/// Selector components of the rows under m_InviteAbleRoot and m_IngameRoot. Each rebuild
	/// destroys their game objects and clears the list before refilling it.
	/// </summary>
	List<UIFriendSelector> m_InviteAbleList = new List<UIFriendSelector>();
	List<UIFriendSelector> m_IngameList = new List<UIFriendSelector>();

	// Use this for initialization
	void Start ()
	{
		CreateInGameFriendList();
		CreateInviteAbleFriendList();
		// Keeps the tab the panel was opened on (ShowAsAskLives runs before this on the first
		// opening), with every entry preselected.
		if (m_PanelIngame.activeSelf)
			OnIngameFriends();
		else
			OnAllFriends();

		// Listening starts only after both lists are built, so a load event raised before Start
		// does nothing here; the lists built above already read the current data.
		EventManager.StartListening("InvitableLoaded", OnInvitableLoaded);
		EventManager.StartListening("IngameFriendLoaded", OnIngameFriendLoaded);
	}

	void OnDestroy()
	{
		EventManager.StopListening("InvitableLoaded", OnInvitableLoaded);
		EventManager.StopListening("IngameFriendLoaded", OnIngameFriendLoaded);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnAsk()
	{
		SoundManager.Instance.PlayButtonClick();

		List<string> idList = new List<string>();
		// The tab is read from which panel is active, so the tab the player last picked decides
		// between asking for lives and sending invites. Only selected entries are sent, and an
		// empty id list is passed on as it is.
		if (m_PanelIngame.activeInHierarchy)
		{
			for (int i = 0; i < m_IngameList.Count; ++i)
			{
				if (m_IngameList[i].IsSelected())
				{
					idList.Add(m_IngameList[i].GetFacebookID());
				}
			}

			ProfileManager.Instance.AskLives(idList);
		}
		else
		{
			for (int i = 0; i < m_InviteAbleList.Count; ++i)
			{
				if (m_InviteAbleList[i].IsSelected())
				{
					idList.Add(m_InviteAbleList[i].GetFacebookID());
				}
			}

			ProfileManager.Instance.SendInvites(idList);
		}
	}

	public void OnIngameFriends()
	{
		SoundManager.Instance.PlayButtonClick();

		m_PanelInviteAble.SetActive(false);
		m_PanelIngame.SetActive(true);

		m_CheckIngame.gameObject.SetActive(true);
		m_CheckInviteAble.gameObject.SetActive(false);

		for (int i = 0; i < m_IngameList.Count; ++i)
			m_IngameList[i].SetChecked(true);
	}

	public void OnAllFriends()
	{
		SoundManager.Instance.PlayButtonClick();

		m_PanelInviteAble.SetActive(true);
		m_PanelIngame.SetActive(false);

		m_CheckIngame.gameObject.SetActive(false);
		m_CheckInviteAble.gameObject.SetActive(true);

		for (int i = 0; i < m_InviteAbleList.Count; ++i)
			m_InviteAbleList[i].SetChecked(true);
	}

	public void OnInvitableLoaded()
	{
		CreateInviteAbleFriendList();
	}

	public void OnIngameFriendLoaded()
	{
		CreateInGameFriendList();
	}

	void CreateInGameFriendList()
	{
		for (int i = 0; i < m_IngameList.Count; ++i)
		{
			Destroy(m_IngameList[i].gameObject);
		}
		
		m_IngameList.Clear();

		int friendNum = ProfileManager.Instance.GetFriendCount();
		for (int i = 0; i < friendNum; ++i)
		{
			Friend friend = ProfileManager.Instance.GetFriendByIndex(i);
			GameObject go = GameObject.Instantiate(m_FriendPrefab, Vector3.zero, Quaternion.identity);
			RectTransform rect = go.GetComponent<RectTransform>();
			rect.SetParent (m_IngameRoot);
			rect.localScale = new Vector3(1, 1, 1);

			// Entries go in two columns: even indexes at x -185, odd ones at x 185, one row per
			// pair. For i = 3 the row is 1, so x is 185 and y is -250; the root height ends at 300
			// + 150 times the last row.
			int row = i / 2;
			if (i % 2 == 0)
				rect.anchoredPosition = new Vector2(-185, -100 - row * 150);
			else
				rect.anchoredPosition = new Vector2( 185, -100 - row * 150);

			go.GetComponent<UIFriendSelector>().SetInfo(friend.name, friend.id);

			m_IngameRoot.sizeDelta = new Vector2(m_IngameRoot.sizeDelta.x, 300 + row * 150);
			m_IngameList.Add(go.GetComponent<UIFriendSelector>());
		}
	}

	void CreateInviteAbleFriendList()
	{
		for (int i = 0; i < m_InviteAbleList.Count; ++i)
		{
			Destroy(m_InviteAbleList[i].gameObject);
		}
		
		m_InviteAbleList.Clear();

		int friendNum = ProfileManager.Instance.GetInviteAbleFriendCount();
		for (int i = 0; i < friendNum; ++i)
		{
			InviteAbleFriend friend = ProfileManager.Instance.GetInviteAbleFriendByIndex(i);
			GameObject go = GameObject.Instantiate(m_FriendPrefab, Vector3.zero, Quaternion.identity);
			RectTransform rect = go.GetComponent<RectTransform>();
			rect.SetParent (m_InviteAbleRoot);
			rect.localScale = new Vector3(1, 1, 1);

			int row = i / 2;
			if (i % 2 == 0)
				rect.anchoredPosition = new Vector2(-185, -100 - row * 150);
			else
				rect.anchoredPosition = new Vector2( 185, -100 - row * 150);

			go.GetComponent<UIFriendSelector>().SetInfo(friend.name, friend.id);

			m_InviteAbleRoot.sizeDelta = new Vector2(m_InviteAbleRoot.sizeDelta.x, 300 + row * 150);
			m_InviteAbleList.Add(go.GetComponent<UIFriendSelector>());
		}
	}	

	/// <summary>
	/// Refresh always goes back to the invitable tab with every entry selected.
	/// </summary>
	public void Refresh ()
	{
		OnAllFriends();
	}

	public void ShowAsInvite ()
	{
		Refresh ();

		m_Title.SetText("Let's play together");
		m_ButtonText.SetText("Invite");
	}

	public void ShowAsAskLives ()
	{
		// Asking for lives opens on the in-game friends' tab, so the button asks them.
		OnIngameFriends();

		m_Title.SetText("Ask for lives");
		m_ButtonText.SetText("Ask");
	}
	public void PlayCloseSound()
	{
		SoundManager.Instance.PlayButtonClick();
	}
}
