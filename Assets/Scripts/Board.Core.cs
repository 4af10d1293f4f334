using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Core of the board: its state, lifecycle, lookups, creation, the player's input and the turn.
/// Matching and explosions are in Board.Match.cs, gravity and spawning in Board.Refill.cs.
/// </summary>
public partial class Board : MonoBehaviour
{
    #region Inspector
    public GameObject m_TilePrefab;
    public GameObject m_CellPrefab;
    public GameObject m_CellBorderPrefab;
    public GameObject m_FxStarPrefab;
    public GameObject m_Background;
    public GameObject m_MiniMap;
    public GameObject m_EndGaneText;
    public GameObject m_FXSelect;
    public TestingDashboard m_TestingDashboard;
    public float m_TimeToRepeatSuggest = 5.0f;
    public bool m_EditorMode = false;
    #endregion

    #region Grid
    // Indexed [row, col] and sized [m_Height, m_Width]; every entry is a live Cell once a board exists.
    Cell[,] m_CellMat = new Cell[0, 0];
    int m_Width = 0;
    int m_Height = 0;

    List<Way> m_WayList = new List<Way>();
    List<Fish> m_FishList = new List<Fish>();
    List<Spawner> m_SpawnerList = new List<Spawner>();
    List<Convayor> m_ConvayorList = new List<Convayor>();
    List<SaveZone> m_SaveZoneList = new List<SaveZone>();
    List<StartBoost> m_StartBoostList = new List<StartBoost>();

    List<int> m_LastSpawn = new List<int>();
    List<Force> m_ForceList = new List<Force>();
    DropRule m_DropRule;
    RoutineWaiter m_ExplosionRW = new RoutineWaiter("Explosion");
    #endregion

    #region Counters and flags
    int m_Move = 0;
    int m_Turn = 0;
    int m_CurrentLevel = 1;
    int m_MoveScore = 0;
    int m_CheatCount = 0;
    int m_FishFlying = 0;

    bool m_Match = false;
    bool m_LevelEnded = false;
    bool m_LevelStarted = false;
    bool m_WaitingRebuy = false;
    bool m_ReBuy = false;
    bool m_CanShowEndGame = false;
    bool m_CheeringTextOn = false;
    bool m_LogicEnded = false;
    bool m_BossMoving = false;
    bool m_IsBoostSelected = false;
    bool m_BoardLockedDuringBoost = false;
    bool m_IsRefilling = false;
    bool m_BoardLockedDuringMove = false;

    BoosterType m_CurrentBoost = BoosterType.BOOSTER_NONE;
    // Indexed by booster type minus 1 and by start boost type minus 1.
    int[] m_BoostUsed = new int[4];
    int[] m_PreBoostUsed = new int[3];

    float m_SuggestMoveTimer = 5.0f;
    float lastTimeSuggest = 0;
    Coroutine m_coTutorialSuggest;
    Cell m_MoveCellA;
    Cell m_MoveCellB;

    // Input: the cell pressed (or tapped first) and where the press began in world space.
    Cell m_SelectedCell;
    bool m_IsPressing = false;
    Vector3 m_PressPosition;

    // The most moves a turn's own reshuffle loop tries before it gives up.
    const int MAX_SHUFFLE_TRY = 20;
    // A move that explodes at least this many tiles shows the cheering text.
    const int CHEERING_MOVE_SCORE = 10;
    #endregion

    #region Properties
    public int CurrentLevel { get { return m_CurrentLevel; } }
    public int FishFlying { get { return m_FishFlying; } set { m_FishFlying = value; } }
    public bool IsBoardLockedDuringMove { get { return m_BoardLockedDuringMove; } }
    public bool IsPlaytest { get; private set; }
    public bool isShuffling { get; private set; }
    public bool isBlockTileAnchorForce { get; private set; }
    public bool SpiderHit { get; set; }
    public bool IsJamExploded { get; set; }
    #endregion

    #region Lifecycle
    void Awake()
    {
        GameManager.Instance.BoardInstance = this;
        m_CellMat = new Cell[0, 0];
        m_Width = 0;
        m_Height = 0;
        m_ExplosionRW = new RoutineWaiter("Explosion");
        m_BoostUsed = new int[4];
        m_PreBoostUsed = new int[3];

        // The editor builds a board from LevelEditor.Start, so the pools must exist first.
        if (m_EditorMode)
        {
            InitPooling(null);
        }
    }

