/*
 * Mirrors every trigger onto m_Sibling so two characters animate together. Each trigger except
 * ClapHand is skipped when the board is a playtest. Update fires Sleep every 15 seconds, and
 * nothing here resets that timer.
 */
using UnityEngine;

public class Twin : MonoBehaviour 
{
    private Animator m_Animator;

	private bool m_IsSleeping;

	private float m_IdleTime = 0.0f;
	public Animator m_Sibling;

	// Use this for initialization
	void Start () 
	{
		m_Animator = GetComponent<Animator>();
	}

	void Update()
	{
		m_IdleTime += Time.deltaTime;
		if (m_IdleTime > 15.0f)
		{
			m_IdleTime = 0.0f;
			SetSleepTrigger();
		}
	}

	public void SetIdleTrigger()
	{
		if(!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			m_Animator.SetTrigger("Idle1");
			m_Sibling.SetTrigger("Idle1");
		}
	}

    public void SetRandomIdleTrigger()
    {
		if(!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			// Random.Range(0, 2) gives 0 or 1, so the trigger is "Idle2" or "Idle3". The same name
			// goes to both animators so they stay in step.
			int idleStatus = 2 + Random.Range(0, 2);
			m_Animator.SetTrigger("Idle" + idleStatus);
			m_Sibling.SetTrigger("Idle" + idleStatus);
        }
    }

	public void SetSleepTrigger()
	{
		if(!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			m_Animator.SetTrigger("Sleep");
			m_Sibling.SetTrigger("Sleep");
        }
    }

	public void SetFinishTrigger()
	{
		if(!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			m_Animator.SetTrigger("Finish");
			m_Sibling.SetTrigger("Finish");
        }
    }

	public void Feed()
	{
		if(!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			// A one-in-four chance to clap before the random idle. Both fire on the same call.
			if (Random.Range(0, 4) == 0)
			{
				ClapHand();
			}
			
			SetRandomIdleTrigger();
		}
	}

	public void SetFailTrigger()
	{
		if(!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			m_Animator.SetTrigger("Fail");
			m_Sibling.SetTrigger("Fail");
        }
    }

	public void ClapHand()
	{
		m_Animator.SetTrigger("ClapHand");
		m_Sibling.SetTrigger("ClapHand");
    }
}
