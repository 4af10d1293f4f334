/*
 * Runs a prize wheel. A spin is paid with coins, a free spin or a watched reward ad. coSpin then
 * turns the wheel through speed-up, cruise and slow-down phases and grants the prize of the slot
 * where it stops. The field delta holds the wheel's turn in degrees, and coSpin adds to it in step
 * with each rotation. Update folds delta into 0 to 360, highlights the slot under it and sets
 * m_CurretSlotImage, which coSpin reads as the result. Update also refreshes the spin button every
 * frame so it shows the current payment mode.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class UISpinner : MonoBehaviour
{
    /// <summary>
    /// Holds the highlighted slot, 0 to 7, or -1 before Update first runs, so that the first pass
    /// has no old sprite to restore.
    /// </summary>
    private int m_CurretSlotImage = -1;
    

    public Image m_SpinnerImage;
    public float m_AccelerationUp;
    public float m_AccelerationDown;
    public float m_AccelerationDownDown;
    public float m_TimeSpeedUp;
    public Image[] m_SlotImage;
    public Sprite[] m_SlotSprite;
    public Sprite m_HightlightSprite;

    public Image m_PrizeImage;
    public Sprite[] m_PrizeSprite;
    public Sprite[] m_LuckySprite;
    public Text m_AmountText;

    private float delta = 0f;

    /// <summary>
    /// These are the odds of slots 0 to 7 in percent. They sum to 100, so a draw from 0 to 99
    /// always lands in one of them.
    /// </summary>
    float[] m_Percentage = new float[] { 20, 10, 12.5f, 20, 5, 5, 15, 12.5f };
	
    public GameObject m_PrizeObject;
    public GameObject m_Effect;
    public GameObject m_ButtonSpin;
    public GameObject m_ButtonClose;

    public UIPopup m_UIShop;

    public GameObject[] m_SpinButtonType;
    /// <summary>
    /// -1 matches no state, so the first RefreshSpinButtonState call always applies the buttons.
    /// </summary>
    private int m_SpinButtonState = -1;

    /// <summary>
    /// Stays true only while this wheel waits for its own reward ad, so OnWatchSuccess ignores the
    /// shared event unless this wheel asked for the ad.
    /// </summary>
    private bool m_IsWaitingAds = false;
    void Awake()
    {
        // The event subscription lasts from Awake until OnDestroy removes it.
        EventManager.StartListening("OnWatchSuccess", OnWatchSuccess);
    }

    void OnDestroy()
    {
        EventManager.StopListening("OnWatchSuccess", OnWatchSuccess);
    }

	void Start ()
	{
	}
	
	void Update ()
	{
        // delta only ever grows, so taking off whole turns keeps it in 0 to 360 for the slot
        // formula below.
        while(delta >= 360f)
        {
            delta -= 360f;
        }

        // Each slot covers 45 degrees, counted backwards. A delta of 0 to 44.9 gives slot 7, and a
        // delta of 100 gives 7 - 2 = slot 5.
        int newCurrentImage = 7 - Mathf.FloorToInt(delta / 45f);

        if (newCurrentImage != m_CurretSlotImage)
        {
            if (m_CurretSlotImage != -1)
            {
                // The previous slot gets its own sprite back before the highlight moves on.
                m_SlotImage[m_CurretSlotImage].sprite = m_SlotSprite[m_CurretSlotImage];
            }

            m_CurretSlotImage = newCurrentImage;
            m_SlotImage[m_CurretSlotImage].sprite = m_HightlightSprite;

            // The sound plays once per slot passed, so the ticks speed up and slow down with the
            // wheel.
            SoundManager.Instance.PlaySpin();
        }

        RefreshSpinButtonState();
    }

    public void RefreshSpinButtonState()
    {
        bool isHasAdsSpin = GameManager.Instance.GetAdsSpin() > 0;
        int freeSpin = GameManager.Instance.GetFreeSpin();

        int spinButtonState = 0;

        // Free spins come first, then ad spins, and coins only when neither is left.
        if(freeSpin > 0)
        {
            spinButtonState = 1;
        }
        else
        {
            if (isHasAdsSpin)
            {
                spinButtonState = 2;
            }
            else
            {
                spinButtonState = 0;
            }
        }

        if(spinButtonState != m_SpinButtonState)
        {
            m_SpinButtonState = spinButtonState;
            // m_SpinButtonType needs one object per state at indices 0, 1 and 2, and only the one
            // for the current state stays active.
            for (int i = 0; i < m_SpinButtonType.Length; i++)
            {
                if (i == m_SpinButtonState)
                {
                    m_SpinButtonType[i].gameObject.SetActive(true);
                }
                else
                {
                    m_SpinButtonType[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnSpin()
    {
        SoundManager.Instance.PlayButtonClick();

        // OnSpin acts on the state from the latest refresh, which matches the button being shown.
        if(m_SpinButtonState == 0)
        {
            if(GameManager.Instance.GetCoin() >= GlobalConfig.SPIN_COST)
            {
                GameManager.Instance.UseCoin(GlobalConfig.SPIN_COST);
                StartCoroutine(coSpin());
            }
            else
            {
                // With too few coins no spin starts and the shop opens instead.
                m_UIShop.Show();
            }
        }
        else if(m_SpinButtonState == 1)
        {
            GameManager.Instance.ConsumeFreeSpin();
            StartCoroutine(coSpin());
        }
        else if(m_SpinButtonState == 2)
        {
            // If no ad is ready, the press does nothing.
            if (AdsManager.Instance.IsReadyToShowRewardVideo())
            {
                // The ad spin is used up as soon as the ad is requested. The wheel turns only once
                // the success callback raises OnWatchSuccess.
                GameManager.Instance.ConsumeAdsSpin();
                AdsManager.Instance.ShowRewardVideo(() =>
                {
                    EventManager.TriggerEvent("OnWatchSuccess");
                }, null);
                m_IsWaitingAds = true;
            }
        }
    }

    public void OnWatchSuccess()
    {
        if (m_IsWaitingAds)
        {
            StartCoroutine(coSpin());
            m_IsWaitingAds = false;
        }
    }

    public void OnClose()
    {
        SoundManager.Instance.PlayButtonClick();
        GetComponent<UIPopup>().Hide();
    }

    IEnumerator coSpin()
    {
        // Both buttons stay disabled for the whole spin and prize display, so the player can
        // neither spin again nor close the popup mid-spin.
        m_ButtonSpin.GetComponent<Button>().interactable = false;
        m_ButtonClose.GetComponent<Button>().interactable = false;

        int target = -1;
        // The draw repeats until it picks a slot, and it redraws slot 7, the life prize, whenever
        // lives equal 5.
        while (target == -1 || (GameManager.Instance.GetLives() == 5 && target == 7))
        {
            // Both arguments are ints, so Random.Range returns a whole number from 0 to 99. For
            // example, 25 passes the first bound of 20 and stops at 30, which gives target 1.
            float random = UnityEngine.Random.Range(0, 100);
            float currentP = 0f;

            for (int i = 0; i < 8; ++i)
            {
                currentP += m_Percentage[i];
                if (random <= currentP)
                {
                    target = i;
                    break;
                }
            }
        }

        // In Update's mapping, slot target covers delta from (7 - target)*45 to (8 - target)*45.
        // For target 1 that is 270 to 315, where 7 - floor(delta/45) = 1.
        float minAngle = (8 - target - 1) * 45;
        float maxAngle = (8 - target) * 45;

        // extraAngle is a random angle inside that slot minus a fixed 58 and the current delta,
        // and it sets the cruise length below.
        float extraAngle = UnityEngine.Random.Range(minAngle, maxAngle) - 58 - delta;

        m_PrizeObject.gameObject.SetActive(false);
        m_Effect.gameObject.SetActive(false);

        float velocity = 0;

        float time = 0;

        RectTransform r = m_SpinnerImage.rectTransform;

        // velocity is in degrees per second and grows by m_AccelerationUp each second for
        // m_TimeSpeedUp seconds. z falls while delta rises by the same amount, so delta tracks the
        // wheel's turn.
        while (time <= m_TimeSpeedUp)
        {
            time += Time.deltaTime;

            Vector3 angle = r.localRotation.eulerAngles;
            delta += Time.deltaTime * velocity;

            angle.z -= Time.deltaTime * velocity;
            velocity += Time.deltaTime * m_AccelerationUp;

            r.localRotation = Quaternion.Euler(angle);

            yield return Yielders.EndOfFrame;
        }

        time = 0;

        // The wheel cruises at constant speed for one second plus the time needed to cover
        // extraAngle degrees.
        float stayTime = 1f + (extraAngle / velocity);

        while (time <= stayTime)
        {
            time += Time.deltaTime;
            delta += Time.deltaTime * velocity;
            Vector3 angle = r.localRotation.eulerAngles;

            angle.z -= Time.deltaTime * velocity;

            r.localRotation = Quaternion.Euler(angle);
            yield return Yielders.EndOfFrame;
        }

        // Above 50 degrees per second the speed drops by m_AccelerationDown each second. Below
        // that it shrinks by 5% each frame, so from 50 it takes about 122 frames to fall under
        // 0.1.
        while (velocity >= 0.1f)
        {
            Vector3 angle = r.localRotation.eulerAngles;
            angle.z -= Time.deltaTime * velocity;
            delta += Time.deltaTime * velocity;

            if (velocity > 50f)
            {
                velocity -= Time.deltaTime * m_AccelerationDown;
            }
            else
            {
                velocity = velocity * 0.95f;
            }

            r.localRotation = Quaternion.Euler(angle);
            yield return Yielders.EndOfFrame;
        }

        // The prize comes from m_CurretSlotImage, the slot Update last highlighted from delta, not
        // from target.
        if(m_CurretSlotImage == 2)
        {
            m_AmountText.text = "10";
            m_AmountText.gameObject.SetActive(true);
            GameManager.Instance.AddCoin(10);
        }
        else if(m_CurretSlotImage == 4)
        {
            m_AmountText.text = "50";
            m_AmountText.gameObject.SetActive(true);
            GameManager.Instance.AddCoin(50);
        }
        else
        {
            // Only slots 2 and 4 keep the amount text; slot 5 turns it back on below only for its
            // 100 coin outcome.
            m_AmountText.gameObject.SetActive(false);
        }

        if(m_CurretSlotImage == 5)
        {
            // Random.Range(0, 3) gives 0, 1 or 2 with equal odds, and each picks both the lucky
            // sprite and its reward.
            int luckyPrize = UnityEngine.Random.Range(0, 3);
            m_PrizeImage.sprite = m_LuckySprite[luckyPrize];

            if(luckyPrize == 2)
            {
                m_AmountText.text = "100";
                m_AmountText.gameObject.SetActive(true);
                GameManager.Instance.AddCoin(100);
            }else if(luckyPrize == 1)
            {
                GameManager.Instance.AddBoost((int)BoosterType.ColorShuffer, 1);
            }
            else if (luckyPrize == 0)
            {
                GameManager.Instance.AddStartBoost((int)StartBoosterType.Bomb, 1);
            }
        }
        else
        {
            // m_PrizeSprite is indexed by slot, so it needs an entry for each of the eight slots.
            m_PrizeImage.sprite = m_PrizeSprite[m_CurretSlotImage];
        }

        m_PrizeImage.SetNativeSize();

        SoundManager.Instance.PlaySpinWinSound();

        // Slots 2, 4 and 5 were paid out above; this chain grants the item for the rest, and slot
        // 7 gives one life.
        if (m_CurretSlotImage == 0)
        {
            GameManager.Instance.AddBoost((int)BoosterType.SwapBubble, 1);
        }
        else if(m_CurretSlotImage == 1)
        {
            GameManager.Instance.AddStartBoost((int)StartBoosterType.Rainbow, 1);
        }
        else if(m_CurretSlotImage == 3)
        {
            GameManager.Instance.AddBoost((int)BoosterType.Bomb, 1);
        }
        else if(m_CurretSlotImage == 6)
        {
            GameManager.Instance.AddStartBoost((int)StartBoosterType.CircleBomb, 1);
        }
        else if(m_CurretSlotImage == 7)
        {
            GameManager.Instance.AddLives();
        }

        m_PrizeObject.gameObject.SetActive(true);
        m_Effect.gameObject.SetActive(true);

        // The prize stays on screen for two seconds before the buttons come back.
        yield return Yielders.Get(2f);

        m_ButtonSpin.GetComponent<Button>().interactable = true;
        m_ButtonClose.GetComponent<Button>().interactable = true;
        m_PrizeObject.gameObject.SetActive(false);
        m_Effect.gameObject.SetActive(false);
    }
}
