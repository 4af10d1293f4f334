 /*
  * Runs the level progression map scene, either the main map or the event map (m_IsEventMode).
  * Start saves quests and frees memory. A refresh coroutine then places the player avatar, scrolls
  * the panel to it and updates the world clouds; when a new level was reached the avatar is
  * animated and m_Locked blocks level selection. Button handlers play a click and show popups, and
  * CanShowLevelPopup, m_Locked and GameManager.enterProgMap gate level popups. AddNewWorld,
  * RemoveLastWorld and SetupSpline edit the World/Level hierarchy and the spline built from it.
  */
 using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake also runs in the editor, so GameManager can reach this map while editing; Start returns
/// early there.
/// </summary>
[ExecuteInEditMode]
public class UIProgMap : MonoBehaviour {
    public UIPopup m_PanelSetting;
    public UIPopup m_PanelMessage;
    public GameObject m_PanelLevelInfo;
    public UILivesBar m_UILivesBar;
    public Spline m_SPLine;
    public PlayerAvatar m_PlayerAvatar;
    public UIAskForLives m_UIAskForLives;
    public RectTransform m_ScrollPanel;
    public Transform m_WorldMapTransform;
    public GameObject m_PanelInvite;
    public UIPopup m_PanelDailyQuest;
    public UIPopup m_PanelAchievements;
    public UIPopup m_PanelDailyGift;
    public UIPopup m_PanelShop;
    public UIPopup m_PanelFreeStuff;
    public Image m_NotifIcon;
    public UITutorial m_Tutorial;
    public UIPopup m_UISpinner;
    public UIPopup m_UICredits;
    public UIPopup m_PanelAskReview;
    //Event
    public UIPopup m_PanelEventPopup;
    public UIPopup m_PanelStarterPack;
    /// <summary>
    /// Stored once so the same delegate instance goes to StartListening and StopListening.
    /// </summary>
    UnityAction m_OnDataSync;

    public UIPopup m_PrizePopup;
    public UIPopup m_OzPopup;

    public Button m_ButtonStarterPack;

    /// <summary>
    /// While true, OnLevelSelect ignores every request; the refresh coroutines set it while the
    /// avatar walks to a newly reached level.
    /// </summary>
    bool m_Locked = false;
    public bool m_IsEventMode;
    public Animator m_PrizeBox;

    public bool Lock {
        get { return m_Locked; }
        set { m_Locked = value; }
    }

    public bool IsLockBackButton { get; set; }

    /// <summary>
    /// Managers are created only in play mode. The popup count is reset so OnKeyBack starts this
    /// scene from zero open popups.
    /// </summary>
    void Awake() {
        if (GameManager.Instance) {
            GameManager.Instance.UIProgMapInstance = this; //to access from Editor
        }
        if (Application.isPlaying) {
            GameManager.SelfCreate();
        }
        m_OnDataSync = new UnityAction(OnDataSync);
        UIPopup.ResetPopupCount();
    }


    // Use this for initialization
    void Start () {
        if (!Application.isPlaying) {
            return;
        }
        // Saves quest progress, then forces a garbage collection and unloads assets no longer
        // referenced, before the map refreshes.
        ProfileManager.Instance.questManager.Save();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        // Both refresh paths run as coroutines, so avatar placement continues after Start returns.
        if (m_IsEventMode) {
            StartCoroutine(RefreshEventMode());
        }
        else {
            StartCoroutine(Refresh());
        }
        EventManager.StartListening("DataSyncComplete", m_OnDataSync);
        EventManager.StartListening("AchievementChange", new UnityAction(RefreshNotif));

        if (ProfileManager.Instance) {
            ProfileManager.Instance.UpdateDailyQuest();
        }
        if (ProfileManager.Instance && ProfileManager.Instance.dailyGift.HasNewGift()) {
            m_PanelDailyGift.Show();
            ProfileManager.Instance.dailyGift.Showed();
        }
        RefreshNotif();
        if(Refrigerator.Instance.PreviousScene.Equals("PlayScene")) {
            SoundManager.Instance.FadeFromGameToProgMap();
        }
        if(GameManager.Instance.IsStressTest) {
            StartCoroutine(StressTest());
        }
        IsLockBackButton = false;
        StartCoroutine(coPullRequest());
        // Coming back from PlayScene after losing the level saved as the current event level
        // resets the avatar after two seconds.
        if (m_IsEventMode && Refrigerator.Instance.PreviousScene == "PlayScene" && !Refrigerator.Instance.IsLastLevelWin && Refrigerator.Instance.LevelToPlay == Refrigerator.Instance.SaveLevelEvent) {
            StartCoroutine(coResetEvent());
        }
        if(PlayerPrefs.GetInt("ShowEventPanel", 0) == 0 && m_IsEventMode == false) {
            PlayerPrefs.SetInt("ShowEventPanel", 1);
        } 
        // The starter pack button is checked now and again on every purchase-success event.
        CheckStarterPack();
        EventManager.StartListening("IAPBuySucess", new UnityAction(CheckStarterPack));

    }

