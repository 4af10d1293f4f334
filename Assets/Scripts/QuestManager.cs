/*
 * Loads the quest definitions from JSON once, in the constructor, then lays each quest's saved
 * progress over it by its position in the list. Every On*Collected call goes through Collect with
 * a kind string, an amount and an optional colour, which advances only matching quests that are
 * not yet complete. Progress reaches PlayerPrefs only when Save runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest list (Resources "Data/quests", JSON) with the player's progress, kept in
/// PlayerPrefs. Each On*Collected call adds to the quests of that kind.
/// </summary>
public class QuestManager
{
    public List<Quest> m_QuestList;

    public QuestManager()
    {
        TextAsset data = Resources.Load<TextAsset>("Data/quests");
        m_QuestList = LitJson.JsonMapper.ToObject<List<Quest>>(data.text);
        for (int i = 0; i < m_QuestList.Count; i++)
        {
            // Saved values are keyed by list index, so reordering or inserting quests in the JSON
            // hands old progress to different quests.
            m_QuestList[i].collected = PlayerPrefs.GetInt("QuestCollected" + i, 0);
            m_QuestList[i].claimed = PlayerPrefs.GetInt("QuestClaimed" + i, 0) == 1;
        }
    }

    public void Save()
    {
        for (int i = 0; i < m_QuestList.Count; i++)
        {
            PlayerPrefs.SetInt("QuestCollected" + i, m_QuestList[i].collected);
            PlayerPrefs.SetInt("QuestClaimed" + i, m_QuestList[i].claimed ? 1 : 0);
        }
        PlayerPrefs.Save();
    }

    public bool AnyToClaim()
    {
        foreach (Quest q in m_QuestList)
        {
            if (q.IsCompleted() && !q.claimed)
                return true;
        }
        return false;
    }

    void Collect(string kind, int amount, int color = -1)
    {
        foreach (Quest q in m_QuestList)
        {
            // A quest with a negative color takes any colour. Callers other than OnCandyCollected
            // pass -1, so a quest with a set colour never advances through them.
            if (q.kind == kind && (q.color < 0 || q.color == color) && !q.IsCompleted())
                q.collected = Mathf.Min(q.collected + amount, q.targetNumber);
        }
    }

    public void OnStarCollected(int amount) { Collect("stars", amount); }
    public void OnCandyCollected(int color) { Collect("candies", 1, color); }
    public void OnLevelCollected() { Collect("levels", 1); }
    public void OnFishCollected() { Collect("ice creams", 1); }
    public void OnCookieCollected() { Collect("cookies", 1); }
    public void OnFriendCollected() { Collect("fairies", 1); }
    public void OnIceCubeCollected() { Collect("ice cubes", 1); }
    public void OnCreamCakeCollected() { Collect("cream cakes", 1); }
    public void OnChocoBallCollected() { Collect("chocolate balls", 1); }
    public void OnCheshireCollected() { Collect("Cheshire cats", 1); }
}
