/*
 * Handles the review prompt shown before a level starts. Show remembers the level. Every answer
 * hides the popup: Yes records status 1 and No records status 2, while Later records nothing. Yes
 * also opens the store review page on iOS or Android. All three answers then go on to that level
 * on the progress map.
 */
using UnityEngine;

public class UIAskForReview : MonoBehaviour
{
	private int m_PendingLevel;
	
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	public void OnYes()
	{
		
		GameManager.Instance.SetReviewStatus(1);
		
		SoundManager.Instance.PlayButtonClick();
		
		this.GetComponent<UIPopup>().Hide ();
		
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL(GlobalConfig.IOS_REVIEW_LINK);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL(GlobalConfig.ANDROID_REVIEW_LINK);
		}
		
		GameManager.Instance.UIProgMapInstance.OnLevelSelect(m_PendingLevel, false);
	}
	
	public void OnNo()
	{
		GameManager.Instance.SetReviewStatus(2);
		
		SoundManager.Instance.PlayButtonClick();
		
		this.GetComponent<UIPopup>().Hide ();
		
		
		GameManager.Instance.UIProgMapInstance.OnLevelSelect(m_PendingLevel, false);
	}
	
	public void OnLater()
	{
		SoundManager.Instance.PlayButtonClick();
		this.GetComponent<UIPopup>().Hide ();
		
		GameManager.Instance.UIProgMapInstance.OnLevelSelect(m_PendingLevel, false);
	}
	
	public void Show(int level)
	{
		this.GetComponent<UIPopup>().Show ();
		m_PendingLevel = level;
	}
}
