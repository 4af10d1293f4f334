/// <summary>
/// Points given for each thing collected or exploded.
/// </summary>
public static class ScoreConfig
{
    public static int COLOR_TILE = 20;
    public static int STRIPPED_TILE = 120;
    public static int WRAPPED_TILE = 200;
    public static int BOMB_TILE = 300;
    public static int MOVE_LEFT = 500;
    public static int ORDER = 100;
    public static int FISH = 1000;
    public static int COOKIE = 500;
    public static int FAIRY = 1000;
}
