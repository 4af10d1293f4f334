/*
 * Polls GameManager every frame and shows either the unlimited-lives timer or the life count with
 * the time to the next life.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILivesBar : MonoBehaviour {

	public Text		m_UITextTimer;
	public Text		m_UITextLives;

	public GameObject 	m_UnlimitedLife;

	public Button 	m_ButtonAdd;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		if (GameManager.Instance.IsUnlimitedTime() )
		{
			m_UnlimitedLife.SetActive(true);
			m_UITextLives.gameObject.SetActive(false);
			string unlimitedTime = GameManager.Instance.GetUnlimitedTimeRemainingTime();

			m_UITextTimer.text = unlimitedTime;
		}
		else
		{
			m_UnlimitedLife.SetActive(false);
			m_UITextLives.gameObject.SetActive(true);
			string currentLives = GameManager.Instance.GetCurrentLives();
			string timeToNextLife = GameManager.Instance.GetTimeToNextLive();

			// Writes text only when the string changed, to avoid needless UI rebuilds.
			if (currentLives != m_UITextLives.text)
				m_UITextLives.text =  currentLives;
			if (timeToNextLife != m_UITextTimer.text)
				m_UITextTimer.text =  timeToNextLife;

			// The add-lives button hides only when the timer string is exactly "FULL".
			if ( string.Compare( timeToNextLife, "FULL" ) == 0 )
				m_ButtonAdd.gameObject.SetActive(false);
			else
				m_ButtonAdd.gameObject.SetActive(true);
		}
		
	}
}
