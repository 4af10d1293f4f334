/*
 * Holds UIOrder instances in slots and registers itself as SharedReference.orderBox. Orders are
 * made from a prefab, either in the multi-slot layout or alone in the big slot. For a tile, the
 * board first calls WillBeEarn, which claims a unit and returns the fly target and slot index.
 * Once the item arrives, it calls OnTileEarn with that index. Other objectives, such as fish,
 * cookies, boss hits and chickens, always credit slot 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIOrderBox : MonoBehaviour {

	public int					m_MaxNumberOfOrder;

	public RectTransform[]		m_OrderSlot;
	public RectTransform		m_BigSlot;

	public GameObject			m_MultiOrder;
	public GameObject			m_SingleOrder;

	UIOrder[]					m_UIOrder;

	public GameObject 			m_UIOrderPrefab;

	// Use this for initialization
	void Awake()
	{
		SharedReference.orderBox = this;
	}

	void Start () {
		// One entry per slot, where null means the slot is empty.
		m_UIOrder = new UIOrder[m_OrderSlot.Length];
	}

	public void InsertOrder( int id, int quantity )
	{
		// Reuses the first empty or finished slot. A finished order there is destroyed before the
		// new one takes its place.
		int slot = GetFreeSlot();

		m_MultiOrder.SetActive(true);
		m_SingleOrder.SetActive(false);

		if ( m_UIOrder[slot] != null )
		{
			Destroy( m_UIOrder[slot].gameObject );
			m_UIOrder[slot] = null;
		}

		GameObject orderGameObject = Instantiate( m_UIOrderPrefab );
		UIOrder uiOrder = orderGameObject.GetComponent<UIOrder>();
		m_UIOrder[slot] = uiOrder;

		AttachOrderToSlot( uiOrder.gameObject, slot);

		uiOrder.SetOrder( id, quantity );
	}

	/// <summary>
	/// The single order sits in the big slot at 1.3x scale but still takes an index in m_UIOrder,
	/// so WillBeEarn and the slot-0 methods work the same way.
	/// </summary>
	public void InsertSingleOrders( int id, int quantity )
	{
		int slot = GetFreeSlot();

		if ( m_UIOrder[slot] != null )
		{
			Destroy( m_UIOrder[slot].gameObject );
			m_UIOrder[slot] = null;
		}

		GameObject orderGameObject = Instantiate( m_UIOrderPrefab );
		UIOrder uiOrder = orderGameObject.GetComponent<UIOrder>();
		m_UIOrder[slot] = uiOrder;

		AttachOrderToBigSlot( uiOrder.gameObject);

		uiOrder.SetOrder( id, quantity );
	}

	public void Clear()
	{
		for ( int i = 0; i < m_UIOrder.Length; i++ )
		{
			if ( m_UIOrder[i] != null )
				Destroy( m_UIOrder[i].gameObject );
			m_UIOrder[i] = null;
		}
	}

	public bool HasFreeSlot()
	{
		return GetFreeSlot() != -1;
	}

	/// <summary>
	/// Returns the first index that is null or finished, or -1 when every slot holds an unfinished
	/// order.
	/// </summary>
	int GetFreeSlot()
	{
		for ( int i = 0; i < m_UIOrder.Length; i++ )
		{
			if (m_UIOrder[i] == null || m_UIOrder[i].IsFinish())
			{
				return i;
			}
		}

		return -1;
	}

	void AttachOrderToSlot( GameObject order, int slot )
	{
		order.transform.SetParent( m_OrderSlot[slot] );
		RectTransform rect = order.GetComponent<RectTransform>();
		rect.localPosition = Vector3.zero;
		rect.localRotation = Quaternion.identity;
		rect.localScale = new Vector3( 1, 1, 1 );
	}

	void AttachOrderToBigSlot( GameObject order)
	{

		m_MultiOrder.SetActive(false);
		m_SingleOrder.SetActive(true);

		order.transform.SetParent( m_BigSlot );
		RectTransform rect = order.GetComponent<RectTransform>();
		rect.localPosition = Vector3.zero;
		rect.localRotation = Quaternion.identity;
		rect.localScale = new Vector3( 1.3f, 1.3f, 1.3f );
	}



	/// <summary>
	/// A box with no orders counts as finished.
	/// </summary>
	public bool IsFinish()
	{
		for ( int i = 0; i < m_UIOrder.Length; i++ )
		{
			if ( m_UIOrder[i] != null && !m_UIOrder[i].IsFinish() )
				return false;
		}

		return true;
	}

	/// <summary>
	/// The first slot whose WillTake claims the tile wins. Because WillTake has already decremented
	/// that order, a true result commits the caller to a later OnTileEarn with orderID.
	/// </summary>
	public bool WillBeEarn( TileType type, int color, ref Vector3 targetPos , ref int orderID )
	{
		for ( int i = 0; i < m_UIOrder.Length; i++ )
		{
			if ( m_UIOrder[i] != null && m_UIOrder[i].WillTake( type, color ) )
			{
				targetPos = m_UIOrder[i].GetFlyToPosition();
				orderID = i;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Appends to the caller's lists without clearing them. Only orders with units left to claim
	/// are added, with their remaining count.
	/// </summary>
	public void GetCurrentDemand( ref List<int> type, ref List<int> amount )
	{
		for ( int i = 0; i < m_UIOrder.Length; i++ )
		{
			if ( m_UIOrder[i] != null && !m_UIOrder[i].IsLogicalFinished() )
			{
				type.Add( m_UIOrder[i].GetID() );
				amount.Add( m_UIOrder[i].GetRealNumber() );
			}
		}
	}

	public void OnTileEarn( TileType type, int color, int orderid )
	{
		m_UIOrder[orderid].OnTake();
	}

	/// <summary>
	/// Fish, cookies and fairies all fly to the order in slot 0.
	/// </summary>
	public Vector3 GetPositionForFishFlyTo()
	{
		return m_UIOrder[0].GetFlyToPosition();
	}

	public Vector3 GetPositionForCookieFlyTo()
	{
		return m_UIOrder[0].GetFlyToPosition();
	}
	
	public Vector3 GetPositionForFairyFlyTo()
	{
		return m_UIOrder[0].GetFlyToPosition();
	}
	
	public void OnFishCollected()
	{
		m_UIOrder[0].OnTake();
	}

	public void OnCookieCollected()
	{
		m_UIOrder[0].OnTake();
	}

	public void OnBossHit()
	{
		m_UIOrder[0].OnTake();
	}

	public void OnChickenCollected()
	{
		m_UIOrder[0].OnTake();
	}

	
}
