using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plans the device's local notifications. There is no device here: a planned push is kept in
/// m_Scheduled (its kind and when it fires) and logged.
/// </summary>
public class PushMgr
{
    const string DAILY = "Daily";
    const string FREE_SPIN = "FreeSpin";
    const string FULL_LIVES = "FullLives";

    public Dictionary<string, DateTime> m_Scheduled = new Dictionary<string, DateTime>();

    public void ClearAllPush()
    {
        m_Scheduled.Clear();
    }

    public void ScheduleDailyPush()
    {
        Schedule(DAILY, 24 * 60 * 60);
    }

    public void ClearFreeSpinPush()
    {
        m_Scheduled.Remove(FREE_SPIN);
    }

    public void ScheduledFreeSpinPush(int secondsFromNow)
    {
        Schedule(FREE_SPIN, secondsFromNow);
    }

    public void ScheduledFullLivePush(int secondsFromNow)
    {
        Schedule(FULL_LIVES, secondsFromNow);
    }

    public void ClearOldFullLivesPush()
    {
        m_Scheduled.Remove(FULL_LIVES);
    }

    void Schedule(string kind, int secondsFromNow)
    {
        m_Scheduled[kind] = DateTime.Now.AddSeconds(secondsFromNow);
        Debug.Log("Push " + kind + " in " + secondsFromNow + " s");
    }
}
