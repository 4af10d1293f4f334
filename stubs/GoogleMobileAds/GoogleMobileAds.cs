// Stand-in for the AdMob ad network SDK (GoogleMobileAds.Api): no network. An ad loads on a later frame, shows at
// once, and reports rewarded / closed on a later frame. FOR TESTS ONLY: MobileAds.TestFailLoads makes loads fail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class Reward : EventArgs { }

    public static class MobileAds
    {
        public static bool TestFailLoads;
        public static readonly List<string> Shown = new List<string>();

        internal static void Load(Action loaded, Action<AdFailedToLoadEventArgs> failed)
        {
            bool fail = TestFailLoads;
            LaterRunner.Later(() =>
            {
                if (fail)
                    failed(new AdFailedToLoadEventArgs());
                else
                    loaded();
            });
        }
    }

    // What both kinds of ad share: loading, and being shown once per load.
    public abstract class Ad
    {
        protected readonly string m_UnitId;
        bool m_Loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        protected Ad(string adUnitId)
        {
            m_UnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Load(() => { m_Loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
                e => OnAdFailedToLoad?.Invoke(this, e));
        }

        public bool IsLoaded() => m_Loaded;

        // Takes the loaded ad for a show (false when none is loaded) and records it.
        protected bool TakeForShow(string kind)
        {
            if (!m_Loaded)
                return false;
            m_Loaded = false;
            MobileAds.Shown.Add(kind + " " + m_UnitId);
            Debug.Log("[Ads] " + kind + " shown");
            return true;
        }

        protected void Closed() => OnAdClosed?.Invoke(this, EventArgs.Empty);
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) : base(adUnitId) { }

        public void Show()
        {
            if (TakeForShow("interstitial"))
                LaterRunner.Later(Closed);
        }
    }

    public class RewardedAd : Ad
    {
        public event EventHandler<Reward> OnAdRewarded;

        public RewardedAd(string adUnitId) : base(adUnitId) { }

        // The viewer watches to the end: rewarded, then closed.
        public void Show()
        {
            if (TakeForShow("reward video"))
                LaterRunner.Later(() =>
                {
                    OnAdRewarded?.Invoke(this, new Reward());
                    Closed();
                });
        }
    }
}
