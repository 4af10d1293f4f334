/*
 * Fills one quest row with its description, a collected/target count and a progress bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuest : MonoBehaviour {

    public RectTransform m_ImageProgress;
    public Text m_TextProgress;
    public Text m_TextDescription;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        
    }

    public void SetQuest(Quest q) {
        m_TextDescription.text = q.GetDescription();
        m_TextProgress.text = q.collected + "/" + q.targetNumber;
        // Width is linear: 3 of 4 collected gives 600 * 3 / 4 = 450.
        m_ImageProgress.sizeDelta = new Vector2(600f * q.collected / q.targetNumber, m_ImageProgress.sizeDelta.y);
    }
}
