/*
 * Shows a score that counts up smoothly each frame toward the value passed to SetScore.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScoreText : MonoBehaviour
{
  private float m_CurrentDisplay;
  private float m_Target;
  
  private Text m_Text;

	// Use this for initialization
	private  void Start () {
	  m_CurrentDisplay = 0;
	  m_Target = 0;
	  m_Text = GetComponent<Text>();
	  m_Text.text = m_CurrentDisplay.ToString();
	}
	
	// Update is called once per frame
	void Update () {
		  if (!Mathf.Approximately(m_CurrentDisplay, m_Target)) {
          // At 60 fps the factor is about 0.17, so each frame closes roughly a sixth of the gap.
          m_CurrentDisplay = Mathf.Lerp (m_CurrentDisplay, m_Target, Time.deltaTime * 10.0f);
          m_Text.text = Mathf.RoundToInt (m_CurrentDisplay).ToString ();
      }
	}

  public void SetScore(int score)
  {
    m_Target = score;
  }
}
