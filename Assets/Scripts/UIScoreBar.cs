/*
 * Maps a score onto a star progress bar. SetStarScore stores three thresholds and must come before
 * SetScore. SetScore turns the score into a target on the m_StarRot scale and pops each star the
 * first time it is reached, while Update eases the fill toward that target.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIScoreBar : MonoBehaviour {
    public float[] m_StarRot;
    public Image m_MidImage;
    public GameObject[] m_StarList;
    public GameObject[] m_StarEffect;
    int[] m_StarScore = new int[3];
    /// <summary>
    /// Highest star already unlocked, -1 for none, so each star animates once.
    /// </summary>
    int m_CurrentStart = -1;
    int m_CurrentProgress;
    float m_Target;
    float m_Current;

    public UIScoreText m_ScoreText;
    // Use this for initialization
    void Start () {
        m_Current = 0;
    }
	
	// Update is called once per frame
	void Update () {
        if (!Mathf.Approximately(m_Current, m_Target)) {
            m_Current = Mathf.Lerp(m_Current, m_Target, Time.deltaTime*10);
            // Fill is the eased fraction of the target, scaled by 0 before the first star, 0.5
            // after it and 1 after the second or third, then clamped to 0..1.
            float t = m_Current / m_Target;
            float fillScale = 0;
            switch(m_CurrentProgress) {
                case -1:
                    fillScale = 0;
                    break;
                case 0:
                    fillScale = 0.5f;
                    break;
                case 1:
                    fillScale = 1f;
                    break;
                case 2:
                    fillScale = 1f;
                    break;
            }
            t = Mathf.Clamp(t * fillScale, 0, 1);
            m_MidImage.fillAmount = t;
        }
	}

    public void SetStarScore(int s1,int s2,int s3) {
        m_StarScore[0] = s1;
        m_StarScore[1] = s2;
        m_StarScore[2] = s3;
    }

    public void SetScore(int score) {
        // Thresholds 100, 200, 300 with m_StarRot 0, 10, 20, 30: score 150 reaches star 0, so
        // target is 10 plus (50 / 100) * 10 = 15. After the third star nothing is added; m_StarRot
        // needs four entries.
        float target = m_StarRot[0];
        int starLevel = -1;
        for (int i = 0; i < 3; i++) {
            if (score >= m_StarScore[i]) {
                target = m_StarRot[1 + i];
                starLevel = i;
                if (i > m_CurrentStart) {
                    m_CurrentStart = i;
                    StartCoroutine(UnlockStar(i));
                }
            }
        }
        if (starLevel < 2) {
            if (starLevel < 0) {
                float delta = (float)score;
                target += (delta / m_StarScore[0]) * (m_StarRot[1] - m_StarRot[0]);
            }
            else {
                float delta = (float)score - m_StarScore[starLevel];
                target += (delta / (m_StarScore[starLevel + 1] - m_StarScore[starLevel])) * (m_StarRot[starLevel + 2] - m_StarRot[starLevel + 1]);
            }
        }
        m_CurrentProgress = starLevel;
        m_Target = target;
        m_ScoreText.SetScore(score);
    }

    IEnumerator UnlockStar(int i) {
        m_StarList[i].gameObject.SetActive(true);
        m_StarList[i].transform.localScale = new Vector3(0, 0, 0);
        LeanTween.scale(m_StarList[i], new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBounce);
        yield return Yielders.Get(0.5f);
        m_StarEffect[i].SetActive(true);
    }
}