    /// <summary>
    /// Play scene only: loads the level that Refrigerator names, takes a life and counts the try,
    /// then runs the autoplay (playtest) or the intro that ends in StartPlay.
    /// </summary>
    void Start()
    {
        if (m_EditorMode)
        {
            return;
        }

        // The level's objects belong to the play scene, also while the loading scene is still the
        // active one.
        SceneManager.SetActiveScene(gameObject.scene);
        m_CurrentLevel = Refrigerator.Instance.LevelToPlay;
        IsPlaytest = Refrigerator.Instance.PlaytestEnabled;
        // A playtest is asked for once by the editor; the next plain play must not autoplay.
        Refrigerator.Instance.PlaytestEnabled = false;

        LoadLevel(m_CurrentLevel, Refrigerator.Instance.IsEvent);
        m_SuggestMoveTimer = m_TimeToRepeatSuggest;

        if (IsPlaytest)
        {
            StartCoroutine(PlayTesting());
        }
        else
        {
            GameManager.Instance.DeduceLives();
            GameManager.Instance.OnLevelPlay(m_CurrentLevel);
            EventTracker.Instance.PlayLevel(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel));
            StartCoroutine(coPreStart());
        }
    }

    void Update()
    {
        if (m_EditorMode)
        {
            return;
        }

        UpdateForces();
        UpdateInput();

        if (IsIdle())
        {
            UpdateSuggestMove();
        }
    }

    /// <summary>
    /// Runs each force one frame and pushes the tiles around it; tiles stop easing back to their
    /// cells while any force is active.
    /// </summary>
    void UpdateForces()
    {
        for (int k = m_ForceList.Count - 1; k >= 0; k--)
        {
            Force f = m_ForceList[k];
            f.Update();
            for (int i = 0; i < m_Height; i++)
            {
                for (int j = 0; j < m_Width; j++)
                {
                    Tile t = m_CellMat[i, j].m_Tile;
                    if (t == null || t.IsMoving || t.IsFlying || t.IsExploding())
                    {
                        continue;
                    }
                    Vector3 d = t.transform.position - f.position;
                    d.z = 0;
                    float distance = d.magnitude;
                    // Force divides by the distance, so the tile at the centre is left alone.
                    if (distance > 0.01f && distance < f.radius)
                    {
                        f.ApplyForceToTile(t);
                    }
                }
            }
            if (f.IsCompleted())
            {
                m_ForceList.RemoveAt(k);
            }
        }
        isBlockTileAnchorForce = m_ForceList.Count > 0;
    }

    /// <summary>
    /// True when the level runs and nothing moves, so a hint may play.
    /// </summary>
    bool IsIdle()
    {
        return m_LevelStarted && !m_LevelEnded && !m_LogicEnded && !IsPlaytest && !m_WaitingRebuy && !m_BossMoving
            && !m_BoardLockedDuringMove && !m_BoardLockedDuringBoost && !m_IsRefilling && !isShuffling
            && m_Width > 0 && m_Height > 0;
    }
    #endregion

    #region Lookup and geometry
    public bool IsBoardPositionValid(int row, int col)
    {
        if (row < 0 || col < 0 || row >= m_Height || col >= m_Width)
        {
            return false;
        }
        return m_CellMat[row, col] != null && !m_CellMat[row, col].IsInvalid();
    }

    public bool IsBoardPositionValid(BoardPosition bp)
    {
        return IsBoardPositionValid(bp.row, bp.col);
    }

    public bool IsBoardPositionValidAndContainTile(int row, int col)
    {
        return IsBoardPositionValid(row, col) && m_CellMat[row, col].m_Tile != null;
    }

    public bool IsBoardPositionValidAndContainTile(BoardPosition bp)
    {
        return IsBoardPositionValidAndContainTile(bp.row, bp.col);
    }

    /// <summary>
    /// World centre of cell (0,0). The board is centred on its own transform.
    /// </summary>
    public Vector3 GetTopLeftTilePosition()
    {
        Vector3 pos = transform.position;
        pos.x -= (m_Width - 1) * m_CellSize / 2.0f;
        pos.y += (m_Height - 1) * m_CellSize / 2.0f;
        return pos;
    }

    Vector3 GetCellWorldPosition(int row, int col)
    {
        Vector3 pos = GetTopLeftTilePosition();
        pos.x += col * m_CellSize;
        pos.y -= row * m_CellSize;
        return pos;
    }

    /// <summary>
    /// The cell under a world point, holes included; null outside the board.
    /// </summary>
    public Cell GetCellByPosition(Vector3 world)
    {
        if (m_Width <= 0 || m_Height <= 0)
        {
            return null;
        }
        Vector3 topLeft = GetTopLeftTilePosition();
        int col = Mathf.FloorToInt((world.x - topLeft.x) / m_CellSize + 0.5f);
        int row = Mathf.FloorToInt((topLeft.y - world.y) / m_CellSize + 0.5f);
        if (row < 0 || col < 0 || row >= m_Height || col >= m_Width)
        {
            return null;
        }
        return m_CellMat[row, col];
    }

    public Cell GetCellByRowAndColumn(int row, int col)
    {
        if (row < 0 || col < 0 || row >= m_Height || col >= m_Width)
        {
            return null;
        }
        return m_CellMat[row, col];
    }

    void ClearFormationFlags()
    {
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                m_CellMat[i, j].IsSelectedInFomation = false;
            }
        }
    }
    #endregion

    #region Creation
    /// <summary>
    /// Builds the board from level data: pooled cells in row-major order (index row*width+col),
    /// their tiles and upper tiles, then the level objects and the fall links. In play, RANDOM
    /// tiles become colours that make no line.
    /// </summary>
    public void CreateBoardFromLevelInfo(LevelInfo li)
    {
        BeginNewBoard(li.m_Width, li.m_Height);

        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                int idx = i * m_Width + j;
                CellType ct = idx < li.m_CellType.Count ? li.m_CellType[idx] : CellType.CELL_NORMAL;
                CreateCell(i, j, ct);
            }
        }

        // Fixed tiles first, so the random ones can avoid lines with tiles on every side.
        List<BoardPosition> randomList = new List<BoardPosition>();
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                int idx = i * m_Width + j;
                Cell c = m_CellMat[i, j];
                TileType tt = idx < li.m_TileType.Count ? li.m_TileType[idx] : TileType.NONE;
                int color = idx < li.m_TileColor.Count ? li.m_TileColor[idx] : 0;
                if (!c.IsInvalid() && tt != TileType.NONE && tt != TileType.COLOR_0)
                {
                    if (tt == TileType.RANDOM && !m_EditorMode)
                    {
                        randomList.Add(c.m_Pos);
                    }
                    else
                    {
                        CreateTile(c, tt, color);
                    }
                }

                UpperTileType ut = idx < li.m_UpperTileType.Count ? li.m_UpperTileType[idx] : UpperTileType.NONE;
                if (!c.IsInvalid() && ut != UpperTileType.NONE)
                {
                    c.SetUpperTile(ut);
                }
            }
        }

        List<int> colors = GetBoardColors();
        for (int k = 0; k < randomList.Count; k++)
        {
            BoardPosition p = randomList[k];
            CreateTile(m_CellMat[p.row, p.col], TileType.COLOR, PickColorWithoutLine(p.row, p.col, colors));
        }

        for (int k = 0; k < li.m_FishLish.Count; k++)
        {
            FishInfo fi = li.m_FishLish[k];
            AddFish(fi.row, fi.col, fi.width, fi.height);
        }
        for (int k = 0; k < li.m_WayList.Count; k++)
        {
            WayInfo wi = li.m_WayList[k];
            AddWay(wi.row, wi.col, wi.id, wi.isout, wi.visible);
        }
        for (int k = 0; k < li.m_SpawnerList.Count; k++)
        {
            SpawnerInfo si = li.m_SpawnerList[k];
            AddSpawner(si.row, si.col, si.id);
        }
        for (int k = 0; k < li.m_ConvayorLIst.Count; k++)
        {
            ConvayorInfo ci = li.m_ConvayorLIst[k];
            AddConvayor(ci.row, ci.col, ci.prev, ci.next);
        }
        for (int k = 0; k < li.m_SaveZoneList.Count; k++)
        {
            SaveZoneInfo zi = li.m_SaveZoneList[k];
            AddSaveZone(zi.row, zi.col);
        }
        for (int k = 0; k < li.m_StartBoostList.Count; k++)
        {
            StartBoostInfo bi = li.m_StartBoostList[k];
            AddStartBoost(bi.row, bi.col, bi.type, bi.direction);
        }

        CreateCellMapping();
    }

    /// <summary>
    /// A plain board of normal cells with random colours that make no line, and a spawner on top
    /// of every column so it can refill.
    /// </summary>
    public void CreateRandomBoard(int width, int height)
    {
        BeginNewBoard(width, height);
        List<int> colors = GetBoardColors();
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                CreateCell(i, j, CellType.CELL_NORMAL);
            }
        }
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                CreateTile(m_CellMat[i, j], TileType.COLOR, PickColorWithoutLine(i, j, colors));
            }
        }
        for (int j = 0; j < m_Width; j++)
        {
            AddSpawner(0, j, 0);
        }
        CreateCellMapping();
    }

    /// <summary>
    /// Sizes the grid (at most 10x10, the size BoardPosition covers) and clears per-board state.
    /// </summary>
    void BeginNewBoard(int width, int height)
    {
        m_Width = Mathf.Clamp(width, 0, 10);
        m_Height = Mathf.Clamp(height, 0, 10);
        m_CellMat = new Cell[m_Height, m_Width];
        m_Turn = 0;
        m_MoveScore = 0;
        m_LastSpawn.Clear();
        m_ForceList.Clear();
        isBlockTileAnchorForce = false;
        SpiderHit = false;
        IsJamExploded = false;
        m_SelectedCell = null;
        m_IsPressing = false;
        if (m_ExplosionRW.IsCompleted())
        {
            m_ExplosionRW.Reset();
        }
    }

    void CreateCell(int row, int col, CellType type)
    {
        GameObject go = SimplePool.Spawn("Cell", GetCellWorldPosition(row, col), Quaternion.identity);
        go.transform.parent = transform;
        Cell c = go.GetComponent<Cell>();
        // A pooled cell keeps what its last board left on it.
        c.m_Tile = null;
        c.m_UpperTile = null;
        c.Down = null;
        c.DownLeft = null;
        c.DownRight = null;
        c.IsSelectedInFomation = false;
        c.IsToBeExplode = false;
        // SetCell reads m_Pos for the checkerboard background.
        c.m_Pos = BoardPosition.GetBoardPosition(row, col);
        c.SetCell(type);
        m_CellMat[row, col] = c;
    }

    Tile CreateTile(Cell c, TileType type, int color)
    {
        GameObject go = SimplePool.Spawn("Tile", c.transform.position + GlobalConfig.CELL_TILE_DISTANCE, Quaternion.identity);
        Tile t = go.GetComponent<Tile>();
        t.Reset();
        t.SetTile(type, color);
        t.SetOwner(c, true, true);
        return t;
    }

    /// <summary>
    /// Colours a new board may use: the level's BOARD rule when it names colours, else all six.
    /// </summary>
    List<int> GetBoardColors()
    {
        List<int> colors = new List<int>();
        if (!m_EditorMode && m_DropRule != null && m_DropRule.m_BoardRule != null)
        {
            for (int i = 0; i < m_DropRule.m_BoardRule.m_ID.Count; i++)
            {
                int id = m_DropRule.m_BoardRule.m_ID[i];
                if (id >= 0 && id <= 5 && !colors.Contains(id))
                {
                    colors.Add(id);
                }
            }
        }
        if (colors.Count == 0)
        {
            for (int i = 0; i < 6; i++)
            {
                colors.Add(i);
            }
        }
        return colors;
    }

    /// <summary>
    /// A random colour from the list that makes neither a line of three nor a 2x2 square with the
    /// tiles already around (row, col); any colour from the list when none can avoid it.
    /// </summary>
    int PickColorWithoutLine(int row, int col, List<int> colors)
    {
        List<int> candidates = new List<int>();
        for (int i = 0; i < colors.Count; i++)
        {
            if (!WouldMatch(row, col, colors[i]))
            {
                candidates.Add(colors[i]);
            }
        }
        if (candidates.Count == 0)
        {
            candidates = colors;
        }
        return candidates[Random.Range(0, candidates.Count)];
    }

    bool IsSameColorAt(int row, int col, int color)
    {
        if (!IsBoardPositionValidAndContainTile(row, col))
        {
            return false;
        }
        Tile t = m_CellMat[row, col].m_Tile;
        return t.IsMatchable() && t.m_Color == color;
    }

    /// <summary>
    /// Whether a tile of this colour at (row, col) would make a line of three or a 2x2 square.
    /// </summary>
    bool WouldMatch(int row, int col, int color)
    {
        int h = 1;
        for (int j = col - 1; IsSameColorAt(row, j, color); j--) h++;
        for (int j = col + 1; IsSameColorAt(row, j, color); j++) h++;
        if (h >= 3)
        {
            return true;
        }
        int v = 1;
        for (int i = row - 1; IsSameColorAt(i, col, color); i--) v++;
        for (int i = row + 1; IsSameColorAt(i, col, color); i++) v++;
        if (v >= 3)
        {
            return true;
        }
        for (int dr = -1; dr <= 0; dr++)
        {
            for (int dc = -1; dc <= 0; dc++)
            {
                int r0 = row + dr;
                int c0 = col + dc;
                int same = 0;
                for (int a = 0; a < 2; a++)
                {
                    for (int b = 0; b < 2; b++)
                    {
                        if ((r0 + a != row || c0 + b != col) && IsSameColorAt(r0 + a, c0 + b, color))
                        {
                            same++;
                        }
                    }
                }
                if (same == 3)
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion

    #region Input
    /// <summary>
    /// Press on a cell and drag toward a neighbour, or tap a cell and then its neighbour, to swap.
    /// With a booster selected a tap uses it on the tapped cell.
    /// </summary>
    void UpdateInput()
    {
        if (!CanTakeInput())
        {
            m_IsPressing = false;
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Cell c = GetCellByPosition(world);
            if (c == null || c.IsInvalid())
            {
                return;
            }

            if (m_IsBoostSelected)
            {
                UseBoostOn(c);
                return;
            }

            if (m_SelectedCell != null && m_SelectedCell != c && IsNeighbour(m_SelectedCell, c))
            {
                Cell first = m_SelectedCell;
                m_SelectedCell = null;
                m_IsPressing = false;
                TrySwap(first, c);
                return;
            }

            if (c.m_Tile != null && !c.IsBlock())
            {
                m_SelectedCell = c;
                m_IsPressing = true;
                m_PressPosition = world;
                SetFXSelect(true, c);
            }
            else
            {
                m_SelectedCell = null;
                SetFXSelect(false);
            }
            return;
        }

        if (m_IsPressing && m_SelectedCell != null && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
        {
            Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 delta = world - m_PressPosition;
            if (Mathf.Abs(delta.x) >= m_CellSize * 0.5f || Mathf.Abs(delta.y) >= m_CellSize * 0.5f)
            {
                int dr = 0;
                int dc = 0;
                if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
                {
                    dc = delta.x > 0 ? 1 : -1;
                }
                else
                {
                    // Rows grow downward, world y grows upward.
                    dr = delta.y > 0 ? -1 : 1;
                }
                Cell first = m_SelectedCell;
                m_SelectedCell = null;
                m_IsPressing = false;
                MoveCell(first, dr, dc);
                return;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            m_IsPressing = false;
        }
    }

    /// <summary>
    /// Input is taken only while the level runs, the board is still and no popup or tutorial is
    /// on.
    /// </summary>
    bool CanTakeInput()
    {
        if (!m_LevelStarted || m_LevelEnded || m_LogicEnded || IsPlaytest)
        {
            return false;
        }
        if (m_BoardLockedDuringMove || m_BoardLockedDuringBoost || m_BossMoving || m_WaitingRebuy || m_IsRefilling || isShuffling)
        {
            return false;
        }
        if (UIPopup.m_PopupCount > 0)
        {
            return false;
        }
        UIIngame ui = GameManager.Instance.UIIngameInstance;
        if (ui != null && ui.IsTutorialOn())
        {
            return false;
        }
        return Camera.main != null;
    }

    void UseBoostOn(Cell c)
    {
        // The single and colour boosters need a tile (one the booster affects, one with a colour).
        if ((m_CurrentBoost == BoosterType.BOOSTER_SINGLE || m_CurrentBoost == BoosterType.BOOSTER_COLOR) && c.m_Tile == null)
        {
            return;
        }
        if (m_CurrentBoost == BoosterType.BOOSTER_COLOR && (c.m_Tile.m_Color < 0 || c.m_Tile.m_Color > 5))
        {
            return;
        }
        if (m_CurrentBoost == BoosterType.BOOSTER_SINGLE && !c.m_Tile.IsAffectedByBoost())
        {
            return;
        }
        m_IsBoostSelected = false;
        m_SelectedCell = null;
        StartCoroutine(OnUseBoost(c));
        SetFXSelect(true, c, true);
    }

    bool IsNeighbour(Cell a, Cell b)
    {
        return Mathf.Abs(a.m_Pos.row - b.m_Pos.row) + Mathf.Abs(a.m_Pos.col - b.m_Pos.col) == 1;
    }

    public void MoveCellDown(Cell c)
    {
        MoveCell(c, 1, 0);
    }

    public void MoveCellRight(Cell c)
    {
        MoveCell(c, 0, 1);
    }

    void MoveCell(Cell c, int dr, int dc)
    {
        if (c == null)
        {
            return;
        }
        int row = c.m_Pos.row + dr;
        int col = c.m_Pos.col + dc;
        if (!IsBoardPositionValid(row, col))
        {
            SetFXSelect(false);
            return;
        }
        TrySwap(c, m_CellMat[row, col]);
    }

    /// <summary>
    /// Starts a swap when both cells hold a tile and neither is blocked.
    /// </summary>
    bool TrySwap(Cell a, Cell b)
    {
        if (a == null || b == null || a.m_Tile == null || b.m_Tile == null || a.IsBlock() || b.IsBlock())
        {
            SetFXSelect(false);
            return false;
        }
        StartCoroutine(SwapCell(a, b));
        return true;
    }
    #endregion

    #region Move and turn
    /// <summary>
    /// One move from swap to a settled board. A swap that makes no formation and no combo swaps
    /// back and uses no move. The boss's swap only matches; the player's turn runs the rest.
    /// </summary>
    IEnumerator SwapCell(Cell a, Cell b)
    {
        if (a == null || b == null || a.m_Tile == null || b.m_Tile == null || a.IsBlock() || b.IsBlock())
        {
            yield break;
        }
        bool isBossMove = m_BossMoving;
        BeginMove();
        SetFXSelect(false);
        m_SelectedCell = null;
        SoundManager.Instance.PlaySwapCandy();

        yield return StartCoroutine(coSwapTiles(a, b));

        bool combo = IsCombo(a.m_Tile, b.m_Tile);
        if (!combo && !IsFormationAt(a) && !IsFormationAt(b))
        {
            SoundManager.Instance.PlayMatchWrong();
            yield return StartCoroutine(coSwapTiles(a, b));
            if (!isBossMove)
            {
                EndMove();
            }
            yield break;
        }

        if (!isBossMove)
        {
            m_Move++;
            GameManager.Instance.MissionMgrInstance.OnTileMoved();
        }
        m_Turn++;
        m_MoveScore = 0;
        Tile.DelayFly = 0;
        ResetExplodeFlag();

        if (combo)
        {
            yield return StartCoroutine(PlayCombo(a, b));
        }
        else
        {
            yield return StartCoroutine(CheckMatchAndFill(a, b));
        }
        yield return StartCoroutine(MatchEndFill());

        if (isBossMove)
        {
            yield break;
        }

        yield return StartCoroutine(EndOfTurn());
    }

    /// <summary>
    /// Moves the two tiles into each other's cell (at once in playtest), then swaps the links.
    /// </summary>
    IEnumerator coSwapTiles(Cell a, Cell b)
    {
        Tile tileA = a.m_Tile;
        Tile tileB = b.m_Tile;
        Vector3 posA = a.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
        Vector3 posB = b.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
        tileA.IsMoving = true;
        tileB.IsMoving = true;
        tileA.GetComponent<Animator>().enabled = false;
        tileB.GetComponent<Animator>().enabled = false;

        float time = 0;
        while (time < 1.0f)
        {
            time += IsPlaytest ? 1.0f : Time.deltaTime * 5.0f;
            tileA.transform.position = Vector3.Lerp(posA, posB, time);
            tileB.transform.position = Vector3.Lerp(posB, posA, time);
            yield return Yielders.EndOfFrame;
        }

        SwapCellLogic(a, b);
        tileA.IsMoving = false;
        tileB.IsMoving = false;
        OnComplete(a.m_Pos);
        OnComplete(b.m_Pos);
    }

    /// <summary>
    /// What follows every player move once the board is settled: conveyors, random cells, gift
    /// boxes, Cheshire counters, spiders, chickens, cheering, the boss's move, reshuffles, and the
    /// end check.
    /// </summary>
    IEnumerator EndOfTurn()
    {
        MissionManager mission = GameManager.Instance.MissionMgrInstance;

        yield return StartCoroutine(MoveConvayors());
        yield return StartCoroutine(RandomCellExecute());
        yield return StartCoroutine(coMoveAllGiftBox());

        CheshireCountDownTest();
        yield return StartCoroutine(CheckCheshireExplode());

        if (!IsJamExploded && !SpiderHit)
        {
            yield return StartCoroutine(SpawnJamIfNeeded());
        }
        IsJamExploded = false;
        SpiderHit = false;

        if (mission.IsChickenRunMode())
        {
            yield return StartCoroutine(coReleaseChicken());
        }
        yield return StartCoroutine(MatchEndFill());

        if (m_MoveScore >= CHEERING_MOVE_SCORE && !IsPlaytest)
        {
            StartCoroutine(ShowCheeringText(m_MoveScore));
        }

        if (mission.IsBossMode() && !m_LevelEnded && mission.IsMovesLeft() && !mission.IsMissionComplete())
        {
            yield return StartCoroutine(BossMove());
        }

        int tries = 0;
        while (!IsThereGoodMove() && mission.IsMovesLeft() && !m_LevelEnded && tries < MAX_SHUFFLE_TRY)
        {
            tries++;
            yield return StartCoroutine(ShuffleBoard());
            yield return StartCoroutine(MatchEndFill());
        }

        EndMove();
        m_SuggestMoveTimer = m_TimeToRepeatSuggest;
        // Autoplay checks the mission itself and reloads the level between runs. The end is
        // checked once what the turn sent flying (a freed chicken, fish) has landed.
        if (!IsPlaytest)
        {
            while (m_FishFlying != 0)
                yield return null;
            CheckEndGame();
        }
    }
    #endregion

    #region Shuffle
    /// <summary>
    /// Whether any legal swap makes a combo, a formation or a square: the SuggestMove scan
    /// without the animation.
    /// </summary>
    bool IsThereGoodMove()
    {
        int[] di = { 0, -1, 0, 1 };
        int[] dj = { -1, 0, 1, 0 };
        ClearFormationFlags();
        List<Cell> cells = GetCellListWithTile();
        for (int n = 0; n < cells.Count; n++)
        {
            Cell c = cells[n];
            for (int k = 0; k < 4; k++)
            {
                int row = c.m_Pos.row + di[k];
                int col = c.m_Pos.col + dj[k];
                if (!IsBoardPositionValidAndContainTile(row, col) || m_CellMat[row, col].IsBlock())
                {
                    continue;
                }
                Cell next = m_CellMat[row, col];
                if (IsCombo(c.m_Tile, next.m_Tile))
                {
                    return true;
                }
                SwapCellLogic(c, next);
                bool good = IsFormationAt(c) || IsFormationAt(next);
                SwapCellLogic(c, next);
                if (good)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Whether a line of three or a square already lies on the board.
    /// </summary>
    bool HasAnyFormation()
    {
        ClearFormationFlags();
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (IsFormationAt(m_CellMat[i, j]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Permutes the plain colour tiles so that no line forms and a good move exists (the last try
    /// is kept when none does), then flies each tile to its new cell.
    /// </summary>
    IEnumerator ShuffleBoard()
    {
        isShuffling = true;
        SoundManager.Instance.PlayNoMove();
        SoundManager.Instance.PlayNoMoveVoice();

        List<Cell> cells = new List<Cell>();
        List<Cell> withTile = GetCellListWithTile();
        for (int i = 0; i < withTile.Count; i++)
        {
            if (withTile[i].IsAbleToShuffle() && !withTile[i].HasNetLock())
            {
                cells.Add(withTile[i]);
            }
        }
        List<Tile> tiles = new List<Tile>();
        for (int i = 0; i < cells.Count; i++)
        {
            tiles.Add(cells[i].m_Tile);
        }

        if (tiles.Count < 2)
        {
            isShuffling = false;
            yield return Yielders.EndOfFrame;
            yield break;
        }

        List<Tile> best = null;
        for (int attempt = 0; attempt < 50; attempt++)
        {
            for (int i = tiles.Count - 1; i > 0; i--)
            {
                int k = Random.Range(0, i + 1);
                Tile temp = tiles[i];
                tiles[i] = tiles[k];
                tiles[k] = temp;
            }
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].m_Tile = tiles[i];
                tiles[i].m_CellOwner = cells[i];
            }
            if (!HasAnyFormation())
            {
                best = new List<Tile>(tiles);
                if (IsThereGoodMove())
                {
                    break;
                }
            }
        }
        if (best != null)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].m_Tile = best[i];
                best[i].m_CellOwner = cells[i];
            }
        }

        RoutineWaiter rw = new RoutineWaiter("Shuffle");
        for (int i = 0; i < cells.Count; i++)
        {
            rw.AddTask();
            cells[i].m_Tile.StartFlyToBottle(cells[i].transform.position + GlobalConfig.CELL_TILE_DISTANCE, rw.OnTaskComplete);
        }
        yield return StartCoroutine(WaitForAllFinish(rw));

        for (int i = 0; i < cells.Count; i++)
        {
            Tile t = cells[i].m_Tile;
            t.SetOwner(cells[i], true, true);
            t.transform.rotation = Quaternion.identity;
            t.transform.localScale = Vector3.one;
        }
        isShuffling = false;
    }
    #endregion

    #region Start boosts
    /// <summary>
    /// Applies each start boost chosen before the level: type 1 stripes two tiles, type 2 makes a
    /// rainbow bomb, type 3 a wrapped tile beside a stripe. The level's StartBoost marker gives the
    /// cells; without one, random colour tiles are used.
    /// </summary>
    IEnumerator ChangeStartBoost()
    {
        bool[] select = Refrigerator.Instance.PreboostSelect;
        // The reward of UIPanelResult.OnWatchPreboost: one random start boost, not taken from stock.
        bool free = GameManager.Instance.IsUsingRandomPreboost;
        if (free)
        {
            GameManager.Instance.IsUsingRandomPreboost = false;
            select[Random.Range(0, 3)] = true;
        }
        for (int i = 0; i < select.Length && i < 3; i++)
        {
            if (!select[i])
            {
                continue;
            }
            int type = i + 1;
            BoardPosition pos;
            BoardPosition pos2;
            if (!GetStartBoostPositions(type, out pos, out pos2))
            {
                continue;
            }

            Tile t1 = m_CellMat[pos.row, pos.col].m_Tile;
            Tile t2 = IsBoardPositionValidAndContainTile(pos2) && pos2 != pos ? m_CellMat[pos2.row, pos2.col].m_Tile : null;
            switch (type)
            {
                case 1:
                    t1.SetTile(RandomStripe(), t1.m_Color);
                    t1.PlayComboApper();
                    if (t2 != null && t2.IsColor())
                    {
                        t2.SetTile(RandomStripe(), t2.m_Color);
                        t2.PlayComboApper();
                    }
                    break;
                case 2:
                    t1.SetTile(TileType.BOMB, t1.m_Color);
                    t1.PlayComboApper();
                    break;
                case 3:
                    t1.SetTile(TileType.WRAPPED, t1.m_Color);
                    t1.PlayComboApper();
                    if (t2 != null && t2.IsColor())
                    {
                        t2.SetTile(RandomStripe(), t2.m_Color);
                        t2.PlayComboApper();
                    }
                    break;
            }

            if (!free)
            {
                GameManager.Instance.UseStartBoost(type);
            }
            EventTracker.Instance.UsePrebooster(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel), i);
            m_PreBoostUsed[i]++;
            yield return Yielders.Get(0.3f);
        }
    }

    TileType RandomStripe()
    {
        return Random.Range(0, 2) == 0 ? TileType.HORIZONAL : TileType.VERTICAL;
    }

    /// <summary>
    /// The cells of the StartBoost marker of this type when its first cell holds a colour tile,
    /// else a random colour tile and a colour neighbour of it.
    /// </summary>
    bool GetStartBoostPositions(int type, out BoardPosition pos, out BoardPosition pos2)
    {
        for (int i = 0; i < m_StartBoostList.Count; i++)
        {
            StartBoost sb = m_StartBoostList[i];
            if (sb.Type == type && IsBoardPositionValidAndContainTile(sb.Position) && m_CellMat[sb.Position.row, sb.Position.col].m_Tile.IsColor())
            {
                pos = sb.Position;
                pos2 = sb.Position2;
                return true;
            }
        }

        List<Cell> colorCells = new List<Cell>();
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (m_CellMat[i, j].m_Tile != null && m_CellMat[i, j].m_Tile.IsColor())
                {
                    colorCells.Add(m_CellMat[i, j]);
                }
            }
        }
        pos = BoardPosition.GetBoardPosition(0, 0);
        pos2 = pos;
        if (colorCells.Count == 0)
        {
            return false;
        }
        Cell c = colorCells[Random.Range(0, colorCells.Count)];
        pos = c.m_Pos;
        pos2 = pos;
        int[] di = { 0, -1, 0, 1 };
        int[] dj = { -1, 0, 1, 0 };
        for (int k = 0; k < 4; k++)
        {
            int row = pos.row + di[k];
            int col = pos.col + dj[k];
            if (IsBoardPositionValidAndContainTile(row, col) && m_CellMat[row, col].m_Tile.IsColor())
            {
                pos2 = BoardPosition.GetBoardPosition(row, col);
                break;
            }
        }
        return true;
    }
    #endregion
}
