/*
 * Shows a cake stage by a 1-based number. Play12 and Play23 move it to stages 2 and 3.
 */
using UnityEngine;

public class CreamCake : MonoBehaviour 
{
    public Sprite[] m_CreamCakeSprites;
    public SpriteRenderer m_CreamCakeSpriteRenderer;

	public void SetCake(int cake)
	{
		m_CreamCakeSpriteRenderer.sprite = m_CreamCakeSprites[cake - 1];
	}

    public void Play12()
    {
        SetCake(2);
    }

    public void Play23()
    {
        SetCake(3);
    }
}
