using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Matching, combos and explosions: finding formations, making special tiles, and the power each
/// special tile sets off when it explodes.
/// </summary>
public partial class Board : MonoBehaviour
{
    // Tiles whose power was already played by a combo; ExplodeTile skips their own power once.
    HashSet<Tile> m_PowerUsed = new HashSet<Tile>();

    #region Formations
    /// <summary>
    /// True when the tile at (row, col) can join a run of this colour: matchable, not already in a
    /// formation and not waiting for its second blast.
    /// </summary>
    bool IsMatchableAt(int row, int col, int color)
    {
        if (!IsBoardPositionValidAndContainTile(row, col))
        {
            return false;
        }
        Cell cell = m_CellMat[row, col];
        Tile t = cell.m_Tile;
        return !cell.IsSelectedInFomation && t.IsMatchable() && !t.IsToBeExplode && t.m_Color == color;
    }

    /// <summary>
    /// The line formation through (row, col): runs of at least three of one colour across and/or
    /// down. Five or more make a BOMB, both ways a WRAPPED at (row, col), four a stripe. Resets fm
    /// first; only reads the cells' formation flags.
    /// </summary>
    void GetNoneSquareFormationFromCell(int row, int col, ref Fomation fm)
    {
        if (fm == null)
        {
            fm = new Fomation();
        }
        fm.m_CellList = new List<BoardPosition>();
        fm.m_Distance = null;
        fm.m_Valid = false;
        fm.m_CreateType = TileType.NONE;
        fm.m_Color = -1;
        fm.m_ForceCenter = false;
        fm.m_SaveIdx = 0;
        fm.m_CreatePos = BoardPosition.GetBoardPosition(row, col);
        fm.m_Center = fm.m_CreatePos;

        if (!IsBoardPositionValidAndContainTile(row, col))
        {
            return;
        }
        int color = m_CellMat[row, col].m_Tile.m_Color;
        if (!IsMatchableAt(row, col, color))
        {
            return;
        }

        m_Row.row = row;
        m_Row.col = col;
        while (IsMatchableAt(row, m_Row.col - 1, color))
        {
            m_Row.col--;
        }
        m_Row.count = 1;
        while (IsMatchableAt(row, m_Row.col + m_Row.count, color))
        {
            m_Row.count++;
        }

        m_Column.row = row;
        m_Column.col = col;
        while (IsMatchableAt(m_Column.row - 1, col, color))
        {
            m_Column.row--;
        }
        m_Column.count = 1;
        while (IsMatchableAt(m_Column.row + m_Column.count, col, color))
        {
            m_Column.count++;
        }

        bool horizontal = m_Row.count >= 3;
        bool vertical = m_Column.count >= 3;
        if (!horizontal && !vertical)
        {
            return;
        }

        fm.m_Valid = true;
        fm.m_Color = color;
        if (horizontal)
        {
            for (int j = 0; j < m_Row.count; j++)
            {
                fm.m_CellList.Add(BoardPosition.GetBoardPosition(row, m_Row.col + j));
            }
        }
        if (vertical)
        {
            for (int i = 0; i < m_Column.count; i++)
            {
                if (m_Column.row + i == row && horizontal)
                {
                    continue;
                }
                fm.m_CellList.Add(BoardPosition.GetBoardPosition(m_Column.row + i, col));
            }
        }

        if ((horizontal && m_Row.count >= 5) || (vertical && m_Column.count >= 5))
        {
            fm.m_CreateType = TileType.BOMB;
        }
        else if (horizontal && vertical)
        {
            fm.m_CreateType = TileType.WRAPPED;
            fm.m_ForceCenter = true;
            fm.m_CreatePos = BoardPosition.GetBoardPosition(row, col);
        }
        else if (horizontal && m_Row.count == 4)
        {
            // Four across make a tile that clears a column; four down one that clears a row.
            fm.m_CreateType = TileType.VERTICAL;
        }
        else if (vertical && m_Column.count == 4)
        {
            fm.m_CreateType = TileType.HORIZONAL;
        }
    }

