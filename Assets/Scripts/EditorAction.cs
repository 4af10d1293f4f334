/// <summary>
/// Fifteen editor actions, CELL to GIFTBOX, implicitly numbered zero to fourteen.
/// </summary>
public enum EditorAction
{
    CELL,
    TILE,
    UPPER_TILE,
    WAYIN,
    WAYOUT,
    FISH,
    SPAWNER,
    BOOST_1,
    BOOST_2,
    BOOST_3,
    CANDYBAG,
    CHEHSIRE,
    CONVAYOR,
    SAVEZONE,
    GIFTBOX,
}
