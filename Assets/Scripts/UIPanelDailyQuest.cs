/*
 * Builds one row per quest in the quest manager, once, in Start, stacking the rows 180 units apart
 * starting at y -100. The root height is reset for each row to 300 + 180i, so with three quests it
 * ends at 660.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIPanelDailyQuest : MonoBehaviour {

	public GameObject m_QuestPrefab;
	public RectTransform m_Root;
	
	List<GameObject> m_RowList = new List<GameObject>();

	// Use this for initialization
	void Start () {

		RefreshQuestList();
	}

	public void OnEnable()
	{
	}
	// Update is called once per frame
	void Update () {
	
	}

	void RefreshQuestList()
	{
		QuestManager questManager = ProfileManager.Instance.questManager;
		int questCount = questManager.m_QuestList.Count;
		
		for (int i = 0; i < questCount; ++i)
		{
			GameObject row = GameObject.Instantiate(m_QuestPrefab, Vector3.zero, Quaternion.identity);
			RectTransform rect = row.GetComponent<RectTransform>();
			rect.SetParent (m_Root);
			rect.localScale = new Vector3(1, 1, 1);
			rect.anchoredPosition = new Vector2(0, -100 - i * 180);
			row.GetComponent<UIQuest>().SetQuest(questManager.m_QuestList[i]);
			m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + i * 180);
			m_RowList.Add(row);
		}
	}
}