    /// <summary>
    /// A 2x2 square of one colour that contains (row, col) (or, with onlyTopLeft, starts there),
    /// which makes a BUTTERFLY.
    /// </summary>
    bool GetSquareFormationFromCell(int row, int col, ref Fomation fm, bool onlyTopLeft)
    {
        if (!IsBoardPositionValidAndContainTile(row, col))
        {
            return false;
        }
        int color = m_CellMat[row, col].m_Tile.m_Color;
        if (!IsMatchableAt(row, col, color))
        {
            return false;
        }
        for (int dr = onlyTopLeft ? 0 : -1; dr <= 0; dr++)
        {
            for (int dc = onlyTopLeft ? 0 : -1; dc <= 0; dc++)
            {
                int r0 = row + dr;
                int c0 = col + dc;
                if (IsMatchableAt(r0, c0, color) && IsMatchableAt(r0, c0 + 1, color)
                    && IsMatchableAt(r0 + 1, c0, color) && IsMatchableAt(r0 + 1, c0 + 1, color))
                {
                    fm = new Fomation();
                    fm.m_CellList = new List<BoardPosition>();
                    fm.m_CellList.Add(BoardPosition.GetBoardPosition(r0, c0));
                    fm.m_CellList.Add(BoardPosition.GetBoardPosition(r0, c0 + 1));
                    fm.m_CellList.Add(BoardPosition.GetBoardPosition(r0 + 1, c0));
                    fm.m_CellList.Add(BoardPosition.GetBoardPosition(r0 + 1, c0 + 1));
                    fm.m_Valid = true;
                    fm.m_Color = color;
                    fm.m_CreateType = TileType.BUTTERFLY;
                    fm.m_CreatePos = BoardPosition.GetBoardPosition(row, col);
                    fm.m_Center = fm.m_CreatePos;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the tile in this cell is part of a line of three or a square.
    /// </summary>
    bool IsFormationAt(Cell cell)
    {
        if (cell == null)
        {
            return false;
        }
        Fomation fm = new Fomation();
        GetNoneSquareFormationFromCell(cell.m_Pos.row, cell.m_Pos.col, ref fm);
        if (fm.m_Valid)
        {
            return true;
        }
        return GetSquareFormationFromCell(cell.m_Pos.row, cell.m_Pos.col, ref fm, false);
    }

    /// <summary>
    /// Rank of a formation's special tile: bomb first, then wrapped, stripes, butterfly, plain.
    /// </summary>
    int GetFormationRank(TileType type)
    {
        switch (type)
        {
            case TileType.BOMB: return 0;
            case TileType.WRAPPED: return 1;
            case TileType.HORIZONAL:
            case TileType.VERTICAL: return 2;
            case TileType.BUTTERFLY: return 3;
        }
        return 4;
    }

    void AcceptFormation(Fomation fm, List<Fomation> list)
    {
        for (int i = 0; i < fm.m_CellList.Count; i++)
        {
            m_CellMat[fm.m_CellList[i].row, fm.m_CellList[i].col].IsSelectedInFomation = true;
        }
        list.Add(fm);
    }

    /// <summary>
    /// The formations on the board, marked in the cells: those through the swapped cells first,
    /// then the rest by rank, so an L or T is taken whole at its corner before its arms.
    /// </summary>
    List<Fomation> FindFormations(Cell a, Cell b)
    {
        List<Fomation> list = new List<Fomation>();
        Cell[] swapped = { a, b };
        for (int k = 0; k < 2; k++)
        {
            Cell cell = swapped[k];
            if (cell == null || cell.IsSelectedInFomation)
            {
                continue;
            }
            Fomation line = new Fomation();
            GetNoneSquareFormationFromCell(cell.m_Pos.row, cell.m_Pos.col, ref line);
            Fomation square = new Fomation();
            bool hasSquare = GetSquareFormationFromCell(cell.m_Pos.row, cell.m_Pos.col, ref square, false);
            if (line.m_Valid && line.m_CreateType != TileType.NONE)
            {
                AcceptFormation(line, list);
            }
            else if (hasSquare)
            {
                AcceptFormation(square, list);
            }
            else if (line.m_Valid)
            {
                AcceptFormation(line, list);
            }
        }

        for (int rank = 0; rank <= 4; rank++)
        {
            for (int i = 0; i < m_Height; i++)
            {
                for (int j = 0; j < m_Width; j++)
                {
                    if (m_CellMat[i, j].IsSelectedInFomation)
                    {
                        continue;
                    }
                    Fomation fm = new Fomation();
                    if (rank == 3)
                    {
                        if (GetSquareFormationFromCell(i, j, ref fm, true))
                        {
                            AcceptFormation(fm, list);
                        }
                        continue;
                    }
                    GetNoneSquareFormationFromCell(i, j, ref fm);
                    if (fm.m_Valid && GetFormationRank(fm.m_CreateType) == rank)
                    {
                        AcceptFormation(fm, list);
                    }
                }
            }
        }
        return list;
    }
    #endregion

    #region Match and fill
    bool IsSpecial(Tile t)
    {
        return t.IsStripped() || t.IsWrapped() || t.IsBomb() || t.IsButterFly();
    }

    /// <summary>
    /// A swap of a rainbow bomb with a candy or a special, or of two specials, plays a combo.
    /// </summary>
    bool IsCombo(Tile a, Tile b)
    {
        if (a == null || b == null)
        {
            return false;
        }
        if (a.IsBomb() && (b.IsCandy() || IsSpecial(b)))
        {
            return true;
        }
        if (b.IsBomb() && (a.IsCandy() || IsSpecial(a)))
        {
            return true;
        }
        return IsSpecial(a) && IsSpecial(b);
    }

    /// <summary>
    /// One step of a cascade. Wrapped tiles waiting for their second blast go first (alone). Else
    /// the formations are found (at a and b first): each one makes its special tile at its centre,
    /// the others fly there; plain lines explode in place. m_Match tells whether anything went.
    /// </summary>
    IEnumerator CheckMatchAndFill(Cell a = null, Cell b = null)
    {
        if (m_ExplosionRW.IsCompleted())
        {
            m_ExplosionRW.Reset();
        }
        m_Match = false;
        ResetExplodeFlag();
        ClearFormationFlags();

        bool second = false;
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                Tile t = m_CellMat[i, j].m_Tile;
                if (t != null && t.IsToBeExplode && t.m_IsWaitingExplosionTwice && !t.IsExploding() && !t.IsMoving)
                {
                    second = true;
                    t.StartExplode(false, Vector3.zero, true, true);
                }
            }
        }
        if (second)
        {
            m_Match = true;
            yield return WaitForAllFinish(m_ExplosionRW);
            yield break;
        }

        List<Fomation> list = FindFormations(a, b);
        if (list.Count == 0)
        {
            yield break;
        }

        m_Match = true;
        SoundManager.Instance.PlayCandyBlast();
        for (int k = 0; k < list.Count; k++)
        {
            Fomation fm = list[k];
            fm.CalculateCenter(a, b);
            fm.ReCalculateDistance();
            fm.m_Center = fm.m_CreatePos;

            Cell centre = m_CellMat[fm.m_Center.row, fm.m_Center.col];
            if (fm.m_CreateType != TileType.NONE && (centre.m_Tile == null || !centre.m_Tile.IsColor()))
            {
                // The special is made on a plain tile: a special already at the centre goes off.
                centre = null;
                for (int n = 0; n < fm.m_CellList.Count; n++)
                {
                    Cell other = m_CellMat[fm.m_CellList[n].row, fm.m_CellList[n].col];
                    if (other.m_Tile != null && other.m_Tile.IsColor())
                    {
                        centre = other;
                        break;
                    }
                }
            }

            Vector3 centrePos = m_CellMat[fm.m_Center.row, fm.m_Center.col].transform.position + GlobalConfig.CELL_TILE_DISTANCE;
            if (fm.m_CreateType != TileType.NONE && centre != null)
            {
                centrePos = centre.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
                for (int n = 0; n < fm.m_CellList.Count; n++)
                {
                    Cell other = m_CellMat[fm.m_CellList[n].row, fm.m_CellList[n].col];
                    if (other != centre && other.m_Tile != null)
                    {
                        other.m_Tile.StartExplode(true, centrePos, true, true);
                    }
                }
                // The matched cell under the new special loses a layer like the others.
                centre.Explode();
                // A special among the others may already have blasted the centre tile away.
                if (centre.m_Tile != null)
                {
                    centre.m_Tile.SetTile(fm.m_CreateType, fm.m_Color);
                    centre.m_Tile.PlayComboApper();
                }
                if (fm.m_CreateType == TileType.BOMB)
                {
                    SoundManager.Instance.PlayFiveMatch();
                }
            }
            else
            {
                for (int n = 0; n < fm.m_CellList.Count; n++)
                {
                    Cell other = m_CellMat[fm.m_CellList[n].row, fm.m_CellList[n].col];
                    if (other.m_Tile != null)
                    {
                        other.m_Tile.StartExplode(false, Vector3.zero, true, true);
                    }
                }
            }
            ShowScoreText(fm.m_CellList.Count * ScoreConfig.COLOR_TILE, centrePos);
        }

        yield return WaitForAllFinish(m_ExplosionRW);
    }

    /// <summary>
    /// Until every task of rw is done, a frame at a time.
    /// </summary>
    IEnumerator WaitForAllFinish(RoutineWaiter rw)
    {
        while (!rw.IsCompleted())
        {
            yield return Yielders.EndOfFrame;
        }
    }
    #endregion

    #region Combos
    /// <summary>
    /// The swapped pair goes off together: two bombs clear the board; a bomb turns every tile of
    /// the other's colour into its kind (striped: Strip-Strip, wrapped) and sets them off; two
    /// stripes clear a cross, a stripe and a wrapped three rows and three columns, two wrapped a
    /// 5x5 square. A butterfly with a special lets both go off.
    /// </summary>
    IEnumerator PlayCombo(Cell a, Cell b)
    {
        if (m_ExplosionRW.IsCompleted())
        {
            m_ExplosionRW.Reset();
        }
        ResetExplodeFlag();
        ClearFormationFlags();
        m_Match = true;

        m_PowerUsed.Clear();
        Tile ta = a.m_Tile;
        Tile tb = b.m_Tile;
        BoardPosition p = b.m_Pos;

        if (ta.IsBomb() && tb.IsBomb())
        {
            m_PowerUsed.Add(ta);
            m_PowerUsed.Add(tb);
            ta.StartExplode(false, Vector3.zero, true, true);
            tb.StartExplode(false, Vector3.zero, true, true);
            if (!IsPlaytest)
            {
                PlaySlowMotion();
            }
            StartCoroutine(ExplodeAll(p));
        }
        else if (ta.IsBomb() || tb.IsBomb())
        {
            Tile bomb = ta.IsBomb() ? ta : tb;
            Tile other = bomb == ta ? tb : ta;
            int convert = other.IsStripped() ? 1 : (other.IsWrapped() ? 2 : 0);
            int color = other.m_Color;
            Vector3 from = bomb.transform.position;
            m_PowerUsed.Add(bomb);
            bomb.StartExplode(false, Vector3.zero, true, true);
            if (other.IsButterFly())
            {
                other.StartExplode(false, Vector3.zero, true, true);
            }
            StartCoroutine(ExplodeColor(from, color, convert));
        }
        else if (ta.IsButterFly() || tb.IsButterFly())
        {
            ta.StartExplode(false, Vector3.zero, true, true);
            tb.StartExplode(false, Vector3.zero, true, true);
        }
        else if (ta.IsStripped() && tb.IsStripped())
        {
            int color = tb.m_Color;
            ConsumeSpecial(ta);
            ConsumeSpecial(tb);
            StartCoroutine(ExplodeLine(p.row, p.col, true, color));
            StartCoroutine(ExplodeLine(p.row, p.col, false, color));
        }
        else if (ta.IsWrapped() && tb.IsWrapped())
        {
            ConsumeSpecial(ta);
            ConsumeSpecial(tb);
            ExplodeArea(p, 2, true);
        }
        else
        {
            // A stripe with a wrapped tile.
            int color = ta.IsStripped() ? ta.m_Color : tb.m_Color;
            ConsumeSpecial(ta);
            ConsumeSpecial(tb);
            for (int d = -1; d <= 1; d++)
            {
                StartCoroutine(ExplodeLine(p.row + d, p.col, true, color));
                StartCoroutine(ExplodeLine(p.row, p.col + d, false, color));
            }
        }

        yield return WaitForAllFinish(m_ExplosionRW);
    }

    /// <summary>
    /// A special used up by a combo turns plain before it explodes, so it sets off nothing more.
    /// </summary>
    void ConsumeSpecial(Tile t)
    {
        if (t.m_Color >= 0 && t.m_Color <= 5)
        {
            t.SetTile(TileType.COLOR, t.m_Color);
        }
        else
        {
            m_PowerUsed.Add(t);
        }
        t.StartExplode(false, Vector3.zero, true, true);
    }
    #endregion

    #region Explosions
    /// <summary>
    /// Called by a tile as it starts exploding (still in its cell): the tile counts as a task of
    /// m_ExplosionRW until it stops exploding, and a special sets off its power.
    /// </summary>
    public void ExplodeTile(Tile t)
    {
        m_ExplosionRW.AddTask();
        StartCoroutine(coWaitTileExploded(t));

        if (m_PowerUsed.Remove(t))
        {
            return;
        }
        if (t.m_CellOwner == null)
        {
            return;
        }
        BoardPosition p = t.m_CellOwner.m_Pos;
        switch (t.m_Type)
        {
            case TileType.HORIZONAL:
                StartCoroutine(ExplodeLine(p.row, p.col, true, t.m_Color));
                break;
            case TileType.VERTICAL:
                StartCoroutine(ExplodeLine(p.row, p.col, false, t.m_Color));
                break;
            case TileType.WRAPPED:
                ExplodeArea(p, 1, true);
                break;
            case TileType.BOMB:
                StartCoroutine(ExplodeColor(t.transform.position, -1, 0));
                break;
            case TileType.BUTTERFLY:
                ReleaseButterFly(t);
                break;
        }
    }

    IEnumerator coWaitTileExploded(Tile t)
    {
        // A tile taken off the board mid-explosion (a level reload) stops counting too.
        while (t != null && t.IsExploding() && t.gameObject.activeInHierarchy)
        {
            yield return Yielders.EndOfFrame;
        }
        m_ExplosionRW.OnTaskComplete();
    }

    /// <summary>
    /// Sets off a tile hit by a power, if it may go off in a combo.
    /// </summary>
    void HitTile(int row, int col)
    {
        if (!IsBoardPositionValidAndContainTile(row, col))
        {
            return;
        }
        Tile t = m_CellMat[row, col].m_Tile;
        if (t.IsExplodeInCombo())
        {
            t.StartExplode(false, Vector3.zero, true, false);
        }
    }

    /// <summary>
    /// A stripe's power: its row (or column) clears outward from (row, col), one step a time.
    /// </summary>
    IEnumerator ExplodeLine(int row, int col, bool horizontal, int color)
    {
        m_ExplosionRW.AddTask();
        if (!IsPlaytest && row >= 0 && row < m_Height && col >= 0 && col < m_Width)
        {
            Vector3 pos = GetCellWorldPosition(row, col);
            pos.z = -0.2f;
            GameObject go = SimplePool.Spawn("SingleExplosion", pos, horizontal ? Quaternion.identity : Quaternion.Euler(0, 0, 90));
            go.GetComponent<Explosion>().PlayLongExplosion(Mathf.Clamp(color, 0, 5));
            Despawn(go, 1.0f);
        }

        HitTile(row, col);
        int length = Mathf.Max(m_Width, m_Height);
        for (int d = 1; d < length; d++)
        {
            if (horizontal)
            {
                HitTile(row, col - d);
                HitTile(row, col + d);
            }
            else
            {
                HitTile(row - d, col);
                HitTile(row + d, col);
            }
            if (!IsPlaytest)
            {
                yield return Yielders.ExplosionStep;
            }
        }
        m_ExplosionRW.OnTaskComplete();
    }

    /// <summary>
    /// A wrapped tile's power (radius 1, on each of its two passes) or two wrapped (radius 2):
    /// the square around p goes off, with a ring and a pull on nearby tiles.
    /// </summary>
    void ExplodeArea(BoardPosition p, int radius, bool effect)
    {
        Vector3 pos = GetCellWorldPosition(p.row, p.col);
        if (effect && !IsPlaytest)
        {
            pos.z = -0.2f;
            GameObject go = SimplePool.Spawn("SingleExplosion", pos, Quaternion.identity);
            go.GetComponent<Explosion>().PlayBigExplosion();
            Despawn(go, 1.0f);
            GameObject ring = SimplePool.Spawn("RingEffect", pos, Quaternion.identity);
            Despawn(ring, 1.0f);
            if (CanAddForce())
            {
                m_ForceList.Add(new Force(p.col, p.row, pos + GlobalConfig.CELL_TILE_DISTANCE, 1.0f, m_CellSize * (radius + 1.5f)));
            }
        }
        for (int dr = -radius; dr <= radius; dr++)
        {
            for (int dc = -radius; dc <= radius; dc++)
            {
                if (dr != 0 || dc != 0)
                {
                    HitTile(p.row + dr, p.col + dc);
                }
            }
        }
    }

    /// <summary>
    /// Every tile goes off, ring by ring from p (two bombs swapped together).
    /// </summary>
    IEnumerator ExplodeAll(BoardPosition p)
    {
        m_ExplosionRW.AddTask();
        SoundManager.Instance.PlayRainbowBomb();
        int length = Mathf.Max(m_Width, m_Height);
        for (int d = 1; d <= length; d++)
        {
            for (int i = p.row - d; i <= p.row + d; i++)
            {
                for (int j = p.col - d; j <= p.col + d; j++)
                {
                    if (Mathf.Max(Mathf.Abs(i - p.row), Mathf.Abs(j - p.col)) == d)
                    {
                        HitTile(i, j);
                    }
                }
            }
            if (!IsPlaytest)
            {
                yield return Yielders.ExplosionStep;
            }
        }
        m_ExplosionRW.OnTaskComplete();
    }

    /// <summary>
    /// A rainbow bomb's power: a trail reaches every candy of the colour (the commonest one when
    /// color is -1), turning it plain (0), striped (1) or wrapped (2), then all of them go off.
    /// Targets are locked against other blasts until then.
    /// </summary>
    IEnumerator ExplodeColor(Vector3 from, int color, int convert)
    {
        m_ExplosionRW.AddTask();
        if (color < 0 || color > 5)
        {
            color = GetTheMostColorInBoard()[0];
        }
        SoundManager.Instance.PlayRainbowBomb();
        if (!IsPlaytest)
        {
            GameObject cloud = SimplePool.Spawn("ThunderCloud", from, Quaternion.identity);
            Despawn(cloud, 1.0f);
        }

        List<Tile> targets = new List<Tile>();
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                Tile t = m_CellMat[i, j].m_Tile;
                if (t != null && t.IsCandy() && t.m_Color == color && !t.ExplodedThisRound && !t.ExplosionLock && !t.IsExploding())
                {
                    t.ExplosionLock = true;
                    targets.Add(t);
                }
            }
        }

        RoutineWaiter rw = new RoutineWaiter("Trail");
        List<GameObject> trails = new List<GameObject>();
        for (int k = 0; k < targets.Count; k++)
        {
            if (IsPlaytest)
            {
                ConvertTile(targets[k], convert);
                continue;
            }
            GameObject go = SimplePool.Spawn("Trail", from, Quaternion.identity);
            trails.Add(go);
            rw.AddTask();
            go.GetComponent<MyTrail>().SetTarget(targets[k], targets[k].m_Type, convert, rw.OnTaskComplete);
        }
        yield return WaitForAllFinish(rw);
        // MyTrail changes its tile right after it reports; give it that frame.
        yield return Yielders.EndOfFrame;
        for (int k = 0; k < trails.Count; k++)
        {
            SimplePool.Despawn(trails[k]);
        }

        for (int k = 0; k < targets.Count; k++)
        {
            Tile t = targets[k];
            t.ExplosionLock = false;
            if (t.m_CellOwner != null && t.gameObject.activeSelf)
            {
                t.ExplodedThisRound = false;
                t.StartExplode(false, Vector3.zero, true, true);
            }
        }
        m_ExplosionRW.OnTaskComplete();
    }

