/*
 * Moves each idle gift box one step into a random orthogonal neighbour that holds a movable tile
 * that is not moving, or clears its stun instead of moving. Each move runs as its own coroutine,
 * and moves start one frame apart. The routine waits an extra half second only when at least one
 * box moved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Board : MonoBehaviour {

	public static float m_CellSize = 1.168f;

	private static Row m_Row = new Row();

	private static Column m_Column = new Column();

	IEnumerator coMoveAllGiftBox()
	{
		// dx offsets rows and dy columns. Direction 0 is row-1, 1 is col-1, 2 is row+1 and 3 is
		// col+1, and the chosen index is passed on to coMoveSingleGiftBox.
		int[] dx = new int[]{-1, 0, 1, 0};
		int[] dy = new int[]{0, -1, 0, 1};
		bool move = false;

		for (int i = 0; i < m_Height; i++)
		{
			for (int j = 0; j < m_Width; j++)
			{
				if (!m_CellMat[i, j].IsEmpty() && m_CellMat[i, j].m_Tile.IsGiftBox() && !m_CellMat[i, j].m_Tile.IsMoving)
				{
					if (m_CellMat[i, j].m_Tile.IsStunning)
					{
						m_CellMat[i, j].m_Tile.RemoveStun();
					}
					else
					{
						// collect the directions the gift box can move to
						List<int> directions = new List<int>();
						for (int a = 0; a < 4; a++)
						{
							int nextRow = i + dx[a];
							int nextCol = j + dy[a];
							if (IsBoardPositionValidAndContainTile(nextRow, nextCol) && m_CellMat[nextRow, nextCol].m_Tile.IsMoveable() && !m_CellMat[nextRow, nextCol].m_Tile.IsMoving)
							{
								directions.Add(a);
							}
						}

						if (directions.Count > 0)
						{
							int d = directions[UnityEngine.Random.Range(0, directions.Count)];
							int row = i + dx[d];
							int col = j + dy[d];
							StartCoroutine(coMoveSingleGiftBox(m_CellMat[i, j], m_CellMat[row, col], d));
							yield return Yielders.EndOfFrame;
							move = true;
						}
					}
				}
			}
		}

		if (move)
		{
			yield return Yielders.Get(0.5f);
		}
		yield return Yielders.EndOfFrame;
	}
}
