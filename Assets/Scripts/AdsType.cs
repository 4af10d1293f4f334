/// <summary>
/// What ad to show: nothing, an interstitial or an offer.
/// </summary>
public enum AdsType
{
    NOTHING,
    INTERSTITIAL,
    OFFER,
}
