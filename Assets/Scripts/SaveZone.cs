using UnityEngine;

/// <summary>
/// A board cell from which a fairy or the Cheshire cat leaves the board.
/// </summary>
public class SaveZone : MonoBehaviour
{
    BoardPosition m_Pos;

    public BoardPosition Position
    {
        get { return m_Pos; }
        set { m_Pos = value; }
    }
}
