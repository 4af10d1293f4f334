using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Refill: tiles fall along Cell.Down (through ways), slide diagonally under blocks, and spawners
/// drop new tiles. Conveyors move their tiles one cell a turn.
/// </summary>
public partial class Board : MonoBehaviour
{
    /// <summary>
    /// Fills the board step by step: every falling tile moves one cell a step, a tile that has to
    /// wait gets a pause on its route, and all routes play together. Fairies and Cheshires at the
    /// bottom or on a save zone leave the board one cell down. waitForMoves: wait until every tile
    /// has landed (all callers do).
    /// </summary>
    IEnumerator RefillBoard(bool waitForMoves)
    {
        m_IsRefilling = true;

        List<Tile> movers = new List<Tile>();
        HashSet<Tile> departed = new HashSet<Tile>();
        int step = 0;
        // A board of at most 10x10 settles well within this many steps.
        while (step < 200)
        {
            HashSet<Tile> moved = new HashSet<Tile>();
            bool any = false;

            // Fairies and Cheshires that reached the way out leave the board.
            for (int i = 0; i < m_Height; i++)
            {
                for (int j = 0; j < m_Width; j++)
                {
                    Cell cell = m_CellMat[i, j];
                    if (!CanFall(cell) || !(cell.m_Tile.IsFairy() || cell.m_Tile.IsChesire()))
                    {
                        continue;
                    }
                    bool onSaveZone = GetSaveZoneByCell(cell) != null;
                    bool atBottom = cell.Down == null && !IsThereAnyCellDown(i, j);
                    if (onSaveZone || atBottom)
                    {
                        Tile t = cell.m_Tile;
                        JoinRefill(t, movers, step);
                        cell.m_Tile = null;
                        t.m_CellOwner = null;
                        t.AddRoute(cell.transform.position - new Vector3(0, m_CellSize, 0) + GlobalConfig.CELL_TILE_DISTANCE, false);
                        moved.Add(t);
                        departed.Add(t);
                        any = true;
                    }
                }
            }

            // Straight falls, bottom up, so a whole column moves down together.
            for (int i = m_Height - 1; i >= 0; i--)
            {
                for (int j = 0; j < m_Width; j++)
                {
                    Cell cell = m_CellMat[i, j];
                    if (!CanFall(cell) || moved.Contains(cell.m_Tile))
                    {
                        continue;
                    }
                    Cell down = cell.Down;
                    if (down != null && !down.IsInvalid() && down.m_Tile == null)
                    {
                        bool portal = down.m_Pos.col != cell.m_Pos.col || down.m_Pos.row != cell.m_Pos.row + 1;
                        MoveRefillTile(cell, down, portal, movers, moved, step);
                        any = true;
                    }
                }
            }

            // Spawners drop a new tile into their empty cell from one cell above.
            for (int k = 0; k < m_SpawnerList.Count; k++)
            {
                Spawner sp = m_SpawnerList[k];
                if (!IsBoardPositionValid(sp.Position))
                {
                    continue;
                }
                Cell cell = m_CellMat[sp.Position.row, sp.Position.col];
                if (cell.m_Tile != null)
                {
                    continue;
                }
                Tile t = SpawnTile(sp, cell);
                JoinRefill(t, movers, step);
                t.SetOwner(cell, false, false);
                t.AddRoute(cell.transform.position + GlobalConfig.CELL_TILE_DISTANCE, false);
                moved.Add(t);
                any = true;
            }

            // Only once nothing falls: an empty cell that nothing can reach from above takes a
            // tile sliding in from the upper left or upper right.
            if (!any)
            {
                for (int i = m_Height - 1; i >= 0; i--)
                {
                    for (int j = 0; j < m_Width; j++)
                    {
                        Cell e = m_CellMat[i, j];
                        if (e.IsInvalid() || e.m_Tile != null || !IsBlockAbove(i, j) || IsWayEntry(e))
                        {
                            continue;
                        }
                        Cell src = GetDiagonalSource(i - 1, j - 1, e, moved);
                        if (src == null)
                        {
                            src = GetDiagonalSource(i - 1, j + 1, e, moved);
                        }
                        if (src != null)
                        {
                            MoveRefillTile(src, e, false, movers, moved, step);
                            any = true;
                        }
                    }
                }
            }

            if (!any)
            {
                break;
            }

            // A tile that already moves but did not move this step waits one step.
            for (int k = 0; k < movers.Count; k++)
            {
                if (!moved.Contains(movers[k]) && !departed.Contains(movers[k]))
                {
                    movers[k].AddRoute(movers[k].GetLastRoute(), false);
                }
            }
            step++;
        }

        RoutineWaiter rw = new RoutineWaiter("Refill");
        for (int k = 0; k < movers.Count; k++)
        {
            rw.AddTask();
            movers[k].IsMoving = true;
            movers[k].StartMoveToOwner(0.0f, rw.OnTaskComplete);
        }
        if (waitForMoves)
        {
            yield return StartCoroutine(WaitForAllFinish(rw));
        }
        else
        {
            yield return Yielders.EndOfFrame;
        }

        m_IsRefilling = false;
    }

