/*
 * When the panel starts, it sends the current daily-gift day from the profile to every gift box.
 * coTest steps all boxes through days 1 to 7, one second apart.
 */
using UnityEngine;
using System.Collections;

public class UIDailyGifts : MonoBehaviour
{
	public UIGiftBox[] m_UIGiftBox;
	
	// Use this for initialization
	void Start()
	{
		for (int i = 0; i < m_UIGiftBox.Length; ++i)
		{
			m_UIGiftBox[i].SetCurrentDay(ProfileManager.Instance.dailyGift.GetDayCount());
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	IEnumerator coTest()
	{
		for (int i = 1; i <= 7; ++i)
		{
			for (int j = 0; j < m_UIGiftBox.Length; ++j)
			{
				m_UIGiftBox[j].SetCurrentDay(i);
			}
			
			yield return Yielders.Get(1f);
		}
	}
	
	public void PlayCloseSound()
	{
		SoundManager.Instance.PlayButtonClick ();
	}
}
