/*
 * Keeps a Text showing the coin count with a count-up effect. Refresh runs on CoinChanged, writes
 * the new total at once and sets m_Target. Update then rewrites the text from a value lerped
 * toward m_Target until the two are roughly equal.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoinListener : MonoBehaviour
{
	private Text m_CoinText;
	private float m_CurrentDisplay;
	private float m_Target;
	private Animator m_Animator;

	// Use this for initialization
	void Start ()
	{
		m_Animator = this.GetComponent<Animator>();
		m_CoinText = this.GetComponent<Text>();
		this.Refresh();
		
		EventManager.StartListening("CoinChanged", this.Refresh);
	}

	void OnDestroy()
	{
		EventManager.StopListening("CoinChanged", this.Refresh);
	}
	
	void OnEnable()
	{
		this.ForceRefresh ();
	}
	
	void Update ()
	{
		if (!Mathf.Approximately(m_CurrentDisplay, m_Target))
		{
			m_CurrentDisplay =Mathf.Lerp(m_CurrentDisplay, m_Target, Time.deltaTime * 10);
			m_CoinText.text = Mathf.RoundToInt(m_CurrentDisplay).ToString();
		}
	}
	
	public void Refresh()
	{
		if (m_Animator)
		{
			m_Animator.SetTrigger("Hightlight");	
		}
		
		m_Target = GameManager.Instance.GetCoin();
		m_CoinText.text = GameManager.Instance.GetCoin().ToString();
	}
	
	public void ForceRefresh()
	{
		// The lerp restarts from the last target. The text is guarded because OnEnable can run
		// before Start has fetched the Text.
		m_CurrentDisplay = m_Target;
		m_Target = GameManager.Instance.GetCoin();
		
		if (m_CoinText)
		{
			m_CoinText.text = GameManager.Instance.GetCoin().ToString();
		}
	}
}
