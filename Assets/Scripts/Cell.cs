/*
 * Holds one board cell: its type, grid position, tile, optional upper tile and links to the cells
 * below and diagonally below. SetCell changes the type and refreshes the cell sprite and the
 * checkerboard background. Explode removes one layer from layered cell types, reports cleared
 * goals to the mission manager, spawns pooled effects that the board despawns after a second, and
 * then asks the board to check fish. Query helpers tell the board whether the cell blocks, is
 * empty, can shuffle, or which way a conveyor points.
 */
using System;
using UnityEngine;

/*
 * Lu tru va xu ly hanh di cua nguoi choi tren phim
 */ 
public class Cell : MonoBehaviour
{
    // type cua cell
    private CellType m_CellType;

    // vi tri trong ma tran
    public BoardPosition m_Pos;

    /// <summary>
    /// The tile in this cell. Null means empty, and IsEmpty and IsAbleToShuffle rely on that.
    /// </summary>
    public Tile m_Tile;

    /// <summary>
    /// Overlay such as a wire lock, created on demand by SetUpperTile and removed by Explode or
    /// RemoveUpperTile.
    /// </summary>
    public UpperTile m_UpperTile;

    private bool m_SelectedInFomation;

    // ket thuc di chuyen, no se roi xuong duoi cham dat thi no
    public bool m_ToBeExplode;

    /// <summary>
    /// Indexed by the CellType value in SetCell, so its order must follow the enum.
    /// </summary>
    public Sprite[] m_CellSprites;

    public GameObject m_UpperTilePrefab;

    public Animator m_CellAnimator;

    /// <summary>
    /// Two background sprites used as a checkerboard: index 0 when row plus column is even, 1 when
    /// odd.
    /// </summary>
    public Sprite[] m_SpriteList;

    void Start()
    {
        transform.Find("CellImage").GetComponent<SpriteRenderer>().enabled = true;
    }

    #region Cell type

    public CellType cellType
    {
        get
        {
            return m_CellType;
        }
        set
        {
            m_CellType = value;
        }
    }

    public bool IsToBeExplode
    {
        get
        {
            return m_ToBeExplode;
        }
        set
        {
            m_ToBeExplode = value;
        }
    }

    public bool IsSelectedInFomation
    {
        get
        {
            return m_SelectedInFomation;
        }
        set
        {
            m_SelectedInFomation = value;
        }
    }
    #endregion

    /// <summary>
    /// tham khao
    /// </summary>
    private Cell m_DownCell;

    public Cell m_DownLeftCell;
    public Cell m_DownRightCell;

    public Cell Down
    {
        get
        {
            return m_DownCell;
        }
        set
        {
            m_DownCell = value;
        }
    }

    public Cell DownLeft
    {
        get
        {
            return m_DownLeftCell;
        }
        set
        {
            m_DownLeftCell = value;
        }
    }

    public Cell DownRight
    {
        get
        {
            return m_DownRightCell;
        }
        set
        {
            m_DownRightCell = value;
        }
    }

