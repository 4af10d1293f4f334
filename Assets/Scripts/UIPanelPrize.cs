/*
 * Plays a timed prize sequence on a popup and grants its rewards. It shows a gift box, then shows
 * four prizes one at a time, each for two seconds. It grants some rewards as their prize appears
 * and the rest after the popup hides. It also reports the event as complete to the event tracker
 * first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIPanelPrize : MonoBehaviour
{
    public GameObject m_PrizeObject;
    public GameObject m_Effect;
    public Image m_PrizeImage;
    public Sprite[] m_PrizeSprite;
    public string[] m_PrizeString;
    public Text m_AmountText;
    public GameObject m_GiftBoxObject;

    void Start ()
    {
       
    }
	
	// Update is called once per frame
	void Update ()
    {
        // A testing aid of the editor: outside it, a keyboard's space key grants no prize.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.Space))
        {
            StartCoroutine(coShowPrize());
        }
    }

    /// <summary>
    /// The coroutine reads entries 0 to 3 of both m_PrizeString and m_PrizeSprite, so each array
    /// needs at least four items.
    /// </summary>
    public IEnumerator coShowPrize()
    {
        EventTracker.Instance.CompleteEvent();
        m_GiftBoxObject.gameObject.SetActive(true);
        yield return Yielders.Get(0.3f);

        for (int i = 0; i < 4; ++i)
        {
            m_AmountText.text = m_PrizeString[i];
            m_AmountText.gameObject.SetActive(true);
            m_PrizeImage.SetNativeSize();
        

            m_PrizeImage.sprite = m_PrizeSprite[i];
            m_PrizeImage.SetNativeSize();
            SoundManager.Instance.PlaySpinWinSound();


            m_PrizeObject.gameObject.SetActive(true);
            m_Effect.gameObject.SetActive(true);

            // Only prizes 0 and 3 grant anything inside the loop: prize 0 gives 100 coins and
            // prize 3 gives one life five times over.
            if (i == 0)
            {
                GameManager.Instance.AddCoin(100);
            }
            if(i == 3)
            {
                for (int j = 0; j < 5; ++j)
                {
                    GameManager.Instance.AddLives();
                }
                }
            
            yield return Yielders.Get(2f);
            m_PrizeObject.gameObject.SetActive(false);
            m_Effect.gameObject.SetActive(false);
            // Waiting one more frame after hiding the prize lets the hide take effect before the
            // next prize is shown.
            yield return Yielders.EndOfFrame;
        }
        yield return Yielders.Get(0.5f);
        GetComponent<UIPopup>().Hide();

        // These boosts are granted only after the popup is hidden, once all four prizes have been
        // shown, so stopping the coroutine early skips them.
        GameManager.Instance.AddStartBoost((int)StartBoosterType.Rainbow, 3);
        GameManager.Instance.AddBoost((int)BoosterType.ColorShuffer, 3);
    }
}
