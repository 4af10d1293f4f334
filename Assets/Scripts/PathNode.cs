/*
 * Holds one path point: its position, an integer delay and a shadow flag.
 */
using UnityEngine;

public class PathNode
{
	public PathNode (Vector3 pos, int _delay, bool shadow) 
	{
		position = pos;
		delay = _delay;
		hasShadow = shadow;
	}

	public Vector3 position;
	public int delay;
	public bool hasShadow;
}
