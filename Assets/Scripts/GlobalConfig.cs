/*
 * Holds game-wide settings as public static fields: store pack and boost prices, booster
 * descriptions, tips, a tile offset, unlock levels, store and review addresses, and event-mode
 * limits. None is readonly or const, so any code can change them at runtime.
 */
using UnityEngine;

public static class GlobalConfig
{
    //Pack Price
    public static int IAP_Pack1 = 100;
    /// <summary>
    /// Pack values rise with the pack number, from 100 for the first to 5900 for the fifth, with
    /// the starter pack at 400.
    /// </summary>
    public static int IAP_Pack2 = 540;
    public static int IAP_Pack3 = 1100;
    public static int IAP_Pack4 = 2300;
    public static int IAP_Pack5 = 5900;
    public static int IAP_STARTERPACK = 400;

    //Boot Price
    public static int[] START_BOOST = { 30, 60, 90 };
    /// <summary>
    /// Prices pair by index with the description arrays: three start boosts with START_BOOST_DES
    /// and four boosts with BOOST_DES. A new entry needs both arrays extended.
    /// </summary>
    public static int[] BOOST = { 30, 75, 75, 150 };
    public static int CONTINUE = 20;
    public static int FULL_LIVE = 100;
    public static string[] START_BOOST_DES = { "Start with a Strip-Strip combo", "Start with a Rainbow candy", "Start with a Wrap-Strip combo" };
    public static string[] BOOST_DES = { "Remove any object on the board", "Remove a row on the board", "Remove a column on the board", "Remove all candies with same color" };

    //Adventure Mode
    public static int MAX_LEVEL = 135;

    public static string[] sTipString = new string[]{
        "Match 3 candies of the same color to match them",
        "Match 4 in a row or column to create Stripped Candy",
        "Match 5 in a row or column to create powerful Rainbow Candy",
        "Match 2-by-2 square shape to create a Firefly",
        "Match a T or L shape to create Bomb Candy",
        "Combine special candies to create powerful combo",
        "Use special Candy to clear hard-to-reach object",
        "IceCube have layers, match next to them to remove a layer",
        "Cookie have layers, collect candy above them to remove a layer",
        "Combine Rainbow Candy with any others and see what happen"
    };

    //Spin 
    public static int SPIN_COST = 15;

    /// <summary>
    /// An offset of -0.5 along z only; x and y are zero.
    /// </summary>
    public static Vector3 CELL_TILE_DISTANCE = new Vector3(0, 0, -0.5f);

    //Unlock mode
    public static int LEVEL_UNLOCK_STARTBOOST = 11;
    /// <summary>
    /// Level numbers at which boosters unlock: start boosts at 11, in-game boosts at 7.
    /// </summary>
    public static int LEVEL_UNLOCK_BOOST = 7;

    //Promote
    public static string IOS_GAME_PROMO_LINK = "https://itunes.apple.com/us/app/sample-game/id0000000000?mt=8";
    public static string ANDROID_GAME_PROMO_LINK = "https://play.google.com/store/apps/details?id=com.example.samplegame";

    //Review
    public static string IOS_GAME_PROMO_LINK1 = IOS_GAME_PROMO_LINK;
    public static string ANDROID_GAME_PROMO_LINK1 = "https://play.google.com/store/apps/details?id=com.example.samplegame";
    public static string IOS_REVIEW_LINK = "https://itunes.apple.com/us/app/sample-game-two/id0000000001?ls=1&mt=8";
    public static string ANDROID_REVIEW_LINK = "market://details?id=com.example.samplegametwo";

    // Event mode
    public static int MAX_ORDER_TYPE = 9;
    public static int EVENT_MAX_LEVEL = 8;
    public static string EVENT_MODE_DESCRIPTION = "Help the Santa!!";
}
