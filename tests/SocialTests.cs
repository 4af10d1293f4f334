/*
 * Exercises the Facebook features end to end. Each test writes a JSON file, under a fresh temp
 * name, holding the player, friends, invitable people and requests, and points FB.DataFile at it.
 * It then boots the first scene and presses scene buttons by name. Assertions read ProfileManager
 * state, the order of events heard, and what FB records in Posts, Requests and Shares. Friend and
 * Request build the JSON entries; Boot, LoginToMap and Play walk from the first screen through
 * login into the map. Dispose removes the file after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // Facebook through the Player's scenes, on a stand-in data file that each test writes: log in and
    // out, friends on the map, a level's ranking, asking, inviting and sending lives, the inbox,
    // sharing; then the rules under them.
    public class SocialTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test and disposes it afterwards, so every test's data
        /// file is deleted and FB.DataFile cleared before the next one.
        /// </summary>
        public void Dispose()
        {
            // The null check keeps Dispose from failing when no file was named.
            if (FB.DataFile != null)
                File.Delete(FB.DataFile);
            FB.DataFile = null;
        }

        // A friend who plays, at `level`, with a score for each level from 1.
        static string Friend(string id, int level, params int[] scores)
        {
            // Scores go in as JSON strings, one per level starting at level 1, so Friend("f1", 5,
            // 100, 0, 900) scores 900 at level 3. The id doubles as the name, which is why rows
            // read "f1". Stars are always empty and coins always "0".
            return "{\"id\":\"" + id + "\",\"name\":\"" + id + "\",\"progress\":{\"m_CurrentLevel\":\"" + level + "\",\"m_LevelScore\":["
                + string.Join(",", scores.Select(s => "\"" + s + "\"")) + "],\"m_LevelStars\":[],\"m_Coin\":\"0\",\"m_FacebookID\":\"" + id + "\"}}";
        }

        static string Request(string id, string from, string data)
        {
            // The sender's id also serves as its name; data is the request kind, such as SendLive,
            // AskLive or Invite.
            return "{\"id\":\"" + id + "\",\"from\":{\"id\":\"" + from + "\",\"name\":\"" + from + "\"},\"data\":\"" + data + "\"}";
        }

        // Names the run's data file, boots the first screen and waits for the Play button.
        static FirstScene Boot(string[] friends, string[] requests = null, int level = 1, Action before = null)
        {
            // A GUID in the name keeps every test's file apart.
            FB.DataFile = Path.Combine(Path.GetTempPath(), "fb-" + Guid.NewGuid().ToString("N") + ".json");
            // The player is always me1, named Me, and there are always two invitable people, inv1
            // and inv2; friends and requests are spliced in as given.
            File.WriteAllText(FB.DataFile, "{\"me\":{\"id\":\"me1\",\"name\":\"Me\"},\"friends\":[" + string.Join(",", friends)
                + "],\"invitable\":[{\"id\":\"inv1\",\"name\":\"Ivy\"},{\"id\":\"inv2\",\"name\":\"Ian\"}],\"requests\":["
                + string.Join(",", requests ?? new string[0]) + "]}");
            // before is handed to Boot.Start; the daily gift test uses it to set preferences that
            // start-up then reads.
            Tests.Boot.Start("FirstScene", before);
            // This is the level the map opens at: 1 by default, 5 through LoginToMap.
            PlayerPrefs.SetInt("CurrentLevel", level);
            Engine.Run(3f);
            return Object.FindObjectOfType<FirstScene>();
        }

        // Logs in from the first screen and plays into the map.
        static UIProgMap LoginToMap(string[] friends, string[] requests = null, int level = 5)
        {
            FirstScene first = Boot(friends, requests, level);
            // Half a second is enough for login and sync; the first test asserts the logged-in
            // state at this same point.
            Tests.Boot.Press(first, "FacebookButton");
            Engine.Run(0.5f);
            return Play(first);
        }

        static UIProgMap Play(FirstScene first)
        {
            Tests.Boot.Press(first, "PlayButton");
            Engine.Run(1f);
            // FindObjectOfType gives null if the map has not loaded within the second.
            return Object.FindObjectOfType<UIProgMap>();
        }


        static List<string> Listen(params string[] events)
        {
            List<string> heard = new List<string>();
            foreach (string e in events)
                EventManager.StartListening(e, () => heard.Add(e));
            return heard;
        }

        static LevelButton Level(UIProgMap map, int n)
        {
            // Levels are grouped 15 per world: level 3 is World1/Level3, and level 16 gives
            // (16-1)/15+1 = 2, so World2/Level16.
            return map.m_WorldMapTransform.Find("World" + ((n - 1) / 15 + 1) + "/Level" + n).GetComponent<LevelButton>();
        }

        static int Shown(LevelButton button)
        {
            // Only active avatar slots count, which is how many friends the button shows.
            return button.m_FriendAvatarList.Count(a => a.gameObject.activeSelf);
        }

        [Fact]
        public void LoggingInSyncsAndSavesProgressAndTheSettingLogsOutAndIn()
        {
            FirstScene first = Boot(new[] { Friend("f1", 3, 100) }, level: 5);
            List<string> heard = Listen("FacebookStatusChanged", "MyAvatarLoaded", "IngameFriendLoaded", "FriendListUpdated", "InvitableLoaded", "DataSyncComplete");
            Tests.Boot.Press(first, "FacebookButton");
            Engine.Run(0.5f);

            Assert.True(ProfileManager.Instance.IsFacebookLogined());
            Assert.False(first.m_FacebookButton.activeSelf);
            // Login fires these six events in exactly this order, ending with DataSyncComplete.
            Assert.Equal(new[] { "FacebookStatusChanged", "MyAvatarLoaded", "IngameFriendLoaded", "FriendListUpdated", "InvitableLoaded", "DataSyncComplete" }, heard);
            Assert.Equal("f1", ProfileManager.Instance.GetFriendByIndex(0).id);
            // Both invitable people from the data file are loaded.
            Assert.Equal(2, ProfileManager.Instance.GetInviteAbleFriendCount());
            (string path, Dictionary<string, string> form) = Assert.Single(FB.Posts);
            Assert.Equal("me", path);
            Assert.Contains("\"m_CurrentLevel\":\"5\"", form["progress"]);
            Assert.Contains("\"m_FacebookID\":\"me1\"", form["progress"]);

            UIProgMap map = Play(first);
            Tests.Boot.Press(map, "ButtonSetting");
            UIPanelSetting setting = map.m_PanelSetting.GetComponent<UIPanelSetting>();
            Assert.False(setting.m_FacebookLoginButton.activeSelf);
            // Logging out clears the friends and swaps the setting panel's buttons; the only event
            // heard is FacebookStatusChanged.
            Tests.Boot.Press(setting, "FacebookLogout");
            Assert.False(ProfileManager.Instance.IsFacebookLogined());
            Assert.False(FB.IsLoggedIn);
            Assert.Equal(0, ProfileManager.Instance.GetFriendCount());
            Assert.True(setting.m_FacebookLoginButton.activeSelf);
            Assert.False(setting.m_FacebookLogoutButton.activeSelf);
            Assert.Equal("FacebookStatusChanged", heard.Last());

            // Logging in from settings runs the sync again, so DataSyncComplete is once more the
            // last event.
            Tests.Boot.Press(setting, "FacebookLogin");
            Engine.Run(0.5f);
            Assert.True(ProfileManager.Instance.IsFacebookLogined());
            Assert.True(setting.m_FacebookLogoutButton.activeSelf);
            Assert.Equal("DataSyncComplete", heard.Last());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheMapShowsTheFriendsAtEachLevelAndMyAvatar()
        {
            // Five friends stand at level 3 and one at level 5.
            UIProgMap map = LoginToMap(new[] { Friend("f1", 3), Friend("f2", 3), Friend("f3", 5), Friend("f4", 3), Friend("f5", 3), Friend("f6", 3) });
            Engine.Run(0.5f);

            // A level shows at most four friends.
            Assert.Equal(4, Shown(Level(map, 3)));
            Assert.Equal(0, Shown(Level(map, 4)));
            Assert.Equal(1, Shown(Level(map, 5)));
            // The downloaded picture (Facebook's 100x100) replaces the blank art.
            Assert.Equal(100, Level(map, 5).m_FriendAvatarList[0].GetComponent<SpriteRenderer>().sprite.texture.width);
            Assert.Equal(100, map.m_PlayerAvatar.m_Avatar.sprite.texture.width);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LevelInfoRanksThePlayerAndTheFriendsWhoPlayedAndATapSendsALife()
        {
            // At level 3, f1 scored 900 and f3 scored 300. f2's only score is at level 1.
            UIProgMap map = LoginToMap(new[] { Friend("f1", 5, 100, 0, 900), Friend("f2", 3, 50), Friend("f3", 5, 10, 0, 300) });
            // The player's 500 is set after login and ranks between f1 and f3.
            PlayerPrefs.SetInt("LevelScore3", 500);
            Tests.Boot.Run("clickat Level3");

            List<UIFriendScore> rows = map.m_PanelLevelInfo.GetComponent<UILevelInfo>().m_PlayerBar.m_UIFriendList;
            Assert.Equal(new[] { "900", "500", "300", "0", "0" }, rows.Select(r => r.m_ScoreText.text));
            Assert.Equal(new[] { "f1", "Me", "f3" }, rows.Take(3).Select(r => r.m_NameText.text));
            // Tapping the player's own row sends nothing; only the tap on f1 makes a request.
            Tests.Boot.Run("tap UIFriendScore.OnClick@Me", "tap UIFriendScore.OnClick@f1");
            (string data, string[] to) = Assert.Single(FB.Requests);
            Assert.Equal("SendLive", data);
            Assert.Equal(new[] { "f1" }, to);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AskingFriendsLogsInThenAsksForLivesAndInvites()
        {
            UIProgMap map = Play(Boot(new[] { Friend("f1", 3), Friend("f2", 5) }, level: 5));
            // A life is spent and a frame stepped before the lives bar's add button opens the
            // ask-for-lives panel.
            GameManager.Instance.DeduceLives();
            Engine.Step();
            Tests.Boot.Press(map, "LivesBar/ButtonAdd");
            // Asking while logged out starts a login; the ask panel opens only once it completes
            // half a second later.
            Tests.Boot.Press(map.m_UIAskForLives, "AskFriends");
            UIPanelAsk ask = map.m_PanelInvite.GetComponent<UIPanelAsk>();
            Assert.False(ask.gameObject.activeSelf);
            Engine.Run(0.5f);
            Assert.True(ProfileManager.Instance.IsFacebookLogined());
            Assert.True(ask.gameObject.activeSelf);
            // Three asks follow. The default selection asks both friends. The in-game list, after
            // tapping f1, asks only f2. The all-friends tab invites the two invitable people.
            Tests.Boot.Press(ask, "Ask");

            Tests.Boot.Press(ask, "IngameFriends");
            Tests.Boot.Run("tap UIFriendSelector.OnClick@f1");
            Tests.Boot.Press(ask, "Ask");
            Tests.Boot.Press(ask, "AllFriends");
            Tests.Boot.Press(ask, "Ask");
            Engine.Step();
            Assert.Equal(new[] { "AskLive f1,f2", "AskLive f2", "Invite inv1,inv2" }, FB.Requests.Select(r => r.Data + " " + string.Join(",", r.To)));
            Tests.Boot.Close(ask);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheInboxAddsASentLifeAnswersAnAskAndFinishesEachRequest()
        {
            // The Invite request from f1 gets no inbox row; only the SendLive and AskLive rows
            // appear.
            UIProgMap map = LoginToMap(new[] { Friend("f1", 3), Friend("f2", 5) },
                new[] { Request("r1", "f1", "SendLive"), Request("r2", "f2", "AskLive"), Request("r3", "f1", "Invite") });
            // One life is spent so that the received life brings lives back to 10.
            GameManager.Instance.DeduceLives();
            Tests.Boot.Press(map, "ButtonMessage");
            Engine.Run(0.5f);
            Transform root = map.m_PanelMessage.transform.Find("Scroll/Root");
            Assert.Equal(2, root.childCount);
            Assert.Equal("f1 send you a live!!", root.GetChild(0).Find("Text").GetComponent<Text>().text);

            // The first row adds f1's life; the second answers f2's ask with a SendLive to f2.
            // Both requests are then finished.
            Tests.Boot.Press(root.GetChild(0), "Button");
            Tests.Boot.Press(root.GetChild(1), "Button");
            Assert.Equal(10, GameManager.Instance.GetLives());
            Assert.Equal("SendLive f2", FB.Requests.Select(r => r.Data + " " + string.Join(",", r.To)).Single());
            Assert.Equal(0, ProfileManager.Instance.GetRequestCount());
            // A fresh check after 0.2 s still finds no requests.
            ProfileManager.Instance.CheckRequest();
            Engine.Run(0.2f);
            Assert.Equal(0, ProfileManager.Instance.GetRequestCount());
            Tests.Boot.Close(map.m_PanelMessage);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheFreeStuffShareIsPaidOnce()
        {
            UIProgMap map = LoginToMap(new[] { Friend("f1", 3) });
            int coins = GameManager.Instance.GetCoin();
            Tests.Boot.Press(map, "ButtonFreeStuff");
            Transform panel = map.m_PanelFreeStuff.transform;
            Tests.Boot.Press(panel, "Share");
            Engine.Run(0.2f);
            // Pressing Share a second time records no second share, and the 10 coins are paid only
            // once.
            Tests.Boot.Press(panel, "Share");
            Engine.Run(0.2f);

            Assert.Single(FB.Shares);
            Assert.Equal(coins + 10, GameManager.Instance.GetCoin());
            Tests.Boot.Close(panel);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheDailyGiftCountsADayAtStartUp()
        {
            // The last gift was 1.5 days ago on day 2, so start-up counts day 3 and the map shows
            // the daily gift panel.
            Boot(new string[0], before: () =>
            {
                PlayerPrefs.SetInt("DailyGiftCurrentDay", 2);
                PlayerPrefs.SetString("DailyGiftLastDay", DateTime.Now.AddDays(-1.5).ToString());
            });

            Assert.Equal(3, ProfileManager.Instance.dailyGift.GetDayCount());
            Assert.True(Object.FindObjectOfType<UIProgMap>().m_PanelDailyGift.gameObject.activeSelf);
        }

        [Fact]
        public void TheRankingKeepsEveryPlayerPastTheSlotsAndTheEventUsesMyEventScore()
        {
            // At level 3 the five friends score 10 to 50; the player has a level score of 25 and
            // an event score of 45.
            UIProgMap map = LoginToMap(new[] { Friend("a", 5, 0, 0, 10), Friend("b", 5, 0, 0, 20), Friend("c", 5, 0, 0, 30),
                Friend("d", 5, 0, 0, 40), Friend("e", 5, 0, 0, 50) });
            PlayerPrefs.SetInt("LevelScore3", 25);
            GameManager.Instance.SetLevelScoreEvent(3, 45);
            UIPlayerBar bar = map.m_PanelLevelInfo.GetComponent<UILevelInfo>().m_PlayerBar;

            // With false the normal score 25 ranks fourth; with true the event score 45 ranks
            // second. Either way every one of the six players gets a row, more than the five rows
            // the level info showed earlier.
            bar.SetLevel(3, false);
            Assert.Equal(new[] { "50", "40", "30", "25", "20", "10" }, bar.m_UIFriendList.Select(r => r.m_ScoreText.text));
            bar.SetLevel(3, true);
            Engine.Step();
            Assert.Equal(new[] { "50", "45", "40", "30", "20", "10" }, bar.m_UIFriendList.Select(r => r.m_ScoreText.text));
            Assert.Equal(6, bar.m_Root.childCount);
        }

        [Fact]
        public void ALifeSentWhenLivesAreFullStaysInTheInboxForLater()
        {
            // No life is spent here, so lives are full when the sent life is opened.
            UIProgMap map = LoginToMap(new[] { Friend("f1", 3) }, new[] { Request("r1", "f1", "SendLive") });
            Tests.Boot.Press(map, "ButtonMessage");
            Engine.Run(0.5f);
            Transform root = map.m_PanelMessage.transform.Find("Scroll/Root");
            // With full lives the request is kept: a message box explains, and after a second both
            // the row and the request are still there.
            Tests.Boot.Press(root.GetChild(0), "Button");

            Assert.Equal(10, GameManager.Instance.GetLives());
            UIMessageBox box = map.m_PanelMessage.GetComponent<UIPanelMessage>().m_MessageBox;
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal("Save it for later, you lives is full already.", box.m_MessageText.text);
            Engine.Run(1f);
            Assert.Equal(1, ProfileManager.Instance.GetRequestCount());
            Assert.Equal(1, root.childCount);

            // Once a life is spent, the same row gives it.
            GameManager.Instance.DeduceLives();
            Tests.Boot.Press(root.GetChild(0), "Button");
            Assert.Equal(10, GameManager.Instance.GetLives());
            Assert.Equal(0, ProfileManager.Instance.GetRequestCount());
        }

        [Fact]
        public void AStoryIsSharedOnlyWithThePublishPermission()
        {
            // Login asks for no publish permission, so the first story is not posted to me/feed.
            FirstScene first = Boot(new string[0]);
            Tests.Boot.Press(first, "FacebookButton");
            Engine.Run(0.5f);
            // Listening starts after login, so only events caused by the permission request are
            // heard.
            List<string> heard = Listen("FacebookStatusChanged");
            ProfileManager.Instance.ShareStory(3, (int)LevelTargetType.COOKIE);
            Engine.Run(0.2f);
            Assert.False(ProfileManager.Instance.HasSharePermission());
            Assert.DoesNotContain(FB.Posts, p => p.Path == "me/feed");

            // Requesting publish rights raises one FacebookStatusChanged and grants the
            // permission.
            ProfileManager.Instance.RequestPublishAction();
            Engine.Run(0.2f);
            Assert.Equal(new[] { "FacebookStatusChanged" }, heard);
            Assert.True(ProfileManager.Instance.HasSharePermission());
            ProfileManager.Instance.ShareStory(3, (int)LevelTargetType.COOKIE);
            // The message names the level number and the target type COOKIE.
            Assert.Equal("I passed level 3 (COOKIE) in Alice!", FB.Posts.Single(p => p.Path == "me/feed").Form["message"]);
        }
    }
}
