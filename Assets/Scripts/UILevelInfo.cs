/*
 * Runs the level-info popup that comes before play. SetLevelInfo fills the level label, the mode
 * icon and description, the player bar, the earned stars and the pre-game boosts. OnPlay writes
 * the chosen level, the event flag and the boost picks to Refrigerator, then loads LoadingScene
 * additively. That scene reads NextScene and PreviousScene from Refrigerator to do the switch.
 * Inviting friends may first need a Facebook login, and in that case the invite popup opens later
 * from the DataSyncComplete event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UILevelInfo : MonoBehaviour
{
	int m_Level;
	public StyleText m_LevelText;

	public Sprite[] m_ModeSprite;
	public Image m_ModeImage;

	public Text m_ModeDesText;

	public RectTransform	m_Root;
	public GameObject 		m_FriendSlotPrefab;

	public UIPlayerBar 		m_PlayerBar;
	public Image			m_MiniMap;
	public string[]			m_MiniMapSpritePath;

	UIStarBar m_StarBar;

	public UIStartBoost[]	m_StartBoosts;
	
	public UIPopup 			m_BuyLifePopup;
	public UIPopup 			m_InvitePopup;

	/// <summary>
	/// Marks an invite that is waiting for login. OnFBLogined uses it up.
	/// </summary>
	private bool m_WaitToInvite = false;

	private bool m_IsEvent = false;
	void Awake()
	{
		m_StarBar = transform.Find("StarBar").GetComponent<UIStarBar>();

		// Paired with StopListening in OnDestroy.
		EventManager.StartListening("DataSyncComplete",  OnFBLogined );

	}

	void OnDestroy()
	{
		EventManager.StopListening("DataSyncComplete", OnFBLogined);
	}

	public void OnClose()
	{
		SoundManager.Instance.PlayButtonClick();
		// Inside PlayScene, closing returns to ProgMap through the loading scene. Anywhere else it
		// just hides the popup.
		if ( SceneManager.GetActiveScene().name.Equals("PlayScene") )
		{
			Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
			Refrigerator.Instance.NextScene = "ProgMap";
			SceneManager.LoadScene( "LoadingScene",  LoadSceneMode.Additive );
		}
		else
		{
			GetComponent<UIPopup>().Hide();
		}
	}

	public void OnPlay()
	{
		Refrigerator.Instance.previousCameraPos = Camera.main.transform.position;
		SoundManager.Instance.PlayButtonClick();


		// With no lives left, the buy-lives popup opens and no scene change starts.
		if ( GameManager.Instance.GetLives() > 0 )
		{
			Refrigerator.Instance.LevelToPlay = m_Level;
			Refrigerator.Instance.IsEvent     = m_IsEvent;
			Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
			Refrigerator.Instance.NextScene = "PlayScene";

			SceneManager.LoadScene( "LoadingScene" , LoadSceneMode.Additive );

			// PreboostSelect[i] mirrors m_StartBoosts[i] by index, and every entry is written so
			// no pick from an earlier level carries over.
			for (int i = 0; i < m_StartBoosts.Length; i++)
			{
				if ( m_StartBoosts[i].IsSelected )
				{
					Refrigerator.Instance.PreboostSelect[i] = true;
				}
				else
				{
					Refrigerator.Instance.PreboostSelect[i] = false;
				}
			}

			// Locks the map's back button, but only when a map HUD is registered.
			if ( GameManager.Instance.UIProgMapInstance )
				GameManager.Instance.UIProgMapInstance.IsLockBackButton = true;
		}
		else
		{
			m_BuyLifePopup.Show();
			m_BuyLifePopup.GetComponent<UIAskForLives>().Refresh();
		}
	}

	/// <summary>
	/// For an event, sprite index 4 is used whatever the level target is. Otherwise the target
	/// type's enum value indexes m_ModeSprite. For an ORDER level with three m_TypeNeed entries,
	/// the description reads "Complete 3 orders!".
	/// </summary>
	public void SetLevelInfo( int level , bool isEvent )
	{
		m_IsEvent = isEvent;
		m_Level = level;
		m_LevelText.SetText("Level " + level );

		LevelInfo currentLevelInfo = LevelInfo.GetLevelInfo( level );

		if (isEvent)
		{
			m_ModeImage.sprite = m_ModeSprite[4];
			m_ModeImage.SetNativeSize();
		}
		else
		{
			m_ModeImage.sprite = m_ModeSprite[(int)currentLevelInfo.m_LevelTarget.m_TargetType];
			m_ModeImage.SetNativeSize();
		}

		if ( !isEvent )
		{
			switch (currentLevelInfo.m_LevelTarget.m_TargetType)
			{
				case LevelTargetType.ORDER:
					m_ModeDesText.text = "Complete " + currentLevelInfo.m_LevelTarget.m_TypeNeed.Count + " orders!";
				break;

				case LevelTargetType.ICE_CREAM:
					m_ModeDesText.text = "Find all the bear!!";
				break;

				case LevelTargetType.COOKIE:
					m_ModeDesText.text = "Crack all the cookies!!";
				break;

				case LevelTargetType.BOSS:
					m_ModeDesText.text = "Defeat the Evil Boss!!";
				break;

				case LevelTargetType.CHICKEN_RUN:
					m_ModeDesText.text = GlobalConfig.EVENT_MODE_DESCRIPTION;
				break;

				default:
				break;
			}
		}
		else
		{
			m_ModeDesText.text = GlobalConfig.EVENT_MODE_DESCRIPTION;
		}
		

		// Player bar
		m_PlayerBar.SetLevel( level , m_IsEvent);

		// Star bar
		if (  isEvent )
			m_StarBar.ShowStar( GameManager.Instance.GetLevelResultEvent(level) );
		else
			m_StarBar.ShowStar( GameManager.Instance.GetLevelResult(level) );

		// Start boost
		for ( int i = 0; i < 3; i++ )
		{
			m_StartBoosts[i].Refresh(true);
		}

	}

	/// <summary>
	/// The id is 1-based. The bought boost is refreshed with false and then clicked.
	/// </summary>
	public void OnStartBoostBought( int id )
	{
		m_StartBoosts[id-1].Refresh(false);
		m_StartBoosts[id-1].OnClick();
	}


	/// <summary>
	/// When not logged in, this starts the login and remembers the intent. The popup then opens in
	/// OnFBLogined once data sync completes.
	/// </summary>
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

	public void OnFBLogined()
	{
		if (m_WaitToInvite)
		{
			m_WaitToInvite = false;
			m_InvitePopup.Show();
			m_InvitePopup.GetComponent<UIPanelAsk>().ShowAsInvite();
		}
	}

	/// <summary>
	/// Picks the return map from Refrigerator.IsEvent, not from this popup's m_IsEvent.
	/// </summary>
	public void OnCancelReplay()
	{
		Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
		if ( Refrigerator.Instance.IsEvent )
			Refrigerator.Instance.NextScene = "ProgMapEvent1";
		else
			Refrigerator.Instance.NextScene = "ProgMap";
			
		SceneManager.LoadScene( "LoadingScene", LoadSceneMode.Additive );
	}


}
