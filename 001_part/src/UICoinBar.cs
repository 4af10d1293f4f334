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
		
		// Stored so one delegate instance is the one registered.
		m_CoinChangeListener = OnCoinChange;
	}

	void Start ()
	{
		EventManager.StartListening("CoinChanged", m_CoinChangeListener);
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
		// The explicit bool uses Unity's object check, so a missing or destroyed manager skips the
		// update.
		if ((bool) GameManager.Instance)
		{
			m_CoinText.text = GameManager.Instance.GetCoin().ToString();
		}
	}
}
