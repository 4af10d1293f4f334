/*
 * Turns a finished drag into one of four swipe events. OnBeginDrag records the start point and
 * turns off raycast blocking on the object's CanvasGroup. OnEndDrag turns it back on, picks the
 * direction by the larger axis of movement and invokes the matching UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIDragSensor : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
	
	public UnityEvent onDragUp;
	public UnityEvent onDragDown;
	public UnityEvent onDragLeft;
	public UnityEvent onDragRight;
	
	public Vector2 m_startPos;
	
	private bool m_Touching;
	public Vector3 m_StartTouch;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		m_startPos = eventData.position;
		// A CanvasGroup on the same object is required here and in OnEndDrag.
		GetComponent<CanvasGroup>().blocksRaycasts = false;
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		Vector2 difference = eventData.position - m_startPos;
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		
		// Ties go horizontal. A drag of (30, -40) is a downward swipe, and (40, 40) is a right
		// swipe.
		if (Mathf.Abs(difference.y) > Mathf.Abs(difference.x))
		{
			if (difference.y > 0)
			{
				this.OnDrapUp();
			}
			else
			{
				this.OnDragDown();
			}
		}
		else
		{
			if (difference.x > 0)
			{
				this.OnDrapRight();
			}
			else
			{
				this.OnDragLeft();
			}
		}
	}
	
	public void OnDrag(PointerEventData eventData)
	{

	}
	
	public void OnDrapUp()
	{
		if (onDragUp != null)
		{
			onDragUp.Invoke();
		}
	}
	
	public void OnDragDown()
	{
		if (this.onDragDown != null)
		{
			onDragDown.Invoke();
		}
	}
	
	public void OnDragLeft()
	{
		if (this.onDragLeft != null)
		{
			onDragLeft.Invoke();
		}
	}
	
	public void OnDrapRight()
	{
		if (this.onDragRight != null)
		{
			onDragRight.Invoke();
		}
	}
}
