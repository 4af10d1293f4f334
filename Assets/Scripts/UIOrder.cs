/*
 * Tracks one order: an item ID and two counters. m_RealNumber drops at once in WillTake when a
 * cleared tile is claimed for this order. m_Number drops later in OnTake, when the item arrives,
 * and drives the shown text. IsLogicalFinished can therefore turn true while items are still in
 * flight and IsFinish is still false. When m_Number reaches zero, the order raises OrderCompleted
 * and shows its tick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIOrder : MonoBehaviour {

	int m_ID;

	int m_Number;

	int m_RealNumber;

	public Image m_OrderImage;
	public Text m_NumberText;
	public GameObject m_TickIcon;

	public Sprite[] m_SpriteList;

	public int[] m_SpriteID;

	public GameObject m_StarEffectObject;
	bool m_EffectOn = true;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetOrder( int id, int number )
	{
		m_ID        = id;
		m_Number 	= number;

		m_RealNumber = number;

		// m_SpriteID and m_SpriteList are parallel arrays. An id that is not found leaves the
		// sprite unchanged.
		for ( int i = 0; i < m_SpriteID.Length; i++ )
		{
			if (id == m_SpriteID[i])
			{
				m_OrderImage.sprite = m_SpriteList[i];
				break;
			}
		}

		RefreshText();
	}

	void RefreshText()
	{
		m_NumberText.text = m_Number.ToString();
	}

	public bool IsFinish()
	{
		return m_Number <= 0;
	}

	public bool IsLogicalFinished()
	{
		return m_RealNumber <= 0;
	}
	/// <summary>
	/// Colored tiles match when their color equals m_ID. The other tile types match only one fixed
	/// order ID each, for example CHOCOLATE with ID 6. Each true result claims one unit. When
	/// nothing remains, it always returns false.
	/// </summary>
	public bool WillTake( TileType type, int color )
	{
		if (m_RealNumber > 0)
		{
			// Take cookies
			if ( type == TileType.COLOR || type == TileType.VERTICAL || type == TileType.HORIZONAL || type == TileType.WRAPPED )
			{
				if (color == m_ID)
				{
					m_RealNumber--;
					return true;
				}
			}
			else if ( type == TileType.CREAMCAKE_3 )
			{
				if ( m_ID == 7 ) 
				{
					m_RealNumber--;
					return true;
				}
			}

			else if ( type == TileType.CHOCOLATE )
			{
				if ( m_ID == 6 ) 
				{
					m_RealNumber--;
					return true;
				}
			}

			else if ( type == TileType.GREEN_JELLY )
			{
				if ( m_ID == 8 ) 
				{
					m_RealNumber--;
					return true;
				}
			}

			else if ( type == TileType.GIFT_BOX )
			{
				if ( m_ID == 9 ) 
				{
					m_RealNumber--;
					return true;
				}
			}
		}

		return false;
	}

	public void OnTake()
	{
		
		m_Number--;
		RefreshText();
		// The flag stays false during the one-second effect, so takes that overlap do not restart
		// it.
		if (m_EffectOn)
		{
			StartCoroutine(coStarEffect());
		}
		
		// Fires only on the step to exactly zero. Further takes go negative without firing again.
		if (m_Number == 0)
		{
			EventManager.TriggerEvent( "OrderCompleted" );
			OnComplete();
		}
	}

	public Vector3 GetFlyToPosition()
	{
		return m_OrderImage.transform.position;
	}

	public int GetID()
	{
		return m_ID;
	}

	public int GetRealNumber()
	{
		return m_RealNumber;
	}

	public int GetNumber()
	{
		return m_Number;
	}

	public void OnComplete()
	{
		m_TickIcon.SetActive(true);
		GetComponent<Animator>().enabled = true;
	}

	IEnumerator coStarEffect()
	{
		m_EffectOn = false;

		m_StarEffectObject.gameObject.SetActive(true);
		yield return Yielders.Get( 1f );
		m_StarEffectObject.gameObject.SetActive(false);
		
		m_EffectOn = true;
	}
}
