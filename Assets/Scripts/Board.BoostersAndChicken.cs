/*
 * Runs the board's boosters, chicken release, demand-weighted tile spawning and assorted helpers,
 * all on the shared grid m_CellMat indexed [row, col]. A booster stored by OnBoosterSelecte is
 * played by OnUseBoost, which locks the board, starts the matching Do* coroutine, then runs
 * coReleaseChicken and reshuffles until a good move exists. Each Do* coroutine explodes tiles,
 * waits on m_ExplosionRW, then runs MatchEndFill, which alternates refill and match checks while
 * m_Match stays true. Chickens find a path over chicken-path cells by breadth-first search, walk
 * it exploding what they cross, and become a flying tile at the target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class Board : MonoBehaviour
{
	#region Boosters
    /// <summary>
    /// Counts cookie cells whose position appears in fm.m_CellList, scanning the whole grid against
    /// every list entry. A position listed twice counts twice. Example: list (2,3),(2,4) with a
    /// cookie only at (2,4) gives 1.
    /// </summary>
    public int GetCookieScore(Fomation fm)
    {
        int res = 0;
        for (int i = 0; i < m_Height; i++)
        {
            for (int j = 0; j < m_Width; j++)
            {
                if (m_CellMat[i, j].IsCookie())
                {
                    for (int k = 0; k < fm.m_CellList.Count; k++)
                    {
                        if (fm.m_CellList[k].row == i)
                        {
                            if (fm.m_CellList[k].col == j)
                            {
                                res++;
                            }
                        }
                    }
                }
            }
        }
        return res;
    }
	
	/// <summary>
	/// The int goes straight into BoosterType with no range check.
	/// </summary>
	public void OnBoosterSelecte(int type)
	{
		m_IsBoostSelected = true;
		m_CurrentBoost = (BoosterType)type;
	}

	/// <summary>
	/// Each Do* coroutine calls this, and OnUseBoost calls it again afterwards, so it runs more
	/// than once per booster and must tolerate repeated calls.
	/// </summary>
	public void ClearBoostSelect()
	{
		m_IsBoostSelected = false;
		m_CurrentBoost = BoosterType.BOOSTER_NONE;
		GameManager.Instance.UIIngameInstance.DeSelectBoost();
		SetFXSelect(false);
	}

	/// <summary>
	/// Uses whatever m_CurrentBoost holds, on the fixed cell [6,5]. StartCoroutine runs OnUseBoost
	/// up to its first yield before SetFXSelect shows the target marker.
	/// </summary>
	public void UseBoostTutorial()
	{
		Cell testCell = m_CellMat[6, 5];
		m_IsBoostSelected = false;
		StartCoroutine(OnUseBoost(testCell));
		SetFXSelect(true, testCell, true);
	}

	IEnumerator OnUseBoost(Cell c)
	{
		if (m_CurrentBoost != BoosterType.BOOSTER_NONE)
		{
			// m_BoostUsed is indexed by enum value minus one, the same offset sent to
			// EventTracker. The guard keeps BOOSTER_NONE out of both.
			m_BoostUsed[(int)m_CurrentBoost - 1] ++;
			EventTracker.Instance.UseBoost(m_CurrentLevel, GameManager.Instance.GetLevelTryCount(m_CurrentLevel), (int)m_CurrentBoost - 1);
		}

		// The board is locked before anything explodes, and the per-round explode flags are
		// cleared so tiles can react again to this booster.
		BeginUseBoost();
		ResetExplodeFlag();
		// GameManager receives the raw enum value, not the minus-one index used above.
		GameManager.Instance.UseBooster((int)m_CurrentBoost);
		GameManager.Instance.UIIngameInstance.RefreshBoost();
		// A type with no case here, BOOSTER_NONE included, explodes nothing but still goes through
		// cleanup, chicken release and the shuffle loop.
		switch (m_CurrentBoost)
		{
			case BoosterType.BOOSTER_SINGLE:
				yield return StartCoroutine(DoBoostSingle(c));
				break;

			case BoosterType.BOOSTER_ROW:
				yield return StartCoroutine(DoBoostRow(c));
				break;

			case BoosterType.BOOSTER_COLUMN:
				yield return StartCoroutine(DoBoostColumn(c));
				break;

			case BoosterType.BOOSTER_COLOR:
				yield return StartCoroutine(DoBoostColor(c));
				break;
		}

		ClearBoostSelect();

		yield return StartCoroutine(coReleaseChicken());
		// Each shuffle is followed by MatchEndFill so that matches made by the shuffle resolve
		// before the next good-move check. Once no moves remain, the loop stops even without a
		// good move.
		while (!IsThereGoodMove() && GameManager.Instance.MissionMgrInstance.IsMovesLeft())
		{
			yield return StartCoroutine(ShuffleBoard());
			yield return StartCoroutine(MatchEndFill());
		}
		EndUseBoost();
		// A booster can finish the goal (a chicken run then takes no more moves): the end is
		// checked once what it sent flying has landed.
		while (m_FishFlying != 0)
			yield return null;
		CheckEndGame();
	}

	IEnumerator DoBoostSingle(Cell c)
	{
		SoundManager.Instance.PlayUseBoost();
		// With no tile, or one unaffected by boosters, nothing plays and no refill runs. The
		// effect mode (1 or 0) depends on which side of world x = 0 the cell lies.
		if (c.m_Tile && c.m_Tile.IsAffectedByBoost())
		{
			GameObject go = SimplePool.Spawn("BoostFX", c.transform.position, Quaternion.identity);
			if (c.transform.position.x > 0)
			{
				go.GetComponent<BoostFX>().Play(c.transform.position, 1);
			}
			else
			{
				go.GetComponent<BoostFX>().Play(c.transform.position, 0);
			}
			// The wait lets the effect reach the tile before it explodes.
			yield return Yielders.Get(0.295f);

			SoundManager.Instance.PlayBoostBounce();
			c.m_Tile.StartExplode(false, Vector3.zero, true, true);
			// Refill must wait until every running explosion has finished.
			yield return WaitForAllFinish(m_ExplosionRW);
			ClearBoostSelect();

			yield return StartCoroutine(MatchEndFill());
		}
	}

	IEnumerator DoBoostRow(Cell c)
	{
		SoundManager.Instance.PlayUseBoost();
		SoundManager.Instance.PlayRollingBall();
		// The ball starts at column 5 of the chosen row, so the board needs at least six columns.
		Cell cc = m_CellMat[c.m_Pos.row, 5];
		GameObject go = SimplePool.Spawn("BoostFX", cc.transform.position, Quaternion.identity);
		go.GetComponent<BoostFX>().Play(cc.transform.position, 2);
		// Two frame waits let the effect start moving before its position is sampled.
		yield return Yielders.EndOfFrame;
		yield return Yielders.EndOfFrame;
		int i = 0;
		while (i < m_Width)
		{
			Vector3 p = go.GetComponent<BoostFX>().GetRealPosition();
			Cell cell = m_CellMat[c.m_Pos.row, i];
			// A cell is reached once the ball's x passes the cell's x, so cells go left to right,
			// at most one per frame. Empty or unaffected cells still advance the index.
			if (p.x > cell.transform.position.x)
			{
				if (cell && cell.m_Tile && cell.m_Tile.IsAffectedByBoost())
				{
					cell.m_Tile.StartExplode(false, Vector3.zero, true, true);
				}
				i++;
			}
			yield return Yielders.EndOfFrame;
		}
		yield return WaitForAllFinish(m_ExplosionRW);
		ClearBoostSelect();
		SoundManager.Instance.StopRollingBall();
		yield return StartCoroutine(MatchEndFill());
	}

	IEnumerator DoBoostColumn(Cell c)
	{
		SoundManager.Instance.PlayUseBoost();
		SoundManager.Instance.PlayRollingBall();
		// The ball starts at row 5 of the column. Rows go from index 0 upward, each once the
		// ball's y drops below that cell's y.
		Cell cc = m_CellMat[5, c.m_Pos.col];
		GameObject go = SimplePool.Spawn("BoostFX", cc.transform.position, Quaternion.identity);
		go.GetComponent<BoostFX>().Play(cc.transform.position, 3);
		yield return Yielders.EndOfFrame;
		yield return Yielders.EndOfFrame;
		int i = 0;
		while (i < m_Height)
		{
			Vector3 p = go.GetComponent<BoostFX>().GetRealPosition();
			Cell cell = m_CellMat[i, c.m_Pos.col];
			if (p.y < cell.transform.position.y)
			{
				if (cell && cell.m_Tile && cell.m_Tile.IsAffectedByBoost())
				{
					cell.m_Tile.StartExplode(false, Vector3.zero, true, true);
				}
				i++;
			}
			yield return Yielders.EndOfFrame;
		}
		yield return WaitForAllFinish(m_ExplosionRW);
		ClearBoostSelect();
		SoundManager.Instance.StopRollingBall();
		yield return StartCoroutine(MatchEndFill());
	}

	/// <summary>
	/// Used by the color booster: no start sound, no booster-affected check and no refill, since
	/// DoBoostColor refills once at the end.
	/// </summary>
	IEnumerator DoBoostSingleNoFill(Cell c)
	{
		if (c.m_Tile)
		{
			GameObject go = SimplePool.Spawn("BoostFX", c.transform.position, Quaternion.identity);
			go.GetComponent<BoostFX>().Play(c.transform.position, 0);
			yield return Yielders.Get(0.295f);
		
			// Rechecked after the delay because another explosion may have emptied the cell in the
			// meantime.
			if (c.m_Tile)
			{
				SoundManager.Instance.PlayBoostBounce();
				c.m_Tile.StartExplode(false, Vector3.zero, true, true);
			}
		}
	}

	IEnumerator DoBoostColor(Cell c)
	{
		SoundManager.Instance.PlayUseBoost();
		// The target cell must hold a tile. Any tile whose m_Color matches is hit, whatever its
		// type.
		int color = c.m_Tile.m_Color;
		float step = 0.2f;
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				// Cells are scanned row by row, each match starting its own coroutine 0.2 s after
				// the previous one. Five matches take about 1 s before the final wait, and each
				// cell is judged when the scan reaches it.
				if (m_CellMat[i, j].m_Tile && m_CellMat[i, j].m_Tile.m_Color == color)
				{
					StartCoroutine(DoBoostSingleNoFill(m_CellMat[i, j]));
					yield return Yielders.Get(step);
				}
			}
		}
		yield return WaitForAllFinish(m_ExplosionRW);
		ClearBoostSelect();
		yield return StartCoroutine(MatchEndFill());
	}

	IEnumerator MatchEndFill()
	{
		// Setting m_Match first makes the loop run at least once. It repeats while m_Match is
		// still true after CheckMatchAndFill.
		m_Match = true;
		while (m_Match)
		{
			yield return StartCoroutine(RefillBoard(true));
			yield return StartCoroutine(CheckMatchAndFill(null, null));
		}
	}
	
	IEnumerator DisplayEndGamePanelAfterSeconds(float sec)
	{
		yield return Yielders.Get(sec);
		SoundManager.Instance.PlayLoseAnimation();
		GameManager.Instance.MissionMgrInstance.ShowEndGame(false);
	}

	#endregion
	public int GetTurn()
	{
		return m_Turn;
	}

	/// <summary>
	/// With a target, the marker is parented to the cell so it follows it, and placed at z - 1 with
	/// unit scale. In booster mode the scale is then overridden to 0.65. Without a target it
	/// reappears where it last was.
	/// </summary>
	private void SetFXSelect(bool active, Cell target = null, bool isBoost = false)
	{
		if (active)
		{
			m_FXSelect.gameObject.SetActive(true);
			if (target != null)
			{
				m_FXSelect.transform.parent = target.transform;
				m_FXSelect.transform.position = target.transform.position + new Vector3(0, 0, -1);
				m_FXSelect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				m_FXSelect.transform.rotation = Quaternion.identity;
			}
			if (isBoost)
			{
				m_FXSelect.GetComponent<Animator>().SetTrigger("Target");
				m_FXSelect.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
			}
		}
		else
		{
			m_FXSelect.gameObject.SetActive(false);
		}
	}

	public void PutIngameObjectDown()
	{
		for (int i = 0; i < m_Height; i ++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i, j].m_Tile)
				{
					m_CellMat[i, j].m_Tile.PutItDown();
				}
			}
		}
	}
	#region Update function
	private IEnumerator BossModeWin()
	{
		GameManager.Instance.MissionMgrInstance.PlayWinEffect();
		GameManager.Instance.SetLevelResult(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetStar());
		GameManager.Instance.SetLevelScore(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetScore());

		yield return Yielders.EndOfFrame;
	}

	private IEnumerator BossModeLose()
	{
		GameManager.Instance.MissionMgrInstance.PlayLostEffect();
		yield return Yielders.EndOfFrame;
	}
	#region Util Coroutine Function

	IEnumerator DoAfterSeconds(float secs, System.Action action)
	{
		yield return Yielders.Get(secs);
		action();
	}

	IEnumerator ShowCheeringText(int score)
	{
		m_CheeringTextOn = true;
		// m_CheeringTextOn stays true for the 2 s the pooled text is shown.
		GameObject go = SimplePool.Spawn("CheeringText", Vector3.zero, Quaternion.identity);
		go.GetComponent<CheeringText>().SetScore(score);
		go.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
		yield return Yielders.Get(2.0f);
		SimplePool.Despawn(go);
		m_CheeringTextOn = false;
	}

	public void AddMoveScore(int amount)
	{
		m_MoveScore += amount;
	}
	#endregion

	private void GetDropTileByRule(ref TileType type, ref int color, int spawnerID, bool fairyExclude)
	{
		m_DropRule.GetDropTileByRule(ref type, ref color, spawnerID, fairyExclude);
	}

	/// <summary>
	/// Biases spawns toward mission demand. Codes 0-5 are tile colors, 6 and 7 are special items.
	/// The demand with the largest shortfall (the first one on ties) wins. Example: demand [2,7]
	/// for [10,3] with 6 color-2 tiles and 3 cakes gives shortfalls [4,0], so color 2 is chosen.
	/// </summary>
	private void GetRandomTile(ref TileType type, ref int color)
	{
		// Using m_lastSpawn
		List<int> demandColors = new List<int>();
		List<int> demandCount = new List<int>();
		List<int> shortfalls = new List<int>();

		GameManager.Instance.MissionMgrInstance.GetCurrentDemand(ref demandColors, ref demandCount);
		int maxShortfall = 0;
		int maxShortfallIndex = -1;
		for (int i = 0; i < demandColors.Count; i++)
		{
			int count = GetCountOfTile(demandColors[i]);
			if (count < demandCount[i])
			{
				shortfalls.Add(demandCount[i] - count);
			}
			else
			{
				shortfalls.Add(0);
			}
			if (maxShortfall < shortfalls[shortfalls.Count - 1])
			{
				maxShortfall = shortfalls[shortfalls.Count - 1];
				maxShortfallIndex = i;
			}
		}

		int spawn = 0;
		// Range(0,5) yields 0-4, so the demanded item is chosen 4 times in 5. Otherwise a random
		// color 0-5 is spawned.
		if (maxShortfallIndex >= 0 && UnityEngine.Random.Range(0, 5) <= 3)
		{
			if (demandColors[maxShortfallIndex] <= 5)
			{
				type = TileType.COLOR;
				color = demandColors[maxShortfallIndex];
			}
			else if (demandColors[maxShortfallIndex] == 6)
			{
				// Demand code 6 spawns NUTELLA one time in ten, and a random color otherwise. A
				// code above 7 leaves type and color as passed in, but is still recorded as the
				// spawn.
				if (UnityEngine.Random.Range(0, 10) == 0)
				{
					type = TileType.NUTELLA;
					color = 0;
				}
				else
				{
					type = TileType.COLOR;
					color = UnityEngine.Random.Range(0, 6);
				}
			}
			else if (demandColors[maxShortfallIndex] == 7)
			{
				type = TileType.CREAMCAKE_3;
				color = 0;
			}
			spawn = demandColors[maxShortfallIndex];
		}
		else
		{
			type = TileType.COLOR;
			color = UnityEngine.Random.Range(0, 6);
			spawn = color;
		}

		int cnt = 0;
		for (int i = 0; i < m_LastSpawn.Count; i++)
		{
			if (m_LastSpawn[i] == spawn)
			{
				cnt++;
			}
		}

		// If the chosen code already appears twice among the recent spawns, a random color
		// replaces it. That replacement is not checked against the history.
		if (cnt >= 2)
		{
			type = TileType.COLOR;
			color = UnityEngine.Random.Range(0, 6);
			spawn = color;
		}
		// Adding before trimming at 4 keeps the last three spawn codes.
		m_LastSpawn.Add(spawn);
		if (m_LastSpawn.Count >= 4)
		{
			m_LastSpawn.RemoveAt(0);
		}
	}

	/// <summary>
	/// Maps demand codes to board counts: 0-5 count color tiles of that color, 6 counts CHOCOLATE,
	/// 7 counts CREAMCAKE_3, and any other code gives 0.
	/// </summary>
	private int GetCountOfTile(int color)
	{
		if (color <= 5)
		{
			return GetCountOfTile(TileType.COLOR, color);
		}
		else if (color == 6)
		{
			return GetCountOfTile(TileType.CHOCOLATE, 0);
		}
		else if (color == 7)
		{
			return GetCountOfTile(TileType.CREAMCAKE_3, 0);
		}
		return 0;
	}

	private int GetCountOfTile(TileType type, int color)
	{
		int cnt = 0;
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (m_CellMat[i, j].m_Tile && m_CellMat[i, j].m_Tile.m_Type == type)
				{
					// Only color tiles must also match the color. Other tiles count on type alone.
					if (m_CellMat[i, j].m_Tile.IsColor())
					{
						if (color == m_CellMat[i, j].m_Tile.m_Color)
						{
							cnt++;
						}
					}
					else
					{
						cnt++;
					}
				}
			}
		}
		return cnt;
	}

	public int GetCurrentLevel()
	{
		return m_CurrentLevel;
	}

	public int GetCurrentGameMode()
	{
		return GameManager.Instance.MissionMgrInstance.GetCurrentGameMode();
	}

	/// <summary>
	/// Picks uniformly among spider tiles, or returns null when there are none.
	/// </summary>
	private Tile GetRandomSpider()
	{
		List<Tile> listSpiders = new List<Tile>();
		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (!m_CellMat[i, j].IsEmpty() && m_CellMat[i, j].m_Tile.IsSpider())
				{
					listSpiders.Add(m_CellMat[i, j].m_Tile);
				}
			}
		}
		if (listSpiders.Count > 0)
		{
			return listSpiders[UnityEngine.Random.Range(0, listSpiders.Count)];
		}
		return null;
	}
	#endregion
	/// <summary>
	/// Sorts the six color counts in descending order, swapping the color indices alongside, and
	/// returns the top four. Example: counts [3,5,5,1,0,2] give [1,2,0,5].
	/// </summary>
	public int[] GetTheMostColorInBoard()
	{
		int[] counts = new int[6];
		int[] order = new int[6];
		int[] res = new int[4];

		for (int i = 0; i < 6; i++)
		{
			counts[i] = GetCountOfTile(i);
			order[i] = i;
		}
		for (int i = 0; i < 5; i++)
		{
			for (int j = i + 1; j < 6; j++)
			{
				if (counts[i] < counts[j])
				{
					int temp = counts[i];
					counts[i] = counts[j];
					counts[j] = temp;

					temp = order[i];
					order[i] = order[j];
					order[j] = temp;
				}
			}
		}

		for (int i = 0; i < 4; i ++)
		{
			res[i] = order[i];
		}

		return res;
	}

	public void SetCanShowEndGame(bool val)
	{
		m_CanShowEndGame = val;
	}

	public int GetFairyCount()
	{
		int cnt = 0;
		for (int i = 0; i < m_Height; i ++)
		{
			for (int j = 0; j < m_Width; j ++)
			{
				if (!m_CellMat[i, j].IsEmpty() && m_CellMat[i, j].m_Tile.IsFairy())
				{
					cnt ++;
				}
			}
		}
		return cnt;
	}


	public int GetCurrentMove()
	{
		return m_Move;
	}

	/// <summary>
	/// True when some non-invalid cell lies below (i, j). It is false if i is the last row, or if
	/// any outgoing way in column j sits below row i. The way check does not depend on k, so it
	/// takes effect on the first pass.
	/// </summary>
	private bool IsThereAnyCellDown(int i, int j)
	{
		bool res = false;
		for (int k = i + 1; k < m_Height; k++)
		{
			if (!m_CellMat[k, j].IsInvalid())
			{
				res = true;
			}
			for (int l = 0; l < m_WayList.Count; l++)
			{
				if (m_WayList[l].IsOut)
				{
					if (m_WayList[l].Position.col == j)
					{
						if (m_WayList[l].Position.row > i)
						{
							return false;
						}
					}
				}
			}
		}
		return res;
	}

	public void OnCheatClick()
	{
		m_CheatCount++;
		// On the tenth click and any later one, the level is advanced, the current star and score
		// results are recorded, and the map scene is loaded.
		if (m_CheatCount >= 10)
		{
			GameManager.Instance.SetCurrentLevel(GameManager.Instance.GetCurrentLevel() + 1);
			Refrigerator.Instance.HaveNewLevel = true;
			GameManager.Instance.SetLevelResult(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetStar());
			GameManager.Instance.SetLevelScore(m_CurrentLevel, GameManager.Instance.MissionMgrInstance.GetScore());

			SceneManager.LoadScene("ProgMap");
		}
	}

	public void StartPlay()
	{
		m_LevelStarted = true;
	}

	/// <summary>
	/// After one frame, every color tile on a random cell recolors concurrently. The sound and 0.25
	/// s pause happen if any random cell holds a tile, even a non-color one.
	/// </summary>
	private IEnumerator RandomCellExecute()
	{
		bool found = false;
		yield return Yielders.EndOfFrame;
		for (int i = 0; i < m_Height; i ++)
		{
			for (int j = 0; j < m_Width; j ++)
			{
				if (m_CellMat[i, j].cellType == CellType.CELL_RANDOM && !m_CellMat[i, j].IsEmpty())
				{
					found = true;
					Tile tile = m_CellMat[i, j].m_Tile;
					if (tile.IsColor())
					{
						StartCoroutine(tile.coChangeColor());
					}
				}
			}
		}
		if (found)
		{
			SoundManager.Instance.PlayRandomTile();
			yield return Yielders.Get(0.25f);
		}
	}

	private void BeginMove()
	{
		m_BoardLockedDuringMove = true;
	}

	private void EndMove()
	{
		m_BoardLockedDuringMove = false;
		CheckBoardPosition();
		if (!m_LevelEnded)
		{
			GameManager.Instance.MissionMgrInstance.PlayFearAnimation();
		}
		// The level 3 and 4 tutorials go on once the first move is over.
		if (m_Move == 1 && !m_TutorialAfterMoveShown && !Refrigerator.Instance.IsEvent && (m_CurrentLevel == 3 || m_CurrentLevel == 4))
		{
			m_TutorialAfterMoveShown = true;
			if (m_CurrentLevel == 3)
				GameManager.Instance.UIIngameInstance.ShowTutorial32();
			else
				GameManager.Instance.UIIngameInstance.ShowTutorial43();
		}
	}

	bool m_TutorialAfterMoveShown;

	private void BeginUseBoost()
	{
		m_BoardLockedDuringBoost = true;
		SoundManager.Instance.PlayStartuseBooster();
	}

	private void EndUseBoost()
	{
		m_BoardLockedDuringBoost = false;
		// The level 7 tutorial follows only a booster used before the first move and before
		// StartPlay.
		if (m_Move == 0 && m_CurrentLevel == 7 && !m_LevelStarted)
		{
			GameManager.Instance.UIIngameInstance.ShowTutorial75();
		}
	}

	private void CheckBoardPosition()
	{
		for (int i = 0; i < 10; i++)
		{
			for (int j = 0; j < 10; j++)
			{
				BoardPosition bp = BoardPosition.GetBoardPosition(i, j);
				if (bp.row == i && bp.col != j)
				{
				}
			}
		}
	}
	/// <summary>
	/// Runs until stopped from outside. hw is the camera's half-width (half-height times aspect).
	/// Each star lands at least 4 units from the previous one. The integer Range(3,4) returns only
	/// 3, so stars come every 0.9 s.
	/// </summary>
	public IEnumerator PlayFxStarEffect()
	{
		float hh = Camera.main.orthographicSize;
		float hw = hh / Screen.height * Screen.width;

		Vector3 lastPos = Vector3.zero;
		while (true)
		{
			Vector3 v = lastPos;
			while ((v - lastPos).magnitude < 4.0f)
			{
				v = new Vector3(UnityEngine.Random.Range(-hw + 1.0f, hw + 1.0f), UnityEngine.Random.Range(0, hh - 2.0f), 0);
			}
			GameObject go = Instantiate(m_FxStarPrefab, v, Quaternion.identity);
			Destroy(go, 3);
			yield return Yielders.Get(0.3f * UnityEngine.Random.Range(3, 4));
		}
	}

    public void OnDestroy()
	{
		// Releases the shared pool and clears the manager's reference so it no longer points at a
		// destroyed board.
		SimplePool.Release();
		if (GameManager.Instance)
		{
			GameManager.Instance.BoardInstance = null;
		}
	}

	#region Coroutine Function
	/// <summary>
	/// After 0.1 s, time scale ramps from 1 down to 0.2, then back up after 0.2 s. Time.deltaTime
	/// is scaled, so each ramp slows as time scale drops. The clamp makes the final value exactly
	/// 1.
	/// </summary>
	public IEnumerator coSlowMotion()
	{
		float timeScale = 1.0f;
		yield return Yielders.Get(0.1f);
		float time = 0;
		while (time < 1.0f)
		{
			time += Time.deltaTime * 10.0f;
			time = Mathf.Clamp(time, 0.0f, 1.0f);
			timeScale = 1.0f - time * 0.8f;
			Time.timeScale = timeScale;
			yield return Yielders.EndOfFrame;
		}

		yield return Yielders.Get(0.2f);

		time = 0.0f;
		while (time < 1.0f)
		{
			time += Time.deltaTime * 5.0f;
			time = Mathf.Clamp(time, 0.0f, 1.0f);
			timeScale = 0.2f + time * 0.8f;
			Time.timeScale = timeScale;
			yield return Yielders.EndOfFrame;
		}
	}

	public void PlaySlowMotion()
	{
		StartCoroutine(coSlowMotion());
	}

	public void ResetExplodeFlag()
	{
		for (int i = 0; i < m_Height; i ++)
		{
			for (int j = 0; j < m_Width; j ++)
			{
				if (!m_CellMat[i, j].IsEmpty())
				{
					m_CellMat[i, j].m_Tile.ExplodedThisRound = false;
					m_CellMat[i, j].m_Tile.ExplodeNearByThisRound = false;
				}
			}
		}
	}

	public void ExplodeNearby(BoardPosition bp)
	{
		// Checks the left, up, right and down neighbours, bounds-checked, exploding those that
		// react to nearby explosions.
		int[] rows = {0, -1, 0, 1};
		int[] cols = {-1, 0, 1, 0};
		for (int i = 0; i < 4; i ++)
		{
			int srow = rows[i] + bp.row;
			int scol = cols[i] + bp.col;
			if (IsBoardPositionValid(srow, scol) && !m_CellMat[srow, scol].IsEmpty() && m_CellMat[srow, scol].m_Tile.IsExplodeByNearby())
			{
				m_CellMat[srow, scol].m_Tile.StartExplode(false, Vector3.zero, true, false);
			}
		}
	}

	public bool IsRefilling()
	{
		return m_IsRefilling;
	}

	private bool CanAddForce()
	{
		return (m_ForceList.Count == 0);
	}
	#endregion
	private IEnumerator coPreStart()
	{
		yield return Yielders.Get(1.0f);
		// ChangeStartBoost is yielded directly, so it runs to completion before the level
		// description is shown.
		yield return ChangeStartBoost();
        UIIngame uiIngame = GameManager.Instance.UIIngameInstance;
        yield return StartCoroutine(uiIngame.coShowLevelDescription());
	}
	
	#region Tutorial Suggestion
	public void PlayTutorialSuggestion(int level)
	{
		m_coTutorialSuggest = StartCoroutine(coTutorialSuggestion(level));
	}

	/// <summary>
	/// Only levels 1, 2 and 4 have a hint pair, so other levels pass null cells. The loop never
	/// ends. Its handle is kept in m_coTutorialSuggest, and a second call overwrites that handle.
	/// </summary>
	private IEnumerator coTutorialSuggestion(int level)
	{
		Cell c1 = null;
		Cell c2 = null;
		if (level == 1)
		{
			c1 = m_CellMat[5, 4];
			c2 = m_CellMat[6, 4];
		}
		if (level == 2)
		{
			c1 = m_CellMat[4, 2];
			c2 = m_CellMat[5, 2];
		}
		if (level == 4)
		{
			c1 = m_CellMat[5, 2];
			c2 = m_CellMat[5, 3];
		}
		while (true)
		{
			PlaySuggestMoveAnimation(c1, c2);
			yield return Yielders.Get(1.0f);
		}
	}

	public void StopTutorialSuggestion(int level)
	{
		// Stops whichever suggestion coroutine was last started.
		StopCoroutine(m_coTutorialSuggest);
	}
	#endregion

	#region Chicken Module
	/// <summary>
	/// Breadth-first search from the chicken, using the lists as a queue. Only chicken-path cells
	/// are expanded, but any valid neighbour holding a target ends the search, even one next to the
	/// start. The 9x9 visited grid bounds the board size.
	/// </summary>
	private bool IsChickenCouldReachTarget(int row, int col)
	{
		List<int> qr = new List<int>();
		List<int> qc = new List<int>();
		qr.Add(row);
		qc.Add(col);
		int[] dr = {-1, 0, 1, 0};
		int[] dc = {0, -1, 0, 1};
		bool[,] unvisited = new bool[9, 9];
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				unvisited[i, j] = true;
			}
		}
		unvisited[row, col] = false;
		while (qr.Count > 0)
		{
			int cr = qr[0];
			int cc = qc[0];
			qr.RemoveAt(0);
			qc.RemoveAt(0);
			for (int i = 0; i < 4; i++)
			{
				int sr = cr + dr[i];
				int sc = cc + dc[i];
				if (IsBoardPositionValid(sr, sc) && unvisited[sr, sc])
				{
					if (m_CellMat[sr, sc].cellType == CellType.CELL_CHICKEN_PATH)
					{
						qr.Add(sr);
						qc.Add(sc);
						unvisited[sr, sc] = false;
					}

					if (!m_CellMat[sr, sc].IsEmpty() && m_CellMat[sr, sc].m_Tile.IsChickenTarget())
					{
						return true;
					}
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Same search, with prev recording each cell's parent so the path can be rebuilt from target
	/// back to start.
	/// </summary>
	private IEnumerator ChickenRunToTarget(int row, int col)
	{
		List<int> lr = new List<int>();
		List<int> lc = new List<int>();
		lr.Add(row);
		lc.Add(col);
		int[] dr = {-1, 0, 1, 0};
		int[] dc = {0, -1, 0, 1};

		bool[,] unvisited = new bool[9, 9];
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				unvisited[i, j] = true;
			}
		}
		unvisited[row, col] = false;
		BoardPosition[,] prev = new BoardPosition[9, 9];
		bool found = false;
		int er = row;
		int ec = col;
		while (lr.Count > 0 && !found)
		{
			int cr = lr[0];
			int cc = lc[0];
			lr.RemoveAt(0);
			lc.RemoveAt(0);
			for (int i = 0; i < 4; i++)
			{
				int sr = cr + dr[i];
				int sc = cc + dc[i];
				if (IsBoardPositionValid(sr, sc) && unvisited[sr, sc])
				{
					if (m_CellMat[sr, sc].cellType == CellType.CELL_CHICKEN_PATH)
					{
						lr.Add(sr);
						lc.Add(sc);
						unvisited[sr, sc] = false;
						prev[sr, sc] = BoardPosition.GetBoardPosition(cr, cc);
					}

					if (!m_CellMat[sr, sc].IsEmpty() && m_CellMat[sr, sc].m_Tile.IsChickenTarget())
					{
						found = true;
						prev[sr, sc] = BoardPosition.GetBoardPosition(cr, cc);
						er = sr;
						ec = sc;
						unvisited[sr, sc] = false;
						break;
					}
				}
			}
			if (found)
			{
				break;
			}
		}

		// The chicken leaves its cell before it starts to run. If no target was found, the path is
		// empty and the chicken is despawned after the start delay.
		Tile chickTile = m_CellMat[row, col].m_Tile;
		m_CellMat[row, col].m_Tile = null;
		chickTile.m_CellOwner = null;

		List<BoardPosition> path = new List<BoardPosition>();
		if (found)
		{
			while (er != row || ec != col)
			{
				path.Add(BoardPosition.GetBoardPosition(er, ec));
				BoardPosition bp = prev[er, ec];
				er = bp.row;
				ec = bp.col;
			}
		}

        SoundManager.Instance.PlayChickenStartSound();

		Chicken chick = chickTile.GetChicken();
		chick.StartRun();
		yield return Yielders.Get(0.5f);
		// path is stored target-first, so it is walked from the end. Tiles on intermediate cells
		// explode if they explode in combos, but the target itself is not exploded here.
		for (int i = path.Count - 1; i >= 0; i--)
		{
			Cell c = m_CellMat[path[i].row, path[i].col];
			if (!c.IsEmpty())
			{
				Tile tile = c.m_Tile;
				if (i != 0 && tile.IsExplodeInCombo())
				{
					tile.StartExplode(false, Vector3.zero, true, false);
				}
			}
    
            SoundManager.Instance.PlayChickenStepSound();
			// The direction code comes from the step's axis and sign relative to the chicken's
			// current cell, which is updated after each step. It stays 0 if neither row nor column
			// matches.
			int direction = 0;
			if (row == path[i].row)
			{
				if (col < path[i].col)
				{
					direction = 3;
				}
				else
				{
					direction = 1;
				}
			}
			else if (col == path[i].col)
			{
				if (row < path[i].row)
				{
					direction = 4;
				}
				else
				{
					direction = 2;
				}
			}

			if (i == 0)     //Target
			{
				LeanTween.move(chickTile.gameObject, c.transform.position + GlobalConfig.CELL_TILE_DISTANCE, 0.5f);
				chick.PlayFinish();
				yield return Yielders.Get(0.5f);
			}
			else
			{
				LeanTween.move(chickTile.gameObject, c.transform.position + GlobalConfig.CELL_TILE_DISTANCE, 0.2f);
				chick.SetDirection(direction);
				row = path[i].row;
				col = path[i].col;
				yield return Yielders.Get(0.2f);
			}
			if (i == 0)
			{
				// Reaching the target spawns a CHICKEN_FLY tile there and hands it to the mission
				// manager.
				GameObject go = SimplePool.Spawn("Tile", c.transform.position + GlobalConfig.CELL_TILE_DISTANCE, Quaternion.identity);
				go.GetComponent<Tile>().SetTile(TileType.CHICKEN_FLY, 0);
				go.name = "Chicken Fly";
				GameManager.Instance.MissionMgrInstance.OnChickenRelease(go.GetComponent<Tile>());
			}
		}
		SimplePool.Despawn(chickTile.gameObject);
	}

	/// <summary>
	/// True only if every chicken on the board can reach a target.
	/// </summary>
	public bool IsAllChickenReleased()
	{
		bool res = true;
		for (int i = 0; i < m_Height; i ++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (!m_CellMat[i, j].IsEmpty() && m_CellMat[i, j].m_Tile.IsChicken() && !IsChickenCouldReachTarget(i, j))
				{
					return false;
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Repeats full scans until a pass runs no chicken. Each pass ends with MatchEndFill, including
	/// the final pass that finds none. The scan continues after a run within the same pass.
	/// </summary>
	private IEnumerator coReleaseChicken()
	{
		bool found = true;
		while (found)
		{
			found = false;
			for (int i = 0; i < m_Height; i++)
			{
				for (int j = 0; j < m_Width; j++)
				{
					if (!m_CellMat[i, j].IsEmpty() && m_CellMat[i, j].m_Tile.IsChicken())
					{
						if (IsChickenCouldReachTarget(i, j))
						{
							found = true;
							yield return StartCoroutine(ChickenRunToTarget(i, j));
						}
					}
				}
			}
			yield return StartCoroutine(MatchEndFill());
		}
	}

	public void SetChickenMode()
	{
		m_MiniMap.gameObject.SetActive(false);
	}
	#endregion
	public void SetLevelEnded()
	{
		m_LogicEnded = true;
	}

	/// <summary>
	/// Swaps the tiles of a and b over 0.5 s (one frame in playtest), with a's tile driving the
	/// gift-box animation, so a must hold a gift box. Cell ownership is swapped only after the
	/// motion ends.
	/// </summary>
	IEnumerator coMoveSingleGiftBox(Cell a, Cell b, int direction)
	{
		m_MoveCellA = a;
		m_MoveCellB = b;
		Tile tileA = a.m_Tile;
		Tile tileB = b.m_Tile;
		tileA.IsMoving = true;
		tileB.IsMoving = true;
		tileA.transform.position = a.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
		tileB.transform.position = b.transform.position + GlobalConfig.CELL_TILE_DISTANCE;
		Vector3 startA = tileA.transform.position;
		Vector3 targetA = tileB.transform.position;
		Vector3 startB = tileB.transform.position;
		Vector3 targetB = tileA.transform.position;

		float time = 0.0f;
		GiftBox box = a.m_Tile.GetGiftBox();
		box.StartRun(direction);
		while (time < 1)
		{
			if (IsPlaytest)
			{
				time += 1;
			}
			else
			{
				time += Time.deltaTime * 2.0f;
			}
			tileA.transform.position = Vector3.Lerp(startA, targetA, time);
			tileB.transform.position = Vector3.Lerp(startB, targetB, time);
			yield return Yielders.EndOfFrame;
		}
		box.StopRun();
		a.m_Tile = tileB;
		tileB.m_CellOwner = a;
		b.m_Tile = tileA;
		tileA.m_CellOwner = b;
		tileA.IsMoving = false;
		tileB.IsMoving = false;
	}
}
