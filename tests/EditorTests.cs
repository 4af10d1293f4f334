/*
 * Drives the level editor, its playtest, score and analysis tools, three small test scenes and the
 * drop-rule parser through the Player's Boot and Engine helpers, then checks the boards, files and
 * texts they leave. Each test builds level JSON with Target and Level and writes it under the temp
 * Resources folder with Write. It then opens a scene with Open or Boot.Start and sends taps,
 * clicks and typing through Boot.Run. Results are read back from the Board with BoardInfo or from
 * disk with Read. The constructor must finish before any Write, and Dispose leaves the temp folder
 * before deleting it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using LitJson;
using Player;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // The level editor and the test tools as the Player builds their scenes. Each test works in a temp
    // folder made the current directory: the editor reads and writes Assets/Resources/level there, and
    // Resources (the play scene) reads the same folder.
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the working directory
        /// from before SetCurrentDirectory moves it, and Dispose returns there.
        /// </summary>
        readonly string m_Cwd = Directory.GetCurrentDirectory();
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance gets its own
        /// folder and no two tests see each other's level files.
        /// </summary>
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "editor-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Write, Read and Open all resolve against this path, for example Res plus "level/1.json".
        /// </summary>
        string Res => Path.Combine(m_Dir, "Assets", "Resources");

        public EditorTests()
        {
            // CallerFilePath makes Here return this source file's path, so the copied Data folder
            // is found relative to the tests folder and not to the working directory.
            string repo = Path.Combine(Path.GetDirectoryName(Here()), "..", "Assets", "Resources", "Data");
            Directory.CreateDirectory(Path.Combine(Res, "level"));
            Directory.CreateDirectory(Path.Combine(Res, "Data"));
            // GetFiles is not recursive: only files directly in Data are copied, and the folder is
            // fresh, so File.Copy finds no file already in place.
            foreach (string f in Directory.GetFiles(repo))
                File.Copy(f, Path.Combine(Res, "Data", Path.GetFileName(f)));
            // The working directory changes only after both folders exist, so relative paths the
            // editor uses land inside the temp folder.
            Directory.SetCurrentDirectory(m_Dir);
        }

        public void Dispose()
        {
            // The working directory goes back first, so the recursive Delete that follows does not
            // remove the directory the process is standing in.
            Directory.SetCurrentDirectory(m_Cwd);
            Directory.Delete(m_Dir, true);
        }

        static string Here([CallerFilePath] string path = "") => path;

        /// <summary>
        /// need and quantity are pasted raw between brackets, so a comma list such as "0,1" becomes
        /// a two-element array; Target(moves: 12) gives "m_Moves":12 with the stars fixed at 100,
        /// 300 and 600.
        /// </summary>
        static string Target(int type = 0, string need = "0", string quantity = "3", int cookie = 0, int iceCream = 0, int fairies = 0, int moves = 7) =>
            "{\"m_TargetType\":" + type + ",\"m_TypeNeed\":[" + need + "],\"m_Quantity\":[" + quantity + "],\"m_Fairies\":" + fairies + ",\"m_IceCream\":" + iceCream
            + ",\"m_Cookie\":" + cookie + ",\"m_Moves\":" + moves + ",\"m_Star1\":100,\"m_Star2\":300,\"m_Star3\":600}";

        // A level of normal cells with random tiles and a spawner on each column, as LitJson writes it.
        static string Level(int id, int w, int h, string target = null, string objects = null)
        {
            // n repeats one value once per cell, so for w 6 and h 5 each of the four per-cell
            // arrays gets 30 entries.
            string n(int v) => string.Join(",", Enumerable.Repeat(v, w * h));
            // One spawner per column at row 0 with id 0: for w 3 this yields entries for columns
            // 0, 1 and 2.
            string spawners = string.Join(",", Enumerable.Range(0, w).Select(c => "{\"col\":" + c + ",\"row\":0,\"id\":0}"));
            // A given objects string is appended right after the target, so it must begin with a
            // comma and supply both m_FishLish and m_WayList itself.
            return "{\"m_ID\":" + id + ",\"m_Width\":" + w + ",\"m_Height\":" + h + ",\"m_CellType\":[" + n(0) + "],\"m_TileType\":[" + n(3)
                + "],\"m_UpperTileType\":[" + n(0) + "],\"m_TileColor\":[" + n(0) + "],\"m_LevelTarget\":" + (target ?? Target())
                + (objects ?? ",\"m_FishLish\":[],\"m_WayList\":[]") + ",\"m_SpawnerList\":[" + spawners + "],\"m_ConvayorLIst\":[],\"m_SaveZoneList\":[],\"m_StartBoostList\":[]}";
        }

        void Write(string name, string text) => File.WriteAllText(Path.Combine(Res, name), text);

        string Read(string name) => File.ReadAllText(Path.Combine(Res, name));

        // The editor opened on level 1 of the temp folder, as `--scene LevelEditor` does.
        LevelEditor Open(string scene = "LevelEditor")
        {
            // The action passed to Boot.Start points Engine.ResourcesRoot at the temp Resources
            // folder, so the scene reads the levels written by Write.
            Boot.Start(scene, () => Engine.ResourcesRoot = Res);
            return Object.FindObjectOfType<LevelEditor>();
        }

        static LevelInfo BoardInfo(LevelEditor editor)
        {
            // Each call makes a fresh snapshot of the board, so two calls in one assertion read
            // the board twice, and edits made later do not change an earlier snapshot.
            LevelInfo li = new LevelInfo();
            editor.GetComponent<Board>().GetLevelInfo(li);
            return li;
        }

        static string LevelText() => Object.FindObjectOfType<LevelEditor>().m_LevelText.text;

        [Fact]
        public void OpensTheLevelFileOrARandomBoardWithThePrefix()
        {
            Write("level/1.json", Level(1, 6, 5, Target(moves: 12)));
            Write("level/ev_2.json", Level(2, 4, 4));
            LevelEditor editor = Open();
            Assert.Equal("Level: 1", LevelText());
            Assert.Equal((6, 5), (BoardInfo(editor).m_Width, BoardInfo(editor).m_Height));
            Assert.Equal("12", editor.m_UIEditor.m_MovesInput.text);

            // With the prefix "ev", the next level is read from ev_2.json, which is why the width
            // becomes 4.
            Boot.Run("type LevelEditor.m_PrefixTextInput ev", "tap LevelEditor.OnNext");
            Assert.Equal("Level: 2", LevelText());
            Assert.Equal(4, BoardInfo(editor).m_Width);

            // Typing with no text clears the prefix; level 3 then has no file, and the board is
            // the 9 by 9 all-COLOR one checked below.
            Boot.Run("type LevelEditor.m_PrefixTextInput", "tap LevelEditor.OnNext");
            LevelInfo random = BoardInfo(editor);
            Assert.Equal("Level: 3", LevelText());
            Assert.Equal((9, 9), (random.m_Width, random.m_Height));
            Assert.All(random.m_TileType, t => Assert.Equal(TileType.COLOR, t));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ClicksEditTheBoardWithEachTool()
        {
            Write("level/1.json", Level(1, 6, 5));
            LevelEditor editor = Open();
            // Clicks give a row and then a column on the 6-wide board, so the cell index is row *
            // 6 + column; "click 4 3" is cell 27, which the mission-page click must leave
            // CELL_NORMAL. Clicking the same cell again or right-clicking undoes an upper tile, a
            // way or a spawner, as the checks below show.
            Boot.Run("tap LevelEditor.OnCellSelcted 6", "click 0 0",
                "tap LevelEditor.OnTileSelected 1", "click 0 1", "click 0 2",
                "tap LevelEditor.OnVerticalTileSelected 4", "click 0 1",
                "tap LevelEditor.OnUpperTileSelected 1", "click 0 3", "click 0 4", "click 0 4",
                "tap LevelEditor.OnCheshireSelected", "click 1 0", "click 1 0", "click 1 0",
                "tap LevelEditor.GiftBoxSelected", "click 1 1",
                "tap LevelEditor.OnSelectAddWayIn", "click 2 0", "click 2 0", "click 2 0 middle",
                "tap LevelEditor.OnSelectAddWayOut", "click 2 5", "click 2 4", "click 2 4 right",
                "tap LevelEditor.OnSelectAddSpawner", "click 0 0 right", "click 0 1",
                "tap LevelEditor.OnSelectAddBoost3", "click 3 3", "click 3 3",
                "tap LevelEditor.OnSelectAddFish", "click 3 0", "click 3 0",
                "tap LevelEditor.OnSelectAddConvayor", "click 4 0", "click 4 0",
                "tap LevelEditor.OnSelectAddSaveZone", "click 4 4", "click 4 5", "click 4 5",
                // With the mission page up, clicks leave the board alone.
                "tap UIEditor.OnMission", "tap LevelEditor.OnCellSelcted 1", "click 4 3");

            // Read once after every edit, so each check below sees the final state of the board.
            LevelInfo li = BoardInfo(editor);
            Assert.Equal(CellType.CELL_COOKIE, li.m_CellType[0]);
            Assert.Equal(CellType.CELL_NORMAL, li.m_CellType[4 * 6 + 3]);
            // Cell 1 first got tile 1 and then the vertical tool with 4, which replaced it and set
            // its color to 4.
            Assert.Equal((TileType.VERTICAL, 4), (li.m_TileType[1], li.m_TileColor[1]));
            Assert.Equal(TileType.NONE, li.m_TileType[2]);
            // Cell 3 got one wire-lock click and cell 4 got two, and the second click cleared it.
            Assert.Equal(new[] { UpperTileType.WIRE_LOCK, UpperTileType.NONE }, li.m_UpperTileType.Skip(3).Take(2));
            // Three Cheshire clicks on cell 6 (row 1, column 0) end at color 3.
            Assert.Equal((TileType.CHESIRE, 3), (li.m_TileType[6], li.m_TileColor[6]));
            Assert.Equal((TileType.GIFT_BOX, 1), (li.m_TileType[7], li.m_TileColor[7]));
            // Trim strips only the outer brackets of the list's JSON. The right click at row 2,
            // column 4 leaves only the out way at column 5, and the middle click leaves the in way
            // hidden.
            Assert.Equal("{\"col\":0,\"row\":2,\"id\":1,\"isout\":false,\"visible\":false},{\"col\":5,\"row\":2,\"id\":0,\"isout\":true,\"visible\":true}",
                JsonMapper.ToJson(li.m_WayList).Trim('[', ']'));
            // Columns 2 to 5 keep their id 0 from Level and are filtered out, so one (1, 1) left
            // means column 0's spawner was removed by the right click and column 1's was given id
            // 1.
            Assert.Equal(new[] { (1, 1) }, li.m_SpawnerList.Where(s => s.id > 0 || s.col < 2).Select(s => (s.col, s.id)));
            // Single throws unless the list has exactly one entry, so the repeated clicks on the
            // same cell did not add a second boost, fish, conveyor or save zone.
            Assert.Equal((3, 1), (li.m_StartBoostList.Single().type, li.m_StartBoostList.Single().direction));
            Assert.Equal((1, 2), (li.m_FishLish.Single().width, li.m_FishLish.Single().height));
            Assert.Equal((1, 3), (li.m_ConvayorLIst.Single().prev, li.m_ConvayorLIst.Single().next));
            Assert.Equal(4, li.m_SaveZoneList.Single().col);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MissionPageSetsTheGoalMovesAndStars()
        {
            Write("level/1.json", Level(1, 6, 5, Target(need: "0,1", quantity: "3,4")));
            LevelEditor editor = Open();
            // Row 0 keeps the loaded need 0 with quantity 3, and row 1 picks 9 with quantity 5.
            // The star 3 input gets "x", which is not a number.
            Boot.Run("tap UIEditor.OnMission", "pick UIEditor.m_MissionTypeSelect 2",
                "pick UIEditor.m_OrderList[1].m_DropDown 9", "type UIEditor.m_OrderList[1].m_InputField 5",
                "pick UIEditor.m_OrderList[2].m_DropDown 3", "type UIEditor.m_OrderList[3].m_InputField 6",
                "type UIEditor.m_IceCreamInput 2", "type UIEditor.m_CookieInput 4", "type UIEditor.m_FairyInput 6", "type UIEditor.m_MovesInput 25",
                "type UIEditor.m_Star1Input 1000", "type UIEditor.m_Star2Input 2000", "type UIEditor.m_Star3Input x", "tap UIEditor.OnBackFromMission");

            LevelTarget t = editor.m_CurrentLevelInfo.m_LevelTarget;
            // Picking index 2 in the mission type list gives ICE_CREAM.
            Assert.Equal(LevelTargetType.ICE_CREAM, t.m_TargetType);
            // Row 2 has no quantity and row 3 no type: both are left out.
            Assert.Equal(new[] { 0, 8 }, t.m_TypeNeed);
            Assert.Equal(new[] { 3, 5 }, t.m_Quantity);
            Assert.Equal((2, 4, 6, 25), (t.m_IceCream, t.m_Cookie, t.m_Fairies, t.m_Moves));
            // The unparsable "x" leaves star 3 at the 600 that Target wrote.
            Assert.Equal((1000, 2000, 600), (t.m_Star1, t.m_Star2, t.m_Star3));
        }

        [Fact]
        public void SaveWritesWhatLoadsBackAsTheSameLevel()
        {
            // Saved, level 1 keeps what its file holds: cells, tiles, goal, ice creams and ways.
            string objects = ",\"m_FishLish\":[{\"col\":1,\"row\":2,\"width\":2,\"height\":3}],\"m_WayList\":[{\"col\":0,\"row\":1,\"id\":2,\"isout\":true,\"visible\":false}]";
            // Each Replace changes only the first two values of one array: cells 0 and 1 become 1
            // and 6, and tiles 0 and 1 become 0 and 24. Target sets type 1, need 9, quantity 4,
            // cookie 1, ice cream 2, fairies 3 and 30 moves.
            string level1 = Level(1, 6, 5, Target(1, "9", "4", 1, 2, 3, 30), objects).Replace("\"m_CellType\":[0,0", "\"m_CellType\":[1,6").Replace("\"m_TileType\":[3,3", "\"m_TileType\":[0,24");
            Write("level/1.json", level1);
            LevelEditor editor = Open();
            // OnSave overwrites level/1.json, and LoadFromJson reads that rewritten file, not the
            // text written above.
            Boot.Run("tap LevelEditor.OnSave");
            LevelInfo li = LevelInfo.LoadFromJson(Read("level/1.json"));
            Assert.Equal((1, 6, 5, CellType.CELL_COOKIE, TileType.GIFT_BOX), (li.m_ID, li.m_Width, li.m_Height, li.m_CellType[1], li.m_TileType[1]));
            Assert.Equal((LevelTargetType.ICE_CREAM, 30, 3), (li.m_LevelTarget.m_TargetType, li.m_LevelTarget.m_Moves, li.m_FishLish[0].height));
            Assert.True(li.m_WayList[0].isout);

            // Level 2 has no file: a random 9x9 board, which keeps its size and number when saved.
            Boot.Run("tap LevelEditor.OnNext", "tap LevelEditor.OnCellSelcted 1", "click 8 8", "tap LevelEditor.OnSave");
            string saved = Read("level/2.json");
            Assert.StartsWith("{\"m_ID\":2,\"m_Width\":9,\"m_Height\":9,", saved);
            // The saved file must equal LitJson's own serialization of the current level info,
            // character for character.
            Assert.Equal(JsonMapper.ToJson(editor.m_CurrentLevelInfo), saved);

            // Loaded again, the board gives back what was saved.
            Boot.Run("tap LevelEditor.OnBack", "tap LevelEditor.OnNext");
            LevelInfo back = BoardInfo(editor);
            // ID and target come from the editor, so the comparison with the saved text rests on
            // the board's own fields.
            back.m_ID = 2;
            back.m_LevelTarget = editor.m_CurrentLevelInfo.m_LevelTarget;
            Assert.Equal(saved, JsonMapper.ToJson(back));
        }

        [Fact]
        public void PlayOpensTheEditedLevelInPlayScene()
        {
            Write("level/1.json", Level(1, 6, 5));
            Open();
            // The cell edit and the 9 moves are made before OnPlay, so the play scene must receive
            // the edited level and not the file on disk.
            Boot.Run("tap LevelEditor.OnCellSelcted 1", "click 0 0", "tap UIEditor.OnMission", "type UIEditor.m_MovesInput 9", "tap UIEditor.OnBackFromMission",
                "tap LevelEditor.OnPlay", "wait 4");

            Board board = GameManager.Instance.BoardInstance;
            Assert.False(board.m_EditorMode);
            Assert.StartsWith("##", Commands.BoardText());
            // The first line of the board dump, split on spaces, has one entry per column, 6 here.
            Assert.Equal(6, Commands.BoardText().Split('\n')[0].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.Equal(9, GameManager.Instance.MissionMgrInstance.GetMovesLeft());
        }

        [Fact]
        public void PlaytestAutoplaysTheLevelAndShowsMovesMinMaxAverage()
        {
            // A cookie goal on a board wider than high.
            Write("level/1.json", Level(1, 6, 5, Target(2, cookie: 2)));
            Open();
            Boot.Run("tap LevelEditor.OnPlayTest");
            Board board = GameManager.Instance.BoardInstance;
            // At most 30 * 120 = 3600 steps are taken, so the test ends even if the third run
            // never shows.
            for (int i = 0; i < 30 * 120 && !board.m_TestingDashboard.m_Text.text.StartsWith("RUN: 3"); i++)
                Engine.Step();

            string[] lines = board.m_TestingDashboard.m_Text.text.Split("\r\n");
            Assert.Equal("RUN: 3", lines[0]);
            // Each of the three lines after the header is parsed from the text after its first
            // colon, giving min, max and average in that order.
            int[] moves = lines.Skip(1).Take(3).Select(l => int.Parse(l.Substring(l.IndexOf(':') + 1))).ToArray();
            // The check requires min ≥ 1 and min ≤ average ≤ max, and on failure it prints the
            // whole dashboard.
            Assert.True(moves[0] >= 1 && moves[0] <= moves[2] && moves[2] <= moves[1], string.Join(" ", lines));
            // The reload for the next run starts its score afresh.
            Assert.Equal(0, GameManager.Instance.MissionMgrInstance.GetScore());
            Assert.True(board.IsPlaytest);
            Assert.False(Refrigerator.Instance.PlaytestEnabled);
        }

        [Fact]
        public void FixScoreSetsEveryLevelsStarsFromItsGoal()
        {
            // Every level from 1 to MAX_LEVEL gets a 3 by 3 board with a goal picked by i % 5:
            // level 5 takes the two-order goal, level 1 the cookie goal, level 2 the ice-cream
            // goal, and so on.
            for (int i = 1; i <= GlobalConfig.MAX_LEVEL; i++)
                Write("level/" + i + ".json", Level(i, 3, 3, new[] { Target(need: "0,1", quantity: "3,4"), Target(2, cookie: 2), Target(1, iceCream: 3), Target(3, fairies: 1), Target(4) }[i % 5]));
            Open();
            Boot.Run("tap UIEditor.FixScore");

            // Stars rereads each file from disk after FixScore, so the checks prove the values
            // were written and not only set in memory.
            int[] Stars(int level)
            {
                LevelTarget t = LevelInfo.LoadFromJson(Read("level/" + level + ".json")).m_LevelTarget;
                return new[] { t.m_Star1, t.m_Star2, t.m_Star3 };
            }
            Assert.Equal(new[] { 700, 1400, 3500 }, Stars(5));
            Assert.Equal(new[] { 1000, 2000, 5000 }, Stars(1));
            Assert.Equal(new[] { 3000, 6000, 15000 }, Stars(2));
            Assert.Equal(new[] { 1000, 2000, 5000 }, Stars(GlobalConfig.MAX_LEVEL - 2));
            Assert.Equal(new[] { 0, 0, 0 }, Stars(GlobalConfig.MAX_LEVEL - 1));
        }

        [Fact]
        public void AnalysisLogsPlaysAndContinueAsksPerLevel()
        {
            // The params column is CSV-quoted with doubled quotes. Level 2 has two PlayLevel rows
            // from two users and one ContinueConfirm, and level 1 has none.
            Write("analytics.csv", "date,user,event,a,b,c,d,e,params\n"
                + "1,u1,PlayLevel,,,,,,\"{\"\"param\"\":{\"\"level\"\":2,\"\"tryCount\"\":1}}\"\n"
                + "2,u1,ContinueConfirm,,,,,,\"{\"\"param\"\":{\"\"level\"\":2,\"\"tryCount\"\":1,\"\"result\"\":true}}\"\n"
                + "3,u1,EndLevel,,,,,,\"{\"\"param\"\":{\"\"level\"\":2,\"\"tryCount\"\":1,\"\"result\"\":1,\"\"continued\"\":true,\"\"preBoostUsed\"\":[1],\"\"boostUsed\"\":[0,1]}}\"\n"
                + "4,u2,PlayLevel,,,,,,\"{\"\"param\"\":{\"\"level\"\":2,\"\"tryCount\"\":0}}\"\n");
            Open();
            StringWriter log = new StringWriter();
            // Log output goes to the StringWriter, so the analysis report can be read back as
            // text.
            Engine.LogOutput = log;
            Boot.Run("tap UIAnalysis.OnAnalysis");

            // Lines are split on LF and a trailing CR is trimmed, so the checks hold for either
            // line ending.
            string[] lines = log.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            Assert.Contains("Level 1 played: 0", lines);
            Assert.Contains("Level 2 played: 2", lines);
            Assert.Contains("Level 2 continuedAsk: 1", lines);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TestSceneSpawnsAThousandCookiesAndReloads()
        {
            Boot.Start("TestScene");
            Boot.Run("tap TestScene.Load");
            // Unity names an instantiated copy with a "(Clone)" suffix, so this counts the cookies
            // the Load tap created.
            Assert.Equal(1000, Engine.AllActiveObjects().Count(go => go.name == "FxCookie(Clone)"));

            Boot.Run("tap TestScene.ReloadScene", "wait 0.1");
            Assert.DoesNotContain(Engine.AllActiveObjects(), go => go.name == "FxCookie(Clone)");
            Assert.NotNull(Object.FindObjectOfType<TestScene>());
        }

        [Fact]
        public void TestEaseStepsTheEaseAndMovesTheTileAlongASplineToTheTarget()
        {
            Boot.Start("TestEase");
            TestEase ease = Object.FindObjectOfType<TestEase>();
            Boot.Run("tap TestEase.OnBack", "tap TestEase.OnNext", "tap TestEase.OnNext");
            Assert.Equal("easeOutQuad", ease.m_EaseNameText.text);

            // With the pointer over UI, the click is ignored and the tile stays at the origin.
            EventSystem.current.pointerOverGameObject = true;
            Boot.Run("clickat 360 200");
            Assert.Equal(Vector3.zero, ease.m_Tile.transform.position);
            EventSystem.current.pointerOverGameObject = false;
            Boot.Run("clickat 360 200");
            Vector3 start = ease.m_Tile.transform.position;
            // The first real click puts the tile below y -5 before the spline move starts, and
            // three seconds bring it within 0.01 of the target.
            Assert.True(start.y < -5, start.ToString());
            Boot.Run("wait 3");
            Assert.True((ease.m_Tile.transform.position - ease.m_Target.transform.position).magnitude < 0.01f);
        }

        [Fact]
        public void TestColorTintsTheSlotsRedAndSpaceReplaysTheExplosion()
        {
            Boot.Start("TestColor");
            TestColor test = Object.FindObjectOfType<TestColor>();
            // Every skeleton slot must be pure red with full alpha.
            Assert.All(test.GetComponent<SkeletonAnimation>().skeleton.slots, s => Assert.Equal((1f, 0f, 0f, 1f), (s.R, s.G, s.B, s.A)));

            Boot.Run("key Space");
            Assert.True(test.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("explosion1"));
        }

        [Fact]
        public void DropRuleReadsItsLinesOrFallsBackToTheDefault()
        {
            Engine.ResourcesRoot = Res;
            // Lines are CRLF-separated. With true, level 4's rule is read from this ev_ file.
            Write("level/ev_4_rule.txt", "RULE=EQUAL B O P\r\nSPAWNER=2\r\nRULE=W B 40 R 40 C 20\r\nBOARD=B O P G R\r\nFAIRY=3 5 10 15\r\n");
            DropRule rule = new DropRule();
            rule.LoadLevelRule(4, true);
            Assert.Equal(new[] { 0, 1, 2 }, rule.m_Rule.m_ID);
            // EQUAL over three tiles gives 33 each, and the last takes the remainder, so the three
            // sum to 100.
            Assert.Equal(new[] { 33, 33, 34 }, rule.m_Rule.m_Percentage);
            SpawnerRule spawner = rule.m_SpawnerRules.Single();
            Assert.Equal(2, spawner.m_SpawnerID);
            // B, R and C map to 0, 4 and 6, and the BOARD line maps B O P G R to 0 through 4.
            Assert.Equal(new[] { 0, 4, 6 }, spawner.m_Rule.m_ID);
            Assert.Equal(new[] { 40, 40, 20 }, spawner.m_Rule.m_Percentage);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, rule.m_BoardRule.m_ID);
            // FAIRY gives the maximum first and then the turns.
            Assert.Equal(3, rule.m_FairyRule.m_MaxFairy);
            Assert.Equal(new[] { 5, 10, 15 }, rule.m_FairyRule.m_Turn);

            DropRule none = new DropRule();
            // With false, no rule file written here is read, so the default applies: five 16s and
            // a 20 summing to 100, with no fairy rule.
            none.LoadLevelRule(4, false);
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, none.m_Rule.m_ID);
            Assert.Equal(new[] { 16, 16, 16, 16, 16, 20 }, none.m_Rule.m_Percentage);
            Assert.Null(none.m_FairyRule);
        }

        [Fact]
        public void RuleDrawsTheTileOfItsIdAndTheSpawnersOwnRule()
        {
            (TileType, int) Draw(string text)
            {
                TileType type = TileType.NONE;
                int color = -1;
                Rule.FromString(text).GetDropTile(ref type, ref color);
                return (type, color);
            }
            Assert.Equal((TileType.COLOR, 5), Draw("W Y 100"));
            Assert.Equal((TileType.CREAMCAKE_3, 0), Draw("W C 100"));
            Assert.Equal((TileType.CHOCOLATE_BALL, 0), Draw("W N 100"));

            // Spawner 0 has no rule of its own and falls back to EQUAL G, giving color 3, while
            // spawner 1 uses its own W R 100 rule, giving color 4.
            DropRule rule = new DropRule { m_Rule = Rule.FromString("EQUAL G") };
            rule.m_SpawnerRules.Add(new SpawnerRule { m_SpawnerID = 1, m_Rule = Rule.FromString("W R 100") });
            List<int> colors = new List<int>();
            foreach (int spawner in new[] { 0, 1 })
            {
                TileType type = TileType.NONE;
                int color = -1;
                rule.GetDropTileByRule(ref type, ref color, spawner, false);
                colors.Add(color);
            }
            Assert.Equal(new[] { 3, 4 }, colors);
        }
    }
}
