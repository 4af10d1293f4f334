/*
 * Describes tile formations on an 11 by 11 grid and picks a centre cell for each one.
 * BoardPosition is a row/col pair handed out from a shared, lazily built table. Fomation holds a
 * formation's cells and chooses its centre in CalculateCenter, which sets m_SaveIdx.
 * ReCalculateDistance then stores each cell's step count from that centre, moving only between
 * orthogonally adjacent cells.
 */
using System.Collections.Generic;
using UnityEngine;

public struct BoardPosition
{
    private int m_Row;
    private int m_Col;
    /// <summary>
    /// Shared table of all 121 positions in row-major order, built on the first GetBoardPosition
    /// call.
    /// </summary>
    private static List<BoardPosition> m_List = null;

    public BoardPosition(int _r, int _c)
    {
        m_Row = _r;
        m_Col = _c;
    }

    public int row
    {
        get
        {
            return m_Row;
        }
    }

    public int col
    {
        get
        {
            return m_Col;
        }
    }

    public static bool operator ==(BoardPosition c1, BoardPosition c2)
    {
        return c1.row == c2.row && c1.col == c2.col;
    }

    public static BoardPosition operator +(BoardPosition c1, BoardPosition c2)
    {
        return new BoardPosition(c1.row + c2.row, c1.col + c2.col);
    }

    public static bool operator !=(BoardPosition c1, BoardPosition c2)
    {
        return c1.row != c2.row || c1.col != c2.col;
    }

    /// <summary>
    /// The index is i * 11 + j, so (2, 3) returns entry 25; any index outside 0 to 120 returns the
    /// last entry, (10, 10).
    /// </summary>
    public static BoardPosition GetBoardPosition(int i, int j)
    {
        if (m_List == null)
        {
            m_List = new List<BoardPosition>();
            for (int m = 0; m < 11; m++)
            {
                for (int n = 0; n < 11; n++)
                {
                    m_List.Add(new BoardPosition(m, n));
                }
            }
        }
        if (i * 11 + j >= m_List.Count || i * 11 + j < 0)
        {
            return m_List[m_List.Count - 1];
        }
        return m_List[i * 11 + j];
    }
}

public class Row
{
    public int row;    //start position in row of the formation
    public int col;    //start position in col of the formation
    public int count;  //count of the pieces in this row

    public Row()
    {
    }
}

public class Column
{
    public int row;    //start position in row of the formation
    public int col;    //start position in col of the formation
    public int count;  //count of the pieces in this column

    public Column()
    {
    }
}

public class Fomation
{
    /// <summary>
    /// Step count from the centre for each cell, filled by ReCalculateDistance; cells not reachable
    /// from the centre keep 1000.
    /// </summary>
    public List<int> m_Distance;
    public List<BoardPosition> m_CellList;
    public BoardPosition m_CreatePos;
    public BoardPosition m_Center;
    public TileType m_CreateType = TileType.NONE;
    public bool m_Valid;
    public int m_Color;
    public bool m_ForceCenter;
    /// <summary>
    /// Index of the centre cell within m_CellList.
    /// </summary>
    public int m_SaveIdx;

