// PlayScene as the Player builds it: the in-game UI (made first: UIIngame, the order box and the
// moves box register themselves before the level loads), the Board, then MissionManager with the
// five mode prefabs (its Start reads the level the Board's Start loaded).
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Player.SceneKit;
using static Player.Scenes.BoardPrefabs;
using static Player.Scenes.MapPanels;

namespace Player.Scenes
{
    public static class PlaySceneBuilder
    {
        // Straight into a level from the boot objects (a small boot scene), as FirstScene.OnPlay
        // goes into level 1.
        public static void Enter(int level, bool isEvent = false)
        {
            // Enter works in two scene loads, each followed by Engine.Step: the Boot scene's
            // builder builds the persistent objects and finishes, and PlayScene loads only after
            // the level, the event flag and the preboost choices are written to
            // Refrigerator.Instance, so the play scene built next starts with them in place.
            Engine.RegisterScene("Boot", () =>
            {
                FirstSceneBuilder.BuildPersistent();
                Finish();
            });
            SceneManager.LoadScene("Boot");
            Engine.Step();
            Refrigerator.Instance.LevelToPlay = level;
            Refrigerator.Instance.IsEvent = isEvent;
            // All three preboost choices are cleared, so a preboost picked before this call does
            // not carry into the level.
            for (int i = 0; i < 3; i++)
                Refrigerator.Instance.PreboostSelect[i] = false;
            SceneManager.LoadScene("PlayScene");
            Engine.Step();
        }

