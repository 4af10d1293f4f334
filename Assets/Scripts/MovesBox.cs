/*
 * Shows the remaining move count as text in a UI Text label.
 */
using UnityEngine;
using UnityEngine.UI;


public class MovesBox : MonoBehaviour
{

    public Text m_MoveText;

    void Awake()
    {
        // Registers itself in SharedReference so other code can update it.
        SharedReference.movesBox = this;
    }

    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {
    
    }
    
    public void SetMove(int move)
    {
        m_MoveText.text = move.ToString();
    }

    /// <summary>
    /// Bonus star effects start from the move label's world position.
    /// </summary>
    public Vector3 GetBonusStarStartPosition()
    {
        return m_MoveText.transform.position;
    }
}
