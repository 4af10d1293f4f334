/*
 * Loads a level's drop rules from a Resources text asset and picks tiles from weighted tables. The
 * asset's lines can set a global RULE, SPAWNER rules (each followed by a line holding its rule),
 * BOARD letters, and a FAIRY limit with turn thresholds. A drop tries a fairy first, then the
 * first rule whose spawner ID matches, then the global rule.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FairyRule
{
	public int m_MaxFairy;
	public List<int> m_Turn = new List<int>();
}

public class BoardRule
{
	public List<int> m_ID = new List<int>();
}

public class Rule
{
	public List<int> m_ID = new List<int>();
	public List<int> m_Percentage = new List<int>(); 

	/// <summary>
	/// Letters map to IDs 0 to 7. In GetDropTile, IDs 0 to 5 are colors, 6 is a cream cake and 7 is
	/// a chocolate ball. An unknown letter throws KeyNotFoundException.
	/// </summary>
	private static Dictionary<string, int> dict = new Dictionary<string, int>()
	{
		{"B", 0},
		{"O", 1},
		{"P", 2},
		{"G", 3},
		{"R", 4},	
		{"Y", 5},	
		{"C", 6},
		{"N", 7}
	};

	/// <summary>
	/// Gives the first five colors 100 / 6 = 16 each and color 5 the remainder, 100 - 80 = 20, so
	/// the weights total 100.
	/// </summary>
	public static Rule GetDefaultRule()
	{
		Rule rule = new Rule();
		int remainPercent = 100;
		for (var i = 0; i < 5; i++)
		{
			rule.m_ID.Add(i);
			int percent = 100 / 6;
			remainPercent -= percent;
			rule.m_Percentage.Add(percent);
		}

		rule.m_ID.Add(5);
		rule.m_Percentage.Add(remainPercent);

		return rule;
	}

	public static int StringToID(string s)
	{
		return dict[s];
	}

	public static Rule FromString(string s)
	{
		Rule rule = new Rule();
		string[] datas = s.Split(' ');

		if (datas[0].Equals("EQUAL"))
		{
			// "EQUAL B O P" gives a count of 3. B and O get 33 each and P gets 34, so rounding
			// loss falls on the last entry.
			int count = datas.Length - 1;
			int remainPercent = 100;
			for (var i = 0; i < count - 1; i++)
			{
				rule.m_ID.Add(StringToID(datas[i + 1]));
				int percent = 100 / count;
				remainPercent -= percent;
				rule.m_Percentage.Add(percent);
			}
			rule.m_ID.Add(StringToID(datas[datas.Length - 1]));
			rule.m_Percentage.Add(remainPercent);
		}
		else
		{
		    for (var i = 1; i < datas.Length; i++)
            {
		        // The inner i++ reads the ID at i and the weight at i + 1, and the loop's own i++
		        // then moves to the next pair. For example, "X B 60 O 40" skips X and yields B:60
		        // and O:40.
		        rule.m_ID.Add(StringToID(datas[i++]));
		        rule.m_Percentage.Add(int.Parse(datas[i]));
		    }
		}
		return rule;
	}

	public void GetDropTile(ref TileType type, ref int color)
	{
		int randomValue = UnityEngine.Random.Range(0, 100);
		int percent = 0;
		for (var i = 0; i < m_Percentage.Count; i++)
		{
			percent += m_Percentage[i];
			// randomValue runs 0 to 99, so each entry catches as many values as its weight; if the
			// weights total no more than the draw, type and color are left unchanged.
			if (percent > randomValue)
			{
				if (m_ID[i] < 6)
				{
					type = TileType.COLOR;
					color = m_ID[i];
				}
				else if (m_ID[i] == 6)
				{
					type = TileType.CREAMCAKE_3;
					color = 0;
				}
				else if (m_ID[i] == 7)
				{
					type = TileType.CHOCOLATE_BALL;
					color = 0;
				}
				break;
			}
		}
	}
}

public class SpawnerRule
{
	public int m_SpawnerID;
	public Rule m_Rule;
}

public class DropRule
{
	public List<SpawnerRule> m_SpawnerRules = new List<SpawnerRule>();
	public BoardRule m_BoardRule;
	public Rule m_Rule;
	public FairyRule m_FairyRule;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

    public void LoadLevelRule(int level, bool isEvent)
	{
        TextAsset text = Resources.Load<TextAsset>("level/" + (isEvent ? "ev_" : string.Empty) + level.ToString() + "_rule");
		if (text != null)
		{
			string[] datas = text.text.Split('\n');
            for (int i = 0; i < datas.Length; i++)
			{
			    // Strips a trailing carriage return so files with CRLF line endings compare equal
			    // to the keys.
			    if (datas[i].Length > 0 && datas[i][datas[i].Length-1] == '\r')
			    {
			        datas[i] = datas[i].Substring(0, datas[i].Length - 1);
			    }
				string[] tokens = datas[i].Split('=');
				if (tokens[0].Equals("RULE"))
				{
					m_Rule = Rule.FromString(tokens[1]);
				}
				else if (tokens[0].Equals("SPAWNER"))
				{
					SpawnerRule spawnerRule = new SpawnerRule();
					spawnerRule.m_SpawnerID = int.Parse(tokens[1]);
					// A SPAWNER line consumes the following line and takes the text after its '='
					// as that spawner's rule.
					++i;
                    if (datas[i].Length > 0 && datas[i][datas[i].Length - 1] == '\r')
                    {
                        datas[i] = datas[i].Substring(0, datas[i].Length - 1);
                    }
					tokens = datas[i].Split('=');
					spawnerRule.m_Rule = Rule.FromString(tokens[1]);
					m_SpawnerRules.Add(spawnerRule);
				}
				else if (tokens[0].Equals("BOARD"))
				{
					m_BoardRule = new BoardRule();
					string[] boardData = tokens[1].Split(' ');
					for (int j = 0; j < boardData.Length; ++j)
					{
						m_BoardRule.m_ID.Add(Rule.StringToID(boardData[j]));
					}
				}
				else if (tokens[0].Equals("FAIRY"))
				{
					m_FairyRule = new FairyRule();
					string[] fairyData = tokens[1].Split(' ');
					m_FairyRule.m_MaxFairy = int.Parse(fairyData[0]);
					for (int j = 1; j < fairyData.Length; ++j)
					{
						m_FairyRule.m_Turn.Add(int.Parse(fairyData[j]));
					}
				}
			}
		}
		else
		{
			// With no asset, only the default global rule is set. The spawner list stays empty and
			// the board and fairy rules stay null.
			m_Rule = Rule.GetDefaultRule();
		}
	}

	/// <summary>
	/// A fairy drops while the board holds fewer than the maximum and either the move count has
	/// reached the next listed turn or no fairy is present. Each fairy drop removes one turn from
	/// the list, and color is left unchanged.
	/// </summary>
	public void GetDropTileByRule(ref TileType type, ref int color, int spawnerID, bool fairyExclude)
	{
		if (m_FairyRule != null && m_FairyRule.m_Turn.Count > 0 && !fairyExclude)
		{
			int currentFairy = GameManager.Instance.BoardInstance.GetFairyCount();
			bool shouldDropFairyFromSpawner = true;
			// Level 73 never gets a fairy from spawner 0.
			if (GameManager.Instance.BoardInstance.CurrentLevel == 73 && spawnerID == 0)
			{
				shouldDropFairyFromSpawner = false;
			}

			if (currentFairy < m_FairyRule.m_MaxFairy && shouldDropFairyFromSpawner)
			{
				if (GameManager.Instance.BoardInstance.GetCurrentMove() >= m_FairyRule.m_Turn[0] || currentFairy == 0)
				{
					m_FairyRule.m_Turn.RemoveAt(0);
					type = TileType.FAIRY;
					return;
				}
			}
		}

		for (var i = 0; i < m_SpawnerRules.Count; i++)
		{
			if (m_SpawnerRules[i].m_SpawnerID == spawnerID)
			{
				m_SpawnerRules[i].m_Rule.GetDropTile(ref type, ref color);
				return;
			}
		}
		m_Rule.GetDropTile(ref type, ref color);
	}
}