        /// <summary>
        /// Every reference is wired by hand: each component is created and its fields filled right
        /// after. Panels that several owners use are made once and passed on, so one object serves
        /// every caller. Finish comes only at the end, once every field is set.
        /// </summary>
        public static void Build()
        {
            GameObject camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            // Wide enough for a board of 9 cells of Board.m_CellSize on a 720x1280 screen.
            camera.AddComponent<Camera>().orthographicSize = 10f;

            Transform canvas = Add<Canvas>("Canvas").transform;
            UIIngame ui = canvas.gameObject.AddComponent<UIIngame>();

            // The order box holds two layouts: MultiOrder with three slots, Slot0 to Slot2, and
            // SingleOrder, which starts inactive, with one BigSlot. The UIOrder template comes
            // from OrderPrefab.
            UIOrderBox box = Add<UIOrderBox>("OrderBox", canvas);
            box.m_MultiOrder = Obj("MultiOrder", box.transform);
            box.m_SingleOrder = Obj("SingleOrder", box.transform, false);
            box.m_OrderSlot = new RectTransform[3];
            for (int i = 0; i < 3; i++)
                box.m_OrderSlot[i] = Add<RectTransform>("Slot" + i, box.m_MultiOrder);
            box.m_BigSlot = Add<RectTransform>("BigSlot", box.m_SingleOrder);
            box.m_UIOrderPrefab = OrderPrefab();

            MovesBox moves = Add<MovesBox>("MovesBox", canvas);
            moves.m_MoveText = Label("MoveText", moves.transform);

            // The score bar's three stars and their effects start inactive, named Star0 to Star2
            // and StarEffect0 to StarEffect2 by Objs. The score's Text sits on the same object as
            // its UIScoreText.
            UIScoreBar bar = Add<UIScoreBar>("ScoreBar", canvas);
            bar.m_StarRot = new float[] { 0f, 0.33f, 0.66f, 1f };
            bar.m_MidImage = Add<Image>("MidImage", bar.transform);
            bar.m_StarList = Objs("Star", bar.transform, 3, false);
            bar.m_StarEffect = Objs("StarEffect", bar.transform, 3, false);
            bar.m_ScoreText = Add<UIScoreText>("Score", bar.transform);
            bar.m_ScoreText.gameObject.AddComponent<Text>();

            // The boosters are named Booster1 to Booster4. The array is indexed from 0, but each
            // button passes its one-based number, so m_Boosters[0] calls OnBoosterSelect with 1
            // and m_Boosters[3] with 4.
            ui.m_Boosters = new UIBooster[4];
            for (int i = 0; i < 4; i++)
            {
                UIBooster b = Button("Booster" + (i + 1), canvas, null, ui.OnBoosterSelect, i + 1).gameObject.AddComponent<UIBooster>();
                Anim(b.gameObject, "btnBoostIdle", "btnBoostSelfi");
                Transform image = Obj("Image1", b.transform).transform;
                Label("Text", image);
                Label("TextPlus", image, "+");
                ui.m_Boosters[i] = b;
            }
            Button("ButtonSetting", canvas, "Settings", ui.OnSetting);
            GameObject description = Obj("LevelDescription", canvas, false);
            ui.m_LevelDescriptionText = Label("Text", description.transform);
            // One shop popup serves the in-game UI, ask-for-lives, level info, the booster
            // purchase and the continue popup. The invite panel and message box are likewise made
            // once and handed to each panel that takes them.
            UIPopup shop = MapPanels.Shop(canvas);
            ui.m_UIShopPopup = shop;
            ui.m_MessageBox = MapPanels.MessageBox(canvas);
            UIPanelAsk invite = MapPanels.Ask(canvas);
            UIAskForLives askLives = MapPanels.AskLives(canvas, shop, invite, ui.m_MessageBox, MapPanels.Plain("PanelOz", canvas, "Out of lives"));
            ui.m_UIPanelSetting = MapPanels.Setting(canvas, MapPanels.Plain("Credits", canvas, "Credits"), true).GetComponent<UIPopup>();
            // Level info comes after ask-for-lives because it takes that panel's UIPopup, and the
            // tutorial comes after level info because it takes the info panel.
            UILevelInfo info = MapPanels.LevelInfo(canvas, shop, askLives.GetComponent<UIPopup>(), invite.GetComponent<UIPopup>());
            ui.m_UILevelInfo = info.GetComponent<UIPopup>();
            ui.m_Tutorial = Tutorial(canvas, info);
            // The buy-booster popup carries its own UIPanelBooster on the popup object. Its Buy
            // button's text is styled, and closing it plays the panel's close sound.
            ui.m_UIBuyBooster = Popup("UIBuyBooster", canvas);
            UIPanelBooster buy = ui.m_UIBuyBooster.gameObject.AddComponent<UIPanelBooster>();
            buy.m_BuyText = Style("BuyText", Button("Buy", buy.transform, null, buy.OnBuy).transform);
            buy.m_BoostDescription = Label("Description", buy.transform);
            buy.m_CurrentCoinText = Label("Coin", buy.transform);
            buy.m_BoostImage = Add<Image>("BoostImage", buy.transform);
            buy.m_ShopPopup = shop;
            buy.m_UILevelInfo = info;
            buy.m_FlyCoin = FlyCoin(buy.transform);
            Button("AddCoin", buy.transform, "+", buy.OnAddCoin);
            MapPanels.Close(ui.m_UIBuyBooster, buy.PlayCloseSound);

            // The continue popup has two button groups: WithAds offers Continue, Watch and No,
            // while NoAds offers only Continue and No. Continue goes to UIContinue.OnYes in both
            // groups, but Watch and No go to UIIngame rather than to the popup.
            ui.m_UIRebuy = Popup("UIContinue", canvas);
            UIContinue cont = ui.m_UIRebuy.gameObject.AddComponent<UIContinue>();
            cont.m_WithAds = Obj("WithAds", cont.transform);
            Button("ButtonYes", cont.m_WithAds.transform, "Continue", cont.OnYes);
            Button("ButtonWatch", cont.m_WithAds.transform, "Watch", ui.OnWatchToContinue);
            Button("ButtonNo", cont.m_WithAds.transform, "No", ui.OnDontRebuy);
            cont.m_NoAds = Obj("NoAds", cont.transform);
            Button("ButtonYes", cont.m_NoAds.transform, "Continue", cont.OnYes);
            Button("ButtonNo", cont.m_NoAds.transform, "No", ui.OnDontRebuy);
            cont.m_FlyCoin = FlyCoin(cont.transform);
            cont.m_UIShopPopup = shop;

            // The result panel keeps its outcome buttons in two inactive groups: Win holds Next,
            // and Lose holds Replay, Home and the watch-for-boost button. The share and invite
            // buttons sit outside both groups.
            UIPopup result = Popup("UIPanelResult", canvas);
            UIPanelResult panel = result.gameObject.AddComponent<UIPanelResult>();
            panel.m_LevelText = Style("LevelText", panel.transform);
            panel.m_ScoreText = Label("ScoreText", panel.transform);
            panel.m_BestScoreText = Label("BestScoreText", panel.transform);
            panel.m_WinObject = Obj("Win", panel.transform, false);
            Button("ButtonNext", panel.m_WinObject.transform, "Next", panel.OnNext);
            panel.m_LoseObject = Obj("Lose", panel.transform, false);
            Style("StyleText", Button("ButtonReplay", panel.m_LoseObject.transform, "Replay", panel.OnReplay).transform);
            Button("ButtonHome", panel.m_LoseObject.transform, "Home", panel.OnHome);
            Button("ButtonWatchPreboost", panel.m_LoseObject.transform, "Watch for a boost", panel.OnWatchPreboost);
            panel.m_ModeImage = Add<Image>("ModeImage", panel.transform);
            // Five life slots, LiveSlot0 to LiveSlot4, start inactive. Each has Idle and LiveBreak
            // animation states and LiveImage and LiveBreak children.
            panel.m_LivesSlot = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                GameObject slot = Obj("LiveSlot" + i, panel.transform, false);
                Anim(slot, "Idle", "LiveBreak");
                Obj("LiveImage", slot);
                Obj("LiveBreak", slot);
                panel.m_LivesSlot[i] = slot;
            }
            panel.m_UnlimitedLifeImage = Obj("UnlimitedLife", panel.transform, false);
            panel.m_FacebookText = Style("FacebookText", panel.transform);
            panel.m_MiniMap = Add<Image>("MiniMap", panel.transform);
            panel.m_StarBar = StarBar(panel.transform);
            panel.m_LostLiveText = Label("LostLiveText", panel.transform);
            panel.m_InvitePopup = invite.GetComponent<UIPopup>();
            Button("ButtonFacebook", panel.transform, "Share", panel.OnFacebook);
            Button("ButtonInvite", panel.transform, "Invite", panel.OnInviteFriend);

