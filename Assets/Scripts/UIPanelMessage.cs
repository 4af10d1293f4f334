/*
 * Lists incoming requests from ProfileManager as rows and rebuilds the whole list on Start, on
 * Refresh and on each FBMessageUpdated event, showing a placeholder text when there are none.
 * OnFinishRequest applies one request, tells ProfileManager it is finished, animates its row away
 * and triggers AchievementChange.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIPanelMessage : MonoBehaviour {

	public GameObject m_RequestPrefab;
	public RectTransform m_Root;
	public GameObject m_NoMessageText;
	public UIMessageBox m_MessageBox;

	List<GameObject> m_RequestList = new List<GameObject>();

	// Use this for initialization
	void Start ()
	{
		// The event is raised before this panel starts listening, so it reaches other listeners
		// but not OnFBMessageUdpated; the list is built directly below instead.
		EventManager.TriggerEvent("FBMessageUpdated");

		EventManager.StartListening("FBMessageUpdated", OnFBMessageUdpated);

		CreateInGameFriendList();
	}

	void OnDestroy ()
	{
		EventManager.StopListening("FBMessageUpdated", OnFBMessageUdpated);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void Refresh ()
	{
		CreateInGameFriendList();
	}

	void CreateInGameFriendList()
	{
		for (int i = 0; i < m_RequestList.Count; ++i)
		{
			Destroy(m_RequestList[i]);
		}

		m_RequestList.Clear();


		int requestCount = ProfileManager.Instance.GetRequestCount();
		for (int i = 0; i < requestCount; ++i)
		{
			Request request = ProfileManager.Instance.GetRequestByIndex(i);
			GameObject go = GameObject.Instantiate(m_RequestPrefab, Vector3.zero, Quaternion.identity);
			RectTransform rect = go.GetComponent<RectTransform>();
			go.transform.SetParent (m_Root.transform);
			rect.localScale = new Vector3(1, 1, 1);
			rect.anchoredPosition = new Vector2(0, -100 - i * 180);
			rect.sizeDelta = new Vector2(705, 180);

			// Only z is reset to 0 here; x and y keep the values the anchored position gave.
			go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);

			go.GetComponent<UIRequest>().SetInfo(request);

			m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + i * 180);
			m_RequestList.Add(go);
		}

		if (requestCount == 0)
			m_NoMessageText.gameObject.SetActive(true);
		else
			m_NoMessageText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Applies a request: a sent life is added unless lives are at the maximum, when the request
	/// stays in the inbox for later, and an ask is answered by sending a life back to the sender.
	/// </summary>
	public void OnFinishRequest(GameObject go, Request rq)
	{
		if (rq.data.Equals("SendLive")) 
		{
			if (GameManager.Instance.GetLives() >= GameManager.Instance.m_MaxLIves)
			{
				m_MessageBox.Show("Save it for later, you lives is full already.");
				return;
			}
			else
				GameManager.Instance.AddLives();
		}
		else if (rq.data.Equals("AskLive"))
		{
			List<string> receivers = new List<string>();

			receivers.Add(rq.from);

			ProfileManager.Instance.SendLives(receivers);
		}

		ProfileManager.Instance.FinishRequest(rq);

		// The row shrinks to nothing over 0.3 s while each later row moves to the position of the
		// row above it, read before any row has moved, which closes the gap. The object is
		// destroyed after 0.5 s, once the tweens are over. If go is not in the list, no animation
		// runs, but it is still destroyed.
		for (int i = 0; i < m_RequestList.Count; ++i)
		{
			if (m_RequestList[i] == go)
			{
				iTween.ScaleTo(m_RequestList[i], iTween.Hash("scale", new Vector3(0, 0, 0), "time", 0.3f, "easeType", "easeInSine"));
				for (int j = i + 1; j < m_RequestList.Count; ++j)
					iTween.MoveTo(m_RequestList[j], iTween.Hash("position", m_RequestList[j - 1].transform.position, "time", 0.3f, "easeType", "easeInSine"));
				m_RequestList.RemoveAt(i);
				break;
			}
		}

		EventManager.TriggerEvent("AchievementChange");

		Destroy(go, 0.5f);
	}

	public void PlayCloseSound()
	{
		SoundManager.Instance.PlayButtonClick();
	}

	public void OnFBMessageUdpated()
	{
		CreateInGameFriendList();
	}

}
