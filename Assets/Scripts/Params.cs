/*
 * Plain data holders for level, booster, continue and gold events. Each has only public fields,
 * and they carry level, try count, item IDs, results, move counts and amounts between callers.
 */
using UnityEngine;

public class EndLevelParmas
{
    public int level;
    public int tryCount;
    public int result;
    public int moveLeft;
    public bool continued;
    /// <summary>
    /// Per-item counts whose length and index meaning are set by whoever fills them.
    /// </summary>
    public int[] preBoostUsed;
    public int[] boostUsed;
}

public class PlayLevelParams
{
    public int level;
    public int tryCount;
}

public class UsePreboosterParams
{
    public int level;
    public int tryCount;
    public int preBoostID;
}

public class BuyPreboosterParams
{
    public int preBoostID;
}

public class UseBoostParams
{
    public int level;
    public int tryCount;
    public int boostID;
}

public class BuyBoostParams
{
    public int boostID;
}

public class ContinueConfirmParams
{
    public int level;
    public int tryCount;
    public bool result;
}

public class BuyGoldParams
{
    public int amount;
    public int total;
}
