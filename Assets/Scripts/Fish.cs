/*
 * Holds a fish piece's footprint on the board and maps it to a size category, sprite and rotation.
 * SetSize must run before GetScaleDuringMovement, which reads the m_Size it sets.
 * GetTargetRotation reads width and height directly.
 */
using UnityEngine;

public class Fish : MonoBehaviour 
{
	public int m_Width;
	public int m_Height;
	
	private BoardPosition m_Pos;
	
	public BoardPosition Position
	{
		get
		{
			return m_Pos;
		}
		set
		{
			m_Pos = value;
		}
	}
    public SpriteRenderer m_Image;
    public Sprite[] m_SpriteList;

	private FishSize m_Size;
	
	public int Width
	{
		get
		{
			return m_Width;
		}
	}
	
	public int Height
	{
		get
		{
			return m_Height;
		}
	}

	// Use this for initialization
	void Start () 
	{
	
    }

	// Update is called once per frame
	void Update () 
	{
	
    }

    /// <summary>
    /// A 1x1 fish uses sprite 0 and any other square uses sprite 1. 1x2 and 2x1 share sprite 2, and
    /// 2x3 and 3x2 share sprite 3, with the taller shape turned -90 degrees. Any other size leaves
    /// m_Size, the sprite and the rotation unchanged.
    /// </summary>
    public void SetSize(int width, int height)
	{
		m_Width = width;
		m_Height = height;

		if( width == height )
		{
			if( width == 1 ) 
			{
				m_Size = FishSize.SQUARE11;
				m_Image.sprite = m_SpriteList[0];
				m_Image.transform.rotation = Quaternion.Euler(0, 0, 0 );
			}
			else 
			{
				m_Size = FishSize.SQUARE22;
				m_Image.sprite = m_SpriteList[1];
				m_Image.transform.rotation = Quaternion.Euler(0, 0, 0 );
			}
		}
		else if( m_Width == 1 && m_Height == 2)
		{
			m_Size = FishSize.RECT12;
			m_Image.sprite = m_SpriteList[2];
			m_Image.transform.rotation = Quaternion.Euler(0, 0, -90 );
		}
		else if( m_Width == 2 && m_Height == 1)
		{
			m_Size = FishSize.RECT12;
			m_Image.sprite = m_SpriteList[2];
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0 );
		}
		else if( m_Width == 2 && m_Height == 3 )
		{
			m_Size = FishSize.RECT23;
			m_Image.sprite = m_SpriteList[3];
			m_Image.transform.rotation = Quaternion.Euler(0, 0, -90 );
		}
		else if( m_Width == 3 && m_Height == 2 )
		{
			m_Size = FishSize.RECT23;
			m_Image.sprite = m_SpriteList[3];
			m_Image.transform.rotation = Quaternion.Euler(0, 0, 0 );
		}
	}

	/// <summary>
	/// 2x2 and 2x3 sizes shrink to half scale while moving, and 1x1 and 1x2 keep full scale. For
	/// any other m_Size value, the caller's values stay as passed.
	/// </summary>
	public void GetScaleDuringMovement( ref float startScale, ref float endScale )
	{
		switch( m_Size )
		{
		case FishSize.SQUARE11:
			startScale = 1.0f;
			endScale = 1.0f;
			break;
		case FishSize.RECT12:
			startScale = 1.0f;
			endScale = 1.0f;
			break;
		case FishSize.SQUARE22:
			startScale = 1.0f;
			endScale = 0.5f;
			break;
		case FishSize.RECT23:
			startScale = 1.0f;
			endScale = 0.5f;
			break;

		}
	}

	/// <summary>
	/// Squares return -225, tall shapes -90, wide shapes -180, and any other footprint 0.
	/// </summary>
	public float GetTargetRotation()
	{
		if (m_Width == m_Height) 
		{
			return -225;
		} 
		else if (m_Width == 1 && m_Height == 2) 
		{
			return -90;
		} 
		else if (m_Width == 2 && m_Height == 1) 
		{
			return -180;
		} 
		else if (m_Width == 2 && m_Height == 3) 
		{
			return -90;
		} 
		else if (m_Width == 3 && m_Height == 2) 
		{
			return -180;
		}
		return 0;
	}
}
