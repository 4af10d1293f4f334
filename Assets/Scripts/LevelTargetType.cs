/// <summary>
/// Level goal kinds, zero to four; ProfileManager.ShareStory casts its gamemode to this.
/// </summary>
public enum LevelTargetType
{
    ORDER = 0,
    ICE_CREAM = 1,
    COOKIE = 2,
    BOSS = 3,
    CHICKEN_RUN = 4,
}
