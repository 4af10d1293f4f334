// The map's panels as the Player builds them, one method a panel: each popup with the objects its
// script uses (blank art). Shared by ProgMap and ProgMapEvent1; other scenes may show the same ones.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Scenes
{
    public static class MapPanels
    {
        // A closed popup: its Animator leaves "PanelDisappear" on the trigger "Hide", so Hide ends.
        public static UIPopup Popup(string name, Transform parent, string title = null)
        {
            // Popups start inactive, so every panel built here is closed until shown.
            GameObject go = Obj(name, parent, false);
            // The popup gets a RectTransform so it lays out as UI under the canvas.
            go.AddComponent<RectTransform>();
            Animator a = go.AddComponent<Animator>();
            // PanelAppear is given PanelIdle as its follow-up state; PanelDisappear, reached on
            // "Hide", has no follow-up.
            a.AddState("PanelAppear", 0.3f, false, "PanelIdle");
            a.AddState("PanelIdle", 1f, true);
            a.AddState("PanelDisappear", 0.3f);
            a.AddTransition("Hide", "PanelDisappear");
            // With a null title no Title label is made; MessageBox, Ask and LevelInfo pass null.
            if (title != null)
                Label("Title", go.transform, title);
            // UIPopup is added last, after the Animator and title exist on the object.
            return go.AddComponent<UIPopup>();
        }

        /// <summary>
        /// The text is kept both in StyleText.m_Text and in a child label named "TextContent"; it
        /// defaults to empty.
        /// </summary>
        public static StyleText Style(string name, Transform parent, string text = "")
        {
            StyleText s = Add<StyleText>(name, parent);
            s.m_Text = text;
            Label("TextContent", s.transform, text);
            return s;
        }

        // A popup that only closes (credits, the out-of-lives offer).
        public static UIPopup Plain(string name, Transform parent, string title)
        {
            UIPopup p = Popup(name, parent, title);
            Button("Close", p.transform, "Close", p.Hide);
            return p;
        }

        /// <summary>
        /// The panel's script T goes on the popup's own GameObject, so
        /// GetComponent&lt;UIPopup&gt;() on it finds the popup, as AskLives relies on.
        /// </summary>
        static T Panel<T>(string name, Transform parent, string title, out UIPopup popup) where T : Component
        {
            popup = Popup(name, parent, title);
            return popup.gameObject.AddComponent<T>();
        }

        // A Close button as a scene file wires it: two calls, the panel's close sound, then UIPopup.Hide.
        public static void Close(UIPopup popup, Action closeSound)
        {
            // Button registers the close sound first and Hide is added after it, so on a click the
            // sound is called before the popup hides.
            Button("Close", popup.transform, "Close", closeSound).onClick.AddListener(popup.Hide);
        }

        static void Buttons(Transform parent, params (string name, Action onClick)[] buttons)
        {
            // Each button's caption is its name.
            foreach ((string name, Action onClick) in buttons)
                Button(name, parent, name, onClick);
        }

        /// <summary>
        /// With image true the avatar is a UI Image for a canvas, otherwise a SpriteRenderer;
        /// either way it gets a "Frame" SpriteRenderer child.
        /// </summary>
        public static FriendAvatar Avatar(string name, Transform parent, bool image, bool active = true)
        {
            GameObject go = Obj(name, parent, active);
            if (image)
                go.AddComponent<Image>();
            else
                go.AddComponent<SpriteRenderer>();
            Add<SpriteRenderer>("Frame", go);
            return go.AddComponent<FriendAvatar>();
        }

        static FlyCoin FlyCoin(Transform parent)
        {
            // The flying coin starts inactive, with its coin text as a StyleText child.
            FlyCoin f = Add<FlyCoin>("FlyCoin", parent, false);
            f.m_TextCoin = Style("TextCoin", f.transform);
            return f;
        }

        // A row prefab for a list: RectTransform, the row's script, its texts.
        static GameObject Row<T>(string name, Action<T, Transform> fill) where T : Component
        {
            // The row is made with no parent; fill gets the new component and its transform so the
            // caller adds the row's children before Template is called on it.
            GameObject go = Obj(name);
            go.AddComponent<RectTransform>();
            fill(go.AddComponent<T>(), go.transform);
            return Template(go);
        }

        public static UILivesBar LivesBar(Transform parent, Action onAdd)
        {
            UILivesBar bar = Add<UILivesBar>("LivesBar", parent);
            bar.m_UITextLives = Label("Lives", bar.transform);
            bar.m_UITextTimer = Label("Timer", bar.transform);
            // The unlimited-life marker starts hidden.
            bar.m_UnlimitedLife = Obj("UnlimitedLife", bar.transform, false);
            bar.m_ButtonAdd = Button("ButtonAdd", bar.transform, "+", onAdd);
            return bar;
        }

        public static UICoinBar CoinBar(Transform parent, Action onAdd)
        {
            UICoinBar bar = Add<UICoinBar>("CoinBar", parent);
            bar.m_CoinText = Label("Coin", bar.transform);
            // Unlike LivesBar, the coin bar's + button is not kept in a field.
            Button("ButtonAdd", bar.transform, "+", onAdd);
            return bar;
        }

        public static UIMessageBox MessageBox(Transform parent)
        {
            UIMessageBox box = Panel<UIMessageBox>("MessageBox", parent, null, out UIPopup p);
            box.m_MessageText = Label("Message", p.transform);
            // OK calls the UIMessageBox's own Hide, not UIPopup.Hide.
            Button("OK", p.transform, "OK", box.Hide);
            return box;
        }

        public static UIPopup Shop(Transform parent)
        {
            UIShop shop = Panel<UIShop>("PanelShop", parent, "Shop", out UIPopup p);
            // The remove-ads note starts inactive.
            shop.m_RemoveAdsGameObject = Label("RemoveAds", p.transform, "Any pack removes the ads", false).gameObject;
            // The five purchase handlers and m_PriceTexts are index-aligned: e.g. i = 3 makes
            // button "Pack4" calling OnBuyPopularPack, with its price label stored at
            // m_PriceTexts[3].
            Action[] buy = { shop.OnBuyPack1, shop.OnBuyPack2, shop.OnBuyPack3, shop.OnBuyPopularPack, shop.OnBuyBestValuePack };
            shop.m_PriceTexts = new Text[buy.Length];
            for (int i = 0; i < buy.Length; i++)
                shop.m_PriceTexts[i] = Label("Price", Button("Pack" + (i + 1), p.transform, "Pack " + (i + 1), buy[i]).transform);
            Close(p, shop.PlayCloseSound);
            return p;
        }

        // Asking friends for lives and inviting friends (one panel, two tabs).
        public static UIPanelAsk Ask(Transform parent)
        {
            UIPanelAsk ask = Panel<UIPanelAsk>("PanelInvite", parent, null, out UIPopup p);
            ask.m_Title = Style("Title", p.transform);
            // The whole row is a Button whose click goes to the selector's OnClick.
            ask.m_FriendPrefab = Row<UIFriendSelector>("FriendSelector", (s, t) =>
            {
                t.gameObject.AddComponent<Button>().onClick.AddListener(s.OnClick);
                s.m_FriendAvatar = Avatar("Avatar", t, true);
                s.m_NameText = Label("Name", t);
                s.m_Icon = Add<Image>("Icon", t);
            });
            // The two tab panels each get their own "Root" for friend rows, and both start active.
            ask.m_PanelIngame = Obj("Ingame", p.transform);
            ask.m_IngameRoot = Add<RectTransform>("Root", ask.m_PanelIngame);
            ask.m_PanelInviteAble = Obj("InviteAble", p.transform);
            ask.m_InviteAbleRoot = Add<RectTransform>("Root", ask.m_PanelInviteAble);
            ask.m_CheckIngame = Add<Image>("CheckIngame", p.transform);
            ask.m_CheckInviteAble = Add<Image>("CheckInviteAble", p.transform);
            Buttons(p.transform, ("IngameFriends", ask.OnIngameFriends), ("AllFriends", ask.OnAllFriends));
            Close(p, ask.PlayCloseSound);
            // The Ask button has no caption of its own; its text comes from the StyleText child
            // kept in m_ButtonText.
            ask.m_ButtonText = Style("ButtonText", Button("Ask", p.transform, null, ask.OnAsk).transform);
            return ask;
        }

        /// <summary>
        /// Nothing here builds the linked panels: the shop, friends panel, message box and oz popup
        /// must already exist and are only referenced.
        /// </summary>
        public static UIAskForLives AskLives(Transform parent, UIPopup shop, UIPanelAsk askFriends, UIMessageBox box, UIPopup oz)
        {
            UIAskForLives ask = Panel<UIAskForLives>("PanelAskLives", parent, "Lives", out UIPopup p);
            ask.m_CostText = Label("Cost", p.transform);
            ask.m_FlyCoin = FlyCoin(p.transform);
            ask.m_UIShop = shop;
            // Panel put UIPanelAsk and its UIPopup on one object, so this lookup returns the
            // friends panel's popup.
            ask.m_PanelAskFriends = askFriends.GetComponent<UIPopup>();
            ask.m_MessageBox = box;
            ask.m_OzPopup = oz;
            // Close goes to the panel's own OnClose rather than to UIPopup.Hide.
            Buttons(p.transform, ("Buy", ask.OnBuy), ("AskFriends", ask.OnAskFriend), ("WatchVideo", ask.OnWatchVideo), ("Close", ask.OnClose));
            return ask;
        }

        // The friends' requests (lives sent and asked); UIRequest reaches the panel three parents up.
        public static UIPopup Message(Transform parent, UIMessageBox box)
        {
            UIPanelMessage message = Panel<UIPanelMessage>("PanelMessage", parent, "Messages", out UIPopup p);
            // Root sits under Scroll under the popup; adding or removing a level between them
            // changes what three parents up from a row reaches.
            message.m_Root = Add<RectTransform>("Root", Obj("Scroll", p.transform).transform);
            // The "No message" text starts active.
            message.m_NoMessageText = Label("NoMessage", p.transform, "No message").gameObject;
            message.m_MessageBox = box;
            message.m_RequestPrefab = Row<UIRequest>("Request", (r, t) =>
            {
                r.m_Text = Label("Text", t);
                r.m_FriendAvatar = Avatar("Avatar", t, true);
                r.m_ButtonText = Style("ButtonText", Button("Button", t, null, r.OnClick).transform);
            });
            Close(p, message.PlayCloseSound);
            return p;
        }

        public static UIPopup Achievements(Transform parent)
        {
            UIPanelAchievement panel = Panel<UIPanelAchievement>("PanelAchievements", parent, "Achievements", out UIPopup p);
            // Here the row root sits straight under the popup, with no scroll object between.
            panel.m_Root = Add<RectTransform>("Root", p.transform);
            panel.m_AchievementPrefab = Row<UIAchievement>("Achievement", (a, t) =>
            {
                a.m_ProgressBar = Obj("ProgressBar", t);
                a.m_ImageProgress = Add<RectTransform>("Progress", a.m_ProgressBar);
                a.m_TextProgress = Label("TextProgress", t);
                a.m_TextTitle = Label("Title", t);
                a.m_TextDescription = Label("Description", t);
                a.m_TextCoin = Label("Coin", t);
                a.m_ClaimButton = Button("Claim", t, "Claim", a.OnClaim);
                // The "Completed" text starts hidden.
                a.m_TextCompleted = Label("Completed", t, "Completed", false).gameObject;
                a.m_TropyImage = Add<Image>("Trophy", t);
            });
            Close(p, panel.PlayCloseSound);
            return p;
        }

        public static UIPopup DailyQuest(Transform parent)
        {
            UIPanelDailyQuest panel = Panel<UIPanelDailyQuest>("PanelDailyQuest", parent, "Daily quests", out UIPopup p);
            panel.m_Root = Add<RectTransform>("Root", p.transform);
            panel.m_QuestPrefab = Row<UIQuest>("Quest", (q, t) =>
            {
                q.m_ImageProgress = Add<RectTransform>("Progress", t);
                q.m_TextProgress = Label("TextProgress", t);
                q.m_TextDescription = Label("Description", t);
            });
            // Daily quests close with a plain Hide and no close sound.
            Buttons(p.transform, ("Close", p.Hide));
            return p;
        }

        // Seven gift boxes, day 1 to 7; the seventh swaps its prize after the first week.
        public static UIPopup DailyGift(Transform parent)
        {
            UIDailyGifts gifts = Panel<UIDailyGifts>("PanelDailyGift", parent, "Daily gift", out UIPopup p);
            // Seven boxes, stored in day order: index i holds m_Day = i + 1.
            gifts.m_UIGiftBox = new UIGiftBox[7];
            for (int i = 0; i < 7; i++)
            {
                UIGiftBox box = Add<UIGiftBox>("Day" + (i + 1), p.transform);
                Transform t = box.transform;
                box.m_Day = i + 1;
                box.m_StyleTextOn = Style("DayOn", t).gameObject;
                box.m_StyleTextOff = Style("DayOff", t).gameObject;
                box.m_TextAmount = Style("TextAmount", t).gameObject;
                // The check mark starts hidden.
                box.m_CheckIcon = Obj("Check", t, false);
                box.m_BackgroundImage = Add<Image>("Background", t);
                // "Prize" and "Prize1" are not stored in fields; each box gets both, the second
                // inactive.
                Obj("Prize", t);
                Obj("Prize1", t, false);
                gifts.m_UIGiftBox[i] = box;
            }
            Close(p, gifts.PlayCloseSound);
            return p;
        }

        public static UIPopup FreeStuff(Transform parent)
        {
            UIFreeStuff free = Panel<UIFreeStuff>("PanelFreeStuff", parent, "Free stuff", out UIPopup p);
            Buttons(p.transform, ("LikeFB", free.OnLikeFB), ("Share", free.OnShare));
            Close(p, free.PlayCloseSound);
            return p;
        }

        // The wheel: eight slots, the spin button in its three kinds (coins, free, video).
        public static UIPopup Spinner(Transform parent, UIPopup shop)
        {
            UISpinner spinner = Panel<UISpinner>("PanelSpinner", parent, "Spin", out UIPopup p);
            spinner.m_SpinnerImage = Add<Image>("Wheel", p.transform);
            // The eight slot images are children of the wheel image, so they turn with it.
            spinner.m_SlotImage = new Image[8];
            for (int i = 0; i < 8; i++)
                spinner.m_SlotImage[i] = Add<Image>("Slot" + i, spinner.m_SpinnerImage.transform);
            spinner.m_PrizeObject = Obj("Prize", p.transform, false);
            spinner.m_PrizeImage = Add<Image>("PrizeImage", spinner.m_PrizeObject);
            spinner.m_AmountText = Label("Amount", spinner.m_PrizeObject.transform);
            spinner.m_Effect = Obj("Effect", p.transform, false);
            spinner.m_ButtonSpin = Button("ButtonSpin", p.transform, "Spin", spinner.OnSpin).gameObject;
            // The three spin-button kinds are indexed 0 coins, 1 free, 2 video; all three labels
            // start inactive under the spin button.
            spinner.m_SpinButtonType = new GameObject[3];
            string[] kinds = { GlobalConfig.SPIN_COST + " coins", "Free", "Watch a video" };
            for (int i = 0; i < 3; i++)
                spinner.m_SpinButtonType[i] = Label("Type" + i, spinner.m_ButtonSpin.transform, kinds[i], false).gameObject;
            // The free-spin timer and coin count are labels with their listener components added
            // on the same object.
            Label("FreeSpinTimer", p.transform).gameObject.AddComponent<UIFreeSpinTimer>();
            Label("Coins", p.transform).gameObject.AddComponent<UICoinListener>();
            // The wheel's motion: speeds up for 2 s to 420 degrees/s, so it comes to rest within its slot.
            spinner.m_TimeSpeedUp = 2f;
            // 210 for the 2 s of speed-up gives the 420 degrees/s top speed, 210 × 2.
            spinner.m_AccelerationUp = 210f;
            spinner.m_AccelerationDown = 140f;
            spinner.m_ButtonClose = Button("ButtonClose", p.transform, "Close", spinner.OnClose).gameObject;
            spinner.m_UIShop = shop;
            return p;
        }

        // Cross promotion: a bubble with the promoted game's link and a button that switches
        // between two games (Spine skins), starting on JuicyCandy.
        public static void CrossPromo(Transform parent)
        {
            // The buttons are created with no action; each listener is added once its script
            // exists on the button's object.
            Button bubble = Button("CrossPromoBubble", parent, "Try our game", null);
            bubble.onClick.AddListener(bubble.gameObject.AddComponent<UICrossPromo>().OnOpenBubble);
            Button button = Button("CrossPromoButton", parent, "More games", null);
            UICrossPromoButton promo = button.gameObject.AddComponent<UICrossPromoButton>();
            button.onClick.AddListener(promo.OnEvent);
            promo.m_SkeletonGraphics = button.gameObject.AddComponent<Spine.Unity.SkeletonGraphic>();
            // The skin is set before the looping "idle" animation starts on track 0.
            promo.m_SkeletonGraphics.Skeleton.SetSkin("JuicyCandy");
            promo.m_SkeletonGraphics.AnimationState.SetAnimation(0, "idle", true);
            promo.m_Switchable = true;
            promo.m_TimeToSwitch = 5;
            promo.m_Number = 2;
        }

        public static UIPopup AskReview(Transform parent)
        {
            // The review popup has no close button; each of the three answers goes to its own
            // handler.
            UIAskForReview review = Panel<UIAskForReview>("PanelAskReview", parent, "Rate us", out UIPopup p);
            Buttons(p.transform, ("Yes", review.OnYes), ("No", review.OnNo), ("Later", review.OnLater));
            return p;
        }

        public static UIPopup StarterPack(Transform parent)
        {
            UIStarterPack pack = Panel<UIStarterPack>("PanelStarterPack", parent, "Starter pack", out UIPopup p);
            // Close here is a plain Hide, with no close sound.
            Buttons(p.transform, ("Buy", pack.OnBuy), ("Close", p.Hide));
            return p;
        }

        // Settings (sound, music, Facebook, credits; in a level also Home, with its confirmation).
        public static UIPanelSetting Setting(Transform parent, UIPopup credits, bool inLevel = false)
        {
            UIPanelSetting setting = Panel<UIPanelSetting>("PanelSetting", parent, "Settings", out UIPopup p);
            Transform t = p.transform;
            // What is stored is the Image on each button, not the Button itself.
            setting.m_SoundImage = Button("Sound", t, "Sound", setting.OnSound).GetComponent<Image>();
            setting.m_MusicImage = Button("Music", t, "Music", setting.OnMusic).GetComponent<Image>();
            setting.m_FacebookLoginButton = Button("FacebookLogin", t, "Log in", setting.OnFacebookLogin).gameObject;
            setting.m_FacebookLogoutButton = Button("FacebookLogout", t, "Log out", setting.OnFacebookLogout).gameObject;
            Buttons(t, ("Credits", setting.OnCredit), ("Help", setting.OnHelp), ("Close", setting.OnClose));
            setting.m_CreditPopup = credits;
            // In a level, Home is added and a separate quit confirmation is built beside the
            // settings panel under the same parent, not inside it.
            if (inLevel)
            {
                Button("Home", t, "Home", setting.OnHome);
                UIPopup quit = Popup("PanelQuitConfirm", parent, "Quit the level?");
                // "No" only hides the confirmation; "Yes" goes to the settings' OnHomeConfirmed.
                Buttons(quit.transform, ("Yes", setting.OnHomeConfirmed), ("No", quit.Hide));
                setting.m_QuitConfirmPopup = quit;
            }
            return setting;
        }

        // Level info: level, goal, stars, friends' scores and the three start boosts; buying a
        // start boost goes through the booster popup.
        public static UILevelInfo LevelInfo(Transform parent, UIPopup shop, UIPopup buyLife, UIPopup invite)
        {
            UILevelInfo info = Panel<UILevelInfo>("PanelLevelInfo", parent, null, out UIPopup p);
            Transform t = p.transform;
            info.m_LevelText = Style("LevelText", t);
            info.m_ModeImage = Add<Image>("Mode", t);
            info.m_ModeDesText = Label("Goal", t);
            UIStarBar stars = Add<UIStarBar>("StarBar", t);
            // Three stars and three effects, Star1 to Star3 and Effect1 to Effect3, all starting
            // hidden.
            stars.m_Stars = new GameObject[3];
            stars.m_StarsEffect = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                stars.m_Stars[i] = Label("Star" + (i + 1), stars.transform, "*", false).gameObject;
                stars.m_StarsEffect[i] = Obj("Effect" + (i + 1), stars.transform, false);
            }
            info.m_PlayerBar = Add<UIPlayerBar>("PlayerBar", t);
            info.m_PlayerBar.m_Root = Add<RectTransform>("Root", info.m_PlayerBar.transform);
            info.m_PlayerBar.m_FriendSlotPrefab = Row<UIFriendScore>("FriendScore", (s, r) =>
            {
                r.gameObject.AddComponent<Button>().onClick.AddListener(s.OnClick);
                s.m_FriendAvatar = Avatar("Avatar", r, true);
                s.m_NameText = Label("Name", r);
                s.m_ScoreText = Label("Score", r);
                s.m_RankImage = Add<Image>("Rank", r);
                // The rank sprites, virtual avatars and virtual names are three entries each,
                // index-aligned.
                s.m_RankSprite = new Sprite[] { new Sprite(), new Sprite(), new Sprite() };
                s.m_VirtualFriendAvatars = new Sprite[] { new Sprite(), new Sprite(), new Sprite() };
                s.m_VirtualFriendName = new[] { "Alice", "Hatter", "Rabbit" };
            });
            // The level info and its player bar share the same Root and row prefab.
            info.m_Root = info.m_PlayerBar.m_Root;
            info.m_FriendSlotPrefab = info.m_PlayerBar.m_FriendSlotPrefab;
            info.m_MiniMap = Add<Image>("MiniMap", t);
            info.m_BuyLifePopup = buyLife;
            info.m_InvitePopup = invite;

            // The booster popup is built here as a separate panel under the same parent, and it
            // and the level info refer to each other.
            UIPanelBooster booster = Panel<UIPanelBooster>("PanelBooster", parent, "Start boost", out UIPopup boosterPopup);
            booster.m_BoostImage = Add<Image>("Boost", boosterPopup.transform);
            booster.m_BoostDescription = Label("Description", boosterPopup.transform);
            booster.m_CurrentCoinText = Label("Coin", boosterPopup.transform);
            booster.m_BuyText = Style("BuyText", Button("Buy", boosterPopup.transform, null, booster.OnBuy).transform);
            booster.m_ShopPopup = shop;
            booster.m_UILevelInfo = info;
            booster.m_FlyCoin = FlyCoin(boosterPopup.transform);
            Buttons(boosterPopup.transform, ("AddCoin", booster.OnAddCoin));
            Close(boosterPopup, booster.PlayCloseSound);

            // Three start boosts: index i gets m_StartBoostID i + 1, so IDs run 1 to 3.
            info.m_StartBoosts = new UIStartBoost[3];
            for (int i = 0; i < 3; i++)
            {
                Button b = Button("StartBoost" + (i + 1), t, null, null);
                UIStartBoost boost = b.gameObject.AddComponent<UIStartBoost>();
                b.onClick.AddListener(boost.OnClick);
                boost.m_StartBoostID = i + 1;
                boost.m_TextLeft = Label("Left", b.transform);
                // Check and Add start hidden, Remain starts shown.
                boost.m_CheckImage = Add<Image>("Check", b.transform, false);
                boost.m_RemainGroup = Obj("Remain", b.transform);
                boost.m_AddGroup = Obj("Add", b.transform, false);
                boost.m_ShopPopup = shop;
                boost.m_BoostPopup = boosterPopup;
                info.m_StartBoosts[i] = boost;
            }
            Buttons(t, ("Play", info.OnPlay), ("Invite", info.OnInviteFriend), ("Close", info.OnClose));
            return info;
        }

        // The event prize: four prizes shown in turn out of a gift box.
        public static UIPopup Prize(Transform parent)
        {
            UIPanelPrize prize = Panel<UIPanelPrize>("PanelPrize", parent, "Prize", out UIPopup p);
            prize.m_GiftBoxObject = Obj("GiftBox", p.transform, false);
            prize.m_PrizeObject = Obj("Prize", p.transform, false);
            prize.m_PrizeImage = Add<Image>("PrizeImage", prize.m_PrizeObject);
            prize.m_AmountText = Label("Amount", prize.m_PrizeObject.transform);
            prize.m_Effect = Obj("Effect", p.transform, false);
            // The prize popup holds four prize strings for the gift box to show in turn.
            prize.m_PrizeString = new[] { "100 coins", "3 rainbow start boosts", "3 color shuffles", "5 lives" };
            return p;
        }

        // The map's tutorial: the start boosts, unlocked at level 11 (steps 111 to 113).
        public static UITutorial Tutorial(Transform parent, UILevelInfo info)
        {
            // The tutorial starts inactive and needs the finished LevelInfo: m_StartBoosts[1] is
            // the boost with ID 2.
            UITutorial tutorial = Add<UITutorial>("Tutorial", parent, false);
            tutorial.m_UILevelInfo = info;
            tutorial.m_StartBoost2 = info.m_StartBoosts[1];
            (string text, Action next)[] steps = {
                ("Start boosts are unlocked!", tutorial.OnEnd111),
                ("Pick a start boost before you play.", tutorial.OnEnd112),
                ("Now play with it.", tutorial.OnEnd113) };
            // Each step is an inactive child named "111", "112" or "113" (111 + i), with its text
            // and an OK button calling that step's end handler.
            for (int i = 0; i < steps.Length; i++)
            {
                GameObject step = Obj((111 + i).ToString(), tutorial.transform, false);
                Label("Text", step.transform, steps[i].text);
                Button("OK", step.transform, "OK", steps[i].next);
            }
            return tutorial;
        }
    }
}
