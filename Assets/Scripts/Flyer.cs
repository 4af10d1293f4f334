/*
 * Flies the attached object to a target as coroutines built on LeanTween splines, with random
 * sideways offsets so repeated flights differ. Each method sets up a rotation, a shrink to 0.9
 * scale over 0.2 seconds and a spline move. It then waits the move's duration plus one end of
 * frame, so the caller resumes after arrival.
 */
using UnityEngine;
using System.Collections;

public class Flyer : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}

    public IEnumerator FlyToTarget(Vector3 target)
    {
        Vector3 start = gameObject.transform.position;
        Vector3 end = target;

        float length = (end - start).magnitude;

        // up is a sixth of the path, so v1, v2 and v3 sit at 1/6, 3/6 and 5/6 of the way before
        // jitter; for a length of 6 they start at 1, 3 and 5 and move by up to 1.2 in x and 0.75
        // in y.
        Vector3 up = (end - start).normalized * length / 6;
        Vector3 v1 = start + up;
        Vector3 v2 = v1 + up * 2;
        Vector3 v3 = v2 + up * 2;
        v1 += new Vector3(Random.Range(-length / 5, length / 5), Random.Range(-length / 8, length / 8), 0);
        v2 += new Vector3(Random.Range(-length / 5, length / 5), Random.Range(-length / 8, length / 8), 0);
        v3 += new Vector3(Random.Range(-length / 5, length / 5), Random.Range(-length / 8, length / 8), 0);
        // Start and end are repeated because the spline uses its first and last points as control
        // points, so the object still begins and ends on them.
        Vector3[] nextPos = new Vector3[7] { start, start, v1, v2, v3, end, end};
        LeanTween.rotateAroundLocal(gameObject, Vector3.forward, 360, 1).setLoopClamp();
        LeanTween.scale(gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.2f);
        LeanTween.moveSpline(gameObject, nextPos, 1.0f).setEase(LeanTweenType.easeInQuad);
        

        yield return Yielders.Get(1.0f);
        yield return Yielders.EndOfFrame;
    }

    public IEnumerator FlyToTargetOneSide(Vector3 target, bool rotate = true)
    {
        Vector3 start = this.gameObject.transform.position;
        Vector3 end = target;

        float length = (end - start).magnitude;

        Vector3 up = (end - start).normalized * length / 4;
        Vector3 right = Quaternion.AngleAxis(270, Vector3.forward) * up;
        Vector3 left = Quaternion.AngleAxis(90, Vector3.forward) * up;
        Vector3 v1 = Vector3.zero;
        // Objects right of x = 0 bulge toward the path's left-hand perpendicular and the rest
        // toward its right, by 1.5 to 2 times a quarter of the distance.
        if (this.transform.position.x > 0)
        {
            v1 = start + up + left * Random.Range(1.5f, 2.0f);
        }
        else
        {
            v1 = start + up + right * Random.Range(1.5f, 2.0f);
        }
        Vector3 v2 = (v1 + end) / 2;
        Vector3[] nextPos = new Vector3[7] { start, start, v1, v2, v2, end, end };
        if (rotate)
        {
            LeanTween.rotateAroundLocal(gameObject, Vector3.forward, 360, 1);
        }
        LeanTween.scale(gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.2f);
        LeanTween.moveSpline(gameObject, nextPos, 1.0f).setEase(LeanTweenType.linear);


        yield return Yielders.Get(1.0f);
        yield return Yielders.EndOfFrame;
    }

    public IEnumerator FlyToBottle(Vector3 target, float time)
    {
        Vector3 start = this.gameObject.transform.position;
        Vector3 end = target;

        float length = (end - start).magnitude;

        Vector3 up = (end - start).normalized * length / 4;
        Vector3 right = Quaternion.AngleAxis(270, Vector3.forward) * up;
        // Always bends toward the right-hand perpendicular, by 1.0 to 1.5 times a quarter of the
        // distance; time sets the rotation, move and wait but not the 0.2-second shrink.
        Vector3 v1 = start + up + right * Random.Range(1.0f, 1.5f);
        Vector3 v2 = (v1 + end)/2;
        Vector3[] nextPos = new Vector3[6] { start, start, v1, v2, end, end };
        LeanTween.rotateAroundLocal(gameObject, Vector3.forward, 360, time);
        LeanTween.scale(gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.2f);
        LeanTween.moveSpline(gameObject, nextPos, time).setEase(LeanTweenType.easeInQuad);


        yield return Yielders.Get(time);
        yield return Yielders.EndOfFrame;
    }

	// Update is called once per frame
	void Update () 
	{
	
    }
}
