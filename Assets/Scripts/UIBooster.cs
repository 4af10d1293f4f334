/*
 * Shows one booster button's remaining count and its selected state. Awake finds the child texts
 * by path, so the object needs Image1/Text and Image1/TextPlus. Start hides the button until
 * boosts are unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBooster : MonoBehaviour
{
	private Text m_NumberText;
	private Text m_PlusText;
	
	public bool IsSelected
	{
		get{return m_IsSelected;}
	}
	
	private bool m_IsSelected;

	// Use this for initialization
	void Awake ()
	{
		m_NumberText = this.transform.Find("Image1/Text").GetComponent<Text>();
		m_PlusText = this.transform.Find("Image1/TextPlus").GetComponent<Text>();
	}
	
	void Start()
	{
		if (!GameManager.Instance.IsBoostUnlocked())
		{
			this.gameObject.SetActive(false);
		}
		else
		{
			this.gameObject.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void SetBoosterLeft(int num)
	{
		// A count of zero or less swaps the number for a plus sign.
		if (num > 0)
		{
			m_NumberText.gameObject.SetActive(true);
			m_NumberText.text = num.ToString();
			
			m_PlusText.gameObject.SetActive(false);
		}
		else
		{
			m_NumberText.gameObject.SetActive(false);
			m_PlusText.gameObject.SetActive(true);
		}
	}
	
	public void OnSelect()
	{
		SoundManager.Instance.PlayButtonClick();
		m_IsSelected = true;
		
		this.GetComponent<Animator>().Play("btnBoostSelfi", 0);
	}
	
	public void OnDeSelect()
	{
		SoundManager.Instance.PlayButtonClick();
		
		// Only a selected button goes back to the idle animation.
		if (m_IsSelected)
		{
			this.GetComponent<Animator>().Play("btnBoostIdle", 0);
		}
		
		m_IsSelected = false;
	}
}
