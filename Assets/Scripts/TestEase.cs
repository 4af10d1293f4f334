/*
 * On each left-button release that is not over a UI element, moves the tile to the clicked world
 * point and tweens it along a jittered spline to the target, using the ease selected with OnNext
 * and OnBack. Three pivot markers show the spline's control points, and the label shows the
 * current ease's name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TestEase : MonoBehaviour 
{
    public GameObject m_Tile;
    public GameObject m_Target;
	int current = 0;
	public Text m_EaseNameText;
	public GameObject[] m_PivotObjects;

	public TestEase()
	{
	}

	// Use this for initialization
	void Start () 
	{
		Refresh();	
	}

	// Update is called once per frame
	void Update () 
	{
		if(Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject() )
		{
			Vector2 mousePos = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
			Vector3 newPos = Camera.main.ScreenToWorldPoint(mousePos);
			newPos.z = 0;

			m_Tile.transform.position = newPos;



			Vector3 sposition = m_Tile.transform.position;
			Vector3 target = m_Target.transform.position;

			float dist = (target - sposition).magnitude;
			// Offset is one sixth of the tile-to-target vector, so the pivots sit at 1/6, 3/6 and
			// 5/6 of the way before their random jitter.
			Vector3 offset = (target - sposition).normalized * dist / 6;

			Vector3 rotated = Quaternion.AngleAxis (270, Vector3.forward) * offset;
			Vector3[] vectors = new Vector3[7];
			Vector3 pivot0 = sposition + offset;
			Vector3 pivot1 = pivot0 + offset * 2;
			Vector3 pivot2 = pivot1 + offset * 2;


			pivot0 += new Vector3( Random.Range (-dist/5, dist/5), Random.Range (-dist/8, dist/8),0);
			pivot1 += new Vector3( Random.Range (-dist/5, dist/5), Random.Range (-dist/8, dist/8),0);
			pivot2 += new Vector3( Random.Range (-dist/5, dist/5), Random.Range (-dist/8, dist/8),0); 

			m_PivotObjects[0].transform.position = pivot0;
			m_PivotObjects[1].transform.position = pivot1;
			m_PivotObjects[2].transform.position = pivot2;			

			vectors[0] = sposition;
			// The start and target are each repeated because LeanTween splines use the first and
			// last points only as control points.
			vectors[1] = sposition;
			vectors[2] = pivot0;
			vectors[3] = pivot1;
			vectors[4] = pivot2;
			vectors[5] = target;
			vectors[6] = target;

			// Duration grows with distance: a distance of 8 gives 1.5 seconds.
			LeanTween.moveSpline(m_Tile, vectors, (1.5f * dist) / 8).setEase((LeanTweenType)current).setOrientToPath2d(true).setAxis(Vector3.forward );
		}
	}

	public void OnNext()
	{
		current++;
		// Clamping to 0..38 stops at either end instead of wrapping.
		current = Mathf.Clamp(current, 0, 38);
		Refresh();
	}

	public void OnBack()
	{
		current --;
		current = Mathf.Clamp(current, 0, 38);
		Refresh();		
	}

	private void Refresh()
	{
		m_EaseNameText.text = ((LeanTweenType)current).ToString();
	} 
}
