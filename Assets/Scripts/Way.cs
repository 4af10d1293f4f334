/*
 * Stores a gate's ID, direction and visibility on the board, and sets its animation, rotation,
 * score label and image to match in SetID.
 */
using UnityEngine;

public class Way : MonoBehaviour {
    /// <summary>
    /// Position is set from outside and not read by this class.
    /// </summary>
    BoardPosition m_Pos;

    int m_ID;
    bool m_IsOut = false;

    public Sprite[] m_SpriteList;
    public ScoreText m_ScoreText;
    public Animator m_Animator;

    bool m_Visible = true;

    public bool Visible
    {
        get
        {
            return m_Visible;
        }
    }

    public int ID
    {
        get
        {
            return m_ID;
        }
    }

    public bool IsOut
    {
        get
        {
            return m_IsOut;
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

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetID(int id, bool isout, bool visible)
    {
        m_ID = id;

        // An out gate plays "gate_in" at no rotation. Any other gate plays "gate_out" turned 180
        // degrees.
        if (isout)
        {
            m_Animator.Play("gate_in");
            transform.localRotation = Quaternion.Euler(0, 0, 0);

        }
        else
        {
            m_Animator.Play("gate_out");
            transform.localRotation = Quaternion.Euler(0, 0, 180);
        }

        m_IsOut = isout;

        // The score text shows the gate's ID, not a score.
        m_ScoreText.SetScore(id);

        // Only the child named "Image" is hidden, so the animator and score text keep running on a
        // gate that is not visible.
        if(visible)
        {
            transform.Find("Image").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Image").gameObject.SetActive(false);
        }

        m_Visible = visible;

    }
}
