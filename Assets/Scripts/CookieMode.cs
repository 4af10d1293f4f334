/*
 * Runs a cookie-collecting goal in which each cracked cookie flies to the order box in a
 * coroutine. Only on arrival is it counted, announced to the order box, fed to both guests and
 * returned to the pool. The board's FishFlying count stays raised for the length of the flight.
 * Completion needs cracked to equal the target exactly. The OrderCompleted event, subscribed in
 * Start and removed in OnDestroy, plays the guests' win animation once the order box is finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CookieMode : MonoBehaviour
{
    private int m_Target;
    private int m_Cracked;
    private Text m_CrackedText;
    public Guest m_Girl;
    public Guest m_Cat;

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
    }

    void LateUpdate()
    {

    }

    public void Enable()
    {
        gameObject.SetActive(true);

    }

    public void HandleCookieCrack(Cookie cookie)
    {
        StartCoroutine(MoveCookieToDish(cookie));
    }

    private IEnumerator MoveCookieToDish(Cookie cookie)
    {
        float maxVelocity = 13;
        Vector3 velocity = Vector3.up * maxVelocity * Random.Range(0.5f, 1.5f);
        float angle = -90;
        velocity = Quaternion.Euler(0, 0, angle) * velocity;
        Vector3 target = m_OrderBox.GetPositionForCookieFlyTo();

        GameManager.Instance.BoardInstance.FishFlying++;
        // In playtest the cookie snaps to the target and a single frame passes in place of the
        // flight.
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            yield return StartCoroutine(cookie.GetComponent<Flyer>().FlyToTargetOneSide(target));
        }
        else
        {
            cookie.transform.position = target ;
            yield return Yielders.EndOfFrame;
        }
        GameManager.Instance.BoardInstance.FishFlying--;

        m_Cracked++;
        RefreshCrackedText();
        SoundManager.Instance.PlayCookieCollected();
        // The win effect fires here, before the order box is told about this cookie.
        if (IsCompleted())
        {
            //Win animation
            GameManager.Instance.MissionMgrInstance.PlayWinEffect();
        }
        m_OrderBox.OnCookieCollected();
        m_Girl.Feed();
        m_Cat.Feed();
        // Despawned through SimplePool rather than Destroy, after every other use of the cookie.
        SimplePool.Despawn(cookie.gameObject);

        yield return Yielders.EndOfFrame;
    }

    public void SetTarget(int target)
    {
        // Resets the count before the text refresh so the text shows the full target, then
        // registers the single order with the box.
        m_Target = target;
        m_Cracked = 0;
        RefreshCrackedText();
        m_OrderBox.InsertSingleOrders(101, target);
    }

    public void RefreshCrackedText()
    {
        if (m_CrackedText != null)
        {
            // Shows what is left, not what is collected: a target of 20 with 5 cracked shows 15.
            m_CrackedText.text = (m_Target - m_Cracked).ToString();
        }
    }

    public bool IsCompleted()
    {
        // Exact equality: a count that passed the target would not read as complete.
        return m_Target == m_Cracked;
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
    }

    public int GetFomationScore(Fomation fm)
    {
        return GameManager.Instance.BoardInstance.GetCookieScore(fm);
    }

    public void PlayWinAnimation()
    {
        m_Girl.SetWinTrigger();
        m_Cat.SetWinTrigger();
    }

    public float GetProgress()
    {
        return (float)m_Cracked / (float)m_Target;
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

    public void OnOrderCompleted() //event call
    {

        Debug.Log("On Order Complete");
        if (m_OrderBox.IsFinish())
        {
            PlayWinAnimation();
        }
    }

}
