/*
 * Sets the Left and Right child sprites from m_SpriteList using the two given indices.
 */
using UnityEngine;

public class CellBorder : MonoBehaviour {

    public Sprite[] m_SpriteList;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	public void SetSprite(int l,int r)
	{
		transform.Find ("Left").GetComponent<SpriteRenderer> ().sprite = m_SpriteList [l];
		transform.Find ("Right").GetComponent<SpriteRenderer> ().sprite = m_SpriteList [r];
	}
}
