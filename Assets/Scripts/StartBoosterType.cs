/// <summary>
/// Start boosts, ids 1-3 (GlobalConfig.START_BOOST, "StartBoost<id>").
/// </summary>
public enum StartBoosterType
{
    Rainbow = 1,
    Bomb = 2,
    CircleBomb = 3,
}