    private void CheckStarterPack() {
        if (ProfileManager.Instance.GetLocalProfile().IsBoughtStarterPack()) {
            m_ButtonStarterPack.gameObject.SetActive(false);
        }
        else {
            m_ButtonStarterPack.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Calls CheckRequest once; the 20-second wait is followed by nothing.
    /// </summary>
    IEnumerator coPullRequest() {
        ProfileManager.Instance.CheckRequest();
        yield return Yielders.Get(20f);
    }

    /// <summary>
    /// Three seconds after the map opens, increments StressTestLevel and launches that level
    /// through LoadingScene, so each return to the map plays the next level.
    /// </summary>
    IEnumerator StressTest() {
        yield return Yielders.Get(3f);
        Refrigerator refrigerator = Refrigerator.Instance;
        GameManager gameManager = GameManager.Instance;
        int stressTestLevel = ++gameManager.StressTestLevel;
        refrigerator.LevelToPlay = stressTestLevel;
        Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
        Refrigerator.Instance.NextScene = "PlayScene";
        SceneManager.LoadScene("LoadingScene", LoadSceneMode.Additive);
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Escape) && !IsLockBackButton) {
            OnKeyBack();
        }
    }
    void OnKeyBack() {
        // Escape quits only when UIPopup reports no open popups.
        if (UIPopup.m_PopupCount == 0) {
            OnExit();
        }
    }
    void OnExit() {
        Application.Quit();
    }

    public void OnOpenStarterPack() {
        SoundManager.Instance.PlayButtonClick();
        m_PanelStarterPack.Show();
    }

    public void OnSetting() {
        SoundManager.Instance.PlayButtonClick();
        m_PanelSetting.Show();
        m_PanelSetting.GetComponent<UIPanelSetting>().Refresh();
    }
    public void OnMessage() {
        SoundManager.Instance.PlayButtonClick();
        m_PanelMessage.GetComponent<UIPanelMessage>().Refresh();
        m_PanelMessage.Show();
    }


    public void OnAddLives() {
        SoundManager.Instance.PlayButtonClick();
        m_UIAskForLives.GetComponent<UIPopup>().Show();
        m_UIAskForLives.GetComponent<UIAskForLives>().Refresh();
    }

    public void OnAddCoin() {
        SoundManager.Instance.PlayButtonClick();
    }

    
    /// <summary>
    /// With auto set, the 10th win of the session shows the review prompt in place of the level
    /// info, unless review status is not 0, the level is the start-boost unlock level or the map is
    /// in event mode. That level also shows tutorial 111 once.
    /// </summary>
    public void OnLevelSelect(int level, bool auto = false) {
        if(!m_Locked) {
            if(auto) {
                if (GameManager.Instance.SessionWinCount == 10 && GameManager.Instance.GetReviewStatus() == 0 && level != GlobalConfig.LEVEL_UNLOCK_STARTBOOST && m_IsEventMode == false) {
                    m_PanelAskReview.GetComponent<UIAskForReview>().Show(level);
                }
                else {
                    m_PanelLevelInfo.GetComponent<UIPopup>().Show();
                    m_PanelLevelInfo.GetComponent<UILevelInfo>().SetLevelInfo(level, m_IsEventMode);
                }
                if (level == GlobalConfig.LEVEL_UNLOCK_STARTBOOST && !GameManager.Instance.IsStartBoostUnlockedTutorial()) {
                    m_Tutorial.ShowTutorial(111);
                    GameManager.Instance.UnLockStartBoostTutorial();
                }
            }
            else {
                m_PanelLevelInfo.GetComponent<UIPopup>().Show();
                m_PanelLevelInfo.GetComponent<UILevelInfo>().SetLevelInfo(level, m_IsEventMode);
            }
        }
    }

