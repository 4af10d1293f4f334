/*
 * Plays the character-appear sound on start, and hides the renderer until the end of the frame
 * each time the object starts or is re-enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Alice : MonoBehaviour {

    private Renderer m_Renderer;

	// Use this for initialization
	void Start () 
    {
        SoundManager.Instance.PlayCharacterAppear();

        m_Renderer = GetComponent<Renderer>();
        StartCoroutine(AvoidGlitching());
    }

    void OnEnable()
    {
        StartCoroutine(AvoidGlitching());
    }

    IEnumerator AvoidGlitching()
    {
		// OnEnable runs before Start, so the renderer may not be cached yet on the first call.
		if (m_Renderer == null)
		{
			m_Renderer = GetComponent <Renderer>();
		}

        m_Renderer.enabled = false;
        yield return Yielders.EndOfFrame;
        m_Renderer.enabled = true;
    }
}
