/*
 * Holds one order: a tile type, four accepted colors and a quantity, with two counters. WillTake
 * reserves a unit against m_RealQuantity before a tile arrives. Take spends m_Quantity, updates
 * the "Quantity" child text and pulses the highlight. SetOrder must run first, because it fills
 * the color array that both checks read.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheshireOrder : MonoBehaviour 
{
    private TileType m_Type;
    private int[] m_Color;
    private int m_Quantity;
    private int m_RealQuantity;

    public Sprite[] m_SpriteList;
    public Image[] m_OrderImage;

    public Animator[] m_Animator;
    public Animator[] m_Animator1;
    public Animator m_QuantityAnimator;

    // Use this for initialization
    void Start() 
    {
    }

    // Update is called once per frame
    void Update() 
    {
    }

    public void SetOrder(TileType type, int[] color, int quantity)
    {
		m_Type = type;
		m_Quantity = quantity;
		// Both counters start equal. WillTake lowers only the reserved count and Take lowers only
		// the shown count, so the two can differ while tiles are on their way.
		m_RealQuantity = m_Quantity;
		m_Color = color;

		for (var i = 0; i < 4; i++)
		{
		    // Needs at least four order images and four colors, each color being a valid index
		    // into m_SpriteList.
		    m_OrderImage[i].sprite = m_SpriteList[color[i]];
		}

        SetQuantityLeft(quantity);

        Appear();
    }

    public void SetQuantityLeft(int quantity)
    {
		m_Quantity = quantity;
        transform.Find("Quantity").GetComponent<Text>().text = m_Quantity.ToString();
    }

    /// <summary>
    /// For COLOR orders the color must match one of the four; other types match on type alone. For
    /// example, with quantity 2, the third call returns false and reserves nothing.
    /// </summary>
    public bool WillTake(TileType type, int color)
    {
		if (m_Type == TileType.COLOR)
		{
			if (m_Type == type)
			{
				if (    color == m_Color[0] ||
					color == m_Color[1] ||
					color == m_Color[2] ||
					color == m_Color[3])
				{
					if (m_RealQuantity > 0)
					{
						--m_RealQuantity;
						return true;
					}
				}
			}
		}
		else
		{
			if (m_Type == type)
			{
				if (m_RealQuantity > 0)
				{
					--m_RealQuantity;
					return true;
				}
			}
		}
		
		return false;
    }
    public bool Take(TileType type, int color)
    {
		if (m_Type == TileType.COLOR)
		{
			if (m_Type == type)
			{
				if (    color == m_Color[0] ||
					color == m_Color[1] ||
					color == m_Color[2] ||
					color == m_Color[3])
				{
					if (m_Quantity > 0)
					{
						SetQuantityLeft(m_Quantity - 1);
						m_QuantityAnimator.SetTrigger("Hightlight");
						return true;
					}
				}
			}
		}
		else
		{
			if (m_Type == type)
			{
				if (m_Quantity > 0)
				{
					SetQuantityLeft(m_Quantity - 1);
					m_QuantityAnimator.SetTrigger("Hightlight");
					return true;
				}
			}
		}
		return false;
    }

	public void Hightlight()
	{
		m_QuantityAnimator.SetTrigger("Hightlight");
	}

    /// <summary>
    /// True only after every unit has been both reserved and delivered.
    /// </summary>
    public bool IsCompleted()
    {
        return m_Quantity == 0 && m_RealQuantity == 0;
    }

    public TileType GetType()
    {
        return m_Type;
    }

    public int GetQuantity()
    {
        return m_Quantity;
    }

    public void Appear()
    {
        GetComponent<Animator>().SetTrigger("Appear");
    }

    public void Disappear()
    {
        GetComponent<Animator>().SetTrigger("DisAppear");
    }
}
