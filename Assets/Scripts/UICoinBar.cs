using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UICoinBar : MonoBehaviour
{
	public Text m_CoinText;
	UnityAction m_CoinChangeListener;
	
	void Awake()
	{
		RefreshCoinText();
		
		// Stored so one delegate instance is the one registered. Listening from Awake, the bar
		// also follows coins granted in other objects' Start (the daily gift on the map).
		m_CoinChangeListener = OnCoinChange;
		EventManager.StartListening("CoinChanged", m_CoinChangeListener);
	}

	void OnDestroy()
	{
		EventManager.StopListening("CoinChanged", m_CoinChangeListener);
	}

	void Start ()
	{
	}

	void Update ()
	{
	
	}
	
	public void OnCoinChange()
	{
		RefreshCoinText();
	}
	
	private void RefreshCoinText()
	{
		// The bool uses Unity's object check, so a missing or destroyed manager skips the update.
		if (GameManager.Instance)
		{
			m_CoinText.text = GameManager.Instance.GetCoin().ToString();
		}
	}
}
