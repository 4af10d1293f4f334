/*
 * Drives one start-boost toggle button before a level. A click selects the boost when the player
 * has some left and opens the boost popup when none are left. Refresh redraws the check mark, the
 * count or "+", and the button's enabled state from the selection and the counts in GameManager.
 * Selecting does not spend a boost here.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStartBoost : MonoBehaviour {
    public Text m_TextLeft;
    public Image m_CheckImage;
    public GameObject m_RemainGroup;
    public GameObject m_AddGroup;

    public int m_StartBoostID;

    private bool m_IsSelected = false;

    public UIPopup m_ShopPopup;
    public UIPopup m_BoostPopup;

    /// <summary>
    /// The setter changes the flag without calling Refresh, so the button looks the same until
    /// Refresh runs.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return m_IsSelected;
        }
        set
        {
            m_IsSelected = value;
        }
    }

    // Use this for initialization
    void Start ()
    {
        Refresh();
    }
	
    

    public void OnClick()
    {
        SoundManager.Instance.PlayButtonClick();

        // Deselecting always works. Selecting needs at least one boost left.
        if (m_IsSelected)
        {
            m_IsSelected = false;
            Refresh();
        }
        else
        {
            int left = GameManager.Instance.GetStartBoostLeft(m_StartBoostID);
            if (left > 0)
            {
                m_IsSelected = true;
                Refresh();
            }
            else
            {
                // With none left the boost popup opens for this boost ID; the 1 passed first goes
                // to SetBoostID unchanged.
                m_BoostPopup.Show();
                m_BoostPopup.GetComponent<UIPanelBooster>().SetBoostID(1, m_StartBoostID);
            }
        }
    }

    /// <summary>
    /// forceNew clears the selection before drawing. For example, Refresh(true) with 3 boosts left
    /// shows "3" and the remaining-count group.
    /// </summary>
    public void Refresh(bool forceNew = false)
    {
        if(forceNew)
        {
            m_IsSelected = false;
        }
        if(m_IsSelected)
        {
            m_CheckImage.gameObject.SetActive(true);
            m_TextLeft.gameObject.SetActive(false);
        }else
        {
            m_CheckImage.gameObject.SetActive(false);
            m_TextLeft.gameObject.SetActive(true);
            int left = GameManager.Instance.GetStartBoostLeft(m_StartBoostID);
            if(left > 0)
            {
                m_TextLeft.text = left.ToString();
                m_RemainGroup.SetActive(true);
                m_AddGroup.SetActive(false);
            }else
            {
                m_TextLeft.text = "+";
                m_RemainGroup.SetActive(false);
                m_AddGroup.SetActive(true);
            }
        }

        // While start boosts are locked the button can't be pressed and both groups are hidden.
        // The check mark and count text keep whatever state the code above set.
        if (GameManager.Instance.IsStartBoostUnlocked())
        {
            GetComponent<Button>().interactable = true;
        }
        else
        {
            GetComponent<Button>().interactable = false;

            m_RemainGroup.SetActive(false);
            m_AddGroup.SetActive(false);
        }
    }
}
