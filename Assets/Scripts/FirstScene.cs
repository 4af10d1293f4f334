/*
 * Runs the opening scene: it starts music, caps the frame rate and schedules push notifications,
 * then loads the ProgMap textures and, once they are ready, the ProgMap scene additively. Update
 * drives the loading bar and shows the play button when loading is done. OnPlay either sends a
 * level-1 player straight to the play scene through the loading scene or unloads this scene to
 * reveal the map.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class FirstScene : MonoBehaviour {

	private AsyncOperation task;
	public UILoadingBar m_LoadingBar;
    private float m_StartLoadTime;
    private bool m_LoadDone = false;
    public GameObject m_FacebookButton;
    public GameObject m_PlayButton;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () 
    {
        SoundManager.Instance.PlayOpenSound();
        SoundManager.Instance.PlayMainMenuBG();
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        m_StartLoadTime = Time.time;
		// The scene load starts only in OnLoadProgmapTextureComplete, so task stays null and
		// Update skips the bar until the textures are loaded.
		SpineTextureManager.Instance.LoadProgMapTexture (OnLoadProgmapTextureComplete);
        GameManager.Instance.m_PushMgr.ClearAllPush();
        GameManager.Instance.m_PushMgr.ScheduleDailyPush();
        // A refill notification is planned only below full lives.
        if (GameManager.Instance.GetLives() < GameManager.Instance.m_MaxLIves)
        {
            GameManager.Instance.PlanFullLivesPush();
        }
	}

	private bool m_LoadProgMapTextureDone = false;

	// Update is called once per frame
	void Update () 
    {
		if (task != null) 
		{
            // Unity reports 0.9 when loading has finished but activation has not, so adding 0.1
            // lets that read 100; a progress of 0.45 shows as 55.
            m_LoadingBar.SetProgress((task.progress + 0.1f) * 100) ;
            // The button is shown once, and only when the load has reached 0.9, more than two
            // seconds have passed since Start and the textures are done.
            if (task.progress >= 0.9f && Time.time - m_StartLoadTime > 2.0f && !m_LoadDone && m_LoadProgMapTextureDone)
			{
				m_LoadDone = true;
				ShowButton ();
			}
		}

        if (ProfileManager.Instance.IsFacebookLogined() && Application.platform != RuntimePlatform.WindowsEditor)
            m_FacebookButton.SetActive(false);
	}

	IEnumerator LoadScene()
	{
		task = SceneManager.LoadSceneAsync("ProgMap", LoadSceneMode.Additive );
		task.allowSceneActivation = true;
		yield return task;
	}

	void SwitchScene()
	{
		SceneManager.UnloadScene ("FirstScene");
		GameManager.Instance.UIProgMapInstance.UnlockAfterSeconds (0.5f);
	}

	void ShowButton()
	{
        m_PlayButton.SetActive(true);
		m_LoadingBar.gameObject.SetActive (false);
	}
	public void OnFacebook()
	{
        ProfileManager.Instance.LoginFacebook(null);
	}

	public void OnPlay()
	{
        SoundManager.Instance.PlayButtonClick();

        // On level 1 the map is skipped: the level and scene names go to the loading scene through
        // Refrigerator, and all three preboost selections are cleared.
        if (GameManager.Instance.GetCurrentLevel() == 1)
        {
            SceneManager.UnloadScene("FirstScene");

            GameManager.Instance.UIProgMapInstance.UnlockAfterSeconds(0.5f);

            Refrigerator.Instance.previousCameraPos = Camera.main.transform.position;
            Refrigerator.Instance.LevelToPlay = 1;
            Refrigerator.Instance.IsEvent = false;
            Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
            Refrigerator.Instance.NextScene = "PlayScene";
            SceneManager.LoadScene("LoadingScene", LoadSceneMode.Additive);
            for (int j = 0; j < 3; j++)
                Refrigerator.Instance.PreboostSelect[j] = false;
            if(GameManager.Instance.UIProgMapInstance)
                GameManager.Instance.UIProgMapInstance.IsLockBackButton = true;
        }
        else
        {
            SwitchScene();
        }
	}

	public void OnLoadProgmapTextureComplete()
	{
		Debug.Log("Prog Texture Completed");
		m_LoadProgMapTextureDone = true;
		StartCoroutine(LoadScene());
	}
}
