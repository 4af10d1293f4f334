/*
 * Delays named events by a frame count or by seconds, then fires them through
 * EventManager.TriggerEvent. Callers queue counters into a pending list, and each Update moves
 * those into the active list before ticking and firing.
 */
using UnityEngine;
using System.Collections.Generic;

public enum EventCounterType
{
	FRAME,
	TIME
}

public class EventCounter
{
	public EventCounterType m_Type;
	public int frameLeft;
	public float timeLeft;
	public string eventName;
}

public class EventWaiter : MonoBehaviour {

	private static EventWaiter m_sInstance;
	
	public static EventWaiter Instance
	{
		get
		{
			return m_sInstance;
		}
	}
	
	private List<EventCounter> m_EventList = new List<EventCounter>();
	/// <summary>
	/// Holds counters queued since the last Update, so calls made during the loop, including from
	/// fired handlers, never change the list being walked.
	/// </summary>
	private List<EventCounter> m_ToAddEventList = new List<EventCounter>();

	// Use this for initialization
	void Awake ()
	{
		m_sInstance = this;
	}
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		for (int i = 0; i < m_ToAddEventList.Count; i++)
		{
			m_EventList.Add(m_ToAddEventList[i]);
		}
		
		m_ToAddEventList.Clear();
		
		int index = 0;
		while (index < m_EventList.Count)
		{
			bool removed = false;
			
			EventCounter counter = m_EventList[index];
			if (counter.m_Type == EventCounterType.FRAME)
			{
				counter.frameLeft--;
				// Frame counters start at 1, so the first Update that ticks them reaches 0 and
				// fires.
				if (counter.frameLeft == 0)
				{
					EventManager.TriggerEvent(counter.eventName);
					
					m_EventList.RemoveAt(index);
					removed = true;
				}
			}
			else
			{
				counter.timeLeft -= Time.deltaTime;
				// A time of 0 or less fires on the first tick; 0.5 seconds at 60 fps fires after
				// about 30 ticks.
				if (counter.timeLeft <= 0.0f)
				{
					EventManager.TriggerEvent(counter.eventName);
					m_EventList.RemoveAt(index); 
					removed = true;	
				}
			}
			
			// RemoveAt shifts the next counter into this index, so the index advances only when
			// nothing was removed.
			if (!removed)
				index++;
		}
	}
	
	public void TriggerEventNextFrame(string eventName)
	{
		EventCounter counter = new EventCounter();
		counter.m_Type = EventCounterType.FRAME;
		counter.frameLeft = 1;
		counter.eventName = eventName;
		
		m_ToAddEventList.Add(counter);
	}
	
	public void TriggerEventAfterSeconds(string eventName, float time)
	{
		EventCounter counter = new EventCounter();
		counter.m_Type = EventCounterType.TIME;
		counter.timeLeft = time;
		counter.eventName = eventName;
		
		m_ToAddEventList.Add(counter);
	}
}
