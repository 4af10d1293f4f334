/*
 * Boots the game onto the world map at a chosen level with Boot.ToMap and follows a player's path
 * through it: scene loads, level popups, lives, settings, shared pictures, the event map and the
 * stress test. ReturnFromLevel sets the Refrigerator fields that a finished level sets and loads
 * LoadingScene, which then opens the map named in NextScene. Engine.Run and Engine.Step advance
 * time so that loads, walks and panel animations finish before the checks. StaleListeners reads
 * EventManager's private dictionary by reflection to count callbacks whose target objects have
 * been destroyed.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // The way through the game as the Player joins it: first screen, loading scene, map, level info,
    // lives, settings, the event map.
    public class FlowTests
    {


        /// <summary>
        /// Levels come 15 to a world: n 15 gives World1/Level15, and n 16 or 17 gives World2.
        /// </summary>
        static Transform Level(UIProgMap map, int n)
        {
            return map.m_WorldMapTransform.Find("World" + ((n - 1) / 15 + 1) + "/Level" + n);
        }

        // A level's end as UipanelResult leaves it: back to the map through the loading scene.
        static void ReturnFromLevel(string map, bool win, bool newLevel)
        {
            // All four fields are set before the load, so the loading scene and the map it opens
            // read this result.
            Refrigerator.Instance.IsLastLevelWin = win;
            Refrigerator.Instance.HaveNewLevel = newLevel;
            Refrigerator.Instance.PreviousScene = "PlayScene";
            Refrigerator.Instance.NextScene = map;
            SceneManager.LoadScene("LoadingScene");
        }

        static bool Loaded(string scene)
        {
            // GetSceneByName returns an invalid scene for a name that is not loaded, and its
            // isLoaded is false.
            return SceneManager.GetSceneByName(scene).isLoaded;
        }

        // Listeners of the map's events still held for objects that were destroyed.
        static int StaleListeners()
        {
            // The private field is read by reflection on the EventManager instance.
            var events = (System.Collections.Generic.Dictionary<string, UnityEngine.Events.UnityEvent>)typeof(EventManager)
                .GetField("eventDictionary", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(EventManager.instance);
            int n = 0;
            foreach (string e in new[] { "DataSyncComplete", "FriendListUpdated", "FBMessageUpdated", "AchievementChange", "IAPBuySucess" })
                if (events.ContainsKey(e))
                    foreach (var call in events[e].Calls)
                        if (call.Call.Target is Object o && o == null)
                            n++;
            return n;
        }

        [Fact]
        public void BootShowsTheMapWithLocksCloudsAndTheAvatarOnTheCurrentLevel()
        {
            UIProgMap map = Boot.ToMap(17);

            Assert.False(Loaded("FirstScene"));
            Assert.Equal("ProgMap", SceneManager.GetActiveScene().name);
            Assert.Equal(GlobalConfig.MAX_LEVEL, map.m_SPLine.SegmentNodes.Length);
            Assert.True(GameManager.Instance.enterProgMap);
            // The avatar sits on level 17, and that level's world y is about 0.
            Assert.True((map.m_PlayerAvatar.transform.position - Level(map, 17).position).magnitude < 0.01f);
            Assert.True(Mathf.Abs(Level(map, 17).position.y) < 0.01f);
            // Level 18 shows one of its lock sprites and level 17 does not.
            Sprite[] locked = Level(map, 18).GetComponent<LevelButton>().m_LockModeSprites;
            Assert.Contains(Level(map, 18).GetComponent<SpriteRenderer>().sprite, locked);
            Assert.DoesNotContain(Level(map, 17).GetComponent<SpriteRenderer>().sprite, locked);
            Assert.False(map.m_WorldMapTransform.Find("World3/Cloud").gameObject.activeSelf);
            Assert.True(map.m_WorldMapTransform.Find("World4/Cloud").gameObject.activeSelf);
            Assert.Equal("10", map.m_UILivesBar.m_UITextLives.text);
            Assert.Empty(Engine.Errors);
        }

        // Level 6 lies below the screen of a player at level 12: a swipe up scrolls the map (and,
        // being a drag, opens nothing), then a tap opens level 6, which plays.
        [Fact]
        public void APlayerAtLevelTwelveScrollsTheMapAndOpensLevelSix()
        {
            UIProgMap map = Boot.ToMap(12);
            // A negative screen y puts level 6 below the bottom edge before the swipe.
            Assert.True(Camera.main.WorldToScreenPoint(Level(map, 6).position).y < 0);
            Boot.Run("swipe 360 200 0 840");
            // The swipe counts as a drag, so no level popup opens.
            Assert.False(map.m_PanelLevelInfo.activeSelf);
            Boot.Run("clickat Level6", "tap UILevelInfo.OnPlay", "wait 5");

            Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
            Assert.Equal(6, Refrigerator.Instance.LevelToPlay);
        }

        [Fact]
        public void LevelOneGoesThroughTheLoadingSceneIntoTheLevelAndGivingUpComesBackToTheMap()
        {
            // At level 1, ToMap has already gone on to LoadingScene with PlayScene next.
            Boot.ToMap(1);
            Assert.True(Loaded("LoadingScene"));
            Assert.Equal("PlayScene", Refrigerator.Instance.NextScene);
            Assert.Equal("ProgMap", Refrigerator.Instance.PreviousScene);
            Assert.Contains(Object.FindObjectOfType<UILoadingScene>().m_TipText.m_Text, GlobalConfig.sTipString);
            // Five seconds let the loading scene finish and unload both itself and the map.
            Engine.Run(5f);
            Assert.False(Loaded("ProgMap"));
            Assert.False(Loaded("LoadingScene"));
            Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
            Assert.Equal(1, Refrigerator.Instance.LevelToPlay);
            Assert.Equal(9, GameManager.Instance.GetLives());

            // The quit-level confirmation, then Home on the result panel.
            Boot.Run("tap UIIngame.OnSetting", "tap UIPanelSetting.OnHome", "tap UIPanelSetting.OnHomeConfirmed", "wait 4", "tap UIPanelResult.OnHome", "wait 6");
            UIProgMap map = Object.FindObjectOfType<UIProgMap>();
            Assert.Equal("ProgMap", SceneManager.GetActiveScene().name);
            Assert.False(Loaded("PlayScene"));
            Assert.False(Loaded("LoadingScene"));
            // Giving up keeps the current level at 1, and the avatar is placed back on it.
            Assert.Equal(1, GameManager.Instance.GetCurrentLevel());
            Assert.True((map.m_PlayerAvatar.transform.position - Level(map, 1).position).magnitude < 0.01f);
        }

        [Fact]
        public void AWinWalksTheAvatarToTheNewLevelAndOpensItsPopup()
        {
            UIProgMap map = Boot.ToMap(2);
            Boot.Press(map, "ButtonMessage");
            // The current level rises to 3 before the return, so the map walks the avatar from
            // level 2 to level 3.
            GameManager.Instance.SetCurrentLevel(3);
            ReturnFromLevel("ProgMap", true, true);
            Engine.Run(6f);

            map = Object.FindObjectOfType<UIProgMap>();
            Assert.Equal("ProgMap", SceneManager.GetActiveScene().name);
            Assert.False(Loaded("LoadingScene"));
            // The walk ends on the level within a looser 0.05 than the other position checks.
            Assert.True((map.m_PlayerAvatar.transform.position - Level(map, 3).position).magnitude < 0.05f);
            Assert.True(map.m_PanelLevelInfo.activeSelf);
            Assert.Equal("Level 3", map.m_PanelLevelInfo.GetComponent<UILevelInfo>().m_LevelText.m_Text);
            Assert.False(map.Lock);
            // The map reloaded, and none of the event listeners left behind point at destroyed
            // objects.
            Assert.Equal(0, StaleListeners());
            // The walk is over: the avatar stays where it is put.
            map.m_PlayerAvatar.SetLevel(0);
            Engine.Step();
            Assert.True((map.m_PlayerAvatar.transform.position - Level(map, 1).position).magnitude < 0.01f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LevelInfoPlayWithLivesTakesTheChosenStartBoostsIntoTheLevel()
        {
            UIProgMap map = Boot.ToMap(2, () =>
            {
                // Set before boot, so the map starts with start boosts unlocked and two of the
                // second boost.
                PlayerPrefs.SetInt("UnlockStartBoost", 1);
                PlayerPrefs.SetInt("StartBoost2", 2);
            });
            Boot.Run("clickat Level1");
            UILevelInfo info = map.m_PanelLevelInfo.GetComponent<UILevelInfo>();
            Assert.True(info.gameObject.activeSelf);
            Assert.Equal("Level 1", info.m_LevelText.m_Text);
            Assert.Equal("2", info.m_StartBoosts[1].m_TextLeft.text);
            Boot.Press(info, "StartBoost2");
            Boot.Press(info, "Play");

            Assert.Equal(1, Refrigerator.Instance.LevelToPlay);
            // Only the second boost, the one pressed, is taken into the level.
            Assert.Equal(new[] { false, true, false }, Refrigerator.Instance.PreboostSelect);
            Engine.Run(5f);
            Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LevelInfoPlayWithoutLivesOpensTheBuyLivesPanelForCoinsOrAVideo()
        {
            UIProgMap map = Boot.ToMap(2);
            // Ten deductions bring the lives from the 10 shown at boot to 0.
            for (int i = 0; i < 10; i++)
                GameManager.Instance.DeduceLives();
            Boot.Run("clickat Level1");
            UILevelInfo info = map.m_PanelLevelInfo.GetComponent<UILevelInfo>();
            Boot.Press(info, "Play");

            Assert.True(map.m_UIAskForLives.gameObject.activeSelf);
            Assert.False(Loaded("LoadingScene"));
            Assert.Equal("Refill +5 lives for 100 coins", map.m_UIAskForLives.m_CostText.text);
            // Without coins, Buy opens the shop and adds no lives.
            Boot.Press(map.m_UIAskForLives, "Buy");
            Assert.True(map.m_PanelShop.gameObject.activeSelf);
            Assert.Equal(0, GameManager.Instance.GetLives());
            Boot.Press(map.m_UIAskForLives, "WatchVideo");
            Engine.Run(3f);
            Assert.Equal(1, GameManager.Instance.GetLives());
            Assert.False(map.m_UIAskForLives.gameObject.activeSelf);

            Boot.Press(map, "LivesBar/ButtonAdd");
            Assert.True(map.m_UIAskForLives.gameObject.activeSelf);
            GameManager.Instance.AddCoin(100);
            Boot.Press(map.m_UIAskForLives, "Buy");
            // The buy adds 5 lives to the 1 from the video, and 100 coins are spent, leaving 20.
            Assert.Equal(6, GameManager.Instance.GetLives());
            Assert.Equal(20, GameManager.Instance.GetCoin());
            Engine.Run(2f);
            Assert.False(map.m_UIAskForLives.gameObject.activeSelf);
            Assert.Equal("6", map.m_UILivesBar.m_UITextLives.text);
        }

        [Fact]
        public void LivesRefillWhileClosedAndTheBarCountsDownToTheNext()
        {
            UIProgMap map = Boot.ToMap(2, () =>
            {
                PlayerPrefs.SetInt("Lives", 7);
                // The last refill time is set 45 minutes in the past, so the refill happens during
                // boot and not while the map is open.
                PlayerPrefs.SetString("LastTimeAddLives", DateTime.Now.AddMinutes(-45).ToString());
            });

            Assert.True(GameManager.Instance.m_PushMgr.m_Scheduled.ContainsKey("FullLives"));
            Assert.Equal(9, GameManager.Instance.GetLives());
            Assert.Equal("9", map.m_UILivesBar.m_UITextLives.text);
            // Either string passes because a second may tick between the refill and the check.
            Assert.Contains(map.m_UILivesBar.m_UITextTimer.text, new[] { "15:00", "14:59" });
            Assert.True(map.m_UILivesBar.m_ButtonAdd.gameObject.activeSelf);

            GameManager.Instance.AddUnlimitedLifeTime(2);
            Engine.Step();
            Assert.True(map.m_UILivesBar.m_UnlimitedLife.activeSelf);
            // Two units of unlimited time show as a two-hour countdown, again allowing a
            // one-second tick.
            Assert.Contains(map.m_UILivesBar.m_UITextTimer.text, new[] { "02:00:00", "01:59:59" });
        }

        [Fact]
        public void SettingsTogglesAreSavedAppliedAndKept()
        {
            UIProgMap map = Boot.ToMap(2);
            Boot.Press(map, "ButtonSetting");
            UIPanelSetting setting = map.m_PanelSetting.GetComponent<UIPanelSetting>();
            Assert.True(setting.m_FacebookLoginButton.activeSelf);
            Assert.False(setting.m_FacebookLogoutButton.activeSelf);

            Boot.Press(setting, "Sound");
            Boot.Press(setting, "Music");
            // One press each turns sound and music off, and the map music's volume drops to 0.
            Assert.Equal(0, GameManager.Instance.GetSoundState());
            Assert.Equal(0, GameManager.Instance.GetMusicState());
            Assert.Same(setting.m_MusicSprite[0], setting.m_MusicImage.sprite);
            Assert.Equal(0f, SoundManager.Instance.m_ProgmapBG.volume);

            Boot.Press(setting, "Close");
            Engine.Run(1f);
            Assert.False(setting.gameObject.activeSelf);
            Boot.Press(map, "ButtonSetting");
            // Reopening after Close still shows the sound-off sprite, so the state outlives the
            // panel.
            Assert.Same(setting.m_SoundSprite[0], setting.m_SoundImage.sprite);
            Boot.Press(setting, "Music");
            // Music back on restores volume 0.8 and playback.
            Assert.Equal(0.8f, SoundManager.Instance.m_ProgmapBG.volume);
            Assert.True(SoundManager.Instance.m_ProgmapBG.isPlaying);
        }

        // Pictures from Resources/Textures are cached and shared: a loader that never loaded leaves
        // the one another shows, and one pointed at another picture lets go of the one it held.
        [Fact]
        public void ASharedPictureStaysWhileShownAndGoesWhenReleased()
        {
            Boot.Start();
            string root = Path.Combine(Path.GetTempPath(), "textures-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Textures"));
            // Each picture is a one-byte file under Textures in a temp Resources root.
            File.WriteAllBytes(Path.Combine(root, "Textures", "picA.bytes"), new byte[1]);
            File.WriteAllBytes(Path.Combine(root, "Textures", "picB.bytes"), new byte[1]);
            Engine.ResourcesRoot = root;
            MyImageLoader Loader(string path)
            {
                GameObject go = new GameObject(path, typeof(SpriteRenderer));
                MyImageLoader loader = go.AddComponent<MyImageLoader>();
                loader.m_Path = path;
                return loader;
            }
            MyImageLoader first = Loader("picA"), second = Loader("picB");
            // One step lets both loaders load, so first shows picA's texture.
            Engine.Step();
            Texture2D a = first.GetComponent<SpriteRenderer>().sprite.texture;

            // A second loader for picA, destroyed right away, must not take the texture that first
            // still shows.
            Object.DestroyImmediate(Loader("picA").gameObject);
            Engine.Step();
            Assert.False(a == null);

            first.m_Path = "picB";
            first.Refresh();
            Engine.Step();
            // Pointed at picB, first releases picA, so its texture is destroyed, while picB stays
            // for second.
            Assert.True(a == null);
            Assert.False(second.GetComponent<SpriteRenderer>().sprite.texture == null);
            Directory.Delete(root, true);
        }

        [Fact]
        public void TheEventPrizeComesAfterLevelEightOnce()
        {
            Boot.ToMap(2);
            Boot.Press(Object.FindObjectOfType<UIProgMap>(), "ButtonEvent");
            Boot.Press(Object.FindObjectOfType<UIProgMap>(), "PanelEventPopup/Play");
            Engine.Run(5f);
            UIProgMap map = Object.FindObjectOfType<UIProgMap>();
            Assert.True(map.m_IsEventMode);
            Assert.Equal("ProgMapEvent1", SceneManager.GetActiveScene().name);
            // A data sync here keeps the avatar on the event's level.
            EventManager.TriggerEvent("DataSyncComplete");
            Engine.Run(1f);
            Assert.True((map.m_PlayerAvatar.transform.position - Level(map, GameManager.Instance.GetCurrentLevelEvent()).position).magnitude < 0.01f);
            Boot.Run("clickat Level2");
            Assert.False(map.m_PanelLevelInfo.activeSelf);

            // Lost on event level 3 (its start set the event level back to 1): the avatar walks back.
            Refrigerator.Instance.IsEvent = true;
            // The chained assignment sets both the level to play and the saved event level to 3.
            Refrigerator.Instance.LevelToPlay = Refrigerator.Instance.SaveLevelEvent = 3;
            ReturnFromLevel("ProgMapEvent1", false, false);
            // Forty seconds cover the walk back from level 3 to level 1.
            Engine.Run(40f);
            map = Object.FindObjectOfType<UIProgMap>();
            Assert.Equal(1, GameManager.Instance.GetCurrentLevelEvent());
            Assert.True((map.m_PlayerAvatar.transform.position - Level(map, 1).position).magnitude < 0.01f);

            Refrigerator.Instance.LevelToPlay = Refrigerator.Instance.SaveLevelEvent = 8;
            GameManager.Instance.SetCurrentLevelEvent(9);
            ReturnFromLevel("ProgMapEvent1", true, true);
            // At most 2000 steps are taken, waiting for the prize popup; the ?. and ?? guard the
            // steps where no map exists during the scene change.
            for (int i = 0; i < 2000 && !(Object.FindObjectOfType<UIProgMap>()?.m_PrizePopup.gameObject.activeSelf ?? false); i++)
                Engine.Step();
            // The space key during the prize grants nothing more.
            Boot.Run("key Space");
            Engine.Run(20f);
            // One prize adds coins up to 120 and three rainbow boosts and marks EventClaimed.
            Assert.Equal(120, GameManager.Instance.GetCoin());
            Assert.Equal(3, GameManager.Instance.GetStartBoostLeft((int)StartBoosterType.Rainbow));
            Assert.Equal(1, PlayerPrefs.GetInt("EventClaimed"));
            map = Object.FindObjectOfType<UIProgMap>();
            Assert.False(map.m_PrizeBox.gameObject.activeSelf);
            Assert.False(map.m_PrizePopup.gameObject.activeSelf);

            // A second win after the claim must leave the coins at 120 and show no popup.
            ReturnFromLevel("ProgMapEvent1", true, true);
            Engine.Run(20f);
            Assert.Equal(120, GameManager.Instance.GetCoin());
            Assert.False(Object.FindObjectOfType<UIProgMap>().m_PrizePopup.gameObject.activeSelf);
        }
    
        [Fact]
        public void StressTestPlaysTheNextLevelThreeSecondsAfterEachReturnToTheMap()
        {
            Boot.ToMap(2);
            Boot.Run("tap GameManager.StressTest");
            Engine.Run(5f);
            Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
            Assert.Equal(1, Refrigerator.Instance.LevelToPlay);

            // A lost return brings the map back, and the stress test then opens level 2 on its
            // own.
            ReturnFromLevel("ProgMap", false, false);
            Engine.Run(5f);
            Assert.Equal("ProgMap", SceneManager.GetActiveScene().name);
            Engine.Run(8f);
            Assert.Equal(2, Refrigerator.Instance.LevelToPlay);
            Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
        }
    }
}
