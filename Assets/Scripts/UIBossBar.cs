/*
 * Animates a two-colour bar split by score, with a random jitter. Update eases m_Current toward
 * m_Target and adds an offset that random-walks by m_Delta within plus or minus m_Bound. Both
 * halves are laid out over a 984-unit width.
 */
using UnityEngine;

public class UIBossBar : MonoBehaviour
{
	public RectTransform m_Green;
	public RectTransform m_Red;
	public float m_Current;
	public float m_Target;
	public float m_Offset;
	public float m_Delta;
	public float m_Bound;

	// Use this for initialization
	void Start ()
	{
		m_Current = 0.5f;
		m_Target = 0.5f;
		this.SetGreenPercentage(0.5f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_Current = Mathf.Lerp(m_Current, m_Target, Time.deltaTime * 5f);
		
		this.SetGreenPercentage(m_Current + m_Offset);
		if (Random.Range(0, 2) == 0)
		{
			m_Offset += m_Delta;
		}
		else
		{
			m_Offset -= m_Delta;
		}
		
		m_Offset = Mathf.Clamp(m_Offset, -m_Bound, m_Bound);
	}
	
	public void SetScore(int green, int red)
	{
		// Sets the red share; 3 green and 1 red gives 0.25.
		m_Target = (float) red / (float) (green + red); 
	}
	
	private void SetGreenPercentage(float percent)
	{
		float halfWidth = 984 / 2f;
		float fullWidth = halfWidth * 2f;
		// Percent 0.25 gives a green part 246 wide and a red part 738 wide, both anchored at -246.
		float offsetDistance = percent * fullWidth - halfWidth;
		
		m_Green.anchoredPosition = new Vector2(offsetDistance, 0);
		m_Red.anchoredPosition = new Vector2(offsetDistance, 0);
		
		m_Green.sizeDelta = new Vector2(percent * fullWidth, 100);
		m_Red.sizeDelta = new Vector2(fullWidth - percent * fullWidth, 100);
	}
}
