/*
 * Runs a multi-order guest mode. SetTarget keeps the level's order lists and moves as many orders
 * into the order box as it has free slots. Each OrderCompleted event refills freed slots from the
 * front of the same lists. Earned tiles are routed to the box by order id, counted for progress
 * and fed to both guests. The mode counts as complete only when the box is finished and no order
 * is left waiting in the lists.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GuestMode : MonoBehaviour
{
    List<int> m_OrderType;
    List<int> m_OrderQuantity;
    List<Order> m_OrdersList;
    private Transform[] m_OrdersTaget;

    private StyleText m_TextOrderLeft;

    public Guest m_Girl;
    public Guest m_Cat;

    private int m_TotalTarget;
    private int m_TotalCollected;

    private int m_OrderLeft;

    //UI Components
    private UIOrderBox m_OrderBox;
    private MovesBox m_MovesBox;

    void Awake()
    {
        Setup();
    }

    void Start()
    {
        
        EventManager.StartListening("OrderCompleted", OnOrderCompleted);
    }

    void OnDestroy()
    {
        EventManager.StopListening("OrderCompleted", OnOrderCompleted);
    }

    void Setup()
    {
        m_OrderBox = SharedReference.orderBox;
        m_MovesBox = SharedReference.movesBox;
        Transform parent = GameManager.Instance.UIIngameInstance.transform;

        
        
        m_OrdersTaget = new Transform[3];
        if (GameManager.Instance.GetAliceSkin() == 1)
        {
        }
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Waits 0.3 s, then moves orders from the front of the lists into free box slots. The lists
    /// are kept and consumed, so the caller's lists shrink. A level with fewer orders than slots
    /// leaves the other slots empty.
    /// </summary>
    public IEnumerator SetTarget(List<int> orderType, List<int> orderQuantity)
    {
        yield return Yielders.Get(0.3f);
        // Counts all orders and their quantities before any are moved into the box.
        m_OrderLeft = orderType.Count;
        m_OrderType = orderType;
        m_OrderQuantity = orderQuantity;

        m_TotalTarget = 0;
        m_TotalCollected = 0;
        // The total is the sum of every quantity, queued or not: quantities 5, 3 and 4 give 12,
        // the denominator of GetProgress.
        for (int i = 0; i < m_OrderQuantity.Count; i++)
        {
            m_TotalTarget += m_OrderQuantity[i];
        }

        while (m_OrderBox.HasFreeSlot() && orderType.Count > 0)
        {
            m_OrderBox.InsertOrder(orderType[0], orderQuantity[0]);
            m_OrderQuantity.RemoveAt(0);
            m_OrderType.RemoveAt(0);
        }
    }

    public bool IsCompletedBothLogicAndAnimation()
    {
        // The lists are null until SetTarget has passed its first wait, so this needs SetTarget to
        // have run that far.
        return m_OrderBox.IsFinish() && m_OrderQuantity.Count == 0;
        
    }

    public bool IsCompleted()
    {
        return m_OrderBox.IsFinish() && m_OrderQuantity.Count == 0;
    }

    public void Enable()
    {
        gameObject.SetActive(true);

    }

    /// <summary>
    /// Always returns false. Each call counts one tile toward progress, whatever its order.
    /// </summary>
    public bool OnTileEarn(TileType type, int color, int orderid)
    {
        m_OrderBox.OnTileEarn(type, color, orderid);

        m_TotalCollected++;
        m_Girl.Feed();
        m_Cat.Feed();

        return false;
    }

    public bool WillBeEarn(TileType type, int color, ref Vector3 targetPos, ref int orderID)
    {
        // targetPos and orderID are filled in by the order box.
        return m_OrderBox.WillBeEarn(type, color, ref targetPos, ref orderID);
    }


    public void OnOrderEndFinishAnim(int id)
    {
        // Called after an order's finish animation. The win effect plays only if nothing is left
        // in the box or in the lists.
        if (IsCompletedBothLogicAndAnimation())
        {
            GameManager.Instance.MissionMgrInstance.PlayWinEffect();
        }
    }

    public void RunOutOfMoves()
    {
        m_Girl.SetLoseTrigger();
        m_Cat.SetLoseTrigger();
    }

    public void HideDishes()
    {
    }

    public void ShowDished()
    {
        StartCoroutine(WakeUpGuests());
    }

    public int GetFomationScore(Fomation fm)
    {
        return 0;
    }

    public void GetCurrentDemand(ref List<int> type, ref List<int> amount)
    {
        m_OrderBox.GetCurrentDemand(ref type, ref amount);
    }

    public void PlayWinAnimation()
    {
       
        m_Girl.SetWinTrigger();
        m_Cat.SetWinTrigger();
    }

    IEnumerator WakeUpGuests()
    {
        for (int i = 0; i < 3; i++)
        {
            yield return Yielders.Get(0.2f);
            
        }
    }

    public void SleepGuests()
    {
    }

    public float GetProgress()
    {
        // With nothing assigned yet, the total is 0 and this float division yields NaN; 6 of 12
        // collected gives 0.5.
        return (float)m_TotalCollected / (float)m_TotalTarget;
    }


    public void OnOrderCompleted() //event call
    {
        //check if there are other order in demand list
        if (m_OrderType.Count > 0)
        {
            // Orders enter in list order. If the box has fewer free slots than waiting orders, the
            // rest wait for the next completion event.
            while (m_OrderBox.HasFreeSlot() && m_OrderType.Count > 0)
            {
                m_OrderBox.InsertOrder(m_OrderType[0], m_OrderQuantity[0]);
                m_OrderQuantity.RemoveAt(0);
                m_OrderType.RemoveAt(0);
            }
            
        }
        // Checked after the refill, so the win animation plays only if the box is still finished
        // once refilled.
        if (m_OrderBox.IsFinish())
        {
            PlayWinAnimation();
           
        }
    }

    public void PlayFearAnimation()
    {
        m_Girl.PlayFearAnimation();
        m_Cat.PlayFearAnimation();
    }

    public void PlayRebuyAnimation()
    {
        m_Girl.SetRebuyTrigger();
        m_Cat.SetRebuyTrigger();

    }
}
