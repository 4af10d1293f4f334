using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number shown on the board (a score popup, a spawner id, a Cheshire counter).
/// </summary>
public class ScoreText : MonoBehaviour
{
    public Text m_Text;

    public void SetScore(int score)
    {
        m_Text.text = score.ToString();
    }
}
