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
            AdsRunner.Later(() =>
            {
                if (fail)
                    failed(new AdFailedToLoadEventArgs());
                else
                    loaded();
            });
        }
    }

    public class InterstitialAd
    {
        readonly string m_UnitId;
        bool m_Loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            m_UnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            MobileAds.Load(() => { m_Loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
                e => OnAdFailedToLoad?.Invoke(this, e));
        }

        public bool IsLoaded() => m_Loaded;

        public void Show()
        {
            if (!m_Loaded)
                return;
            m_Loaded = false;
            MobileAds.Shown.Add("interstitial " + m_UnitId);
            Debug.Log("[Ads] interstitial shown");
            AdsRunner.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }

    public class RewardedAd
    {
        readonly string m_UnitId;
        bool m_Loaded;

        public RewardedAd(string adUnitId)
        {
            m_UnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            MobileAds.Load(() => { m_Loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); },
                e => OnAdFailedToLoad?.Invoke(this, e));
        }

        public bool IsLoaded() => m_Loaded;

        // The viewer watches to the end: rewarded, then closed.
        public void Show()
        {
            if (!m_Loaded)
                return;
            m_Loaded = false;
            MobileAds.Shown.Add("reward video " + m_UnitId);
            Debug.Log("[Ads] reward video shown");
            AdsRunner.Later(() =>
            {
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    internal class AdsRunner : MonoBehaviour
    {
        static AdsRunner s_Instance;
        readonly List<Action> m_Due = new List<Action>();
        readonly List<Action> m_Waiting = new List<Action>();

        internal static void Later(Action action)
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("~GoogleMobileAds");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<AdsRunner>();
            }
            s_Instance.m_Waiting.Add(action);
        }

        void Update()
        {
            List<Action> due = new List<Action>(m_Due);
            m_Due.Clear();
            foreach (Action a in due)
                a();
            m_Due.AddRange(m_Waiting);
            m_Waiting.Clear();
        }
    }
}
