/// <summary>
/// Ad networks an AdsConfig can name; ADMOB is its default.
/// </summary>
public enum AdsMediationType
{
    ADMOB,
    IRONSOURCE,
}
