using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One ad network behind AdsManager: interstitials and reward videos, loaded ahead and shown on
/// demand. This base has no network: nothing loads, so nothing is ever shown and a reward video
/// fails; a subclass overrides the calls on its network.
/// </summary>
public class AdsMediationController : MonoBehaviour
{
    public bool IsActive;
    public bool IsInited;

    protected UnityAction m_InterstitialClosed;
    protected UnityAction m_InterstitialLoadFailed;
    protected UnityAction m_InterstitialLoadSuccess;
    protected UnityAction m_RewardVideoClosed;
    protected UnityAction m_RewardVideoLoadFailed;

    public virtual void Init()
    {
        IsInited = true;
    }

    public virtual void InitInterstitialAd(UnityAction closed, UnityAction loadFailed, UnityAction loadSuccess)
    {
        m_InterstitialClosed = closed;
        m_InterstitialLoadFailed = loadFailed;
        m_InterstitialLoadSuccess = loadSuccess;
        RequestInterstitialAd();
    }

    public virtual void RequestInterstitialAd()
    {
    }

    public virtual bool IsInterstitialLoaded()
    {
        return false;
    }

    public virtual void ShowInterstitialAd()
    {
        Debug.Log("No interstitial to show");
    }

    public virtual void InitRewardVideoAd(UnityAction closed, UnityAction loadFailed)
    {
        m_RewardVideoClosed = closed;
        m_RewardVideoLoadFailed = loadFailed;
        RequestRewardVideoAd();
    }

    public virtual void RequestRewardVideoAd()
    {
    }

    public virtual void ShowRewardVideoAd(UnityAction success, UnityAction failed)
    {
        if (failed != null)
            failed();
    }

    public virtual bool IsRewardVideoLoaded()
    {
        return false;
    }
}
