// ProgMap and ProgMapEvent1 as the Player builds them: the worlds with a button a level on the
// avatar's path, the bars and buttons over the map, and the map's panels.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Scenes
{
    public static class ProgMapBuilder
    {
        /// <summary>
        /// Level n goes into world (n - 1) / 15 + 1 at slot (n - 1) % 15, so level 16 opens world 2
        /// in slot 0 and level 30 fills its slot 14.
        /// </summary>
        const int LEVELS_PER_WORLD = 15;
        /// <summary>
        /// Worlds stack this far apart, and the top cloud sits one such step above the last world.
        /// Slot 14, the highest, is at y = 1 + 14 * 1.4 = 20.6, still below the next world.
        /// </summary>
        const float WORLD_HEIGHT = 21.52f;
        const float LEVEL_STEP = 1.4f;

        // Each level's mode, as the map scene keeps it from the level files.
        static readonly Dictionary<string, LevelTargetType> s_Modes = new Dictionary<string, LevelTargetType>();

        public static void Build()
        {
            BuildMap(false);
        }

        public static void BuildEvent()
        {
            BuildMap(true);
        }

        static void BuildMap(bool isEvent)
        {
            GameObject camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>();

            // The worlds follow the scroll panel (WorldMapRoot), 100 scroll units a world unit.
            Transform space = Obj("MapSpace").transform;
            space.localScale = new Vector3(0.01f, 0.01f, 1);
            GameObject rootObject = Obj("WorldMapRoot", space);
            rootObject.AddComponent<RectTransform>();
            WorldMapRoot root = rootObject.AddComponent<WorldMapRoot>();
            Transform worlds = Obj("WorldMap", rootObject).transform;
            // MapSpace's 0.01 and WorldMap's 100 cancel out, so the worlds are laid out at scale 1
            // while WorldMapRoot, between them, moves in units a hundredth as large.
            worlds.localScale = new Vector3(100, 100, 1);

            Spline spline = Add<Spline>("Path", worlds);
            GameObject template = LevelTemplate();
            int levels = isEvent ? GlobalConfig.EVENT_MAX_LEVEL : GlobalConfig.MAX_LEVEL;
            Transform world = null;
            // The event map makes one node past its last level, a plain Prize node with no
            // LevelButton; the main map makes exactly its levels.
            for (int n = 1; n <= levels + (isEvent ? 1 : 0); n++)
            {
                int j = (n - 1) % LEVELS_PER_WORLD;
                // world is null until n = 1 and is replaced each time a slot-0 level opens a new
                // world.
                if (j == 0)
                    world = World((n - 1) / LEVELS_PER_WORLD + 1, worlds, isEvent);
                GameObject node = n <= levels ? Object.Instantiate(template, world) : Obj("Prize", world);
                // Levels zigzag up their world: x = 2 sin(0.9 j) and y = 1 + 1.4 j, so slot 2 sits
                // at about (1.95, 3.8).
                node.transform.localPosition = new Vector3(2f * Mathf.Sin(j * 0.9f), 1f + j * LEVEL_STEP, 0);
                if (n > levels)
                    node.AddComponent<SplineNode>();
                else
                {
                    node.name = "Level" + n;
                    LevelButton button = node.GetComponent<LevelButton>();
                    button.m_LevelNumber = n;
                    button.m_IsEvent = isEvent;
                    // Main level 5 reads level file "5", and event level 5 reads "ev_5".
                    button.m_Type = Mode((isEvent ? "ev_" : "") + n);
                }
                // Nodes go onto the path in level order, so index n - 1 is level n and, on the
                // event map, index levels is the prize node used below.
                spline.splineNodesArray.Add(node.GetComponent<SplineNode>());
            }
            // world still holds the last world the loop made, so the cloud caps the top of the
            // map.
            Obj("Cloud", worlds).transform.localPosition = new Vector3(0, world.localPosition.y + WORLD_HEIGHT, 0);
            PlayerAvatar avatar = Add<PlayerAvatar>("PlayerAvatar", worlds);
            avatar.m_Spline = spline;
            avatar.m_Avatar = Add<SpriteRenderer>("Avatar", avatar.transform);

            Transform canvas = Add<Canvas>("Canvas").transform;
            UIProgMap map = canvas.gameObject.AddComponent<UIProgMap>();
            map.m_IsEventMode = isEvent;
            map.m_WorldMapTransform = worlds;
            map.m_SPLine = spline;
            map.m_PlayerAvatar = avatar;
            // The map's scroll view: a finger drags its Panel, which the worlds follow.
            ScrollRect scroll = Add<ScrollRect>("WorldMap", canvas);
            map.m_ScrollPanel = Add<RectTransform>("Panel", scroll.transform);
            scroll.content = map.m_ScrollPanel;
            root.m_PanelRect = map.m_ScrollPanel;

            map.m_UILivesBar = MapPanels.LivesBar(canvas, map.OnAddLives);
            MapPanels.CoinBar(canvas, map.ShowShop);
            Button("ButtonSetting", canvas, "Settings", map.OnSetting);
            Button("ButtonMessage", canvas, "Messages", map.OnMessage);
            map.m_NotifIcon = Add<Image>("Notif", Button("ButtonDailyQuest", canvas, "Quests", map.OnDailyQuest).transform);
            Button("ButtonAchievements", canvas, "Achievements", map.OnAchievements);
            Button("ButtonShop", canvas, "Shop", map.ShowShop);
            Button("ButtonFreeStuff", canvas, "Free stuff", map.OnFreeStuff);
            Button("ButtonSpin", canvas, "Spin", map.OnSpin);
            Button("ButtonDailyGift", canvas, "Daily gift", map.OnDailyGift);
            map.m_ButtonStarterPack = Button("ButtonStarterPack", canvas, "Starter pack", map.OnOpenStarterPack);
            MapPanels.CrossPromo(canvas);
            // The stress-test handler is bound to GameManager.Instance while the map builds, so
            // the GameManager must already exist.
            Button("ButtonStressTest", canvas, "Stress test", GameManager.Instance.StressTest);
            // The event map gets a way back to the main map, and the main map gets a way into the
            // event.
            if (isEvent)
                Button("ButtonBack", canvas, "Back to the map", map.OnBackToProgMap);
            else
                Button("ButtonEvent", canvas, "Event", map.OnEventButtonClick);

            // As in PlayScene, the shop, message box and invite panel are made once and shared by
            // each panel that takes them.
            UIPopup shop = MapPanels.Shop(canvas);
            UIMessageBox box = MapPanels.MessageBox(canvas);
            UIPanelAsk invite = MapPanels.Ask(canvas);
            map.m_OzPopup = MapPanels.Plain("PanelOz", canvas, "Out of lives");
            map.m_UIAskForLives = MapPanels.AskLives(canvas, shop, invite, box, map.m_OzPopup);
            map.m_UICredits = MapPanels.Plain("PanelCredits", canvas, "Credits");
            map.m_PanelSetting = MapPanels.Setting(canvas, map.m_UICredits).GetComponent<UIPopup>();
            UILevelInfo info = MapPanels.LevelInfo(canvas, shop, map.m_UIAskForLives.GetComponent<UIPopup>(), invite.GetComponent<UIPopup>());
            map.m_PanelLevelInfo = info.gameObject;
            map.m_PanelInvite = invite.gameObject;
            map.m_PanelShop = shop;
            map.m_PanelMessage = MapPanels.Message(canvas, box);
            map.m_PanelDailyQuest = MapPanels.DailyQuest(canvas);
            map.m_PanelAchievements = MapPanels.Achievements(canvas);
            map.m_PanelDailyGift = MapPanels.DailyGift(canvas);
            map.m_PanelFreeStuff = MapPanels.FreeStuff(canvas);
            map.m_UISpinner = MapPanels.Spinner(canvas, shop);
            map.m_PanelAskReview = MapPanels.AskReview(canvas);
            map.m_PanelStarterPack = MapPanels.StarterPack(canvas);
            map.m_PanelEventPopup = MapPanels.Plain("PanelEventPopup", canvas, "The event: help the Santa!");
            Button("Play", map.m_PanelEventPopup.transform, "Play", map.OnEventScene);
            map.m_Tutorial = MapPanels.Tutorial(canvas, info);
            // Only the event map has a prize: its popup, and an Animator added to the extra Prize
            // node at index levels.
            if (isEvent)
            {
                map.m_PrizePopup = MapPanels.Prize(canvas);
                map.m_PrizeBox = spline.splineNodesArray[levels].gameObject.AddComponent<Animator>();
            }
            Finish();
        }

        // A world: its background picture, its levels and the cloud that covers it while far.
        static Transform World(int number, Transform parent, bool isEvent)
        {
            Transform world = Obj("World" + number, parent).transform;
            // World 3, for example, starts at y = 2 * 21.52 = 43.04.
            world.localPosition = new Vector3(0, (number - 1) * WORLD_HEIGHT, 0);
            GameObject background = Obj("Background", world);
            background.AddComponent<SpriteRenderer>();
            MyImageLoader loader = background.AddComponent<MyImageLoader>();
            loader.m_Type = LoaderType.SPRITE;
            // Event worlds all load the same picture, while main worlds load a two-digit name:
            // map03 for world 3 and map12 for world 12.
            loader.m_Path = isEvent ? "eventMap" : "map" + (number < 10 ? "0" : "") + number;
            Add<SpriteRenderer>("Cloud", world);
            return world;
        }

        // A level's button on the map: mode sprite, number, the friends who reached it.
        static GameObject LevelTemplate()
        {
            // The template is built once and cloned for each level, so every copy carries the
            // LevelButton and SplineNode the loop reads. Its animator starts disabled, with an
            // idle loop, a spread-out state and a spread-off state that returns to idle. The four
            // friend avatars share one offset.
            GameObject go = Obj("Level");
            LevelButton button = go.AddComponent<LevelButton>();
            button.m_SpriteRenderer = go.AddComponent<SpriteRenderer>();
            go.AddComponent<SplineNode>();
            Animator animator = go.AddComponent<Animator>();
            animator.AddState("avatarMenuIdle", 1f, true);
            animator.AddState("avatarMenuSpreadOut", 1f);
            animator.AddState("avatarMenuSpreadOff", 1f, false, "avatarMenuIdle");
            animator.enabled = false;
            button.m_LevelText = Add<ChesireLabel>("Label", go);
            button.m_LevelText.m_ScoreText = Add<ScoreText>("Number", button.m_LevelText.transform);
            button.m_LevelText.m_ScoreText.m_Text = button.m_LevelText.m_ScoreText.gameObject.AddComponent<Text>();
            button.m_FriendAvatarList = new FriendAvatar[4];
            for (int i = 0; i < 4; i++)
            {
                button.m_FriendAvatarList[i] = MapPanels.Avatar("Friend" + i, go.transform, false, false);
                button.m_FriendAvatarList[i].transform.localPosition = new Vector3(0.8f, 0.8f, 0);
            }
            return Template(go);
        }

        static LevelTargetType Mode(string file)
        {
            // A missing level file counts as an ORDER level, and that default is cached too, so
            // the file is not looked up again during the run.
            if (!s_Modes.TryGetValue(file, out LevelTargetType mode))
            {
                TextAsset asset = Resources.Load<TextAsset>("level/" + file);
                s_Modes[file] = mode = asset != null ? LevelInfo.LoadFromJson(asset.text).m_LevelTarget.m_TargetType : LevelTargetType.ORDER;
            }
            return mode;
        }
    }
}