    /// <summary>
    /// Whether the tile of this cell may fall: a movable tile, not held by a net, not busy.
    /// </summary>
    bool CanFall(Cell cell)
    {
        Tile t = cell.m_Tile;
        return t != null && !cell.IsInvalid() && t.IsMoveable() && !cell.HasNetLock()
            && !t.IsMoving && !t.IsFlying && !t.IsExploding();
    }

    /// <summary>
    /// A tile that starts moving at a later step first waits that many steps where it is.
    /// </summary>
    void JoinRefill(Tile t, List<Tile> movers, int step)
    {
        if (movers.Contains(t))
        {
            return;
        }
        movers.Add(t);
        for (int k = 0; k < step; k++)
        {
            t.AddRoute(t.transform.position, false);
        }
    }

    void MoveRefillTile(Cell from, Cell to, bool portal, List<Tile> movers, HashSet<Tile> moved, int step)
    {
        Tile t = from.m_Tile;
        JoinRefill(t, movers, step);
        from.m_Tile = null;
        t.SetOwner(to, false, false);
        t.AddRoute(to.transform.position + GlobalConfig.CELL_TILE_DISTANCE, portal);
        moved.Add(t);
    }

    /// <summary>
    /// The cell at (row, col) when its tile can slide diagonally into e: linked to e, still this
    /// step, and unable to fall straight down.
    /// </summary>
    Cell GetDiagonalSource(int row, int col, Cell e, HashSet<Tile> moved)
    {
        if (!IsBoardPositionValid(row, col))
        {
            return null;
        }
        Cell src = m_CellMat[row, col];
        if (!CanFall(src) || moved.Contains(src.m_Tile))
        {
            return null;
        }
        if (src.DownLeft != e && src.DownRight != e)
        {
            return null;
        }
        if (src.Down != null && !src.Down.IsInvalid() && src.Down.m_Tile == null)
        {
            return null;
        }
        return src;
    }

