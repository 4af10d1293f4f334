/*
 * Animates a queen. Update fires Idle2 after 3 seconds and Sleep after 8, and TakeDamage restarts
 * that cycle. SetWinTrigger fires the animator's "Lose" trigger. SetLoseTrigger fires "Win", then
 * waits for the "Ended" state, outside playtests, before showing m_Girl.
 */
using UnityEngine;
using System.Collections;

public class Queen : MonoBehaviour 
{
	public Animator m_Animator;
	public Animator m_HandAnimator;
	public GameObject m_Girl;

	private float m_IdleTime = 0.0f;
	private bool m_PlayIdled;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_IdleTime += Time.deltaTime;
		if (m_IdleTime > 8.0f)
		{
			m_IdleTime = 0.0f;
			SetSleepTrigger();
		}
		// m_PlayIdled keeps Idle2 to once per damage. Later cycles only repeat Sleep.
		if (m_IdleTime >= 3.0f && !m_PlayIdled)
		{
			SetRandomIdleTrigger();
			m_PlayIdled = true;
		}
	}

	public void SetRandomIdleTrigger()
	{
		if (m_Animator)
		{
			m_Animator.ResetTrigger("Sleep");
			m_Animator.SetTrigger("Idle2");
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

	/// <summary>
	/// Waits on whatever Yielders.Get returns for secs, then runs the action.
	/// </summary>
	private IEnumerator DoAfterSeconds(float secs, System.Action action)
	{
		yield return Yielders.Get(secs);
		action();
	}

	public void SetWinTrigger()
	{
		m_Animator.SetTrigger("Lose");
	}

	public void SetLoseTrigger()
	{
		m_Animator.SetTrigger("Win");
		
		StartCoroutine(WaitFinishComplete());
	}
	
	public void TakeDamage()
	{
		m_IdleTime = 0.0f;
		m_PlayIdled = false;
		m_Animator.SetTrigger("Damage");
		m_Animator.ResetTrigger("Sleep");
	}

	IEnumerator WaitFinishComplete()
	{
		// In a playtest, m_Girl is never shown.
		if(m_Animator && !GameManager.Instance.BoardInstance.IsPlaytest)
		{
			while(!m_Animator.GetCurrentAnimatorStateInfo(0).IsName ("Ended"))
				yield return null;
			
			m_Girl.SetActive(true);
		}
	}
}
