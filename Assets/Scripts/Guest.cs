/*
 * Animates a guest. Start fetches the Animator, and Update runs an idle timer: one random idle at
 * 5 seconds, then Sleep with a reset at 10 seconds. Feed resets both. FinishOrder fires once per
 * Reset. It plays Finish and a sound, waits for the "Ended" state unless the board is a playtest,
 * destroys the animator's object, sets finishedAnim and reports m_ID to the parent's GuestMode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Guest : MonoBehaviour 
{
    private float m_IdleTime = 0.0f;
    private Animator m_Animator;
    private bool m_Finished;

	#region Custom Fields
	public bool finishedAnim {get;set;}
	#endregion    
    
    public int m_ID;

    private int count = 0;
    private bool m_PlayIdled;

    // Use this for initialization
    void Start() 
    {
        m_Animator = GetComponent<Animator>();
	}
	
    public void Reset()
    {
        m_Finished = false;
    }

	// Update is called once per frame
	void Update () 
    {
        m_IdleTime += Time.deltaTime;
        if (m_IdleTime > 10.0f)
        {
            m_IdleTime = 0.0f;
            SetSleepTrigger();
        }
        // m_PlayIdled limits the random idle to once per feed. After the 10-second reset the flag
        // stays set, so only Sleep repeats until the next Feed.
        if (m_IdleTime >= 5.0f && !m_PlayIdled)
        {
            SetRandomIdleTrigger();
            m_PlayIdled = true;
        }

        // Enables the animator's MeshRenderer on the second Update call.
        if (count < 2)
        {
            ++count;
            if (count == 2 && m_Animator != null)
            {
                m_Animator.GetComponent<MeshRenderer>().enabled = true;
		    }
        }
    }

    public void SetIdle1Trigger()
    {
    }

    public void SetRandomIdleTrigger()
    {
        if (m_Animator)
        {
            m_Animator.ResetTrigger("Sleep");
            // Picks Idle2 or Idle3 with equal odds, because the upper bound is excluded.
            if (Random.Range(0, 2) == 0)
            {
                m_Animator.SetTrigger("Idle2");
            }
            else
            {
                m_Animator.SetTrigger("Idle3");
            }
        }
    }

    public void SetSleepTrigger()
    {
        if (m_Animator)
        {
            m_Animator.SetTrigger("Sleep");
            m_Animator.ResetTrigger("Idle2");
        }
    }

    public void SetAppearTrigger()
    {
        SoundManager.Instance.PlayCharacterAppear();
        if (m_Animator)
        {
            m_Animator.SetTrigger("Appear");
        }
    }

    public void SetFinishTrigger()
    {
        if (m_Animator)
        {
            m_Animator.SetTrigger("Finish");
        }
    }

    public void SetRebuyTrigger()
    {
        if (m_Animator)
        {
            m_Animator.SetTrigger("Rebuy");
        }
    }

    private float lastTimePlayFeed;
    public void Feed()
    {
        m_Animator.ResetTrigger("Sleep");
        float timeDiff = Time.time - lastTimePlayFeed;
        if (timeDiff >= 0.0f)
        {
            // The Feed trigger is set only while layer 0 is in "idle" or "sleepy". In any other
            // state, the call only clears Sleep and restarts the idle timer.
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("idle") || m_Animator.GetCurrentAnimatorStateInfo(0).IsName("sleepy"))
            {
                m_Animator.SetTrigger("Feed");
            }
            lastTimePlayFeed = Time.time;
        }
        m_IdleTime = 0.0f;
        m_PlayIdled = false;
    }

    public void FinishOrder()
    {
        if (!m_Finished)
        {
            m_Finished = true;
            SetFinishTrigger();
            SoundManager.Instance.PlayAfterEat();
            StartCoroutine(WaitFinishComplete());
        }
    }

    public void FailOrder()
    {
    }

    IEnumerator WaitFinishComplete()
    {
		if(m_Animator && !GameManager.Instance.BoardInstance.IsPlaytest)
		{
			while(!m_Animator.GetCurrentAnimatorStateInfo(0).IsName ("Ended"))
				yield return null;
			
			// Destroy takes effect at the end of the frame, so the following lines still run and
			// the parent is still reachable.
			Destroy(m_Animator.gameObject);
			m_Animator = null;
			
			finishedAnim = true;
			transform.parent.GetComponent<GuestMode>().OnOrderEndFinishAnim(m_ID);	
		}
		else
		{
			finishedAnim = true;
			transform.parent.GetComponent<GuestMode>().OnOrderEndFinishAnim(m_ID);
		}
    }

	public void SetLoseTrigger()
    {
        m_Animator.SetTrigger("Lose");
    }

	private bool m_Win = false;

    /// <summary>
    /// m_Win blocks any later Fear trigger.
    /// </summary>
    public void SetWinTrigger()
    {
        m_Animator.SetTrigger("Win");
		m_Win = true;
    }

	public void PlayFearAnimation()
	{
		if(!m_Win)
			m_Animator.SetTrigger("Fear");
	}

	public void SetBossModeWin()
	{
		// Can run before Start has fetched the Animator, so it fetches it here if needed.
		if(m_Animator == null)
			m_Animator = GetComponent<Animator>();

		m_Animator.SetBool("BossModeWin", true);
	}
}
