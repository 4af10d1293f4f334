// Shared by the service stand-ins (Unity IAP, the ad network, Facebook): a hidden runner that calls
// an action on a later frame, as a service's callbacks come.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class LaterRunner : MonoBehaviour
{
    static LaterRunner s_Instance;
    readonly List<Action> m_Due = new List<Action>();
    readonly List<Action> m_Waiting = new List<Action>();

    internal static void Later(Action action)
    {
        if (s_Instance == null)
        {
            GameObject go = new GameObject("~Services");
            DontDestroyOnLoad(go);
            s_Instance = go.AddComponent<LaterRunner>();
        }
        s_Instance.m_Waiting.Add(action);
    }

    void Update()
    {
        List<Action> due = new List<Action>(m_Due);
        m_Due.Clear();
        foreach (Action a in due)
            a();
        m_Due.AddRange(m_Waiting);
        m_Waiting.Clear();
    }
}
