/*
 * Drives a timed radial force around a point: it pulls moveable tiles toward its position, pauses,
 * pushes them outward, then finishes. Update advances the phase using frame time. ApplyForceToTile
 * is called once per tile and moves that tile by an amount that depends on the current phase.
 */
using UnityEngine;

public class Force
{
    /// <summary>
    /// Phases run PULL, WAIT, PUSH, COMPLETE, which is not the declaration order; tiles move only
    /// during PULL and PUSH.
    /// </summary>
    public enum ForceState
    {
        PULL,
        PUSH,
        WAIT,
        COMPLETE
    }

    public int row;
    public int col;
    public Vector3 position;
    public float size;
    public float radius;
    public ForceState state;
    /// <summary>
    /// Seconds left in each phase; Update only decreases the timer of the active phase.
    /// </summary>
    public float pullTime = 0.1f;
    public float pushTime = 0.1f;
    public float waitTime = 0.01f;

    public Force(int _col, int _row, Vector3 _position, float _size, float _radius)
    {
        row = _row;
        col = _col;
        size = _size;
        radius = _radius;
        position = _position;
        state = ForceState.PULL;
    }

    /// <summary>
    /// Time that overshoots the end of a phase is not carried into the next phase.
    /// </summary>
    public void Update()
    {
        if (state == ForceState.PULL)
        {
            pullTime -= Time.deltaTime;
            if (pullTime <= 0)
            {
                state = ForceState.WAIT;
            }
        }
        else if (state == ForceState.PUSH)
        {
            pushTime -= Time.deltaTime;
            if (pushTime <= 0)
            {
                state = ForceState.COMPLETE;
            }
        }
        else if (state == ForceState.WAIT)
        {
            waitTime -= Time.deltaTime;
            if (waitTime <= 0)
            {
                state = ForceState.PUSH;
            }
        }
    }

    public void ApplyForceToTile(Tile tile)
    {
        // A tile exactly at the centre has no direction to move in, so it stays where it is.
        if (!tile.IsMoveable() || (tile.transform.position - position).sqrMagnitude == 0f)
        {
            return;
        }
        if (state == ForceState.PULL)
        {
            Vector3 direction = position - tile.transform.position;
            float distance = direction.magnitude;
            direction = direction.normalized;
            // Step size falls off as 1/distance, so nearer tiles move faster.
            tile.transform.position += direction * size * Time.deltaTime * 0.8f / distance;
        }
        else if (state == ForceState.PUSH)
        {
            Vector3 direction = tile.transform.position - position;
            float distance = direction.magnitude;
            direction = direction.normalized;
            // Pushing uses 1.5 where pulling uses 0.8, so at equal distance a push step is about
            // 1.9 times a pull step; for example size 2, distance 0.5 and deltaTime 0.02 give a
            // pull step of 0.064 and a push step of 0.12.
            tile.transform.position += direction * size * Time.deltaTime * 1.5f / distance;
        }
    }

    public bool IsCompleted()
    {
        return state == ForceState.COMPLETE;
    }
}
