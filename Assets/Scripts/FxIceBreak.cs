/*
 * Plays a pooled ice-break effect chosen by the Type and Level Animator integers. It returns the
 * object to SimplePool once the Animator reaches the Ended state, or at once in playtest.
 */
using UnityEngine;
using System.Collections;

public class FxIceBreak : MonoBehaviour {

    public Animator m_Animator;
    public MeshRenderer m_MeshRenderer;

	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Play(int type, int level)
    {
        m_Animator.SetInteger("Type", type);
        m_Animator.SetInteger("Level", level);
        m_Animator.SetTrigger("Explode");

        // AvoidGlitching starts first: in playtest WaitAnimationEnded deactivates the object at once.
        StartCoroutine(AvoidGlitching());
        StartCoroutine(WaitAnimationEnded());
    }

    private IEnumerator WaitAnimationEnded()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Ended"))
            {
                 yield return null;
            }
        }
        SimplePool.Despawn(gameObject);
    }

    /// <summary>
    /// Keeps the mesh hidden through six end-of-frame waits, covering the first frames after the
    /// Explode trigger is set.
    /// </summary>
    private IEnumerator AvoidGlitching()
    {
        // for avoiding glitching
        m_MeshRenderer.enabled = false;
        yield return Yielders.EndOfFrame;
        yield return Yielders.EndOfFrame;
        yield return Yielders.EndOfFrame;
        yield return Yielders.EndOfFrame;
        yield return Yielders.EndOfFrame;
        yield return Yielders.EndOfFrame;
        m_MeshRenderer.enabled = true;
    }
}