    /// <summary>
    /// Rebuilds the spline nodes in level order; World2 (i = 1) is searched for Level16 to Level30.
    /// Missing worlds or levels are skipped, so at most 225 nodes.
    /// </summary>
    public void SetupSpline() {
        m_SPLine.splineNodesArray.Clear();
        for (int i = 0; i < 15; i++) {
            Transform world = m_WorldMapTransform.Find("World" + (i + 1));
            if (world) {
                for (int j = 0; j < 15; j++) {
                    Transform level = world.Find("Level" + (i * 15 + j + 1));
                    if (level) {
                        m_SPLine.splineNodesArray.Add(level.GetComponent<SplineNode>());
                    }
                }
            }
        }
    }

    public void ApplyLevelType() {
        
    }

    /// <summary>
    /// A new level within MAX_LEVEL is saved, locked and animated to, and counted for quests;
    /// otherwise the avatar is placed without animation at the current level capped at MAX_LEVEL.
    /// </summary>
    IEnumerator Refresh() {
        if (Refrigerator.Instance.HaveNewLevel && GameManager.Instance.GetCurrentLevel() <= GlobalConfig.MAX_LEVEL) {
            ProfileManager.Instance.SaveData();
            m_Locked = true;
            StartCoroutine(m_PlayerAvatar.SetLevel(GameManager.Instance.GetCurrentLevel(),true));
            if (ProfileManager.Instance) {
                ProfileManager.Instance.questManager.OnLevelCollected();
            }
        }
        else {
            StartCoroutine(m_PlayerAvatar.SetLevel(GameManager.Instance.GetCurrentLevel()<= GlobalConfig.MAX_LEVEL ? GameManager.Instance.GetCurrentLevel() : GlobalConfig.MAX_LEVEL, false));
        }
        // StartCoroutine runs SetLevel up to its first yield, so this reads the position applied
        // by then. Avatar y = -5 gives posy 5 and panel y -959.9999 + 500 = -459.9999.
        float posy = -m_PlayerAvatar.transform.position.y;
        m_ScrollPanel.anchoredPosition = new Vector2(m_ScrollPanel.anchoredPosition.x, -959.9999f + posy * 100f);
        RefreshCloudState();
        yield return Yielders.EndOfFrame;
        
    }

