using UnityEngine;

public class LineEffect : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Sets the start color of the ParticleSystem on this object, so one must be attached.
    /// </summary>
    public void SetColor(Color c)
    {
        GetComponent<ParticleSystem>().startColor = c;
    }
}
