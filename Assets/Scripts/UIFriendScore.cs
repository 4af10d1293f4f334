/*
 * Fills one leaderboard row, either for a real friend with a Facebook ID or for a made-up entry
 * picked at random from the inspector arrays. Clicking a real friend's row, other than the
 * player's own, sends lives to that ID through the profile manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;


public class UIFriendScore : MonoBehaviour {
	
	private int m_Rank;
	private string m_FacebookID;
	private string m_Name;
	private int m_Score;
	private bool m_IsMe;
	
	public FriendAvatar m_FriendAvatar;
	public Text m_NameText;
	public Text m_ScoreText;
	
	public Image m_RankImage;
	public Sprite[] m_RankSprite;
	
	public  Sprite[] m_VirtualFriendAvatars;
	public string[] m_VirtualFriendName;
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void SetInfo(int rank, string facebookID, string name, int score, bool isMe)
	{
		m_Rank = rank;
		m_FacebookID = facebookID;
		m_Name = name;
		m_Score = score;
		m_IsMe = isMe;
		
		
		// Ranks 0 to 2 get a badge from m_RankSprite, so the array needs at least three sprites.
		// Other ranks hide the badge.
		if (rank <= 2)
		{
			m_RankImage.gameObject.SetActive(true);
			m_RankImage.sprite = m_RankSprite[rank];
		}
		else
		{
			m_RankImage.gameObject.SetActive(false);
		}
		
		m_NameText.text = name;
		m_ScoreText.text = score.ToString();

		if (isMe)
		{
			// The player's own row passes the "myAvatar" key instead of a Facebook ID.
			m_FriendAvatar.SetFacebookID("myAvatar");
		}
		else
		{
			m_FriendAvatar.SetFacebookID(facebookID);
		}
	}
	
	public void SetVirtualFriend(int rank, int score, bool isMe)
	{
		// One random index picks both the avatar and the name, so the name array must be at least
		// as long as the avatar array.
		int index = Random.Range(0, m_VirtualFriendAvatars.Length);
		
		m_Rank = rank;
		m_Score = score;
		m_IsMe = isMe;

		m_Name = m_VirtualFriendName[index];
		
		
		if (rank <= 2)
		{
			m_RankImage.gameObject.SetActive(true);
			m_RankImage.sprite = m_RankSprite[rank];
		}
		else
		{
			m_RankImage.gameObject.SetActive(false);
		}
		
		m_FriendAvatar.SetSprite(m_VirtualFriendAvatars[index]);
		m_NameText.text = m_Name;
		m_ScoreText.text = score.ToString();
	}
	
	public void OnClick()
	{
		SoundManager.Instance.PlayButtonClick();
		if (!string.IsNullOrEmpty(m_FacebookID) && !m_IsMe)
		{
			List<string> idList = new List<string>();
			idList.Add(m_FacebookID);
			
			ProfileManager.Instance.SendLives(idList);
		}
	}
}
