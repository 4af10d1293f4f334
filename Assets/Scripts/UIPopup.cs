using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Animated popup. m_PopupCount is shared across all popups and tracks how many are open, deciding
/// when the canvas can fall back to its normal sort order.
/// </summary>
public class UIPopup : MonoBehaviour {

	private Animator			m_Animator;
    private Canvas m_Canvas;
    public static int 			m_PopupCount = 0;
    public bool m_AvoidBackKey = false;
    private bool m_IsHiding = false;

	void Awake () {
		m_Animator = GetComponent<Animator>();

        Transform t = this.transform;

        // Walks up to the nearest ancestor named exactly "Canvas"; if there is none, sort order is
        // never changed.
        while(t.parent!=null)
        {
			if(t.parent.gameObject.name.Equals("Canvas"))
			{
				m_Canvas = t.parent.GetComponent<Canvas>();
				break;
			}

            t = t.parent;
        }
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Check if the back key was pressed this frame.
		if (Input.GetKeyDown(KeyCode.Escape) && !m_AvoidBackKey)
		{
			Hide ();
		}
	}
    
    public void Show()
	{
        this.gameObject.SetActive(true);
        m_IsHiding = false;
        m_PopupCount++;
        if(m_Canvas)
        {
            // Raises the canvas over other UI while any popup is open.
            m_Canvas.sortingOrder = 20;
        }
	}

	public void Hide () 
    {
        // A popup already closing, as by the back key pressed again, is counted down only once.
        if (m_IsHiding)
            return;
        m_IsHiding = true;
        m_Animator.SetTrigger("Hide");
        StartCoroutine(WaitAnimationEnded());
        // Clamped at zero because Hide can be called on a popup that was never shown.
        m_PopupCount--;
        if(m_PopupCount < 0)
            m_PopupCount = 0;

		if (m_Canvas)
		{
			if(m_PopupCount == 0)
			{
				// Only PlayScene gets its canvas order put back to 9 once the last popup closes.
				if(SceneManager.GetActiveScene().name.Equals("PlayScene"))
					m_Canvas.sortingOrder = 9;
			}
		}
	}

    private IEnumerator WaitAnimationEnded()
    {
        // Waits for the Hide trigger to enter PanelDisappear, then for that clip to finish, before
        // deactivating; the animator must contain that state or the object stays active.
        while(!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("PanelDisappear"))
        {
            yield return null;
        }
        while(m_Animator.GetCurrentAnimatorStateInfo(0).IsName("PanelDisappear") && m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            yield return null;
        
        m_IsHiding = false;
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// Needed when popups are destroyed with a scene without Hide ever being called, which would
    /// leave the count too high.
    /// </summary>
    public static void ResetPopupCount()
    {
        m_PopupCount = 0;
    }
    
}
