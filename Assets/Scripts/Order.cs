/*
 * Shows one level order, made of a tile type, a color for plain color tiles and a count, and uses
 * up matching tiles against it. Two counters run side by side. WillTake reserves a tile by
 * lowering m_RealQuantity as soon as a match is decided, and Take later lowers the displayed
 * m_Quantity and plays the highlight triggers. IsCompleted needs both counters at zero, so a tile
 * that is reserved but not yet delivered keeps the order open.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Order : MonoBehaviour {

	private TileType m_Type;
	private int m_Color;
	private int m_Quantity;
	/// <summary>
	/// Reservation counter: SetOrder resets it to the full quantity, and only WillTake lowers it.
	/// </summary>
	private int m_RealQuantity;
	
	public Sprite[] m_SpriteList;
	
	public Animator m_Animator;
	
	public Animator m_Animator1;
	public Animator m_Animator2;
	
	bool m_IsDisabled;
	
	public bool Disabled {
		get{
			return m_IsDisabled;
		}
		set{
			m_IsDisabled = value;
		}
	}

	// Use this for initialization
	void Start () {
		// Guarded here, unlike Appear and Disappear, which assume an Animator on the same object.
		if (GetComponent<Animator>()) {
			GetComponent<Animator>().SetTrigger("Appear");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetOrder(TileType type, int color, int quantity, bool playAppear = true) {
		m_Type = type;
		m_Quantity = quantity;
		m_RealQuantity = m_Quantity;
		m_Color = color;
		
		// COLOR uses the color number as the sprite index, CHOCOLATE uses 7 and CREAMCAKE_3 uses
		// 6. Any other type falls back to index 0.
		int spriteIndex = 0;
		switch(type) {
		case TileType.COLOR:
			spriteIndex = color;
			break;
		case TileType.CHOCOLATE:
			spriteIndex = 7;
			break;
		case TileType.CREAMCAKE_3:
			spriteIndex = 6;
			break;
		}
		transform.Find("Foo/Image").GetComponent<Image>().sprite = m_SpriteList[spriteIndex];
		
		SetQuantityLeft(quantity);
		GameManager.Instance.BoardInstance.PlaySelfie(type, color);
		// The Appear trigger is skipped in Chesire mode or when playAppear is false.
		if (!GameManager.Instance.MissionMgrInstance.IsInChesireMode() && playAppear)
			Appear();
	}
	
	public void SetQuantityLeft(int quantity) {
		m_Quantity = quantity;
		transform.Find("Quantity").GetComponent<Text>().text = m_Quantity.ToString();
	}
	
	public bool WillTake(TileType type, int color) {
		if (m_Type == TileType.COLOR) {
			// Only COLOR orders compare color; other types match on type alone.
			if (m_Type == type && color == m_Color && m_RealQuantity > 0) {
				m_RealQuantity--;
				return true;
			}
		}
		else {
			if (m_Type == type  && m_RealQuantity > 0) {
				m_RealQuantity--;
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Example: an order of 3 tiles of one color has real 1 and shown 3 after two WillTake calls.
	/// Two Take calls then bring shown down to 1, and the order is still not complete.
	/// </summary>
	public bool Take(TileType type, int color) {
		if (m_Type == TileType.COLOR) {
			if (m_Type == type && color == m_Color && m_Quantity > 0) {
				
				SetQuantityLeft(m_Quantity-1);
				m_Animator.SetTrigger("Hightlight");
				
				m_Animator1.SetTrigger("Hightlight");
				m_Animator2.SetTrigger("Hightlight");

				return true;
			}
		}
		else {
			if (m_Type == type  && m_Quantity > 0) {
				
				SetQuantityLeft(m_Quantity-1);
				m_Animator.SetTrigger("Hightlight");
				
				m_Animator1.SetTrigger("Hightlight");
				m_Animator2.SetTrigger("Hightlight");

				return true;
			}
		}

		return false;
	}
	
	public void Hightlight() {
		m_Animator.SetTrigger("Hightlight");
		m_Animator1.SetTrigger("Hightlight");
		m_Animator2.SetTrigger("Hightlight");
	}
	
	public bool IsCompleted() {
		return m_Quantity==0 && m_RealQuantity == 0;
	}
	
	public TileType GetType() {
		return m_Type;
	}
	
	public int GetColor() {
		return m_Color;
	}
	
	public int GetQuantity() {
		return m_Quantity;
	}
	
	public void Appear() {
		GetComponent<Animator>().SetTrigger("Appear");
	}
	
	IEnumerator coAppear() {
		yield return Yielders.EndOfFrame;
		GetComponent<Animator>().SetTrigger("Appear");
		
	}
	
	public void Disappear() {
		GetComponent<Animator>().SetTrigger("DisAppear");
	}
}
