/*
 * Sets an overlay tile's type on a board cell and, for the wire lock type, swaps its child
 * TileImage sprite for the lock sprite.
 */
using UnityEngine;

public class UpperTile : MonoBehaviour
{
    public Cell m_CellOwner;
    public UpperTileType m_Type;

    public Sprite m_NetLockSprite;

    bool m_IsExploding = false;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetUpperTile(UpperTileType type)
    {
        m_Type = type;
        // WIRE_LOCK is the only case, so any other type changes m_Type but leaves the sprite as it
        // was.
        switch (m_Type)
        {
            case UpperTileType.WIRE_LOCK:
                {
                    transform.Find("TileImage").GetComponent<SpriteRenderer>().sprite = m_NetLockSprite;

                }
                break;
        }
    }
}
