using UnityEngine;

public class FlyCoin : MonoBehaviour {

    /// <summary>
    /// Holds the number shown on a flying coin.
    /// </summary>
    public StyleText m_TextCoin;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void SetAmount(int amount)
    {
        m_TextCoin.SetText(amount.ToString());
    }
}
