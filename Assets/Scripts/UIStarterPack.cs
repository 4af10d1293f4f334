/*
 * Starts the starter pack purchase and closes its popup when a purchase succeeds. It listens for
 * the purchase events from Start until OnDestroy.
 */
using UnityEngine;

public class UIStarterPack : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        EventManager.StartListening("IAPBuySucess", OnBuySuccess);
        EventManager.StartListening("IAPBuyFail", OnBuyFail);
    }

    void OnDestroy()
    {
        EventManager.StopListening("IAPBuySucess", OnBuySuccess);
        EventManager.StopListening("IAPBuyFail", OnBuyFail);
    }

    public void OnBuy()
    {
        Debug.Log("BUY");
        Purchaser.Instance.BuyProductID("starterpack1");
    }

    /// <summary>
    /// The popup closes on every IAPBuySucess event, with no check of which product was bought.
    /// </summary>
    void OnBuySuccess()
    {
        GetComponent<UIPopup>().Hide();
    }

    void OnBuyFail()
    {

    }
}
