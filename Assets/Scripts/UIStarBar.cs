/*
 * Shows a level's earned stars, either at once with ShowStar or one by one with PlayEffect. The
 * animated path may also start a video ad once all stars are shown.
 */
using UnityEngine;
using System.Collections;

public class UIStarBar : MonoBehaviour
{
    public GameObject[] m_Stars;
    public GameObject[] m_StarsEffect;

	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void PlayEffect(int star)
    {
        StartCoroutine(coStarEffect(star));
    }

    IEnumerator coStarEffect(int star)
    {
        // All three stars shrink to zero scale and lose their effect first, so replaying starts
        // from an empty bar. The arrays need three entries.
        for (int i = 0; i < 3; ++i)
        {
            m_Stars[i].transform.localScale = Vector3.zero;
            m_StarsEffect[i].gameObject.SetActive(false);
        }

        // star must not exceed the array lengths. Each star bounces to 1.33 scale over 0.5 s, and
        // its effect and sounds start only after that wait.
        for (int i = 0; i < star; ++i)
        {
            LeanTween.scale(m_Stars[i], new Vector3(1.33f, 1.33f, 1.33f), 0.5f).setEase(LeanTweenType.easeOutBounce);
            yield return Yielders.Get(0.5f);
            m_StarsEffect[i].gameObject.SetActive(true);
            SoundManager.Instance.PlayStarEffect();

            SoundManager.Instance.PlayStarUp();
        }

        // The ad check runs after the last star. Before showing the video it resets endGameCount
        // to 0 and turns off the first-ads override.
        if (GameManager.Instance.IsTimeToShowAds())
        {
            GameManager.Instance.DisableFirstAdsOverride();
            GameManager.Instance.endGameCount = 0;
            GameManager.Instance.ShowVideoAds();
        }
    }

    /// <summary>
    /// ShowStar only turns stars on or off and leaves their scale as it is.
    /// </summary>
    public void ShowStar(int star)
    {
        for (int i = 0; i < 3; ++i)
        {
            m_Stars[i].gameObject.SetActive(false);
        }

        Debug.Log("STAR: " + star);

        for (int i = 0; i < star; ++i)
        {
            m_Stars[i].gameObject.SetActive(true);
        }
    }
}
