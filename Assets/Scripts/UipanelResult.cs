/*
 * Drives the end-of-level result panel. SetResult saves the stars and score on the event or normal
 * track, chosen by Refrigerator.IsEvent, and advances progress when the furthest level is won. It
 * unlocks boosts at configured levels and fills either the win view or the lose view with life
 * slots. The navigation buttons set NextScene on Refrigerator and load LoadingScene. Facebook
 * sharing and inviting span a login, so wait flags record the pending step, and OnFBLogined,
 * subscribed to "FacebookStatusChanged", resumes it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIPanelResult : MonoBehaviour
{
	public StyleText			m_LevelText;
	public Text					m_ScoreText;
	public Text					m_BestScoreText;
	
	public GameObject			m_WinObject;
	public GameObject			m_LoseObject;
	
	public Sprite[]				m_WinSprite;
	public Sprite[]				m_LoseSprite;
	public Image				m_ModeImage;

	public GameObject[]			m_LivesSlot;
	public GameObject 			m_UnlimitedLifeImage;

	public StyleText			m_FacebookText;

	public Image				m_MiniMap;
	public string[]				m_MinimapSprite;

	public UIStarBar			m_StarBar;

	/// <summary>
	/// Set when inviting needs a login first; OnFBLogined then opens the invite popup.
	/// </summary>
	private bool 				m_WaitToInvite = false;
	public UIPopup				m_InvitePopup;

	public Text					m_LostLiveText;

	/// <summary>
	/// Set when sharing needs a login first; after the login, publish permission is requested.
	/// </summary>
	private bool				m_WaitToAskPublishPermission = false;
	/// <summary>
	/// Set while waiting for publish permission; once it is granted, OnFBLogined shares.
	/// </summary>
	private bool				m_WaitToShare = false;

	// Use this for initialization
	void Awake()
	{
		EventManager.StartListening("FacebookStatusChanged", new UnityEngine.Events.UnityAction(OnFBLogined));
	}

	void OnDestroy()
	{
		EventManager.StopListening("FacebookStatusChanged", new UnityEngine.Events.UnityAction(OnFBLogined));
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// mode indexes m_WinSprite and m_LoseSprite, and star is passed to the star bar; the saved and
	/// shown score is read from MissionMgrInstance.
	/// </summary>
	public	void	SetResult(int mode,bool win, int score,int star)
	{
		bool	is_event = Refrigerator.Instance.IsEvent;
		// Taken before any advance: on the event track it is SaveLevelEvent, and on the normal
		// track it is the current level read after the result is saved.
		int	old_level = 0;
		if (is_event)
		{
			old_level = Refrigerator.Instance.SaveLevelEvent;	
			if (win)
			{
				GameManager.Instance.SetLevelResultEvent(GameManager.Instance.BoardInstance.CurrentLevel,GameManager.Instance.MissionMgrInstance.GetStar());
				GameManager.Instance.SetLevelScoreEvent(GameManager.Instance.BoardInstance.CurrentLevel,GameManager.Instance.MissionMgrInstance.GetScore());
			}
		}
		else
		{
			if (win)
			{
				GameManager.Instance.SetLevelResult(GameManager.Instance.BoardInstance.CurrentLevel,GameManager.Instance.MissionMgrInstance.GetStar());
				GameManager.Instance.SetLevelScore(GameManager.Instance.BoardInstance.CurrentLevel,GameManager.Instance.MissionMgrInstance.GetScore());	
			}
			old_level = GameManager.Instance.GetCurrentLevel();
		}


		Refrigerator.Instance.IsLastLevelWin = win;

		// Counts finished games until IsTimeToShowAds resets it below.
		GameManager.Instance.endGameCount++;

		// The same zero-move condition keeps the first empty life slot unbroken in the lose view.
		if(GameManager.Instance.BoardInstance.GetCurrentMove() == 0)
		{
			GameManager.Instance.AddLives();
		}
		
		if (is_event)
		{
			m_LevelText.SetText("Level " + GameManager.Instance.BoardInstance.GetCurrentLevel().ToString());
		}
		else
		{
			m_LevelText.SetText("Level " + GameManager.Instance.BoardInstance.GetCurrentLevel().ToString());
		}
		
		if (win)
		{
			EventManager.TriggerEvent("LevelUp");
			
			ShowWin();
			int	level = GameManager.Instance.BoardInstance.CurrentLevel;
			// Only winning the furthest level moves progress on. Example: with the current level
			// at 12, winning 12 sets 13, while winning 5 changes nothing.
			if (level ==  old_level)
			{
				if (is_event)
				{
					GameManager.Instance.SetCurrentLevelEvent(level +1);
				}
				else
				{
					GameManager.Instance.SetCurrentLevel(level+1);
				}
				Refrigerator.Instance.HaveNewLevel = true;	
				
				if (!is_event)
				{	
					// Checked after advancing, so the unlock fires on winning the level just
					// before the configured one, and only on the normal track.
					if(GameManager.Instance.GetCurrentLevel() == GlobalConfig.LEVEL_UNLOCK_BOOST)
					{
						// Unlocking grants one each of boosts 1 to 4; the start boost unlock below
						// grants one each of 1 to 3.
						GameManager.Instance.UnLockBoost();
						GameManager.Instance.AddBoost(1,1);
						GameManager.Instance.AddBoost(2,1);
						GameManager.Instance.AddBoost(3,1);
						GameManager.Instance.AddBoost(4,1);
					}
				
					if(GameManager.Instance.GetCurrentLevel() == GlobalConfig.LEVEL_UNLOCK_STARTBOOST)
					{
						GameManager.Instance.UnLockStartBoost();
						GameManager.Instance.AddStartBoost(1,1);
						GameManager.Instance.AddStartBoost(2,1);				
						GameManager.Instance.AddStartBoost(3,1);				
					}		
				}
			}
			
			m_ModeImage.sprite = m_WinSprite[mode];
			m_ScoreText.text = "Your score: " + GameManager.Instance.MissionMgrInstance.GetScore().ToString();
			if (is_event)
			{
				m_BestScoreText.text = "Your best score: " + GameManager.Instance.GetLevelScoreEvent(GameManager.Instance.BoardInstance.GetCurrentLevel());
			}
			else
			{
				m_BestScoreText.text = "Your best score: " + GameManager.Instance.GetLevelScore(GameManager.Instance.BoardInstance.GetCurrentLevel());
			}
			m_StarBar.PlayEffect(star);				
		}
		else
		{
			if (is_event)
			{
				// In event mode OnReplay returns to the event map, so the replay button is
				// relabelled to match.
				transform.Find("Lose/ButtonReplay/StyleText").GetComponent<StyleText>().SetText("Home");
			}
			ShowLose();
			
			m_ModeImage.sprite = m_LoseSprite[mode];

			// Marks the first slot whose index is at or past the life count; only that slot plays
			// the break animation. Example: with 5 slots and 3 lives, slots 0 to 2 are whole, slot
			// 3 breaks, and slot 4 shows with its LiveImage hidden.
			bool	first_empty_life = true;
			if (!GameManager.Instance.IsUnlimitedTime())
			{
				for (int i=0;i<m_LivesSlot.Length;i++)
				{
					if (i < GameManager.Instance.GetLives())
					{
						
						m_LivesSlot[i].gameObject.SetActive(true);
						m_LivesSlot[i].transform.Find("LiveBreak").gameObject.SetActive(false);
					}
					else if (first_empty_life)
					{
						if (GameManager.Instance.BoardInstance.GetCurrentMove() == 0)
						{
							m_LivesSlot[i].gameObject.SetActive(true);
							m_LivesSlot[i].transform.Find("LiveBreak").gameObject.SetActive(false);
							m_LostLiveText.text = "See you soon!!!";
						}
						else
						{
							m_LivesSlot[i].gameObject.SetActive(true);
							// The break animation is delayed by coPlayLiveBreak so the slot is
							// visible before it plays.
							StartCoroutine(coPlayLiveBreak(m_LivesSlot[i]));
						}
						
						first_empty_life = false;
					}
					else
					{
						m_LivesSlot[i].gameObject.SetActive(true);
						m_LivesSlot[i].transform.Find("LiveBreak").gameObject.SetActive(false);
						m_LivesSlot[i].transform.Find("LiveImage").gameObject.SetActive(false);
					}
				}
			}
			else
			{
				// With unlimited time every slot is shown whole and the unlimited image is turned
				// on.
				for (int i=0;i<m_LivesSlot.Length;i++)
				{
					m_LivesSlot[i].gameObject.SetActive(true);
					m_LivesSlot[i].transform.Find("LiveBreak").gameObject.SetActive(false);

					m_UnlimitedLifeImage.gameObject.SetActive(true);
				}
			}
		}
		if(ProfileManager.Instance)
		{

			if(ProfileManager.Instance.IsFacebookLogined())
			{
				m_FacebookText.SetText("Share");
			}
			else
			{
				m_FacebookText.SetText("Share");
			}
		}

		// Showing an ad resets the counter incremented above, and the video starts after a
		// one-second delay.
		if (GameManager.Instance.IsTimeToShowAds())
		{
			GameManager.Instance.DisableFirstAdsOverride();
			GameManager.Instance.endGameCount = 0;

			StartCoroutine(ShowAdsAfterSeconds(1f));
		}
	}

	private	IEnumerator ShowAdsAfterSeconds(float sec)
	{
		yield return Yielders.Get(sec);
		GameManager.Instance.ShowVideoAds();
	}
	
	public	void	OnReplay()
	{
		// Normal play stays in this scene and reopens the level info; event play goes back to the
		// event map through LoadingScene.
		if (!Refrigerator.Instance.IsEvent)
		{
			SoundManager.Instance.PlayButtonClick();
			GetComponent<UIPopup>().Hide();
			GameManager.Instance.UIIngameInstance.ShowLevelInfo();
		}
		else
		{
			SoundManager.Instance.PlayButtonClick();
			
			Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
			Refrigerator.Instance.NextScene = "ProgMapEvent1";

			SceneManager.LoadScene("LoadingScene",LoadSceneMode.Single);
		}
	}

	public void		OnWatchPreboost()
	{
		if (AdsManager.Instance.IsReadyToShowRewardVideo())
		{
			AdsManager.Instance.ShowRewardVideo(OnWatchPreboostCompleted, null);
		}
	}

	/// <summary>
	/// Reward video callback: it turns on a random preboost, saves the camera position, leaves
	/// event mode and queues PlayScene. LoadScene in single mode finishes after this frame, so the
	/// resets below still run.
	/// </summary>
	private void		OnWatchPreboostCompleted()
	{
		GameManager.Instance.IsUsingRandomPreboost = true;
		Refrigerator.Instance.previousCameraPos = Camera.main.transform.position;

		Refrigerator.Instance.IsEvent = false;
		Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
		Refrigerator.Instance.NextScene = "PlayScene";
		SceneManager.LoadScene("LoadingScene",LoadSceneMode.Single);

		for (int kk=0;kk<3;kk++)
		{
			// Clears the three preboost choices so none carries over into the new game.
			Refrigerator.Instance.PreboostSelect[kk] = false;
		}
		if (GameManager.Instance.UIProgMapInstance)
		{
			GameManager.Instance.UIProgMapInstance.IsLockBackButton = true;
		}			
	}

	public	void	OnHome()
	{	
		SoundManager.Instance.PlayButtonClick();

		Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;

		if (Refrigerator.Instance.IsEvent)
			Refrigerator.Instance.NextScene = "ProgMapEvent1";
		else
			Refrigerator.Instance.NextScene = "ProgMap";
		
		SceneManager.LoadScene("LoadingScene",LoadSceneMode.Single);
	}

	/// <summary>
	/// Also called by ShareStory, so a finished share leaves the result screen for the map.
	/// </summary>
	public	void	OnNext()
	{
		SoundManager.Instance.PlayButtonClick();
		
		Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;

		if (Refrigerator.Instance.IsEvent)
			Refrigerator.Instance.NextScene = "ProgMapEvent1";
		else
			Refrigerator.Instance.NextScene = "ProgMap";
		
		SceneManager.LoadScene("LoadingScene",LoadSceneMode.Single);
	}

	public	void	OnFacebook()
	{
		
		SoundManager.Instance.PlayButtonClick();
		// The first share marks free-stuff item 1 by changing its status from 0.
		if (GameManager.Instance.GetFreeStuffStatus(1) == 0)
		{
			GameManager.Instance.SetFreeStuffStatus(1);
		}
		// Three stages: without a login it logs in and waits; without publish permission it
		// requests it and waits; otherwise it shares at once.
		if (!ProfileManager.Instance.IsFacebookLogined())
		{
			m_WaitToAskPublishPermission = true;
			ProfileManager.Instance.LoginFacebook(null);
		}
		else if (!ProfileManager.Instance.HasSharePermission())
		{
			m_WaitToShare = true;
			ProfileManager.Instance.RequestPublishAction();
		}
		else
		{
			ShareStory(GameManager.Instance.BoardInstance.GetCurrentLevel(), GameManager.Instance.BoardInstance.GetCurrentGameMode());
		}
	}

	public	void OnShareFacebookCallback(int responseCode, string responseMessage)
	{
	}

	private	void	ShowWin(){
		m_WinObject.SetActive(true);
		m_LoseObject.SetActive(false);
	}
	
	private	void	ShowLose(){
		m_WinObject.SetActive(false);
		m_LoseObject.SetActive(true);
	}

	IEnumerator	coPlayLiveBreak(GameObject go)
	{
		yield return Yielders.Get(0.5f);
		go.GetComponent<Animator>().Play("LiveBreak");
	}

	public void OnInviteFriend()
	{
		SoundManager.Instance.PlayButtonClick();
		if (!ProfileManager.Instance.IsFacebookLogined())
		{
			ProfileManager.Instance.LoginFacebook(null);
			m_WaitToInvite = true;
		}
		else
		{
			m_InvitePopup.Show();
			m_InvitePopup.GetComponent<UIPanelAsk>().ShowAsInvite();
		}
	}


	/// <summary>
	/// Each status event resumes at most one pending step, in the order invite, then permission
	/// request, then share. A login that was started for sharing asks for permission and then waits
	/// for the next event. The button label is updated every time.
	/// </summary>
	public void	OnFBLogined()
	{
		if (m_WaitToInvite)
		{
			m_WaitToInvite = false;            
			
			m_InvitePopup.Show();
			m_InvitePopup.GetComponent<UIPanelAsk>().ShowAsInvite();
		}
		else if(m_WaitToAskPublishPermission)
		{
			m_WaitToAskPublishPermission = false;
			m_WaitToShare = true;

			ProfileManager.Instance.RequestPublishAction();
			}
		else if(m_WaitToShare && ProfileManager.Instance.HasSharePermission())
		{
			m_WaitToShare = false;
			ShareStory(GameManager.Instance.BoardInstance.GetCurrentLevel(), GameManager.Instance.BoardInstance.GetCurrentGameMode());
		}
		if(ProfileManager.Instance)
		{
			
			if(ProfileManager.Instance.IsFacebookLogined())
			{
				m_FacebookText.SetText("Share");
			}
			else
			{
				m_FacebookText.SetText("Connect");
			}
		}
	}


	/// <summary>
	/// After sharing, the panel leaves through OnNext to the level map.
	/// </summary>
	private void ShareStory(int level, int gamemode)
	{
		ProfileManager.Instance.ShareStory(level, gamemode);
		this.OnNext();
	}
}
