/*
 * Flies a star from where it spawned to a target tile along a curved LeanTween path, then turns
 * that tile into the requested type. SetTarget starts the flight. OnComplete plays the bonus
 * sound, invokes the callback, retypes the tile keeping its colour, starts its waiting explosion
 * and destroys the star.
 */
using UnityEngine;

public class BonusStar : MonoBehaviour {

	public Tile m_TargetTile;

	Vector3 m_TargetPos;

	private Vector3 m_Velocity;

	public float m_Mass;

	public float m_MaxSpeed;

	public float m_ReachRadius;

	public float m_SlowDownRadius;

	bool m_Reach;

    RoutineWaiter.TaskCompleteDelegate m_OnReachTarget;

    TileType m_TargetType;

    // Use this for initialization
    void Awake () 
	{
		
	}

    void Start()
    {
        Vector3 v = m_TargetTile.transform.position - transform.position;
        m_Velocity = Vector3.right * m_MaxSpeed;
    }
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    public void SetTarget(Tile targetTile,TileType targetType,RoutineWaiter.TaskCompleteDelegate onReachTarget)
	{
        this.m_TargetTile = targetTile;
        this.m_OnReachTarget = onReachTarget;
		m_TargetPos = m_TargetTile.transform.position;
		m_TargetPos.z = -6f;

        this.m_TargetType = targetType;

		// di chuyen 1 doan
		Vector3 start = gameObject.transform.position;
		Vector3 end = m_TargetPos;
		float length = (end - start).magnitude;

		// n is a quarter of the start-to-end vector and n1 is n rotated 270 degrees about z, so p
		// is a control point beside the midpoint. From (0,0) to (4,0), n is (1,0), n1 is (0,-1)
		// and p is (2,1).
		Vector3 n = (end - start).normalized * length / 4f;
		Vector3 n1 = Quaternion.AngleAxis(270,Vector3.forward) * n;
		Vector3 p = start + n * 2 - n1;

        Vector3[] path = new Vector3[]{start,p,p,end};
		// Targets within 0.5 units skip the tween and complete at once.
		if ((end - start).magnitude > 0.5f)
        {
            LeanTween.move(gameObject,path,0.4f).setEase(LeanTweenType.easeInQuad).setOnComplete(OnComplete);
        }
        else
        {
            OnComplete();
        }
	}

	void OnComplete()
	{
        SoundManager.Instance.PlayStarBonus();

        m_OnReachTarget();

        m_TargetTile.SetTile(m_TargetType,m_TargetTile.m_Color);
        m_TargetTile.PlayWaitingExplode();

        Destroy(gameObject);
    }
}
