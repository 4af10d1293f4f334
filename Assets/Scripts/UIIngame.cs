/*
 * Runs the in-game HUD. Awake registers this object on GameManager and listens for the
 * OnWatchSuccess event, and OnDestroy undoes both. The HUD relays booster taps to the board and
 * keeps booster counts in step with GameManager. It plays the level intro coroutine, which ends in
 * either a tutorial or Board.StartPlay. It also runs the continue offer, paid by coins or by a
 * reward video. A single flag, m_IsWaitingAds, ties a started video to the OnWatchSuccess callback
 * so that only that video grants a continue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIIngame : MonoBehaviour {

	public UIPopup m_UIPanelSetting;
	public UIPopup m_UIBuyBooster;

	public UIBooster[] m_Boosters;

	public UIPopup m_UIRebuy;

	public Text		m_LevelDescriptionText;
	public UITutorial m_Tutorial;
	
	public UIPopup m_UILevelInfo;
	public UIPopup m_UIShopPopup;

	public UIMessageBox m_MessageBox;

	// Use this for initialization
	void Awake () {

		// Update opens the settings panel on Escape only while this shared static count is zero,
		// so each new HUD starts it again from zero.
		UIPopup.m_PopupCount = 0;

		GameManager.Instance.UIIngameInstance = this;

		EventManager.StartListening("OnWatchSuccess", OnWatchSuccess );
	}

	void Start()
	{
		RefreshBoost();
		SoundManager.Instance.PlayInGameBG();

		SoundManager.Instance.FadeFromProgMapToGame();
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape) && !m_UIPanelSetting.gameObject.activeInHierarchy && UIPopup.m_PopupCount == 0)
		{
			OnSetting();
		}
	}

	public void OnSetting()
	{
		SoundManager.Instance.PlayButtonClick();
		m_UIPanelSetting.Show();
	}

	/// <summary>
	/// Booster ids are 1-based: id 2 maps to m_Boosters[1]. Taps are ignored while the board is
	/// locked in a move. Tapping the selected booster deselects it and clears the board's choice.
	/// Any other tap first deselects all four boosters. It then selects the tapped one if stock
	/// remains, or opens the buy panel for that id.
	/// </summary>
	public void OnBoosterSelect(int id)
	{
		if ( GameManager.Instance.BoardInstance.IsBoardLockedDuringMove  )
			return;

		if (m_Boosters[id-1].IsSelected )
		{
			m_Boosters[id-1].OnDeSelect();
			GameManager.Instance.BoardInstance.ClearBoostSelect();
		}
		else
		{
			// Clear all booster
			for ( int i = 0; i < 4; i++ )
				m_Boosters[i].OnDeSelect();

			if (GameManager.Instance.GetBoostLeft(id) > 0)
			{
				GameManager.Instance.BoardInstance.OnBoosterSelecte(id);
				m_Boosters[id-1].OnSelect();
			}
			else
			{
				m_UIBuyBooster.Show();
				m_UIBuyBooster.GetComponent<UIPanelBooster>().SetBoostID( 0, id );
			}
		}
	}

	public void RefreshBoost()
	{
		// Slot i shows the count for booster id i+1, which matches the 1-based ids used in
		// OnBoosterSelect.
		for ( int i = 0; i < m_Boosters.Length; i++ )
			m_Boosters[i].SetBoosterLeft( GameManager.Instance.GetBoostLeft(i+1) );
	}

	public void DeSelectBoost()
	{
		for ( int i = 0; i < 4; i++ )
			m_Boosters[i].OnDeSelect();
	}

	/// <summary>
	/// Waits 1.3 s, then sets the description from the mission mode. A mode with no case leaves the
	/// previous text. The text's parent is shown for 1 s before the tutorial check.
	/// </summary>
	public IEnumerator coShowLevelDescription()
	{
		yield return Yielders.Get(1.3f);

		switch (GameManager.Instance.MissionMgrInstance.GetMode())
		{
			case (int)LevelTargetType.ORDER:
			m_LevelDescriptionText.text = "Fulfill all orders!!";
			break;

			case (int)LevelTargetType.ICE_CREAM:
			m_LevelDescriptionText.text = "Find all the ice cream!!";
			break;

			case (int)LevelTargetType.COOKIE:
			m_LevelDescriptionText.text = "Crack all cookies!!";
			break;

			case (int)LevelTargetType.BOSS:
			m_LevelDescriptionText.text = "Feed the Big Dog!!";
			break;

			// Chicken Level
			case (int)LevelTargetType.CHICKEN_RUN:
			m_LevelDescriptionText.text = GlobalConfig.EVENT_MODE_DESCRIPTION;
			break;
		}

		m_LevelDescriptionText.transform.parent.gameObject.SetActive(true);
		yield return Yielders.Get(1f);

		// The checks run in order, and the first match shows a tutorial instead of starting play.
		// Non-event levels 1 to 4 each have a tutorial id. Event level 1 shows its tutorial once,
		// guarded by the ShowEventTutorial pref. The boost-unlock level shows its tutorial until
		// GameManager marks it seen. Only when no check matches does the board start play here.
		if (GameManager.Instance.BoardInstance.CurrentLevel == 1 &&  !Refrigerator.Instance.IsEvent )
			m_Tutorial.ShowTutorial(11);

		else if ( GameManager.Instance.BoardInstance.CurrentLevel == 1 &&  Refrigerator.Instance.IsEvent && PlayerPrefs.GetInt("ShowEventTutorial", 0) == 0 )
		{
			m_Tutorial.ShowTutorial("Event1");
			PlayerPrefs.SetInt("ShowEventTutorial", 1);

		}
		
		else if (GameManager.Instance.BoardInstance.CurrentLevel == 2 &&  !Refrigerator.Instance.IsEvent )
			m_Tutorial.ShowTutorial(21);

		else if (GameManager.Instance.BoardInstance.CurrentLevel == 3 &&  !Refrigerator.Instance.IsEvent )
			m_Tutorial.ShowTutorial(31);
		
		else if (GameManager.Instance.BoardInstance.CurrentLevel == 4 &&  !Refrigerator.Instance.IsEvent )
			m_Tutorial.ShowTutorial(41);

		else if (GameManager.Instance.BoardInstance.CurrentLevel == GlobalConfig.LEVEL_UNLOCK_BOOST && !GameManager.Instance.IsBoostUnlockedTutorial())
		{
			m_Tutorial.ShowTutorial(71);
			GameManager.Instance.UnLockBoostTutorial();
		}
		
		else
			GameManager.Instance.BoardInstance.StartPlay();
	}

	public void ShowTutorial32()
	{
		m_Tutorial.ShowTutorial(32);
	}

	public void AskForRebuy()
	{
		m_UIRebuy.GetComponent<UIContinue>().Show();
	}

	/// <summary>
	/// The continue costs GlobalConfig.CONTINUE coins. With fewer coins the shop opens and the
	/// rebuy popup stays up, so the player can retry after buying.
	/// </summary>
	public void OnRebuy()
	{
		if (GameManager.Instance.GetCoin() >= GlobalConfig.CONTINUE)
		{
			m_UIRebuy.Hide();
			GameManager.Instance.BoardInstance.OnRebuyConfirmed(true);
			GameManager.Instance.UseCoin( GlobalConfig.CONTINUE );
		}
		else
		{
			m_UIShopPopup.Show();
		}
	}

	public void OnDontRebuy()
	{
		m_UIRebuy.Hide();
		GameManager.Instance.BoardInstance.OnRebuyConfirmed(false);
	}

	public bool IsTutorialOn()
	{
		return m_Tutorial.IsOn();
	}

	public void ShowLevelInfo()
	{
		m_UILevelInfo.Show();
		m_UILevelInfo.GetComponent<UILevelInfo>().SetLevelInfo(Refrigerator.Instance.LevelToPlay, Refrigerator.Instance.IsEvent);
	}


	public void ShowTutorial43()
	{
		m_Tutorial.ShowTutorial(43);
	}

	/// <summary>
	/// Removes the listener added in Awake and clears the GameManager reference, so nothing calls
	/// into a destroyed HUD.
	/// </summary>
	public void OnDestroy()
	{
		EventManager.StopListening("OnWatchSuccess", OnWatchSuccess);
		GameManager.Instance.UIIngameInstance = null;
	}

	/// <summary>
	/// Set only when this HUD starts a reward video. OnWatchSuccess is a named global event, so
	/// this flag makes the HUD act only on its own request.
	/// </summary>
	bool m_IsWaitingAds = false;
	public void OnWatchToContinue()
	{
		SoundManager.Instance.PlayButtonClick();
		// The video's completion callback only raises the event. The continue itself happens in
		// OnWatchSuccess.
		if (AdsManager.Instance.IsReadyToShowRewardVideo() )
		{
			AdsManager.Instance.ShowRewardVideo(delegate()
			{
				EventManager.TriggerEvent("OnWatchSuccess");
			}, null);

			GameManager.Instance.endGameCount = -1;
			m_IsWaitingAds = true;
		}
		else
		{
			m_MessageBox.Show( "Sorry, there is no video avaiable at the moment." );
		}
	
	}

	/// <summary>
	/// Grants the continue without charging coins, unlike OnRebuy. It then clears the flag so a
	/// repeated event does nothing.
	/// </summary>
	public void OnWatchSuccess()
	{
		if (m_IsWaitingAds)
		{
			m_UIRebuy.Hide();
			GameManager.Instance.BoardInstance.OnRebuyConfirmed(true);
			m_IsWaitingAds = false;
		}
	}

	public void ShowTutorial75()
	{
		m_Tutorial.ShowTutorial(75);
	}
}
