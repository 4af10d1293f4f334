/*
 * Board spawner data holder with a position, an ID and a visibility flag; SetID also shows the ID
 * through ScoreText.
 */
using UnityEngine;

public class Spawner : MonoBehaviour {

    BoardPosition   m_Pos;

    int             m_ID;

    public ScoreText m_ScoreText;

    bool            m_Visible = true;




    public bool Visible
    { get { return m_Visible; } set { m_Visible = value; } }

    public int ID
    {
        get
        {
            return m_ID;
        }
        set
        {
            m_ID = value;
        }
    }

    public BoardPosition Position
    {
        get
        {
            return m_Pos;
        }
        set
        {
            m_Pos = value;
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Unlike the ID setter, this also pushes the value to m_ScoreText, which must be assigned.
    /// </summary>
    public void SetID(int id)
    {
        m_ID = id;

            m_ScoreText.SetScore(id);
    }
}
