/*
 * Chooses and shows interstitial and reward video ads through one of two mediation controllers,
 * picked per ad kind by an AdsConfig set in Awake. Start waits briefly, then UpdateAdsMediation
 * activates the chosen controllers, initialises them and registers this class's load and close
 * callbacks. ShowInterstitial asks JudgeWhatWillbeShown for a decision that depends on a countdown
 * since the last ad, a count of skipped calls, a skip-time counter, the RemoveAds player
 * preference and an offer counter, and that decision also spends those counters. Failed loads and
 * closed reward videos start a cooldown, after which Update requests any ad not yet loaded.
 */
using UnityEngine;
using UnityEngine.Events;
using Facebook.Unity;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake, so Instance returns null until an AdsManager has woken.
    /// </summary>
    private static AdsManager m_Instance;

    /// <summary>
    /// Seconds to wait after a failed load or a closed reward video before Update requests ads
    /// again.
    /// </summary>
    private double m_MaxLoadingCooldown = 10; //seconds
    /// <summary>
    /// Counts down in Update; the retry runs on the frame it first reaches zero or below, and
    /// nothing happens while it stays there.
    /// </summary>
    private double m_AdsLoadingCooldown;

    /// <summary>
    /// Seconds left since the last interstitial or offer, set to the config's maxAdsTime and
    /// counted down in Update; it can end slightly below zero.
    /// </summary>
    private double m_AdsTime;
    /// <summary>
    /// Each offer check takes one off m_NumberShowOffer and an offer is due when it hits zero;
    /// starting at 6, six checks fail and the seventh succeeds, after which ShowInterstitial resets
    /// it to this value.
    /// </summary>
    private int m_MaxShowOffer = 6;
    private int m_NumberShowOffer = 6;

    private int m_CountingShownAds;
    /// <summary>
    /// Each judgement made while the countdown is running takes one off this; at zero an ad may
    /// show before the countdown ends.
    /// </summary>
    private int m_RemainingSkipAds = 1;
    /// <summary>
    /// Set only through SetSkipTime; each judgement that reaches the show branch while it is above
    /// zero spends one and shows nothing.
    /// </summary>
    private int m_SkipTime;

    private AdsConfig m_RewardVideoAdsConfig;
    private AdsConfig m_InterstitialAdsConfig;

    public static AdsManager Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public IronSourceMediationController m_IronSourceMediationController;
    public AdmobMediationController m_AdmobMediationController;

    /// <summary>
    /// Both ad kinds use AdMob here; OnLevelUp runs right away so a player already at level 15 or
    /// higher gets an interstitial skip count of 1, which needs GameManager.Instance to exist
    /// during this Awake.
    /// </summary>
    private void Awake()
    {
        m_Instance = this;
        DontDestroyOnLoad(gameObject);

        m_InterstitialAdsConfig = new AdsConfig();
        m_InterstitialAdsConfig.adsMediationType = AdsMediationType.ADMOB;

        m_RewardVideoAdsConfig = new AdsConfig();
        m_RewardVideoAdsConfig.adsMediationType = AdsMediationType.ADMOB;

        OnLevelUp();
    }

    private void OnLevelUp()
    {
        if (GameManager.Instance.GetCurrentLevel() >= 15)
        {
            m_InterstitialAdsConfig.remainingSkipAds = 1;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The short delay moves mediation setup out of this frame; the LevelUp listener reapplies
        // the level rule each time that event fires.
        Invoke("UpdateAdsMediation", 0.02f);
        EventManager.StartListening("LevelUp", OnLevelUp);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_AdsTime > 0)
        {
            m_AdsTime -= Time.deltaTime;
        }

        if (m_AdsLoadingCooldown > 0)
        {
            m_AdsLoadingCooldown -= Time.deltaTime;
            // Both requests run once, on the frame the cooldown crosses zero, and only for the
            // kinds still not loaded.
            if (m_AdsLoadingCooldown <= 0)
            {
                if (!IsRewardVideoLoaded())
                {
                    RequestRewardBasedVideo();
                }
                if (!IsInterstitialAdLoaded())
                {
                    RequestInterstitial();
                }
            }
        }
    }

    /**
     * * "mediationName IRONSOURCE ADMOB"
     */
    public void UpdateAdsMediation()
    {
        // Activating the GameObjects before Init lets each controller run; when both kinds share
        // one controller, the second SetActive(true) changes nothing.
        if (m_RewardVideoAdsConfig.adsMediationType == AdsMediationType.ADMOB)
        {
            m_AdmobMediationController.gameObject.SetActive(true);
        }
        else if (m_RewardVideoAdsConfig.adsMediationType ==
            AdsMediationType.IRONSOURCE)
        {
            m_IronSourceMediationController.gameObject.SetActive(true);
        }

        if (m_InterstitialAdsConfig.adsMediationType == AdsMediationType.ADMOB)
        {
            m_AdmobMediationController.gameObject.SetActive(true);
        }
        else if (m_InterstitialAdsConfig.adsMediationType ==
            AdsMediationType.IRONSOURCE)
        {
            m_IronSourceMediationController.gameObject.SetActive(true);
        }

        // Controllers are initialised before the Setup calls hand them this class's callbacks.
        InitAdsMediation();

        SetupInterstitial();
        SetupRewardVideo();
    }

    public void InitAdsMediation()
    {
        // Initial AdsMediation if didn't
        if (!GetSelectedInterstitialMediation().IsInited)
        {
            GetSelectedInterstitialMediation().Init();
        }

        if (!GetSelectedRewardVideosMediation().IsInited)
        {
            GetSelectedRewardVideosMediation().Init();
        }
    }

    /// <summary>
    /// Besides returning the controller, this marks it IsActive on every call; a mediation type
    /// other than the two handled returns null.
    /// </summary>
    public AdsMediationController GetSelectedInterstitialMediation()
    {
        switch (m_InterstitialAdsConfig.adsMediationType)
        {
            case AdsMediationType.ADMOB:
                m_AdmobMediationController.IsActive = true;
                return m_AdmobMediationController;

            case AdsMediationType.IRONSOURCE:
                m_IronSourceMediationController.IsActive = true;
                return m_IronSourceMediationController;
        }
        return null;
    }

    public AdsMediationController GetSelectedRewardVideosMediation()
    {
        switch (m_RewardVideoAdsConfig.adsMediationType)
        {
            case AdsMediationType.ADMOB:
                m_AdmobMediationController.IsActive = true;
                return m_AdmobMediationController;

            case AdsMediationType.IRONSOURCE:
                m_IronSourceMediationController.IsActive = true;
                return m_IronSourceMediationController;
        }

        return null;
    }

    private void SetupInterstitial()
    {
        GetSelectedInterstitialMediation().InitInterstitialAd(
            OnAdClosed,
            OnInterstitialAdFailedToLoad,
            OnInterstitialAdSuccessToLoad);
    }

    void RequestInterstitial()
    {
        GetSelectedInterstitialMediation().RequestInterstitialAd();
        Debug.Log("INTERSTITIAL " + GetSelectedInterstitialMediation().ToString());
    }

    public void ShowInterstitial(bool isIngame = false)
    {
        // The judgement itself changes counters, so each call can advance them even when nothing
        // is shown.
        AdsType adsType = JudgeWhatWillbeShown(isIngame);
        Debug.Log("Jugde Interstitial " + adsType);
        switch (adsType)
        {
            case AdsType.NOTHING:
                // Nothing is shown, but a missing interstitial is requested so a later call can
                // find one loaded.
                if (!GetSelectedInterstitialMediation().IsInterstitialLoaded())
                {
                    RequestInterstitial();
                }
                break;

            case AdsType.INTERSTITIAL:
                {
                    Debug.Log("Start Show Interstitial");
                    // Restarting the countdown and the skip count makes the next calls return
                    // NOTHING until the spacing rule and one of the expiry rules allow a show
                    // again.
                    m_AdsTime = m_InterstitialAdsConfig.maxAdsTime;
                    m_RemainingSkipAds = m_InterstitialAdsConfig.remainingSkipAds;
                    ShowSelectedInterstitialAd();
                }
                break;

            // No ad is shown in this case; it restarts the countdown and skip count from the
            // reward config and resets the offer counter.
            case AdsType.OFFER:
                Debug.Log("Show Offer");
                m_AdsTime = m_RewardVideoAdsConfig.maxAdsTime;
                m_RemainingSkipAds = m_RewardVideoAdsConfig.remainingSkipAds;
                m_NumberShowOffer = m_MaxShowOffer;
                break;
        }
    }

    public AdsType JudgeWhatWillbeShown(bool isIngame)
    {
        //check if the first levels are passed, if not show nothing
        if (!IsPassFirstOpen())
        {
            return AdsType.NOTHING;
        }

        //check if  time Limit between 2 show is > time config , if not return null.
        if (m_InterstitialAdsConfig.maxAdsTime
            - m_AdsTime < m_InterstitialAdsConfig.minAdsTime)
        {
            return AdsType.NOTHING;
        }

        //check if  the time is offscreen or the remainingSkipAds is 0 then will show
        if (m_AdsTime <= 0 || m_RemainingSkipAds == 0)
        {
            //check if the user removeAds
            if (PlayerPrefs.GetInt("RemoveAds", 0)
                == 0)
            {
                // Check skip time
                if (m_SkipTime > 0)
                {
                    m_SkipTime--;
                    return AdsType.NOTHING;
                }

                // The offer check comes before the interstitial check, so it takes priority, and
                // while the counter is above zero it spends one even if an interstitial then shows
                // or none is loaded.
                if (IsGoodToShowOffer())
                {
                    return AdsType.OFFER;
                }

                //check if has interstitial ads
                if (IsInterstitialAdLoaded())
                {
                    return AdsType.INTERSTITIAL;
                }
            }
            else
            {
                // With ads removed, skip time is not consulted and an interstitial is never
                // chosen; only the offer can come back.
                if (IsGoodToShowOffer())
                {
                    return AdsType.OFFER;
                }
                return AdsType.NOTHING;
            }
        }
        else if (m_RemainingSkipAds > 0)
        {
            // Countdown still running, so one skip is spent; the call that brings it to zero
            // returns NOTHING and the next call reaches the show branch.
            ConsumeNumberShowAds();
        }

        return AdsType.NOTHING;
    }

    bool IsGoodToShowOffer()
    {
        // True only at exactly zero; a negative count, reachable through ConsumeNumberShowOffer
        // with a larger amount, is neither spent further nor offered.
        if (m_NumberShowOffer == 0)
        {
            return true;
        }

        if (m_NumberShowOffer > 0)
        {
            ConsumeNumberShowOffer();
        }
            
        return false;
    }

    private void ShowSelectedInterstitialAd()
    {
        GetSelectedInterstitialMediation().ShowInterstitialAd();
        Debug.Log("Show Interstitial ads type " + GetSelectedInterstitialMediation().name);
    }

    public bool IsInterstitialAdLoaded()
    {
        return GetSelectedInterstitialMediation().IsInterstitialLoaded();
    }

    private void OnInterstitialAdFailedToLoad()
    {
        // Starts the cooldown so Update retries the load instead of requesting right away.
        m_AdsLoadingCooldown = m_MaxLoadingCooldown;
    }

    public void OnInterstitialAdSuccessToLoad()
    {
    }

    void OnAdClosed()
    {
        // Requests the next interstitial as soon as one closes so it can be loaded before the next
        // call.
        RequestInterstitial();
    }

    #region Reward Video

    private void SetupRewardVideo()
    {
        GetSelectedRewardVideosMediation().InitRewardVideoAd(
            HandleRewardBasedVideoClosed,
            HandleRewardBasedVideoFailedToLoad);
    }

    private void RequestRewardBasedVideo()
    {
        GetSelectedRewardVideosMediation().RequestRewardVideoAd();
    }

    public void ShowRewardVideo(UnityAction successCallback,
                                UnityAction failedCallback = null)
    {
        // When not ready, the following test repeats the same loaded query, so this branch always
        // requests a new video.
        if (IsReadyToShowRewardVideo())
        {
            GetSelectedRewardVideosMediation().ShowRewardVideoAd(
                successCallback,
                failedCallback);
        }
        else if (!IsRewardVideoLoaded())
        {
            RequestRewardBasedVideo();
        }
    }

    private void ShowSelectedRewardVideo(UnityAction successCallback,
                                         UnityAction failedCallback = null)
    {
        GetSelectedRewardVideosMediation().ShowRewardVideoAd(
            successCallback,
            failedCallback);
    }

    public bool IsRewardVideoLoaded()
    {
        return GetSelectedRewardVideosMediation().IsRewardVideoLoaded();
    }

    private void HandleRewardBasedVideoClosed()
    {
        // Requests at once and also starts the cooldown, so Update asks again for any kind still
        // not loaded once the ten seconds run out.
        m_AdsLoadingCooldown = m_MaxLoadingCooldown;

        RequestRewardBasedVideo();
    }

    private void HandleRewardBasedVideoFailedToLoad()
    {
        m_AdsLoadingCooldown = m_MaxLoadingCooldown;
    }

    public void ConsumeNumberShowAds(int amount = 1)
    {
        m_RemainingSkipAds -= amount;
    }

    public void ConsumeNumberShowOffer(int amount = 1)
    {
        m_NumberShowOffer -= amount;
    }

    public void SetSkipTime(int amount)
    {
        m_SkipTime = amount;
    }
    #endregion Reward video

    #region Check Ready to show ads

    public bool IsReadyToShowInterstitial()
    {
        if (IsInterstitialAdLoaded())
        {
            return true;
        }

        return false;
    }

    public bool IsReadyToShowRewardVideo()
    {
        if (IsRewardVideoLoaded())
        {
            return true;
        }

        return false;
    }

    public bool IsPassFirstOpen()
    {
        int currentLevel = 4;
        return (currentLevel >= 4) ? true : false;
    }
    #endregion
}
