using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIContinue : MonoBehaviour
{

	public FlyCoin m_FlyCoin;
	public UIPopup m_UIShopPopup;
	
	public GameObject m_WithAds;
	public GameObject m_NoAds;

	// Set once Yes is paid, until the popup is shown again, so a second tap pays nothing.
	bool m_IsPaying;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Continuing costs GlobalConfig.CONTINUE coins. With too few coins the shop opens instead.
	/// </summary>
	public void OnYes()
	{
		if (m_IsPaying)
		{
			return;
		}
		if (GameManager.Instance.GetCoin() >= GlobalConfig.CONTINUE)
		{
			m_IsPaying = true;
			StartCoroutine(coShowFlyCoin(-GlobalConfig.CONTINUE));
		}
		else
		{
			m_UIShopPopup.Show();
		}
	}
	
	IEnumerator coShowFlyCoin(int amount)
	{
		 // Coins are taken at once. The continue is confirmed only after the one-second animation.
		 GameManager.Instance.UseCoin(GlobalConfig.CONTINUE);
		 m_FlyCoin.SetAmount (amount);
		 
		 m_FlyCoin.gameObject.SetActive (true);
		 yield return Yielders.Get(1f);
		 
		 m_FlyCoin.gameObject.SetActive (false);
		 GetComponent<UIPopup>().Hide();
		 			 
		 GameManager.Instance.BoardInstance.OnRebuyConfirmed(true);
	}
	
	public void Show()
	{
		// Picks the layout with the watch-ad option or the one without.
		if (GameManager.Instance.IsAllowWatchToContinue())
		{
			m_WithAds.gameObject.SetActive(true);
			m_NoAds.gameObject.SetActive(false);
		}
		else
		{
			m_WithAds.gameObject.SetActive(false);
			m_NoAds.gameObject.SetActive(true);
		}
		
		m_IsPaying = false;
		this.GetComponent<UIPopup>().Show();
	}
}
