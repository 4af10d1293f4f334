/*
 * Runs a color-order mode. SetTarget hands the order its color types and quantity, then shows the
 * order and the dishes. WillBeEarn tells a tile where to fly if the order will take it. OnTileEarn
 * feeds the Cheshire and closes the order once the order reports completion. Leaving the mode
 * waits for the order's finish-animation callback.
 */
using UnityEngine;

public class CheshireMode : MonoBehaviour
{
    private int[] m_OrderType;
    private int m_OrderQuantity;

    public CheshireOrder m_Order;
    public Transform m_OrdersTaget;

    public Cheshire m_Cheshire;

    public GameObject m_Dishes;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetTarget(int[] orderType, int orderQuantity)
    {
        m_OrderType = orderType;
        m_OrderQuantity = orderQuantity;
        m_Order.SetOrder(TileType.COLOR, m_OrderType, m_OrderQuantity);
        m_Order.gameObject.SetActive(true);
        m_Dishes.SetActive(true);


    }

    public bool IsCompleted()
    {
        bool ret = true;

        if (!m_Order.IsCompleted())
        {
            ret = false;
        }

        return ret;
    }

    public void Enable()
    {
        gameObject.SetActive(true);
        m_Cheshire.Reset();
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns whether the order took the tile. Completion is checked on every call, even when
    /// nothing was taken.
    /// </summary>
    public bool OnTileEarn(TileType type, int color)
    {
        bool ret = false;

        if (m_Order.Take(type, color))
        {
            m_Cheshire.Feed();
            ret = true;
        }

        if (m_Order.IsCompleted())
        {
            m_Order.Disappear();
            m_Cheshire.FinishOrder();
        }

        return ret;
    }

    public bool WillBeEarn(TileType type, int color, ref Vector3 targetPos)
    {
        bool ret = false;

        if (m_Order.WillTake(type, color))
        {
            // targetPos is written only when the order will take the tile; otherwise the caller's
            // value stays as it was.
            targetPos = m_OrdersTaget.position + new Vector3(0f, 0f, -1f);
            return true;
        }

        return ret;
    }

    public void OnOrderEndFinishAnim(int id)
    {
        GameManager.Instance.MissionMgrInstance.ExitCheshrieMode();
    }

    public void RunOutOfMoves()
    {
    }
}
