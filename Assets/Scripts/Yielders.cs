/*
 * Caches Unity's yield instructions so coroutines can wait without creating a new object each
 * time. One end-of-frame and one fixed-update instance are shared by all callers, and timed waits
 * are cached per duration.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Yielders {
    static Dictionary<float, WaitForSeconds> _timeInterval = new Dictionary<float, WaitForSeconds>(100);
    static WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();
    static WaitForFixedUpdate _fixedUpdate = new WaitForFixedUpdate();

    public static WaitForEndOfFrame EndOfFrame
    {
        get
        {
            return _endOfFrame;
        }
    }

    public static WaitForFixedUpdate FixedUpdate
    {
        get
        {
            return _fixedUpdate;
        }
    }

    /// <summary>
    /// One WaitForSeconds is stored for each distinct float, and every later call with that value
    /// gets the same instance. Keys must match exactly, so 0.5f and 0.50001f make two entries, and
    /// entries are never removed.
    /// </summary>
    public static WaitForSeconds Get(float seconds)
    {
        if (!_timeInterval.ContainsKey(seconds))
        {
            _timeInterval.Add(seconds, new WaitForSeconds(seconds));
        }
        return _timeInterval[seconds];
    }

    public static WaitForSeconds ExplosionStep = new WaitForSeconds(0.05f);
}
