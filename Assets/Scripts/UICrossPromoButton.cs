/*
 * Shows a Spine UI button that swaps between skins on a timer and, when pressed, opens the store
 * link matching the skin now shown. Update counts seconds while m_Switchable is set and calls
 * Switch, which queues switch1, switch2 and a looping idle on track 0. The skin and m_State change
 * in a one-time End handler. OnEvent reads m_State to choose the link.
 */
using UnityEngine;
using Spine;

public class UICrossPromoButton : MonoBehaviour
{

  public Spine.Unity.SkeletonGraphic m_SkeletonGraphics;
  public bool m_Switchable;
  public int m_TimeToSwitch;
  public int m_Number;

  private float m_Timer;
  
  // 0 = juicy candy
  // 1 = sweet mania
  private int m_State;

	// Use this for initialization
	void Start ()
	{
	  m_Timer = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
	  if (m_Switchable)
	  {
	    m_Timer += Time.deltaTime;
	    // m_TimeToSwitch is in seconds; the timer resets after each switch.
	    if (m_Timer > m_TimeToSwitch)
	    {
	      Switch();
	      m_Timer = 0;
	    }
	  }
	}


  void Switch()
  {
    m_SkeletonGraphics.AnimationState.SetAnimation(0, "switch1", false);
    m_SkeletonGraphics.AnimationState.End += OnEndSwitch1;
    m_SkeletonGraphics.AnimationState.AddAnimation(0, "switch2", false, 0);
    m_SkeletonGraphics.AnimationState.AddAnimation(0, "idle", true, 0);
  }

  private void OnEndSwitch1(Spine.AnimationState state, int trackIndex)
  {
    // The handler is removed here, so each Switch call runs it only once and handlers don't pile
    // up.
    m_SkeletonGraphics.AnimationState.End -= OnEndSwitch1;
    // With m_Number 2, m_State goes from 0 to 1 (SweetMania) and then back to 0 (JuicyCandy).
    if (m_State < m_Number -1)
    {
      m_State++;
      m_SkeletonGraphics.Skeleton.SetSkin("SweetMania");
    }
    else
    {
      m_State = 0;
      m_SkeletonGraphics.Skeleton.SetSkin("JuicyCandy");
    }
    
  }

  public void OnEvent()
  {
    SoundManager.Instance.PlayButtonClick();
    // Any other state, and any platform other than iPhone or Android, opens nothing.
    if (m_State == 0)
    {
      if (Application.platform == RuntimePlatform.IPhonePlayer)
      {
        Application.OpenURL(GlobalConfig.IOS_GAME_PROMO_LINK);
      }
      else if (Application.platform == RuntimePlatform.Android)
      {
        Application.OpenURL(GlobalConfig.ANDROID_GAME_PROMO_LINK);
      }
    }
    else if (m_State == 1)
    {
      if (Application.platform == RuntimePlatform.IPhonePlayer)
      {
        Application.OpenURL(GlobalConfig.IOS_GAME_PROMO_LINK1);
      }
      else if (Application.platform == RuntimePlatform.Android)
      {
        Application.OpenURL(GlobalConfig.ANDROID_GAME_PROMO_LINK1);
      }
    }
  }
}
