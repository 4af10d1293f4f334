/*
 * Turns mouse releases over board cells into edits chosen by m_CurrentAction, which the public UI
 * callbacks set. The left button passes mode 0 to the Apply methods, the right button mode 1 and
 * the middle button mode 2, and each Apply method reads or changes the Board found in Start.
 * LoadCurrentLevel rebuilds that board from a file, or from a random 9x9 layout when none exists.
 * OnSave copies the board back into m_CurrentLevelInfo and writes it out. The prefix is re-read
 * from the input field before each load and save, and both play methods save before loading
 * PlayScene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// In-game editor: clicks on board cells apply the selected action, and levels load from and save
/// to JSON files under Resources/level, named by prefix and number.
/// </summary>
public class LevelEditor : MonoBehaviour
{
    #region Variable

    int m_WayID;

    /// <summary>
    /// Selects which Apply method a click runs; each select callback overwrites it, and it starts
    /// at the enum's default value until one is called.
    /// </summary>
    EditorAction m_CurrentAction;
    /// <summary>
    /// Tile type and color set by the tile select callbacks and read by ApplyTileChange and
    /// ApplyCandyBagChange when a cell is clicked.
    /// </summary>
    TileType m_TileType;
    int m_TileColor;
    CellType m_CellType;
    UpperTileType m_UpperType;
    /// <summary>
    /// Taken from this GameObject in Start; every click handler and load or save call assumes it is
    /// set.
    /// </summary>
    Board m_Board;

    public Text m_LevelText;
    public UIEditor m_UIEditor;

    /// <summary>
    /// OnBack keeps this at 1 or above, while OnNext raises it with no upper bound, so it can name
    /// a file that does not exist yet.
    /// </summary>
    int m_CurrentLevel = 1;

    private string m_Prefix = string.Empty;
    public InputField m_PrefixTextInput;

    /// <summary>
    /// Replaced by LevelInfo.Load when a file exists; otherwise Board.GetLevelInfo fills this same
    /// instance in place.
    /// </summary>
    public LevelInfo m_CurrentLevelInfo = new LevelInfo();

    #endregion Variable

    #region Mono Method

    void Start()
    {
        m_Board = GetComponent<Board>();

        // Needs m_Board, so it must follow the GetComponent call above.
        LoadCurrentLevel();
    }


    void Update()
    {
        // normal touch
        if (Input.GetMouseButtonUp(0) && m_Board.m_EditorMode && !m_UIEditor.m_MissionPage.activeInHierarchy)
        {
            // Converts the cursor to world space for the board lookup; a click off the board gives
            // a null cell and is ignored.
            var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var cell = m_Board.GetCellByPosition(mousePosition);
            if (cell != null)
            {
                switch (m_CurrentAction)
                {
                    case EditorAction.CELL:
                        ApplyCellChange(cell);
                        // Only cell type changes redraw the board border; tile and other edits
                        // leave it as it is.
                        m_Board.RefreshBoardBorder();
                        break;
                    case EditorAction.TILE:
                        ApplyTileChange(cell);
                        break;
                    case EditorAction.UPPER_TILE:
                        ApplyUpperTileChange(cell);
                        break;
                    case EditorAction.WAYIN:
                        ApplyWayChange(cell, false, 0);
                        break;
                    case EditorAction.WAYOUT:
                        ApplyWayChange(cell, true, 0);
                        break;
                    case EditorAction.FISH:
                        ApplyFishChange(cell);
                        break;
                    case EditorAction.SPAWNER:
                        ApplySpawnerChange(cell);
                        break;
                    case EditorAction.BOOST_1:
                        ApplyBoost1Change(cell);
                        break;
                    case EditorAction.BOOST_2:
                        ApplyBoost2Change(cell);
                        break;
                    case EditorAction.BOOST_3:
                        ApplyBoost3Change(cell);
                        break;
                    case EditorAction.CANDYBAG:
                        ApplyCandyBagChange(cell);
                        break;
                    case EditorAction.CHEHSIRE:
                        ApplyCheshireChange(cell);
                        break;
                    case EditorAction.CONVAYOR:
                        ApplyConvayorChange(cell);
                        break;
                    case EditorAction.SAVEZONE:
                        ApplySaveZoneChange(cell);
                        break;
                    case EditorAction.GIFTBOX:
                        ApplyGiftBoxChange(cell);
                        break;

                }
            }
        }

        // right click
        if (Input.GetMouseButtonUp(1) && m_Board.m_EditorMode && !m_UIEditor.m_MissionPage.activeInHierarchy)
        {
            var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var cell = m_Board.GetCellByPosition(mousePosition);

            if (cell != null)
            {
                switch (m_CurrentAction)
                {
                    // Mode 1 removes the spawner, way or boost on the cell; for spawners it also
                    // creates one with ID 0 on an empty cell.
                    case EditorAction.SPAWNER:
                        ApplySpawnerChange(cell, 1);
                        break;
                    case EditorAction.WAYIN:
                        ApplyWayChange(cell, false, 1);
                        break;
                    case EditorAction.WAYOUT:
                        ApplyWayChange(cell, true, 1);
                        break;
                    case EditorAction.BOOST_1:
                        ApplyBoost1Change(cell, 1);
                        break;
                    case EditorAction.BOOST_2:
                        ApplyBoost2Change(cell, 1);
                        break;
                    case EditorAction.BOOST_3:
                        ApplyBoost3Change(cell, 1);
                        break;
                }
            }
        }

        // wheel mouse click
        if (Input.GetMouseButtonUp(2) && m_Board.m_EditorMode && !m_UIEditor.m_MissionPage.activeInHierarchy)
        {
            var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var cell = m_Board.GetCellByPosition(mousePosition);

            if (cell != null)
            {
                switch (m_CurrentAction)
                {
                    // Mode 2 only toggles the visibility of an existing way on the cell.
                    case EditorAction.WAYIN:
                        ApplyWayChange(cell, false, 2);
                        break;
                    case EditorAction.WAYOUT:
                        ApplyWayChange(cell, false, 2);
                        break;
                }
            }
        }

    }

    #endregion Mono Method


    #region Global Method

    #region CONTROLLER



    /// <summary>
    /// Each tile callback stores a type and color, then sets the action to TILE, so the next left
    /// click calls ApplyTileChange with them.
    /// </summary>
    public void OnColorTileSelected(int tileColor)
    {
        m_TileType = TileType.COLOR;
        m_TileColor = tileColor;
        SetTileSeclected();

    }

    public void OnColorTileRunSelected(int tileColor)
    {
        m_TileType = TileType.COLOR;
        m_TileColor = tileColor;
        SetTileSeclected();

    }

    public void OnVerticalTileSelected(int tileColor)
    {
        m_TileType = TileType.VERTICAL;
        m_TileColor = tileColor;
        SetTileSeclected();
    }

    public void OnHorizonalTileSelected(int tileColor)
    {
        m_TileType = TileType.HORIZONAL;
        m_TileColor = tileColor;
        SetTileSeclected();
    }

    public void OnWrappedTileSelected(int tileColor)
    {
        m_TileType = TileType.WRAPPED;
        m_TileColor = tileColor;
        SetTileSeclected();
    }

    /// <summary>
    /// Sets the action to TILE directly, so clicks placed this way go through ApplyTileChange.
    /// </summary>
    public void OnCandyBagSelected(int tileColor)
    {
        m_TileType = TileType.CANDYBAG;
        m_TileColor = tileColor;
        m_CurrentAction = EditorAction.TILE;
    }

    public void OnCheshireSelected()
    {
        m_TileType = TileType.CHESIRE;
        // Cheshire and gift box placement start at color 1; each further click on the same tile
        // steps the color up.
        m_TileColor = 1;

        m_CurrentAction = EditorAction.CHEHSIRE;

    }

    public void GiftBoxSelected()
    {
        m_TileType = TileType.GIFT_BOX;
        m_TileColor = 1;

        m_CurrentAction = EditorAction.GIFTBOX;

    }


    /// <summary>
    /// The int from the UI is cast straight to TileType with color 0 and is not range checked.
    /// </summary>
    public void OnTileSelected(int type)
    {
        m_TileType = (TileType)type;
        m_TileColor = 0;
        SetTileSeclected();
    }

    /// <summary>
    /// Cast to CellType without a check; ApplyCellChange passes it to Cell.SetCell on the next
    /// click.
    /// </summary>
    public void OnCellSelcted(int cellType)
    {

        m_CellType = (CellType)cellType;
        SetCellSelected();
    }

    public void OnUpperTileSelected(int uppertiletype)
    {
        m_UpperType = (UpperTileType)uppertiletype;
        SetUpperTileSelected();
    }

    private void SetTileSeclected()
    {
        m_CurrentAction = EditorAction.TILE;
    }

    private void SetCellSelected()
    {
        m_CurrentAction = EditorAction.CELL;
    }

    private void SetUpperTileSelected()
    {
        m_CurrentAction = EditorAction.UPPER_TILE;
    }
    #endregion

    #region Apply

    private void ApplyTileChange(Cell c)
    {

		// COLOR_0 works as the eraser: it removes the tile, while any other type creates a tile
		// first if the cell is empty.
		if (m_TileType != TileType.COLOR_0) {
			// The next line reads c.m_Tile, so AddColor0TileToCell is relied on to assign a tile
			// to the cell.
			if (!c.m_Tile)
				m_Board.AddColor0TileToCell (c);

			c.m_Tile.SetTile (m_TileType, m_TileColor);
		} else {
			if (c.m_Tile) {
                // The tile object returns to the pool, and the reference is cleared so later
                // checks of c.m_Tile see an empty cell.
                SimplePool.Despawn(c.m_Tile.gameObject);
				c.m_Tile = null;
			}
		}


    }

    private void ApplyCellChange (Cell c)
    {
        c.SetCell(m_CellType);

    }

    private void ApplyUpperTileChange (Cell c)
    {
        // Clicking again with the same upper tile type removes it, so the same click toggles it on
        // and off.
        if (c.m_UpperTile == null || c.m_UpperTile.m_Type != m_UpperType)
        {
            c.SetUpperTile(m_UpperType);
        }
        else
        {
            c.RemoveUpperTile();
        }
    }
    #endregion

    #region Button
    public void OnNext()
    {
        m_CurrentLevel++;
        LoadCurrentLevel();
    }

    public void OnLevelSelect(int level)
    {
        m_CurrentLevel = level;
        LoadCurrentLevel();
    }

    public void OnBack()
    {
        m_CurrentLevel--;

        // Going back from level 1 reloads level 1 again.
        if (m_CurrentLevel < 1)
            m_CurrentLevel = 1;

        LoadCurrentLevel();
    }

    public void LoadCurrentLevel()
    {
        UpdatePrefx();

        // The current board is released before a new one is built, so no state from the old level
        // is mixed in.
        m_Board.ReleaseLevel();

        // File name is "<prefix>_<level>.json", or "<level>.json" with no prefix; a missing file
        // gives a random 9x9 board whose info becomes the current level.
        if (File.Exists("Assets/Resources/level/" + GetCurrentPrefx() + m_CurrentLevel + ".json"))
        {
            m_CurrentLevelInfo = LevelInfo.Load("Assets/Resources/level/" + GetCurrentPrefx() + m_CurrentLevel + ".json");
            m_Board.CreateBoardFromLevelInfo(m_CurrentLevelInfo);
        }
        else
        {
            m_Board.CreateRandomBoard(9, 9);
            // Copies the random board into the existing level info, so a later save writes out
            // exactly this board.
            m_Board.GetLevelInfo(m_CurrentLevelInfo);
        }

        RefreshLevelText();
        // Mission page and border are refreshed only after m_CurrentLevelInfo and the board hold
        // the new level.
        m_UIEditor.RefreshMissionPage();
        m_Board.RefreshBoardBorder();
    }

    public void OnSave()
    {
        UpdatePrefx();

        // Reads the board into the level info before writing so unsaved clicks are included.
        m_Board.GetLevelInfo(m_CurrentLevelInfo);
        // The saved ID is set to the level number used in the file name, so the two always agree.
        m_CurrentLevelInfo.m_ID = m_CurrentLevel;
        m_CurrentLevelInfo.Save("Assets/Resources/level/" + GetCurrentPrefx() + m_CurrentLevel + ".json");

    }
    #endregion


    #region Button Prefs
    /// <summary>
    /// Example: prefix "ev" gives "ev_", so level 12 uses "ev_12.json"; an empty or null prefix
    /// gives "12.json".
    /// </summary>
    private string GetCurrentPrefx()
    {
        if (!string.IsNullOrEmpty(m_Prefix))
        {
            return m_Prefix + "_";
        }
        else
        {
            return string.Empty;
        }
    }

    private void RefreshLevelText()
    {
        m_LevelText.text = "Level: " + m_CurrentLevel;
    }
    #endregion
    public void LoadLevel(int level)
    {
        // Uses no prefix, unlike LoadCurrentLevel.
        if (File.Exists("Assets/Resources/level/" + level + ".json"))
        {

            // Loads and builds the board without refreshing the level text, mission page or
            // border, unlike LoadCurrentLevel.
            m_CurrentLevelInfo = LevelInfo.Load("Assets/Resources/level/" + level + ".json");
            m_Board.CreateBoardFromLevelInfo(m_CurrentLevelInfo);
        }
        else
        {
            m_Board.CreateRandomBoard(9, 9);
            m_Board.GetLevelInfo(m_CurrentLevelInfo);
        }

    }




    public void RefreshMissionTarget()
    {
    }

    public void OnSelectAddSaveZone()
    {

        m_CurrentAction = EditorAction.SAVEZONE;
    }

    public void OnSelectAddFish()
    {

        m_CurrentAction = EditorAction.FISH;
    }

    public void OnSelectRemoveFish()
    {
    }

    /// <summary>
    /// mouse 0 adds a way with ID 0 or raises the existing ID by one, 1 removes it, 2 toggles its
    /// visibility.
    /// </summary>
    public void ApplyWayChange(Cell c, bool isOut, int mouse)
    {
        if (mouse == 0)
        {

            Way w = m_Board.GetWayByCell(c);
            if (w == null)
            {
                // A new way is added through GameManager.Instance.BoardInstance with ID 0, this
                // cell's row and column, and the in or out flag of the current action.
                GameManager.Instance.BoardInstance.AddWay(c.m_Pos.row, c.m_Pos.col, 0, isOut, true);

            }
            else
            {
                // Keeps direction and visibility; only the ID goes up, with no upper limit here.
                w.SetID(w.ID + 1, w.IsOut, w.Visible);

            }
        }
        else if (mouse == 1)
        {
            Way w = m_Board.GetWayByCell(c);
            if (w != null)
            {
                // Removal goes through GameManager.Instance.BoardInstance, while the lookup above
                // uses m_Board.
                GameManager.Instance.BoardInstance.RemoveWayByCell(c);

            }
        }
        else if (mouse == 2)
        {
            Way w = m_Board.GetWayByCell(c);
            if (w != null)
            {
                bool visible = w.Visible;
                // Flips visibility and passes the ID and direction back unchanged.
                w.SetID(w.ID, w.IsOut, !visible);
            }
        }
    }

    public void ApplyCandyBagChange(Cell c)
    {

		if (m_TileType != TileType.COLOR_0) {
			if (!c.m_Tile)
				m_Board.AddColor0TileToCell (c);
			c.m_Tile.SetTile (m_TileType, m_TileColor);
		} else {
			if (c.m_Tile) {
                SimplePool.Despawn(c.m_Tile.gameObject);
				c.m_Tile = null;
			}
		}

    }

    public void ApplyCheshireChange(Cell c)
    {
        if (!c.m_Tile)
        {
            m_Board.AddColor0TileToCell(c);
            // An empty cell first gets a plain tile, which is then turned into a Cheshire with
            // color 1.
            c.m_Tile.SetTile(TileType.CHESIRE, 1);
        }
        else
        {

            var t = c.m_Tile;
            if (t.IsChesire())
            {
                // Example: color 14 becomes 15 and stays; color 15 becomes 16, wraps to 0 and the
                // tile is despawned.
                var color = t.m_Color;
                color++;

                // Color steps 1..15 and then wraps to 0, which deletes the tile; a 16th click on a
                // new Cheshire removes it.
                if (color > 15)
                    color = 0;

                if (color == 0)
                {
                    SimplePool.Despawn(c.m_Tile.gameObject);
                    c.m_Tile = null;
                }
                else
                {
                    t.SetTile(m_TileType, color);
                }
            }
            else
            {
                // Any other tile already on the cell is turned into a Cheshire with color 1 and is
                // not replaced by a new object.
                t.SetTile(TileType.CHESIRE, 1);

            }


        }
    }


    public void ApplyGiftBoxChange(Cell c)
    {
        if (!c.m_Tile)
        {
            m_Board.AddColor0TileToCell(c);
            // Same cycle as the Cheshire handler: create at color 1, step up, and delete after 15.
            c.m_Tile.SetTile(TileType.GIFT_BOX, 1);
        }
        else
        {

            var t = c.m_Tile;
            if (t.IsGiftBox())
            {
                var color = t.m_Color;
                color++;

                if (color > 15)
                    color = 0;

                if (color == 0)
                {
                    SimplePool.Despawn(c.m_Tile.gameObject);
                    c.m_Tile = null;
                }
                else
                {
                    t.SetTile(m_TileType, color);
                }
            }
            else
            {
                // A non-gift-box tile on the cell is turned into a gift box with color 1.
                t.SetTile(TileType.GIFT_BOX, 1);

            }
        }
    }

    private void ApplyConvayorChange(Cell c)
    {
        // A new conveyor starts at (1, 2). Each click steps the direction 1..4 and then moves the
        // first value up, skipping pairs where both are equal. Example: (1, 4) goes to (2, 1); (2,
        // 1) goes to (2, 3). When the first value passes 4, the conveyor is removed.
        Convayor w = m_Board.GetConvayorByCell(c);
        if (w == null)
        {
            // A new conveyor starts with the values (1, 2), stored as m_Prev and m_Next on the
            // conveyor.
            m_Board.AddConvayor(c.m_Pos.row, c.m_Pos.col, 1, 2);
        }
        else
        {
            int nextWay = w.m_Prev;
            int nextDir = w.m_Next;

            bool noConvayor = false;

            if (nextDir <= 3)
            {
                nextDir++;
            }
            else
            {
                nextDir = 1;
                nextWay++;
            }

            if (nextDir == nextWay)
            {
                nextDir++;
                if (nextDir > 4)
                {
                    nextDir = 1;
                    nextWay++;
                }

            }

            // remove convayor
            if (nextWay > 4)
            {

                noConvayor = true;

            }

            if (noConvayor)
            {
                // Removal goes through m_Board; update calls SetConvayor on the conveyor itself.
                m_Board.RemoveConvayorByCell(c);
            }
            else // update
            {
                w.SetConvayor(nextWay, nextDir);

            }
        }
    }

    private void ApplySaveZoneChange(Cell c)
    {
        SaveZone sz = m_Board.GetSaveZoneByCell(c);
        if (sz == null)
        {
            // A left click toggles a save zone: added on an empty cell, removed from a cell that
            // has one.
            m_Board.AddSaveZone(c.m_Pos.row, c.m_Pos.col);
        }
        else
        {
            m_Board.RemoveSaveZoneByCell(c);
        }
    }

    public void ApplySpawnerChange(Cell c, int mouse = 0)
    {
        if (mouse == 0)
        {

            Spawner sp = m_Board.GetSpawnerByCell(c);
            if (sp == null)
            {
                // A new spawner starts with ID 0, and later left clicks count it up.
                sp = GameManager.Instance.BoardInstance.AddSpawner(c.m_Pos.row, c.m_Pos.col, 0);

            }
            else
            {
                // Repeated left clicks raise the spawner ID by one with no upper limit here.
                sp.SetID(sp.ID + 1);

            }
        }
        else if (mouse == 1)
        {
            Spawner sp = m_Board.GetSpawnerByCell(c);
            if (sp == null)
            {

                // With no spawner on the cell, a right click creates one with ID 0; otherwise it
                // removes the existing one, so right clicks toggle.
                sp = GameManager.Instance.BoardInstance.AddSpawner(c.m_Pos.row, c.m_Pos.col, 0);
                sp.SetID(0);

            }
            else
            {
                GameManager.Instance.BoardInstance.RemoveSpawnerByCell(c);

            }

        }
    }

    public void ApplyBoost1Change(Cell c, int mouse = 0)
    {
        if (mouse == 0)
        {

            StartBoost sb = m_Board.GetStartBoostByCell(c);
            if (sb == null)
            {
                // The third argument is the boost number for this action (1, 2 or 3 in the three
                // handlers), and direction starts at 0.
                sb = GameManager.Instance.BoardInstance.AddStartBoost(c.m_Pos.row, c.m_Pos.col, 1, 0);

            }
            else
            {
                // Direction cycles 0, 1, 2, 3 and back to 0 while the boost type stays the same.
                sb.SetType(sb.Type, (sb.Direction < 3) ? sb.Direction + 1 : 0);

            }
        }
        else if (mouse == 1)
        {
            StartBoost sb = m_Board.GetStartBoostByCell(c);
            if (sb != null)
            {
                // A right click with no boost on the cell does nothing.
                GameManager.Instance.BoardInstance.RemoveStartBoostByCell(c);

            }

        }
    }

    public void ApplyBoost2Change(Cell c, int mouse = 0)
    {
        if (mouse == 0)
        {

            StartBoost sb = m_Board.GetStartBoostByCell(c);
            if (sb == null)
            {
                // Same as ApplyBoost1Change, but places boost 2.
                sb = GameManager.Instance.BoardInstance.AddStartBoost(c.m_Pos.row, c.m_Pos.col, 2, 0);

            }
            else
            {
                sb.SetType(sb.Type, (sb.Direction < 3) ? sb.Direction + 1 : 0);
            }
        }
        else if (mouse == 1)
        {
            StartBoost sb = m_Board.GetStartBoostByCell(c);
            if (sb != null)
            {
                GameManager.Instance.BoardInstance.RemoveStartBoostByCell(c);

            }

        }
    }

    public void ApplyBoost3Change(Cell c, int mouse = 0)
    {
        if (mouse == 0)
        {

            StartBoost sb = m_Board.GetStartBoostByCell(c);
            if (sb == null)
            {
                // Same as ApplyBoost1Change, but places boost 3.
                sb = GameManager.Instance.BoardInstance.AddStartBoost(c.m_Pos.row, c.m_Pos.col, 3, 0);

            }
            else
            {
                sb.SetType(sb.Type, (sb.Direction < 3) ? sb.Direction + 1 : 0);

            }
        }
        else if (mouse == 1)
        {
            StartBoost sb = m_Board.GetStartBoostByCell(c);
            if (sb != null)
            {
                GameManager.Instance.BoardInstance.RemoveStartBoostByCell(c);

            }

        }
    }
    private void ApplyFishChange(Cell c)
    {
        Fish w = m_Board.GetFishByCell(c);
        if (w == null)
        {
            // A fish placed on an empty cell starts at 1x1 and grows through the cycle on later
            // clicks.
            m_Board.AddFish(c.m_Pos.row, c.m_Pos.col, 1, 1);
        }
        else
        {
            int nextW = w.Width;
            int nextH = w.Height;

            bool noFish = false;


            // Fish sizes cycle 1x1, 1x2, 2x1, 3x2, 2x3, 2x2; a click on 2x2 removes the fish. Any
            // other size is resized to its current size.
            if (nextW == 1 && nextH == 1)
            {

                nextW = 1;
                nextH = 2;
            }
            else if (nextW == 1 && nextH == 2)
            {
                nextW = 2;
                nextH = 1;
            }
            else if (nextW == 2 && nextH == 1)
            {
                nextW = 3;
                nextH = 2;


            }
            else if (nextW == 3 && nextH == 2)
            {
                nextW = 2;
                nextH = 3;
            }
            else if (nextW == 2 && nextH == 3)
            {
                nextW = 2;
                nextH = 2;
            }
            else if (nextW == 2 && nextH == 2)
            {
                noFish = true;
            }
            if (noFish)
            {
                m_Board.RemoveFishByCell(c);
            }
            else // update
            {
                // Resizing goes through the board by cell, keeping the fish's position.
                m_Board.ChangeFishSizeByCell(c, nextW, nextH);
            }
        }
    }

    #region ADD NEW FX
    public void OnSelectAddWayIn()
    {

        m_CurrentAction = EditorAction.WAYIN;
    }

    public void OnSelectAddWayOut()
    {

        m_CurrentAction = EditorAction.WAYOUT;
    }


    public void OnSelectAddSpawner()
    {

        m_CurrentAction = EditorAction.SPAWNER;
    }

    public void OnSelectAddBoost1()
    {

        m_CurrentAction = EditorAction.BOOST_1;
    }

    public void OnSelectAddBoost2()
    {

        m_CurrentAction = EditorAction.BOOST_2;
    }

    public void OnSelectAddBoost3()
    {

        m_CurrentAction = EditorAction.BOOST_3;
    }

    public void OnSelectAddConvayor()
    {

        m_CurrentAction = EditorAction.CONVAYOR;
    }
    #endregion
    #endregion Global Method


    #region Playtest




    public void OnPlay()
    {
        // Saves first so the play scene loads the level as currently edited. Refrigerator carries
        // the level number across the scene load.
        OnSave();

        Refrigerator.Instance.LevelToPlay = m_CurrentLevel;
        SceneManager.LoadScene("PlayScene");
    }

    public void OnPlayTest()
    {
        OnSave();
        // Only the playtest path sets this flag before the scene load; OnPlay leaves it as it was.
        Refrigerator.Instance.PlaytestEnabled = true;

        Refrigerator.Instance.LevelToPlay = m_CurrentLevel;
        SceneManager.LoadScene("PlayScene");
    }

    public void UpdatePrefx()
    {
        // Read at every load and save, so editing the input field changes file names from the next
        // call on.
        m_Prefix = m_PrefixTextInput.text;
    }
    #endregion

}
