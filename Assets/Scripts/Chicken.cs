using UnityEngine;

public class Chicken : MonoBehaviour 
{
	public Animator m_Animator;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// The animator needs a "Run" trigger, a "Direction" float set from an int, and a "Finish"
	/// trigger.
	/// </summary>
	public void StartRun()
	{
		m_Animator.SetTrigger("Run");
	}

	public void SetDirection(int direction)
	{
		m_Animator.SetFloat("Direction", direction);
	}

	public void PlayFinish()
	{
		m_Animator.SetTrigger("Finish");
	}
}
