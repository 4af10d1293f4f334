/*
 * At start, tints every slot of the attached Spine skeleton opaque red. Pressing Space replays the
 * Animator state "explosion1" from its beginning on layer 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class TestColor : MonoBehaviour {
	public string groupName;
	public List<string> slots = new List<string>();
	public Color color = new Color(0f,0f,0f,1f);
	// Use this for initialization
	void Start () {
		changeColor ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Space)) {
			this.GetComponent<Animator>().Play("explosion1", 0, 0f);
		}
	}

	void changeColor()
	{
		SkeletonAnimation sk = GetComponent<SkeletonAnimation> ();
		foreach(Slot s in sk.skeleton.slots)
		{
			s.R = 1f;
			s.G = 0f;
			s.B = 0f;
			s.A = 1f;
		 }
	}
}
