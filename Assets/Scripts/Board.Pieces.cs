/*
 * Builds, looks up and removes the board's overlay pieces (conveyors, save zones, ways, spawners,
 * start boosts and fish), and runs board-wide passes over m_CellMat such as jelly counts, jam
 * spreading, fall links, move hints and an autoplay test loop. Each Add method loads a prefab from
 * Resources, places it from GetTopLeftTilePosition by adding column times m_CellSize to x and
 * subtracting row times m_CellSize from y, and appends the component to its own list. The Get,
 * Remove and Change methods find an item in those lists by comparing its Position with the cell's
 * m_Pos. m_CellMat is indexed [row, col] with row 0 at the top. The hint and autoplay searches
 * swap cells with SwapCellLogic only to probe, then swap them back, so the board is unchanged
 * afterwards.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Board : MonoBehaviour
{
    /// <summary>
    /// Places a conveyor on cell (row, col) and hands prev and next to SetConvayor unchanged. With
    /// m_CellSize 1 and a top-left tile at (-3, 4), cell (2, 1) lands at (-2, 2, -0.1). Every piece
    /// added in this file gets the fixed z of -0.1, so it sits off the plane of the cells.
    /// </summary>
    public void AddConvayor(int row, int col, int prev, int next)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/Convayor");
        GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        Convayor w = go.GetComponent<Convayor>();
        w.SetConvayor(prev, next);
        w.Position = BoardPosition.GetBoardPosition(row, col);
        Vector3 pos = GetTopLeftTilePosition();
        pos.x += col * m_CellSize;
        pos.y -= row * m_CellSize;
        pos.z = -0.1f;
        go.transform.position = pos;
        // The list holds the component, not the GameObject. RemoveConvayorByCell reaches the
        // GameObject through it to destroy it.
        m_ConvayorList.Add(w);
    }
    /// <summary>
    /// Uses the same placement as AddConvayor and does no further setup. The zone is found again
    /// only through m_SaveZoneList.
    /// </summary>
    public void AddSaveZone(int row, int col)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/SaveZone");
        GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        SaveZone zone = go.GetComponent<SaveZone>();
        zone.Position = BoardPosition.GetBoardPosition(row, col);
        Vector3 pos = GetTopLeftTilePosition();
        pos.x += col * m_CellSize;
        pos.y -= row * m_CellSize;
        pos.z = -0.1f;
        go.transform.position = pos;
        m_SaveZoneList.Add(zone);
    }

    /// <summary>
    /// Places one end of a way pair. Ways that share an id are joined later by CreateCellMapping,
    /// where isout marks the exit end and the other is the entry end.
    /// </summary>
    public void AddWay(int row, int col, int id, bool isout, bool visible)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/Way");
        GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        Way w = go.GetComponent<Way>();
        w.SetID(id, isout,visible);
        w.Position = BoardPosition.GetBoardPosition(row, col);
        Vector3 pos = GetTopLeftTilePosition();
        pos.x += col * m_CellSize;
        pos.y -= row * m_CellSize;
        pos.z = -0.1f;
        // An out way is drawn one third of a cell below the cell centre and an in way one third
        // above. With m_CellSize 0.9 the shift is 0.3 either way.
        if (isout)
        {
            pos += new Vector3(0, -(m_CellSize / 3), 0);
        }
        else
        {
            pos += new Vector3(0, (m_CellSize / 3), 0);
        }
        // Outside editor mode the prefab must have children named "Score" and "Image", or Find
        // returns null and the SetActive call throws.
        if (!m_EditorMode)
        {
            go.transform.Find("Score").gameObject.SetActive(false);
            go.transform.Find("Image").gameObject.SetActive(false);

            // An invisible way is only deactivated. It is still added to m_WayList below, so
            // CreateCellMapping still links it.
            if (!visible)
            {
                go.SetActive(false);
            }
        }

        go.transform.position = pos;
        m_WayList.Add(w);
    }

    /// <summary>
    /// Places a spawner one full cell above (row, col), so a spawner on row 0 sits just above the
    /// top edge of the board. It is hidden outside editor mode, and the component is returned so
    /// the caller can set it up further.
    /// </summary>
    public Spawner AddSpawner(int row, int col, int id)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/Spawner");
        GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        Spawner w = go.GetComponent<Spawner>();
        w.Position = BoardPosition.GetBoardPosition(row, col);
        Vector3 pos = GetTopLeftTilePosition();
        pos.x += col * m_CellSize;
        pos.y -= row * m_CellSize;
        pos.z = -0.1f;
        pos += new Vector3(0, m_CellSize, 0);
        go.transform.position = pos;
        m_SpawnerList.Add(w);
        if (!m_EditorMode)
        {
            go.SetActive(false);
        }
        // SetID runs after the possible SetActive(false), so it is applied to an object that may
        // already be inactive.
        w.SetID(id);
        return w;
    }
    /// <summary>
    /// Places a start boost directly on its cell with no offset, hides it outside editor mode and
    /// passes type and direction to SetType unchanged.
    /// </summary>
    public StartBoost AddStartBoost(int row, int col, int type, int direction)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/StartBoost");
        GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        StartBoost w = go.GetComponent<StartBoost>();
        w.Position = BoardPosition.GetBoardPosition(row, col);
        Vector3 pos = GetTopLeftTilePosition();
        pos.x += col * m_CellSize;
        pos.y -= row * m_CellSize;
        pos.z = -0.1f;
        go.transform.position = pos;
        m_StartBoostList.Add(w);
        if (!m_EditorMode)
        {
            go.SetActive(false);
        }
        w.SetType(type, direction);
        return w;
    }
    /// <summary>
    /// Returns the first fish whose anchor Position equals the cell, or null. The anchor is the
    /// top-left cell of the fish's footprint, as CheckFishFree shows, so a cell covered by a fish
    /// but not at its anchor gives null.
    /// </summary>
    public Fish GetFishByCell(Cell c)
    {
        for(int i =0;i < m_FishList.Count;i++)
        {
            if(m_FishList[i].Position == c.m_Pos)
            {
                return m_FishList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search that returns the first conveyor at exactly this cell, or null. The getters
    /// below for save zones, ways, spawners and start boosts work the same way on their own lists.
    /// </summary>
    public Convayor GetConvayorByCell(Cell c)
    {
        for (int i = 0; i < m_ConvayorList.Count; i++)
        {
            if (m_ConvayorList[i].Position == c.m_Pos)
            {
                return m_ConvayorList[i];
            }
        }
        return null;
    }
    public SaveZone GetSaveZoneByCell(Cell c)
    {
        for (int i = 0; i < m_SaveZoneList.Count; i++)
        {
            if (m_SaveZoneList[i].Position == c.m_Pos)
            {
                return m_SaveZoneList[i];
            }
        }
        return null;
    }

    public Way GetWayByCell(Cell c)
    {
        for (int i = 0; i < m_WayList.Count; i++)
        {
            if (m_WayList[i].Position == c.m_Pos)
            {
                return m_WayList[i];
            }
        }
        return null;
    }
    public Spawner GetSpawnerByCell(Cell c)
    {
        for (int i = 0; i < m_SpawnerList.Count; i++)
        {
            if (m_SpawnerList[i].Position == c.m_Pos)
            {
                return m_SpawnerList[i];
            }
        }
        return null;
    }
    public StartBoost GetStartBoostByCell(Cell c)
    {
        for (int i = 0; i < m_StartBoostList.Count; i++)
        {
            if (m_StartBoostList[i].Position == c.m_Pos)
            {
                return m_StartBoostList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Destroys the first fish anchored at the cell and removes it from the list. Returning right
    /// after RemoveAt means the shifted indices are never read. If several fish share the cell, one
    /// call removes only one of them. If none match, nothing happens.
    /// </summary>
    public void RemoveFishByCell(Cell c)
    {
        for (int i = 0; i < m_FishList.Count; i++)
        {
            if (m_FishList[i].Position == c.m_Pos)
            {
                Destroy(m_FishList[i].gameObject);
                m_FishList.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Same destroy-and-remove pattern as RemoveFishByCell, applied to m_SaveZoneList.
    /// </summary>
    public void RemoveSaveZoneByCell(Cell c)
    {
        for (int i = 0; i < m_SaveZoneList.Count; i++)
        {
            if (m_SaveZoneList[i].Position == c.m_Pos)
            {
                Destroy(m_SaveZoneList[i].gameObject);
                m_SaveZoneList.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Same pattern for conveyors. Destroy only takes effect at the end of the frame, but the list
    /// entry is removed at once.
    /// </summary>
    public void RemoveConvayorByCell(Cell c)
    {
        for (int i = 0; i < m_ConvayorList.Count; i++)
        {
            if (m_ConvayorList[i].Position == c.m_Pos)
            {
                Destroy(m_ConvayorList[i].gameObject);
                m_ConvayorList.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Removes a single way end. Its partner with the same ID stays in m_WayList.
    /// </summary>
    public void RemoveWayByCell(Cell c)
    {
        for (int i = 0; i < m_WayList.Count; i++)
        {
            if (m_WayList[i].Position == c.m_Pos)
            {
                Destroy(m_WayList[i].gameObject);
                m_WayList.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Same pattern for spawners.
    /// </summary>
    public void RemoveSpawnerByCell(Cell c)
    {
        for (int i = 0; i < m_SpawnerList.Count; i++)
        {
            if (m_SpawnerList[i].Position == c.m_Pos)
            {
                Destroy(m_SpawnerList[i].gameObject);
                m_SpawnerList.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Same pattern for start boosts.
    /// </summary>
    public void RemoveStartBoostByCell(Cell c)
    {
        for (int i = 0; i < m_StartBoostList.Count; i++)
        {
            if (m_StartBoostList[i].Position == c.m_Pos)
            {
                Destroy(m_StartBoostList[i].gameObject);
                m_StartBoostList.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Resizes the fish anchored at the cell and re-centres it over its new width by height block.
    /// </summary>
    public void ChangeFishSizeByCell(Cell c, int width, int height)
    {
        for (int i = 0; i < m_FishList.Count; i++)
        {
            if (m_FishList[i].Position == c.m_Pos)
            {
                m_FishList[i].SetSize(width, height);
                Vector3 pos = GetTopLeftTilePosition();
                // The centre is shifted half a cell for each extra column and row. For example,
                // width 2, height 3 at cell (1, 1) with m_CellSize 1 gives x = left + 1.5 and y =
                // top - 2, which is the middle of rows 1 to 3 and columns 1 to 2.
                pos.x += c.m_Pos.col * m_CellSize + (width - 1) / 2.0f * m_CellSize;
                pos.y -= c.m_Pos.row * m_CellSize + (height - 1) / 2.0f * m_CellSize;
                pos.z = -0.1f;
                m_FishList[i].transform.position = pos;
                return;
            }
        }
    }

    /// <summary>
    /// A fish is freed once no cell in its Width by Height footprint is ice. The loop runs
    /// backwards so that RemoveAt does not skip the next fish. A freed fish leaves m_FishList
    /// without being destroyed here; the object is passed on to HandleFishFree. The footprint must
    /// lie inside m_CellMat, or the indexing throws.
    /// </summary>
    public void CheckFishFree()
    {
        for (int i = m_FishList.Count - 1; i >= 0; i--)
        {
            bool bIsFree = true;
            int sR = m_FishList[i].Position.row;
            int sC = m_FishList[i].Position.col;
            for (int iR = 0; iR < m_FishList[i].Height; iR++)
            {
                for (int iC = 0; iC < m_FishList[i].Width; iC++)
                {
                    if (m_CellMat[sR + iR, sC + iC].IsIce())
                    {
                        bIsFree = false;
                    }
                }
            }
            if (bIsFree)
            {
                Fish objectToBeRemoved = m_FishList[i];
                m_FishList.RemoveAt(i);
                GameManager.Instance.MissionMgrInstance.HandleFishFree(objectToBeRemoved);
                SoundManager.Instance.PlayCollectFish();
            }
        }
    }

    /// <summary>
    /// Counts green jelly cells over the whole grid. The outer index i walks columns and j walks
    /// rows, so m_CellMat[j, i] is [row, col]. The result is 0 when none are left.
    /// </summary>
    public int GetGreenJellyLeft()
    {
        int nbJelly = 0;
        for (int i = 0; i < m_Width; i++)
        {
            for (int j = 0; j < m_Height; j++)
            {
                if (m_CellMat[j, i].IsGreenJelly())
                {
                    nbJelly += 1;
                }
            }
        }
        return nbJelly;
    }

    /// <summary>
    /// Same count as GetGreenJellyLeft, but for red jelly cells.
    /// </summary>
    public int GetRedJellyLeft()
    {
        int nbJelly = 0;
        for (int i = 0; i < m_Width; i++)
        {
            for (int j = 0; j < m_Height; j++)
            {
                if (m_CellMat[j, i].IsRedJelly())
                {
                    nbJelly += 1;
                }
            }
        }
        return nbJelly;
    }

    /// <summary>
    /// Spawns one green jelly at the world position start and sends it flying to the target the
    /// mission manager chooses. WillBeEarn fills targetPos, orderID and cheshireMode through ref.
    /// </summary>
    public IEnumerator SpawnRandomJelly(Vector3 start)
    {
        
        Vector3 targetPos = Vector3.zero;
        int orderID = 0;
        bool cheshireMode = false;
        // When the mission manager reports that no green jelly would be earned, nothing is spawned
        // and the coroutine ends after one frame.
        if (!GameManager.Instance.MissionMgrInstance.WillBeEarn(TileType.GREEN_JELLY,-1,ref targetPos,ref orderID, ref cheshireMode))
        {
            yield return Yielders.EndOfFrame;
            yield break;
        }
        GameObject go = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
        go.transform.position = start;
        go.GetComponent<Tile>().SetTile(TileType.GREEN_JELLY, 0);
        go.name = "Jelly";
        // The flight is started but not awaited, so this coroutine finishes after one frame while
        // the jelly is still moving.
        StartCoroutine(go.GetComponent<Tile>().FlyToTarget(targetPos,0,orderID, cheshireMode));

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Turns one random eligible cell next to a spider into jam. A cell is eligible if it is valid,
    /// has no net lock, and is either empty or holds a tile that is not jam and is affected by
    /// spiders. If no cell qualifies, nothing happens.
    /// </summary>
    public IEnumerator SpawnRandomJam()
    {
        List<Cell> listCellToSpawnJam = new List<Cell>();
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (m_CellMat[i, j].IsInvalid())
                {
                    continue;
                }
                if (m_CellMat[i, j].HasNetLock())
                {
                    continue;
                }

                // A null m_Tile is only read after IsEmpty is false, so empty cells pass this
                // filter and stay candidates.
                if (!m_CellMat[i,j].IsEmpty() && (m_CellMat[i,j].m_Tile.IsJam() ||  !m_CellMat[i, j].m_Tile.IsAffectedBySpider()))
                {
                    continue;
                }

                // The neighbours are checked in the order up, down, left, right, inside an else-if
                // chain. Each cell is added at most once however many spiders touch it, so every
                // candidate has the same chance of being picked.
                if (IsBoardPositionValid(new BoardPosition(i - 1, j)) && !m_CellMat[i - 1, j].IsEmpty() && m_CellMat[i - 1, j].m_Tile.IsSpider())
                {
                    listCellToSpawnJam.Add(m_CellMat[i, j]);
                }
                else if (IsBoardPositionValid(new BoardPosition(i + 1, j)) && !m_CellMat[i + 1, j].IsEmpty() && m_CellMat[i + 1, j].m_Tile.IsSpider())
                {
                    listCellToSpawnJam.Add(m_CellMat[i, j]);
                }
                else if (IsBoardPositionValid(new BoardPosition(i, j - 1)) && !m_CellMat[i, j - 1].IsEmpty() && m_CellMat[i, j - 1].m_Tile.IsSpider())
                {
                    listCellToSpawnJam.Add(m_CellMat[i, j]);
                }
                else if (IsBoardPositionValid(new BoardPosition(i, j + 1)) && !m_CellMat[i, j + 1].IsEmpty() && m_CellMat[i, j + 1].m_Tile.IsSpider())
                {
                    listCellToSpawnJam.Add(m_CellMat[i, j]);
                }
            }
        }
        if (listCellToSpawnJam.Count > 0)
        {
            // The integer overload of Random.Range excludes its maximum. With 3 candidates the
            // index is 0, 1 or 2.
            Cell c = listCellToSpawnJam[UnityEngine.Random.Range(0, listCellToSpawnJam.Count)];
            GameObject go = SimplePool.Spawn("Spider", c.transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);
            go.GetComponent<Spider>().PlayAppearAnimation();
            // The spider animation shows for 0.3 seconds before the cell changes.
            yield return Yielders.Get(0.3f);
            SimplePool.Despawn(go);

            // An existing tile is turned into jam in place. Otherwise a pooled tile is placed at
            // the cell's tile offset, and the tile and cell are linked both ways through
            // m_CellOwner and m_Tile.
            if (c.m_Tile)
            {
                c.m_Tile.SetTile(TileType.JAM, 0);
            }
            else
            {
                GameObject tileObject = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
                tileObject.transform.position = c.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
                tileObject.GetComponent<Tile>().m_CellOwner = c;
                tileObject.GetComponent<Tile>().SetTile(TileType.JAM, 0);
                c.m_Tile = tileObject.GetComponent<Tile>();
            }
            SoundManager.Instance.PlaySpawnJam();
        }
    }


    /// <summary>
    /// Scores a formation by adding 1 for each red jelly cell and subtracting 1 for each green
    /// jelly cell. Other cells add nothing. For example, 3 red and 1 green give 2.
    /// </summary>
    public int GetFormationScoreForBoss(Fomation fm)
    {
        int val = 0;
        for (int i = 0; i < fm.m_CellList.Count; i++)
        {
            Cell c = m_CellMat[fm.m_CellList[i].row, fm.m_CellList[i].col];
            if (c.IsRedJelly())
            {
                val += 1;
            }
            else if (c.IsGreenJelly())
            {
                val -= 1;
            }
        }
        return val;
    }
    /// <summary>
    /// Spreads jam to one random eligible cell next to existing jam, using the same eligibility
    /// filter as SpawnRandomJam. If no cell touches jam, it falls back to seeding jam next to a
    /// random spider.
    /// </summary>
    IEnumerator SpawnJamIfNeeded()
    {
        List<Cell> listCellToSpawnJam = new List<Cell>();
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (m_CellMat[i, j].IsInvalid())
                {
                    continue;
                }
                if (m_CellMat[i, j].HasNetLock())
                {
                    continue;
                }
                if (!m_CellMat[i,j].IsEmpty() && ( m_CellMat[i,j].m_Tile.IsJam() || ! m_CellMat[i, j].m_Tile.IsAffectedBySpider()))
                {
                    continue;
                }

                if (IsBoardPositionValid(new BoardPosition(i - 1, j)) && !m_CellMat[i - 1, j].IsEmpty() && m_CellMat[i - 1, j].m_Tile.IsJam())
                {
                    listCellToSpawnJam.Add(m_CellMat[i, j]);
                }
                else if (IsBoardPositionValid(new BoardPosition(i + 1, j)) && !m_CellMat[i + 1, j].IsEmpty() && m_CellMat[i + 1, j].m_Tile.IsJam())
                {
                    listCellToSpawnJam.Add(m_CellMat[i, j]);
                }
                else if (IsBoardPositionValid(new BoardPosition(i, j - 1)) && !m_CellMat[i, j - 1].IsEmpty() && m_CellMat[i, j - 1].m_Tile.IsJam())
                {
                    listCellToSpawnJam.Add(m_CellMat[i, j]);
                }
                else if (IsBoardPositionValid(new BoardPosition(i, j + 1)) && !m_CellMat[i, j + 1].IsEmpty() && m_CellMat[i, j + 1].m_Tile.IsJam())
                {
                    listCellToSpawnJam.Add(m_CellMat[i, j]);
                }
            }
        }
        // Both branches show the spider for 1 second before changing the cell. They differ only in
        // whether a tile already exists to convert.
        if (listCellToSpawnJam.Count > 0)
        {
            Cell c = listCellToSpawnJam[UnityEngine.Random.Range(0, listCellToSpawnJam.Count)];
            if (c.m_Tile)
            {
                GameObject go = SimplePool.Spawn("Spider", c.transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);
                go.GetComponent<Spider>().PlayAppearAnimation();
                yield return Yielders.Get(1.0f);
                SimplePool.Despawn(go);
                c.m_Tile.SetTile(TileType.JAM, 0);
                SoundManager.Instance.PlaySpawnJam();
            }
            else
            {
                GameObject go = SimplePool.Spawn("Spider", c.transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);
                go.GetComponent<Spider>().PlayAppearAnimation();
                yield return Yielders.Get(1.0f);
                SimplePool.Despawn(go);
                GameObject tileObject = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
                tileObject.transform.position = c.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
                tileObject.GetComponent<Tile>().m_CellOwner = c;
                tileObject.GetComponent<Tile>().SetTile(TileType.JAM, 0);
                c.m_Tile = tileObject.GetComponent<Tile>();
                SoundManager.Instance.PlaySpawnJam();
            }
        }
        else
        {
            // If GetRandomSpider returns null there is no jam and no spider to spread from, and
            // the coroutine ends without changes.
            Tile tile = GetRandomSpider();
            if (tile != null)
            {
                tile.PlaySpiderSpawn();
                // Waits for SpawnRandomJam to finish, so the caller resumes only after the
                // fallback jam is placed.
                yield return StartCoroutine(SpawnRandomJam());
            }
        }
    }

    /// <summary>
    /// Links each valid cell above the last row to the valid cells directly below and diagonally
    /// below-left and below-right. Links to invalid cells are skipped, and the bottom row gets none
    /// because the loop stops at m_Height - 1. It should be run after the ways are added, because
    /// the second pass reads m_WayList.
    /// </summary>
    public void CreateCellMapping()
    {
        for (int i = 0; i < m_Height - 1; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                Cell c = m_CellMat[i, j];
                if (c.IsInvalid()) continue;

                Cell down = m_CellMat[i + 1, j];
                if (!down.IsInvalid())
                {
                    c.Down = down;
                }
                if (j > 0)
                {
                    Cell downLeft = m_CellMat[i + 1, j - 1];
                    if (!downLeft.IsInvalid())
                    {
                        c.DownLeft = downLeft;
                    }
                }
                if (j < m_Width - 1)
                {
                    Cell downRight = m_CellMat[i + 1, j + 1];
                    if (!downRight.IsInvalid())
                    {
                        c.DownRight = downRight;
                    }
                }
            }
        }
        // For each pair of ways with the same ID, the out end's cell gets its Down link replaced
        // by the in end's cell, so pieces falling through the exit continue at the entry. DownLeft
        // and DownRight are left unchanged. If several in ends share an ID, the last one in the
        // list wins.
        for (int i = 0; i < m_WayList.Count; i++)
        {
            for (int j = 0; j < m_WayList.Count; j++)
            {
                if (i != j && m_WayList[i].ID == m_WayList[j].ID)
                {
                    if (m_WayList[i].IsOut && !m_WayList[j].IsOut)
                    {
                        m_CellMat[m_WayList[i].Position.row, m_WayList[i].Position.col].Down = m_CellMat[m_WayList[j].Position.row, m_WayList[j].Position.col];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills the four diagonal neighbours of pos with tiles of the given color. The arrays dx and
    /// dy hold row and column offsets; from (3, 3) they reach (2, 2), (2, 4), (4, 2) and (4, 4). A
    /// neighbour is skipped if it is off the board or holds a tile that cannot be replaced.
    /// </summary>
    public void BagSpawn(BoardPosition pos, int color)
    {
        int[] dx = { -1, -1, 1, 1 };
        int[] dy = { -1, 1, -1, 1 };

        for (int i = 0; i < 4; i++)
        {
            BoardPosition newPos = pos + new BoardPosition(dx[i], dy[i]);
            if (IsBoardPositionValid(newPos))
            {
                Tile t = m_CellMat[newPos.row, newPos.col].m_Tile;
                if (t == null || t.IsReplaceAbleByCandyBag())
                {
                    if (t != null)
                    {
                        // The old tile is despawned 0.1 seconds later rather than at once.
                        StartCoroutine(DeSpawnAfterSeconds(t.gameObject, 0.1f));
                    }
                    GameObject go = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
                    // The new tile starts at the bag cell's position and is routed to its owner
                    // cell, so it moves out of the bag instead of appearing in place.
                    go.transform.position = m_CellMat[pos.row, pos.col].transform.position + GlobalConfig.CELL_TILE_DISTANCE;
                    go.GetComponent<Tile>().m_CellOwner = m_CellMat[newPos.row, newPos.col];
                    go.GetComponent<Tile>().SetTile(TileType.COLOR, color);
                    m_CellMat[newPos.row, newPos.col].m_Tile = go.GetComponent<Tile>();
                    go.GetComponent<Tile>().AddRoute(m_CellMat[newPos.row, newPos.col].transform.position + GlobalConfig.CELL_TILE_DISTANCE, false);
                    go.GetComponent<Tile>().StartMoveToOwner();
                }
            }
        }

    }


    /// <summary>
    /// Explodes every cheshire tile whose m_Color is 0. If any exploded, the board keeps refilling
    /// and matching while m_Match stays true. The loop ends only when RefillBoard or
    /// CheckMatchAndFill sets m_Match to false.
    /// </summary>
    IEnumerator CheckCheshireExplode()
    {
        bool found = false;
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (!m_CellMat[i, j].IsEmpty())
                {
                    if (m_CellMat[i, j].m_Tile.IsChesire())
                    {
                        if (m_CellMat[i, j].m_Tile.m_Color == 0)
                        {
                            found = true;
                            m_CellMat[i, j].m_Tile.StartExplode(false, new Vector3(0, 7, 0), true, false);
                        }
                    }
                }
            }
        }
        if (found)
        {
            m_Match = true;

            while (m_Match)
            {
                yield return StartCoroutine(RefillBoard(true));
                yield return StartCoroutine(CheckMatchAndFill());
            }
        }
        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Call this once per frame. The timer counts down in seconds and fires SuggestMove each time
    /// it drops below zero. With m_TimeToRepeatSuggest 5, a hint plays about every 5 seconds.
    /// </summary>
    void UpdateSuggestMove()
    {
        m_SuggestMoveTimer -= Time.deltaTime;
        if (m_SuggestMoveTimer < 0)
        {
            SuggestMove();

            // reset the suggest move timer to the desired time to repeat a suggest move :x.
            m_SuggestMoveTimer = m_TimeToRepeatSuggest;
        }
    }

    /// <summary>
    /// Picks a swap to hint, scanning rows from the bottom up and columns from left to right. It
    /// tries the left, up, right and down neighbour of each non-block tile. The first pair that
    /// forms a combo ends the search at once. Otherwise each swap is scored by the cell counts of
    /// the formations at both cells, and only a strictly higher score replaces the current best.
    /// For example, a swap worth 3 found first is kept over a later swap worth 3 but replaced by
    /// one worth 4.
    /// </summary>
    void SuggestMove()
    {
        // array dirs is the offset of directions to examine a move at the given board position.
        int[] di = { 0, -1, 0, 1 };
        int[] dj = { -1, 0, 1, 0 };

        int best = -1;
        Cell saveA = null;
        Cell saveB = null;
        for (int i = 0; i < m_Height; i++)
        {
            // The flags are reset so that the probes below start from unmarked cells.
            for (int j = 0; j < m_Width; j++)
            {
                m_CellMat[i, j].IsSelectedInFomation = false;
            }
        }

        bool done = false;
        for (int i = m_Height - 1; i >= 0; i--)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (m_CellMat[i, j].m_Tile)
                {
                    if (m_CellMat[i, j].IsBlock())
                    {
                        continue;
                    }
                    Cell c = m_CellMat[i, j];
                    for (int k = 0; k < 4; k++)
                    {
                        int score = 0;
                        BoardPosition neighborPos = BoardPosition.GetBoardPosition(c.m_Pos.row + di[k], c.m_Pos.col + dj[k]);
                        if (IsBoardPositionValidAndContainTile(neighborPos))
                        {
                            // The block check and the combo test both happen before SwapCellLogic,
                            // so leaving early never leaves a probe swap on the board.
                            if (m_CellMat[neighborPos.row, neighborPos.col].IsBlock())
                            {
                                continue;
                            }

                            Cell nextCell = m_CellMat[neighborPos.row, neighborPos.col];
                            if (IsCombo(c.m_Tile, nextCell.m_Tile))
                            {
                                saveA = c;
                                saveB = nextCell;
                                done = true;
                                break;
                            }
                            bool isSpecial = false;
                            // This probe swap must be matched by the swap back below on every
                            // path, or the board stays swapped.
                            SwapCellLogic(c, nextCell);

                            Fomation fm = new Fomation();
                            GetNoneSquareFormationFromCell(c.m_Pos.row, c.m_Pos.col, ref fm);
                            if (fm.m_Valid)
                            {
                                score += fm.m_CellList.Count;
                                isSpecial = true;
                            }
                            GetNoneSquareFormationFromCell(nextCell.m_Pos.row, nextCell.m_Pos.col, ref fm);
                            if (fm.m_Valid)
                            {
                                score += fm.m_CellList.Count;
                                isSpecial = true;
                            }
                            if (score > best && isSpecial)
                            {
                                best = score;
                                saveA = c;
                                saveB = nextCell;
                            }
                            SwapCellLogic(c, nextCell);
                        }
                    }
                }
                // The break on a combo only leaves the direction loop. The done checks here and
                // below carry it out of the column and row loops.
                if (done)
                {
                    break;
                }
            }
            if (done)
            {
                break;
            }
        }
        // When no combo or valid formation is found, no hint is played.
        if (saveA && saveB)
        {
            PlaySuggestMoveAnimation(saveA, saveB);
        }
    }

    /// <summary>
    /// Snaps both tiles to their resting positions, then plays miss animations that point toward
    /// each other.
    /// </summary>
    void PlaySuggestMoveAnimation(Cell a, Cell b)
    {
        // set the suggest move last time to say the player he can do something.
        lastTimeSuggest = Time.time;
        a.m_Tile.transform.position = a.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
        b.m_Tile.transform.position = b.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
        // Rows grow downward. If a is below b (a.row > b.row), a moves up and b moves down; for
        // example, a at (4, 2) and b at (3, 2) play MissUp and MissDown.
        if (a.m_Pos.row == b.m_Pos.row)
        {
            if (a.m_Pos.col > b.m_Pos.col)  // Move left effect
            {
                a.m_Tile.PlayMissLeft();
                b.m_Tile.PlayMissRight();
            }
            else // Move right effect
            {
                a.m_Tile.PlayMissRight();
                b.m_Tile.PlayMissLeft();
            }
        }
        else
        {
            if (a.m_Pos.row > b.m_Pos.row)
            {
                a.m_Tile.PlayMissUp();
                b.m_Tile.PlayMissDown();
            }
            else
            {
                a.m_Tile.PlayMissDown();
                b.m_Tile.PlayMissUp();
            }
        }
    }

    /// <summary>
    /// Returns the cells that hold a non-block tile, from the bottom row up and left to right. The
    /// list is empty if there are none.
    /// </summary>
    List<Cell> GetCellListWithTile()
    {
        List<Cell> lsCellWithTiles = new List<Cell>();
        for (int i = m_Height - 1; i >= 0; i--)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (m_CellMat[i, j].m_Tile && !m_CellMat[i, j].IsBlock())
                {
                    lsCellWithTiles.Add(m_CellMat[i, j]);
                }
            }
        }
        return lsCellWithTiles;
    }
    /// <summary>
    /// Color values above 5 are ignored. Otherwise every tile that matches both the type and the
    /// color plays its selfie animation; for example, color 6 does nothing.
    /// </summary>
    public void PlaySelfie(TileType type,int color)
    {
        if (color > 5)
        {
            return;
        }
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (!m_CellMat[i, j].IsEmpty() && m_CellMat[i, j].m_Tile.m_Type == type && m_CellMat[i,j].m_Tile.m_Color == color )
                {
                    m_CellMat[i, j].m_Tile.PlaySelfie();
                }
            }
        }
    }
    /// <summary>
    /// Ends the level or asks for a rebuy once the mission manager reports the game over. It does
    /// nothing while the level has ended, no mission manager exists, fish are in flight, or a rebuy
    /// answer is pending.
    /// </summary>
    void CheckEndGame()
    {
        if(m_LevelEnded)
        {
            return;
        }
        if (GameManager.Instance.MissionMgrInstance == null)
        {
            return;
        }

        if (m_FishFlying != 0)
        {
            return;
        }

        if (m_WaitingRebuy)
        {
            return;
        }

        bool ended = false;
        bool won = false;

        GameManager.Instance.MissionMgrInstance.CheckEndGame(ref ended, ref won);
        if (ended)
        {
            // A win, or a loss while m_ReBuy is set, ends the level. Any other loss sets
            // m_WaitingRebuy, so later calls return early until that flag is cleared.
            if (m_ReBuy)
            {
                OnLevelEnded(won, true);
            }
            else if (won)
            {
                OnLevelEnded(won, true);
            }
            else
            {
                m_WaitingRebuy = true;
                GameManager.Instance.UIIngameInstance.AskForRebuy();
            }
        }
    }

    /// <summary>
    /// Plays the current level automatically 100 times, reloading it after each run, and shows move
    /// statistics on the testing dashboard. Score minimum, maximum and sum are tracked but not
    /// shown.
    /// </summary>
    IEnumerator PlayTesting()
    {
        m_TestingDashboard.gameObject.SetActive(true);
        yield return Yielders.EndOfFrame;

        int run = 0;
        int moveMin = 100;
        int moveMax = 0;
        int scoreMin = 100000000;
        int scoreMax = 0;
        int moveSum = 0;
        int scoreSum = 0;
        while (run < 100)
        {
            TestResult tr = new TestResult();

            yield return StartCoroutine(AutoplayUntilWin(tr));
            // Two frames are waited before ResetLevel, so the last swap can settle before the
            // level is reloaded.
            yield return Yielders.EndOfFrame;
            yield return Yielders.EndOfFrame;
            ResetLevel();
            run++;
            moveMin = Mathf.Min(moveMin, tr.moves);
            moveMax = Mathf.Max(moveMax, tr.moves);
            scoreMin = Mathf.Min(scoreMin, tr.score);
            scoreMax = Mathf.Max(scoreMax, tr.score);
            moveSum += tr.moves;
            scoreSum += tr.score;
            string text = "RUN: " + run
                +"\r\nMoves min: " + moveMin
                + "\r\nMoves max: " + moveMax
                + "\r\nMoves average: " + moveSum / run
                + "\r\n";

            m_TestingDashboard.SetText(text);
        }
    }

    /// <summary>
    /// Reloads the level and event flag currently stored on Refrigerator.Instance.
    /// </summary>
    public void ResetLevel()
    {
        LoadLevel(Refrigerator.Instance.LevelToPlay, Refrigerator.Instance.IsEvent);
    }
    /// <summary>
    /// Makes up to 100 moves, each chosen like SuggestMove but scored with GetFormationScore and
    /// without skipping block cells. Each move waits for SwapCell to finish. A move with no swap
    /// found still counts. result.moves ends as the move on which the mission completed, or 100 if
    /// it never did.
    /// </summary>
    IEnumerator AutoplayUntilWin(TestResult result)
    {
        int[] di = { 0, -1, 0, 1 };
        int[] dj = { -1, 0, 1, 0 };

        int move = 0;

        while (move < 100)
        {
            move++;
            Cell saveA = null;
            Cell saveB = null;
            for (int i = 0; i < m_Height; i++)
            {
                for (int j = 0; j < m_Width; j++)
                {
                    m_CellMat[i, j].IsSelectedInFomation = false;
                }
            }

            bool done = false;
            int best = -1;
            for (int i = m_Height - 1; i >= 0; i--)
            {
                for (int j = 0; j < m_Width; j++)
                {
                    if (m_CellMat[i, j].m_Tile)
                    {

                        Cell c = m_CellMat[i, j];

                        for (int k = 0; k < 4; k++)
                        {
                            int score = 0;
                            BoardPosition neighborPos = BoardPosition.GetBoardPosition(c.m_Pos.row + di[k], c.m_Pos.col + dj[k]);
                            if (IsBoardPositionValidAndContainTile(neighborPos))
                            {
                                Cell nextCell = m_CellMat[neighborPos.row, neighborPos.col];
                                // A combo found here is taken at once, ending the search for this
                                // move.
                                if (IsCombo(c.m_Tile, nextCell.m_Tile))
                                {
                                    saveA = c;
                                    saveB = nextCell;
                                    done = true;
                                    break;
                                }
                                SwapCellLogic(c, nextCell);

                                Fomation fm = new Fomation();
                                GetNoneSquareFormationFromCell(c.m_Pos.row, c.m_Pos.col, ref fm);
                                bool isSpecial = false;
                                if (fm.m_Valid)
                                {
                                    score += GetFormationScore(fm);
                                    isSpecial = true;
                                }
                                GetNoneSquareFormationFromCell(nextCell.m_Pos.row, nextCell.m_Pos.col, ref fm);
                                if (fm.m_Valid)
                                {
                                    score += GetFormationScore(fm);
                                    isSpecial = true;
                                }
                                if (score > best && isSpecial)
                                {
                                    best = score;
                                    saveA = c;
                                    saveB = nextCell;
                                }

                                // Swaps back the probe so the board is unchanged before the next
                                // candidate.
                                SwapCellLogic(c, nextCell);
                            }
                        }
                        if (done)
                        {
                            break;
                        }


                    }
                }
                if (done)
                {
                    break;
                }
            }
            if (saveA && saveB)
            {
                yield return StartCoroutine(SwapCell(saveA, saveB));
            }

            if (GameManager.Instance.MissionMgrInstance.IsMissionComplete())
            {
                result.moves = move;
                break;
            }
        }
        result.moves = move;
    }



    /// <summary>
    /// Calls CheshireCountdown on every cheshire tile on the board.
    /// </summary>
    void CheshireCountDownTest()
    {
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (!m_CellMat[i, j].IsEmpty())
                {
                    if (m_CellMat[i, j].m_Tile.IsChesire())
                    {
                        m_CellMat[i, j].m_Tile.CheshireCountdown();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The formation score comes wholly from the mission manager, so autoplay chases whatever the
    /// current mission values.
    /// </summary>
    int GetFormationScore(Fomation fm)
    {
        return GameManager.Instance.MissionMgrInstance.GetFomationScore(fm);
    }

    /// <summary>
    /// Counts the formation cells that are ice cells inside some fish's footprint. Every ice
    /// footprint cell is checked against every formation entry, so a cell listed twice counts
    /// twice. For example, a formation whose 3 cells include 2 ice cells over a fish gives 2.
    /// </summary>
    public int GetFishScore(Fomation fm)
    {
        int val = 0;
        for (int i = 0; i < m_FishList.Count; i++)
        {
            Fish f = m_FishList[i];
            for (int j = 0; j < f.m_Height; j++)
            {
                for (int k = 0; k < f.m_Width; k++)
                {
                    if (m_CellMat[j + f.Position.row, k + f.Position.col].IsIce())
                    {
                        for (int m = 0; m < fm.m_CellList.Count; m ++)
                        {
                            if((fm.m_CellList[m].row == j + f.Position.row ))
                            {
                                if(fm.m_CellList[m].col == k + f.Position.col)
                                {
                                    val++;
                                }
                            }
                        }
                    }
                }
            }
        }
        return val;
    }
}
