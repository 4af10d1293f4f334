/*
 * Tracks a chicken-rescue target with two counters. m_LogicCracked rises the moment a chicken is
 * released and ends the level once it reaches the target. m_Cracked rises only after the tile's
 * flight to the order box finishes, and it drives the progress value. Completion itself is read
 * from the board, and win or lose poses go to the chicken animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChickenMode : MonoBehaviour
{
    private int m_Target;
    private int m_Cracked;
    public Animator m_Chicken;
    public Animator m_OrderAnimator;
    private bool isLost;
    public int Target
    {
        get
        {
            return m_Target;
        }
        set
        {
            m_Target = value;
        }
    }

    public int Cracked
    {
        get
        {
            return m_Cracked;
        }
        set
        {
            m_Cracked = value;
        }
    }

    //UI Components
    private int m_LogicCracked = 0;
    private Transform m_BubbleTransform;

    private UIOrderBox m_OrderBox;
    private MovesBox m_MovesBox;

    void Awake()
    {
        Setup();
    }

    void Start()
    {
    }

    void Setup()
    {
        m_OrderBox = SharedReference.orderBox;
        m_MovesBox = SharedReference.movesBox;
        Transform parent = GameManager.Instance.UIIngameInstance.transform;

    }

    void Update()
    {
        // PlayLoseAnimation only raises isLost; the next frame sets the animator's IsLost bool and
        // clears the flag. The Space key takes the same path.
        if (Input.GetKey(KeyCode.Space) || isLost)
        {
            m_Chicken.SetBool("IsLost", true);
            isLost = false;
        }
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// isMoveLeft is ignored; the board alone decides whether every chicken is out.
    /// </summary>
    public bool IsCompleted(bool isMoveLeft)
    {
        return GameManager.Instance.BoardInstance.IsAllChickenReleased();
    }

    public void SetTarget(int target)
    {
        m_Target = target;
        m_Cracked = 0;
        m_LogicCracked = 0;
        RefreshText();
        m_OrderBox.InsertSingleOrders(103, target);
    }

    void RefreshText()
    {
    }

    public void RunOutOfMoves()
    {

        PlayLoseAnimation();
    }

    public void MakeAMove(Vector3 position, int direction)
    {

    }

    public void PlayWinAnimation()
    {
        Debug.Log("PLAY CHICKEN WIN");
        m_Chicken.SetTrigger("Win");
        m_Chicken.SetBool("IsWin", true);
    }

    public void PlayLoseAnimation()
    {
        Debug.Log("PLAY CHICKEN LOSE");
        isLost = true;
        m_Chicken.SetTrigger("Lose");
    }


    public void OnChickenRelease(Tile tile)
    {
        // Counting here, before the flight ends, lets the level end without waiting for arrivals.
        // With a target of 3, the third release calls SetLevelEnded while that chicken is still in
        // the air.
        m_LogicCracked++;
        tile.StartFlyToTarget(m_OrderBox.GetPositionForFishFlyTo(), 0, -1);
        StartCoroutine(WaitChickenReach(tile));
        SoundManager.Instance.PlayChickenEndSound();
        if (m_LogicCracked >= m_Target)
        {
            GameManager.Instance.BoardInstance.SetLevelEnded();
        }
    }

    private IEnumerator WaitChickenReach(Tile tile)
    {
        while (tile.IsFlying)
            yield return Yielders.EndOfFrame;
        m_OrderBox.OnChickenCollected();
        m_Cracked++;
        RefreshText();
        SoundManager.Instance.PlayFriendRescued();
        m_Chicken.SetTrigger("Win");
    }

    public float GetProgress()
    {
        // With a target of 0, this float division yields NaN rather than throwing.
        return (float)m_Cracked / (float)m_Target;
    }
}
