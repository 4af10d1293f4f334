/*
 * Flies a trail object from where it stands to a target tile along a bent LeanTween path. On
 * arrival it runs the caller's callback and then changes or sets off the target tile according to
 * m_Type. SetTarget stores the tile, type and callback and starts the flight, and OnComplete runs
 * when the tween ends, or at once for very short hops.
 */
using UnityEngine;

public class MyTrail : MonoBehaviour {

	public Tile m_TargetTile;
	
	Vector3 m_TargetPos;
	Vector3 m_Velocity;
	
	public float m_Mass;
	public float m_MaxSpeed;
	public float m_ReachRadius;
	public float m_SlowDownRadius;
	
	bool m_Reach;
	int m_Type;
	RoutineWaiter.TaskCompleteDelegate m_OnReachTarget;

	void Awake () {
	
	}
	
	/// <summary>
	/// Reads m_TargetTile, so the tile must be assigned before the first frame.
	/// </summary>
	void Start () {
		
		Vector3 direction = m_TargetTile.transform.position - transform.position;
		m_Velocity = direction.normalized * m_MaxSpeed;
		
		m_Velocity = Quaternion.Euler(0, 0, 90) * m_Velocity;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetTarget(Tile targetTile, TileType targetType, int type, RoutineWaiter.TaskCompleteDelegate onReachTarget) {
		m_Type = type;
		m_TargetTile = targetTile;
		m_OnReachTarget = onReachTarget;
		
		m_TargetPos = m_TargetTile.transform.position;
		// The arrival point keeps the tile's x and y but sits at a fixed depth of -6.
		m_TargetPos.z = -6;
		
		Vector3 firstPos = gameObject.transform.position;
		Vector3 endPos = m_TargetPos;
		
		float dist = (endPos - firstPos).magnitude;
		
		Vector3 normal = (endPos - firstPos).normalized * dist / 4;
		
		// Worked example: start (0,0) and end (4,0) give dist 4, normal (1,0,0), normalPos
		// (0,-1,0) and pos1 (2,1,0). That is a bend point halfway along, pushed sideways by a
		// quarter of the distance, and it fills both middle slots of the path.
		Vector3 normalPos = Quaternion.AngleAxis(270, Vector3.forward) * normal;
		
		Vector3 pos1 = firstPos + normal*2 - normalPos;
		Vector3 pos2 = pos1;
		
		Vector3[] path = new []{firstPos, pos1, 
			pos2, m_TargetPos};
		
		// Hops of 0.5 units or less skip the 0.8 s tween and complete at once.
		if ((endPos - firstPos).magnitude > 0.5f) {

		    LeanTween.move(gameObject, path, 0.8f).setEase(LeanTweenType.easeInQuad).setOnComplete(OnComplete);
		}
		else {
			OnComplete();
		}
	}

	
	void OnComplete() {
		// The callback runs before the tile is changed and must not be null.
		m_OnReachTarget();
		if (m_Type == 0) { // color explode 
			m_TargetTile.PlayWaitingExplode();
		}
		else if (m_Type == 1) { // col/row explode
			
			// Integer Random.Range excludes its upper bound, so this is an even choice between
			// vertical and horizontal. Any other m_Type value only runs the callback.
			if (Random.Range(0, 2) == 0) {
				m_TargetTile.SetTile(TileType.VERTICAL, m_TargetTile.m_Color);
			}
			else {
				m_TargetTile.SetTile(TileType.HORIZONAL, m_TargetTile.m_Color);
			}
			
			m_TargetTile.PlayWaitingExplode();
		}
		else if (m_Type == 2) { // wrapped
			
			m_TargetTile.SetTile(TileType.WRAPPED, m_TargetTile.m_Color);
			
			m_TargetTile.PlayWaitingExplode();
		}
	}
}