    void ConvertTile(Tile t, int convert)
    {
        if (convert == 1)
        {
            t.SetTile(RandomStripe(), t.m_Color);
        }
        else if (convert == 2)
        {
            t.SetTile(TileType.WRAPPED, t.m_Color);
        }
    }

    /// <summary>
    /// A butterfly's power: a ButterFly flies to a candy (one on an iced, cookie or red-jelly cell
    /// first), turns it into a stripe, and the stripe goes off.
    /// </summary>
    void ReleaseButterFly(Tile butterfly)
    {
        Tile target = PickButterFlyTarget(butterfly);
        if (target == null)
        {
            return;
        }
        m_ExplosionRW.AddTask();
        target.ExplosionLock = true;
        if (IsPlaytest)
        {
            target.SetTile(RandomStripe(), target.m_Color);
            OnButterFlyReach(target);
            return;
        }
        Vector3 start = butterfly.transform.position;
        start.z = -6f;
        Vector3 end = target.transform.position;
        end.z = -6f;
        GameObject go = SimplePool.Spawn("ButterFly", start, Quaternion.identity);
        ButterFly bf = go.GetComponent<ButterFly>();
        bf.SetTarget(target, end, TileType.HORIZONAL, () => OnButterFlyReach(target));
        bf.StartFly();
        SoundManager.Instance.PlayButterFlyStart();
    }

