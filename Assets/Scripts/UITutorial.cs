/*
 * Runs the tutorial overlay. Each step is a child object found by its name, a number or a string
 * such as "Event2", and only one step is shown at a time. Button handlers named after a step
 * either chain to the next step or close the overlay. Some of them also start or stop the board's
 * move hint or make the move for the player. HideTutorial restarts board play, while the booster
 * and start-boost steps pass control on without calling it.
 */
using UnityEngine;
using System.Collections;

public class UITutorial : MonoBehaviour
{
    /// <summary>
    /// This is the step now shown, or null when none is shown, which IsOn reports.
    /// </summary>
    private GameObject m_ActiveStep;

    public UIIngame m_UIIngame;

    public UIStartBoost m_StartBoost2;
    public UILevelInfo  m_UILevelInfo;

    public void OnEnd11()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial(12);
    }

    public void OnEnd12()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial(13);
        // Hint 1 runs through step 13 and is stopped in OnEnd14.
        GameManager.Instance.BoardInstance.PlayTutorialSuggestion(1);
    }

    public void OnEnd13()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial(14);
    }

    public void OnEnd211()
    {
        SoundManager.Instance.PlayButtonClick();
        HideTutorial();
    }

    public void OnEnd14()
    {
        SoundManager.Instance.PlayButtonClick();
        HideTutorial();
        GameManager.Instance.BoardInstance.StopTutorialSuggestion(1);
        // Ending step 14 makes the tutorial's move itself, moving the cell at row 5, column 4 down
        // after play restarts.
        Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn(5, 4);
        GameManager.Instance.BoardInstance.MoveCellDown(cell);
    }

    public void OnEnd21()
    {
        SoundManager.Instance.PlayButtonClick();
        HideTutorial();
        GameManager.Instance.BoardInstance.StopTutorialSuggestion(2);
        Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn(4, 2);
        GameManager.Instance.BoardInstance.MoveCellDown(cell);
    }

    public void OnEnd31()
    {
        SoundManager.Instance.PlayButtonClick();
        HideTutorial();

        Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn(4, 3);
        GameManager.Instance.BoardInstance.MoveCellDown(cell);
    }

    public void OnEnd32()
    {
        SoundManager.Instance.PlayButtonClick();
        HideTutorial();
    }

    public void OnEnd41()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial(42);
        GameManager.Instance.BoardInstance.PlayTutorialSuggestion(4);
    }

    public void OnEnd43()
    {
        SoundManager.Instance.PlayButtonClick();
        HideTutorial();
        GameManager.Instance.BoardInstance.StopTutorialSuggestion(4);
        Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn(5, 7);
        GameManager.Instance.BoardInstance.MoveCellDown(cell);
    }

    public void OnEnd42()
    {
        HideTutorial();
        GameManager.Instance.BoardInstance.StopTutorialSuggestion(4);
        Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn(5, 2);
        GameManager.Instance.BoardInstance.MoveCellRight(cell);
    }

    public void OnEnd71()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial(72);
    }

    public void OnEnd72()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial(73);
    }

    public void OnEnd73()
    {
        SoundManager.Instance.PlayButtonClick();
        // Only the step is hidden. This object stays active, which the delayed call below needs
        // because Unity stops a deactivated object's coroutines, and StartPlay is not called.
        m_ActiveStep.SetActive(false);
        m_ActiveStep = null;
        GameManager.Instance.UIIngameInstance.OnBoosterSelect((int)BoosterType.Bomb);
        // The Bomb booster is selected first, and step 74 appears one second later.
        StartCoroutine(DoAfterSeconds(1f, () =>
        {
            ShowTutorial(74);
        }));
    }

    public void OnEnd74()
    {
        SoundManager.Instance.PlayButtonClick();
        m_ActiveStep.SetActive(false);
        m_ActiveStep = null;

        // The board uses the booster next, and board play is not restarted here.
        GameManager.Instance.BoardInstance.UseBoostTutorial();
    }

    public void OnEndEvent1()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial("Event2");
    }

    public void OnEndEvent2()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial("Event3");
    }

    public void OnEndEvent3()
    {
        SoundManager.Instance.PlayButtonClick();
        HideTutorial();
    }

    public void OnEnd75()
    {
        SoundManager.Instance.PlayButtonClick();
        HideTutorial();
    }


    /// <summary>
    /// A child named after the step must exist, or reading gameObject from the null result of Find
    /// throws. Showing a step also turns the whole overlay on.
    /// </summary>
    public void ShowTutorial(int step)
    {
        gameObject.SetActive(true);
        if (m_ActiveStep != null)
        {
            m_ActiveStep.SetActive(false);
        }

        m_ActiveStep = transform.Find(step.ToString()).gameObject;
        m_ActiveStep.SetActive(true);

        // Step 21 alone starts hint 2 on showing, and OnEnd21 stops it.
        if(step == 21)
        {
            GameManager.Instance.BoardInstance.PlayTutorialSuggestion(2);
        }
    }

    public void ShowTutorial(string name)
    {
        gameObject.SetActive(true);
        if (m_ActiveStep != null)
        {
            m_ActiveStep.SetActive(false);
        }

        m_ActiveStep = transform.Find(name).gameObject;
        m_ActiveStep.SetActive(true);

    }

    public void HideTutorial()
    {
        if (m_ActiveStep != null)
        {
            m_ActiveStep.SetActive(false);
            m_ActiveStep = null;
        }

        gameObject.SetActive(false);

        // Every step that ends through HideTutorial restarts board play.
        GameManager.Instance.BoardInstance.StartPlay();
    }

    public bool IsOn()
    {
        return m_ActiveStep != null;
    }

    /// <summary>
    /// The action runs after secs seconds only while this object stays active.
    /// </summary>
    IEnumerator DoAfterSeconds(float secs, System.Action action)
    {
        yield return Yielders.Get(secs);
        action();
    }
    public void OnEnd111()
    {
        SoundManager.Instance.PlayButtonClick();
        ShowTutorial(112);
    }

    public void OnEnd112()
    {
        SoundManager.Instance.PlayButtonClick();
        // This clicks the second start boost, which selects it if any are left or otherwise opens
        // the boost popup.
        m_StartBoost2.OnClick();
        ShowTutorial(113);
    }
    public void OnEnd113()
    {
        // Hiding only the step leaves the overlay's root active and skips StartPlay; the level
        // info panel's OnPlay takes over.
        m_ActiveStep.SetActive(false);
        m_ActiveStep = null;
        m_UILevelInfo.OnPlay();
    }
}
