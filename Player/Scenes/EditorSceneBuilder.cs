// The level editor scene ("LevelEditor", opened with --scene LevelEditor): the Board in editor
// mode with LevelEditor on it, the UIEditor with its mission page, a button for each tool, and
// UIAnalysis reading the analytics CSV at Resources/analytics.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Scenes
{
    public static class EditorSceneBuilder
    {
        /// <summary>
        /// The order matters: the persistent objects and the camera come first, then the Board with
        /// LevelEditor and the canvas with UIEditor, and only after both exist are their references
        /// and button handlers wired, since every listener below points at one of them.
        /// </summary>
        public static void Build()
        {
            // Opened straight from the Player: the game's persistent objects come with it.
            if (GameManager.Instance == null)
                FirstSceneBuilder.BuildPersistent();
            TestScenesBuilder.MainCamera();

            Transform canvas = Add<Canvas>("Canvas").transform;
            UIEditor ui = canvas.gameObject.AddComponent<UIEditor>();
            // LevelEditor is added to the Board's own GameObject, so it sits on the same object as
            // the Board it edits.
            Board board = BoardPrefabs.Build(true);
            LevelEditor editor = board.gameObject.AddComponent<LevelEditor>();
            // The editor and its UI each hold a reference to the other; the two assignments are
            // needed together.
            editor.m_UIEditor = ui;
            ui.m_LevelEditor = editor;
            editor.m_LevelText = Label("LevelText", canvas);
            editor.m_PrefixTextInput = Add<InputField>("Prefix", canvas);
            ui.m_LevelInput = Add<InputField>("LevelInput", canvas);

            // The mission page: type, order rows, counts, moves and stars.
            ui.m_MissionPage = Obj("MissionPage", canvas, false);
            Transform page = ui.m_MissionPage.transform;
            // The Dropdown's value is the index into this list (ORDER is 0, CHICKEN_RUN is 4), so
            // reordering these strings changes what each stored index means.
            ui.m_MissionTypeSelect = Choice("MissionType", page, "ORDER", "COOKIE", "ICE_CREAM", "BOSS", "CHICKEN_RUN");
            // The listener drops the new index v and calls the handler with no argument.
            ui.m_MissionTypeSelect.onValueChanged.AddListener(v => ui.OnMissionTypeChanged());
            // The order types are an 11-entry list: 0 is "none", 1 to 6 are "colour 0" to "colour
            // 5", and 7 to 10 are the four named kinds.
            List<string> orders = new List<string> { "none" };
            for (int i = 0; i < 10; i++)
                orders.Add(i < 6 ? "colour " + i : new[] { "chocolate", "cream cake", "green jelly", "gift box" }[i - 6]);
            // Four order rows, each told its own index and given the same 11 options.
            ui.m_OrderList = new UIEditorOrder[4];
            for (int i = 0; i < ui.m_OrderList.Length; i++)
            {
                UIEditorOrder row = Add<UIEditorOrder>("Order" + i, page);
                row.index = i;
                row.m_UIEditor = ui;
                row.m_CaptionText = Label("Caption", row.transform);
                row.m_DropDown = Choice("Type", row.transform, orders.ToArray());
                // The dropdown passes its new int index to the row's OnValueChanged.
                row.m_DropDown.onValueChanged.AddListener(row.OnValueChanged);
                row.m_InputField = Add<InputField>("Quantity", row.transform);
                // Ending an edit of the quantity calls the same handler with a fixed 0, not with
                // the dropdown's current index.
                row.m_InputField.onEndEdit.AddListener(s => row.OnValueChanged(0));
                ui.m_OrderList[i] = row;
            }
            ui.m_IceCreamInput = Field("IceCream", page, ui.UpdateIceCreamNeeded);
            ui.m_CookieInput = Field("Cookie", page, ui.UpdateCookieNeeded);
            ui.m_FairyInput = Field("Fairy", page, ui.UpdateFairyNeeded);
            ui.m_MovesInput = Field("Moves", page, ui.UpdateLevelMoves);
            // The three star fields share one handler, so editing any of them runs the same
            // UpdateLevelStars.
            ui.m_Star1Input = Field("Star1", page, ui.UpdateLevelStars);
            ui.m_Star2Input = Field("Star2", page, ui.UpdateLevelStars);
            ui.m_Star3Input = Field("Star3", page, ui.UpdateLevelStars);
            Button("Back", page, "Back", ui.OnBackFromMission);

            // The tools, one button each (pictures: no caption).
            Transform tools = Obj("Tools", canvas).transform;
            // One button for each CellType value, named "Cell" plus the value's name, with the
            // value passed as an int; adding an enum member adds a button.
            foreach (CellType t in Enum.GetValues(typeof(CellType)))
                Button("Cell" + t, tools, "", editor.OnCellSelcted, (int)t);
            foreach (TileType t in Enum.GetValues(typeof(TileType)))
                Button("Tile" + t, tools, "", editor.OnTileSelected, (int)t);
            // For each of six colours, 0 to 5, five buttons are made, 30 in all, named by kind and
            // colour index.
            for (int c = 0; c < 6; c++)
            {
                Button("Color" + c, tools, "", editor.OnColorTileSelected, c);
                Button("Vertical" + c, tools, "", editor.OnVerticalTileSelected, c);
                Button("Horizontal" + c, tools, "", editor.OnHorizonalTileSelected, c);
                Button("Wrapped" + c, tools, "", editor.OnWrappedTileSelected, c);
                Button("CandyBag" + c, tools, "", editor.OnCandyBagSelected, c);
            }
            // The wire lock goes through the upper-tile handler with the UpperTileType value as an
            // int.
            Button("WireLock", tools, "", editor.OnUpperTileSelected, (int)UpperTileType.WIRE_LOCK);
            // These buttons are named after each delegate's method name (e.g.
            // "OnCheshireSelected"), so renaming a handler renames its button.
            foreach (Action a in new Action[] { editor.OnCheshireSelected, editor.GiftBoxSelected, editor.OnSelectAddWayIn, editor.OnSelectAddWayOut,
                editor.OnSelectAddSpawner, editor.OnSelectAddBoost1, editor.OnSelectAddBoost2, editor.OnSelectAddBoost3,
                editor.OnSelectAddConvayor, editor.OnSelectAddFish, editor.OnSelectAddSaveZone })
                Button(a.Method.Name, tools, "", a);

            Transform bar = Obj("Level", canvas).transform;
            Button("Back", bar, "<", editor.OnBack);
            Button("Next", bar, ">", editor.OnNext);
            Button("Select", bar, "Go", ui.OnLevelSelect);
            Button("Mission", bar, "Mission", ui.OnMission);
            Button("Save", bar, "Save", editor.OnSave);
            Button("Play", bar, "Play", editor.OnPlay);
            Button("PlayTest", bar, "Playtest", editor.OnPlayTest);
            Button("FixScore", bar, "Fix score", ui.FixScore);
            UIAnalysis analysis = Add<UIAnalysis>("Analysis", canvas);
            // Resources.Load returns null when no TextAsset named "analytics" exists in a
            // Resources folder, leaving csvFile null.
            analysis.csvFile = Resources.Load<TextAsset>("analytics");
            // The Analysis button is a child of the UIAnalysis object rather than of the level
            // bar.
            Button("Analysis", analysis.transform, "Analysis", analysis.OnAnalysis);
            Finish();
        }

        /// <summary>
        /// Options are appended in the given order, so each option's position is the index the
        /// Dropdown reports.
        /// </summary>
        static Dropdown Choice(string name, Transform parent, params string[] options)
        {
            Dropdown d = Add<Dropdown>(name, parent);
            d.AddOptions(new List<string>(options));
            return d;
        }

        /// <summary>
        /// The typed string from onEndEdit is discarded; the handler is called with no argument
        /// when editing ends.
        /// </summary>
        static InputField Field(string name, Transform parent, Action onChanged)
        {
            InputField f = Add<InputField>(name, parent);
            f.onEndEdit.AddListener(s => onChanged());
            return f;
        }
    }
}
