/*
 * Places a pooled boost effect, triggers its animator with a numeric type, picks the ball bone to
 * follow by that type and parents a freshly loaded FxBoost particle to it. The renderer is hidden
 * for one frame. The object despawns to the pool once the animator reaches its Ended state, or
 * straight away in playtest.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class BoostFX : MonoBehaviour {
	public Animator m_Animator;
	public MeshRenderer m_Renderer;
	public Transform m_BallTransform;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Play(Vector3 position,int type)
	{
		transform.position = position;

		m_Animator.SetInteger ("Type", type);		
		m_Animator.SetTrigger ("Play");
		// Only type 3 uses the ball2 bone, and every other type, including 2, uses ball.
		if (type == 2)
		{
			m_BallTransform = transform.Find ("SkeletonUtility-Root/root/ball");
		}
		else if (type == 3)
		{
			m_BallTransform = transform.Find ("SkeletonUtility-Root/root/ball2");
		}
		else
		{
			m_BallTransform = transform.Find ("SkeletonUtility-Root/root/ball");
		}

		StartCoroutine (AvoidGlitching());
		StartCoroutine (WaitAnimationEnded ());

		GameObject fxPrefab = Resources.Load <GameObject>("Effect/FxBoost");
		GameObject fx = GameObject.Instantiate (fxPrefab, m_BallTransform.position, Quaternion.identity);
		fx.transform.parent = m_BallTransform;
	}

    IEnumerator AvoidGlitching()
    {
        m_Renderer.enabled = false;
        yield return Yielders.EndOfFrame;
        m_Renderer.enabled = true;
    }

	public Vector3 GetRealPosition()
	{
		// Reports the ball bone position, which moves with the animation, rather than the effect
		// root.
		return m_BallTransform.position;
	}

	IEnumerator WaitAnimationEnded()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			while (!m_Animator.GetCurrentAnimatorStateInfo (0).IsName ("Ended")) 
			{
				yield return null;
			}
		}
		SimplePool.Despawn (gameObject);
	}

}
