/*
 * Animates a flamingo that waits, idles, appears, eats fish and fails. Start sets its scale and
 * schedules a first idle after 15 to 20 s, and Update then fires a random idle every 5 to 10 s
 * while waiting. EatFish enlarges the fish, flies, scales and turns it to a point above the
 * flamingo, triggers the finish animation, destroys the fish and waits for the Ended state before
 * telling the parent FishMode. The board's FishFlying count stays raised for the whole sequence,
 * and animator triggers are skipped in playtest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flamingo : MonoBehaviour {

    public float m_ScaleSisze;

    public Animator m_Animator;

    private FlamingoState m_State;

    private float m_IdleTime;

    public int m_ID;

    public Renderer m_Renderer;

    /// <summary>
    /// The target point for the fish, scaled by the flamingo's y scale.
    /// </summary>
    Vector3 m_Ofsset = new Vector3(0,2.2f,0);

	// Use this for initialization
	void Start () 
    {
        m_Animator.transform.localScale = new Vector3(m_ScaleSisze, m_ScaleSisze, m_ScaleSisze);
        m_State = FlamingoState.WAITING;
        m_IdleTime = Random.Range(15.0f, 20.0f);
        StartCoroutine(AvoidGlitching());
	}

	public void Reset()
	{
	    m_State = FlamingoState.WAITING;
        SetAppearTrigger();


        SoundManager.Instance.PlayCharacterAppear();
			
	}

	public void SetWaiting()
	{
		m_State = FlamingoState.WAITING;
	}

    // Update is called once per frame
    void Update()
    {
        // The countdown runs in every state, but the idle fires only while waiting. If it is
        // already below zero when waiting resumes, an idle fires on the next frame.
        m_IdleTime -= Time.deltaTime;
        if (m_IdleTime <= 0 && m_State == FlamingoState.WAITING)
        {
            m_IdleTime = Random.Range(5.0f, 10.0f);
            SetRandomIdleTrigger();
        }
    }

	public bool IsWating()
	{
		return m_State == FlamingoState.WAITING;
	}

    public void EatFish(Fish fish)
    {
        m_State = FlamingoState.EATING;
 
        StartCoroutine(FlyToMountBeforeEat(fish));

    }

	IEnumerator FlyToMountBeforeEat(Fish fish)
	{
        // Decremented at the end of WaitFinishComplete, so the board sees a fish in flight until
        // the whole sequence ends.
        GameManager.Instance.BoardInstance.FishFlying++;

        Vector3 end = transform.position + m_Ofsset * transform.localScale.y;
        float startScale = 1.0f;
        float endScale = 1.2f;
        fish.transform.Find("Image").GetComponent<SpriteRenderer>().sortingOrder = 1;
        
        float scaleTime = 0.5f;
        iTween.ScaleTo(fish.gameObject, iTween.Hash("scale", new Vector3(endScale, endScale, endScale),"time", scaleTime, "easeType", "easeOutBack"));

        startScale = endScale = 0;
        // The fish gives the scale it should reach during the flight through endScale.
        fish.GetScaleDuringMovement(ref startScale, ref endScale);

        yield return Yielders.Get(scaleTime);
        
        float rot = fish.GetTargetRotation();

        float moveTime = 0.75f;
        float delta = 0.15f;

        iTween.MoveTo(fish.gameObject, iTween.Hash("position", end, "time", moveTime, "easeType", "easeInSine"));
        iTween.ScaleTo(fish.gameObject, iTween.Hash("scale", new Vector3(endScale, endScale, endScale),  "time", moveTime, "easeType", "easeInSine"));
        // RotateBy amounts are in whole turns, so rot in degrees is divided by 360. A rot of 180
        // gives half a turn.
        iTween.RotateBy(fish.gameObject, iTween.Hash("amount", new Vector3(0, 0, rot / 360.0f), "time", moveTime, "easeType", "easeInSine"));

        // Waits 0.6 s of the 0.75 s move, so the sound and finish trigger start 0.15 s before
        // arrival and the fish is destroyed as the move ends.
        yield return Yielders.Get(moveTime - delta);

        // animation
        SoundManager.Instance.PlayFlamingoEat();
        
        SetFinishTrigger();
        yield return Yielders.Get(delta);
        Destroy(fish.gameObject);

        yield return StartCoroutine(WaitFinishComplete());
    }

    void SetRandomIdleTrigger()
    {
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
	        // The integer Random.Range excludes its upper bound, so this picks Idle1 to Idle4.
	        m_Animator.SetTrigger("Idle" + Random.Range(1, 5));
		}
    }

    void SetFinishTrigger()
    {
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			m_Animator.GetComponent<Spine.Unity.SkeletonAnimator> ().skeleton.SetSkin ("fish11");
	        m_Animator.SetTrigger("Finish");
		}
    }

    void SetAppearTrigger()
    {
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			m_Animator.GetComponent<Spine.Unity.SkeletonAnimator> ().skeleton.SetSkin ("default");
	        m_Animator.SetTrigger("Appear");
		}
    }

    public void SetFailTrigger()
    {
        m_State = FlamingoState.FINISH;
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
	        if (Random.Range(0, 2) == 0)
	        {
	            m_Animator.SetTrigger("Fail1");
	        }
	        else
	        {
	            m_Animator.SetTrigger("Fail2");
	        }
		}
    }

	IEnumerator WaitFinishComplete()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
		    while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Ended"))
		    {
		        yield return Yielders.EndOfFrame;
		    }
		}

		yield return Yielders.Get (0.5f);

        m_Animator.ResetTrigger("Appear");
        // The flamingo must be a child of an object that has a FishMode.
        this.transform.parent.GetComponent<FishMode>().OnFlamingoEndFinishAnim(this);

        GameManager.Instance.BoardInstance.FishFlying--;
    }

    IEnumerator AvoidGlitching()
    {
        m_Renderer.enabled = false;
        yield return Yielders.EndOfFrame;
        m_Renderer.enabled = true;
    }
}
