/*
 * Plain settings object for ad and continue options, with defaults.
 */
using UnityEngine;

public class OnlineConfig
{
    public bool allowWatchToContiue = true;
    public bool allowAds = true;
    public int adsInterval = 1;
    public int minLevel = 6;
    public bool firstAdsOverride = true;
}
