/*
 * Runs the popup for getting more lives: asking friends, buying a refill with coins, or watching a
 * rewarded video. m_WaitToInvite and m_IsWaitingAds carry a request across an asynchronous
 * Facebook login or ad, so the matching event handler can finish it. Closing the popup with zero
 * lives left shows m_OzPopup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/*
 * 	OnFBLogined() -> show ask friend
 */

public class UIAskForLives : MonoBehaviour
{
	public UIPopup m_PanelAskFriends;
	public UIPopup m_UIShop;
	
	private bool m_WaitToInvite;
	public Text m_CostText;
	public FlyCoin m_FlyCoin;
	
	public UIMessageBox m_MessageBox;
	public bool m_IsWaitingAds;

	public UIPopup m_OzPopup;

	// Use this for initialization
	void Awake()
	{
		// DataSyncComplete finishes a pending invite after login, and LivesChange keeps the cost
		// text current.
		EventManager.StartListening("DataSyncComplete", OnFBLogined);
		EventManager.StartListening("LivesChange", this.Refresh);
		EventManager.StartListening("OnWatchSuccess", this.OnWatchSuccess);
	}

	void OnDestroy()
	{
		EventManager.StopListening("DataSyncComplete", OnFBLogined);
		EventManager.StopListening("LivesChange", this.Refresh);
		EventManager.StopListening("OnWatchSuccess", this.OnWatchSuccess);
	}
	
	public void OnAskFriend()
	{
		SoundManager.Instance.PlayButtonClick();
		
		this.OnClose();
		if (!ProfileManager.Instance.IsFacebookLogined())
		{
			ProfileManager.Instance.LoginFacebook(null);
			m_WaitToInvite = true;
		}
		else
		{
			m_PanelAskFriends.Show();
			m_PanelAskFriends.GetComponent<UIPanelAsk>().ShowAsAskLives();
		}
	}
	
	public void OnBuy()
	{
		int currentLive = GameManager.Instance.GetLives();
		// Refills toward 10 lives, at most 5 at 20 coins each. With 7 lives it buys 3 for 60
		// coins; with 10 or more it buys 0 for 0.
		int boughtLive = Mathf.Clamp(10 - currentLive, 0, 5);
		int costCoin = boughtLive * 20;
		
		SoundManager.Instance.PlayButtonClick();
		
		
		if (GameManager.Instance.GetCoin() >= costCoin)
		{
			for (int i = 0; i < boughtLive; ++i) GameManager.Instance.AddLives();
			GameManager.Instance.UseCoin(costCoin);
			
			StartCoroutine(this.coShowFlyCoin(-costCoin));
		}
		else
		{
			this.m_UIShop.Show();
		}
	}
	
	public void OnWatchVideo()
	{
		SoundManager.Instance.PlayButtonClick();
		if (AdsManager.Instance.IsReadyToShowRewardVideo())
		{
			// OnWatchSuccess grants a life only while this flag is set, because the success event
			// is global.
			m_IsWaitingAds = true;
			
			AdsManager.Instance.ShowRewardVideo(delegate(){
				EventManager.TriggerEvent("OnWatchSuccess");
				}, null);
		}
		else
		{
			m_MessageBox.Show("Sorry, there is no video avaiable at the moment.");
		}
	}
	
	public void OnWatchSuccess()
	{
		if (m_IsWaitingAds)
		{
			GameManager.Instance.AddLives ();
			this.OnClose();
			m_IsWaitingAds = false;
		}
	}
	
	public void OnClose()
	{
		SoundManager.Instance.PlayButtonClick();
		this.GetComponent<UIPopup>().Hide();
		
		if (GameManager.Instance.GetLives() == 0)
		{
			m_OzPopup.Show();
		}
	}
	
	public void OnFBLogined()
	{
		if (m_WaitToInvite)
		{
			m_WaitToInvite = false;
			m_PanelAskFriends.Show();
			m_PanelAskFriends.GetComponent<UIPanelAsk>().ShowAsAskLives();
		}
	}
	
	public void Refresh()
	{
		int currentLive = GameManager.Instance.GetLives();
		int boughtLive = Mathf.Clamp(10 - currentLive, 0, 5);
		
		if (boughtLive == 0)
		{
			m_CostText.text = "You already have full lives!!!";
		}
		else
		{
			m_CostText.text = "Refill +" + boughtLive + " lives for " + (boughtLive * 20) + " coins";
		}
	}
	
	/// <summary>
	/// Shows the spent amount for one second, then closes through OnClose, which checks for zero
	/// lives.
	/// </summary>
	IEnumerator coShowFlyCoin(int amount)
	{
		 m_FlyCoin.SetAmount (amount);
		 m_FlyCoin.gameObject.SetActive (true);
		 yield return Yielders.Get(1f);
		 m_FlyCoin.gameObject.SetActive (false);
		 OnClose();
	}
}
