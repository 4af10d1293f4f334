/*
 * Drives the level editor's mission page for m_LevelEditor.m_CurrentLevelInfo's target.
 * RefreshMissionPage copies the target into the dropdown, order rows and input fields. The change
 * handlers go the other way, parsing control values back into the target. FixScore is a batch tool
 * that recomputes star thresholds for every level asset and rewrites the files.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditor : MonoBehaviour {

    public GameObject m_MissionPage;
    public Dropdown m_MissionTypeSelect;
    public UIEditorOrder[] m_OrderList;
    public LevelEditor m_LevelEditor;
    public Text[] m_QuantityText;
    /// <summary>
    /// True while RefreshMissionPage writes the order rows. Each SetOrder can reach OnOrdersChanged
    /// through UIEditorOrder.OnValueChanged. Without this flag, the reset to empty rows would clear
    /// m_TypeNeed and m_Quantity before they are read back.
    /// </summary>
    private bool m_IsRefreshing = false;

    public InputField m_IceCreamInput;
    public InputField m_CookieInput;
    public InputField m_FairyInput;
    public InputField m_MovesInput;
    public InputField m_Star1Input;
    public InputField m_Star2Input;
    public InputField m_Star3Input;
    public InputField m_LevelInput;

	// Use this for initialization
	void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
	
	}

    public void OnMission()
    {
        m_MissionPage.gameObject.SetActive(true);
        
    }

    public void OnBackFromMission()
    {
        m_MissionPage.gameObject.SetActive(false);
    }

    public void RefreshMissionPage()
    {
        // Dropdown indices 0 to 4 must match the mapping in OnMissionTypeChanged. Any other target
        // type leaves the dropdown where it was.
        switch(m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType)
        {
            case LevelTargetType.ORDER:
                m_MissionTypeSelect.value = 0;
                break;
            case LevelTargetType.COOKIE:
                m_MissionTypeSelect.value = 1;
                break;
            case LevelTargetType.ICE_CREAM:
                m_MissionTypeSelect.value = 2;
                break;
            case LevelTargetType.BOSS:
                m_MissionTypeSelect.value = 3;
                break;
            case LevelTargetType.CHICKEN_RUN:
                m_MissionTypeSelect.value = 4;
                break;
        }
        LevelTarget tgt = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;

        m_IsRefreshing = true;
        // Every row is first emptied (type -1 shows as dropdown entry 0, quantity 0), so rows past
        // the target's order count appear blank.
        for (int i = 0; i < m_OrderList.Length; i ++)
        {
            m_OrderList[i].SetOrder(-1, 0);
        }

        // Row i shows order i; the type and quantity lists are read at the same index.
        for (int i = 0; i < tgt.m_TypeNeed.Count; i ++)
        {
            m_OrderList[i].SetOrder(tgt.m_TypeNeed[i], tgt.m_Quantity[i]);
        }
        m_IsRefreshing = false;

        // These fields are set after the guard is cleared; their own handlers are not guarded.
        m_FairyInput.text = tgt.m_Fairies.ToString();
        m_IceCreamInput.text = tgt.m_IceCream.ToString();
        m_CookieInput.text = tgt.m_Cookie.ToString();
        m_MovesInput.text = tgt.m_Moves.ToString();

        m_Star1Input.text = tgt.m_Star1.ToString();
        m_Star2Input.text = tgt.m_Star2.ToString();
        m_Star3Input.text = tgt.m_Star3.ToString();
    }


    public void OnMissionTypeChanged()
    {
        // Indices outside 0 to 4 leave the target type unchanged.
        switch (m_MissionTypeSelect.value)
        {
            case 0:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.ORDER;
                break;
            case 1:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.COOKIE;
                break;
            case 2:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.ICE_CREAM;
                break;
            case 3:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.BOSS;
                break;
            case 4:
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TargetType = LevelTargetType.CHICKEN_RUN;
                break;
        }
    }

    public void OnOrdersChanged()
    {
        if (m_IsRefreshing) return;

        // Both lists are rebuilt from all rows on each change rather than patched.
        m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TypeNeed.Clear();
        m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_Quantity.Clear();
        for (int i=0; i < m_OrderList.Length; i ++)
        {
            // Dropdown entry 0 means no order, so subtracting 1 gives -1 for it; entry 3 gives
            // type 2.
            int type = m_OrderList[i].m_DropDown.value-1;
            int quantity = 0;
            // Empty or non-numeric text leaves quantity at 0, which drops the row below.
            try
            {
                quantity = int.Parse(m_OrderList[i].m_InputField.text);
            }
            catch(System.Exception)
            {

            }
            // Only rows with a type and a positive quantity are kept, so the lists are compacted.
            // If rows 1 and 3 are filled and row 2 is empty, two entries are stored, and the next
            // refresh shows them in rows 1 and 2.
            if (type >= 0 && quantity > 0)
            {
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_TypeNeed.Add(type);
                m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget.m_Quantity.Add(quantity);
            }
        }
    }

    public void UpdateCookieNeeded()
    {
        // Text that does not parse leaves the previous cookie count in place.
        try
        {
        LevelTarget tgt = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
        tgt.m_Cookie = int.Parse(m_CookieInput.text);
        }
        catch(System.Exception)
        {

        }
    }

    public void UpdateIceCreamNeeded()
    {
        try
        {
            LevelTarget tgt = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
            tgt.m_IceCream = int.Parse(m_IceCreamInput.text);
        }
        catch (System.Exception)
        {

        }
    }

    public void UpdateFairyNeeded()
    {
        try
        {
            LevelTarget tgt = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
            tgt.m_Fairies = int.Parse(m_FairyInput.text);
        }
        catch (System.Exception)
        {

        }
    }

    public void UpdateLevelMoves()
    {
        // This parse has no try block, so non-numeric text throws out of the method and m_Moves
        // keeps its old value.
        LevelTarget tgt = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
        tgt.m_Moves = int.Parse(m_MovesInput.text);
    }

    public void UpdateLevelStars()
    {
        LevelTarget tgt = m_LevelEditor.m_CurrentLevelInfo.m_LevelTarget;
        // The three values are parsed in order. If Star2 fails, Star1 is already updated and Star3
        // is not.
        try
        {
            tgt.m_Star1 = int.Parse(m_Star1Input.text);
            tgt.m_Star2 = int.Parse(m_Star2Input.text);
            tgt.m_Star3 = int.Parse(m_Star3Input.text);
        }
        catch (System.Exception)
        {

        }
    }

    public void OnLevelSelect()
    {
        int levelid = int.Parse(m_LevelInput.text);
        m_LevelEditor.OnLevelSelect(levelid);
    }

    /// <summary>
    /// Loads levels 1 through GlobalConfig.MAX_LEVEL, computes a base score from each target,
    /// derives the three star thresholds and saves each level back.
    /// </summary>
    public void FixScore()
    {
        for (int i = 1; i <= GlobalConfig.MAX_LEVEL; i ++)
        {
            LevelInfo info = LevelInfo.GetLevelInfo(i);
            int score = 0;
            // ORDER sums all quantities times ScoreConfig.ORDER; quantities 10 and 5 give 15 *
            // ORDER. ICE_CREAM uses ScoreConfig.FISH. CHICKEN_RUN and any other type score 0.
            if(info.m_LevelTarget.m_TargetType == LevelTargetType.ORDER)
            {
                for (int j = 0; j < info.m_LevelTarget.m_Quantity.Count; j ++)
                {
                    score += info.m_LevelTarget.m_Quantity[j] * ScoreConfig.ORDER;
                }
            } else if (info.m_LevelTarget.m_TargetType == LevelTargetType.COOKIE)
            {
                score += info.m_LevelTarget.m_Cookie * ScoreConfig.COOKIE;
            } else if (info.m_LevelTarget.m_TargetType == LevelTargetType.ICE_CREAM)
            {
                score += info.m_LevelTarget.m_IceCream * ScoreConfig.FISH;
            } else if (info.m_LevelTarget.m_TargetType == LevelTargetType.BOSS)
            {
                score += info.m_LevelTarget.m_Fairies * ScoreConfig.FAIRY;
            }

            // With a base score of 1000, the thresholds become 1000, 2000 and 5000.
            info.m_LevelTarget.m_Star1 = score;
            info.m_LevelTarget.m_Star2 = (int)(score * 2f);
            info.m_LevelTarget.m_Star3 = (int)(score * 5f);

            // The path is relative to the working directory and points at the same file
            // GetLevelInfo reads from Resources, replacing it.
            info.Save("Assets/Resources/level/" + i + ".json");
        }
    }
}
