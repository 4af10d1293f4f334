/*
 * Tracks a boss fight won by releasing a set number of fairies, and keeps two counts of them:
 * m_Cracked rises when a fairy begins its release, and m_DisplayCracked rises only when that
 * fairy's tile finishes flying to the boss. SetTarget resets both counts, adds one spawn slot per
 * target and registers the order with the shared order box. SetFairyType then gives each fairy the
 * index of the first free slot. IsCompleted and GetProgress read the earlier count, while the
 * boss's hurt and defeat reactions follow the later one. Setup runs in Awake, so
 * GameManager.Instance and SharedReference.orderBox must already be set by then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BossMode : MonoBehaviour {	
	GameObject m_BossModeUI;
	Text m_GreenLeftText;
	Text m_RedLeftText;
	int m_GreenLeft;
	int m_RedLeft;
	public Queen m_Queen;
	int m_Target;
	public GameObject m_FairyPrefab;
	public Transform m_FairyFlyTarget;
	List<Fairy> m_FairyList = new List<Fairy>();
	/// <summary>
	/// Raised by OnFairyBeginRelease before the fairy flies, so completion can be true while
	/// fairies are still in the air.
	/// </summary>
	int m_Cracked;
	/// <summary>
	/// Raised in WaitFairyReach only when a flight lands, so the boss reacts when the fairy
	/// arrives.
	/// </summary>
	int m_DisplayCracked;
	
	//new display
	StyleText m_TextOrderLeft;
	public int Target
	{
		get
		{
			return m_Target;
		}
		set{
			m_Target = value;
		}
	}
	
	public int Cracked
	{
		get
		{
			return m_Cracked;
		}
		set{
			m_Cracked = value;
		}
	}
	
	UIOrderBox m_OrderBox;
	List<bool> m_Spawned = new List<bool>();
	void Awake()
	{
		Setup();
	}
	
	void  Start () 
	{
		
	}
	
	void Setup()
	{
		Transform canvas = GameManager.Instance.UIIngameInstance.transform;
		m_OrderBox = SharedReference.orderBox;
	}
	
	void Update()
	{
	}
	
	public void Enable()
	{
		gameObject.SetActive(true);
		m_BossModeUI.SetActive(true);
	}
	
	public bool IsCompleted(bool isMoveLeft)
	{		
		return m_Target == m_Cracked;
	}

	public void SetTarget(int target)
	{
		m_Target = target;
		m_Cracked = 0;
		m_DisplayCracked = 0;
		RefreshText();
		CreateFairyList();
		m_OrderBox.InsertSingleOrders(102, target);
	}
	
	void RefreshText()
	{
		if (m_TextOrderLeft != null){
			m_TextOrderLeft.SetText((m_Target - m_Cracked).ToString());
			m_TextOrderLeft.GetComponent<Animator>().SetTrigger("Hightlight");
		}
	}
	
	public void OnGreenRemoved(){
		m_GreenLeft--;
		RefreshText();
	}
	
	public void OnRedRemoved(){
		m_RedLeft--;
		RefreshText();
	}
	
	public void AddRedJelly(){
		m_RedLeft++;
		RefreshText();
	}
	
	public void AddGreenJelly(){
		m_GreenLeft++;
		RefreshText();
	}
	
	public void RunOutOfMoves()
	{
	}
	
	public void MakeAMove(Vector3 position, int direction)
	{
		
	}
	
	public void PlayWinAnimation()
	{
		m_Queen.SetWinTrigger();
	}
	
	public void PlayLoseAnimation()
	{
		m_Queen.SetLoseTrigger();
	}
	
	public int GetGreenLeft()
	{
		return m_GreenLeft;
	}
	
	public int GetRedLeft()
	{
		return m_RedLeft;
	}
	
	public void OnFairyRelease(Tile tile)
	{
		RefreshText();
		tile.StartFlyToTarget(m_FairyFlyTarget.position,0f,-1);
		StartCoroutine(WaitFairyReach(tile));
	}
	
	public void OnFairyBeginRelease(Tile tile)
	{
		m_Cracked++;
	}
	
	IEnumerator WaitFairyReach(Tile tile)
	{
		while (tile.IsFlying){
			yield return Yielders.EndOfFrame;
		}
		m_DisplayCracked++;
		GameObject go = SimplePool.Spawn("FxBossHit", m_FairyFlyTarget.position, Quaternion.identity);
		SoundManager.Instance.PlayFriendRescued();
		m_OrderBox.OnBossHit();
		// With a target of 3, the first two arrivals leave the count at 1 and 2 and hurt the boss;
		// the third reaches 3 and plays the defeat and the mission's win effect.
		if (m_DisplayCracked < m_Target){
			m_Queen.TakeDamage();
			SoundManager.Instance.PlayBossHurtSound();
		}else{
			SoundManager.Instance.PlayBossLoseSound();
			m_Queen.SetLoseTrigger();
			GameManager.Instance.MissionMgrInstance.PlayWinEffectBossMode();
		}
		// The hit effect stays for half a second, then goes back to the pool.
		yield return Yielders.Get(0.5f);
		SimplePool.Despawn(go);
	}
	
	void CreateFairyList()
	{
		for (int i = 0; i < m_Target; i++){
			m_Spawned.Add(false);
		}
	}
	
	public void SetFairyType(Fairy fairy)
	{
		// Takes the first unclaimed slot; once every slot is claimed the fairy gets no index.
		for (int i = 0; i < m_Spawned.Count; i++){
			if (!m_Spawned[i])
			{
				m_Spawned[i] = true;
				fairy.SetVirtualFriend(i);
				break;
			}
		}
	}
	
	public float GetProgress()
	{
		// Float division, so a target of 4 with 1 cracked gives 0.25; a target of 0 with none
		// cracked gives NaN.
		return (float)m_Cracked/(float)m_Target;
	}
}
