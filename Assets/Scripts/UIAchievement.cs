/*
 * Fills one achievement row from a Quest and lets the player claim its reward. SetQuest must run
 * first, because it stores the quest that OnClaim later marks as claimed. OnClaim saves the change
 * through the quest manager, pays the reward as coins and raises an AchievementChange event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAchievement : MonoBehaviour
{
	public RectTransform m_ImageProgress;
	public Text m_TextProgress;
	public Text m_TextTitle;
	public Text m_TextDescription;
	public GameObject m_ProgressBar;
	public Text m_TextCoin;
	private Quest m_Quest;
	public Button m_ClaimButton;
	public GameObject m_TextCompleted;
	public Image m_TropyImage;
	public Sprite m_TropyCompleted;
	
	public void SetQuest(Quest q)
	{
		m_TextDescription.text = q.GetDescription();
		m_TextTitle.text = q.title;
		m_TextProgress.text = q.collected + "/" + q.targetNumber;
		
		// The ratio is clamped to 0..1 so that collecting more than the target still draws a full
		// bar. For example, 3 of 4 gives 0.75, which is a width of 251.25 out of 335.
		float percentage = Mathf.Clamp((float) q.collected / (float) q.targetNumber, 0, 1f);
		
		
		// With nothing collected, the bar's parent is hidden instead of drawn at zero width.
		if (q.collected > 0) {
			m_ImageProgress.transform.parent.gameObject.SetActive(true);
			m_ImageProgress.sizeDelta = new Vector2(335 * percentage, m_ImageProgress.sizeDelta.y);
		} else {
			m_ImageProgress.transform.parent.gameObject.SetActive(false);
		}
		
		m_Quest = q;
		
		m_TextCoin.text = q.reward.ToString();
		
		if (q.IsCompleted ()) {
			m_TextProgress.gameObject.SetActive(false);
			if (q.claimed) {
				m_TextCompleted.SetActive(true);
				m_ClaimButton.interactable = false;
				m_TropyImage.sprite =m_TropyCompleted;
			} else {
				m_ClaimButton.interactable = true; 
				m_TextCompleted.SetActive(false);
			}
			
		} else {
			m_ClaimButton.interactable = false;
			m_TextCompleted.SetActive(false);
		}
	}
	
	public void OnClaim()
	{
		SoundManager.Instance.PlayButtonClick();
		
		this.m_Quest.claimed = true;
		ProfileManager.Instance.questManager.Save();
		
		this.m_ClaimButton.interactable = false;
		this.m_TextCompleted.SetActive(true);
		GameManager.Instance.AddCoin(m_Quest.reward);
		
		m_TropyImage.sprite =m_TropyCompleted;
		
		EventManager.TriggerEvent("AchievementChange");
		Debug.Log("Claim");
		
		
	}
}