            // The board comes after the whole UI, so the order box and moves box exist before it
            // is built.
            Board board = BoardPrefabs.Build();
            // The hidden cheat: ten taps pass the level.
            Button("Cheat", canvas, "", board.OnCheatClick);

            // MissionManager is made last and receives objects built above: the score bar, the
            // result panel's GameObject as the end-game popup, a CheshireMode child and the five
            // mode templates.
            MissionManager mission = Add<MissionManager>("MissionManager");
            mission.m_TextMoves = Style("TextMoves", mission.transform);
            mission.m_TextOrderLeft = Style("TextOrderLeft", mission.transform);
            mission.m_ScoreBar = bar;
            mission.m_EndGamePopup = result.gameObject;
            mission.m_CheshireMode = CheshireMode(mission.transform);
            mission.m_GameModePrefab = ModePrefabs();
            Finish();
        }

        /// <summary>
        /// Objs appends each index to the name and passes active on to Obj. For example,
        /// Objs("Star", t, 3, false) makes inactive Star0, Star1 and Star2 under t, and a count of
        /// 0 returns an empty array.
        /// </summary>
        static GameObject[] Objs(string name, Transform parent, int count, bool active)
        {
            GameObject[] list = new GameObject[count];
            for (int i = 0; i < count; i++)
                list[i] = Obj(name + i, parent, active);
            return list;
        }

        static FlyCoin FlyCoin(Transform parent)
        {
            FlyCoin f = Add<FlyCoin>("FlyCoin", parent, false);
            f.m_TextCoin = Style("TextCoin", f.transform);
            return f;
        }

