/*
 * Drives the additive loading scene through animation events and load callbacks. Start shows a
 * random tip and begins loading textures for NextScene. When the appear animation ends, the
 * previous scene unloads, NextScene starts loading with activation held, and the other texture set
 * is released. Update lets the scene activate only once the load reaches 0.9, two seconds have
 * passed, and both texture callbacks have fired. coDoLater then makes the new scene active, frees
 * memory and plays the disappear animation. That animation's end event unloads LoadingScene
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILoadingScene : MonoBehaviour {

	AsyncOperation task;

	float				m_StartLoadTime;

	bool				m_LoadDone = false;

	public UILoadingBar m_LoadingBar;

	Scene 				m_LoadingScene;

	public Image		m_TutImage;
	public string[]		m_TutSpritePath;

	public StyleText	m_TipText;


	bool 				m_LoadResourceFinish = false;
	bool				m_ReleaseResourceFinish = false;
	// Use this for initialization
	void Awake()
	{
		// Restores the camera position that UILevelInfo.OnPlay stored before the switch.
		Camera.main.transform.position = Refrigerator.Instance.previousCameraPos;
	}
	void Start () {


		int tip = Random.Range( 0 , m_TutSpritePath.Length);
		m_TipText.SetText( GlobalConfig.sTipString[tip] );
		if ( Refrigerator.Instance.NextScene.Equals("PlayScene") )
		{
			SpineTextureManager.Instance.LoadIngameTexture(OnLoadComplete);
		}
		else if ( Refrigerator.Instance.NextScene.Equals("ProgMap") )
		{
			SpineTextureManager.Instance.LoadProgMapTexture(OnLoadComplete);
		}
		else if ( Refrigerator.Instance.NextScene.Equals("ProgMapEvent1") )
		{
			SpineTextureManager.Instance.LoadProgMapTexture(OnLoadComplete);
		}

	}
	
	// Update is called once per frame
	void Update () {

		if ( task != null )
		{
			// With activation held, progress stops at 0.9, so adding 0.1 lets a held load show
			// 100. For example, 0.45 shows 55.
			float progress = (task.progress + 0.1f) * 100;
			m_LoadingBar.SetProgress( progress );

			if ( task.progress >= 0.9f && Time.time - m_StartLoadTime > 2)
			{
				// m_LoadDone makes this release and coroutine run only once.
				if ( !m_LoadDone && m_LoadResourceFinish && m_ReleaseResourceFinish )
				{
					m_LoadDone = true;
					task.allowSceneActivation = true;
					StartCoroutine( coDoLater( ));
				}

			}
		}
		
	}

	IEnumerator coUnloadAndLoadNewScene()
	{
		Debug.Log ("Unload: " + Refrigerator.Instance.PreviousScene);

		yield return new WaitForEndOfFrame();

		AsyncOperation ao = SceneManager.UnloadSceneAsync( Refrigerator.Instance.PreviousScene );

		while (!ao.isDone)
		{
			yield return new WaitForEndOfFrame();
		}

		m_StartLoadTime = Time.time;

		task = SceneManager.LoadSceneAsync( Refrigerator.Instance.NextScene , LoadSceneMode.Additive );

		// Holds the new scene at 0.9 until Update allows activation.
		task.allowSceneActivation = false;

		yield return task;
	}

	IEnumerator coUnloadLoadingScene()
	{
		yield return new WaitForEndOfFrame();

		AsyncOperation ao = SceneManager.UnloadSceneAsync( "LoadingScene" );

		while (!ao.isDone )
		{
			yield return new WaitForEndOfFrame();
		}
	}

	public void OnAppearAnimEnded()
	{
		m_LoadingScene = SceneManager.GetActiveScene();
		StartCoroutine(coUnloadAndLoadNewScene());

		
		// Releases the texture set that the destination does not use, which is the opposite of
		// what Start loads.
		if ( Refrigerator.Instance.NextScene.Equals("PlayScene") )
		{
			SpineTextureManager.Instance.ReleaseProgMapTexture(OnReleaseCompleted);
		}
		else if ( Refrigerator.Instance.NextScene.Equals("ProgMap") )
		{
			SpineTextureManager.Instance.ReleaseIngameTexture(OnReleaseCompleted);
		}
		else if ( Refrigerator.Instance.NextScene.Equals("ProgMapEvent1") )
		{
			SpineTextureManager.Instance.ReleaseIngameTexture(OnReleaseCompleted);
		}
		
	}

	public void OnDisAppearAnimEnded()
	{
		StartCoroutine( coUnloadLoadingScene() );
	}

	IEnumerator coDoLater()
	{
		yield return new WaitForSeconds(1f);
		Scene s = SceneManager.GetSceneByName(Refrigerator.Instance.NextScene);

		// SetActiveScene needs a loaded scene, so this waits for the load to finish first.
		while (!s.isLoaded)
		{
			yield return new WaitForEndOfFrame();
		}
		
		SceneManager.SetActiveScene(s);

		System.GC.Collect();
        Resources.UnloadUnusedAssets();

		GetComponent<Animator>().Play("LoadingDisAppear");


	}

	public void OnLoadComplete()
	{
		m_LoadResourceFinish = true;
	}

	public void OnReleaseCompleted()
	{
		m_ReleaseResourceFinish = true;
	}
}
