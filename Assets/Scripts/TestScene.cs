using UnityEngine;
using UnityEngine.SceneManagement;

public class TestScene : MonoBehaviour 
{
	GameObject m_Prefab;

	// Use this for initialization
	void Start () 
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	public void Load()
	{
		for(int i = 0; i < 1000; i ++)
		{
			// Loads the prefab and keeps it in m_Prefab, which Instantiate() relies on having been
			// set.
			m_Prefab = Resources.Load<GameObject>("Prefab/FxCookie");
			Instantiate(m_Prefab,Vector3.zero, Quaternion.identity);
		}
	}

	public void Instantiate()
	{
		for(int i = 0; i < 1000; i ++)
		{
			Instantiate(m_Prefab,Vector3.zero, Quaternion.identity);
		}
	}

	public void ReloadScene()
	{
		// Requires a scene named "TestScene" in the build settings.
		SceneManager.LoadScene("TestScene");
	}
}
