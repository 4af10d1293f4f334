/*
 * Sends gameplay and purchase events to Firebase Analytics through a MonoBehaviour reached via the
 * static Instance, which Awake points at the most recently awakened component. Each public method
 * packs its arguments into named Parameter arrays and funnels them through LogEvent, so event
 * names and keys are fixed string literals here. OnWin, OnLose and OnGiveUp look up the try count
 * from GameManager and pass it to EndLevel along with a numeric result code.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;


public class EventTracker : MonoBehaviour
{
	private static EventTracker m_sInstnace = null;
	
	public EventTracker()
	{
	}
	
	/// <summary>
	/// Returns null until some EventTracker's Awake has run; a second instance replaces the first.
	/// </summary>
	public  static EventTracker Instance{
		get{
			return m_sInstnace;
		}
	}
	
	// Use this for initialization
	void Awake () {
		m_sInstnace = this;
	}

    public void PlayLevel(int level, int tryCount)
    {
        string Event = "PlayLevel";
		Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[] {
		  new Firebase.Analytics.Parameter("Level", level),
		  new Firebase.Analytics.Parameter("TryCount", tryCount)};
		LogEvent (Event, parameters);
    }

    /// <summary>
    /// Result is logged exactly as given, and the Continued flag is logged as the integer 1 or 0.
    /// </summary>
    public void EndLevel(int level, int tryCount, int result, int moveLeft, bool Continued, int[] preBoostUsed, int[] boostUsed)
    {
		string Event = "EndLevel";
		Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[] {
		  new Firebase.Analytics.Parameter("Level", level),
		  new Firebase.Analytics.Parameter("Result", result),
		  new Firebase.Analytics.Parameter("MoveLeft", moveLeft),
			new Firebase.Analytics.Parameter("Continued", Continued ? 1 : 0),
		  new Firebase.Analytics.Parameter("TryCount", tryCount)};
		LogEvent (Event, parameters);
    }

    public void OnWin(int level, int moveLeft, bool rebuy, int[] preboost, int[] boost)
    {
        // Result code 1 marks a win; the try count comes from GameManager for this level, not from
        // the caller.
        EndLevel(level, GameManager.Instance.GetLevelTryCount(level), 1, moveLeft, rebuy, preboost, boost);
    }

    public void OnLose(int level, int moveLeft, bool rebuy, int[] preboost, int[] boost)
    {
        // Result code 2 marks a loss.
        EndLevel(level, GameManager.Instance.GetLevelTryCount(level), 2, moveLeft, rebuy, preboost, boost);
    }

    public void OnGiveUp(int level, int moveLeft, bool rebuy, int[] preboost, int[] boost)
    {
        // Result code 3 marks giving up.
        EndLevel(level, GameManager.Instance.GetLevelTryCount(level), 3, moveLeft, rebuy, preboost, boost);
    }

    public void UsePrebooster(int level, int tryCount, int preBoostID)
    {
        string Event = "UsePreBooster";
		Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[] {
		  new Firebase.Analytics.Parameter("Level", level),
		  new Firebase.Analytics.Parameter("TryCount", tryCount),
		  new Firebase.Analytics.Parameter("PreBoostID", preBoostID)};
		LogEvent (Event, parameters);
    }

    /// <summary>
    /// Purchase events carry no try count, unlike the matching use events.
    /// </summary>
    public void BuyPrebooster(int preBoostID,int level)
    {
        string Event = "BuyPreBooster";
		Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[] {
		  new Firebase.Analytics.Parameter("Level", level),
		  new Firebase.Analytics.Parameter("PreBoostID", preBoostID)};
		LogEvent (Event, parameters);
    }

    public void UseBoost(int level, int tryCount, int boostID)
    {
        string Event = "UseBooster";
		Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[] {
		  new Firebase.Analytics.Parameter("Level", level),
		  new Firebase.Analytics.Parameter("TryCount", tryCount),
		  new Firebase.Analytics.Parameter("BoostID", boostID)};
		LogEvent (Event, parameters);
    }
    public void BuyBoost(int boostID, int level)
    {

        string Event = "BuyBooster";
		Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[] {
		  new Firebase.Analytics.Parameter("Level", level),
		  new Firebase.Analytics.Parameter("BoostID", boostID)};
		LogEvent (Event, parameters);
    }

    /// <summary>
    /// True is logged as 1 and false as 0 under the Result key.
    /// </summary>
    public void ContinueConfirm(int level, int tryCount, bool result)
    {
        string Event = "ContinueLevel";
		Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[] {
		  new Firebase.Analytics.Parameter("Level", level),
		  new Firebase.Analytics.Parameter("TryCount", tryCount),
		  new Firebase.Analytics.Parameter("Result", result ? 1 : 0)};

		LogEvent (Event, parameters);
    }

    /// <summary>
    /// Amount and Total are logged as passed; no arithmetic is done on them here.
    /// </summary>
    public void BuyGold(int amount, int total)
    {

        BuyGoldParams param = new BuyGoldParams();
        param.amount = amount;
        param.total = total;

        string Event = "BuyGold";
		Firebase.Analytics.Parameter[] parameters = new Firebase.Analytics.Parameter[] {
		  new Firebase.Analytics.Parameter("Amount", amount),
		  new Firebase.Analytics.Parameter("Total", total)};

		LogEvent (Event, parameters);
    }

    public void CompleteEvent()
    {
    }

    public void BuyLive(int level)
    {
    }
    public void WatchLive(int level)
    {
    }

    public void ClickOnPromote()
    {
    }

    public void LikeFB()
    {

    }

    public void ShareAboutGame()
    {
    }

	/// <summary>
	/// Every event method above ends here, so a change to this call affects all tracked events.
	/// </summary>
	public void LogEvent(string eventName, Parameter[] paramss)
    {
		FirebaseAnalytics.LogEvent (eventName, paramss);
    }
}
