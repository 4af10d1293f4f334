/*
 * Drives one level marker on a progress map. It picks a sprite from the level's target type, shows
 * the level number, and registers for data-sync and friend-list events. Refresh runs on the first
 * frame and after each sync: it checks the level against the player's current level, swaps in a
 * locked sprite if needed, may auto-open the newest level, and fills the friend avatars. Update
 * treats a mouse press and release as a tap and either spreads the avatar menu or calls OnClick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class LevelButton : MonoBehaviour
{

    public int m_LevelNumber;

    /// <summary>
    /// Makes Update start Refresh only once.
    /// </summary>
    bool init;
    public LevelTargetType m_Type;
    public FriendAvatar[] m_FriendAvatarList;
    public Sprite[] m_ModeSprites;
    public Sprite[] m_LockModeSprites;
    public SpriteRenderer m_SpriteRenderer;


    /// <summary>
    /// Screen position of the last press. A release within 40 pixels of it counts as a tap, so
    /// dragging the map does not open a level.
    /// </summary>
    Vector2 m_TouchPos = new Vector2();

    bool m_Touching = false;
    public ChesireLabel m_LevelText;
    bool m_Interactable = true;


	private UnityEngine.Events.UnityAction m_OnDataSync;
    public bool m_IsEvent;



    private void Awake() {
        // Caches the handler so the same delegate object is passed to StartListening in Start and
        // to StopListening in OnDestroy.
        m_OnDataSync = OnDataSync;
    }

    // Use this for initialization
    void Start()
    {
        // The sprite index follows the case order, ORDER 0 through CHICKEN_RUN 4, so m_ModeSprites
        // needs five entries. Any other type keeps the sprite already set.
        switch(m_Type) {
            case LevelTargetType.ORDER:
                m_SpriteRenderer.sprite = m_ModeSprites[0];
                break;
            case LevelTargetType.COOKIE:
                m_SpriteRenderer.sprite = m_ModeSprites[1];
                break;
            case LevelTargetType.ICE_CREAM:
                m_SpriteRenderer.sprite = m_ModeSprites[2];
                break;
            case LevelTargetType.BOSS:
                m_SpriteRenderer.sprite = m_ModeSprites[3];
                break;
            case LevelTargetType.CHICKEN_RUN:
                m_SpriteRenderer.sprite = m_ModeSprites[4];
                break;
        }

        m_LevelText.SetTurnLeft(m_LevelNumber);
        EventManager.StartListening("DataSyncComplete", m_OnDataSync);
        EventManager.StartListening("FriendListUpdated", OnFriendListUpdated);
    }

    void OnDestroy()
    {
        EventManager.StopListening("DataSyncComplete", m_OnDataSync);
        EventManager.StopListening("FriendListUpdated", OnFriendListUpdated);
    }

    // Update is called once per frame
    void Update()
    {
        // Refresh is started from the first Update rather than from Start, and it then waits for
        // the end of that frame.
        if (!init) {
            StartCoroutine(Refresh());
            init = true;
        }

        // Any press anywhere on screen is recorded, not only presses on this marker.
        if(Input.GetMouseButtonDown(0)) {
            m_Touching = true;
            m_TouchPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }

        if (m_Interactable && Input.GetMouseButtonUp(0) && GameManager.Instance.UIProgMapInstance && GameManager.Instance.UIProgMapInstance.CanShowLevelPopup()) {

            // Ignores the release when the selected UI object is named "ButtonEvent". Each link in
            // the chain is null-checked before its name is read.
            if (!EventSystem.current || !EventSystem.current.currentSelectedGameObject || !EventSystem.current.currentSelectedGameObject.name.Equals ("ButtonEvent")) {
                var pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                var worldPos = Camera.main.ScreenToWorldPoint(pos);
                worldPos.z = 0f;

                bool isTouchedAvatar = false;

                // Avatar 0 has a hit radius of 0.6 world units and the marker has 1.2. A release
                // 0.5 units from avatar 0 and 1 unit from the marker's centre, with two avatars
                // active, spreads the menu.
                if ((worldPos - m_FriendAvatarList[0].transform.position).magnitude < 0.6f) {
                    isTouchedAvatar = true;
                }

                if ((worldPos - transform.position).magnitude < 1.2f) {
                    if ((pos - m_TouchPos).magnitude < 40) {

                        int avatarCount = 0;
                        // Counts only the first four avatars, so the array must hold at least
                        // four.
                        for (int i = 0; i < 4; i++) {
                            if (m_FriendAvatarList[i].gameObject.activeInHierarchy) {
                                avatarCount++;
                            }
                        }

                        if (avatarCount > 1 && isTouchedAvatar) {
                            StartCoroutine(coOnExpandAvatar());
                        } else {
                            OnClick();
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Levels past the current one do nothing. With current level 12, the button for level 13 is
    /// ignored. The auto flag is passed on to OnLevelSelect.
    /// </summary>
    public void OnClick(bool auto = false)
    {
        int currentLevel = 0;

        if (m_IsEvent) {
            currentLevel = GameManager.Instance.GetCurrentLevelEvent();
        } else {
            currentLevel = GameManager.Instance.GetCurrentLevel();
        }

        if (currentLevel >= m_LevelNumber) {
			GameManager.Instance.UIProgMapInstance.OnLevelSelect(m_LevelNumber, auto);
            SoundManager.Instance.PlayButtonClick();
        }
    }

    /// <summary>
    /// The Animator is switched on only for the 0.2 s, 3 s and 1 s sequence, then switched off
    /// again.
    /// </summary>
    public IEnumerator coOnExpandAvatar()
    {
        GetComponent<Animator>().enabled = true;

        yield return new WaitForSeconds(0.2f);

        GetComponent<Animator>().Play("avatarMenuSpreadOut");

        yield return new WaitForSeconds(3f);

        GetComponent<Animator>().Play("avatarMenuSpreadOff");

        yield return new WaitForSeconds(1f);

        GetComponent<Animator>().enabled = false;
    }

    IEnumerator Refresh()
    {
        yield return Yielders.EndOfFrame;

        int result = 0;

        if (m_IsEvent) {
            result = GameManager.Instance.GetLevelResultEvent(m_LevelNumber);
        } else {
            result = GameManager.Instance.GetLevelResult(m_LevelNumber);
        }


        int currentLevel = 0;
        
        if (m_IsEvent) {
            currentLevel = GameManager.Instance.GetCurrentLevelEvent();
        } else {
            currentLevel = GameManager.Instance.GetCurrentLevel();
        }

        if (m_LevelNumber <= currentLevel) {

            m_Interactable = true;

            // When a new level is flagged, the previous level only waits 0.5 s. The current level
            // waits 2.5 s, clears the map's Lock, and opens itself with auto set to true.
            if (Refrigerator.Instance.HaveNewLevel) {
                if (m_LevelNumber == currentLevel - 1) {

                    yield return Yielders.Get(0.5f);

                } else if (m_LevelNumber == currentLevel) {
                    yield return Yielders.Get(1.5f);

                    yield return Yielders.Get(1f);
                    GameManager.Instance.UIProgMapInstance.Lock = false;
                    OnClick (true);
                }
            }


        } else {

            // Locked markers stay interactable; OnClick's level check is what blocks them.
            m_Interactable = true;


            // Uses the same index order as Start, so m_LockModeSprites also needs five entries.
            switch(m_Type) {
                case LevelTargetType.ORDER:
                    m_SpriteRenderer.sprite = m_LockModeSprites[0];
                    break;
                case LevelTargetType.COOKIE:
                    m_SpriteRenderer.sprite = m_LockModeSprites[1];
                    break;
                case LevelTargetType.ICE_CREAM:
                    m_SpriteRenderer.sprite = m_LockModeSprites[2];
                    break;
                case LevelTargetType.BOSS:
                    m_SpriteRenderer.sprite = m_LockModeSprites[3];
                    break;
                case LevelTargetType.CHICKEN_RUN:
                    m_SpriteRenderer.sprite = m_LockModeSprites[4];
                    break;
            }


        }

        // Event levels never show friends. Each id fills the next avatar slot, so the id count
        // must not exceed m_FriendAvatarList's length. This loop only turns avatars on.
        if (!m_IsEvent && ProfileManager.Instance) {
            var idList = ProfileManager.Instance.GetFriendOnLevel(m_LevelNumber);

            for(int i=0;i<idList.Count;i++) {
                m_FriendAvatarList[i].gameObject.SetActive(true);
                m_FriendAvatarList[i].SetFacebookID(idList[i]);
            }
        }

        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Repeats Refresh's avatar step whenever the friend list changes.
    /// </summary>
    public void OnFriendListUpdated() {
        if(!m_IsEvent && ProfileManager.Instance) {
            
            var idList = ProfileManager.Instance.GetFriendOnLevel(m_LevelNumber);

            for(int i=0;i<idList.Count;i++) {
                m_FriendAvatarList[i].gameObject.SetActive(true);
                m_FriendAvatarList[i].SetFacebookID(idList[i]);
            }
        }
    }

    /// <summary>
    /// Editor-only gizmo that draws the "level_icon" icon at the marker's position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawIcon(transform.position, "level_icon");
    }

    /// <summary>
    /// Each sync reruns Refresh in full, so the auto-open branch can fire again while its
    /// conditions still hold.
    /// </summary>
    public void OnDataSync()
    {
        StartCoroutine(Refresh());
    }
}
