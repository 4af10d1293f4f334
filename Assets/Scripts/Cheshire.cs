/*
 * Drives a character's Animator from play events. Every 15 seconds without feeding, Update picks a
 * random idle status. Feeding fires Idle2 and restarts that timer. FinishOrder fires Finish once
 * per Reset, then a coroutine polls the animator until it reaches the "Ended" state and reports
 * this character's m_ID to the parent's CheshireMode.
 */
using UnityEngine;
using System.Collections;

public class Cheshire : MonoBehaviour 
{
    private float m_IdleTime = 0.0f;
    public Animator m_Animator;
    private bool m_Finished;
    public int m_ID;

    private int count = 0;

	private int m_IdleStatus;

    // Use this for initialization
    void Start() 
    {
		m_IdleStatus = 1;
    }

    public void Reset()
    {
		SoundManager.Instance.PlayCheshireAppear();
        m_Finished = false;
    }

    // Update is called once per frame
    void Update () 
    {
        m_IdleTime += Time.deltaTime;
        if (m_IdleTime > 15.0f)
        {
			// The integer overload of Random.Range excludes its upper bound, so the status is 1, 2
			// or 3.
			m_IdleStatus = Random.Range(1, 4);
            m_IdleTime = 0.0f;
			m_Animator.SetInteger("IdleStatus", m_IdleStatus);
        }

        // Counts the first two Update calls and enables the animator's MeshRenderer on the second
        // one.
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

    public void SetIdle2Trigger()
    {
        if (m_Animator)
        {
            m_Animator.SetTrigger("Idle2");
			// Clearing Sleep stops an earlier Sleep request from firing after Idle2.
			m_Animator.ResetTrigger("Sleep");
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

    public void Feed()
    {
        SetIdle2Trigger();
        m_IdleTime = 0.0f;
    }

    public void FinishOrder()
    {
        // m_Finished makes repeat calls do nothing until Reset clears it, so only one coroutine
        // and one report happen per order.
        if (!m_Finished)
        {
            m_Finished = true;
            SetFinishTrigger();
            StartCoroutine(WaitFinishComplete());
        }
    }

    public void FailOrder()
    {
    }

    IEnumerator WaitFinishComplete()
    {
        // Checks layer 0 once per frame. If the animator never enters "Ended", the parent is never
        // told.
        while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName ("Ended"))
            yield return null;

        transform.parent.GetComponent<CheshireMode>().OnOrderEndFinishAnim(m_ID);
    }

    public void SetFailTrigger()
    {
        m_Animator.SetTrigger("Fail");
    }
}
