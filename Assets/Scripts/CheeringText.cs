/*
 * Picks one of four cheer images and plays its matching sound according to a score, using a sprite
 * list and renderer assigned on the component.
 */
using UnityEngine;

public class CheeringText : MonoBehaviour 
{
	public Sprite[] m_SpriteList;
	public SpriteRenderer m_TextImage;

    // Use this for initialization
    void Start() 
    {
    }

    // Update is called once per frame
    void Update() 
    {
    }

	/// <summary>
	/// The bands are up to 20, 21 to 35, 36 to 50, and above 50. For example, 40 passes the first
	/// two tests and gets index 2. The list must hold at least four sprites.
	/// </summary>
	public void SetScore(int score)
	{
		if (score <= 20)
		{
			m_TextImage.sprite = m_SpriteList[0];
			SoundManager.Instance.PlaySweet();
		}
		else if (score <= 35)
		{
			m_TextImage.sprite = m_SpriteList[1];
			SoundManager.Instance.PlayDelicious();
		}
		else if (score <= 50)
		{
			m_TextImage.sprite = m_SpriteList[2];
			SoundManager.Instance.PlayWonderful();
		}
		else
		{
			m_TextImage.sprite = m_SpriteList[3];
			SoundManager.Instance.PlayFantastic();
		}
	}
}
