/*
 * Fills a scrolling list with one row per quest from the quest manager, then rebinds those rows on
 * later refreshes. The first Refresh, while no rows exist, builds the rows in three passes:
 * completed-but-unclaimed quests come first, unfinished ones next and claimed ones last. m_RowList
 * and m_RowQuestList grow together, so row i keeps quest i for every later rebind.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIPanelAchievement : MonoBehaviour {

	public GameObject m_AchievementPrefab;
	public RectTransform m_Root;

	/// <summary>
	/// Empty until the first Refresh, and its being empty is what makes Refresh build rows instead
	/// of rebinding them.
	/// </summary>
	List<GameObject> m_RowList = new List<GameObject>();
	// The quest each row was built for, in row order.
	List<Quest> m_RowQuestList = new List<Quest>();

	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// index carries on across all three passes, so it is a row's slot in the combined order. Row k
	/// sits at y = -150 - 250k (k = 2 gives -650), and the root height is reset for each row to 300
	/// + 250k, ending at 300 + 250(n-1) for n rows.
	/// </summary>
	void RefreshQuestList()
	{
		List<Quest> questList = ProfileManager.Instance.questManager.m_QuestList;
		int questCount = questList.Count;

		int index = 0;
		for (int i = 0; i < questCount; ++i)
		{
			if (questList[i].IsCompleted() && !questList[i].claimed)
			{
				GameObject row = GameObject.Instantiate(m_AchievementPrefab, Vector3.zero, Quaternion.identity);
				row.name = "Achievement " + index;
				RectTransform rect = row.GetComponent<RectTransform>();
				rect.SetParent (m_Root);
				rect.localScale = new Vector3(1, 1, 1);
				rect.anchoredPosition = new Vector2(0, -150 - index * 250);

				row.GetComponent<UIAchievement>().SetQuest(questList[i]);

				m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + index * 250);
				m_RowList.Add(row);
				m_RowQuestList.Add(questList[i]);

				index++;
			}
		}

		// Every quest is either unfinished, completed and unclaimed, or completed and claimed, so
		// the three passes together make exactly one row per quest.
		for (int i = 0; i < questCount; ++i)
		{
			if (!questList[i].IsCompleted())
			{
				GameObject row = GameObject.Instantiate(m_AchievementPrefab, Vector3.zero, Quaternion.identity);
				row.name = "Achievement " + index;
				RectTransform rect = row.GetComponent<RectTransform>();
				rect.SetParent (m_Root);
				rect.localScale = new Vector3(1, 1, 1);
				rect.anchoredPosition = new Vector2(0, -150 - index * 250);

				row.GetComponent<UIAchievement>().SetQuest(questList[i]);

				m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + index * 250);
				m_RowList.Add(row);
				m_RowQuestList.Add(questList[i]);

				index++;
			}
		}

		for (int i = 0; i < questCount; ++i)
		{
			if (questList[i].IsCompleted() && questList[i].claimed)
			{
				GameObject row = GameObject.Instantiate(m_AchievementPrefab, Vector3.zero, Quaternion.identity);
				row.name = "Achievement " + index;
				RectTransform rect = row.GetComponent<RectTransform>();
				rect.SetParent (m_Root);
				rect.localScale = new Vector3(1, 1, 1);
				rect.anchoredPosition = new Vector2(0, -150 - index * 250);

				row.GetComponent<UIAchievement>().SetQuest(questList[i]);

				m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + index * 250);
				m_RowList.Add(row);
				m_RowQuestList.Add(questList[i]);

				index++;
			}
		}
	}

	/// <summary>
	/// Reuses existing rows, each showing again the quest it was built for, which assumes the quest
	/// list has not changed length since the rows were built.
	/// </summary>
	public void Refresh()
	{
		// Rebinding keeps the order of the first build, so a quest claimed since then stays in its
		// old slot and does not move to the claimed group.
		if (m_RowList.Count > 0)
		{
			List<Quest> questList = ProfileManager.Instance.questManager.m_QuestList;
			int questCount = questList.Count;

			for (int i = 0; i < questCount; ++i)
				m_RowList[i].GetComponent<UIAchievement>().SetQuest(m_RowQuestList[i]);
		}
		else
			RefreshQuestList();
	}

	public void PlayCloseSound()
	{
		SoundManager.Instance.PlayButtonClick();
	}
}
