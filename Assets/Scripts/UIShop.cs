/*
 * Shop popup: each enable fills five price labels for pack1 to pack5, buy buttons start purchases
 * through Purchaser, and Update keeps the remove-ads element in step with IsAllowAds. Any
 * purchase-success event while the shop is visible closes it and calls RemoveAds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShop : MonoBehaviour {

    public GameObject m_RemoveAdsGameObject;
    public Text[] m_PriceTexts;

    // Use this for initialization
    void Start () {
        EventManager.StartListening("IAPBuySucess", new UnityEngine.Events.UnityAction(OnIAPBuySuccess));
    }

    void OnDestroy() {
        EventManager.StopListening("IAPBuySucess", new UnityEngine.Events.UnityAction(OnIAPBuySuccess));
    }
	
	// Update is called once per frame
	void Update () {
        // SetActive is called only when the state differs, so most frames change nothing.
        if (GameManager.Instance.IsAllowAds()) {
            if (!m_RemoveAdsGameObject.gameObject.activeInHierarchy) {
                m_RemoveAdsGameObject.gameObject.SetActive(true);
            }
        }
        else {
            if (m_RemoveAdsGameObject.gameObject.activeInHierarchy) {
                m_RemoveAdsGameObject.gameObject.SetActive(false);
            }
        }
	}

    private void OnEnable() {
        // m_PriceTexts needs at least five entries, index 0 to 4 matching pack1 to pack5.
        m_PriceTexts[0].text = GameManager.Instance.GetPriceStrings("pack1");
        m_PriceTexts[1].text = GameManager.Instance.GetPriceStrings("pack2");
        m_PriceTexts[2].text = GameManager.Instance.GetPriceStrings("pack3");
        m_PriceTexts[3].text = GameManager.Instance.GetPriceStrings("pack4");
        m_PriceTexts[4].text = GameManager.Instance.GetPriceStrings("pack5");
    }

    /// <summary>
    /// Popular buys pack4 and best value buys pack5.
    /// </summary>
    public void OnBuyPopularPack() {
        SoundManager.Instance.PlayButtonClick();
        Purchaser.Instance.BuyProductID("pack4");
    }
    public void OnBuyBestValuePack() {
        SoundManager.Instance.PlayButtonClick();
        Purchaser.Instance.BuyProductID("pack5");
    }
    public void OnBuyPack1() {
        SoundManager.Instance.PlayButtonClick();
        Purchaser.Instance.BuyProductID("pack1");
    }
    public void OnBuyPack2() {
        SoundManager.Instance.PlayButtonClick();
        Purchaser.Instance.BuyProductID("pack2");
    }
    public void OnBuyPack3() {
        SoundManager.Instance.PlayButtonClick();
        Purchaser.Instance.BuyProductID("pack3");
    }

    public void OnIAPBuySuccess() {
        if (gameObject.activeInHierarchy) {
            GetComponent<UIPopup>().Hide();
            GameManager.Instance.RemoveAds();
        }
    }

    public void PlayCloseSound() {
        SoundManager.Instance.PlayButtonClick();
    }
}
