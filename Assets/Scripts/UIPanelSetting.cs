/*
 * Runs the settings popup: it flips the sound and music states kept by GameManager between 0 and 1
 * and shows the matching icons. It shows either the Facebook login button or the logout button,
 * depending on ProfileManager's login state. The listener is built once in Awake, so Start and
 * OnDestroy register and remove the same delegate on "FacebookStatusChanged", which calls Refresh.
 * The home and credit buttons hide this popup before showing the next one.
 */
using UnityEngine;

public class UIPanelSetting : MonoBehaviour {

    public GameObject		m_FacebookLoginButton;
    public GameObject		m_FacebookLogoutButton;
    
    /// <summary>
    /// Kept in a field so that the instance passed to StopListening is the same one that was given
    /// to StartListening.
    /// </summary>
    private UnityEngine.Events.UnityAction m_FacebookStatusListener;
    public UIPopup			m_QuitConfirmPopup;

    /// <summary>
    /// Indexed directly by the 0 or 1 state in RefreshButtonState, so each sprite array needs at
    /// least two entries.
    /// </summary>
    public Sprite[]			m_SoundSprite;
    public Sprite[]			m_MusicSprite;

    public UnityEngine.UI.Image m_SoundImage;
    public UnityEngine.UI.Image m_MusicImage;
    public UIPopup 			m_CreditPopup;
	

    void Awake()
    {
        m_FacebookStatusListener = new UnityEngine.Events.UnityAction(OnFacebookLoginLogout);

    }

    // Use this for initialization
    void Start () {
        Refresh();
        EventManager.StartListening("FacebookStatusChanged", m_FacebookStatusListener);
        RefreshButtonState();
    }

    void OnDestroy()
    {
        EventManager.StopListening("FacebookStatusChanged", m_FacebookStatusListener);
    }

    // Update is called once per frame
    void Update () {
	
	}

    public void OnClose()
    {
        SoundManager.Instance.PlayButtonClick();
        GetComponent<UIPopup>().Hide();
    }

    public void OnSound()
    {
        SoundManager.Instance.PlayButtonClick();
        int soundState = GameManager.Instance.GetSoundState();
        // Example: 1 becomes 0 and 0 becomes 1; the new state is saved before the icon is redrawn
        // from it.
        soundState = 1 - soundState;	//toggle on/off
        GameManager.Instance.SetSoundState(soundState);
        RefreshButtonState();
    }

    public void OnMusic()
	{
		SoundManager.Instance.PlayButtonClick();

        int musicState = GameManager.Instance.GetMusicState();
        musicState = 1 - musicState;	//toggle on/off
        GameManager.Instance.SetMusicState(musicState);
        RefreshButtonState();

        // Raised after the state is saved, so any listener that reads GameManager sees the new
        // music state.
        EventManager.TriggerEvent("MusicChange");
    }

	private	void	RefreshButtonState()
	{		
        int soundState = GameManager.Instance.GetSoundState();
        int musicState = GameManager.Instance.GetMusicState();
        m_MusicImage.sprite = m_MusicSprite[musicState];
        m_SoundImage.sprite = m_SoundSprite[soundState];
    }

    public void OnAbout()
    {
        SoundManager.Instance.PlayButtonClick();
            Application.OpenURL("http://www.studio.example");
    }

    public void OnHelp()
    {	
            Application.OpenURL("http://www.studio.example");
        SoundManager.Instance.PlayButtonClick();
    }

    public void OnFacebookLogin()
    {
        SoundManager.Instance.PlayButtonClick();
        ProfileManager.Instance.LoginFacebook(null);
    }

    public void OnFacebookLogout()
    {
        SoundManager.Instance.PlayButtonClick();
        ProfileManager.Instance.Disconnect();
        // Redraws the buttons right after disconnecting instead of waiting for the status event.
        Refresh();
    }
    public void OnHome()
    {
        SoundManager.Instance.PlayButtonClick();
        GetComponent<UIPopup>().Hide();
        m_QuitConfirmPopup.Show();
    }

    public void OnHomeConfirmed()
    {
        GameManager.Instance.BoardInstance.OnHomeConfirmed();
    }

    public void Refresh()
    {
        bool logined = ProfileManager.Instance.IsFacebookLogined();
        m_FacebookLoginButton.SetActive(!logined);
        m_FacebookLogoutButton.SetActive(logined);
    }

    public void OnFacebookLoginLogout()
    {
        Refresh();
    }

    public void PlayCloseSound()
    {
        SoundManager.Instance.PlayButtonClick();
    }

   public void OnCredit()
    {
        this.GetComponent<UIPopup>().Hide();
        SoundManager.Instance.PlayButtonClick();
        m_CreditPopup.Show();
    }
}