    void OnButterFlyReach(Tile target)
    {
        target.ExplosionLock = false;
        if (target.m_CellOwner != null && target.gameObject.activeSelf)
        {
            target.ExplodedThisRound = false;
            target.StartExplode(false, Vector3.zero, true, true);
        }
        m_ExplosionRW.OnTaskComplete();
    }

    Tile PickButterFlyTarget(Tile butterfly)
    {
        List<Tile> preferred = new List<Tile>();
        List<Tile> others = new List<Tile>();
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                Cell cell = m_CellMat[i, j];
                Tile t = cell.m_Tile;
                if (t == null || t == butterfly || !t.IsColor() || cell.IsSelectedInFomation
                    || t.ExplodedThisRound || t.ExplosionLock || t.IsToBeExplode || t.IsExploding())
                {
                    continue;
                }
                if (cell.IsIce() || cell.cellType == CellType.CELL_COOKIE || cell.cellType == CellType.CELL_COOKIE1 || cell.IsRedJelly())
                {
                    preferred.Add(t);
                }
                else
                {
                    others.Add(t);
                }
            }
        }
        if (preferred.Count > 0)
        {
            return preferred[Random.Range(0, preferred.Count)];
        }
        if (others.Count > 0)
        {
            return others[Random.Range(0, others.Count)];
        }
        return null;
    }
    #endregion
}
