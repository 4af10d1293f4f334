/*
 * Places and moves the player's avatar along a level-map spline, where level n sits at spline node
 * n-1, and shows the player's picture on it. SetLevel snaps the avatar to a node. MoveToNextLevel
 * starts a SmoothDamp glide that Update advances each frame, while coResetLevel and MoveToPrize
 * run their own glides as coroutines. Every glide shares start, target, current and velocity, so
 * starting one while another runs disturbs both. The picture is read from a file once that file
 * exists, at Start and again on each MyAvatarLoaded event.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class PlayerAvatar : MonoBehaviour {
	
	public Spline m_Spline;
	
	bool m_IsMoving;
	
	float m_MoveTime;
	int m_CurrentLevel;
	
	float target;
	float start;
	float current;
	float moveTime;
	float velocity;
	// Use this for initialization
	void Start () {
		// OnDestroy removes this listener with the same handler.
		EventManager.StartListening("MyAvatarLoaded", OnMyAvatarLoaded);
		StartCoroutine(RefreshAvatar());
	} 

	void OnDestroy () {
		EventManager.StopListening("MyAvatarLoaded", OnMyAvatarLoaded);
	}
	
	// Update is called once per frame
	void Update () {
		
		if (m_IsMoving) {
			transform.position = m_Spline.GetPositionOnSpline(current);
			current = Mathf.SmoothDamp(current, target, ref velocity, 0.5f);
			// SmoothDamp only approaches the target and settles just short of it, so the move ends
			// within 0.0001 of it.
			if (current > target - 0.0001f) {
				current = target;
				m_IsMoving = false;
			}
		}
		
		// Space starts a glide back to node 0, which then sets the current level to 1.
		if (Input.GetKeyDown(KeyCode.Space)) {
			StartCoroutine(coResetLevel());
		}
	}
	
	public void SetLevel(int level) {
		
		m_CurrentLevel = level;
		
		// Throws if the level index is outside SegmentNodes.
		float pos = m_Spline.SegmentNodes[m_CurrentLevel].Parameters[m_Spline].PosInSpline;
		transform.position = m_Spline.GetPositionOnSpline(pos);
	}
	
	public void MoveToNextLevel() {
		
		m_IsMoving = true;
		
		start = m_Spline.SegmentNodes[m_CurrentLevel].Parameters[m_Spline].PosInSpline;
		
		// m_CurrentLevel must be below the last node index, or the lookup of the next node fails.
		m_CurrentLevel ++;
		
		target = m_Spline.SegmentNodes[m_CurrentLevel].Parameters[m_Spline].PosInSpline;
		
		current = start;
		
		moveTime = 0;
	}
	
	public IEnumerator SetLevel(int level, bool move) {
		
		if (move) {
			
			// With move, the avatar starts one node behind (level-2), waits half a second, then
			// glides to node level-1. Without move it snaps straight there. Example: level 5
			// starts at node 3 and ends at node 4.
			SetLevel(level-2);
			
			yield return Yielders.Get(0.5f);
			
			MoveToNextLevel();
			
		}
		else {
			SetLevel(level-1);
		}
	}
	
	public IEnumerator RefreshAvatar() {
		if (ProfileManager.Instance && ProfileManager.Instance.IsFacebookLogined())
		{
			Texture2D tex = null ;
			
			// Waits frame by frame, with no timeout, until the picture file exists.
			while (!File.Exists (ProfileManager.Instance.GetMyAvatarFilePath())) {
				yield return Yielders.EndOfFrame;
			}
			
			if (File.Exists (ProfileManager.Instance.GetMyAvatarFilePath())) {
				
				byte[] fileData = File.ReadAllBytes(ProfileManager.Instance.GetMyAvatarFilePath());
				tex = new Texture2D( 200, 200, TextureFormat.ARGB32, false);
				// The 200x200 size is only a starting size; LoadImage replaces it with the image's
				// own size.
				tex.LoadImage( fileData ); //..this will auto-resize the texture dimensions.
				
				// Pivot at the center, 100 pixels per world unit.
				Sprite sprite = Sprite.Create(tex, new Rect(0,0,tex.width, tex.height), new Vector2(0.5f, 0.5f), 100);
				m_Avatar.sprite = sprite;
				
				m_Avatar.transform.localScale = new Vector3(0.5f, 0.5f, 0);
			}
		}
	}
	
	public void OnMyAvatarLoaded() {
		StartCoroutine(RefreshAvatar());
	}
	
	
	public SpriteRenderer m_Avatar;
	
	public IEnumerator coResetLevel() {
		
		start = m_Spline.SegmentNodes[m_CurrentLevel].Parameters[m_Spline].PosInSpline;
		target = m_Spline.SegmentNodes[0].Parameters[m_Spline].PosInSpline;
		current = start;
		
		moveTime = 0;
		
		// Runs only while current is above target, so starting at node 0 ends the loop at once.
		while (current > target) {
			transform.position = m_Spline.GetPositionOnSpline(current);
			current = Mathf.SmoothDamp(current, target, ref velocity, 0.5f);
			yield return Yielders.EndOfFrame;
		}
		
		GameManager.Instance.SetCurrentLevelEvent(1);
		
		yield return 0;
	}
	
	
	/// <summary>
	/// Shows the step from node level-2 to node level-1 after a two-second pause. It leaves
	/// m_CurrentLevel unchanged.
	/// </summary>
	public IEnumerator MoveToPrize(int level, bool move) {

		start = m_Spline.SegmentNodes[level-2].Parameters[m_Spline].PosInSpline;
		target = m_Spline.SegmentNodes[level-1].Parameters[m_Spline].PosInSpline;
		current = start;
		
		transform.position = m_Spline.GetPositionOnSpline(current);
		
		
		yield return Yielders.Get(2);
		
		moveTime = 0;
		
		// Stops 0.05 short of the target without snapping, so the avatar stays at the last drawn
		// position.
		while (current  < target -0.05f) {
			transform.position = m_Spline.GetPositionOnSpline(current);
			current = Mathf.SmoothDamp(current, target, ref velocity, 0.5f);
			yield return Yielders.EndOfFrame;
		}
		
		yield return 0;
	}
}
