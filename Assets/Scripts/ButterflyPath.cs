/*
 * Keeps start and end transforms and caches the attached Spline on start.
 */
using UnityEngine;

public class ButterflyPath : MonoBehaviour {

	public Transform m_Start;

	public Transform m_End;

	Spline m_Spline;

	// Use this for initialization
	void Start () 
	{
		m_Spline = GetComponent <Spline>();
	}
}
