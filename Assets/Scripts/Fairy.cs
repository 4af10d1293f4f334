/*
 * Drives a fairy piece's Animator: a break animation whose finish other code polls through
 * IsFinishBreakAnim, plus avatar and identity state that IsMatch compares. Awake caches the
 * Animator's Renderer, which both the shader swap and the first-frame hide started in Start use,
 * so both need Awake to have run.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class Fairy : MonoBehaviour {

    public Animator m_Animator;
    private bool m_AnimFinished;

    private bool m_IsAvaiable = true;
    public bool IsAvaiable
    {
        get
        { 
            return m_IsAvaiable;
        }
        set
        {
            m_IsAvaiable = value;
        }
    }

    public bool m_IsFacebookFriend = false;
    public int m_Type;

    public string m_Uid;

	private Renderer m_Render;
	public SkeletonAnimator m_SkeletonAnimator;

    public Shader m_NoMaskShader;

	// Use this for initialization
	void Awake () 
    {
		m_Render = m_Animator.GetComponent<Renderer>();
	}

	void Start()
	{
		StartCoroutine(AvoidGlitching());
	}

	private IEnumerator AvoidGlitching()
	{
		// for avoiding glitching
		m_Render.enabled = false;
		yield return Yielders.EndOfFrame;
		m_Render.enabled = true;
	}

	// Update is called once per frame
	void Update () {
	}

    public void Break()
    {
        // Switches to the unmasked shader and raises the sorting order to 10, so the breaking
        // fairy sorts above renderers with a lower order.
        SetShader(m_NoMaskShader, 10);

        m_AnimFinished = false;
        m_Animator.SetTrigger("Break");
        StartCoroutine(WaitAnimationEnded());

        SoundManager.Instance.PlayCollectChilly();
    }

    private IEnumerator WaitAnimationEnded()
    {
        // In playtest the wait is skipped, so the flag is already true when StartCoroutine
        // returns.
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Ended"))
            {
                yield return null;
            }
        }
        m_AnimFinished = true;
    }

    public bool IsFinishBreakAnim()
    {
        return m_AnimFinished;
    }

    public void SetAsAvatar()
	{
        m_Animator.SetTrigger("Avatar");
	}

    public void BreakAvatar()
    {
	}

    public void SetVirtualFriend(int type)
    {
        m_Animator.SetTrigger("Avatar");

        m_IsFacebookFriend = false;
        m_Type = type;
        m_Uid = null;
    }

    public void SetFacebookFriend(string uid)
    {
    }

    public bool IsMatch(Fairy fairy)
    {
        // Fairies match only when all three identity fields agree; virtual friends get a null uid,
        // so among them the type decides.
        return (m_IsFacebookFriend == fairy.m_IsFacebookFriend && m_Type == fairy.m_Type && m_Uid == fairy.m_Uid);
    }

    public void SetShader(Shader shader, int order = 0)
    {
		m_Render.material.shader = shader;
		m_Render.sortingOrder = order;
    }
}
