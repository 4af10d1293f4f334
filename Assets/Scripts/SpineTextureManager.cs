/*
 * Puts textures into two groups of shared materials, one for the progression map and one for
 * gameplay, by decoding image bytes stored as TextAssets under Resources/Textures, and destroys
 * them again to free memory. Each path array matches its material array by index. Loads and
 * releases run as coroutines that handle one material per frame and then call the optional
 * completion delegate, so callers order their scene work through that callback. The static
 * Instance is set in Awake, and in the Windows editor Start fills the gameplay materials at once.
 */
using UnityEngine;
using System.Collections;

public class SpineTextureManager : MonoBehaviour
{
    /// <summary>
    /// Called once a load or release coroutine has gone through every material. Passing null is
    /// allowed.
    /// </summary>
    public delegate void TaskCompleteDelegate();

    public Material[] m_ProgMapMatList;
    public string[] m_ProgMapTexturePath;

    public Material[] m_IngameMatList;
    public string[] m_IngameTexturePath;

    public string[] m_SpriteTextureIngamePath;
    public string[] m_SpriteTextureProgMap;

    public int[] m_Boss;
    public int[] m_Guess;
    public int[] m_Fish;
    public int[] m_Cookie;
    public int[] m_All;
    LevelInfo m_LevelInfo;


    static private SpineTextureManager m_sInstance = null;
    bool bFirst = true;
    static public SpineTextureManager Instance
    {
        get { return m_sInstance; }
    }

    void Awake()
    {
        m_sInstance = this;
    }

    // Use this for initialization
    void Start ()
    {
        // Loaded synchronously here. Each failure is logged with its index and the loop moves on,
        // so one bad path still leaves the other materials filled.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            for (int i = 0; i < m_IngameMatList.Length; i++)
            {
                try
                {
                    m_IngameMatList[i].mainTexture = LoadTextureFromBytesFile(m_IngameTexturePath[i]);
                }
                catch (System.Exception e)
                {
                    Debug.Log("Error: " + i + " " + e.Message);
                }
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {	
	}

    public void LoadProgMapTexture(TaskCompleteDelegate onComplete)
    {
        this.StartCoroutine(coLoadProgmapTexture(onComplete));
    }

    public void LoadIngameTexture(TaskCompleteDelegate onComplete)
    {
        this.StartCoroutine(coLoadIngameTexture(onComplete));
    }

    public void ReleaseProgMapTexture(TaskCompleteDelegate onComplete)
    {
        this.StartCoroutine(coReleaseProgmapTexture(onComplete));
    }

    public void ReleaseIngameTexture(TaskCompleteDelegate onComplete)
    {
        this.StartCoroutine(coReleaseIngameTexture(onComplete));
    }

    /// <summary>
    /// Yields after each texture so decoding is spread over frames. onComplete fires only after the
    /// last one.
    /// </summary>
    IEnumerator coLoadProgmapTexture(TaskCompleteDelegate onComplete)
    {
        for (int i = 0; i < m_ProgMapMatList.Length; i++)
        {
            // A release keeps the texture at index 3, so it is loaded only once.
            if (i == 3 && m_ProgMapMatList[i].mainTexture != null) continue;

            m_ProgMapMatList[i].mainTexture = LoadTextureFromBytesFile(m_ProgMapTexturePath[i]);
            yield return Yielders.EndOfFrame;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    IEnumerator coReleaseProgmapTexture(TaskCompleteDelegate onComplete)
    {
        for (int i = 0; i < m_ProgMapMatList.Length; i++)
        {
            if (i == 3) continue;

            if (m_ProgMapMatList[i].mainTexture != null)
            {
                // DestroyImmediate frees the texture now rather than at frame end. Clearing
                // mainTexture lets a second release skip this slot, and a frame is yielded only
                // when something was destroyed.
                DestroyImmediate(m_ProgMapMatList[i].mainTexture);
                m_ProgMapMatList[i].mainTexture = null;
                yield return Yielders.EndOfFrame;
            }          
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    IEnumerator coLoadIngameTexture(TaskCompleteDelegate onComplete)
    {                
        // The level comes from Refrigerator.Instance.LevelToPlay, which must be set before
        // loading. The result is kept in m_LevelInfo for IsNeedToLoadSpine.
        m_LevelInfo = LevelInfo.GetLevelInfo(Refrigerator.Instance.LevelToPlay);
        for (int i = 0; i < m_IngameMatList.Length; i++)
        {
            m_IngameMatList[i].mainTexture = LoadTextureFromBytesFile(m_IngameTexturePath[i]);
            yield return Yielders.EndOfFrame;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    IEnumerator coReleaseIngameTexture(TaskCompleteDelegate onComplete)
    {
        for (int i = 0; i < m_IngameMatList.Length; i++)
        {
            if (m_IngameMatList[i].mainTexture != null)
            {
                DestroyImmediate(m_IngameMatList[i].mainTexture);
                m_IngameMatList[i].mainTexture = null;
                yield return Yielders.EndOfFrame;
            }
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Returns null when no TextAsset exists at Resources/Textures/path, and callers then assign
    /// that null to the material. LoadImage resizes the 0×0 texture to the size of the decoded PNG
    /// or JPG.
    /// </summary>
    public Texture2D LoadTextureFromBytesFile(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>("Textures/" + path);
        if (asset == null)
            return null;
        Texture2D texture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
        texture.LoadImage(asset.bytes);
        
        // The texture is named after the last path segment, so "Ingame/board" becomes "board". A
        // path with no slash is used whole.
        if(path.Contains("/"))
        {
            string[] pathParts = path.Split('/');
            texture.name = pathParts[pathParts.Length-1];

        }
        else
        {
            texture.name = path;
        }

        return texture;
    }

    bool IsNeedToLoadSpine(int idx)
    {
        switch(m_LevelInfo.m_LevelTarget.m_TargetType)
        {
            case LevelTargetType.ORDER:
                {
                    for(int i=0;i<m_Guess.Length;i++)
                    {
                        if (m_Guess[i] == idx)
                            return true;
                    }
                    break;
                }
            case LevelTargetType.ICE_CREAM:
                {
                    for (int i = 0; i < m_Fish.Length; i++)
                    {
                        if (m_Fish[i] == idx)
                            return true;
                    }
                    break;
                }
            case LevelTargetType.COOKIE:
                {
                    for (int i = 0; i < m_Cookie.Length; i++)
                    {
                        if (m_Cookie[i] == idx)
                            return true;
                    }
                    break;
                }
            case LevelTargetType.BOSS:
                {
                    for (int i = 0; i < m_Boss.Length; i++)
                    {
                        if (m_Boss[i] == idx)
                            return true;
                    }
                    break;
                }
            default:
                break;
        }

        // check all
        for (int i = 0; i < m_All.Length; i++)
        {
            if (m_All[i] == idx)
                return true;
        }
        return true;
    }
}
