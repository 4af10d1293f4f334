/*
 * Flies a butterfly along an eight-point Hermite spline to a target position, then turns the
 * target tile into a horizontal or vertical line piece with equal chance. SetTarget stores the
 * tile, position and callback and must run before StartFly, which builds the path from them.
 * Update advances the flight only while flying and not yet arrived. ScaleBackAndDestroy then
 * shrinks the butterfly to zero, destroys it and fires the callback if one was given.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class ButterFly : MonoBehaviour {

	public Tile m_TargetTile;

	Vector3 m_TargetPos;

	private Vector3 m_Velocity;

	public float m_Mass;

	public float m_MaxSpeed;

	public float m_ReachRadius;

	public float m_SlowDownRadius;

	bool m_Reach;

    bool m_IsFlying;

    RoutineWaiter.TaskCompleteDelegate m_OnReachTarget;

    float flyTime;

    public Vector3[] vectorData;

    // Use this for initialization
    void Awake () 
	{
		
	}

    void Start()
    {
        transform.rotation = Quaternion.identity;
    }

    public void StartFly()
    {
        Vector3 start = transform.position;
        Vector3 end = m_TargetPos;
        Vector3 direction = end - start;
        // length is a fifth of the distance. The points go forward, out to the side by 0.2 to 0.8
        // lengths between 2 and 3 lengths along to make a loop, and end exactly at 5 lengths. For
        // a 10-unit flight, length is 2 and point 3 lies 6 units along and 1.6 to the side.
        float length = direction.magnitude / 5;
        direction = direction.normalized;

        Vector3 sideways = Quaternion.Euler(0,0,-90) * direction;

        vectorData = new Vector3[8];
        vectorData[0] = start;
        vectorData[1] = start + direction * length;
        vectorData[2] = start + direction * 3 * length + sideways * length * 0.2f;
        vectorData[3] = start + direction * 3 * length + sideways * length * 0.8f;
        vectorData[4] = start + direction * 2 * length + sideways * length * 0.8f;
        vectorData[5] = start + direction * 2 * length + sideways * length * 0.2f;
        vectorData[6] = start + direction * 4 * length;
        vectorData[7] = start + direction * 5 * length;

        m_IsFlying = true;
        flyTime = 0;
    }
	
	// Update is called once per frame
	void Update () 
	{
        if (!m_Reach && m_IsFlying)
        {
            flyTime += Time.deltaTime * 0.65f;

            float time = flyTime;
            // flyTime goes from 0 to 1 in about 1.54 s at rate 0.65. Eight points make 7 segments,
            // so segment is floor(7*t) and segmentTime is the 0 to 1 fraction inside it. At t 0.5,
            // segment is 3 and segmentTime is 0.5.
            int segment = Mathf.FloorToInt((vectorData.Length - 1) * time);
            float segmentSpan = 1.0f / (vectorData.Length - 1);
            float segmentTime = (time - segment * segmentSpan)/segmentSpan;
            SplineInterpolator interpolator = new HermiteInterpolator();
            Vector3 position = interpolator.InterpolateVector(segmentTime,segment,false,vectorData,0);
            transform.position = position;

            if (flyTime >= 1)
            {
                // Set before the tile change so that later frames skip this block and the tile is
                // retyped only once.
                m_Reach = true;

                // khi bay xong thi chuyen tile thanh randomline
                if (UnityEngine.Random.Range(0,2) == 0)
                {
                    m_TargetTile.SetTile(TileType.HORIZONAL,m_TargetTile.m_Color);
                }
                else
                {
                    m_TargetTile.SetTile(TileType.VERTICAL,m_TargetTile.m_Color);
                }
                m_TargetTile.PlayComboNote();
                m_TargetTile.PlayButterflyFX();
                SoundManager.Instance.PlayButterFlyEnd();

                StartCoroutine(ScaleBackAndDestroy());
            }
        }
	}

    public void SetTarget(Tile targetTile,Vector3 targetPosition,TileType targetType,RoutineWaiter.TaskCompleteDelegate onReachTarget)
	{
        this.m_TargetTile = targetTile;
        this.m_OnReachTarget = onReachTarget;
        this.m_TargetPos = targetPosition;
	}

    IEnumerator ScaleBackAndDestroy()
    {
        Vector3 s = transform.localScale;
        float time = 0;
        while (time < 1)
        {
            // The shrink lasts about 0.2 s at rate 5.
            time += Time.deltaTime * 5;
            transform.localScale = Vector3.Lerp(s,Vector3.zero,time);

            yield return Yielders.EndOfFrame;
        }

        Destroy(gameObject);
        if (m_OnReachTarget != null)
        {
            m_OnReachTarget();
        }
    }
}
