/*
 * Keeps the player's persistent state in PlayerPrefs, including lives, coins, boosters, best stars
 * and scores per level, and settings. Two helper classes handle time-based counters:
 * TimeRefillUnit is a value that regains one unit per fixed period up to a maximum, and
 * UnlimitedTimeRefill is a window of hours during which lives are not deducted. GameManager stores
 * itself as the static Instance in Awake and survives scene loads. Start loads the lives and
 * counters, and Update then adds, every frame, any lives or spins that have come due, including
 * time that passed while the app was closed. Timestamps are saved as invariant-culture strings so
 * they parse the same way on any device.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// A value that drops on Consume and climbs back one unit per m_TimeForRefill seconds up to
/// m_MaxVlue. It is saved under the given key, with its last-change time saved under "LastTimeAdd"
/// plus that key. Load must run before Update; otherwise the last-change time is DateTime's default
/// and the first Update refills every missing unit at once.
/// </summary>
public class TimeRefillUnit{
	private int m_CurrentValue = 0;
	private int m_DefaultValue = 0;
	private int m_TimeForRefill = 43200;
	private int m_MaxVlue = 1;
	private DateTime m_LastTimeChange;
	/// <summary>
	/// Seconds until the next unit, recomputed by Update only while below the maximum, so it keeps
	/// its old value once full.
	/// </summary>
	private int m_TimeToNextAdd = 0;
	private string m_KeyValue;
	private string m_KeyTime;
	private string m_EventName;
	
	/// <summary>
	/// refillTime is in seconds. eventToTrigger is optional and fires on each Consume.
	/// </summary>
	public TimeRefillUnit(int refillTime, int maxValue, int defaultValue, string key, string eventToTrigger = null){
		m_TimeForRefill = refillTime;
		m_MaxVlue = maxValue;
		m_DefaultValue = defaultValue;
		m_KeyValue = key;
		m_KeyTime = "LastTimeAdd" + key;
		m_EventName = eventToTrigger;
	}
	
	/// <summary>
	/// A missing time key falls back to now, so a first run starts its refill clock at load.
	/// </summary>
	public void Load(){
		//load current value
		m_CurrentValue = PlayerPrefs.GetInt(m_KeyValue, m_DefaultValue);
		//load time value
		string defValue = System.DateTime.Now.ToString(CultureInfo.InvariantCulture);
		// The time is stored in the invariant culture, so it reads the same after the device's
		// language or region changes.
		m_LastTimeChange = DateTime.Parse(PlayerPrefs.GetString(m_KeyTime, defValue), CultureInfo.InvariantCulture);
	}
	
	public void Save(){
		//write value
		PlayerPrefs.SetInt(m_KeyValue,m_CurrentValue);
		//write time
		PlayerPrefs.SetString(m_KeyTime, m_LastTimeChange.ToString(CultureInfo.InvariantCulture));
	}
	
	void UpdateLastTimeChanged(){
		m_LastTimeChange = System.DateTime.Now;	
	}
	
	public void Consume()
	{
		// The clock restarts only when the value leaves full; below full, an earlier start is kept
		// so partial progress toward the next unit isn't lost.
		if (m_CurrentValue == m_MaxVlue){			
			UpdateLastTimeChanged();
		}
		m_CurrentValue--;
		// Consuming at 0 leaves 0 but still saves and fires the event.
		m_CurrentValue = Mathf.Max(0, m_CurrentValue);
		Save();
		if (!string.IsNullOrEmpty(m_EventName))
			EventManager.TriggerEvent(m_EventName);
	}
	
	public int GetCurrentValue(){
		return m_CurrentValue;
	}
	
	/// <summary>
	/// Type 3 gives hh:mm:ss and type 2 gives mm:ss without wrapping minutes; other types return
	/// null, and a full counter returns _defValue. For example, 3725 s gives 01:02:05 as type 3 and
	/// 62:05 as type 2.
	/// </summary>
	public string GetTimeToNextAdd(int type, string _defValue){
		if (type == 3){//hours minutes seconds
			string format = _defValue; 
			if (m_CurrentValue < m_MaxVlue){
				int minutes = m_TimeToNextAdd/60;
				int seconds = (m_TimeToNextAdd % 60);
				int hour = minutes/60;
				minutes = minutes % 60;			
				format = (hour >= 10 ? hour.ToString() : "0" + hour.ToString()) + ":" + (minutes >= 10 ? minutes.ToString() : "0"+ minutes.ToString())
				+ ":" + (seconds >= 10 ? seconds.ToString() : "0" + seconds.ToString());
			}
			return format;
		}else if (type == 2){//minutes seconds
			string format = _defValue; 
			if (m_CurrentValue < m_MaxVlue){
				int minutes = m_TimeToNextAdd/60;
				int seconds = (m_TimeToNextAdd % 60);
				format = (minutes >= 10 ? minutes.ToString() : "0" + minutes.ToString()) + ":" + (seconds >= 10 ? seconds.ToString() : "0" + seconds.ToString());
			}
			return format;
		}
		return null;
	}
	
	public int GetRemainingReloadTime()
	{
		return m_TimeToNextAdd;
	}
	
	public void Update(){
		if (m_CurrentValue < m_MaxVlue){			
			DateTime currentTime = System.DateTime.Now;
			TimeSpan diff = currentTime - m_LastTimeChange;
			double diffInSeconds = diff.TotalSeconds;
			// Each pass adds one unit and moves m_LastTimeChange forward by exactly one period, so
			// leftover seconds carry into the next unit. The test is strict, so exactly one
			// elapsed period is not credited yet.
			while (m_CurrentValue < m_MaxVlue && diffInSeconds > m_TimeForRefill){
				m_CurrentValue++;
				diffInSeconds -= m_TimeForRefill;
				//update last time
				m_LastTimeChange += System.TimeSpan.FromSeconds(m_TimeForRefill);
				Save();
			}
			if (m_CurrentValue < m_MaxVlue){
				// The cast truncates: 100.7 s into a 1200 s period leaves 1100.
				int time = m_TimeForRefill - (int)diffInSeconds;
				if (m_TimeToNextAdd != time){
					m_TimeToNextAdd = time;
				}
			}
		}		
	}
}

/// <summary>
/// A window of m_UnlimitedTime hours that starts at m_StartTime and is saved under two keys. Zero
/// hours means the window is inactive.
/// </summary>
public class UnlimitedTimeRefill{
	public int m_UnlimitedTime = 0;
	public DateTime m_StartTime;
	public string m_KeyStartTime;
	public string m_KeyUnlimitedTime;
	/// <summary>
	/// Seconds left in the window; only Update sets this.
	/// </summary>
	public int m_RemainingTime;
	
	public UnlimitedTimeRefill(){
		
	}
	
	public UnlimitedTimeRefill(int _time, string _keyStartTime, string _keyUnlimitedTime){
		m_KeyStartTime = _keyStartTime;
		m_KeyUnlimitedTime = _keyUnlimitedTime;
		m_UnlimitedTime = _time;
	}
	
	public void Setup(int _time, DateTime _startTime){
		m_UnlimitedTime = _time;
		m_StartTime = _startTime;
		Save();
	}
	
	/// <summary>
	/// Adding to an inactive window restarts it from now. Adding to an active window extends it
	/// without moving the start, so 1 more hour on a 3-hour window gives 4 hours counted from the
	/// original start.
	/// </summary>
	public void AddTime(int _time){
		bool reset = false;
		if (m_UnlimitedTime == 0){//reset start time
			reset = true;
		}
		m_UnlimitedTime += _time;
		Save(reset);
	}
	
	public void Load()
	{
		// Missing keys read as 0 and as an empty string, so m_StartTime keeps its default when no
		// start was saved.
		m_UnlimitedTime = PlayerPrefs.GetInt(m_KeyUnlimitedTime);
		string loadedStartTime = PlayerPrefs.GetString(m_KeyStartTime);
		if (!string.IsNullOrEmpty(loadedStartTime))
			m_StartTime = DateTime.Parse(loadedStartTime, CultureInfo.InvariantCulture);
		//check if it's still valid
		if (m_UnlimitedTime > 0){
			TimeSpan timeChecker = System.DateTime.Now - m_StartTime;
			// A window that expired while the app was closed is cleared and saved right away.
			if (timeChecker.TotalHours >= m_UnlimitedTime){
				m_UnlimitedTime = 0;
				Save();
			}
		}
	}
	
	public void Update()
	{
		if (m_UnlimitedTime == 0)
			return;
		DateTime currentTime = System.DateTime.Now;
		TimeSpan diff = currentTime - m_StartTime;
		// Hours become seconds: a 2-hour window 600 s in leaves 7200 − 600 = 6600.
		m_RemainingTime = m_UnlimitedTime*60*60 - (int)diff.TotalSeconds;
		if (diff.TotalSeconds >= m_UnlimitedTime*60*60)
		{
			m_UnlimitedTime = 0;
			Save();
		}
	}
	
	/// <summary>
	/// isOver stamps the start with now before writing; AddTime passes true only when the window
	/// was inactive.
	/// </summary>
	public void Save(bool isOver = false)
	{
		if (isOver)
		{
			m_StartTime = System.DateTime.Now;
		}
		PlayerPrefs.SetString(m_KeyStartTime, m_StartTime.ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.SetInt(m_KeyUnlimitedTime, m_UnlimitedTime);
	}
	
	public bool IsUnlimitedTime()
	{
		return m_UnlimitedTime > 0;
	}
	
	/// <summary>
	/// Same hh:mm:ss formatting as TimeRefillUnit, read from m_RemainingTime; any other type
	/// returns null.
	/// </summary>
	public string GetRemainingTime(int type, string _defValue)
	{
		if (type == 3){//hours minutes seconds
			string format = _defValue; 
			if (m_UnlimitedTime > 0){
				int minutes = m_RemainingTime/60;
				int seconds = (m_RemainingTime % 60);
				int hour = minutes/60;
				minutes = minutes % 60;			
				format = (hour >= 10 ? hour.ToString() : "0" + hour.ToString()) + ":" + (minutes >= 10 ? minutes.ToString() : "0"+ minutes.ToString())
				+ ":" + (seconds >= 10 ? seconds.ToString() : "0" + seconds.ToString());
			}
			return format;
		}
		return null;
	}
}

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake; Instance returns null until then.
	/// </summary>
	private static GameManager m_sInstnace = null;
	
	//Lives settings:
	public int m_TimeForOneLive = 1200;
	public int m_MaxLIves = 10;
	//Free spin settings
	private TimeRefillUnit m_FreeSpinCounter = new TimeRefillUnit(43200, 1, 1, "FreeSpin", "FreeSpinReady");
	private TimeRefillUnit m_AdsSpinCounter = new TimeRefillUnit(43200, 1, 1, "AdsSpin");
	/// <summary>
	/// Starts at 0 hours; Load in Start replaces it with the saved window.
	/// </summary>
	private UnlimitedTimeRefill m_UnlimitedTimeCounter = new UnlimitedTimeRefill(0, "UnlimitedStartTime", "UnlimitedTime");
	//Level
	private List<int> m_LevelResult;
	//Lives
	private int m_CurrentLives;
	/// <summary>
	/// Start of the current life's refill period, moved forward one period per life added.
	/// </summary>
	private DateTime m_LastTimeAddLives;
	//Tracking IAP and add items
	private int m_Coin;
	private int m_TimeToNextLive;
	private bool m_LivesDirty = false;
	//Time count down dirty flag
	private bool m_TimeDirty = false;
	public List<IAPPackage> m_IAPList = new List<IAPPackage>();
	
	Board m_BoardInstance;
	MissionManager m_MissionMgrInstance;
	UIIngame m_UIIngameInstance;
	UIProgMap m_UIProgMapInstance;
	
	//for session tracking
	int m_SessionWinCount = 0;
	
	//level mad setting
	int m_MaxLevel = 200;
	
	public PushMgr m_PushMgr = new PushMgr();
	
	private OnlineConfig m_OnlineConfig = new OnlineConfig();
	
	/// <summary>
	/// Instance, the IAP list and the event reset are set up here, ahead of any Start, so other
	/// objects' Start methods can use them.
	/// </summary>
	void Awake () 
	{
		IsStressTest = false;
		//Make default Instance
		DontDestroyOnLoad(gameObject);
		//Init Shope Config
		LoadIAPList();
		//Save global variable
		m_sInstnace = this;
		//init var
		enterProgMap = false;
		IsUsingRandomPreboost = false;
		//check for new event
		CheckNewEventAndReset();
	}
	
	public static GameManager Instance
	{
		get
		{
			return m_sInstnace;
		}
	}
	
	public int MaxLevel
	{
		get
		{
			return m_MaxLevel;
		}
	}
	
	public bool IsStressTest {get; set;}
	public int StressTestLevel {get; set;}
	
	public int SessionWinCount
	{
		get
		{
			return m_SessionWinCount;
		}
		set
		{
			m_SessionWinCount = value;
		}
	}
	
	public Board BoardInstance
	{
		get
		{
			return m_BoardInstance;
		}
		set{
			m_BoardInstance = value;
		}
	}
	
	public MissionManager MissionMgrInstance
	{
		get
		{
			return m_MissionMgrInstance;
		}
		set{
			m_MissionMgrInstance = value;
		}
	}
	
	public UIIngame UIIngameInstance
	{
		get
		{
			return m_UIIngameInstance;
		}
		set{
			m_UIIngameInstance = value;
		}
	}
	
	public UIProgMap UIProgMapInstance
	{
		get
		{
			return m_UIProgMapInstance;
		}
		set{
			m_UIProgMapInstance = value;
		}
	}
	
	public bool enterProgMap{get;set;}
	public int endGameCount{get;set;}
	public bool IsUsingRandomPreboost{get;set;}
		
	/// <summary>
	/// Lives are loaded here, so GetLives reads 0 until Start has run.
	/// </summary>
	void Start()
	{
		//lives system
		CheckLivesOnLoad();
		//init Ads
		SetupAds();
		//Freespin counter
		m_FreeSpinCounter.Load();
		m_AdsSpinCounter.Load();
		//unlimited time
		m_UnlimitedTimeCounter.Load();
		//push
		EventManager.StartListening("FreeSpinReady", FreeSpinAvailable);
	}
	
	void FreeSpinAvailable()
	{
		//clear push data
		m_PushMgr.ClearFreeSpinPush();
	}
	#region Advertisement Integration
	void SetupAds()
	{
		
	}
	#endregion
	
	void Update()
	{
		//lives system
		if (m_CurrentLives < m_MaxLIves){				
			DateTime currentTime = System.DateTime.Now;
			TimeSpan diff = currentTime - m_LastTimeAddLives;
			double diffInSeconds = diff.TotalSeconds;
			// With 1200 s per life, 7 of 10 lives and 3000 s elapsed, two lives are added (3000 →
			// 1800 → 600) and 600 s remain to the next.
			while (m_CurrentLives < m_MaxLIves && diffInSeconds > m_TimeForOneLive){
				m_CurrentLives++;
				diffInSeconds -= m_TimeForOneLive;
				//update last time
				m_LastTimeAddLives += System.TimeSpan.FromSeconds(m_TimeForOneLive);
				WriteLivesPref();
			}
			if (m_CurrentLives < m_MaxLIves){
				int time = m_TimeForOneLive - (int)diffInSeconds;
				if (m_TimeToNextLive != time){
					m_TimeToNextLive = time;
				}
			}
		}
		//end lives system
		//free spin update
		m_FreeSpinCounter.Update();
		m_AdsSpinCounter.Update();
		//unlimited time
		m_UnlimitedTimeCounter.Update();
		
		// A testing aid of the editor: outside it, a keyboard's space key takes no life.
		if (Application.isEditor && Input.GetKeyUp(KeyCode.Space)){
			DeduceLives();
		}
	}
	
	public static void SelfCreate(){
		if (Instance == null){
			//It already created by its object. So no need to create
		}
	}
	
	//save game data
	//Save Init Location for backup
	//Save current level, total coin, purchased pack locations etc.
	
	//Current level
	public int GetCurrentLevel()
	{		
		// A player with no saved progress starts on level 1.
		return PlayerPrefs.GetInt("CurrentLevel", 1);
	}
	
	public int GetCurrentLevelEvent()
	{		
		return PlayerPrefs.GetInt("CurrentLevelEvent", 1);
	}
	
	public void SetCurrentLevel(int level)
	{
		PlayerPrefs.SetInt("CurrentLevel", level);
	}
		
	public void SetCurrentLevelEvent(int level)
	{
		PlayerPrefs.SetInt("CurrentLevelEvent", level);
	}
	
	public int GetLevelResult(int level)
	{
		string keyName = "LevelStar"+level;
		return PlayerPrefs.GetInt(keyName, 0);
	}
	
	public void SetLevelResult(int level, int result)
	{
		string keyName = "LevelStar"+level;
		int oldValue = GetLevelResult(level);
		// Stars only go up: an equal result is rewritten and a lower one is ignored. Scores below
		// need to be strictly higher.
		if (result >= oldValue){
			PlayerPrefs.SetInt(keyName, result);
		}
	}
	
	public int GetLevelScore(int level)
	{
		string keyName = "LevelScore"+level;
		return PlayerPrefs.GetInt(keyName, 0);
	}
	
	public void SetLevelScore(int level, int score)
	{
		string keyName = "LevelScore"+level;
		int oldValue = GetLevelScore(level);
		if (score > oldValue){
			PlayerPrefs.SetInt(keyName, score);
		}
	}
	
	/// <summary>
	/// Event levels keep their own stars and scores under separate keys, with the same rules.
	/// </summary>
	public int GetLevelResultEvent(int level)
	{
		string keyName = "LevelStarEvent"+level;
		return PlayerPrefs.GetInt(keyName, 0);
	}
	
	public void SetLevelResultEvent(int level, int result)
	{
		string keyName = "LevelStarEvent"+level;
		int oldValue = GetLevelResultEvent(level);
		if (result >= oldValue){
			PlayerPrefs.SetInt(keyName, result);
		}
	}
	
	public int GetLevelScoreEvent(int level)
	{
		string keyName = "LevelScoreEvent"+level;
		return PlayerPrefs.GetInt(keyName, 0);
	}
	
	public void SetLevelScoreEvent(int level, int score)
	{
		string keyName = "LevelScoreEvent"+level;
		int oldValue = GetLevelScoreEvent(level);
		if (score > oldValue){
			PlayerPrefs.SetInt(keyName, score);
		}
	}
	//lives
	public void AddLives(){
		// At the cap nothing changes and no event fires, but the full-lives push is still
		// replanned.
		if (m_CurrentLives < m_MaxLIves)
		{
			m_CurrentLives++;
			m_CurrentLives = Mathf.Clamp(m_CurrentLives, 0, m_MaxLIves);
			WriteLivesPref();
			EventManager.TriggerEvent("LivesChange");
		}
		PlanFullLivesPush();
	}
	
	void UpdateLastTimeLivesChanged(){
		m_LastTimeAddLives = System.DateTime.Now;	
	}
	
	public void DeduceLives(){		
		// During an unlimited window no life is taken and nothing is saved, fired or scheduled.
		if (IsUnlimitedTime()){
			return;
		}
		// Leaving full starts the refill clock now; below full the running clock is kept.
		if (m_CurrentLives == m_MaxLIves){
			UpdateLastTimeLivesChanged();
		}
		m_CurrentLives--;
		m_CurrentLives = Mathf.Max(0, m_CurrentLives);
		WriteLivesPref();
		EventManager.TriggerEvent("LivesChange");
		PlanFullLivesPush();
	}
	
	/// <summary>
	/// Returns "FULL" at the cap. Minutes aren't wrapped into hours, so 1500 s shows as 25:00.
	/// </summary>
	public string GetTimeToNextLive()
	{
		string format = "FULL"; 
		if (m_CurrentLives < m_MaxLIves){
			int minutes = m_TimeToNextLive/60;
			int seconds = (m_TimeToNextLive % 60);
			format = minutes + ":" + (seconds >= 10 ? seconds.ToString() : "0" + seconds.ToString());
		}
		return format;
	}
	
	public string GetCurrentLives()	
	{
		return m_CurrentLives.ToString();
	}
	
	public int GetLives()	
	{
		return m_CurrentLives;
	}
	
	///Plan Full Lives Push
	public void PlanFullLivesPush(){
		if (m_CurrentLives < m_MaxLIves){
			DateTime currentTime = System.DateTime.Now;
			TimeSpan diff = currentTime - m_LastTimeAddLives;
			// Time left on the current life, clamped between 0 and one period. Each further
			// missing life adds a whole period, so 7 of 10 lives, 200 s into a 1200 s period,
			// gives 1000 + 2 × 1200 = 3400 s.
			int remainingTime = Mathf.Clamp(m_TimeForOneLive - (int)diff.TotalSeconds, 0, m_TimeForOneLive);
			if (m_CurrentLives < m_MaxLIves-1){
				remainingTime += (m_MaxLIves - 1 - m_CurrentLives)*m_TimeForOneLive;
			}
			m_PushMgr.ScheduledFullLivePush(remainingTime);
		}else{
			m_PushMgr.ClearOldFullLivesPush();
		}
	}
	
	public void TestPush()
	{
		Debug.Log("Test Push");
		m_PushMgr.ScheduledFullLivePush(5);
	}
	
	void CheckLivesOnLoad()
	{
		// A missing "Lives" key starts the player at 10 lives, and a missing time starts the clock
		// now.
		m_CurrentLives = PlayerPrefs.GetInt("Lives", 10);
		string defValue = System.DateTime.Now.ToString(CultureInfo.InvariantCulture);
		m_LastTimeAddLives = System.DateTime.Parse(PlayerPrefs.GetString("LastTimeAddLives", defValue), CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// The count and the clock are written together so a reload resumes the same countdown.
	/// </summary>
	void WriteLivesPref(){
		PlayerPrefs.SetInt("Lives", m_CurrentLives);
		PlayerPrefs.SetString("LastTimeAddLives", m_LastTimeAddLives.ToString(CultureInfo.InvariantCulture));
	}
	//Booster left
	public int GetBoostLeft(int id){
		return PlayerPrefs.GetInt("Booster"+id, 0);
	}
	
	public void UseBooster(int id){
		int left = PlayerPrefs.GetInt("Booster"+id, 0);
		// At zero nothing is written.
		if (left > 0){
			left--;
			PlayerPrefs.SetInt("Booster"+id, left);
		}
	}
	
	public void AddBoost(int id, int amount){
		int left = GetBoostLeft(id);
		PlayerPrefs.SetInt("Booster"+id, left+amount);
	}
	//Coin
	public int GetCoin(){
		// Rereads the stored balance, which defaults to 20. AddCoin and UseCoin call this first so
		// they work from the saved value, not the field.
		m_Coin = PlayerPrefs.GetInt("Coin", 20);
		return m_Coin;
	}
	
	public void SetCoin(int coin)
	{
		m_Coin = coin;
		PlayerPrefs.SetInt("Coin", m_Coin);
	}
	
	public void AddCoin(int amount){
		GetCoin();
		m_Coin += amount;
		SaveCoin();
		EventManager.TriggerEvent("CoinChanged");
	}
	
	public void UseCoin(int amount){
		GetCoin();
		//buy stuff
		m_Coin-=amount;
		// Spending more than the balance leaves 0.
		if (m_Coin < 0){
			m_Coin = 0;
		}
		SaveCoin();
		EventManager.TriggerEvent("CoinChanged");
	}
	
	void SaveCoin(){
		PlayerPrefs.SetInt("Coin", m_Coin);
	}
	//StartBoost left
	public int GetStartBoostLeft(int id){
		return PlayerPrefs.GetInt("StartBoost"+id, 0);
	}
	
	public void UseStartBoost(int id){
		int left = PlayerPrefs.GetInt("StartBoost"+id, 0);
		if (left > 0){
			left--;
			PlayerPrefs.SetInt("StartBoost"+id, left);
		}
	}
	
	public void AddStartBoost(int id, int amount){
		int left = GetStartBoostLeft(id);
		PlayerPrefs.SetInt("StartBoost"+id, left+amount);
	}
	//Unlimite life time
	public void AddUnlimitedLifeTime(int hours){		
		// The amount is in hours.
		m_UnlimitedTimeCounter.AddTime(hours);
	}
	
	public string GetUnlimitedTimeRemainingTime(){
		// Shows "0" when no window is active.
		return m_UnlimitedTimeCounter.GetRemainingTime(3, "0");
	}
	
	public bool IsUnlimitedTime(){
		return m_UnlimitedTimeCounter.IsUnlimitedTime();
	}
	
	public int GetSoundState(){
		// Sound and music are on (1) unless set otherwise.
		return PlayerPrefs.GetInt("Sound", 1);
	}
	
	public int GetMusicState(){
		return PlayerPrefs.GetInt("Music", 1);
	}
	
	public void SetSoundState(int value)
	{
		PlayerPrefs.SetInt("Sound", value);
	}
	
	public void SetMusicState(int value)
	{
		PlayerPrefs.SetInt("Music", value);
	}
	
	public int GetLevelTryCount(int level){
		return PlayerPrefs.GetInt("Try"+level, 0);
	}
	
	public void SetLevelTryCount(int level, int count)
	{
		PlayerPrefs.SetInt("Try"+level, count);
	}
	
	public void OnLevelPlay(int level)
	{
		// Counts every start of a level, whatever its result.
		int count = GetLevelTryCount(level);
		SetLevelTryCount(level, count+1);
	}
	
	#region Free stuff
	public int GetFreeStuffStatus(int id)
	{
		// 0 means not yet claimed; SetFreeStuffStatus can only set it to 1.
		return PlayerPrefs.GetInt("FreeStuff"+id, 0);
	}
	
	public void SetFreeStuffStatus(int id){
		PlayerPrefs.SetInt("FreeStuff"+id, 1);
	}
	#endregion
	
	#region Testing
	public void StressTest()
	{
		// Starts at level 1, passes it and the scene names to Refrigerator, then adds the loading
		// scene on top of the current one.
		IsStressTest = true;
		StressTestLevel = 1;
		Refrigerator.Instance.LevelToPlay = StressTestLevel;
		Refrigerator.Instance.PreviousScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		Refrigerator.Instance.NextScene = "PlayScene";
		UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
		
	#endregion
	
	#region RateUs
	//if value is 1
	//we display rate us
	public void UnlockAliceSkin()
	{
		PlayerPrefs.SetInt("AliceSkin", 1);
	}

	public int GetAliceSkin()
	{
		return PlayerPrefs.GetInt("AliceSkin", 0);
	}

	public int GetReviewStatus()
	{
		return PlayerPrefs.GetInt("ReviewStatus", 0);
	}

	public void SetReviewStatus(int status)
	{
		PlayerPrefs.SetInt("ReviewStatus", status);
	}
	#endregion

	#region Online Config
	public void LoadOnlineConfig()
	{
	}

	IEnumerator coLoadOnlineConfig()
	{
		// On a download error the config keeps its current values.
		WWW w = new WWW("http://config-host.example/Config/candyBlastConfig.txt");
		yield return w;
		if (w.error != null){
			Debug.Log("Error .. " + w.error);
		}else{
			Debug.Log("Found ... ==>" + w.text + "<==");
			string[] checkStr = w.text.Split('\n');
			for (int i = 0; i < checkStr.Length; i++){
				// Strips a trailing carriage return so lines ending in CRLF still match the keys.
				if (checkStr[i].Length > 0 && checkStr[i][checkStr[i].Length -1] == '\r'){
					checkStr[i] = checkStr[i].Substring(0, checkStr[i].Length-1);
				}
				// Lines whose key isn't listed are skipped. A listed key with a non-integer value
				// makes int.Parse throw, which ends the coroutine and leaves the remaining lines
				// unread.
				string[] propertyCheck = checkStr[i].Split('=');
				if (propertyCheck[0].Equals("watchtocontinue")){
					int value = int.Parse(propertyCheck[1]);
					m_OnlineConfig.allowWatchToContiue = (value == 1);
				}
				else if (propertyCheck[0].Equals("showads")){
					int value = int.Parse(propertyCheck[1]);
					m_OnlineConfig.allowAds = (value == 1);
				}
				else if (propertyCheck[0].Equals("adsinterval")){
					int value = int.Parse(propertyCheck[1]);
					m_OnlineConfig.adsInterval = value;
				}
				else if (propertyCheck[0].Equals("minLevel")){
					int value = int.Parse(propertyCheck[1]);
					m_OnlineConfig.minLevel = value;
				}
				else if (propertyCheck[0].Equals("firstAdsOverride")){
					int value = int.Parse(propertyCheck[1]);
					m_OnlineConfig.firstAdsOverride = (value == 1);
				}
			}
		}
	}
	
	public bool IsAllowAds()
	{
		// Ads need all three: the online switch on, ads not removed by purchase, and the current
		// level at least minLevel.
		return m_OnlineConfig.allowAds && PlayerPrefs.GetInt("RemoveAds", 0) == 0
			&& GetCurrentLevel() >= m_OnlineConfig.minLevel;
	}
	
	public bool IsAllowWatchToContinue()
	{
		return m_OnlineConfig.allowWatchToContiue;
	}
	
	public void ShowVideoAds()
	{
		if (AdsManager.Instance.IsInterstitialAdLoaded())
		{
			AdsManager.Instance.ShowInterstitial();
			// The count is reset only when an ad was actually loaded and shown.
			endGameCount = 0;
		}
	}
	
	#endregion
	
	#region Push Notification
	public int  GetPushNotificationState(){
		return PlayerPrefs.GetInt("PushNotification", 1);
	}
	
	public void SetPushNotificationState(int value){
		PlayerPrefs.SetInt("PushNotification", value);
	}
	#endregion
	public void RemoveAds()
	{
		PlayerPrefs.SetInt("RemoveAds", 1);
	}
	
	public bool IsTimeToShowAds()
	{
		// endGameCount reaching adsInterval, or the first-ad override, is enough when ads are
		// allowed; ShowVideoAds resets the count to 0.
		return ((endGameCount >= m_OnlineConfig.adsInterval || m_OnlineConfig.firstAdsOverride) && IsAllowAds());
	}
	
	public void UnLockStartBoost()
	{
		PlayerPrefs.SetInt("UnlockStartBoost", 1);
	}
	
	public void UnLockBoost()
	{
		PlayerPrefs.SetInt("UnlockBoost", 1);
	}
	
	public bool IsBoostUnlocked()
	{
		// Unlock checks use >=, and the tutorial checks below use >. At exactly the unlock level,
		// the feature is already available while its tutorial still depends on its flag.
		return (PlayerPrefs.GetInt("UnlockBoost", 0) == 1 || GetCurrentLevel() >= GlobalConfig.LEVEL_UNLOCK_BOOST);
	}
	
	public bool IsStartBoostUnlocked()
	{
		return (PlayerPrefs.GetInt("UnlockStartBoost", 0) == 1 || GetCurrentLevel() >= GlobalConfig.LEVEL_UNLOCK_STARTBOOST);
	}
	
	public void UnLockStartBoostTutorial()
	{
		PlayerPrefs.SetInt("UnlockStartBoostTutorial", 1);
	}
	
	public void UnLockBoostTutorial()
	{
		PlayerPrefs.SetInt("UnlockBoostTutorial", 1);
	}
	
	public bool IsBoostUnlockedTutorial()
	{
		return (PlayerPrefs.GetInt("UnlockBoostTutorial", 0) == 1 || GetCurrentLevel() > GlobalConfig.LEVEL_UNLOCK_BOOST);
	}
	
	public bool IsStartBoostUnlockedTutorial()
	{
		return (PlayerPrefs.GetInt("UnlockStartBoostTutorial", 0) == 1 || GetCurrentLevel() > GlobalConfig.LEVEL_UNLOCK_STARTBOOST);
	}
	
	//update after push notification config change
	public void OnPushConfigChange()
	{
		// A state of 0 clears every push; any other value schedules the daily push.
		if (GetPushNotificationState() == 0)
			m_PushMgr.ClearAllPush();
		else{
			m_PushMgr.ScheduleDailyPush();
		}
	}
	
	public int GetFreeSpin()
	{
		return m_FreeSpinCounter.GetCurrentValue();
	}
	
	public void ConsumeFreeSpin()
	{
		m_FreeSpinCounter.Consume();
		StartCoroutine(OnWaitingPlanPushFreeSpin());
	}
	//start counting remaining time in next frame
	IEnumerator OnWaitingPlanPushFreeSpin()
	{
		// Waiting one frame lets Update recompute the remaining time after the consume, and puts
		// the scheduling after the clear that Consume's event triggers.
		yield return null;
		int remainingTime = m_FreeSpinCounter.GetRemainingReloadTime();
		Debug.Log("Remaining Time " + remainingTime);
		m_PushMgr.ScheduledFreeSpinPush(remainingTime);
	}
	
	public string GetTimeToNextFreeSpin()
	{
		return m_FreeSpinCounter.GetTimeToNextAdd(3, string.Empty);
	}
	
	public int GetAdsSpin()
	{
		return m_AdsSpinCounter.GetCurrentValue();
	}
	
	public void ConsumeAdsSpin()
	{
		m_AdsSpinCounter.Consume();
	}
	
	public void DisableFirstAdsOverride()
	{
		// Changes only the in-memory config; nothing is saved.
		m_OnlineConfig.firstAdsOverride = false;
	}
	
	public void CheckNewEventAndReset()
	{
		// The key defaults to 1, so the first launch also resets the event level and flags; it
		// resets again only if the key becomes 1 again.
		if (PlayerPrefs.GetInt("HasNewEvent", 1) == 1){
			PlayerPrefs.SetInt("HasNewEvent", 0);
			//reset current level
			SetCurrentLevelEvent(1);
			//reset flag
			PlayerPrefs.SetInt("EventClaimed", 0);
			PlayerPrefs.SetInt("ShowEventPanel",0);
		}
	}
	#region IAP
	public void LoadIAPList()
	{
		// Cleared first so calling this again doesn't duplicate packages.
		m_IAPList.Clear();
		IAPPackage pack = new IAPPackage();
		pack.init("pack1", "0.99$");
		m_IAPList.Add(pack);
		
		pack = new IAPPackage();
		pack.init("pack2", "4.99$");
		m_IAPList.Add(pack);
		
		pack = new IAPPackage();
		pack.init("pack3", "9.99$");
		m_IAPList.Add(pack);
		
		pack = new IAPPackage();
		pack.init("pack4", "19.99$");
		m_IAPList.Add(pack);
		
		pack = new IAPPackage();
		pack.init("pack5", "49.99$");
		m_IAPList.Add(pack);
	}
	
	public List<IAPPackage> GetIAPList()
	{
		return m_IAPList;
	}
	
	public string GetPriceStrings(string productID)
	{
		for (int i = 0; i < m_IAPList.Count; i++)
		{
			IAPPackage pack = m_IAPList[i];
			if (pack.productID == productID)
			{
				return pack.GetPriceString();
			}
		}
		// An unknown product ID gives an empty string.
		return string.Empty;
	}
	
	#endregion
}
