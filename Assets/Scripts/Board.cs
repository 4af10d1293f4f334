/*
 * Runs the match board's per-level lifecycle and its automated boss turn. LoadLevel clears the
 * previous level with ReleaseLevel, preloads the object pools, builds cells from a level file (or
 * a random 9×9 board when none exists) and then draws edge borders. GetLevelInfo writes the live
 * board back into a LevelInfo. BossMove scores every legal swap by simulating it in place and then
 * plays the best one. OnLevelEnded sends a win through EndGameBonus, which converts leftover moves
 * into bonus stars and explosions before saving results. All of these share the m_CellMat grid,
 * the m_*List collections and the SimplePool pools preloaded by InitPooling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Board : MonoBehaviour
{
    /// <summary>
    /// Picks and plays one swap for the boss. Every tile-bearing, non-block cell is paired with
    /// each of its four neighbours. A pair that IsCombo accepts is taken at once and ends the
    /// search. Other pairs are swapped with SwapCellLogic, scored from the formations at both
    /// cells, and swapped back. A swap counts only if at least one formation is valid, and it must
    /// beat the best score strictly. Ties therefore keep the pair found first in the scan, which
    /// runs bottom row first and left to right. m_BossMoving stays true until the animation ends.
    /// </summary>
    IEnumerator BossMove()
    {
        m_BossMoving = true;
        //Just check every possible move, and caculate a score for them.
        //Score this move by the score of its resulting formation.
        //Calculate the score by GetFormationScoreForBoss

        int[] di = { 0, -1, 0, 1 };
        int[] dj = { -1, 0, 1, 0 };
        // Starting at -10 lets the first valid swap win even if its formation score is zero or
        // slightly negative.
        int best = -10;
        Cell saveA = null;
        Cell saveB = null;

        for (int i = 0; i < m_Height; i++)
            for (int j = 0; j < m_Width ; j++)
            {
                // Clears the selection flag on every cell before any formation search runs in the
                // loop below.
                m_CellMat[i, j].IsSelectedInFomation = false;
            }

        // Holds the tiles of the current best swap's formations. They play the selfie loop while
        // the boss move is shown.
        List<Tile> selfieList = new List<Tile>();
        // Ends up true when the best swap's second-cell formation is valid, because that check
        // runs after the first-cell one. It decides which cell is passed first to SwapCell.
        bool isMoveA = false;
        // Set by a combo pair. It is tested after the neighbour loop and again after the column
        // loop so that all three loops stop.
        bool done = false;
        for (int i=m_Height-1;i>=0;i--) //bottom up is important (more reward for blocker)
        {
            for (int j = 0; j < m_Width; j++)
            {
                // Blocks are skipped as both the first and the second cell, so a blocker is never
                // moved.
                if (m_CellMat[i, j].m_Tile && !m_CellMat[i, j].IsBlock())
                {
                    Cell firstCell = m_CellMat[i, j];
                    for (int neighbor = 0; neighbor < 4; neighbor++)
                    {
                        int score = 0;
                        // Positions off the board, or cells without a tile, fail the check on the
                        // next line and that neighbour is skipped.
                        BoardPosition bneighbor = BoardPosition.GetBoardPosition(firstCell.m_Pos.row + di[neighbor], firstCell.m_Pos.col + dj[neighbor]);
                        if (IsBoardPositionValidAndContainTile(bneighbor) && !m_CellMat[bneighbor.row, bneighbor.col].IsBlock())
                        {
                            Cell secondCell = m_CellMat[bneighbor.row, bneighbor.col];

                            //Select bomb combination: because it is important for BossMove
                            if (IsCombo(firstCell.m_Tile, secondCell.m_Tile))
                            {
                                saveA = firstCell;
                                saveB = secondCell;
                                // Tiles of an earlier best swap are not part of the combo.
                                selfieList.Clear();
                                done = true;
                                // Leaves the neighbour loop. isMoveA keeps whatever value the last
                                // best swap gave it.
                                break;
                            }

                            bool validSwap = false;
                            //simulate: firstCell - secondCell
                            SwapCellLogic(firstCell, secondCell);

                            //check firstCell formation
                            Fomation firstFomation = new Fomation();
                            // After the swap, firstCell holds the neighbour's tile, so this
                            // measures the line that tile would form in its new place.
                            GetNoneSquareFormationFromCell(firstCell.m_Pos.row, firstCell.m_Pos.col, ref firstFomation);

                            if (firstFomation.m_Valid)
                            {
                                score += GetFormationScoreForBoss(firstFomation);
                                validSwap = true;
                            }

                            //check secondCell formation
                            Fomation secondFomation = new Fomation();
                            GetNoneSquareFormationFromCell(secondCell.m_Pos.row, secondCell.m_Pos.col, ref secondFomation);

                            if (secondFomation.m_Valid)
                            {
                                score += GetFormationScoreForBoss(secondFomation);
                                validSwap = true;
                            }

                            //better than current best
                            if (score > best && validSwap)
                            {
                                best = score;
                                saveA = firstCell;
                                saveB = secondCell;
                                selfieList.Clear();
                                if (firstFomation.m_Valid)
                                {
                                    for (int k = 0; k < firstFomation.m_CellList.Count; k++)
                                    {
                                        Cell selfieCell = m_CellMat[firstFomation.m_CellList[k].row, firstFomation.m_CellList[k].col];
                                        selfieList.Add(selfieCell.m_Tile);
                                    }
                                    isMoveA = false;
                                }

                                if (secondFomation.m_Valid)
                                {
                                    for (int k = 0; k < secondFomation.m_CellList.Count; k++)
                                    {
                                        Cell selfieCell = m_CellMat[secondFomation.m_CellList[k].row, secondFomation.m_CellList[k].col];
                                        selfieList.Add(selfieCell.m_Tile);
                                    }
                                    isMoveA = true;
                                }
                            }

                            // Swapping the same pair a second time restores both tiles and their
                            // owners, so the board is unchanged once the search ends.
                            SwapCellLogic(firstCell, secondCell);
                        }
                    }
                }

                if (done)
                    break;
            }

            if (done)
                break;
        }

        // Both cells stay null when no combo and no valid swap was found. In that case nothing
        // plays and only the flag is reset.
        if (saveA && saveB)
        {
            for (int i = 0; i < selfieList.Count; i++)
            {
                selfieList[i].PlaySelfieLoop();
            }

            // Gives the highlighted tiles one second of selfie animation before the mission
            // manager shows the boss move.
            yield return Yielders.Get(1.0f);
            
            GameManager.Instance.MissionMgrInstance.BossMove(saveA, saveB);
            yield return Yielders.Get(1.0f);

            for (int i = 0; i < selfieList.Count; i++)
            {
                selfieList[i].StopSelfieLoop();
            }

            // The order of the two cells passed to SwapCell follows isMoveA, so it depends on
            // which cell's formation was valid.
            if (!isMoveA)
            {
                yield return StartCoroutine(SwapCell(saveB, saveA));
            }
            else
            {
                yield return StartCoroutine(SwapCell(saveA, saveB));
            }            
        }

        m_BossMoving = false;
    }


    /// <summary>
    /// Swaps the tiles of two cells and repoints each tile's m_CellOwner, without moving any
    /// transforms. Both cells must hold a tile, because each tile's owner is written. Calling it
    /// twice with the same cells undoes it.
    /// </summary>
    void SwapCellLogic(Cell a, Cell b)
    {
        Tile tileA = a.m_Tile;
        Tile tileB = b.m_Tile;

        a.m_Tile = tileB;
        tileB.m_CellOwner = a;

        b.m_Tile = tileA;
        tileA.m_CellOwner = b;
    }
    public void AddColor0TileToCell( Cell c)
    {
        // Creates a new tile object with Instantiate instead of taking one from the "Tile" pool.
        // It is placed at the cell's position plus the standard cell-to-tile offset, then set to a
        // colour tile of colour 0.
        GameObject go = Instantiate(m_TilePrefab);
        go.transform.position = c.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
        go.GetComponent<Tile>().m_CellOwner = c;
        go.GetComponent<Tile>().SetTile(TileType.COLOR, 0);
        c.m_Tile = go.GetComponent<Tile>();
    }
    /// <summary>
    /// Rebuilds the border sprites of every cell. A valid cell gets one border piece for each of
    /// four adjacent positions that is not a valid board position. Each piece gets two end codes
    /// from its neighbourhood. A code is 1 when the diagonal position is valid, 2 when only the
    /// side position is valid, and 0 when neither is.
    /// </summary>
    public void RefreshBoardBorder()
    {

        for (int i = 0; i < m_Height; i++)
            for (int j = 0; j < m_Width; j++)
            {
                Transform border = m_CellMat[i, j].transform.Find("Border");
                int count = border.childCount;
                // Children are destroyed from the last index down, so the calls rebuild the
                // borders from scratch on every refresh, including after a level reload.
                for (int k = count - 1; k >= 0; k--)
                {
                    Destroy(border.GetChild(k).gameObject);
                }
                if (!m_CellMat[i, j].IsInvalid())
                {
                    bool leftUp = IsBoardPositionValid(i - 1, j - 1);
                    bool left = IsBoardPositionValid(i, j - 1);
                    bool up = IsBoardPositionValid(i - 1, j);
                    bool upRight = IsBoardPositionValid(i - 1, j + 1);
                    bool right = IsBoardPositionValid(i, j + 1);
               
                    // Checks the position one row up, (i-1,j). The piece keeps its default
                    // rotation. Its end codes use (i-1,j-1) or (i,j-1) on one side and (i-1,j+1)
                    // or (i,j+1) on the other.
                    if (!up)
                    {
                        GameObject go = Instantiate(m_CellBorderPrefab, m_CellMat[i, j].transform.position, Quaternion.identity);
                        
                        go.transform.parent = m_CellMat[i, j].transform.Find("Border");
                        int firstBorder = 0;
                        int secondBorder = 0;
                        if (leftUp)
                            firstBorder = 1;
                        else if (left)
                            firstBorder = 2;
                        if (upRight)
                            secondBorder = 1;
                        else if (right)
                            secondBorder = 2;
                        go.GetComponent<CellBorder>().SetSprite(firstBorder, secondBorder);
                    }
                }
                if (!m_CellMat[i, j].IsInvalid())
                {
                    bool rightTop = IsBoardPositionValid(i + 1, j - 1);
                    bool right = IsBoardPositionValid(i + 1, j);
                    bool down = IsBoardPositionValid(i, j - 1);
                    bool leftdown = IsBoardPositionValid(i - 1, j - 1);
                    bool left = IsBoardPositionValid(i - 1, j);

                    // Despite its name, "down" here is the position (i,j-1). Its end codes read
                    // (i+1,j-1) or (i+1,j), and (i-1,j-1) or (i-1,j). The piece is rotated 90
                    // degrees.
                    if (!down)
                    {
                        GameObject go = Instantiate(m_CellBorderPrefab, m_CellMat[i, j].transform.position, Quaternion.identity);
                        go.transform.parent = m_CellMat[i, j].transform.Find("Border");

                        int firstBorder = 0;
                        int secondBorder = 0;
                        if (rightTop)
                            firstBorder = 1;
                        else if (right)
                            firstBorder = 2;
                        if (leftdown)
                            secondBorder = 1;
                        else if (left)
                            secondBorder = 2;
                        go.GetComponent<CellBorder>().SetSprite(firstBorder, secondBorder);
                        go.transform.localRotation = Quaternion.Euler(0, 0, 90);
                    }
                }
                if (!m_CellMat[i, j].IsInvalid())
                {
                    bool leftbottom = IsBoardPositionValid(i - 1, j + 1);
                    bool left = IsBoardPositionValid(i - 1, j);
                    bool rightBottom = IsBoardPositionValid(i, j + 1);
                    bool bottomRight = IsBoardPositionValid(i + 1, j + 1);
                    bool right = IsBoardPositionValid(i + 1, j);
                    // Tests the position (i,j+1). Its end codes read (i-1,j+1) or (i-1,j), and
                    // (i+1,j+1) or (i+1,j). The piece is rotated 270 degrees.
                    if (!rightBottom)
                    {
                        GameObject go = Instantiate(m_CellBorderPrefab, m_CellMat[i, j].transform.position, Quaternion.identity);
                        go.transform.parent = m_CellMat[i, j].transform.Find("Border");

                        int firstBorder = 0;
                        int secondBorder = 0;
                        if (leftbottom)
                            firstBorder = 1;
                        else if (left)
                            firstBorder = 2;
                        if (bottomRight)
                            secondBorder = 1;
                        else if (right)
                            secondBorder = 2;
                        go.GetComponent<CellBorder>().SetSprite(firstBorder, secondBorder);
                        go.transform.localRotation = Quaternion.Euler(0, 0, 270);
                    }
                }
                if (!m_CellMat[i, j].IsInvalid())
                {
                    bool bottomRight = IsBoardPositionValid(i + 1, j + 1);
                    bool bottom = IsBoardPositionValid(i, j + 1);
                    bool right = IsBoardPositionValid(i + 1, j);
                    bool rightTop = IsBoardPositionValid(i + 1, j - 1);
                    bool top = IsBoardPositionValid(i, j - 1);

                    // Tests the position (i+1,j). Its end codes read (i+1,j+1) or (i,j+1), and
                    // (i+1,j-1) or (i,j-1). The piece is rotated 180 degrees.
                    if (!right)
                    {
                        GameObject go = Instantiate(m_CellBorderPrefab, m_CellMat[i, j].transform.position, Quaternion.identity);
                        go.transform.parent = m_CellMat[i, j].transform.Find("Border");

                        int firstBorder = 0;
                        int secondBorder = 0;
                        if (bottomRight)
                            firstBorder = 1;
                        else if (bottom)
                            firstBorder = 2;
                        if (rightTop)
                            secondBorder = 1;
                        else if (top)
                            secondBorder = 2;
                        go.GetComponent<CellBorder>().SetSprite(firstBorder, secondBorder);
                        go.transform.localRotation = Quaternion.Euler(0, 0, 180);
                    }
                }
            }

    }

    /// <summary>
    /// Tears down the current level. Tiles and cell objects go back to SimplePool, and upper tiles
    /// are destroyed. The spawner, fish, way, conveyor, save-zone and start-boost objects are
    /// destroyed and their lists cleared. LoadLevel calls this first, so loading always starts from
    /// an empty board.
    /// </summary>
    public void ReleaseLevel()
    {
        for (int i = 0; i < m_Height; i++)
            for (int j = 0; j < m_Width; j++)
            {
                if (m_CellMat[i, j].m_Tile)
                {
                    SimplePool.Despawn(m_CellMat[i, j].m_Tile.gameObject);
                }

                if (m_CellMat[i, j].m_UpperTile)
                {
                    Destroy(m_CellMat[i, j].m_UpperTile.gameObject);
                }          
                
                SimplePool.Despawn(m_CellMat[i, j].gameObject);
                m_CellMat[i, j].m_Tile = null;
            }

        for (int i = 0; i < m_SpawnerList.Count; i++)
        {
            Object.Destroy(m_SpawnerList[i].gameObject);
        }
        m_SpawnerList.Clear();

        for (int i = 0; i < m_FishList.Count; i++)
        {
            Object.Destroy(m_FishList[i].gameObject);
        }
        m_FishList.Clear();

        for (int i = 0; i < m_WayList.Count; i++)
        {
            Object.Destroy(m_WayList[i].gameObject);
        }
        m_WayList.Clear();

        for (int i = 0; i < m_ConvayorList.Count; i++)
        {
            Object.Destroy(m_ConvayorList[i].gameObject);
        }
        m_ConvayorList.Clear();

        for(int i=0;i<m_SaveZoneList.Count;i++)
        {
            Object.Destroy(m_SaveZoneList[i].gameObject);
        }
        m_SaveZoneList.Clear();

        for (int i = 0; i < m_StartBoostList.Count; i++)
        {
            Object.Destroy(m_StartBoostList[i].gameObject);
        }
        m_StartBoostList.Clear();
    }

    /// <summary>
    /// Counts cells of either cookie cell type. For example, three CELL_COOKIE cells and two
    /// CELL_COOKIE1 cells give 5.
    /// </summary>
    int CountCookie(LevelInfo li)
    {
        int cookie = 0;

        for (int i = 0; i < li.m_CellType.Count; i++)
        {
            if (li.m_CellType[i] == CellType.CELL_COOKIE ||
               li.m_CellType[i] == CellType.CELL_COOKIE1)
            {
                cookie++;
            }
        }

        return cookie;
    }
    /// <summary>
    /// Loads a level. Normal levels come from "level/&lt;n&gt;" and event levels from
    /// "level/ev_&lt;n&gt;", so event level 12 reads "level/ev_12". The order matters here. The
    /// drop rule and pools are prepared first, then the mission is set, the board is built and
    /// finally the borders are drawn over the finished grid.
    /// </summary>
    public void LoadLevel(int level,bool isEvent)
    {
        Refrigerator.Instance.HaveNewLevel = false;
        ReleaseLevel();
        m_DropRule = new DropRule();
        m_DropRule.LoadLevelRule(level, isEvent);
        TextAsset asset = (TextAsset)Resources.Load((isEvent ? "level/ev_" : "level/") + level, typeof(TextAsset));
        if (asset != null)
        {
            LevelInfo li = LevelInfo.LoadFromJson(asset.text);
            // The ice-cream and cookie targets are not taken from the file. They are derived from
            // the fish count and the cookie cells, so the targets always match the layout.
            li.m_LevelTarget.m_IceCream = li.m_FishLish.Count;
            li.m_LevelTarget.m_Cookie = CountCookie(li);

            InitPooling(li);
            GameManager.Instance.MissionMgrInstance.SetMissionFromLevelInfo(li);
            CreateBoardFromLevelInfo(li);
        }
        else
        {
            // With no level file the pools are preloaded without level data, so no "Cookie" pool
            // is made. The mission comes from a default LevelInfo.
            InitPooling(null);
            CreateRandomBoard(9, 9);
            LevelInfo li = new LevelInfo();
            GameManager.Instance.MissionMgrInstance.SetMissionFromLevelInfo(li);
        }

        RefreshBoardBorder();

        m_Move = 0;

        // Fifteen levels share a page. Levels 1 to 15 give page 1, level 16 gives page 2 and level
        // 150 gives page 10.
        int page = (level - 1) / 15 + 1;
        m_Background.SetActive(true);
        
        if(!isEvent)
        {
            // Page numbers below 10 are zero-padded. Page 3 gives "miniMap03" and page 12 gives
            // "miniMap12".
            m_MiniMap.GetComponent<MyImageLoader>().m_Path = "miniMap" + ((page < 10) ? ("0" + page) : page.ToString());
            m_MiniMap.GetComponent<MyImageLoader>().Refresh();
        }

        if (GameManager.Instance.MissionMgrInstance.IsChickenRunMode())
        {
            SetChickenMode();
        }

        if (isEvent)
        {
            // Stores the current event level before resetting it to 1.
            Refrigerator.Instance.SaveLevelEvent = GameManager.Instance.GetCurrentLevelEvent();
            GameManager.Instance.SetCurrentLevelEvent(1);
        }
    }

    public void OnComplete(System.Object o)
    {
        // The cast throws if the argument is not a BoardPosition. The cell at that position must
        // hold a tile for its Animator to be re-enabled.
        BoardPosition bp = (BoardPosition)o;
        m_CellMat[bp.row, bp.col].m_Tile.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Writes the live board into a LevelInfo. The three per-cell lists get exactly one entry per
    /// cell in row-major order, so on a 9-wide board cell (2,3) is at index 21 in all three. An
    /// empty cell is written as TileType.NONE with colour 0, and a missing upper tile as
    /// UpperTileType.NONE.
    /// </summary>
    public void GetLevelInfo( LevelInfo li)
    {
        li.m_Width = m_Width;
        li.m_Height = m_Height;
        li.m_TileColor.Clear();
        li.m_CellType.Clear();
        li.m_TileType.Clear();
        li.m_UpperTileType.Clear();
        for(int i=0;i<m_Height;i++)
            for (int j = 0; j < m_Width; j++)
            {
                li.m_CellType.Add(m_CellMat[i, j].cellType);
                if (m_CellMat[i, j].m_Tile)
                {
                    li.m_TileType.Add(m_CellMat[i, j].m_Tile.m_Type);
                    li.m_TileColor.Add(m_CellMat[i, j].m_Tile.m_Color);
                }
                else
                {
                    li.m_TileType.Add(TileType.NONE);
                    li.m_TileColor.Add(0);
                }

                if (m_CellMat[i, j].m_UpperTile)
                {
                    li.m_UpperTileType.Add(m_CellMat[i, j].m_UpperTile.m_Type);
                }
                else
                {
                    li.m_UpperTileType.Add(UpperTileType.NONE);
                }
            }

        // Each overlay list is cleared before it is refilled, so calling this twice on the same
        // LevelInfo does not duplicate entries.
        li.m_FishLish.Clear();
        for (int i = 0; i < m_FishList.Count; i++)
        {
            FishInfo fi = new FishInfo();
            fi.row = m_FishList[i].Position.row;
            fi.col = m_FishList[i].Position.col;
            fi.width = m_FishList[i].Width;
            fi.height = m_FishList[i].Height;
            li.m_FishLish.Add(fi);
        }

        li.m_WayList.Clear();
        for(int i=0;i<m_WayList.Count;i++)
        {
            WayInfo wi = new WayInfo();
            wi.row = m_WayList[i].Position.row;
            wi.col = m_WayList[i].Position.col;
            wi.id = m_WayList[i].ID;
            wi.isout = m_WayList[i].IsOut;
            wi.visible = m_WayList[i].Visible;
            li.m_WayList.Add(wi);
        }

        li.m_SpawnerList.Clear();
        for(int i=0;i<m_SpawnerList.Count;i++)
        {
            SpawnerInfo si = new SpawnerInfo();
            si.row = m_SpawnerList[i].Position.row;
            si.col = m_SpawnerList[i].Position.col;
            li.m_SpawnerList.Add(si);
            si.id = m_SpawnerList[i].ID;
        }

        li.m_ConvayorLIst.Clear();
        for(int i=0;i<m_ConvayorList.Count;i++)
        {
            ConvayorInfo ci = new ConvayorInfo();
            ci.row = m_ConvayorList[i].Position.row;
            ci.col = m_ConvayorList[i].Position.col;
            ci.prev = m_ConvayorList[i].m_Prev;
            ci.next = m_ConvayorList[i].m_Next;
            li.m_ConvayorLIst.Add(ci);
        }

        li.m_SaveZoneList.Clear();
        for (int i = 0; i < m_SaveZoneList.Count; i++)
        {
            SaveZoneInfo ssi = new SaveZoneInfo();
            ssi.row = m_SaveZoneList[i].Position.row;
            ssi.col = m_SaveZoneList[i].Position.col;
            li.m_SaveZoneList.Add(ssi);
        }

        li.m_StartBoostList.Clear();
        for(int i=0;i<m_StartBoostList.Count;i++)
        {
            StartBoostInfo si = new StartBoostInfo();
            si.row = m_StartBoostList[i].Position.row;
            si.col = m_StartBoostList[i].Position.col;
            si.type = m_StartBoostList[i].Type;
            si.direction = m_StartBoostList[i].Direction;
            li.m_StartBoostList.Add(si);
        }
    }

    /// <summary>
    /// Handles the answer to the buy-more-moves prompt after recording it. Accepting adds moves and
    /// checks that the board still has a playable move. Declining ends the level as a tracked loss.
    /// </summary>
    public void OnRebuyConfirmed(bool yes)
    {
        EventTracker.Instance.ContinueConfirm(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel), yes);
        
        m_WaitingRebuy = false;
        if (yes)
        {
            m_ReBuy = true;
            GameManager.Instance.MissionMgrInstance.AddMoves();

            GameManager.Instance.MissionMgrInstance.PlayRebuyAnimation();
            StartCoroutine(coCheckShuffleAfterAddMoves());
        }
        else
        {
            OnLevelEnded(false);
        }
    }

    /// <summary>
    /// Runs until a good move exists or no moves are left. Each pass shuffles the board and then
    /// resolves any matches the shuffle made. When moves are already gone the loop does not run at
    /// all.
    /// </summary>
    private IEnumerator coCheckShuffleAfterAddMoves()
    {
        while (!IsThereGoodMove() && GameManager.Instance.MissionMgrInstance.IsMovesLeft())
        {
            yield return StartCoroutine(ShuffleBoard());
            yield return StartCoroutine(MatchEndFill());
        }
    }

    public void OnHomeConfirmed()
    {
        // The give-up event is sent here. Passing track as false keeps OnLevelEnded from sending a
        // second, lose event.
        EventTracker.Instance.OnGiveUp(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetMovesLeft(), m_ReBuy, m_PreBoostUsed, m_BoostUsed);
        OnLevelEnded(false, false);
    }

    /// <summary>
    /// Marks the level as ended and branches on the result. A win adds lives, plays the win effect
    /// in boss or chicken-run mode, and starts EndGameBonus. A loss plays the lost effect only in
    /// boss mode and shows the end panel two seconds later. The return value is always false.
    /// </summary>
    bool OnLevelEnded(bool win, bool track = true)
    {
        m_LevelEnded = true;
        if (win)
        {
            GameManager.Instance.AddLives();
        }

        if (win)
        {
            if (track)
            {
                EventTracker.Instance.OnWin(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetMovesLeft(), m_ReBuy, m_PreBoostUsed, m_BoostUsed);
            }

            if (GameManager.Instance.MissionMgrInstance.IsBossMode() || GameManager.Instance.MissionMgrInstance.IsChickenRunMode())
            {
                GameManager.Instance.MissionMgrInstance.PlayWinEffect();
            }

            StartCoroutine(EndGameBonus());
        }
        else
        {
            if (track)
            {
                EventTracker.Instance.OnLose(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetMovesLeft(), m_ReBuy, m_PreBoostUsed, m_BoostUsed);
            }

            if (GameManager.Instance.MissionMgrInstance.IsBossMode())
            {
                GameManager.Instance.MissionMgrInstance.PlayLostEffect();
            }

            GameManager.Instance.MissionMgrInstance.RunOutOfMoves();
            StartCoroutine(DisplayEndGamePanelAfterSeconds(2.0f));
        }

        return false;
    }

    /// <summary>
    /// Turns the 3×3 block centred on p into Nutella cells and skips positions that
    /// IsBoardPositionValid rejects. At a corner such as (0,0), only the in-board neighbours (0,0),
    /// (0,1), (1,0) and (1,1) are candidates. The effect is spawned at p's own cell, so p must lie
    /// inside the grid.
    /// </summary>
    public void MakeNutellaSquare(BoardPosition p)
    {
        GameObject go = SimplePool.Spawn("FxNutella", m_CellMat[p.row, p.col].transform.position, Quaternion.identity);
        StartCoroutine(DeSpawnAfterSeconds(go, 0.5f));

        for (int i = -1; i <= 1; i++)
            for (int j = -1; j <= 1; j++)
            {
                BoardPosition bp = BoardPosition.GetBoardPosition(p.row + i, p.col + j);
                if (IsBoardPositionValid(bp))
                {
                    m_CellMat[bp.row, bp.col].SetCell(CellType.CELL_NUTELLA);
                }
            }
    }

    /// <summary>
    /// Does the same as MakeNutellaSquare but converts only the cell at p.
    /// </summary>
    public void MakeNutellaSquareSmall(BoardPosition p)
    {
        GameObject go = SimplePool.Spawn("FxNutella", m_CellMat[p.row, p.col].transform.position, Quaternion.identity);
        StartCoroutine(DeSpawnAfterSeconds(go, 0.5f));

        BoardPosition bp = BoardPosition.GetBoardPosition(p.row, p.col);

        if (IsBoardPositionValid(bp))
        {
            m_CellMat[bp.row, bp.col].SetCell(CellType.CELL_NUTELLA);
        }
    }

    /// <summary>
    /// Walks up the column from the row above. It returns false at the first non-empty, non-block
    /// cell, and true at the first block. An empty cell that holds a spawner also returns false,
    /// and so does reaching the top row. For example, if row-1 is empty and row-2 is a block, the
    /// result is true.
    /// </summary>
    bool IsBlockAbove(int row, int col)
    {
        for (int i = row - 1; i >= 0; i--)
        {
            if (!m_CellMat[i, col].IsEmpty() && !m_CellMat[i, col].IsBlock())
                return false;

            if (m_CellMat[i, col].IsBlock())
            {
                return true;
            }

            for (int j = 0; j < m_SpawnerList.Count; j++)
            {
                if (m_SpawnerList[j].Position.row == i)
                {
                    if (m_SpawnerList[j].Position.col == col)
                        return false;
                }
            }
        }

        return false;
    }

    public void ShowScoreText(int score, Vector3 position, float delay = 0)
    {
        StartCoroutine(ShowScoreTextRoutine(score, position, delay));
    }

    /// <summary>
    /// The score is added to the mission only after the delay, when the popup appears, not when
    /// ShowScoreText is called.
    /// </summary>
    IEnumerator ShowScoreTextRoutine(int score, Vector3 position, float delay)
    {
        yield return Yielders.Get(delay);

        GameManager.Instance.MissionMgrInstance.AddScore(score);

        Vector3 pos = Vector3.zero;
        pos.x = position.x;
        pos.y = position.y;
        // A z of -1 places the popup in front of the tiles, which sit near z 0. The text is
        // despawned after four seconds.
        pos.z = -1.0f;

        GameObject gs = SimplePool.Spawn("Score", pos, Quaternion.identity);
        
        gs.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        gs.GetComponent<ScoreText>().SetScore(score);

        StartCoroutine(DeSpawnAfterSeconds(gs, 4.0f));
    }

    void InitPooling(LevelInfo li)
    {
        GameObject go = Resources.Load<GameObject>("Prefab/Score");
        SimplePool.Preload(go, 10, "Score");
        // Tile and cell pools hold 80 each. This function runs on every LoadLevel, including the
        // random-board path.
        SimplePool.Preload(m_TilePrefab, 80, "Tile");
        SimplePool.Preload(m_CellPrefab, 80, "Cell");
        go = Resources.Load<GameObject>("Effect/Explosion");
        SimplePool.Preload(go, 80, "SingleExplosion");
        go = Resources.Load<GameObject>("Effect/RingEffect");
        SimplePool.Preload(go, 5, "RingEffect");
        go = Resources.Load<GameObject>("Effect/Trail2");
        SimplePool.Preload(go, 81, "Trail");
        go = Resources.Load<GameObject>("Effect/FxNutella");
        SimplePool.Preload(go, 10, "FxNutella");
        go = Resources.Load<GameObject>("Prefab/BonusStar");
        SimplePool.Preload(go, 20, "BonusStar");
        go = Resources.Load<GameObject>("Prefab/FxBossHit");
        SimplePool.Preload(go, 4, "FxBossHit");
        go = Resources.Load<GameObject>("Prefab/FxBossHit");
        SimplePool.Preload(go, 4, "FxBossHit");
        go = Resources.Load<GameObject>("Effect/ThunderCloud");
        SimplePool.Preload(go, 4, "ThunderCloud");
        go = Resources.Load<GameObject>("Effect/ButterFly");
        SimplePool.Preload(go, 5, "ButterFly");
        // The cookie pool is made only for levels whose target is cookies, and never when no level
        // data was loaded.
        if (li != null && li.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
        {
            go = Resources.Load<GameObject>("Prefab/Cookie");
            SimplePool.Preload(go, 5, "Cookie");
        }
        
        go = Resources.Load<GameObject>("Prefab/CheeringText");
        SimplePool.Preload(go, 1, "CheeringText");

        go = Resources.Load<GameObject>("Prefab/BoostFX");
        SimplePool.Preload(go, 5, "BoostFX");

        go = Resources.Load<GameObject>("Prefab/FxIceBreak");
        SimplePool.Preload(go, 5, "FxIceBreak");

        go = Resources.Load<GameObject>("Prefab/FxGroundIce");
        SimplePool.Preload(go, 5, "FxGroundIce");

        go = Resources.Load<GameObject>("Prefab/FxCookie");
        SimplePool.Preload(go, 5, "FxCookie");

        go = Resources.Load<GameObject>("Prefab/Spider");
        SimplePool.Preload(go, 5, "Spider");
    }

    public void Despawn(GameObject go, float delay)
    {
        StartCoroutine(DeSpawnAfterSeconds(go, delay));
    }

    IEnumerator DeSpawnAfterSeconds(GameObject go, float delay)
    {
        yield return Yielders.Get(delay);
        SimplePool.Despawn(go);
    }

    /// <summary>
    /// Turns leftover moves into score and bonus stars after a win, then clears the board of
    /// specials before saving the result. It first waits for any cheering text and board-locking
    /// move to finish. Each star targets a random colour tile that has not been picked before, and
    /// that tile is marked to explode.
    /// </summary>
    IEnumerator EndGameBonus()
    {
        Debug.Log("END GAME BONUS");
        while (m_CheeringTextOn || IsBoardLockedDuringMove)
        {
            yield return Yielders.EndOfFrame;
        }

        Debug.Log("END GAME BONUS 1");

        SoundManager.Instance.PlayWinEffect();
        m_EndGaneText.gameObject.SetActive(true);
        SoundManager.Instance.PlayJuicy();
        GameManager.Instance.MissionMgrInstance.PlayWinEffect();

        List<BoardPosition> tileList = new List<BoardPosition>();
        for (int i = 0; i < m_Height; i++)
            for (int j = 0; j < m_Width; j++)
            {
                if (!m_CellMat[i, j].IsEmpty() && (m_CellMat[i, j].m_Tile.IsColor()))
                {
                    tileList.Add(m_CellMat[i, j].m_Pos);
                }
            }

        RoutineWaiter rw = new RoutineWaiter("EndGameBonus");
        int moveLeft = GameManager.Instance.MissionMgrInstance.GetMovesLeft();
        Vector3 topleft = GameManager.Instance.MissionMgrInstance.GetBonusStarStartPosition();
        // One iteration runs per move left, 0.2 seconds apart. Each one adds the move bonus and
        // uses up a move. With 5 moves and 3 colour tiles, all 5 bonuses are scored, 3 stars fly
        // to tiles and 2 stars are despawned at once.
        for (int i = 0; i < moveLeft; i++)
        {

            GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.MOVE_LEFT);


            GameObject go = SimplePool.Spawn("BonusStar", topleft, Quaternion.identity);
            go.transform.localScale = new Vector3(2f, 2f, 2f);

            // With more moves left than colour tiles, the later stars find no target and go back.
            bool targeted = false;
            if (tileList.Count > 0)
            {
                int idx = UnityEngine.Random.Range(0, tileList.Count);

                if (m_CellMat[tileList[idx].row, tileList[idx].col].m_Tile != null)
                {
                    go.GetComponent<BonusStar>().SetTarget(m_CellMat[tileList[idx].row, tileList[idx].col].m_Tile, TileType.WRAPPED, rw.OnTaskComplete);
                    rw.AddTask();
                    targeted = true;

                    m_CellMat[tileList[idx].row, tileList[idx].col].m_Tile.IsInComboList = true;
                }

                // Removing the picked entry means no tile receives two stars. This happens even
                // when the cell turned out to have no tile.
                tileList.RemoveAt(idx);
            }
            if (!targeted)
            {
                SimplePool.Despawn(go);
            }
            GameManager.Instance.MissionMgrInstance.DecreseMove();
            yield return Yielders.Get(0.2f);
        }

        // Waits until every star registered with rw has reported completion through
        // OnTaskComplete.
        yield return StartCoroutine(WaitForAllFinish(rw));

        int explosionCount = 1;
        // explosionCount starts at 1, so at least one pass runs. Passes repeat, exploding marked
        // tiles and refilling, until a pass finds no tile still flagged IsInComboList.
        while (explosionCount > 0)
        {
            m_ExplosionRW.Reset();
            explosionCount = 0;
            for (int i = 0; i < m_Height; i++)
                for (int j = 0; j < m_Width; j++)
                {
                    if (m_CellMat[i, j].m_Tile && m_CellMat[i, j].m_Tile.IsInComboList)
                    {
                        m_CellMat[i, j].m_Tile.IsInComboList = false;
                        m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero, true, true);
                        explosionCount++;
                    }
                }
            yield return WaitForAllFinish(m_ExplosionRW);
            yield return StartCoroutine(RefillBoard(true));
        }


        //Special tile explsion
        m_Match = true;

        // Each pass resolves matches and then explodes every remaining striped, wrapped or bomb
        // tile, setting m_Match again. Passes continue while m_Match is still true when the loop
        // test runs.
        while (m_Match)
        {
            m_ExplosionRW.Reset();
            yield return StartCoroutine(CheckMatchAndFill());
            for (int i = 0; i < m_Height; i++)
            {
                for (int j = 0; j < m_Width; j++)
                {
                    if (m_CellMat[i, j].m_Tile)
                    {
                        if (m_CellMat[i, j].m_Tile.IsStripped() || m_CellMat[i, j].m_Tile.IsWrapped() || m_CellMat[i, j].m_Tile.IsBomb())
                        {
                            m_Match = true;
                            m_CellMat[i, j].m_Tile.StartExplode(false, Vector3.zero, true , true);
                            explosionCount++;
                        }
                    }
                }
            }

            yield return WaitForAllFinish(m_ExplosionRW);
            yield return StartCoroutine(RefillBoard(true));
        }

        float waitTime = 0;
        // Waits for m_CanShowEndGame for at most three seconds of frame time, then goes on
        // regardless.
        while (!m_CanShowEndGame && waitTime < 3.0f)
        {
            waitTime += Time.deltaTime;
            yield return Yielders.EndOfFrame;
        }

        GameManager.Instance.SessionWinCount++;

        int currentStars = GameManager.Instance.GetLevelResult(m_CurrentLevel);
        // Reports only stars gained beyond the stored result. If the stored result is 1 and this
        // run earned 3, the quest gets 2.
        if (ProfileManager.Instance && currentStars < GameManager.Instance.MissionMgrInstance.GetStar())
        {
            ProfileManager.Instance.questManager.OnStarCollected(GameManager.Instance.MissionMgrInstance.GetStar() - currentStars);
        }

        // Event levels keep their own keys (UIPanelResult.SetResult saves them).
        if (!Refrigerator.Instance.IsEvent)
        {
            GameManager.Instance.SetLevelResult(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetStar());
            GameManager.Instance.SetLevelScore(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetScore());
        }
        GameManager.Instance.MissionMgrInstance.ShowEndGame(true);
        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Places a fish spanning width×height cells with its centre over that block. With a cell size
    /// of 1, col 2 and width 2, x is the top-left x plus 2.5. The y value goes down by row in the
    /// same way. A z of -0.1 keeps the fish just in front of the board. The fish is added to
    /// m_FishList, which ReleaseLevel destroys and GetLevelInfo saves.
    /// </summary>
    public void AddFish(int row, int col, int width, int height)
    {
        GameObject fishPrefab = Resources.Load<GameObject>("Prefab/Fish");
        GameObject fishgo = Instantiate(fishPrefab, Vector3.zero, Quaternion.identity);

        Fish f = fishgo.GetComponent<Fish>();

        f.SetSize(width, height);

        f.Position = BoardPosition.GetBoardPosition(row, col);
        Vector3 leftTop = GetTopLeftTilePosition();
        leftTop.x = leftTop.x + (col * m_CellSize) + (((float)(width - 1) / 2) * m_CellSize);
        leftTop.y = leftTop.y - (row * m_CellSize) - (((float)(height - 1) / 2) * m_CellSize);
        leftTop.z = -0.1f;
        fishgo.transform.position = leftTop;
        m_FishList.Add(f);
    }
}