    /// <summary>
    /// Whether tiles reach this cell through a way, so it is not filled diagonally.
    /// </summary>
    bool IsWayEntry(Cell e)
    {
        for (int i = 0; i < m_WayList.Count; i++)
        {
            if (!m_WayList[i].IsOut && m_WayList[i].Position == e.m_Pos)
            {
                for (int j = 0; j < m_WayList.Count; j++)
                {
                    if (m_WayList[j].IsOut && m_WayList[j].ID == m_WayList[i].ID)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// A pooled tile one cell above the spawner's cell. A level with its own drop rule drops by
    /// it (no fairy where it would leave at once); else GetRandomTile follows the orders' demand.
    /// </summary>
    Tile SpawnTile(Spawner sp, Cell cell)
    {
        TileType type = TileType.COLOR;
        int color = Random.Range(0, 6);
        if (UseDropRule(sp.ID))
        {
            bool fairyExclude = GetSaveZoneByCell(cell) != null || !IsThereAnyCellDown(cell.m_Pos.row, cell.m_Pos.col);
            GetDropTileByRule(ref type, ref color, sp.ID, fairyExclude);
        }
        else
        {
            GetRandomTile(ref type, ref color);
        }

        Vector3 pos = cell.transform.position + new Vector3(0, m_CellSize, 0) + GlobalConfig.CELL_TILE_DISTANCE;
        GameObject go = SimplePool.Spawn("Tile", pos, Quaternion.identity);
        Tile t = go.GetComponent<Tile>();
        t.Reset();
        t.SetTile(type, color);
        return t;
    }

    /// <summary>
    /// True when the level has a drop rule of its own for this spawner: a spawner rule, or a
    /// default rule other than the built-in six-colour one (or with a fairy schedule).
    /// </summary>
    bool UseDropRule(int spawnerID)
    {
        if (m_DropRule == null)
        {
            return false;
        }
        for (int i = 0; i < m_DropRule.m_SpawnerRules.Count; i++)
        {
            if (m_DropRule.m_SpawnerRules[i].m_SpawnerID == spawnerID && m_DropRule.m_SpawnerRules[i].m_Rule != null)
            {
                return true;
            }
        }
        if (m_DropRule.m_Rule == null)
        {
            return false;
        }
        if (m_DropRule.m_FairyRule != null)
        {
            return true;
        }
        Rule builtIn = Rule.GetDefaultRule();
        Rule rule = m_DropRule.m_Rule;
        if (rule.m_ID.Count != builtIn.m_ID.Count || rule.m_Percentage.Count != builtIn.m_Percentage.Count)
        {
            return true;
        }
        for (int i = 0; i < rule.m_ID.Count; i++)
        {
            if (rule.m_ID[i] != builtIn.m_ID[i] || rule.m_Percentage[i] != builtIn.m_Percentage[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each conveyor moves its tile one cell toward its m_Next side (1 left, 2 up, 3 right, 4
    /// down). Tiles move together, so a closed belt turns; a tile whose next cell stays taken or
    /// is off the board stays.
    /// </summary>
    IEnumerator MoveConvayors()
    {
        if (m_ConvayorList.Count == 0)
        {
            yield break;
        }

        Dictionary<Cell, Cell> next = new Dictionary<Cell, Cell>();
        for (int k = 0; k < m_ConvayorList.Count; k++)
        {
            Convayor conv = m_ConvayorList[k];
            if (!IsBoardPositionValid(conv.Position))
            {
                continue;
            }
            int row = conv.Position.row;
            int col = conv.Position.col;
            switch (conv.m_Next)
            {
                case 1: col--; break;
                case 2: row--; break;
                case 3: col++; break;
                case 4: row++; break;
                default: continue;
            }
            if (IsBoardPositionValid(row, col))
            {
                next[m_CellMat[conv.Position.row, conv.Position.col]] = m_CellMat[row, col];
            }
        }

        List<Cell> moving = new List<Cell>();
        foreach (KeyValuePair<Cell, Cell> kv in next)
        {
            Tile t = kv.Key.m_Tile;
            if (t != null && t.IsMoveable() && !kv.Key.HasNetLock() && !t.IsMoving)
            {
                moving.Add(kv.Key);
            }
        }

        // Drop the moves whose next cell keeps its tile, or that another tile moves into first.
        bool changed = true;
        while (changed)
        {
            changed = false;
            HashSet<Cell> targets = new HashSet<Cell>();
            for (int k = moving.Count - 1; k >= 0; k--)
            {
                Cell to = next[moving[k]];
                bool blocked = to.m_Tile != null && !moving.Contains(to);
                if (blocked || !targets.Add(to))
                {
                    moving.RemoveAt(k);
                    changed = true;
                    break;
                }
            }
        }

        if (moving.Count == 0)
        {
            yield break;
        }

        List<Tile> tiles = new List<Tile>();
        for (int k = 0; k < moving.Count; k++)
        {
            tiles.Add(moving[k].m_Tile);
        }
        for (int k = 0; k < moving.Count; k++)
        {
            moving[k].m_Tile = null;
        }

        RoutineWaiter rw = new RoutineWaiter("Convayor");
        for (int k = 0; k < moving.Count; k++)
        {
            Cell to = next[moving[k]];
            tiles[k].SetOwner(to, false, false);
            tiles[k].AddRoute(to.transform.position + GlobalConfig.CELL_TILE_DISTANCE, false);
            rw.AddTask();
            tiles[k].StartMoveToOwner(0.0f, rw.OnTaskComplete);
        }
        yield return StartCoroutine(WaitForAllFinish(rw));
    }
}
