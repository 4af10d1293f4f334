/*
 * Runs a fish goal with flamingo guests. Each fed fish grows, then moves, shrinks and turns toward
 * the order box through iTween. On arrival it is destroyed and counted, the order box is notified
 * and both guests are fed, with the board's FishFlying count raised for the whole flight.
 * Flamingos are picked from the outer ends toward the middle, and one that finishes eating is
 * counted and reset while fish remain. The OrderCompleted event plays the guests' win animation
 * once the order box is finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class FishMode : MonoBehaviour
{
    public Flamingo[] m_FlamingoList;

    private int m_FishEaten;
    private int m_FishLeft;
    private int m_Target;
    private int m_TotalFish;

    private StyleText m_TextOrderLeft;

    public Guest m_Girl;
    public Guest m_Cat;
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

    /// <summary>
    /// Scans four passes, j = 0 to 3, accepting a waiting, active flamingo whose m_ID is j or 6 -
    /// j. Ids 0 or 6 come first, then 1 or 5, then 2 or 4, then 3. Within a pass list order
    /// decides; null means none is free.
    /// </summary>
    public Flamingo GetAFlamingoToEat()
    {
        for (int j = 0; j <= 3; j++)
        {
            for (int i = 0; i < m_FlamingoList.Length; i++)
            {
                if (m_FlamingoList[i].IsWating() && m_FlamingoList[i].gameObject.activeInHierarchy) {
                    if (m_FlamingoList[i].m_ID == j || m_FlamingoList[i].m_ID == 6 - j)
                    {
                        return m_FlamingoList[i];
                    }

                }
            }
        }



        return null;
    }

    public void FeedFlamingo(Fish fish) {
        StartCoroutine(FlyToMountBeforeEat(fish));

    }

    private IEnumerator FlyToMountBeforeEat(Fish fish)
    {
        GameManager.Instance.BoardInstance.FishFlying++;

        Vector3 start = fish.transform.position;
        Vector3 end = m_OrderBox.GetPositionForFishFlyTo();
        float startScale = 1f, endScale = 1.2f;

        fish.transform.Find("Image").GetComponent<SpriteRenderer>().sortingOrder = 1;

        // scale 1 -> max
        float scaleTime = 0.5f;
        iTween.ScaleTo(fish.gameObject, iTween.Hash("scale", new Vector3(endScale, endScale, endScale),"time",scaleTime,"easeType","easeOutBack"));

        // max -> 0
        startScale = 0f; endScale = 0f;
        // The end scale for the move comes from the fish through the ref parameters; the zeros are
        // only starting values.
        fish.GetScaleDuringMovement(ref startScale, ref endScale);


        yield return Yielders.Get(scaleTime);
        //move
        float rot = fish.GetTargetRotation();
        float moveTime = 0.75f;
        float delta = 0.15f;
        iTween.MoveTo(fish.gameObject, iTween.Hash("position", end, "time", moveTime, "easeType", "easeInSine"));
        iTween.ScaleTo(fish.gameObject, iTween.Hash("scale", new Vector3(endScale, endScale, endScale), "time", moveTime, "easeType", "easeInSine"));
        // iTween's RotateBy amount counts whole turns, so dividing by 360 converts rot from
        // degrees into turns.
        iTween.RotateBy(fish.gameObject, iTween.Hash("amount", new Vector3(0, 0, rot / 360), "time", moveTime, "easeType", "easeInSine"));

        // The two waits add up to moveTime: 0.6 s plus 0.15 s is 0.75 s, so the fish is destroyed
        // just as its tweens end.
        yield return Yielders.Get(moveTime - delta);

        yield return Yielders.Get(delta);
        Destroy(fish.gameObject);

        m_OrderBox.OnFishCollected();
        m_FishEaten++;
        m_Girl.Feed();
        m_Cat.Feed();
        if (IsCompleted())
        {
            //Win animation
            GameManager.Instance.MissionMgrInstance.PlayWinEffect();
            
        }

        GameManager.Instance.BoardInstance.FishFlying--;
    }


    private IEnumerator SetFirstGuests(int count)
    {
        // count is clamped to the list length so the loop below stays in range.
        int c = count;
        if (c > m_FlamingoList.Length)
            c = m_FlamingoList.Length;
        for (int i = 0; i < m_FlamingoList.Length; i++)
        {
            m_FlamingoList[i].gameObject.SetActive(false);
        }


        // Centers c flamingos in the list. With 7 flamingos and a count of 3, the start is (7 - 3)
        // / 2 = 2, so indices 2, 3 and 4 appear 0.4 s apart.
        for (int i = (m_FlamingoList.Length - c) / 2; i < (m_FlamingoList.Length - c) / 2 + c; i++)
        {
            m_FlamingoList[i].SetWaiting();
            m_FlamingoList[i].gameObject.SetActive(true);
            yield return Yielders.Get(0.4f);
        }

        m_FishLeft -= c;

        m_TextOrderLeft.SetText((m_TotalFish - m_FishEaten).ToString());
    }

    public void SetTarget(int target)
    {
        m_TotalFish = target;


        m_FishLeft = target;

        m_Target = target;
        m_FishEaten = 0;

        m_OrderBox.InsertSingleOrders(100, target);

    }

    public void OnFlamingoEndFinishAnim(Flamingo fl)
    {
        m_FishEaten++;
        m_TextOrderLeft.SetText((m_TotalFish - m_FishEaten).ToString());

        // While fish remain, one is taken from m_FishLeft. This flamingo is then deactivated,
        // reactivated and reset to serve again, and the counter text is highlighted.
        if (m_FishLeft > 0)
        {
            m_FishLeft--;
            fl.gameObject.SetActive(false);
            fl.gameObject.SetActive(true);
            fl.Reset();
            m_TextOrderLeft.GetComponent<Animator>().SetTrigger("Hightlight");
        }

        if (IsCompleted())
            GameManager.Instance.MissionMgrInstance.PlayWinEffect();

    }


    public bool IsCompleted()
    {
        return m_FishEaten == m_Target;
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
        return GameManager.Instance.BoardInstance.GetFishScore(fm);
    }

    public void PlayWinAnimation()
    {
        m_Girl.SetWinTrigger();
        m_Cat.SetWinTrigger();
    }

    public float GetProgress()
    {
        // With a target of 0, this float division yields NaN rather than throwing.
        return (float)m_FishEaten  / (float)m_Target;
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