    /// <summary>
    /// A new level within EVENT_MAX_LEVEL walks the avatar to the saved event level plus one. Past
    /// the last level with the prize unclaimed, the avatar walks to the prize and coEventPrize
    /// runs, so scrolling and clouds wait until the prize finishes.
    /// </summary>
    IEnumerator RefreshEventMode() {
        if (PlayerPrefs.GetInt("EventClaimed", 0) != 0) {
            m_PrizeBox.gameObject.SetActive(false);
        }
        if (Refrigerator.Instance.HaveNewLevel) {
            if (GameManager.Instance.GetCurrentLevelEvent() <= GlobalConfig.EVENT_MAX_LEVEL) {
                ProfileManager.Instance.SaveData();
                m_Locked = true;
                StartCoroutine(m_PlayerAvatar.SetLevel(Refrigerator.Instance.SaveLevelEvent + 1, true));
            } else {
                //prize here
                if (PlayerPrefs.GetInt("EventClaimed", 0) == 0) {
                    ProfileManager.Instance.SaveData();
                    m_Locked = true;
                    yield return StartCoroutine(m_PlayerAvatar.MoveToPrize(Refrigerator.Instance.SaveLevelEvent + 1, true));
                    yield return StartCoroutine(coEventPrize());
                    m_Locked = false;
                } else {
                    StartCoroutine(m_PlayerAvatar.SetLevel(GameManager.Instance.GetCurrentLevelEvent() <= GlobalConfig.EVENT_MAX_LEVEL ? GameManager.Instance.GetCurrentLevelEvent() : GlobalConfig.EVENT_MAX_LEVEL, false));
                }
            }            
            
        } else {
            // Without a new level, a win that left the current event level behind the saved one
            // raises it. The avatar stands on the saved level after PlayScene, else on the current
            // one, capped at EVENT_MAX_LEVEL.
            if (GameManager.Instance.GetCurrentLevelEvent() < Refrigerator.Instance.SaveLevelEvent && Refrigerator.Instance.IsLastLevelWin == true) {
                GameManager.Instance.SetCurrentLevelEvent(Refrigerator.Instance.SaveLevelEvent);
            }
            if (Refrigerator.Instance.PreviousScene.Equals("PlayScene")) {
                StartCoroutine(m_PlayerAvatar.SetLevel((Refrigerator.Instance.SaveLevelEvent <= GlobalConfig.EVENT_MAX_LEVEL ? Refrigerator.Instance.SaveLevelEvent : GlobalConfig.EVENT_MAX_LEVEL), false));
            } else {
                StartCoroutine(m_PlayerAvatar.SetLevel(GameManager.Instance.GetCurrentLevelEvent() <= GlobalConfig.EVENT_MAX_LEVEL ? GameManager.Instance.GetCurrentLevelEvent() : GlobalConfig.EVENT_MAX_LEVEL, false));
            }
        }
        float posy = -m_PlayerAvatar.transform.position.y;
        m_ScrollPanel.anchoredPosition = new Vector2(m_ScrollPanel.anchoredPosition.x, -959.9999f + posy * 100f);
        RefreshCloudState();
        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// True only when none of the listed panels is active and enterProgMap is true; result is
    /// always true. The event map checks four panels.
    /// </summary>
    public bool CanShowLevelPopup() {
        bool result = true;
        if (!m_IsEventMode) {
            return  !m_PanelSetting.gameObject.activeInHierarchy &&
                !m_PanelLevelInfo.activeInHierarchy &&
                !m_UIAskForLives.gameObject.activeInHierarchy &&
                !m_PanelMessage.gameObject.activeInHierarchy &&
                !m_PanelInvite.gameObject.activeInHierarchy &&
                !m_PanelAchievements.gameObject.activeInHierarchy &&
                !m_PanelDailyGift.gameObject.activeInHierarchy &&
                !m_PanelShop.gameObject.activeInHierarchy &&
                !m_PanelFreeStuff.gameObject.activeInHierarchy &&
                !m_UISpinner.gameObject.activeInHierarchy &&
                !m_UICredits.gameObject.activeInHierarchy &&
                !m_PanelAskReview.gameObject.activeInHierarchy &&
                !m_PanelEventPopup.gameObject.activeInHierarchy &&
                !m_PanelDailyQuest.gameObject.activeInHierarchy &&
                !m_PanelStarterPack.gameObject.activeInHierarchy &&
                GameManager.Instance.enterProgMap == result;
        }
        else {
            return !m_PanelLevelInfo.activeInHierarchy &&
                !m_PanelInvite.gameObject.activeInHierarchy &&
                !m_PanelShop.gameObject.activeInHierarchy &&
                !m_PrizePopup.gameObject.activeInHierarchy &&
                GameManager.Instance.enterProgMap == result;
        }
    }

    /// <summary>
    /// Level 20 gives world index (20 - 1) / 15 = 1, so World1 to World3 are cleared and World4
    /// onward clouded.
    /// </summary>
    void RefreshCloudState() {
        int world = (GameManager.Instance.GetCurrentLevel() - 1) / 15;
        for (int i = 0; i < 15; i++) {
            Transform t = m_WorldMapTransform.Find("World" + (i + 1));
            if (t) {
                Transform cloud = t.Find("Cloud");
                if (cloud) {
                    if (i <= world + 1) {
                        cloud.gameObject.SetActive(false);
                    }
                    else {
                        cloud.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    public void OnDailyQuest() {
        SoundManager.Instance.PlayButtonClick();
        m_PanelDailyQuest.Show();
    }

    public void OnDailyGift() {
        SoundManager.Instance.PlayButtonClick();
        m_PanelDailyGift.Show();
    }

    public void OnAchievements() {
        SoundManager.Instance.PlayButtonClick();
        m_PanelAchievements.Show();
        m_PanelAchievements.GetComponent<UIPanelAchievement>().Refresh();
    }

    public void ShowShop() {
        SoundManager.Instance.PlayButtonClick();
        m_PanelShop.Show();
    }

    /// <summary>
    /// Only the main map updates the icon; it shows while any quest has something to claim.
    /// </summary>
    public void RefreshNotif() {
        if (!m_IsEventMode) {
            if (ProfileManager.Instance.questManager.AnyToClaim()) {
                m_NotifIcon.gameObject.SetActive(true);
            }
            else {
                m_NotifIcon.gameObject.SetActive(false);
            }
        }
    }

    public void OnDataSync() {
        StartCoroutine(m_IsEventMode ? RefreshEventMode() : Refresh());
    }

    public void OnFreeStuff() {
        SoundManager.Instance.PlayButtonClick();
        m_PanelFreeStuff.Show();
    }

    public void OnDestroy() {
        EventManager.StopListening("DataSyncComplete", m_OnDataSync);
        EventManager.StopListening("AchievementChange", new UnityAction(RefreshNotif));
        EventManager.StopListening("IAPBuySucess", new UnityAction(CheckStarterPack));
    }

    /// <summary>
    /// Sets enterProgMap after the delay; CanShowLevelPopup needs it true.
    /// </summary>
    public void UnlockAfterSeconds(float sec) {
        StartCoroutine(coUnlockAfaterSeconds(sec));
    }

    IEnumerator coUnlockAfaterSeconds(float sec) {
        yield return Yielders.Get(sec);
        Debug.Log("Unlock");
        GameManager.Instance.enterProgMap = true;
    }

    public void OnSpin() {
        m_UISpinner.Show();
    }

    /// <summary>
    /// The loop leaves lastWorld as the highest WorldN and world one past it. With World3 last,
    /// newLevel is 30 and Level31 to Level45 in the clone become Level46 to Level60, with
    /// LevelButton numbers and types from LevelInfo. Needs World1 and every cloned LevelN present.
    /// </summary>
    public void AddNewWorld() {
        int world = 1;
        GameObject lastWorld = null;
        while (m_WorldMapTransform.Find("World" + world)) {
            lastWorld = m_WorldMapTransform.Find("World" + world).gameObject;
            world++;
        }
        GameObject newWorld = Instantiate(lastWorld, lastWorld.transform.position + new Vector3(0,21.52f,0), Quaternion.identity);
        newWorld.transform.parent = lastWorld.transform.parent;
        newWorld.name = "World" + world;
        int newLevel = (world - 2)*15;
        for(int i=newLevel+1;i<=newLevel+15;i++) {
            GameObject level = newWorld.transform.Find("Level" + i).gameObject;
            level.name = "Level" + (i + 15);
            LevelInfo info = LevelInfo.GetLevelInfo(i + 15);
            level.GetComponent<LevelButton>().m_LevelNumber = i + 15;
            if(info!=null && info.m_LevelTarget!=null)
                level.GetComponent<LevelButton>().m_Type = info.m_LevelTarget.m_TargetType;
        }
        GameObject background = newWorld.transform.Find("Background").gameObject;
        // Two-digit number: world 4 gives map04, world 12 gives map12.
        background.GetComponent<MyImageLoader>().m_Path = "map" + (world < 10 ? "0" + world : "" + world);
        GameObject cloud = m_WorldMapTransform.transform.Find("Cloud").gameObject;
        cloud.transform.position = cloud.transform.position + new Vector3(0, 21.52f, 0);

        GameObject panel = transform.Find("WorldMap/Panel").gameObject;
        // Panel height grows 2152, matching the 21.52 world offset times the 100 scroll factor
        // used in Refresh.
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2(panel.GetComponent<RectTransform>().sizeDelta.x, panel.GetComponent<RectTransform>().sizeDelta.y + 2152);
        SetupSpline();
    }

    /// <summary>
    /// DestroyImmediate removes the highest WorldN in edit mode too; cloud, panel and spline are
    /// then reverted.
    /// </summary>
    public void RemoveLastWorld() {
        int world = 1;
        GameObject lastWorld = null;
        while (m_WorldMapTransform.Find("World" + world)) {
            lastWorld = m_WorldMapTransform.Find("World" + world).gameObject;
            world++;
        }
        world -= 1;

        DestroyImmediate(lastWorld);
        GameObject cloud = m_WorldMapTransform.transform.Find("Cloud").gameObject;
        cloud.transform.position = cloud.transform.position - new Vector3(0, 21.52f, 0);

        GameObject panel = transform.Find("WorldMap/Panel").gameObject;
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2(panel.GetComponent<RectTransform>().sizeDelta.x, panel.GetComponent<RectTransform>().sizeDelta.y - 2152);
        SetupSpline();
    }

    //----------------------Event--------------------------
    public void OnEventButtonClick() {
        m_PanelEventPopup.Show();
    }

    public void OnEventScene() {
        Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
        Refrigerator.Instance.NextScene = "ProgMapEvent1";
        SceneManager.LoadScene("LoadingScene", LoadSceneMode.Additive);
    }

    IEnumerator coResetEvent() {
        yield return Yielders.Get(2f);
        yield return StartCoroutine(m_PlayerAvatar.coResetLevel());
    }

    IEnumerator coEventPrize() {
        yield return Yielders.Get(0.5f);
        m_PrizeBox.gameObject.SetActive(false);
        m_PrizePopup.Show();
        yield return Yielders.Get(0.3f);
        yield return m_PrizePopup.GetComponent<UIPanelPrize>().coShowPrize();
        // Set only after the prize coroutine finishes, so later visits hide the box and skip the
        // prize.
        PlayerPrefs.SetInt("EventClaimed", 1);
    }

    public void OnBackToProgMap() {
        Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
        Refrigerator.Instance.NextScene = "ProgMap";
        SceneManager.LoadScene("LoadingScene", LoadSceneMode.Additive);
    }
}
