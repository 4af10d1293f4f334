/*
 * Draws one day box of a daily-gift row. SetCurrentDay takes the reached day, folds anything past
 * 7 back into a seven-day cycle, and labels this box with its day number plus one added week per
 * fold. It then picks one of three looks: past, current or future. Each look switches between the
 * on and off day labels, the amount and the check icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGiftBox : MonoBehaviour {
	public GameObject m_StyleTextOn;
	public GameObject m_StyleTextOff;

	public GameObject m_TextAmount;

	public GameObject m_CheckIcon;

	public Image m_BackgroundImage;
	public Sprite m_CurrentDaySprite;


	public int m_Day;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// With m_Day 3 and day 10, the loop runs once: day becomes 3 and realday 10. The label reads
	/// "Day 10", and since m_Day equals day, the box shows as current.
	/// </summary>
	public void SetCurrentDay(int day)
	{
		int realday = m_Day;
		bool isAddDay = false;
		while (day > 7)
		{
			day -= 7;
			realday += 7;
			isAddDay = true;
		}

		// Only the seventh box, and only once the day passed 7, swaps its Prize child for Prize1
		// and sets its amount text to "50".
		if ( isAddDay && m_Day == 7 )
		{
			transform.Find("Prize").gameObject.SetActive( false );
			transform.Find("Prize1").gameObject.SetActive( true );

			transform.Find("TextAmount").GetComponent<StyleText>().SetText( "50" );
		}

		m_StyleTextOn.GetComponent<StyleText>().SetText("Day " + realday);
		m_StyleTextOff.GetComponent<StyleText>().SetText("Day " + realday);

		if (m_Day < day)
		{
			SetAsPastDay();
		}
		else if (m_Day == day)
		{
			SetAsCurrentDay();
		}
		else
		{
			SetAsFutureDay();
		}
	}

	/// <summary>
	/// The past look shows the off label and the check icon and hides the amount. It leaves the
	/// background sprite as it is.
	/// </summary>
	public void SetAsPastDay()
	{
		m_StyleTextOff.gameObject.SetActive(true);
		m_StyleTextOn.gameObject.SetActive(false);

		m_TextAmount.gameObject.SetActive(false);

		m_CheckIcon.gameObject.SetActive(true);
	}

	public void SetAsFutureDay()
	{
		m_StyleTextOff.gameObject.SetActive(false);
		m_StyleTextOn.gameObject.SetActive(true);

		m_TextAmount.gameObject.SetActive(true);

		m_CheckIcon.gameObject.SetActive(false);
	}

	public void SetAsCurrentDay()
	{
		m_StyleTextOff.gameObject.SetActive(false);
		m_StyleTextOn.gameObject.SetActive(true);

		m_TextAmount.gameObject.SetActive(true);

		m_CheckIcon.gameObject.SetActive(false);

		m_BackgroundImage.sprite = m_CurrentDaySprite;
	}
}
