/*
 * Holds a player's progress as strings for LitJson serialization, with getters that parse them to
 * int. The level lists are indexed by level-1. LoadLocalProfile fills them from GameManager for
 * levels 1 through the current level. The starter-pack flag lives in PlayerPrefs, outside the
 * JSON.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerProfile  {
	
	public string m_CurrentLevel;
	public List<string> m_LevelScore;
	public List<string> m_LevelStars;
	public string m_Coin;
	public string m_FacebookID;
	
	public int GetCurrentLevel() {
		// int.Parse throws when the string is null or not a whole number.
		return int.Parse(m_CurrentLevel);
	}
	
	public int Getcoin() {
		return int.Parse(m_Coin);
	}
	
	public int GetLevelStar(int level) {
		// Out-of-range levels return 0. Example: stars ["3","2"] give 2 for level 2 and 0 for
		// level 3.
		if (level >= 1 && level <= m_LevelStars.Count)
			return int.Parse(m_LevelStars[level-1]);
		return 0;
	}
	
	public int GetLevelScore(int level)	{
		if (level >= 1 && level <= m_LevelScore.Count)
			return int.Parse(m_LevelScore[level-1]);
		
		return 0;
	}
	
	public void LoadLocalProfile() {
		
		m_LevelScore = new List<string>();
		m_LevelStars = new List<string>();
		m_CurrentLevel = GameManager.Instance.GetCurrentLevel().ToString();
		m_Coin = GameManager.Instance.GetCoin().ToString();
		for(int i=0;i<GameManager.Instance.GetCurrentLevel();i++)
		{
			m_LevelScore.Add(GameManager.Instance.GetLevelScore(i+1).ToString());
			m_LevelStars.Add(GameManager.Instance.GetLevelResult(i+1).ToString());
		}
	}
	
	public string ToJsonString() {
		// Serializes the public fields, including both lists.
		return LitJson.JsonMapper.ToJson(this);
	}

	public bool IsBoughtStarterPack() {
		// A missing key defaults to 0, which reads as not bought.
		return PlayerPrefs.GetInt("StarterPack1", 0) == 1;
	}
	
	public void SetBoughtStarterPack(bool isBought) {
		PlayerPrefs.SetInt("StarterPack1", (isBought?1:0));
	}
}

/// <summary>
/// Friend, InviteAbleFriend and Request are plain field holders with no logic.
/// </summary>
public class Friend {
	public string id;
	public string name;
	public int level;
	public string pic_url;
	
	public PlayerProfile profile;

}

public class InviteAbleFriend {
	public string id;
	public string pic_url;
	public string name;
}

public class Request {
	public string fromName;
	public string from;
	public string to;
	public string data;
}