    /// <summary>
    /// Only a switch to CELL_INVALID returns the current tile to the pool, and other changes keep
    /// it. The cell image is re-enabled on every call. Chicken-path cells get a random sprite from
    /// m_EventPathSprite, and every other type uses m_CellSprites by its enum value.
    /// </summary>
    public void SetCell(CellType type)
    {
        if (type != m_CellType)
        {
            if (type == CellType.CELL_INVALID && m_Tile)
            {
                SimplePool.Despawn(m_Tile.gameObject);
                m_Tile = null;
            }
        }

        SetEmpty(true);
        this.m_CellType = type;

        if (type == CellType.CELL_CHICKEN_PATH)
        {
            // random sprite
            transform.Find("CellImage").GetComponent<SpriteRenderer>().sprite = m_EventPathSprite[UnityEngine.Random.Range(0, m_EventPathSprite.Length)];
        }
        else
        {
            transform.Find("CellImage").GetComponent<SpriteRenderer>().sprite = m_CellSprites[(int)type];
        }

        if (type != CellType.CELL_INVALID)
        {
            transform.Find("BackgroundImage").gameObject.SetActive(true);
            // For example, (2,3) sums to 5, which is odd, so it uses m_SpriteList[1], while (2,2)
            // uses index 0.
            if ((m_Pos.row + m_Pos.col) %2 == 0)
            {
                transform.Find("BackgroundImage").GetComponent<SpriteRenderer>().sprite = m_SpriteList[0];
            }
            else
            {
                transform.Find("BackgroundImage").GetComponent<SpriteRenderer>().sprite = m_SpriteList[1];
            }
        }
        else
        {
            transform.Find("BackgroundImage").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the cell image when empty is true and hides it otherwise. m_Tile is left as it is.
    /// </summary>
    public void SetEmpty(bool empty)
    {
        if (empty)
        {
            transform.Find("CellImage").GetComponent<SpriteRenderer>().enabled = true;
        }
        else
        {
            transform.Find("CellImage").GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Blocks when a wire lock is present, the cell is invalid, or it holds a tile that cannot
    /// move. An empty valid cell with no lock does not block.
    /// </summary>
    public bool IsBlock()
    {
        return (m_UpperTile && m_UpperTile.m_Type == UpperTileType.WIRE_LOCK) || (m_CellType == CellType.CELL_INVALID) || (m_Tile && !m_Tile.IsMoveable());
    }

    public bool IsEmpty()
    {
        return m_Tile == null;
    }

    public bool IsInvalid()
    {
        return m_CellType == CellType.CELL_INVALID;
    }

    public void Explode()
    {
        // play particle
        PlayExplosionEffect();

        // net tu hut bien mat
        if (m_UpperTile != null && m_UpperTile.m_Type == UpperTileType.WIRE_LOCK)
        {
            GameObject.Destroy(m_UpperTile.gameObject);
            m_UpperTile = null;
        }

        // The type checks run one after another on the current type, so a change made by one check
        // is seen by the checks below it. COOKIE1 is checked after COOKIE and ICE2 or ICE3 after
        // ICE1, so each of these drops exactly one layer per call.
        if (m_CellType == CellType.CELL_COOKIE)
        {
            SetCell(CellType.CELL_NORMAL);
            // The mission manager is told only after the cell is already normal.
            GameManager.Instance.MissionMgrInstance.HandleCookieCrack(this);

            // create effect
            GameObject effect = SimplePool.Spawn("FxCookie", transform.position + new Vector3(0, 0, -1), Quaternion.identity);
            GameManager.Instance.BoardInstance.Despawn(effect, 1.0f);
        }

        if (m_CellType == CellType.CELL_COOKIE1)
        {
            SetCell(CellType.CELL_COOKIE);

            // create effect
            GameObject effect = SimplePool.Spawn("FxCookie", transform.position + new Vector3(0, 0, -1), Quaternion.identity);
            GameManager.Instance.BoardInstance.Despawn(effect, 1.0f);
        }

        if (m_CellType == CellType.CELL_NUTELLA)
        {
            // set cell normal
            SetCell(CellType.CELL_NORMAL);

            // tim mission chocolate
            Vector3 pos = Vector3.zero;
            int target = 0;
            bool boost = false;
            // When a chocolate goal still counts this, pos and target are filled in, and a pooled
            // chocolate tile with no owning cell is sent flying there.
            bool send = GameManager.Instance.MissionMgrInstance.WillBeEarn(TileType.CHOCOLATE, 0, ref pos, ref target,ref boost);
            if (send)
            {
                GameObject tileObject = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);
                tileObject.transform.position = transform.position + GlobalConfig.CELL_TILE_DISTANCE;
                tileObject.GetComponent<Tile>().m_CellOwner = null;
                tileObject.GetComponent<Tile>().SetTile(TileType.CHOCOLATE, 0);
                tileObject.GetComponent<Tile>().StartFlyToTarget(pos, 0.0f, target, true);
                tileObject.name = "Flying";
            }
        }

        if (m_CellType == CellType.CELL_ICE1)
        {
            // set cell normal
            SetCell(CellType.CELL_NORMAL);

            // create effect
            GameObject effect = SimplePool.Spawn("FxGroundIce", transform.position + new Vector3(0, 0, -1), Quaternion.identity);
            GameManager.Instance.BoardInstance.Despawn(effect, 1.0f);
        }

        if (m_CellType == CellType.CELL_ICE2)
        {
            SetCell(CellType.CELL_ICE1);

            // create effect
            GameObject effect = SimplePool.Spawn("FxGroundIce", transform.position, Quaternion.identity);
            GameManager.Instance.BoardInstance.Despawn(effect, 1.0f);
        }

        if (m_CellType == CellType.CELL_ICE3)
        {
            SetCell(CellType.CELL_ICE2);

            // create effect
            GameObject effect = SimplePool.Spawn("FxGroundIce", transform.position, Quaternion.identity);
            GameManager.Instance.BoardInstance.Despawn(effect, 1.0f);
        }

        if (m_CellType == CellType.CELL_GREEN_JELLY)
        {
            SetCell(CellType.CELL_NORMAL);
            GameManager.Instance.MissionMgrInstance.OnGreenRemoved();
        }

        if (m_CellType == CellType.CELL_RED_JELLY)
        {
            SetCell(CellType.CELL_NORMAL);
            GameManager.Instance.MissionMgrInstance.OnRedRemoved();
        }

        // neu la cell empty nay, thi
        if (m_CellType == CellType.CELL_NORMAL)
        {
            if (GameManager.Instance.MissionMgrInstance.IsChickenRunMode())
            {
                SetCell(CellType.CELL_CHICKEN_PATH);

                // animation
                m_CellAnimator.Play("grassAppear");

            }
        }

        // check fish
        GameManager.Instance.BoardInstance.CheckFishFree();
    }

    #region effects

    public void PlayExplosionEffect()
    {
        if (m_CellType == CellType.CELL_ICE1 || m_CellType == CellType.CELL_ICE2 || m_CellType == CellType.CELL_ICE3)
        {
            Vector3 pos = transform.position;
            pos.z = -5.5f;
        }

        if (m_CellType == CellType.CELL_COOKIE)
        {
            Vector3 pos = transform.position;
            pos.z = -5.5f;
        }
    }
    #endregion

    #region buffs

    /// <summary>
    /// Reuses an existing upper tile. Otherwise it instantiates the UpperTile prefab offset by -0.6
    /// on z and links it back to this cell.
    /// </summary>
    public void SetUpperTile(UpperTileType type)
    {
        if (m_UpperTile != null)
        {
            m_UpperTile.SetUpperTile(type);
        }
        else
        {
            GameObject upperTileObject = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UpperTile"), transform.position + new Vector3(0, 0, -0.6f), Quaternion.identity);
            m_UpperTile = upperTileObject.GetComponent<UpperTile>();
            m_UpperTile.m_CellOwner = this;
            m_UpperTile.SetUpperTile(type);
        }
    }

    public void RemoveUpperTile()
    {
        if (m_UpperTile)
        {
            GameObject.Destroy(m_UpperTile.gameObject);
            m_UpperTile = null;
        }
    }

    public bool IsAbleToShuffle()
    {
        bool ableToShuffle = false;
        if (m_Tile != null && m_Tile.IsShufferAble())
        {
            ableToShuffle = true;
        }

        return ableToShuffle;
    }

    #endregion

    #region check
    public bool IsIce()
    {
        return m_CellType == CellType.CELL_ICE1 || m_CellType == CellType.CELL_ICE2 || m_CellType == CellType.CELL_ICE3;
    }

    public bool IsGreenJelly()
    {
        return m_CellType == CellType.CELL_GREEN_JELLY;
    }

    public bool IsRedJelly()
    {
        return m_CellType == CellType.CELL_RED_JELLY;
    }

    public bool IsNormal()
    {
        return m_CellType == CellType.CELL_NORMAL;
    }

    public bool IsCookie()
    {
        return m_CellType == CellType.CELL_COOKIE;
    }

    public bool IsConvayor()
    {
        return m_CellType == CellType.CONVEYOR_UP || m_CellType == CellType.CONVEYOR_DOWN || m_CellType == CellType.CONVEYOR_LEFT || m_CellType == CellType.CONVEYOR_RIGHT;
    }

    public bool HasNetLock()
    {
        return m_UpperTile && m_UpperTile.m_Type == UpperTileType.WIRE_LOCK;
    }
    #endregion

    #region helpers
    /// <summary>
    /// Moves row or column one step in the conveyor's direction, with UP lowering the row.
    /// Non-conveyor types change nothing. CONVEYOR_LEFT turns (3,4) into (3,3). No bounds check is
    /// made here.
    /// </summary>
    public void GetConvayorNext(ref int row, ref int col)
    {
        switch (m_CellType)
        {
            case CellType.CONVEYOR_UP:
                row = row - 1;
                break;
            case CellType.CONVEYOR_DOWN:
                row = row + 1;
                break;
            case CellType.CONVEYOR_LEFT:
                col = col - 1;
                break;
            case CellType.CONVEYOR_RIGHT:
                col = col + 1;
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// SetCell picks from these at random for CELL_CHICKEN_PATH, so the array must not be empty
    /// before that type is set.
    /// </summary>
    public Sprite[] m_EventPathSprite;
}
