/*
 * Drives whole levels through the engine frame by frame, then checks the board, mission counters,
 * saved preferences and result panels after scripted drags. Each test starts with Play. Play
 * resets the engine, clears the Refrigerator singleton, re-registers the game and enters the
 * chosen level. Settle and fixed Engine.Run durations give moves, cascades and panels time to
 * finish before asserting. Cells are addressed by row then column, and whole-board text snapshots
 * let a test compare the board before and after a move.
 */
using System.IO;
using Player;
using Player.Scenes;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A level played through PlayScene as the Player builds it (the levels are in Assets/Resources/level,
    // the fixtures in tests/levels/level).
    public class PlayTests
    {
        // Level 28 has a line for each special tile; fixture 906 one move for 40 tiles (a loss); level 8
        // is a 4x4 board without spawners whose one move leaves no move.
        internal const int SpecialsLevel = 28, LossLevel = 906, NoMoveLevel = 8;

        // Starts the game afresh straight into the level, as `--level n` does, and waits for the
        // level to start (intro and start boosts take about 3.3 s). Boosters show from level 7 on,
        // or once unlocked.
        internal static Board Play(int level, bool waitStart = true, bool isEvent = false, bool boostersUnlocked = false)
        {
            Engine.LogOutput = null;
            // The reset and re-registration come before PlaySceneBuilder.Enter because the level
            // is built on the engine state and resources root set here.
            Engine.Reset();
            Engine.ResourcesRoot = Boot.Resources;
            // Refrigerator.Instance is set again by the time Play returns, since the start-boost
            // test writes to it right after; clearing it here keeps one test's selections out of
            // the next.
            Refrigerator.Instance = null;
            Game.Register();
            // The unlock flag is written before the level is entered, so the level already sees it
            // when it is built.
            if (boostersUnlocked)
                PlayerPrefs.SetInt("UnlockBoost", 1);
            PlaySceneBuilder.Enter(level, isEvent);
            // Four seconds covers the roughly 3.3 s start sequence. Passing false returns while
            // that sequence is still running, so a caller can change pre-level state first.
            if (waitStart)
                Engine.Run(4f);
            return GameManager.Instance.BoardInstance;
        }

        /// <summary>
        /// The cell's tile is null once it has been cleared, which the clearing and refill tests
        /// assert on.
        /// </summary>
        static Tile TileAt(Board board, int row, int col) => board.GetCellByRowAndColumn(row, col).m_Tile;

        // Runs frames until the move and its cascades are over.
        static void Settle(Board board)
        {
            // Steps while a move holds the board locked or a refill is running, capped at 900
            // frames so a board that never settles cannot hang the test.
            for (int i = 0; i < 900 && (board.IsBoardLockedDuringMove || board.IsRefilling()); i++)
                Engine.Step();
        }

        /// <summary>
        /// The argument is ignored: Commands.BoardText reads the current board, which is the level
        /// Play last entered.
        /// </summary>
        static string Board(Board board) => Commands.BoardText();

        [Fact]
        public void StartingALevelTakesALifeAndSwapScoresAndUsesAMove()
        {
            Play(5);
            // Entering the level spent one life: 9 here, one below the 10 that the win test gets
            // back.
            Assert.Equal(9, GameManager.Instance.GetLives());
            Assert.Equal(1, GameManager.Instance.GetLevelTryCount(5));

            // The drag at row 7, column 3 makes a line, so it counts as a move and 4 moves remain.
            new Commands(TextWriter.Null).Drag(7, 3, "down");
            Engine.Run(1f);

            Assert.Equal(4, GameManager.Instance.MissionMgrInstance.GetMovesLeft());
            Assert.True(GameManager.Instance.MissionMgrInstance.GetScore() > 0);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SwapWithoutALineSwapsBackAndUsesNoMove()
        {
            Board board = Play(SpecialsLevel);
            string before = Board(board);

            // This swap makes no line, so it is reverted: the board text is unchanged and level 28
            // keeps all 30 moves.
            new Commands(TextWriter.Null).Drag(1, 0, "right");
            Engine.Run(1f);

            Assert.Equal(before, Board(board));
            Assert.Equal(30, GameManager.Instance.MissionMgrInstance.GetMovesLeft());
            Assert.False(board.IsBoardLockedDuringMove);
        }

        /// <summary>
        /// Each row drags the tile at (row, col) in dir and names the cell where the special tile
        /// should stand after only 0.3 s.
        /// </summary>
        [Theory]
        [InlineData(7, 1, "left", 7, 0, TileType.HORIZONAL)]
        [InlineData(6, 3, "left", 6, 2, TileType.BOMB)]
        [InlineData(8, 7, "left", 8, 6, TileType.WRAPPED)]
        [InlineData(3, 8, "up", 2, 8, TileType.BUTTERFLY)]
        public void EachFormationMakesItsSpecialTile(int row, int col, string dir, int madeRow, int madeCol, TileType made)
        {
            Board board = Play(SpecialsLevel);

            new Commands(TextWriter.Null).Drag(row, col, dir);
            Engine.Run(0.3f);

            Assert.Equal(made, TileAt(board, madeRow, madeCol).m_Type);
        }

        [Fact]
        public void StripeSwappedWithWrappedClearsThreeRowsAndColumns()
        {
            Board board = Play(SpecialsLevel);

            // Dragging (0,0) right swaps a stripe with a wrapped tile. Half a second in, column 1
            // is empty in rows 0 to 5 and row 1 is empty across all 9 columns.
            new Commands(TextWriter.Null).Drag(0, 0, "right");
            Engine.Run(0.5f);

            for (int i = 0; i < 6; i++)
                Assert.Null(TileAt(board, i, 1));
            for (int j = 0; j < 9; j++)
                Assert.Null(TileAt(board, 1, j));
            // Letting the cascade finish means errors raised during the refill are caught too.
            Settle(board);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RefillFillsEveryValidCell()
        {
            Board board = Play(SpecialsLevel);

            // This is the bomb formation from the theory above. It leaves (8,2) empty just after
            // the clear, so the refill is seen happening rather than assumed.
            new Commands(TextWriter.Null).Drag(6, 3, "left");
            Engine.Run(0.5f);
            Assert.Null(TileAt(board, 8, 2));
            Settle(board);

            // A cell must hold a tile exactly when it is a valid position: holes are filled and
            // invalid cells stay empty.
            for (int i = 0; i < 9; i++)
                for (int j = 0; j < 9; j++)
                    Assert.Equal(board.IsBoardPositionValid(i, j), TileAt(board, i, j) != null);
        }

        [Fact]
        public void BoardWithNoMoveLeftShuffles()
        {
            Board board = Play(NoMoveLevel);
            new Commands(TextWriter.Null).Drag(2, 0, "down");
            Settle(board);

            // Without spawners the three cleared cells stay empty; the tiles left had no move.
            Assert.Null(TileAt(board, 0, 0));
            // IsThereGoodMove is called by name; true after settling means the stuck board was
            // shuffled into one that has a move.
            Assert.True((bool)BoardRuleTests.Call(board, "IsThereGoodMove"));
        }

        [Fact]
        public void WinSavesStarsAndScoreUnlocksTheNextLevelAndGivesTheLifeBack()
        {
            Play(5);
            // The current level is set to 5 so that the win can move it on to 6.
            GameManager.Instance.SetCurrentLevel(5);

            new Commands(TextWriter.Null).Drag(7, 3, "down");
            // 25 s covers the cascades, the end of the level and the result panel appearing.
            Engine.Run(25f);

            UIPanelResult result = Object.FindObjectOfType<UIPanelResult>();
            Assert.True(result.m_WinObject.activeInHierarchy);
            Assert.True(PlayerPrefs.GetInt("LevelStar5") > 0);
            Assert.Equal(GameManager.Instance.MissionMgrInstance.GetScore(), PlayerPrefs.GetInt("LevelScore5"));
            Assert.Equal(6, GameManager.Instance.GetCurrentLevel());
            Assert.Equal(10, GameManager.Instance.GetLives());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LossAfterTheLastMoveOffersTheContinueThenTheResult()
        {
            Play(LossLevel);

            // The last move of fixture 906 loses, so the continue offer appears and there is no
            // result panel yet.
            new Commands(TextWriter.Null).Drag(7, 3, "down");
            Engine.Run(4f);
            UIContinue offer = Object.FindObjectOfType<UIContinue>();
            Assert.NotNull(offer);
            Assert.Null(Object.FindObjectOfType<UIPanelResult>());

            // Declining the rebuy leads to the lose panel. No stars are saved, and the life spent
            // on entry stays spent.
            new Commands(TextWriter.Null).Tap("UIIngame.OnDontRebuy", null);
            Engine.Run(3f);

            UIPanelResult result = Object.FindObjectOfType<UIPanelResult>();
            Assert.True(result.m_LoseObject.activeInHierarchy);
            Assert.Equal(0, PlayerPrefs.GetInt("LevelStar" + LossLevel));
            Assert.Equal(9, GameManager.Instance.GetLives());
        }

        [Fact]
        public void StartBoostsChosenBeforeTheLevelArePlaced()
        {
            Board board = Play(NoMoveLevel, false);
            // All three PreboostSelect slots are set while the start sequence runs, so its boosts
            // land on the board.
            for (int i = 0; i < 3; i++)
                Refrigerator.Instance.PreboostSelect[i] = true;
            Engine.Run(4f);

            string text = Board(board);
            Assert.Contains("RB", text);
            Assert.Contains("W", text);
            Assert.True(text.Contains("H") || text.Contains("V"));
        }

        [Fact]
        public void WaitingShowsTheSuggestMoveHint()
        {
            Board board = Play(NoMoveLevel);

            string hint = null;
            // Polls every tile's animator for up to 240 frames, looking for the MissDown state
            // that marks the hinted tile.
            for (int i = 0; i < 240 && hint == null; i++)
            {
                Engine.Step();
                foreach (Tile t in Object.FindObjectsOfType<Tile>())
                    if (t.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("MissDown"))
                        hint = t.m_CellOwner.m_Pos.row + " " + t.m_CellOwner.m_Pos.col;
            }
            // The hint is row 2, column 0, the same move the shuffle test plays on this level.
            Assert.Equal("2 0", hint);
        }
    }
}