    /// <summary>
    /// Chooses the centre in one of three ways. With a create type set and m_ForceCenter true,
    /// m_CreatePos becomes the centre. Otherwise, if a or b lies in the formation, the first such
    /// cell in list order becomes m_CreatePos, and m_Center is not changed here. If neither
    /// applies, the method picks the cell whose farthest reachable cell is nearest.
    /// </summary>
    public void CalculateCenter(Cell a, Cell b)
    {
        bool choosed = false;
        if (m_CreateType != TileType.NONE && m_ForceCenter)
        {
            m_Center = m_CreatePos;
            for (int i = 0; i < m_CellList.Count; ++i)
            {
                // If m_CreatePos is not in the list, m_SaveIdx keeps its previous value.
                if (m_CellList[i] == m_Center)
                {
                    m_SaveIdx = i;
                    break;
                }
            }
            return;
        }
        for (int i = 0; i < m_CellList.Count; ++i)
        {
            if (a != null && m_CellList[i] == a.m_Pos)
            {
                choosed = true;
                m_SaveIdx = i;
                m_CreatePos = m_CellList[i];
                break;
            }
            if (b != null && m_CellList[i] == b.m_Pos)
            {
                choosed = true;
                m_SaveIdx = i;
                m_CreatePos = m_CellList[i];
                break;
            }
        }
        if (!choosed)
        {
            // Runs a breadth-first search from each candidate and keeps the smallest longest path;
            // strict less-than keeps the earliest index on ties. For cells (0,0), (0,1) and (0,2)
            // the longest paths are 2, 1 and 2, so index 1 is chosen.
            int minLongestPath = 1000;
            int optimal = -1;
            for (int i = 0; i < m_CellList.Count; ++i)
            {
                List<int> undone = new List<int>();
                List<int> unreached = new List<int>();
                List<int> steps = new List<int>();
                for (int j = 0; j < m_CellList.Count; j++)
                {
                    unreached.Add(j);
                    steps.Add(1000);
                }
                undone.Add(i);
                // unreached holds the cells not yet reached. Removing one once it is reached keeps
                // each cell from being visited twice.
                unreached.RemoveAt(i);
                steps[i] = 0;
                int longest = 0;
                while (undone.Count > 0)
                {
                    int cur = undone[0];
                    undone.RemoveAt(0);
                    var fromCell = m_CellList[cur];
                    // Walks backwards so that RemoveAt(j) does not shift entries that have not
                    // been checked yet.
                    for (int j = unreached.Count - 1; j >= 0; --j)
                    {
                        int id = unreached[j];
                        var toCell = m_CellList[id];
                        // Only cells that share an edge count as neighbours; diagonal cells do
                        // not.
                        if (Mathf.Abs(fromCell.row - toCell.row) + Mathf.Abs(fromCell.col - toCell.col) == 1)
                        {
                            undone.Add(unreached[j]);
                            steps[unreached[j]] = steps[cur] + 1;
                            if (steps[unreached[j]] > longest)
                            {
                                longest = steps[unreached[j]];
                            }
                            unreached.RemoveAt(j);
                        }
                    }
                }
                // Unreachable cells keep 1000 in steps but never raise longest.
                if (longest < minLongestPath)
                {
                    minLongestPath = longest;
                    optimal = i;
                }
            }
            m_CreatePos = m_CellList[optimal];
            m_Center = m_CellList[optimal];
            m_SaveIdx = optimal;
        }
    }
    /// <summary>
    /// Uses the same breadth-first search as CalculateCenter, rooted at m_SaveIdx, so
    /// CalculateCenter must run first; the result replaces m_Distance.
    /// </summary>
    public void ReCalculateDistance()
    {
        List<int> undone = new List<int>();
        List<int> unreached = new List<int>();
        m_Distance = new List<int>();
        for (int j = 0; j < m_CellList.Count; j++)
        {
            unreached.Add(j);
            m_Distance.Add(1000);
        }
        undone.Add(m_SaveIdx);
        unreached.RemoveAt(m_SaveIdx);
        m_Distance[m_SaveIdx] = 0;
        int longest = 0;
        while (undone.Count > 0)
        {
            int cur = undone[0];
            undone.RemoveAt(0);
            var fromCell = m_CellList[cur];
            for (int j = unreached.Count - 1; j >= 0; --j)
            {
                int id = unreached[j];
                var toCell = m_CellList[id];
                if (Mathf.Abs(fromCell.row - toCell.row) + Mathf.Abs(fromCell.col - toCell.col) == 1)
                {
                    undone.Add(unreached[j]);
                    m_Distance[unreached[j]] = m_Distance[cur] + 1;
                    if (m_Distance[unreached[j]] > longest)
                    {
                        longest = m_Distance[unreached[j]];
                    }
                    unreached.RemoveAt(j);
                }
            }
        }
    }
}
