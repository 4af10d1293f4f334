/// <summary>
/// Rules for one kind of ad: the network that serves it, the time an ad blocks the next one
/// (maxAdsTime) and the least gap between two (minAdsTime), in seconds, and how many requests
/// are skipped after an ad.
/// </summary>
public class AdsConfig
{
    public AdsMediationType adsMediationType = AdsMediationType.ADMOB;
    public double maxAdsTime = 60;
    public double minAdsTime = 20;
    public int remainingSkipAds;
}
