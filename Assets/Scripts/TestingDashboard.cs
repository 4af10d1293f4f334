using UnityEngine;
using UnityEngine.UI;

public class TestingDashboard : MonoBehaviour 
{
	public Text m_Text;

	public TestingDashboard()
	{}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	/// <summary>
	/// Throws if m_Text has not been assigned.
	/// </summary>
	public void SetText(string s)
	{
		m_Text.text = s;
	}
}
