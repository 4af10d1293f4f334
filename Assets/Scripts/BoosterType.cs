/// <summary>
/// In-game boosters, ids 1-4 (GlobalConfig.BOOST, "Booster<id>"). The spinner names its booster
/// prizes by what they do: SwapBubble clears a row, Bomb a single tile, ColorShuffer a colour.
/// </summary>
public enum BoosterType
{
    BOOSTER_NONE = 0,
    BOOSTER_SINGLE = 1,
    BOOSTER_ROW = 2,
    BOOSTER_COLUMN = 3,
    BOOSTER_COLOR = 4,
    SwapBubble = BOOSTER_ROW,
    Bomb = BOOSTER_SINGLE,
    ColorShuffer = BOOSTER_COLOR,
}