        // The map's tutorial (start boosts, 111-113) with the in-level steps: what each says, and
        // its button, UITutorial.OnEnd<step>.
        static UITutorial Tutorial(Transform canvas, UILevelInfo info)
        {
            UITutorial t = MapPanels.Tutorial(canvas, info);
            (string step, string text, System.Action next)[] steps = {
                ("11", "Swap two candies to make a line of three.", t.OnEnd11),
                ("12", "Lines of the ordered candies fill the orders.", t.OnEnd12),
                ("13", "Look: these two make a line.", t.OnEnd13),
                ("14", "Swap them!", t.OnEnd14),
                ("21", "Swap these two to make a line.", t.OnEnd21),
                ("211", "Well done!", t.OnEnd211),
                ("31", "Four in a line make a striped candy.", t.OnEnd31),
                ("32", "A striped candy clears its whole row or column.", t.OnEnd32),
                ("41", "Plan your moves.", t.OnEnd41),
                ("42", "First swap these two.", t.OnEnd42),
                ("43", "Now swap these two.", t.OnEnd43),
                ("71", "Boosters are unlocked!", t.OnEnd71),
                ("72", "A booster works without a move.", t.OnEnd72),
                ("73", "Pick the hammer.", t.OnEnd73),
                ("74", "Tap a candy to smash it.", t.OnEnd74),
                ("75", "Buy more boosters with coins.", t.OnEnd75),
                ("Event1", "Welcome to the event!", t.OnEndEvent1),
                ("Event2", "Event levels have their own map.", t.OnEndEvent2),
                ("Event3", "Beat them all for a prize!", t.OnEndEvent3) };
            // Each of the 19 steps becomes an inactive child named by its step id, holding the
            // text and an OK button wired to the handler from the same tuple, so a step's id, text
            // and handler stay together.
            foreach ((string step, string text, System.Action next) in steps)
            {
                GameObject go = Obj(step, t.transform, false);
                Label("Text", go.transform, text);
                Button("OK", go.transform, "OK", next);
            }
            return t;
        }

        static UIStarBar StarBar(Transform parent)
        {
            // Unlike the score bar's stars, these three start active; only their effects start
            // inactive.
            UIStarBar s = Add<UIStarBar>("StarBar", parent);
            s.m_Stars = Objs("Star", s.transform, 3, true);
            s.m_StarsEffect = Objs("StarEffect", s.transform, 3, false);
            return s;
        }

