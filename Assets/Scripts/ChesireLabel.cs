/*
 * Shows a number on a ScoreText. Start shifts it by -0.1 on z, and while forced repositioning is
 * on, Update pins its local position to (0.3, -0.3, -0.1) every frame.
 */
using UnityEngine;

public class ChesireLabel : MonoBehaviour 
{
    public ScoreText m_ScoreText;
    bool m_ForceReposition = false;

	// Use this for initialization
	void Start () 
    {
        m_ScoreText.transform.position = m_ScoreText.transform.position + new Vector3(0, 0, -0.1f);
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_ForceReposition)
        {
            m_ScoreText.transform.localPosition = new Vector3(0.3f, -0.3f, -0.1f);
        }
	}

	public void SetTurnLeft(int num)
	{
		m_ScoreText.SetScore(num);
	}

    public void SetForceReposition(bool value)
    {
        m_ForceReposition = value;
    }
}
