/*
 * Plays levels through one shared scripted player and checks boosters, buying, the continue offer,
 * tutorials, result buttons, unlocks and the end-of-win bonus. Each test loads a level with
 * PlayTests.Play, then taps UI handlers by their "Class.Method" name or drags and clicks board
 * cells. It advances the game with Engine.Run or Engine.Step and asserts on GameManager,
 * MissionManager and UIIngame state, read through the Mission and Ui shortcuts. RunOutOfMoves and
 * UseBooster are shared setups that leave the game at the continue offer or after a booster has
 * played out.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // In a level, through PlayScene as the Player builds it: boosters, the continue offer, the
    // intro and tutorials, the result panel and the end-game bonus.
    public class IngameTests
    {
        /// <summary>
        /// One Commands instance serves every test; its output goes to TextWriter.Null, so nothing
        /// is printed.
        /// </summary>
        static readonly Commands s_Player = new Commands(TextWriter.Null);

        static void Tap(string handler, string arg = null) => s_Player.Tap(handler, arg);

        /// <summary>
        /// Mission and Ui read GameManager.Instance on each use, so they follow the level loaded by
        /// the latest Play instead of holding an earlier one.
        /// </summary>
        static MissionManager Mission => GameManager.Instance.MissionMgrInstance;

        static UIIngame Ui => GameManager.Instance.UIIngameInstance;

        /// <summary>
        /// Reads the Board's non-public m_LevelStarted field by reflection; if GetField finds no
        /// such field it returns null, and the GetValue call then throws.
        /// </summary>
        static bool Started(Board board) =>
            (bool)typeof(Board).GetField("m_LevelStarted", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(board);

        /// <summary>
        /// Transform.Find returns null for an unknown child name, so a misspelt step fails the test
        /// with an exception; activeInHierarchy is true only when the step and all its parents are
        /// active.
        /// </summary>
        static bool Shown(string step) => Ui.m_Tutorial.transform.Find(step).gameObject.activeInHierarchy;

        // The loss fixture's one move leaves no move: the continue offer is up.
        static void RunOutOfMoves(int coins)
        {
            PlayTests.Play(PlayTests.LossLevel);
            // The coins are set after Play has loaded the level, so the continue offer sees the
            // amount each test passes in.
            GameManager.Instance.SetCoin(coins);
            s_Player.Drag(7, 3, "down");
            Engine.Run(4f);
            Assert.True(Object.FindObjectOfType<UIContinue>().gameObject.activeInHierarchy);
        }

        // Runs the booster on (4, 4) of level 6 (its orders outlast one booster); gives the cells emptied on the way and the cells
        // of that tile's colour before.
        static HashSet<(int, int)> UseBooster(int id, List<(int, int)> sameColor)
        {
            Board board = PlayTests.Play(6, boostersUnlocked: true);
            GameManager.Instance.AddBoost(id, 1);
            // The colour is read before the booster runs, so sameColor lists the untouched board.
            int color = board.GetCellByRowAndColumn(4, 4).m_Tile.m_Color;
            for (int i = 0; i < 9; i++)
                for (int j = 0; j < 9; j++)
                    if (board.GetCellByRowAndColumn(i, j).m_Tile.m_Color == color)
                        sameColor.Add((i, j));
            Tap("UIIngame.OnBoosterSelect", id.ToString());
            s_Player.Click(4, 4, "left");
            HashSet<(int, int)> emptied = new HashSet<(int, int)>();
            // Empty cells are gathered before every step for 150 frames because refills fill them
            // again; the set keeps any cell seen empty at any sampled frame, not only the ones
            // still empty at the end.
            for (int f = 0; f < 150; f++)
            {
                for (int i = 0; i < 9; i++)
                    for (int j = 0; j < 9; j++)
                        if (board.GetCellByRowAndColumn(i, j).m_Tile == null)
                            emptied.Add((i, j));
                Engine.Step();
            }
            return emptied;
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void BoosterTappedOnTheBoardClearsItsCellsWithoutAMove(int id)
        {
            List<(int, int)> expected = new List<(int, int)>();
            HashSet<(int, int)> emptied = UseBooster(id, expected);

            // Only booster 4 keeps the same-colour cells in the expected set.
            if (id != 4)
                expected.Clear();
            // Adds nine cells. Booster 2 gives row 4, (4, 0) to (4, 8); booster 3 gives column 4;
            // boosters 1 and 4 add (4, 4) nine times, which is harmless because each entry is only
            // checked with Contains.
            for (int k = 0; k < 9; k++)
            {
                expected.Add(id == 2 ? (4, k) : id == 3 ? (k, 4) : (4, 4));
            }
            foreach ((int, int) cell in expected)
                Assert.Contains(cell, emptied);
            Assert.Equal(0, GameManager.Instance.GetBoostLeft(id));
            // Moves are still 25, so using the booster took no move.
            Assert.Equal(25, Mission.GetMovesLeft());
            Assert.False(GameManager.Instance.BoardInstance.IsBoardLockedDuringMove);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WithNoneLeftTheBoosterIsBoughtWithCoinsAndSelected()
        {
            PlayTests.Play(5, boostersUnlocked: true);
            // 100 coins cover the 75 that three of booster 2 cost, leaving 25.
            GameManager.Instance.SetCoin(100);

            Tap("UIIngame.OnBoosterSelect", "2");
            Assert.Equal("Buy 3 for 75", Object.FindObjectOfType<UIPanelBooster>().m_BuyText.m_Text);
            Tap("UIPanelBooster.OnBuy");
            Engine.Run(1.5f);

            Assert.Equal(3, GameManager.Instance.GetBoostLeft(2));
            Assert.Equal(25, GameManager.Instance.GetCoin());
            // Index 1 of m_Boosters is the slot checked for booster id 2.
            Assert.True(Ui.m_Boosters[1].IsSelected);
            s_Player.Click(4, 4, "left");
            Engine.Run(4f);
            // The click on (4, 4) uses one of the three bought.
            Assert.Equal(2, GameManager.Instance.GetBoostLeft(2));
        }

        // Three of booster 4 cost 150.
        [Fact]
        public void WithTooFewCoinsForThreeTheBoosterShopOpens()
        {
            PlayTests.Play(5, boostersUnlocked: true);
            // 149 is one coin below the 150 that three of booster 4 cost, so the purchase fails
            // and the coins stay as they are.
            GameManager.Instance.SetCoin(149);
            Tap("UIIngame.OnBoosterSelect", "4");
            Tap("UIPanelBooster.OnBuy");

            Assert.Equal(0, GameManager.Instance.GetBoostLeft(4));
            Assert.Equal(149, GameManager.Instance.GetCoin());
            Assert.True(Ui.m_UIShopPopup.gameObject.activeSelf);
            Boot.Close(Ui.m_UIShopPopup);
            Boot.Close(Ui.m_UIBuyBooster);
        }

        // The coins go at once, the moves after the coin animation; a second tap during it pays
        // nothing more.
        [Fact]
        public void PayingTwentyCoinsContinuesWithFiveMoves()
        {
            // 45 coins minus the 20 a continue costs leaves 25.
            RunOutOfMoves(45);

            Tap("UIContinue.OnYes");
            // The second tap comes during the coin animation; coins still at 25 show it paid
            // nothing more.
            Tap("UIContinue.OnYes");
            Assert.Equal(25, GameManager.Instance.GetCoin());
            // The coins go at once, but the moves are still 0 until the 1.5 seconds of frames
            // below.
            Assert.Equal(0, Mission.GetMovesLeft());
            Engine.Run(1.5f);

            Assert.Equal(5, Mission.GetMovesLeft());
            Assert.Null(Object.FindObjectOfType<UIPanelResult>());
        }

        [Fact]
        public void WatchingAnAdContinuesWithFiveMoves()
        {
            // With no coins, the ad is the only way on, and the coins stay at 0 after it.
            RunOutOfMoves(0);

            Tap("UIIngame.OnWatchToContinue");
            Assert.Equal(0, Mission.GetMovesLeft());
            Engine.Run(2f);

            Assert.Equal(5, Mission.GetMovesLeft());
            Assert.Equal(0, GameManager.Instance.GetCoin());
        }

        [Fact]
        public void ContinueWithTooFewCoinsOpensTheShop()
        {
            // 19 is one coin below the 20 a continue costs: the coins and moves stay unchanged and
            // the shop opens.
            RunOutOfMoves(19);

            Tap("UIContinue.OnYes");
            Engine.Run(1.5f);

            Assert.Equal(19, GameManager.Instance.GetCoin());
            Assert.Equal(0, Mission.GetMovesLeft());
            Assert.True(Ui.m_UIShopPopup.gameObject.activeSelf);
        }

        // Each tutorial's steps by their buttons; a step name alone waits for it to show first.
        [Theory]
        [InlineData(1, false, 19, "11", "OnEnd11", "OnEnd12", "OnEnd13", "OnEnd14")]
        [InlineData(2, false, 19, "21", "OnEnd21")]
        [InlineData(3, false, 24, "31", "OnEnd31", "32", "OnEnd32")]
        [InlineData(4, false, 18, "41", "OnEnd41", "OnEnd42", "43", "OnEnd43")]
        [InlineData(7, false, 25, "71", "OnEnd71", "OnEnd72", "OnEnd73", "74", "OnEnd74", "75", "OnEnd75")]
        [InlineData(1, true, 20, "Event1", "OnEndEvent1", "OnEndEvent2", "OnEndEvent3")]
        public void EachTutorialStepDoesWhatItSaysThenThePlayStarts(int level, bool isEvent, int movesLeft, params string[] steps)
        {
            Board board = PlayTests.Play(level, false, isEvent);
            // One of booster 1 is given before the tutorial; level 7's steps use it up, which the
            // final check on level 7 expects.
            GameManager.Instance.AddBoost(1, 1);
            Engine.Run(4f);

            foreach (string step in steps)
            {
                // Entries not starting with "On" are names of step objects to check as shown; the
                // rest are UITutorial handlers to tap. For level 3: "31" must show, OnEnd31 is
                // tapped, then "32" must show and OnEnd32 is tapped.
                if (!step.StartsWith("On"))
                {
                    Assert.True(Shown(step), step);
                    // The first step waits for its button before the play starts.
                    if (step == steps[0])
                        Assert.False(Started(board));
                    continue;
                }
                Tap("UITutorial." + step);
                Engine.Run(4f);
            }

            Assert.False(Ui.IsTutorialOn());
            Assert.True(Started(board));
            // movesLeft is each case's expected move count once the tutorial is over.
            Assert.Equal(movesLeft, Mission.GetMovesLeft());
            if (level == 7)
                Assert.Equal(0, GameManager.Instance.GetBoostLeft(1));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void StartBoostTutorialOnTheMapPlaysLevelElevenWithTheRainbow()
        {
            PlayTests.Play(10);
            // The current level is set to 10 before the ten cheat taps; after the three tutorial
            // buttons the test expects level 11 on the board.
            GameManager.Instance.SetCurrentLevel(10);
            GameManager.Instance.AddStartBoost(2, 1);
            for (int i = 0; i < 10; i++)
                Tap("Board.OnCheatClick");
            Engine.Run(10f);

            Tap("UITutorial.OnEnd111");
            Tap("UITutorial.OnEnd112");
            Tap("UITutorial.OnEnd113");
            Engine.Run(10f);

            Assert.Equal(11, GameManager.Instance.BoardInstance.CurrentLevel);
            // The rainbow is checked as a BOMB tile on the centre cell (4, 4), and the one start
            // boost given above must be used up.
            Assert.Equal(TileType.BOMB, GameManager.Instance.BoardInstance.GetCellByRowAndColumn(4, 4).m_Tile.m_Type);
            Assert.Equal(0, GameManager.Instance.GetStartBoostLeft(2));
        }

        // The loss fixture lost, or level 5 won, then a result button.
        [Theory]
        [InlineData(5, "UIPanelResult.OnNext", "ProgMap")]
        [InlineData(PlayTests.LossLevel, "UIPanelResult.OnHome", "ProgMap")]
        [InlineData(PlayTests.LossLevel, "UIPanelResult.OnReplay", "PlayScene")]
        public void ResultButtonsLeadThroughTheLoadingScene(int level, string button, string scene)
        {
            PlayTests.Play(level);
            // On level 5 this drag wins; on the loss fixture it leaves no move, and OnDontRebuy
            // turns down the continue offer.
            s_Player.Drag(7, 3, "down");
            Engine.Run(4f);
            if (level == PlayTests.LossLevel)
            {
                Tap("UIIngame.OnDontRebuy");
            }
            // Twenty-five seconds of frames are allowed for the result panel to appear.
            Engine.Run(25f);
            Assert.True(Object.FindObjectOfType<UIPanelResult>().gameObject.activeInHierarchy);

            Tap(button);
            if (button.EndsWith("OnReplay"))
                Tap("UILevelInfo.OnPlay");
            bool loading = false;
            // The loading scene is polled frame by frame, up to 60 frames, so it is caught while
            // it is loaded; the loop stops on the first frame it is seen.
            for (int f = 0; f < 60 && !loading; f++)
            {
                Engine.Step();
                loading = SceneManager.GetSceneByName("LoadingScene").isLoaded;
            }
            Assert.True(loading);
            Engine.Run(10f);

            Assert.True(SceneManager.GetSceneByName(scene).isLoaded);
        }

        [Theory]
        [InlineData(6, "Booster", 4)]
        [InlineData(10, "StartBoost", 3)]
        public void WinningTheLevelBeforeSevenOrElevenUnlocksItsBoosts(int level, string key, int count)
        {
            PlayTests.Play(level);
            GameManager.Instance.SetCurrentLevel(level);

            // The win is reported straight to the end-game popup's result panel, without playing a
            // move.
            Mission.m_EndGamePopup.GetComponent<UIPanelResult>().SetResult(0, true, 0, 1);

            Assert.Equal(level + 1, GameManager.Instance.GetCurrentLevel());
            // Level 6 sets Booster1 to Booster4, and level 10 sets StartBoost1 to StartBoost3,
            // each to 1.
            for (int id = 1; id <= count; id++)
                Assert.Equal(1, PlayerPrefs.GetInt(key + id));
            Assert.True(level == 6 ? GameManager.Instance.IsBoostUnlocked() : GameManager.Instance.IsStartBoostUnlocked());
        }

        [Fact]
        public void EventWinKeepsTheMainLevelsStars()
        {
            Board board = PlayTests.Play(1, true, true);

            // The private OnLevelEnded is called with (true, true); up to 3000 frames are then
            // stepped until a result panel exists.
            BoardRuleTests.Call(board, "OnLevelEnded", true, true);
            for (int f = 0; f < 3000 && Object.FindObjectOfType<UIPanelResult>() == null; f++)
                Engine.Step();

            Assert.True(PlayerPrefs.GetInt("LevelStarEvent1") > 0);
            // Only the event key LevelStarEvent1 is written; the main level's star and score keys
            // stay at 0.
            Assert.Equal(0, PlayerPrefs.GetInt("LevelStar1"));
            Assert.Equal(0, PlayerPrefs.GetInt("LevelScore1"));
        }

        [Fact]
        public void MovesLeftAtAWinBecomeWrappedTilesThatExplode()
        {
            Board board = PlayTests.Play(5);
            s_Player.Drag(7, 3, "down");
            int score = 0;
            bool wrapped = false;
            for (int f = 0; f < 900 && Object.FindObjectOfType<UIPanelResult>() == null; f++)
            {
                Engine.Step();
                // While four moves are left the score is taken every frame, so it holds the last
                // score seen at four moves left.
                if (Mission.GetMovesLeft() == 4)
                    score = Mission.GetScore();
                // A "W" in the board text is taken as a wrapped tile being on the board at some
                // frame.
                wrapped |= Commands.BoardText().Contains("W");
            }

            Assert.True(wrapped);
            Assert.Equal(0, Mission.GetMovesLeft());
            // The final score must exceed that score plus the flat MOVE_LEFT bonus for the four
            // moves, so the explosions added points beyond it.
            Assert.True(Mission.GetScore() > score + 4 * ScoreConfig.MOVE_LEFT);
            Assert.DoesNotContain("W", Commands.BoardText());
        }

        // Fixture 907 (a chicken run) has fewer candies than the 29 moves left here: the later stars
        // find no candy, and the win still ends with its result.
        [Fact]
        public void MoreMovesLeftThanCandiesStillEndsTheWin()
        {
            PlayTests.Play(907);
            // Five AddMoves calls raise the moves left above the number of candies on the board.
            for (int i = 0; i < 5; i++)
                Mission.AddMoves();
            s_Player.Drag(2, 6, "right");
            for (int f = 0; f < 3000 && Object.FindObjectOfType<UIPanelResult>() == null; f++)
                Engine.Step();

            Assert.True(Object.FindObjectOfType<UIPanelResult>().m_WinObject.activeInHierarchy);
            Assert.Empty(Engine.Errors);
        }
    }
}
