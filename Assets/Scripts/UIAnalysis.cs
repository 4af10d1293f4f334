/*
 * Reads an exported CSV of analytics events and tallies them per level into LevelAnalytic records.
 * OnAnalysis builds one fresh record per level and turns the text into a column-by-row grid. It
 * picks rows by the event name in column 2, parses the JSON in column 8, and routes it to that
 * level's LevelPlay, LevelEnd or ContinueConfirm. Results go to the log, and DrawChart can plot
 * play counts as line segments.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Running totals for one level, filled by the three event methods as rows are read.
/// </summary>
public class LevelAnalytic
{
	public int played;
	
	/// <summary>
	/// The index is the try count reported by a PlayLevel event, and the value is how many plays
	/// had that count.
	/// </summary>
	public List<int> tryCountList = new List<int>();
	public int win;
	public int lose;
	public int giveup;
	public int rebuy;
	public List<int> preBoost = new List<int>(3);
	public List<int> ingameBoost = new List<int>(4);
	public float boostUsedPerPlayTime;
	public int totalConfirm;
	public int totalConfirmYes;
	public int totalConfirmNo;
	
	public void LevelPlay(PlayLevelParams playParams)
	{
		played++;
		// Pads the list with zeros until the try count is a valid index. For example, tryCount 3
		// on an empty list adds four entries (indexes 0 to 3) and then bumps index 3.
		while (tryCountList.Count - 1 < playParams.tryCount)
		{
			tryCountList.Add(0);
		}
		tryCountList[playParams.tryCount]++;
	}
	
	public void LevelEnd(EndLevelParmas endParams)
	{
		// Result codes: 1 counts a win, 2 a loss and 3 a give-up; any other value changes none of
		// them.
		if (endParams.result == 1)
		{
			win++;
		}
		else if (endParams.result == 2)
		{
			lose++;
		}
		else if (endParams.result == 3)
		{
			giveup++;
		}
		
		if (endParams.continued)
		{
			rebuy++;
		}
		
		// The constructor's capacity argument creates no elements, so the lists are padded to 3
		// and 4 zero entries before the per-slot sums are added.
		while (preBoost.Count < 3)
		{
			preBoost.Add(0);
		}
		
		for (int i = 0; i < endParams.preBoostUsed.Length; ++i)
		{
			preBoost[i] += endParams.preBoostUsed[i];
		}
		
		while (ingameBoost.Count < 4)
		{
			ingameBoost.Add(0);
		}
		
		for (int i = 0; i < endParams.boostUsed.Length; ++i)
		{
			ingameBoost[i] += endParams.boostUsed[i];
		}
	}
	
	public void ContinueConfirm(ContinueConfirmParams confirmParams)
	{
		totalConfirm++;
		if (confirmParams.result) totalConfirmYes++;
		else totalConfirmNo++;
	}
}

public class UIAnalysis : MonoBehaviour
{
	public TextAsset csvFile;
	List<LevelAnalytic> levelList = new List<LevelAnalytic>();
	
	bool drawChart = true;
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	void DrawChart()
	{
		Vector3 zeroPoint = new Vector3(-2.5f, 0, 0);
		DrawLine(zeroPoint, zeroPoint + new Vector3(5f, 0, 0), Color.red, 0.04f);
		DrawLine(zeroPoint, zeroPoint + new Vector3(0, 3.5f, 0), Color.red, 0.04f);
		
		float stepX = 0.1f;
		// Heights are scaled against level 1's play count. The first point sits at the top of the
		// 3.5-unit axis, and later levels are drawn as a fraction of it.
		float maxValue = levelList[0].played;
		Vector3 prePoint = zeroPoint + new Vector3(0, 3.5f * levelList[0].played / maxValue, 0);
		for (int i = 1; i < GlobalConfig.MAX_LEVEL; ++i)
		{
			Vector3 curPoint = zeroPoint + new Vector3(stepX * i,  3.5f * levelList[i].played / maxValue, 0);
			DrawLine(prePoint, curPoint, Color.red, 0.02f);
			prePoint = curPoint;
		}
	}
	
	public void OnAnalysis()
	{
		levelList.Clear();
		for (int i = 0; i < GlobalConfig.MAX_LEVEL; ++i)
		{
			LevelAnalytic l = new LevelAnalytic();
			levelList.Add(l);
		}
		
		string[,] grids = SplitCsvGrid(csvFile.text);
		
		Debug.Log("size = " + (1 + grids.GetUpperBound(0)) + "," + (1 + grids.GetUpperBound(1)));
		
		// The grid is indexed [column, row], so GetLength(1) is the row count.
		for (int i = 0; i < grids.GetLength(1); ++i)
		{
			string eventName = grids[2, i];
			if (!string.IsNullOrEmpty(eventName) && eventName.Equals("PlayLevel"))
			{
				string jsonRaw = grids[8, i];
				// Drops the first nine characters and the last one of the cell, leaving the text
				// that LitJson maps onto the params type.
				string json = jsonRaw.Substring(9, jsonRaw.Length - 10);
			 	PlayLevelParams playParams = LitJson.JsonMapper.ToObject<PlayLevelParams>(json);
			 	
			 	int levelIndex = playParams.level;
			 	// Level numbers in events start at 1, while levelList starts at 0.
			 	levelList[levelIndex - 1].LevelPlay(playParams);
			}
			
			if (!string.IsNullOrEmpty(eventName) && eventName.Equals("EndLevel"))
			{
				string jsonRaw = grids[8, i];
				string json = jsonRaw.Substring(9, jsonRaw.Length - 10);
				Debug.Log(json);
			 	EndLevelParmas endParams = LitJson.JsonMapper.ToObject<EndLevelParmas>(json);
			 	
			 	int levelIndex = endParams.level;
			 	levelList[levelIndex - 1].LevelEnd(endParams);
			}
			
			if (!string.IsNullOrEmpty(eventName) && eventName.Equals("ContinueConfirm"))
			{
				string jsonRaw = grids[8, i];
				string json = jsonRaw.Substring(9, jsonRaw.Length - 10);
				Debug.Log(json);
			 	ContinueConfirmParams confirmParams = LitJson.JsonMapper.ToObject<ContinueConfirmParams>(json);
			 	
			 	int levelIndex = confirmParams.level;
			 	levelList[levelIndex - 1].ContinueConfirm(confirmParams);
			}
		}
		
		for (int i = 0; i < GlobalConfig.MAX_LEVEL; ++i)
		{
			Debug.Log("Level " + (i + 1) + " played: " + levelList[i].played);
			string trycount = string.Empty;
			for (int j = 0; j < levelList[i].tryCountList.Count; ++j)
			{
				trycount += (" " + levelList[i].tryCountList[j]);
			}
		}	
		
		for (int i = 0; i < GlobalConfig.MAX_LEVEL; ++i)
		{
			Debug.Log("Level " + (i + 1) + " continuedAsk: " + levelList[i].totalConfirm);
		}
  	}
 	
 	public static void DebugOutputGrid(string[,] grid)
	{
	    string textOutput = string.Empty;
	    for (int y = 0; y < grid.GetUpperBound(1); y++) {
	        for (int x = 0; x < grid.GetUpperBound(0); x++) {
	            textOutput += grid[x, y];
	            textOutput += "|";
	        }
	        textOutput += "\n";
	    }
	    Debug.Log(textOutput);
	}
	
	public static string[,] SplitCsvGrid(string csvText)
	{
	    string[] lines = csvText.Split("\n"[0]);
	 
	    // finds the max width of row
	    int width = 0;
	    for (int i = 0; i < lines.Length; i++)
	    {
	        string[] row = SplitCsvLine(lines[i]);
	        width = Mathf.Max(width, row.Length);
	    }
	 
	    // creates new 2D string grid to output to
	    string[,] outputGrid = new string[width + 1, lines.Length + 1];
	    // The grid is one larger than the widest row and the line count in each direction. Cells
	    // past a row's own fields stay null.
	    for (int y = 0; y < lines.Length; y++) {
	        string[] row = SplitCsvLine(lines[y]);
	        for (int x = 0; x < row.Length; x++) {
	            outputGrid[x, y] = row[x];
	            // replaces "" with " in the output
	            outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
	        }
	    }
	 
	    return outputGrid;
	}
	 
	public static string[] SplitCsvLine(string line)
	{
	    // Each match is one field: an empty field before a comma or line break, a quoted field
	    // whose doubled quotes SplitCsvGrid later collapses, or a run of characters with no comma.
	    // A trailing comma is consumed with the field.
	    return (from Match m in Regex.Matches(line,
	    @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)",
	    RegexOptions.ExplicitCapture)
	    select m.Groups[1].Value).ToArray();
	}
	
	void DrawLine(Vector3 start, Vector3 end, Color color, float width)
	{
	    GameObject myLine = new GameObject();
	    myLine.transform.position = start;
	    myLine.AddComponent<LineRenderer>();
	    
	    LineRenderer lr = myLine.GetComponent<LineRenderer>();
	    lr.material = new Material(Shader.Find("Particles/Alpha Blended Premultiply"));
	    lr.SetColors(color, color);
	    lr.SetWidth(width, width);
	    lr.SetPosition(0, start);
	    lr.SetPosition(1, end);
	}
}
