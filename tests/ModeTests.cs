using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // Each level goal and board feature played from PlayScene with the shipped levels, then the
    // rules the goals rest on.
    public class ModeTests
    {
        static MissionManager Mission => GameManager.Instance.MissionMgrInstance;

        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        static Tile TileAt(Board b, int row, int col) => b.GetCellByRowAndColumn(row, col).m_Tile;

        static bool Plain(Tile t) => t != null && t.m_Type == TileType.COLOR;

        static int ColorAt(Board b, int r, int c, (int, int) p, (int, int) q)
        {
            (int, int) at = (r, c) == p ? q : (r, c) == q ? p : (r, c);
            Cell cell = b.GetCellByRowAndColumn(at.Item1, at.Item2);
            return cell != null && Plain(cell.m_Tile) && !cell.IsBlock() ? cell.m_Tile.m_Color : -1;
        }

        // Whether swapping p and q (neither blocked) makes a line of three through p.
        static bool Line(Board b, (int, int) p, (int, int) q)
        {
            int k = ColorAt(b, p.Item1, p.Item2, p, q);
            Cell from = b.GetCellByRowAndColumn(p.Item1, p.Item2);
            if (k < 0 || from == null || from.m_Tile == null || from.IsBlock())
                return false;
            foreach ((int dr, int dc) in new[] { (0, 1), (1, 0) })
            {
                int n = 1;
                for (int s = 1; ColorAt(b, p.Item1 + dr * s, p.Item2 + dc * s, p, q) == k; s++) n++;
                for (int s = 1; ColorAt(b, p.Item1 - dr * s, p.Item2 - dc * s, p, q) == k; s++) n++;
                if (n >= 3)
                    return true;
            }
            return false;
        }

        // A plain player: the lowest swap that makes a line, each turn played out, until done()
        // or maxMoves; onFrame sees every frame. Returns the moves made.
        static int PlayUntil(Func<bool> done, int maxMoves, Action onFrame = null)
        {
            Board b = GameManager.Instance.BoardInstance;
            Commands cmd = new Commands(TextWriter.Null);
            int moves = 0;
            while (!done() && moves < maxMoves)
            {
                string drag = null;
                for (int r = 8; r >= 0 && drag == null; r--)
                    for (int c = 0; c < 9 && drag == null; c++)
                    {
                        if (Line(b, (r, c), (r, c + 1)) || Line(b, (r, c + 1), (r, c)))
                            drag = r + " " + c + " right";
                        else if (Line(b, (r, c), (r - 1, c)) || Line(b, (r - 1, c), (r, c)))
                            drag = r + " " + c + " up";
                    }
                if (drag == null)
                    break;
                string[] w = drag.Split(' ');
                cmd.Drag(int.Parse(w[0]), int.Parse(w[1]), w[2]);
                moves++;
                for (int i = 0; i < 900 && (b.IsBoardLockedDuringMove || b.IsRefilling() || i < 10); i++)
                {
                    Engine.Step();
                    onFrame?.Invoke();
                }
            }
            return moves;
        }

        static UIPanelResult WaitResult()
        {
            for (int i = 0; i < 600 && !(Object.FindObjectOfType<UIPanelResult>()?.m_WinObject.activeInHierarchy ?? false); i++)
                Engine.Step();
            return Object.FindObjectOfType<UIPanelResult>();
        }

        static void AssertWon(int level, int moves)
        {
            Assert.True(Mission.IsMissionComplete());
            Assert.True(moves <= LevelInfo.GetLevelInfo(level).m_LevelTarget.m_Moves);
            Assert.True(WaitResult().m_WinObject.activeInHierarchy);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CollectingOrderedTilesFillsTheOrderAndAllDoneWins()
        {
            PlayTests.Play(5);
            UIOrder order = Object.FindObjectOfType<UIOrder>();
            Assert.Equal("3", order.m_NumberText.text);
            Assert.Equal(0f, Mission.GetProgress());

            new Commands(TextWriter.Null).Drag(7, 3, "down");
            Engine.Run(2f);

            Assert.Equal("0", order.m_NumberText.text);
            Assert.Equal(1f, Mission.GetProgress());
            AssertWon(5, 1);
        }

        [Theory]
        [InlineData(9)]   // ice cream: every fish freed from its ice
        [InlineData(10)]  // cookie: every cookie cracked
        public void FreeingEveryGoalObjectWins(int level)
        {
            PlayTests.Play(level);
            int moves = PlayUntil(() => Mission.IsMissionComplete(), 40);
            AssertWon(level, moves);
        }

        // Fixture 907, a chicken run: one swap opens the path; the chicken is still flying when the
        // turn ends.
        [Fact]
        public void AChickenFreedByASwapEndsTheLevelOnceItLands()
        {
            PlayTests.Play(907);
            new Commands(TextWriter.Null).Drag(2, 6, "right");
            Engine.Run(10f);
            AssertWon(907, 1);
        }

        [Fact]
        public void AChickenFreedByABoosterEndsTheLevel()
        {
            PlayTests.Play(13, boostersUnlocked: true);
            GameManager.Instance.AddBoost(2, 1);
            Commands player = new Commands(TextWriter.Null);
            player.Tap("UIIngame.OnBoosterSelect", "2");
            player.Click(8, 4, "left");
            Engine.Run(10f);
            AssertWon(13, 0);
        }

        [Fact]
        public void FreedFairiesBeatTheQueenWhoMovesAfterEachTurn()
        {
            Board board = PlayTests.Play(12);
            bool queenMoved = false;
            int moves = PlayUntil(() => Mission.IsMissionComplete(), 40, () => queenMoved |= Field<bool>(board, "m_BossMoving"));

            Assert.True(queenMoved);
            Engine.Run(3f);
            Assert.Equal(3, Field<int>(Field<BossMode>(Mission, "m_BossMode"), "m_DisplayCracked"));
            AssertWon(12, moves);
        }

        // A bomb beside a candy on the bottom row is the Queen's pick, though the row has other swaps.
        [Fact]
        public void TheQueenPlaysACombinationFirst()
        {
            Board board = PlayTests.Play(12);
            board.GetCellByRowAndColumn(8, 0).m_Tile.SetTile(TileType.BOMB, 1);
            board.StartCoroutine((System.Collections.IEnumerator)BoardRuleTests.Call(board, "BossMove"));
            Engine.Step();
            for (int i = 0; i < 900 && Field<bool>(board, "m_BossMoving"); i++)
                Engine.Step();
            Engine.Run(2f);

            Assert.Equal(0, Count(c => Is(c, TileType.BOMB)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CheshireTileStartsTheRoundAndFeedingTheCatEndsIt()
        {
            PlayTests.Play(14);
            PlayUntil(() => Mission.IsInChesireMode(), 10);
            Assert.True(Mission.m_CheshireMode.gameObject.activeSelf);
            int asked = int.Parse(Mission.m_CheshireMode.m_Order.transform.Find("Quantity").GetComponent<UnityEngine.UI.Text>().text);
            Assert.InRange(asked, 15, 19);

            PlayUntil(() => !Mission.IsInChesireMode(), 15);
            Engine.Run(1f);
            Assert.False(Mission.m_CheshireMode.gameObject.activeSelf);
            Assert.False(Mission.IsMissionComplete());
            Assert.Empty(Engine.Errors);
        }

        static int Count(Func<Cell, bool> what)
        {
            Board b = GameManager.Instance.BoardInstance;
            int n = 0;
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 9; c++)
                    if (what(b.GetCellByRowAndColumn(r, c)))
                        n++;
            return n;
        }

        static bool Is(Cell c, params TileType[] types) => c.m_Tile != null && Array.IndexOf(types, c.m_Tile.m_Type) >= 0;

        static int OrderLeft(int id) 
        {
            List<int> type = new List<int>(), amount = new List<int>();
            Mission.GetCurrentDemand(ref type, ref amount);
            return type.Contains(id) ? amount[type.IndexOf(id)] : 0;
        }

        // Each board feature, hit by plain play or at the end of a turn, does what its class says.
        public static IEnumerable<object[]> Features() => new[]
        {
            // A jelly splash sends green jelly to its order.
            F(16, () => OrderLeft(8) < 2),
            // Cleared nutella sends chocolate to its order.
            F(17, () => OrderLeft(6) < 12),
            // A cream cake loses a layer each hit.
            F(19, () => Count(c => Is(c, TileType.CREAMCAKE_2, TileType.CREAMCAKE_3)) > 0),
            // A gift box moves each turn.
            F(20, () => !Is(GameManager.Instance.BoardInstance.GetCellByRowAndColumn(3, 2), TileType.GIFT_BOX)),
            // A fairy on a save zone leaves the board.
            F(26, () => Field<int>(Field<BossMode>(Mission, "m_BossMode"), "m_Cracked") > 0),
            // Jam spreads at the end of a turn.
            F(27, () => Count(c => Is(c, TileType.JAM)) > 1),
        };

        static object[] F(int level, Func<bool> done) => new object[] { level, done };

        [Theory]
        [MemberData(nameof(Features))]
        public void EachBoardFeatureDoesItsJob(int level, Func<bool> done)
        {
            PlayTests.Play(level);
            PlayUntil(done, 12);
            Assert.True(done());
            Assert.Empty(Engine.Errors);
        }

        // A drag, then frames until the turn is over.
        static void Move(int row, int col, string dir)
        {
            Board b = GameManager.Instance.BoardInstance;
            new Commands(TextWriter.Null).Drag(row, col, dir);
            for (int i = 0; i < 900 && (b.IsBoardLockedDuringMove || b.IsRefilling() || i < 10); i++)
                Engine.Step();
        }

        static Cell CellAt(int row, int col) => GameManager.Instance.BoardInstance.GetCellByRowAndColumn(row, col);

        // Each blocker group, hit by a move (or a booster) from the Player, does what its class says.
        public static IEnumerable<object[]> Blockers() => new[]
        {
            // A line through a locked tile frees it; matches crack ice cubes beside them and ground ice under them.
            B(15, () =>
            {
                Move(2, 6, "down");
                Assert.False(CellAt(3, 7).HasNetLock());
                Func<int> cubes = () => Count(c => Is(c, TileType.ICE_CUBE1)) + 2 * Count(c => Is(c, TileType.ICE_CUBE2)) + 3 * Count(c => Is(c, TileType.ICE_CUBE3)) + 4 * Count(c => Is(c, TileType.ICE_CUBE4));
                int layers = cubes(), ice = Count(c => c.IsIce());
                PlayUntil(() => cubes() < layers && Count(c => c.IsIce()) < ice, 12);
                Assert.True(cubes() < layers && Count(c => c.IsIce()) < ice);
            }),
            // Three chocolate balls in a line go off, each leaving nutella in its cell.
            B(18, () =>
            {
                new Commands(TextWriter.Null).Drag(3, 5, "down");
                Engine.Run(0.5f);
                for (int c = 3; c <= 5; c++)
                    Assert.Equal(CellType.CELL_NUTELLA, CellAt(4, c).cellType);
            }),
            // A match beside a spider hits it and holds its jam back that turn; a turn without a hit, it shoots jam.
            B(21, () =>
            {
                Move(4, 1, "down");
                Assert.Equal(0, Count(c => Is(c, TileType.JAM)));
                Move(0, 5, "down");
                Assert.Equal(1, Count(c => Is(c, TileType.JAM)));
            }),
            // A candy bag hit (by the single booster) spills candies of its colour into its four corners.
            B(22, () =>
            {
                GameManager.Instance.AddBoost(1, 1);
                new Commands(TextWriter.Null).Tap("UIIngame.OnBoosterSelect", "1");
                new Commands(TextWriter.Null).Click(3, 3, "left");
                Engine.Run(0.3f);
                Assert.False(Is(CellAt(3, 3), TileType.CANDYBAG));
                foreach ((int r, int c) in new[] { (2, 2), (2, 4), (4, 2), (4, 4) })
                    Assert.Equal(0, CellAt(r, c).m_Tile.m_Color);
            }),
            // Butterflies go off only in a combo: two swapped together each fly to a candy and set it off as a stripe.
            B(23, () =>
            {
                int flying = 0;
                new Commands(TextWriter.Null).Drag(4, 3, "right");
                for (int i = 0; i < 120; i++, Engine.Step())
                    flying = Math.Max(flying, Object.FindObjectsOfType<ButterFly>().Length);
                Assert.Equal(2, flying);
                Assert.Equal(0, Count(c => Is(c, TileType.BUTTERFLY)));
            }),
            // At the end of a turn the conveyor belt moves all its tiles one cell on at once.
            B(24, () =>
            {
                (int, int)[] belt = { (3, 3), (3, 4), (3, 5), (3, 6), (4, 6), (5, 6), (5, 5), (5, 4), (5, 3), (5, 2), (4, 2), (3, 2) };
                Func<Tile[]> onBelt = () => Array.ConvertAll(belt, p => CellAt(p.Item1, p.Item2).m_Tile);
                Tile[] before = onBelt();
                bool turned = false;
                new Commands(TextWriter.Null).Drag(8, 2, "right");
                for (int i = 0; i < 120 && !turned; i++, Engine.Step())
                {
                    Tile[] now = onBelt();
                    int k = 0;
                    while (k < belt.Length && now[(k + 1) % belt.Length] == before[k])
                        k++;
                    turned = k == belt.Length;
                    before = now;
                }
                Assert.True(turned);
            }),
            // Tiles falling into a way's exit come out of its entry below the gap.
            B(25, () =>
            {
                Tile[] above = { CellAt(3, 1).m_Tile, CellAt(3, 2).m_Tile, CellAt(3, 3).m_Tile };
                Move(7, 3, "right");
                for (int c = 1; c <= 3; c++)
                    Assert.Same(above[c - 1], CellAt(5, c).m_Tile);
            }),
        };

        static object[] B(int level, Action play) => new object[] { level, play };

        [Theory]
        [MemberData(nameof(Blockers))]
        public void EachBlockerDoesItsJob(int level, Action play)
        {
            PlayTests.Play(level, boostersUnlocked: true);
            play();
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void StarsComeAtTheLevelsThresholdsAndAnyScoreGivesOne()
        {
            PlayTests.Play(9);   // stars at 2000, 4000 and 10000
            Assert.Equal(1, Mission.GetStar());
            Mission.AddScore(3999);
            Assert.Equal(1, Mission.GetStar());
            Mission.AddScore(1);
            Assert.Equal(2, Mission.GetStar());
            Mission.AddScore(6000);
            Assert.Equal(3, Mission.GetStar());
        }

        [Fact]
        public void GameEndsEarlyOnlyOnAWinAndAlwaysWhenMovesRunOut()
        {
            PlayTests.Play(12);
            bool ended = false, won = false;
            Mission.CheckEndGame(ref ended, ref won);
            Assert.False(ended);

            for (int i = 0; i < 25; i++)
                Mission.OnTileMoved();
            Mission.CheckEndGame(ref ended, ref won);
            Assert.True(ended);
            Assert.False(won);

            Mission.AddMoves();
            Assert.Equal(5, Mission.GetMovesLeft());
            Field<BossMode>(Mission, "m_BossMode").Cracked = 3;
            Mission.CheckEndGame(ref ended, ref won);
            Assert.True(ended && won);
        }

        [Fact]
        public void CheshireRoundTakesTilesOnlyOnceTheCatsOrderIsSet()
        {
            PlayTests.Play(14);
            Mission.EnterCheshrieMode();
            Assert.False(Mission.IsInChesireMode());
            Engine.Run(0.6f);
            Assert.True(Mission.IsInChesireMode());

            // A tile the cat accepted lands after the round ended: it still goes to the cat.
            Vector3 target = Vector3.zero;
            int orderID = 0, color = Field<int[]>(Mission.m_CheshireMode.m_Order, "m_Color")[0];
            bool cheshire = false;
            Assert.True(Mission.WillBeEarn(TileType.COLOR, color, ref target, ref orderID, ref cheshire));
            Mission.ExitCheshrieMode();
            int score = Mission.GetScore();
            Assert.True(Mission.OnTileEarn(TileType.COLOR, color, orderID, cheshire));
            Assert.Equal(score, Mission.GetScore());
            Assert.Empty(Engine.Errors);
        }
    }
}
