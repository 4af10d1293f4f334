/*
 * Serves AdMob interstitials and reward videos through the callbacks the base controller stores.
 * Each Request call builds a new ad, wires its load and close events to those callbacks, and
 * starts loading it. Showing a reward video stores its success and failure callbacks and clears
 * the reward flag. The rewarded event sets the flag, and on close the matching callback runs
 * before the closed callback.
 */
using UnityEngine;
using UnityEngine.Events;
using GoogleMobileAds.Api;

/// <summary>
/// The AdMob network behind AdsManager: one interstitial and one reward video kept loaded.
/// </summary>
public class AdmobMediationController : AdsMediationController
{
    const string INTERSTITIAL_UNIT_ID = "interstitial";
    const string REWARD_VIDEO_UNIT_ID = "reward_video";

    InterstitialAd m_Interstitial;
    RewardedAd m_RewardVideo;
    UnityAction m_RewardSuccess;
    UnityAction m_RewardFailed;
    bool m_Rewarded;

    public override void RequestInterstitialAd()
    {
        m_Interstitial = new InterstitialAd(INTERSTITIAL_UNIT_ID);
        m_Interstitial.OnAdLoaded += (s, e) => Call(m_InterstitialLoadSuccess);
        m_Interstitial.OnAdFailedToLoad += (s, e) => Call(m_InterstitialLoadFailed);
        m_Interstitial.OnAdClosed += (s, e) => Call(m_InterstitialClosed);
        m_Interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    public override bool IsInterstitialLoaded()
    {
        return m_Interstitial != null && m_Interstitial.IsLoaded();
    }

    public override void ShowInterstitialAd()
    {
        m_Interstitial.Show();
    }

    public override void RequestRewardVideoAd()
    {
        m_RewardVideo = new RewardedAd(REWARD_VIDEO_UNIT_ID);
        m_RewardVideo.OnAdFailedToLoad += (s, e) => Call(m_RewardVideoLoadFailed);
        // Set only when the reward is earned; OnRewardVideoClosed reads it to choose success or
        // failure.
        m_RewardVideo.OnAdRewarded += (s, e) => m_Rewarded = true;
        m_RewardVideo.OnAdClosed += (s, e) => OnRewardVideoClosed();
        m_RewardVideo.LoadAd(new AdRequest.Builder().Build());
    }

    public override bool IsRewardVideoLoaded()
    {
        return m_RewardVideo != null && m_RewardVideo.IsLoaded();
    }

    public override void ShowRewardVideoAd(UnityAction success, UnityAction failed)
    {
        m_RewardSuccess = success;
        m_RewardFailed = failed;
        // Cleared on each show so a reward earned on an earlier video doesn't count for this one.
        m_Rewarded = false;
        m_RewardVideo.Show();
    }

    void OnRewardVideoClosed()
    {
        Call(m_Rewarded ? m_RewardSuccess : m_RewardFailed);
        // Dropped after use, so a close event without a new show runs neither callback.
        m_RewardSuccess = null;
        m_RewardFailed = null;
        Call(m_RewardVideoClosed);
    }

    void Call(UnityAction action)
    {
        if (action != null)
            action();
    }
}
