using UnityEngine;

/// <summary>
/// Fires animator triggers; the trigger names must match those defined in the assigned Animator
/// controller.
/// </summary>
public class Spider : MonoBehaviour {
    public Animator m_Animator;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PlayShotAnimation()
    {
        m_Animator.SetTrigger("NetShot");
    }

    public void PlayAppearAnimation()
    {
        m_Animator.SetTrigger("Appear");
    }

    public void PlayHitAnimation()
    {
        m_Animator.SetTrigger("Hit");
    }
}
