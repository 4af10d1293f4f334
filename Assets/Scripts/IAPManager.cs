/*
 * Exposes the most recently awakened instance as a static Instance, which is null until some Awake
 * has run.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour
{
    private static IAPManager m_sInstance;

    public static IAPManager Instance
    {
        get
        {
            return m_sInstance;
        }
    }

    void Awake()
    {
        m_sInstance = this;
    }


    // Use this for initialization
    void Start()
    {


    }
}
