/*
 * Shows a buy popup for one booster, either an in-level boost (type 0) or a pre-level start boost
 * (type 1), and sells it in packs of three for coins. SetBoostID picks the art, description and
 * price from 1-based ids. OnBuy then either runs the purchase coroutine or opens the shop when
 * coins are short. The coin label follows the CoinChanged event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIPanelBooster : MonoBehaviour {

	public UnityEngine.UI.Image m_BoostImage;
	public Sprite[]	m_BoostSprites;
	public Sprite[]	m_StartBoostSprites;

	int m_BoostID;
	int m_Type;

	public Text m_BoostDescription;

	public StyleText m_BuyText;	

	public Text m_CurrentCoinText;
	int m_RequiredCoin = 0;

	public UIPopup m_ShopPopup;

	public UILevelInfo m_UILevelInfo;

	UnityEngine.Events.UnityAction m_CoinChangeListener;

	public FlyCoin m_FlyCoin;

	// Use this for initialization
	void Start () {

		m_CoinChangeListener = new UnityEngine.Events.UnityAction(OnCoinChange);
		EventManager.StartListening("CoinChanged", m_CoinChangeListener);
	}

	void OnDestroy() {
		EventManager.StopListening("CoinChanged", m_CoinChangeListener);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// id is 1-based: id 2 reads index 1 of the sprite, description and price arrays. Any type
	/// other than 0 or 1 leaves the previous art and price in place, but the id and type are still
	/// stored.
	/// </summary>
	public void SetBoostID(int type, int id)
	{
		if (type == 0) //Boost
		{
			
			m_BoostImage.sprite = m_BoostSprites[id - 1];
			m_BoostDescription.text = GlobalConfig.BOOST_DES[id - 1];
			
			m_CurrentCoinText.text = GameManager.Instance.GetCoin().ToString();
			
			m_BuyText.SetText("Buy 3 for " + GlobalConfig.BOOST[id - 1]);
			m_RequiredCoin = GlobalConfig.BOOST[id - 1];
		}
		else if (type == 1)//PreBoost
		{
			m_BoostImage.sprite = m_StartBoostSprites[id - 1];
			m_BoostDescription.text = GlobalConfig.START_BOOST_DES[id - 1];
			
			m_CurrentCoinText.text = GameManager.Instance.GetCoin().ToString();
			
			m_BuyText.SetText("Buy 3 for " + GlobalConfig.START_BOOST[id - 1]);
			m_RequiredCoin = GlobalConfig.START_BOOST[id - 1];
		}

		m_BoostImage.SetNativeSize();

		m_BoostID = id;
		m_Type = type;
	}

	public void OnBuy()
	{
		SoundManager.Instance.PlayButtonClick();
		// The check uses the price set by the last SetBoostID call.
		if (GameManager.Instance.GetCoin() >= m_RequiredCoin)
		{
			StartCoroutine(coShowFlyCoin(-m_RequiredCoin));
		}
		else
		{
			m_ShopPopup.Show();
		}

	}

	public void OnCoinChange()
	{
		RefreshCoinText();
	}

	void RefreshCoinText()
	{
		if (GameManager.Instance)
		{
			m_CurrentCoinText.text = GameManager.Instance.GetCoin().ToString();
		}
	}

	public void OnAddCoin()
	{
		m_ShopPopup.Show();
	}
	public void PlayCloseSound()
	{
		SoundManager.Instance.PlayButtonClick();
	}


	/// <summary>
	/// Everything before the yield runs at once when the coroutine starts: the boosters are
	/// granted, the popup hides, the in-game or level-info UI is updated, and the coins are spent.
	/// amount arrives negative, so the fly-coin shows the spent sum for one second.
	/// </summary>
	IEnumerator coShowFlyCoin(int amount)
	{
		if (m_Type == 0) //Boost
		{
			GameManager.Instance.AddBoost(m_BoostID, 3);
			GetComponent<UIPopup>().Hide();
			GameManager.Instance.UIIngameInstance.RefreshBoost();
			GameManager.Instance.UIIngameInstance.OnBoosterSelect(m_BoostID);
	
			GameManager.Instance.UseCoin(m_RequiredCoin);

			EventTracker.Instance.BuyBoost(m_BoostID, Refrigerator.Instance.LevelToPlay);

		}
		else if (m_Type == 1)//PreBoost
		{
			GameManager.Instance.AddStartBoost(m_BoostID, 3);
			GetComponent<UIPopup>().Hide();

			m_UILevelInfo.OnStartBoostBought(m_BoostID);

			GameManager.Instance.UseCoin(m_RequiredCoin);

			EventTracker.Instance.BuyPrebooster(m_BoostID, Refrigerator.Instance.LevelToPlay);
		}

		m_FlyCoin.SetAmount(amount);
		m_FlyCoin.gameObject.SetActive(true);

		yield return Yielders.Get(1f);

		m_FlyCoin.gameObject.SetActive(false);
	}
}
