/*
 * Sets a conveyor tile's sprite, flips and rotation from the direction codes of its previous and
 * next neighbours, and stores its board position.
 */
using UnityEngine;

public class Convayor : MonoBehaviour 
{
    private BoardPosition m_Pos;
	public SpriteRenderer m_Image;
	public Sprite[] m_SpriteList;
	public int m_Prev;
	public int m_Next;

    public BoardPosition Position
    {
        get { return m_Pos; }
        set { m_Pos = value; }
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
	/// Each ordered pair of distinct codes 1 to 4 maps to one of three sprites plus flips. Mirrored
	/// pairs reuse a sprite, for example 1 to 2 uses sprite 1 flipped in x, and 3 to 2 uses sprite
	/// 1 unflipped.
	/// </summary>
	public void SetConvayor(int prev, int next)
	{
		m_Prev = prev;
		m_Next = next;
		if (prev == 1 && next == 2)
		{
			m_Image.sprite = m_SpriteList[1];
			m_Image.flipX = true;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 1 && next == 3)
		{
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = true;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 1 && next == 4)
		{
			m_Image.sprite = m_SpriteList[1];
			m_Image.flipX = true;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 2 && next == 1)
		{
			m_Image.sprite = m_SpriteList[0];
			m_Image.flipX = true;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 2 && next == 3)
		{
			m_Image.sprite = m_SpriteList[0];
			m_Image.flipX = false;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 2 && next == 4)
		{
			// This case and 4 to 2 are the only ones that rotate, by +90 and -90 degrees around z,
			// using sprite 2 flipped in y.
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = false;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
		}
		else if (prev == 3 && next == 1)
		{
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = false;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 3 && next == 2)
		{
			m_Image.sprite = m_SpriteList[1];
			m_Image.flipX = false;
			m_Image.flipY = false;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 3 && next == 4)
		{
			m_Image.sprite = m_SpriteList[1];
			m_Image.flipX = false;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 4 && next == 1)
		{
			m_Image.sprite = m_SpriteList[0];
			m_Image.flipX = true;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (prev == 4 && next == 2)
		{
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = false;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
		}
		else if (prev == 4 && next == 3)
		{
			m_Image.sprite = m_SpriteList[0];
			m_Image.flipX = false;
			m_Image.flipY = true;
			m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else
		{
			// Equal codes or codes outside 1 to 4 land here. This branch leaves the rotation as
			// set by any earlier call.
			m_Image.sprite = m_SpriteList[2];
			m_Image.flipX = false;
			m_Image.flipY = false;
		}
	}
}
