/*
 * Scrolls a RawImage's texture sideways by moving its UV rect half a unit each second.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILoading : MonoBehaviour {

	public RawImage m_Progress;

	void Update()
	{
		Rect rect = m_Progress.uvRect;
		rect.x += Time.deltaTime * 0.5f;
		m_Progress.uvRect = rect;
	}
}
