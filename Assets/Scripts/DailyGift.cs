/*
 * Counts daily logins in PlayerPrefs. On login it loads the saved count and timestamp. Once at
 * least a whole day has passed since the last counted time, it adds a day, stamps now, marks a
 * gift as pending and saves. Showed clears the pending flag and grants a reward chosen by the day
 * count modulo 7.
 */
using UnityEngine;
using System.Globalization;

public class DailyGift 
{
    int m_DayCount;
    System.DateTime m_LastDayCounted;

    bool m_IsNewGift;

    public void OnUserLogged()
    {
        LoadInfo();

        // TimeSpan.Days counts whole days only, so 23 hours gives 0 and 36 hours gives 1. Either
        // way only one day is added per call.
        if ((System.DateTime.Now - m_LastDayCounted).Days >= 1)
        {
            ++m_DayCount;
            m_LastDayCounted = System.DateTime.Now;
            m_IsNewGift = true;

            SaveInfo();
        }
    }

	public void SaveInfo()
	{
		PlayerPrefs.SetInt("DailyGiftCurrentDay", m_DayCount);
		// Stored in the invariant culture, so it reads the same after the device's language or
		// region changes.
		PlayerPrefs.SetString("DailyGiftLastDay", m_LastDayCounted.ToString(CultureInfo.InvariantCulture));
	}    

	public void LoadInfo()
	{
        m_DayCount = PlayerPrefs.GetInt("DailyGiftCurrentDay", 0);
		
        string dailyGiftLastDayString = PlayerPrefs.GetString("DailyGiftLastDay");
        // On first run the count starts at 0 and the stamp is set to now, so the first gift comes
        // a day later.
        if (string.IsNullOrEmpty(dailyGiftLastDayString))
        {
            m_DayCount = 0;
            m_LastDayCounted = System.DateTime.Now;
            SaveInfo();
        }
        else
        {
            m_LastDayCounted = System.DateTime.Parse(dailyGiftLastDayString, CultureInfo.InvariantCulture);
        }
	}    

    public bool HasNewGift()
    {
        return m_IsNewGift;
    }

    public int GetDayCount()
    {
        return m_DayCount;
    }

    public void Showed()
    {
        m_IsNewGift = false;
        AddGift();
    }

    void AddGift()
    {
        // Day 7 gives 7 % 7 = 0 and unlocks the skin. Day 14 also gives 0 but grants 50 coins, and
        // day 8 gives 1 for 5 coins.
        switch (m_DayCount % 7)
        {
            case 1:
                GameManager.Instance.AddCoin(5);
                break;
            case 2:
                GameManager.Instance.AddStartBoost(1, 1);
                break;
            case 3:
                GameManager.Instance.AddCoin(10);
                break;
            case 4:
                GameManager.Instance.AddStartBoost(2, 1);
                break;
            case 5:
                GameManager.Instance.AddCoin(20);
                break;
            case 6:
                GameManager.Instance.AddStartBoost(3, 1);
                break;
            case 0:
                if (m_DayCount == 7)
                {
                    GameManager.Instance.UnlockAliceSkin();
                }
                else
                {
                    GameManager.Instance.AddCoin(50);
                }

                break;
            default:
                break;
        }
    }
}
