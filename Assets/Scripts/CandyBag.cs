/*
 * Sets the Spine skin of a candy bag from a colour index and fires its explosion trigger when
 * asked.
 */
using UnityEngine;
using Spine.Unity;

public class CandyBag : MonoBehaviour {
	public Animator m_Animator;


	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void SetColor(int color)
	{
		// Indices 0 to 5 each pick one skin, and any other value leaves the current skin
		// unchanged.
		switch (color)
		{
		case 0:
			GetComponent<SkeletonAnimator>().skeleton.SetSkin ("B");
			break;
		case 1:
			GetComponent<SkeletonAnimator>().skeleton.SetSkin ("O");
			break;
		case 2:
			GetComponent<SkeletonAnimator>().skeleton.SetSkin ("P");
			break;
		case 3:
			GetComponent<SkeletonAnimator>().skeleton.SetSkin ("G");
			break;
		case 4:
			GetComponent<SkeletonAnimator>().skeleton.SetSkin ("R");
			break;
		case 5:
			GetComponent<SkeletonAnimator>().skeleton.SetSkin ("Y");
			break;
		default:
			break;
		}
	}

	public void PlayExplosion()
	{
		m_Animator.SetTrigger ("Explosion");
	}

}
