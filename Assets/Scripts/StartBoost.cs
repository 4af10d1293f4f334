/*
 * Board marker for a start booster. SetType records the type and direction and shows the matching
 * sprite. For types 1 and 3 it also shows one of four direction arrows and works out a second
 * board cell next to Position.
 */
using UnityEngine;

public class StartBoost : MonoBehaviour
{
    BoardPosition m_Pos;
    BoardPosition m_Pos2;

    int m_Type;
    int m_Direction;

    public Sprite[] m_SpriteList;
    public SpriteRenderer m_Image;
    public SpriteRenderer[] m_DirectionImage;

    public int Type
    {
        get { return m_Type; }
        set { m_Type = value; }
    }

    public int Direction
    {
        get { return m_Direction; }
        set { m_Direction = value; }
    }

    public BoardPosition Position
    {
        get { return m_Pos; }
        set { m_Pos = value; }
    }

    public BoardPosition Position2
    {
        get { return m_Pos2; }
        set { m_Pos2 = value; }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetType(int type, int direction)
    {
        m_Type = type;
        m_Direction = direction;
        // Types are 1-based, so type 1 uses m_SpriteList[0].
        m_Image.sprite = m_SpriteList[type-1];

        // All four arrows are hidden first so that only the new direction shows.
        for (int i = 0; i < 4; i++)
        {
            m_DirectionImage[i].gameObject.SetActive(false);
        }

        if (type == 1 || type == 3)
        {
            m_DirectionImage[direction].gameObject.SetActive(true);

            // Position must be set before SetType is called. For other types, m_Pos2 keeps its
            // earlier value.
            m_Pos2 = m_Pos;

            // Directions 0 and 2 step the column by -1 and +1, and 1 and 3 step the row by -1 and
            // +1. m_Pos (4,2) with direction 2 gives (4,3).
            switch(direction)
            {
                case 0:
                    m_Pos2 = BoardPosition.GetBoardPosition(m_Pos2.row, m_Pos2.col - 1);
                    break;
                case 1:
                    m_Pos2 = BoardPosition.GetBoardPosition(m_Pos2.row-1, m_Pos2.col);
                    break;
                case 2:
                    m_Pos2 = BoardPosition.GetBoardPosition(m_Pos2.row, m_Pos2.col + 1);
                    break;
                case 3:
                    m_Pos2 = BoardPosition.GetBoardPosition(m_Pos2.row+1, m_Pos2.col);
                    break;
                default:
                    break;
            }
        }
    }
}