        static GameObject OrderPrefab()
        {
            // The order template has no parent and gets its RectTransform before the UIOrder
            // component. It has an Idle state, an image, a number, and an inactive tick and star
            // effect, and it goes through Template before it is returned.
            GameObject go = Obj("UIOrder", (Transform)null);
            go.AddComponent<RectTransform>();
            UIOrder order = go.AddComponent<UIOrder>();
            Anim(go, "Idle");
            order.m_OrderImage = Add<Image>("Image", go);
            order.m_NumberText = Label("Number", go.transform);
            order.m_TickIcon = Obj("Tick", go, false);
            order.m_StarEffectObject = Obj("StarEffect", go, false);
            order.m_SpriteID = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 100, 101, 102, 103 };
            return Template(go);
        }

        /// <summary>
        /// Each guest animator gets idle and sleepy states plus Finish and Ended from Finishing.
        /// The MeshRenderer sits on the same object as the Guest component.
        /// </summary>
        static Guest Guest(string name, Transform parent)
        {
            GameObject go = Obj(name, parent);
            Finishing(Anim(go, "idle", "sleepy"));
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<Guest>();
        }

        // The "Finish" trigger plays "Finish", then "Ended" (Guest and Cheshire wait for it).
        static Animator Finishing(Animator a)
        {
            a.AddState("Finish", -1, false, "Ended");
            a.AddState("Ended", -1, true);
            a.AddTransition("Finish", "Finish");
            return a;
        }

        // m_GameModePrefab: 0 orders, 1 ice cream, 2 cookie, 3 boss, 4 chicken run.
        static GameObject[] ModePrefabs()
        {
            // Girl and Cat guests are built the same way for the guest, fish and cookie modes.
            // Each mode root is parentless and becomes a template at the end.
            GameObject guest = Obj("GuestMode", (Transform)null);
            GuestMode gm = guest.AddComponent<GuestMode>();
            gm.m_Girl = Guest("Girl", guest.transform);
            gm.m_Cat = Guest("Cat", guest.transform);

            GameObject fish = Obj("FishMode", (Transform)null);
            FishMode fm = fish.AddComponent<FishMode>();
            fm.m_Girl = Guest("Girl", fish.transform);
            fm.m_Cat = Guest("Cat", fish.transform);
            fm.m_FlamingoList = new Flamingo[3];
            // Three flamingos, Flamingo0 to Flamingo2, are built; each one's m_ID equals its index
            // in m_FlamingoList.
            for (int i = 0; i < 3; i++)
            {
                Flamingo f = Add<Flamingo>("Flamingo" + i, fish);
                f.m_ID = i;
                f.m_Animator = Anim(f.gameObject, "idle");
                f.gameObject.AddComponent<SkeletonAnimator>();
                f.m_Renderer = f.gameObject.AddComponent<MeshRenderer>();
                Add<SpriteRenderer>("Image", f.transform);
                fm.m_FlamingoList[i] = f;
            }

            GameObject cookie = Obj("CookieMode", (Transform)null);
            CookieMode cm = cookie.AddComponent<CookieMode>();
            cm.m_Girl = Guest("Girl", cookie.transform);
            cm.m_Cat = Guest("Cat", cookie.transform);

            GameObject boss = Obj("BossMode", (Transform)null);
            BossMode bm = boss.AddComponent<BossMode>();
            // The queen has a body animator, a separate Hand child with its own animator, and a
            // Girl object. The fairy target is a plain child of the mode root.
            bm.m_Queen = Add<Queen>("Queen", boss);
            bm.m_Queen.m_Animator = Anim(bm.m_Queen.gameObject, "idle");
            bm.m_Queen.m_HandAnimator = Anim(Obj("Hand", bm.m_Queen.gameObject), "idle");
            bm.m_Queen.m_Girl = Obj("Girl", bm.m_Queen.gameObject);
            bm.m_FairyFlyTarget = Obj("FairyTarget", boss).transform;

            GameObject chicken = Obj("ChickenMode", (Transform)null);
            ChickenMode chm = chicken.AddComponent<ChickenMode>();
            chm.m_Chicken = Anim(Obj("Chicken", chicken), "idle");
            chm.m_OrderAnimator = Anim(Obj("Order", chicken), "idle");

            // The array order gives each mode its index in m_GameModePrefab, as listed above this
            // method; reordering these entries changes which mode each index builds.
            return new[] { Template(guest), Template(fish), Template(cookie), Template(boss), Template(chicken) };
        }

        static CheshireMode CheshireMode(Transform parent)
        {
            // CheshireMode is built under MissionManager rather than as a template. Its order
            // keeps three parallel arrays of four, so OrderImage i, Anim i and Anim1 i share index
            // i.
            CheshireMode cm = Add<CheshireMode>("CheshireMode", parent, false);
            CheshireOrder order = Add<CheshireOrder>("Order", cm.transform);
            Anim(order.gameObject, "idle");
            order.m_OrderImage = new Image[4];
            order.m_Animator = new Animator[4];
            order.m_Animator1 = new Animator[4];
            for (int i = 0; i < 4; i++)
            {
                order.m_OrderImage[i] = Add<Image>("OrderImage" + i, order.transform);
                order.m_Animator[i] = Anim(Obj("Anim" + i, order.gameObject), "idle");
                order.m_Animator1[i] = Anim(Obj("Anim1" + i, order.gameObject), "idle");
            }
            order.m_QuantityAnimator = Anim(Label("Quantity", order.transform).gameObject, "idle");
            cm.m_Order = order;
            cm.m_OrdersTaget = Obj("OrdersTarget", cm.transform).transform;
            cm.m_Cheshire = Add<Cheshire>("Cheshire", cm.transform);
            // The Cheshire animator lives on a Body child with the Finish and Ended states, and
            // the MeshRenderer goes on that same Body object.
            cm.m_Cheshire.m_Animator = Finishing(Anim(Obj("Body", cm.m_Cheshire.gameObject), "idle"));
            cm.m_Cheshire.m_Animator.gameObject.AddComponent<MeshRenderer>();
            cm.m_Dishes = Obj("Dishes", cm.transform);
            return cm;
        }
    }
}
