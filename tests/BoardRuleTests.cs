/*
 * Checks the Board's rules on a fresh board from PlayTests.Play with the specials level: line and
 * square formations, combos of two tiles, position checks, cell lookup by world position, the
 * wrapped tile's push and the fairy conversion. Most tests paint a known pattern with Paint so
 * that only those cells can match. They then reach the Board's non-public methods by name through
 * Call, passing an object array so that out values can be read back from it afterwards. Each test
 * loads its own board, so no board state passes from one test to the next.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The Board's rules, on level 28 as PlayScene loads it (9x9, a hole at row 4, column 4).
    public class BoardRuleTests
    {
        /// <summary>
        /// Takes the first instance method, public or not, whose name and parameter count both
        /// match, so overloads with the same count cannot be told apart. Out and ref values come
        /// back written into args, so callers keep the array and read it after the call.
        /// </summary>
        internal static object Call(Board board, string name, params object[] args)
        {
            foreach (MethodInfo m in typeof(Board).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.Name == name && m.GetParameters().Length == args.Length)
                    return m.Invoke(board, args);
            // No method matched the name and count, so the test fails here rather than later on a
            // null result.
            throw new System.MissingMethodException(name);
        }

        // Paints the cells (row, col pairs) with colour 9, which no other tile has.
        static void Paint(Board board, params int[] cells)
        {
            // Steps by two because cells is a flat list of row, column pairs, so it must hold an
            // even count.
            for (int i = 0; i < cells.Length; i += 2)
                board.GetCellByRowAndColumn(cells[i], cells[i + 1]).m_Tile.SetTile(TileType.COLOR, 9);
        }

        /// <summary>
        /// Each row gives the search cell, whether the result is valid, the special it makes, its
        /// cell count and the painted cells. A vertical four in column 0 makes HORIZONAL and a
        /// horizontal four in row 8 makes VERTICAL, so the stripe runs across the line. Five in a
        /// row makes BOMB and an L of five makes WRAPPED. In the last row, (8,1) has only two
        /// painted cells in its row and two in its column, so it forms nothing.
        /// </summary>
        [Theory]
        [InlineData(8, 1, true, TileType.NONE, 3, new[] { 8, 0, 8, 1, 8, 2 })]
        [InlineData(6, 0, true, TileType.HORIZONAL, 4, new[] { 5, 0, 6, 0, 7, 0, 8, 0 })]
        [InlineData(8, 1, true, TileType.VERTICAL, 4, new[] { 8, 0, 8, 1, 8, 2, 8, 3 })]
        [InlineData(8, 2, true, TileType.BOMB, 5, new[] { 8, 0, 8, 1, 8, 2, 8, 3, 8, 4 })]
        [InlineData(8, 0, true, TileType.WRAPPED, 5, new[] { 8, 0, 8, 1, 8, 2, 7, 0, 6, 0 })]
        [InlineData(8, 1, false, TileType.NONE, 0, new[] { 8, 0, 8, 1, 7, 1 })]
        public void LineFormationThroughACell(int row, int col, bool valid, TileType made, int count, int[] cells)
        {
            Board board = PlayTests.Play(PlayTests.SpecialsLevel, false);
            Paint(board, cells);

            // The third slot is the out Fomation. It starts null and is filled by the reflected
            // call.
            object[] args = { row, col, null };
            Call(board, "GetNoneSquareFormationFromCell", args);
            Fomation fm = (Fomation)args[2];

            Assert.Equal(valid, fm.m_Valid);
            Assert.Equal(made, fm.m_CreateType);
            // An invalid formation still returns a cell list, and it is empty, as the last case's
            // count of 0 shows.
            Assert.Equal(count, fm.m_CellList.Count);
        }

        [Fact]
        public void SquareMakesAButterflyAndIsNoLine()
        {
            Board board = PlayTests.Play(PlayTests.SpecialsLevel, false);
            // A 2x2 block in the bottom-left corner: the row and the column through (8,1) each
            // hold only two painted cells, so only the square search can find it.
            Paint(board, 7, 0, 7, 1, 8, 0, 8, 1);

            object[] line = { 8, 1, null };
            Call(board, "GetNoneSquareFormationFromCell", line);
            // Row, column, the out Fomation and a false flag. This method also returns whether a
            // square was found.
            object[] square = { 8, 1, null, false };
            bool found = (bool)Call(board, "GetSquareFormationFromCell", square);

            Assert.False(((Fomation)line[2]).m_Valid);
            Assert.True(found);
            Assert.Equal(TileType.BUTTERFLY, ((Fomation)square[2]).m_CreateType);
            Assert.Equal(4, ((Fomation)square[2]).m_CellList.Count);
        }

        /// <summary>
        /// The two tiles get colours 1 and 2, so they cannot match each other by colour. Each pair
        /// is checked in both orders, so the answer must not depend on which tile is first. Per the
        /// data, two specials combo and a BOMB combos even with a plain COLOR tile, but WRAPPED
        /// with COLOR and COLOR with COLOR do not.
        /// </summary>
        [Theory]
        [InlineData(TileType.BOMB, TileType.COLOR, true)]
        [InlineData(TileType.BOMB, TileType.BOMB, true)]
        [InlineData(TileType.HORIZONAL, TileType.WRAPPED, true)]
        [InlineData(TileType.BUTTERFLY, TileType.VERTICAL, true)]
        [InlineData(TileType.WRAPPED, TileType.COLOR, false)]
        [InlineData(TileType.COLOR, TileType.COLOR, false)]
        public void IsComboOfTwoTiles(TileType a, TileType b, bool combo)
        {
            Board board = PlayTests.Play(PlayTests.SpecialsLevel, false);
            Tile ta = board.GetCellByRowAndColumn(8, 0).m_Tile;
            Tile tb = board.GetCellByRowAndColumn(8, 1).m_Tile;
            ta.SetTile(a, 1);
            tb.SetTile(b, 2);

            Assert.Equal(combo, (bool)Call(board, "IsCombo", ta, tb));
            Assert.Equal(combo, (bool)Call(board, "IsCombo", tb, ta));
        }

        [Fact]
        public void PositionsAreValidOnTheBoardOnlyOutsideHoles()
        {
            Board board = PlayTests.Play(PlayTests.SpecialsLevel, false);

            // The grid is 9x9, so 0 to 8 are in range on both axes. Row 4, column 4 is the hole,
            // and -1 or 9 on either axis is off the board.
            Assert.True(board.IsBoardPositionValid(0, 0));
            Assert.True(board.IsBoardPositionValid(8, 8));
            Assert.False(board.IsBoardPositionValid(4, 4));
            Assert.False(board.IsBoardPositionValid(-1, 0));
            Assert.False(board.IsBoardPositionValid(0, 9));
            Assert.False(board.IsBoardPositionValid(9, 0));
            Assert.False(board.IsBoardPositionValidAndContainTile(4, 4));
        }

        [Fact]
        public void CellByWorldPositionIncludesHolesAndNothingOutside()
        {
            Board board = PlayTests.Play(PlayTests.SpecialsLevel, false);
            Cell c = board.GetCellByRowAndColumn(2, 3);
            Cell hole = board.GetCellByRowAndColumn(4, 4);
            Vector3 corner = board.GetCellByRowAndColumn(8, 8).transform.position;

            // A point 0.4 from the centre of cell (2,3) still falls in that cell.
            Assert.Same(c, board.GetCellByPosition(c.transform.position + new Vector3(0.4f, -0.4f, 0)));
            // Lookup by position returns hole cells too, unlike IsBoardPositionValid.
            Assert.Same(hole, board.GetCellByPosition(hole.transform.position));
            // 0.6 of a cell past the last centre is beyond the half-cell edge, so points right of
            // or below the grid give null.
            Assert.Null(board.GetCellByPosition(corner + new Vector3(Board.m_CellSize * 0.6f, 0, 0)));
            Assert.Null(board.GetCellByPosition(corner - new Vector3(0, Board.m_CellSize * 0.6f, 0)));
        }

        // A wrapped tile's push moves a tile out from its centre and leaves one right at the centre
        // where it is.
        [Fact]
        public void AForcePushesTilesOutAndLeavesOneAtItsCentre()
        {
            Board board = PlayTests.Play(PlayTests.SpecialsLevel, false);
            Tile at = board.GetCellByRowAndColumn(8, 0).m_Tile;
            Tile near = board.GetCellByRowAndColumn(8, 1).m_Tile;
            Vector3 centre = at.transform.position, start = near.transform.position;
            // The state is set to PUSH directly, so ApplyForceToTile pushes without the force
            // running through its earlier states.
            Force force = new Force(0, 8, centre, 1f, 5f) { state = Force.ForceState.PUSH };

            force.ApplyForceToTile(at);
            force.ApplyForceToTile(near);

            Assert.Equal(centre, at.transform.position);
            // The neighbour one column to the right moves further right, away from the centre,
            // while the tile at the centre stays put.
            Assert.True(near.transform.position.x > start.x);
        }

        // A tile turned into a fairy drops what its old type carried, a butterfly too.
        [Fact]
        public void ATileTurnedIntoAFairyDropsItsButterfly()
        {
            Board board = PlayTests.Play(PlayTests.SpecialsLevel, false);
            Tile tile = board.GetCellByRowAndColumn(8, 0).m_Tile;
            tile.SetTile(TileType.BUTTERFLY);
            // The private butterfly object is read before the change, so the test can see it
            // destroyed afterwards.
            GameObject butterfly = (GameObject)typeof(Tile).GetField("m_Butterfly", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tile);

            tile.SetAsFairy(false, "", 1);
            // Unity destroys objects at the end of a frame, so a step must run before the check
            // below can see the butterfly gone.
            Engine.Step();

            // The == here uses Unity's equality, which reports a destroyed object as null;
            // Assert.Null would still see a live reference.
            Assert.True(butterfly == null);
            Assert.True(tile.IsFairy());
        }
    }
}
