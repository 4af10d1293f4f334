/*
 * Coordinates the active level goal. SetMissionFromLevelInfo resets the score, destroys any
 * earlier mode objects, instantiates one mode prefab for the level's target type and stores the
 * LevelInfo, which most other methods read to choose the mode to forward to. Moves are kept as a
 * used count against the level's move limit, so moves left is limit minus used, and the moves box
 * is refreshed after every change. Tile collection happens in two calls: WillBeEarn picks the
 * receiving mode and OnTileEarn later delivers to it, with the Cheshire flag carried between them.
 * CheckEndGame combines moves left with the mode's completion check, and the score feeds both the
 * score bar and GetStar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the active level goal: creates one mode object per goal type, counts moves and score, and
/// routes game events to that mode.
/// </summary>
public class MissionManager : MonoBehaviour
{
    public StyleText m_TextMoves;
    public StyleText m_TextOrderLeft;
    /// <summary>
    /// Gets the star thresholds during mission setup and the running total on every AddScore.
    /// </summary>
    public UIScoreBar m_ScoreBar;
    /// <summary>
    /// Running total since the last ResetScore; only AddScore raises it.
    /// </summary>
    private int m_Score = 0;
    /// <summary>
    /// Set to zero in SetMissionFromLevelInfo and raised by one in OnTileMoved and DecreseMove;
    /// AddMoves leaves it alone and changes the limit instead.
    /// </summary>
    private int m_Moves = 0;

    /// <summary>
    /// Most methods read the target type or move limit from here, so SetMissionFromLevelInfo has to
    /// run before them.
    /// </summary>
    private LevelInfo m_LevelInfo;

    public GameObject m_EndGamePopup;

    private FishMode m_FishMode;
    private CookieMode m_CookieMode;
    private GuestMode m_GuestMode;
    private BossMode m_BossMode;
    private ChickenMode m_ChickenMode;
    /// <summary>
    /// Unlike the five goal modes, this one is assigned from outside rather than instantiated here,
    /// and SetMissionFromLevelInfo does not destroy it.
    /// </summary>
    public CheshireMode m_CheshireMode;
    /// <summary>
    /// Becomes true only when EnterCheshrieMode's delayed action runs, and false again in
    /// ExitCheshrieMode; WillBeEarn reads it to route tiles.
    /// </summary>
    private bool m_IsCheshireEnabled;

    /// <summary>
    /// Each prefab must carry the component for its goal, since the GetComponent results are used
    /// without a null check.
    /// </summary>
    public GameObject[] m_GameModePrefab;

    private MovesBox m_MoveBox;

    void Awake()
    {
        // Registers itself globally; OnDestroy clears this entry.
        GameManager.Instance.MissionMgrInstance = this;
    }

    void Start()
    {
        // MovesBox sets this in its Awake, so it should exist by Start; RefreshMoveText skips
        // while it is null.
        m_MoveBox = SharedReference.movesBox;
        RefreshMoveText();
    }

    void Update()
    {

    }

    /// <summary>
    /// Cheshire collection is used when the tile was flagged for it in WillBeEarn, even if the mode
    /// has ended while the tile flew; otherwise it counts toward orders and scores ORDER points.
    /// </summary>
    public bool OnTileEarn(TileType type, int color, int orderid, bool cheshireMode)
    {
        if (cheshireMode)
        {
            return m_CheshireMode.OnTileEarn(type, color);
        }
        else
        {
            // Points are added before the guest mode is asked, so ORDER points are given even when
            // its OnTileEarn returns false.
            AddScore(ScoreConfig.ORDER);
            return m_GuestMode.OnTileEarn(type, color, orderid);
        }
    }

    public void OnCellEarn(CellType type, int color)
    {
        if (type == CellType.CELL_COOKIE)
        {

        }
    }

    /// <summary>
    /// Sets cheshireMode so the later OnTileEarn call goes to the same mode that accepted the tile.
    /// </summary>
    public bool WillBeEarn(TileType type, int color, ref Vector3 targetPos, ref int orderID, ref bool cheshireMode)
    {
        if (m_IsCheshireEnabled)
        {
            cheshireMode = true;
            return m_CheshireMode.WillBeEarn(type, color, ref targetPos);
        }
        else
        {
            cheshireMode = false;
            // With no order mode, for example on a cookie level, the tile is not claimed by any
            // mode and false is returned.
            if (m_GuestMode != null)
            {
                return m_GuestMode.WillBeEarn(type, color, ref targetPos, ref orderID);
            }
            return false;
        }
    }

    /// <summary>
    /// Only the mode for this level's goal is created, so the other mode fields stay null and calls
    /// that reach them will throw.
    /// </summary>
    public void SetMissionFromLevelInfo(LevelInfo li)
    {
        // A reload of the level (the playtest's next run) replaces the previous mode and its orders,
        // and starts the score afresh.
        ResetScore();
        MonoBehaviour[] modes = { m_GuestMode, m_FishMode, m_CookieMode, m_BossMode, m_ChickenMode };
        foreach (MonoBehaviour mode in modes)
        {
            if (mode != null)
                Destroy(mode.gameObject);
        }
        // The shared order box is emptied before any new mode is set up.
        SharedReference.orderBox.Clear();

        if (li.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            // Copies so the mode never edits the level data lists.
            List<int> typeNeed = new List<int>();
            List<int> quantityNeed = new List<int>();
            // The loop runs over m_TypeNeed, so m_Quantity must be at least as long; for example
            // types [2, 5] with quantities [10, 4] give guest targets of 10 of type 2 and 4 of
            // type 5.
            for (int i = 0; i < li.m_LevelTarget.m_TypeNeed.Count; i++)
            {
                typeNeed.Add(li.m_LevelTarget.m_TypeNeed[i]);
                quantityNeed.Add(li.m_LevelTarget.m_Quantity[i]);
            }
            
            // m_GameModePrefab is indexed by goal: 0 orders, 1 ice cream, 2 cookie, 3 boss, 4
            // chicken run.
            GameObject obj = GameObject.Instantiate(m_GameModePrefab[(int)LevelTargetType.ORDER], Vector3.zero, Quaternion.identity);
            m_GuestMode = obj.GetComponent<GuestMode>();
            // SetTarget runs as a coroutine here, so the guest targets may finish setting up over
            // later frames, while the other modes set theirs at once.
            StartCoroutine(m_GuestMode.SetTarget(typeNeed, quantityNeed));
        }
        else if (li.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            GameObject obj = GameObject.Instantiate(m_GameModePrefab[(int)LevelTargetType.ICE_CREAM], Vector3.zero, Quaternion.identity);
            m_FishMode = obj.GetComponent<FishMode>();
            m_FishMode.SetTarget(li.m_LevelTarget.m_IceCream);
        }
        else if (li.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            GameObject obj = GameObject.Instantiate(m_GameModePrefab[(int)LevelTargetType.COOKIE], Vector3.zero, Quaternion.identity);
            m_CookieMode = obj.GetComponent<CookieMode>();
            m_CookieMode.SetTarget(li.m_LevelTarget.m_Cookie);
        }
        else if (li.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            GameObject obj = GameObject.Instantiate(m_GameModePrefab[(int)LevelTargetType.BOSS], Vector3.zero, Quaternion.identity);
            m_BossMode = obj.GetComponent<BossMode>();
            m_BossMode.SetTarget(li.m_LevelTarget.m_Fairies);
        }
        else if (li.m_LevelTarget.m_TargetType == LevelTargetType.CHICKEN_RUN)
        {
            GameObject obj = GameObject.Instantiate(m_GameModePrefab[(int)LevelTargetType.CHICKEN_RUN], Vector3.zero, Quaternion.identity);
            m_ChickenMode = obj.GetComponent<ChickenMode>();
            // Chicken run uses the fairy count as its goal.
            m_ChickenMode.SetTarget(li.m_LevelTarget.m_Fairies);
        }

        // Stored before RefreshMoveText, which reads the move limit from it.
        m_LevelInfo = li;
        // m_Moves counts moves used, not moves left.
        m_Moves = 0;
        RefreshMoveText();

        // The bar gets the thresholds for display; GetStar reads them again from m_LevelInfo.
        m_ScoreBar.SetStarScore(li.m_LevelTarget.m_Star1, li.m_LevelTarget.m_Star2, li.m_LevelTarget.m_Star3);
        m_ScoreBar.SetScore(0);
    }

    public void EnterCheshrieMode()
    {
        m_CheshireMode.Enable();
        // Colors are sampled now, before the board can change during the delay below.
        int[] mostColorIndexes = GameManager.Instance.BoardInstance.GetTheMostColorInBoard();
        // The target is set after a short delay, using the colors sampled now; the goal count is a
        // random 15 to 19 because the upper bound is exclusive for ints. Tiles go to the cat only
        // once its order is set.
        StartCoroutine(DoActionAfterSeconds(0.57f, () => { m_CheshireMode.SetTarget(mostColorIndexes, UnityEngine.Random.Range(15, 20)); m_IsCheshireEnabled = true; }));
        // HideCurrentMode acts only for order and cookie goals; the other modes stay visible.
        HideCurrentMode();
    }

    private IEnumerator DoActionAfterSeconds(float secs, System.Action action)
    {
        yield return Yielders.Get(secs);
        action();
    }

    public void ExitCheshrieMode()
    {
        m_CheshireMode.Disable();
        // Clearing the flag sends new WillBeEarn calls to the guest mode again.
        m_IsCheshireEnabled = false;
        ShowCurrentMode();
    }

    public void OnTileMoved()
    {
        // Each board move uses one; for example a 20-move level shows 17 after three moves.
        m_Moves++;
        RefreshMoveText();
    }

    public void RefreshMoveText()
    {
        if (m_MoveBox != null)
        {
            // Display only; whether play may continue at zero is decided through IsMovesLeft and
            // CheckEndGame.
            m_MoveBox.SetMove(m_LevelInfo.m_LevelTarget.m_Moves - m_Moves);
        }
    }

    /// <summary>
    /// Does the same as OnTileMoved: a move is used.
    /// </summary>
    public void DecreseMove()
    {
        m_Moves++;
        RefreshMoveText();
    }

    public bool IsMissionComplete()
    {
        // Each branch forwards to the mode created for the same type in SetMissionFromLevelInfo,
        // so this chain and that one must list the same types.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            return m_GuestMode.IsCompleted();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            return m_FishMode.IsCompleted();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            return m_CookieMode.IsCompleted();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            // Boss and chicken run completion also depend on whether moves remain.
            return m_BossMode.IsCompleted(IsMovesLeft());
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.CHICKEN_RUN)
        {
            return m_ChickenMode.IsCompleted(IsMovesLeft());
        }
        // Any other target type never counts as complete.
        return false;
    }

    /// <summary>
    /// With a limit of 20, this is true after 19 moves and false after 20.
    /// </summary>
    public bool IsMovesLeft()
    {
        // Zero moves left counts as none left.
        return m_LevelInfo.m_LevelTarget.m_Moves - m_Moves > 0;
    }

    public void ShowEndGame(bool win)
    {
        // In-game objects on the board are put down before the result popup appears.
        GameManager.Instance.BoardInstance.PutIngameObjectDown();
        m_EndGamePopup.GetComponent<UIPopup>().Show();
        // The target type is passed as an int, together with the win flag, the final score and the
        // star count from the current thresholds.
        m_EndGamePopup.GetComponent<UIPanelResult>().SetResult(GameManager.Instance.MissionMgrInstance.GetMode(), win, m_Score,
            GetStar());
    }

    public void ResetScore()
    {
        // Does not update the score bar; SetMissionFromLevelInfo sets the bar to zero itself.
        m_Score = 0;
    }

    public void AddScore(int score)
    {
        m_Score += score;
        // The bar gets the running total, not the increment.
        m_ScoreBar.SetScore(m_Score);
    }

    public void RunOutOfMoves()
    {
        // Each goal type plays its own disappointment sound before notifying its mode; chicken run
        // plays no sound here.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            SoundManager.Instance.PlayDisappointOrder();
            m_GuestMode.RunOutOfMoves();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            SoundManager.Instance.PlayDisappointFish();
            m_FishMode.RunOutOfMoves();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            SoundManager.Instance.PlayDisappointTwin();
            m_CookieMode.RunOutOfMoves();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            SoundManager.Instance.PlayDisappointQueen();
            m_BossMode.RunOutOfMoves();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.CHICKEN_RUN)
        {
            m_ChickenMode.RunOutOfMoves();
        }
    }

    public int GetMovesLeft()
    {
        // Same difference that RefreshMoveText shows and IsMovesLeft tests.
        return m_LevelInfo.m_LevelTarget.m_Moves - m_Moves;
    }

    public void HandleFishFree(Fish fish)
    {
        // Uses m_FishMode with no target-type check, so callers must be on an ice cream level.
        m_FishMode.FeedFlamingo(fish);
        AddScore(ScoreConfig.FISH);
        // Quest progress is reported only when a ProfileManager instance exists.
        if (ProfileManager.Instance)
        {
            ProfileManager.Instance.questManager.OnFishCollected();
        }
    }

    public void HandleCookieCrack(Cell cell)
    {
        // Outside cookie levels a cracked cookie cell spawns nothing and adds no score.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            // A pooled Cookie object appears at the cell's position and is handed to the cookie
            // mode.
            GameObject cookie = SimplePool.Spawn("Cookie", cell.transform.position, Quaternion.identity);
            m_CookieMode.HandleCookieCrack(cookie.GetComponent<Cookie>());
            AddScore(ScoreConfig.COOKIE);
            if (ProfileManager.Instance)
            {
                ProfileManager.Instance.questManager.OnCookieCollected();
            }
        }
    }

    public void OnGreenRemoved()
    {
        // These jelly and fairy calls go straight to m_BossMode and so expect a boss level;
        // IsBossMode lets callers check that first.
        m_BossMode.OnGreenRemoved();
    }

    public void OnRedRemoved()
    {
        m_BossMode.OnRedRemoved();
    }

    public bool IsBossMode()
    {
        return m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS;
    }

    public void AddRedJelly()
    {
        m_BossMode.AddRedJelly();
    }

    public void AddGreenJelly()
    {
        m_BossMode.AddGreenJelly();
    }

    private void HideCurrentMode()
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.HideDishes();
            m_GuestMode.SleepGuests();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            m_CookieMode.HideDishes();
        }
    }

    private void ShowCurrentMode()
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.ShowDished();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            m_CookieMode.ShowDished();
        }
    }

    public int GetFomationScore(Fomation fm)
    {
        // The score for a formation comes from the active mode; boss, chicken run and any other
        // type give 0.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            return m_GuestMode.GetFomationScore(fm);
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            return m_FishMode.GetFomationScore(fm);
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            return m_CookieMode.GetFomationScore(fm);
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            return 0;
        }
        return 0;
    }

    public void BossMove(Cell a, Cell b)
    {
        // Picks a direction code from the two cells' grid positions: in the same row, 3 when b has
        // the larger column and 1 otherwise; in different rows, 4 when b has the larger row and 2
        // otherwise. Only the row and column order are compared, so a diagonal pair is decided by
        // its rows.
        if (a.m_Pos.row == b.m_Pos.row)
        {
            if (a.m_Pos.col < b.m_Pos.col)
            {
                m_BossMode.MakeAMove(a.transform.position, 3);
            }
            else
            {
                m_BossMode.MakeAMove(a.transform.position, 1);
            }
        }
        else if (a.m_Pos.row < b.m_Pos.row)
        {
            m_BossMode.MakeAMove(a.transform.position, 4);
        }
        else
        {
            m_BossMode.MakeAMove(a.transform.position, 2);
        }
    }

    public void PlayWinEffect()
    {
        // Order, ice cream, cookie and chicken run goals play their win animation and the board's
        // star effect, then allow the end screen after two seconds; the boss branch does nothing,
        // and PlayWinEffectBossMode enables the end screen with no wait.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.PlayWinAnimation();
            StartCoroutine(GameManager.Instance.BoardInstance.PlayFxStarEffect());
            StartCoroutine(DoAfterSeconds(2.00f));
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            m_FishMode.PlayWinAnimation();
            StartCoroutine(GameManager.Instance.BoardInstance.PlayFxStarEffect());
            StartCoroutine(DoAfterSeconds(2.00f));
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            m_CookieMode.PlayWinAnimation();
            StartCoroutine(GameManager.Instance.BoardInstance.PlayFxStarEffect());
            StartCoroutine(DoAfterSeconds(2.00f));
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.CHICKEN_RUN)
        {
            StartCoroutine(GameManager.Instance.BoardInstance.PlayFxStarEffect());
            m_ChickenMode.PlayWinAnimation();
            StartCoroutine(DoAfterSeconds(2.00f));
        }
    }

    public void PlayWinEffectBossMode()
    {
        StartCoroutine(GameManager.Instance.BoardInstance.PlayFxStarEffect());
        GameManager.Instance.BoardInstance.SetCanShowEndGame(true);
    }

    private IEnumerator DoAfterSeconds(float sec)
    {
        yield return Yielders.Get(sec);
        // Runs after the delay so the win animation can play before the board may show the end
        // screen.
        GameManager.Instance.BoardInstance.SetCanShowEndGame(true);
    }

    public void PlayLostEffect()
    {
        // Only boss and chicken run goals start an animation here; the other types do nothing.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            m_BossMode.PlayWinAnimation();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.CHICKEN_RUN)
        {
            m_ChickenMode.PlayLoseAnimation();
        }
    }

    /// <summary>
    /// While moves remain the game ends only on a win; once they run out it always ends and the
    /// result is whether the goal is met.
    /// </summary>
    public void CheckEndGame(ref bool ended, ref bool result)
    {
        if (IsMovesLeft())
        {
            ended = result = IsMissionComplete();
        }
        else
        {
            ended = true;
            result = IsMissionComplete();
        }
    }

    /// <summary>
    /// Only order levels fill the lists; for other types the caller's lists are left as they were.
    /// </summary>
    public void GetCurrentDemand(ref List<int> type, ref List<int> amount)
    {
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.GetCurrentDemand(ref type, ref amount);
        }
    }

    public int GetMode()
    {
        return (int)m_LevelInfo.m_LevelTarget.m_TargetType;
    }

    public int GetScore()
    {
        return m_Score;
    }

    /// <summary>
    /// Any score gives one star. Star3 is checked last, so it wins even if Star2 is set higher.
    /// </summary>
    public int GetStar()
    {
        // With thresholds 1000, 2000 and 5000, a score of 0 gives 1 star, 2500 gives 2 and 5000
        // gives 3; Star1 is never read.
        int star = 1;
        if (m_Score >= m_LevelInfo.m_LevelTarget.m_Star2)
        {
            star = 2;
        }
        if (m_Score >= m_LevelInfo.m_LevelTarget.m_Star3)
        {
            star = 3;
        }
        return star;
    }

    public bool IsInChesireMode()
    {
        return m_IsCheshireEnabled;
    }

    public void OnFairyBeginRelease(Tile tile)
    {
        m_BossMode.OnFairyBeginRelease(tile);
    }

    public void OnFairyRelease(Tile tile)
    {
        // Score and quest progress are added on release, not in OnFairyBeginRelease.
        m_BossMode.OnFairyRelease(tile);
        AddScore(ScoreConfig.FAIRY);
        if (ProfileManager.Instance)
        {
            ProfileManager.Instance.questManager.OnFriendCollected();
        }
    }

    public void OnFairyReach()
    {
    }

    public void SetFairyTile(Fairy fairy)
    {
        m_BossMode.SetFairyType(fairy);
    }

    public float GetProgress()
    {
        // Chicken run and any other type report 0.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            return m_GuestMode.GetProgress();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            return m_FishMode.GetProgress();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            return m_CookieMode.GetProgress();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
            return m_BossMode.GetProgress();
        }
        return 0.00f;
    }

    public void AddMoves()
    {
        // Raises the move limit instead of lowering moves used; for example 20 limit with 18 used
        // becomes 25 with 7 left.
        m_LevelInfo.m_LevelTarget.m_Moves += 5;
        RefreshMoveText();
    }

    public void OnDestroy()
    {
        GameManager.Instance.MissionMgrInstance = null;
    }

    public int GetCurrentGameMode()
    {
        // Returns the same value as GetMode.
        return (int)m_LevelInfo.m_LevelTarget.m_TargetType;
    }

    public Vector3 GetBonusStarStartPosition()
    {
        // Relies on m_MoveBox, which Start caches from SharedReference.
        return m_MoveBox.GetBonusStarStartPosition();
    }

    public void PlayFearAnimation()
    {
        // Fear animation plays only when three or fewer moves remain.
        if (GetMovesLeft() <= 3)
        {
            if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
            {
                m_GuestMode.PlayFearAnimation();
            }
            else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
            {
                m_FishMode.PlayFearAnimation();
            }
            else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
            {
                m_CookieMode.PlayFearAnimation();
            }
            else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
            {
            }
        }
    }

    public void PlayRebuyAnimation()
    {
        // Order, ice cream and cookie goals have a rebuy animation; the other types do nothing.
        if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
        {
            m_GuestMode.PlayRebuyAnimation();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
        {
            m_FishMode.PlayRebuyAnimation();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            m_CookieMode.PlayRebuyAnimation();
        }
        else if (m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
        {
        }
    }

    public bool IsChickenRunMode()
    {
        return m_LevelInfo.m_LevelTarget.m_TargetType == LevelTargetType.CHICKEN_RUN;
    }

    public void OnChickenRelease(Tile tile)
    {
        // Goes straight to m_ChickenMode, so callers should first check IsChickenRunMode.
        m_ChickenMode.OnChickenRelease(tile);

    }
}
