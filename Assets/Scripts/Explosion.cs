/*
 * Plays Spine explosion animations with a skin chosen by index into m_SkinName. The color argument
 * is that index, and the big explosion always uses skin 0. Each play hides the mesh renderer until
 * the end of the current frame.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class Explosion : MonoBehaviour {

    public string[] m_SkinName;
	public MeshRenderer m_Renderer;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void PlaySingleExplosion(int color)
    {
		GetComponent<SkeletonAnimator>().skeleton.SetSkin(m_SkinName[color]);
		GetComponent<Animator>().SetTrigger("Explosion1");
	
        StartCoroutine(AvoidGlitching());
    }

    public void PlayBigExplosion()
    {
		GetComponent<SkeletonAnimator>().skeleton.SetSkin(m_SkinName[0]);
		GetComponent<Animator>().SetTrigger("Explosion2");

        StartCoroutine(AvoidGlitching());
    }

    public void PlayLongExplosion(int color)
    {
        SoundManager.Instance.PlayStripEffect();

        GetComponent<SkeletonAnimator>().skeleton.SetSkin(m_SkinName[color]);
		// Enters the explosionLong state directly by name instead of through an Animator trigger.
		GetComponent<Animator>().Play("explosionLong");

        StartCoroutine(AvoidGlitching());
    }

    private IEnumerator AvoidGlitching()
    {
        // for avoiding glitching
        m_Renderer.enabled = false;
        yield return Yielders.EndOfFrame;
        m_Renderer.enabled = true;
    }
}
