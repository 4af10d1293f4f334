/*
 * Drives the game's economy end to end. Each test boots a fresh player through Boot, taps buttons,
 * advances frames with Engine.Run, then reads the results back through GameManager, PlayerPrefs
 * and the UI. Stock and Gained reduce the player's holdings to a ten-slot vector and its change,
 * so a purchase, spin or gift can be checked against one expected array. Some tests set static
 * switches on the purchasing, ads, platform or culture and put them back in finally blocks, since
 * those switches outlive the test. Boot turns off parallel runs, so one test's switches cannot
 * leak into another that is running at the same time.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Player;
using Xunit;
using Firebase.Analytics;
using Object = UnityEngine.Object;

namespace Tests
{
    // The economy through the map as the Player builds it: the shop and starter pack, the spinner,
    // reward videos, the daily gift, achievements, analytics; then the rules under them.
    public class EconomyTests
    {


        /// <summary>
        /// The slot order is shared by every expected array in this file: coins, unlimited hours,
        /// boosters 1 to 4, start boosts 1 to 3, lives.
        /// </summary>
        static int[] Stock()
        {
            GameManager gm = GameManager.Instance;
            return new[] { gm.GetCoin(), PlayerPrefs.GetInt("UnlimitedTime"), gm.GetBoostLeft(1), gm.GetBoostLeft(2), gm.GetBoostLeft(3),
                gm.GetBoostLeft(4), gm.GetStartBoostLeft(1), gm.GetStartBoostLeft(2), gm.GetStartBoostLeft(3), gm.GetLives() };
        }

        /// <summary>
        /// Zip pairs each current value with its saved one, giving the gain per slot: 130 coins now
        /// after 30 before gives 100 in slot 0. Spending shows up as a negative entry.
        /// </summary>
        static int[] Gained(int[] before)
        {
            return Stock().Zip(before, (a, b) => a - b).ToArray();
        }

        [Fact]
        public void AnUnpaidPurchaseTakesTheFailurePathAndGrantsNothing()
        {
            UIProgMap map = Boot.ToMap(7);
            int fails = 0;
            // Counts failure events. With no paid answer, both buying taps, Pack1 and the starter
            // pack's Buy, should fail, giving 2.
            EventManager.StartListening("IAPBuyFail", () => fails++);
            int[] before = Stock();
            Boot.Press(map, "ButtonShop");
            Assert.Equal("0.99$", map.m_PanelShop.transform.Find("Pack1/Price").GetComponent<Text>().text);
            Boot.Press(map.m_PanelShop, "Pack1");
            Boot.Press(map, "ButtonStarterPack");
            Boot.Press(map.m_PanelStarterPack, "Buy");
            Engine.Run(0.5f);

            Assert.Equal(2, fails);
            // new int[10] is all zeros, so no slot may have changed.
            Assert.Equal(new int[10], Gained(before));
            Assert.Equal(0, PlayerPrefs.GetInt("RemoveAds"));
            // After a failure the shop stays open and the starter pack button stays visible; the
            // paid path closes both.
            Assert.True(map.m_PanelShop.gameObject.activeSelf);
            Assert.True(map.m_ButtonStarterPack.gameObject.activeSelf);
            Boot.Close(map.m_PanelShop);
        }

        [Fact]
        public void ATestPaidPurchaseGrantsEachPackAndTheStarterPackHidesItsButton()
        {
            UIProgMap map = Boot.ToMap(7);
            // Makes purchases answer as paid. It is reset in finally, so later tests get the
            // unpaid path again.
            StandardPurchasingModule.TestAnswerPaid = true;
            try
            {
                // coins, unlimited hours, boosters 1-4, start boosts 1-3, lives
                int[][] grants = {
                    new[] { 100, 0, 0, 0, 0, 0, 0, 0, 0, 0 },
                    new[] { 540, 6, 0, 0, 0, 0, 0, 0, 0, 0 },
                    new[] { 1100, 12, 0, 0, 0, 0, 0, 0, 0, 0 },
                    new[] { 2300, 48, 10, 10, 10, 10, 0, 0, 0, 0 },
                    new[] { 5900, 168, 0, 0, 0, 0, 10, 10, 10, 0 } };
                // The shop is reopened for each pack because a paid purchase closes it, as the
                // assertion after the purchase checks. For example, Pack4 gives 2300 coins, 48
                // hours and ten of each booster.
                for (int i = 0; i < grants.Length; i++)
                {
                    int[] before = Stock();
                    Boot.Press(map, "ButtonShop");
                    Boot.Press(map.m_PanelShop, "Pack" + (i + 1));
                    Engine.Run(0.5f);
                    Assert.Equal(grants[i], Gained(before));
                    Assert.False(map.m_PanelShop.gameObject.activeSelf);
                }
                // After the five packs the ads-removed flag is set; which pack sets it is not
                // checked.
                Assert.Equal(1, PlayerPrefs.GetInt("RemoveAds"));

                int[] start = Stock();
                Boot.Press(map, "ButtonStarterPack");
                Boot.Press(map.m_PanelStarterPack, "Buy");
                Engine.Run(0.5f);
                // The starter pack adds 400 coins, 24 hours and five of each booster and start
                // boost, but no lives.
                Assert.Equal(new[] { 400, 24, 5, 5, 5, 5, 5, 5, 5, 0 }, Gained(start));
                Assert.True(ProfileManager.Instance.GetLocalProfile().IsBoughtStarterPack());
                Assert.False(map.m_ButtonStarterPack.gameObject.activeSelf);
                Assert.False(map.m_PanelStarterPack.gameObject.activeSelf);
            }
            finally
            {
                StandardPurchasingModule.TestAnswerPaid = false;
            }
            // Errors logged during the whole flow fail the test even when every grant matched.
            Assert.Empty(Engine.Errors);
        }

        // What the wheel pays for the slot it stops on (slot 5 draws one of three).
        static bool PaysSlot(UISpinner spinner, int[] gained)
        {
            // The stopped slot is the one whose image shows the highlight sprite. If none does,
            // FindIndex gives -1, no case runs, and only an all-zero gain passes.
            int slot = Array.FindIndex(spinner.m_SlotImage, s => s.sprite == spinner.m_HightlightSprite);
            int[] g = new int[10];
            // By Stock index the slots pay: 0 one booster 2, 1 one start boost 1, 2 ten coins, 3
            // one booster 1, 4 fifty coins, 6 one start boost 3, 7 one life.
            switch (slot)
            {
                case 0: g[3] = 1; break;
                case 1: g[6] = 1; break;
                case 2: g[0] = 10; break;
                case 3: g[2] = 1; break;
                case 4: g[0] = 50; break;
                // Slot 5 passes on any one of three prizes: 100 coins, one booster 4 or one start
                // boost 2.
                case 5: return gained.SequenceEqual(new[] { 100, 0, 0, 0, 0, 0, 0, 0, 0, 0 })
                    || gained.SequenceEqual(new[] { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0 }) || gained.SequenceEqual(new[] { 0, 0, 0, 0, 0, 0, 0, 1, 0, 0 });
                case 6: g[8] = 1; break;
                case 7: g[9] = 1; break;
            }
            return gained.SequenceEqual(g);
        }

        [Fact]
        public void TheWheelSpinsFreeThenForAVideoThenForCoinsAndPaysTheSlotItStopsOn()
        {
            // Nine lives, one under the 10 the bar shows when full, so a life won on slot 7 can be
            // added and seen.
            UIProgMap map = Boot.ToMap(7, () => PlayerPrefs.SetInt("Lives", 9));
            // Cleared so that the reward-video count below covers this test only.
            MobileAds.Shown.Clear();
            UISpinner spinner = map.m_UISpinner.GetComponent<UISpinner>();
            Text timer = map.m_UISpinner.transform.Find("FreeSpinTimer").GetComponent<Text>();
            Boot.Press(map, "ButtonSpin");
            Assert.Equal("Free Spin Avaiable!", timer.text);
            Assert.True(spinner.m_SpinButtonType[1].activeSelf);

            // Runs twice: first the free spin, then the spin for a video. After each spin the next
            // button type must show: type 2 after the first and type 0 after the second.
            for (int kind = 1; kind >= 0; kind--)
            {
                int[] before = Stock();
                Boot.Press(spinner, "ButtonSpin");
                Engine.Run(0.5f);
                // The spin button is locked while the wheel turns. The further 12.5 seconds let it
                // stop and pay.
                Assert.False(spinner.m_ButtonSpin.GetComponent<Button>().interactable);
                Engine.Run(12.5f);
                Assert.True(PaysSlot(spinner, Gained(before)));
                Assert.True(spinner.m_SpinButtonType[kind == 1 ? 2 : 0].activeSelf);
            }
            // The free spin restarts a twelve-hour wait. The pattern also allows the first minute
            // below it, since time passes between the spin and the check.
            Assert.Matches("^Next free spin\r\nin (12:00:00|11:59:[0-5][0-9])$", timer.text);
            // Exactly one reward video was shown, for the second spin.
            Assert.Single(MobileAds.Shown, s => s.StartsWith("reward video"));
            Assert.Equal(0, GameManager.Instance.GetAdsSpin());

            // The 100 coins make sure the paid spin is affordable whatever the earlier spins paid.
            GameManager.Instance.AddCoin(100);
            int[] coins = Stock();
            Boot.Press(spinner, "ButtonSpin");
            // The cost is taken at the tap, before the wheel stops. So it is checked at once, then
            // taken off the baseline so that PaysSlot sees only the prize.
            Assert.Equal(coins[0] - GlobalConfig.SPIN_COST, GameManager.Instance.GetCoin());
            coins[0] -= GlobalConfig.SPIN_COST;
            Engine.Run(13f);
            Assert.True(PaysSlot(spinner, Gained(coins)));
            // The close button is usable again once the wheel has stopped.
            Assert.True(spinner.m_ButtonClose.GetComponent<Button>().interactable);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ARewardedVideoLoadsShowsAndCallsBackOnceOnALaterFrame()
        {
            Boot.Start();
            Engine.Run(0.5f);
            // Half a second of frames is enough for the first video to load.
            Assert.True(AdsManager.Instance.IsReadyToShowRewardVideo());
            int success = 0;
            AdsManager.Instance.ShowRewardVideo(() => success++);
            // The callback does not run inside ShowRewardVideo; it waits for a later frame.
            Assert.Equal(0, success);
            // Showing uses up the loaded video. Another one loads within the next half second, so
            // a second show works and calls its own callback once.
            Assert.False(AdsManager.Instance.IsRewardVideoLoaded());
            Engine.Run(0.5f);

            Assert.Equal(1, success);
            Assert.True(AdsManager.Instance.IsRewardVideoLoaded());
            AdsManager.Instance.ShowRewardVideo(() => success++);
            Engine.Run(0.5f);
            Assert.Equal(2, success);
        }

        // Loads failed: the wheel's ad spin waits for a video instead of being used up; ten seconds
        // after the failure the ads load again.
        [Fact]
        public void AnAdSpinIsKeptWhileNoVideoLoadedAndAdsLoadAgainTenSecondsAfterAFailure()
        {
            // Loads fail only while the player boots to the map. The switch is cleared before the
            // spin, so the retry can succeed.
            MobileAds.TestFailLoads = true;
            UIProgMap map;
            try
            {
                map = Boot.ToMap(7, () => PlayerPrefs.SetInt("FreeSpin", 0));
            }
            finally
            {
                MobileAds.TestFailLoads = false;
            }
            UISpinner spinner = map.m_UISpinner.GetComponent<UISpinner>();
            Boot.Press(map, "ButtonSpin");
            Boot.Press(spinner, "ButtonSpin");
            // With no video loaded, the ad spin stays at 1 instead of being spent, and the button
            // stays usable.
            Assert.Equal(1, GameManager.Instance.GetAdsSpin());
            Assert.True(spinner.m_ButtonSpin.GetComponent<Button>().interactable);
            Assert.False(AdsManager.Instance.IsInterstitialAdLoaded());

            // ToMap already ran 4 seconds of frames, so 6.5 more gets past ten seconds after the
            // failure, at about 10.5.
            Engine.Run(6.5f);
            Assert.True(AdsManager.Instance.IsInterstitialAdLoaded());
            Boot.Press(spinner, "ButtonSpin");
            Engine.Run(0.5f);
            // Now the tap spends the ad spin and locks the button while the wheel turns.
            Assert.Equal(0, GameManager.Instance.GetAdsSpin());
            Assert.False(spinner.m_ButtonSpin.GetComponent<Button>().interactable);
        }

        // Lost without the continue: the interstitial after the result; a start boost for a video
        // plays the level again with one start boost chosen.
        [Fact]
        public void ALostLevelShowsTheInterstitialAndOffersAStartBoostForAVideo()
        {
            PlayTests.Play(PlayTests.LossLevel);
            // Level 6 is the first at which IsTimeToShowAds holds in the test below, so an
            // interstitial can follow this loss.
            GameManager.Instance.SetCurrentLevel(6);
            MobileAds.Shown.Clear();
            // The output goes to TextWriter.Null, so command messages are ignored here, unlike
            // Boot.Run, which requires them empty.
            Commands player = new Commands(System.IO.TextWriter.Null);
            player.Drag(7, 3, "down");
            Engine.Run(4f);
            player.Tap("UIIngame.OnDontRebuy", null);
            Engine.Run(3f);
            Assert.Equal(new[] { "interstitial interstitial" }, MobileAds.Shown);
            // The end-game count is back to 0 once the interstitial has shown.
            Assert.Equal(0, GameManager.Instance.endGameCount);

            player.Tap("UIPanelResult.OnWatchPreboost", null);
            Engine.Run(4f);
            Assert.Equal("reward video reward_video", MobileAds.Shown[1]);
            Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
            // In the replay, exactly one start-boost slot is chosen.
            Assert.Single(Refrigerator.Instance.PreboostSelect, b => b);
        }

        [Fact]
        public void TheDailyGiftShowsOnceADayAndDaySevenUnlocksAlice()
        {
            // Day 6 was claimed 1.2 days ago, so a gift is due today and it is day 7.
            UIProgMap map = Boot.ToMap(7, () =>
            {
                PlayerPrefs.SetInt("DailyGiftCurrentDay", 6);
                PlayerPrefs.SetString("DailyGiftLastDay", DateTime.Now.AddDays(-1.2).ToString());
            });
            Transform panel = map.m_PanelDailyGift.transform;
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(1, GameManager.Instance.GetAliceSkin());
            Assert.True(panel.Find("Day6/Check").gameObject.activeSelf);
            Assert.False(panel.Find("Day7/Check").gameObject.activeSelf);
            Assert.Equal("Day 7", panel.Find("Day7/DayOn").GetComponent<StyleText>().m_Text);
            Boot.Close(panel);

            // A reload on the same day must neither show the gift again nor pay coins again, and
            // the day stays at 7.
            int coins = GameManager.Instance.GetCoin();
            SceneManager.LoadScene("ProgMap");
            Engine.Run(1f);
            map = Object.FindObjectOfType<UIProgMap>();
            Assert.False(map.m_PanelDailyGift.gameObject.activeSelf);
            Assert.Equal(coins, GameManager.Instance.GetCoin());
            Assert.Equal(7, PlayerPrefs.GetInt("DailyGiftCurrentDay"));
        }

        // The device's language changes between launches: the gift day, the lives' and the free
        // spin's refill times saved under the old one still read under the new one.
        [Fact]
        public void SavedTimesStillReadAfterTheDeviceLanguageChanges()
        {
            // The thread's culture is put back in finally so that the tests after this one read
            // dates as before.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Boot.ToMap(7);
                // Losing a life and using the free spin make the game save their refill times. So
                // all three keys hold text written under de-DE.
                GameManager.Instance.DeduceLives();
                GameManager.Instance.ConsumeFreeSpin();
                string[] keys = { "DailyGiftLastDay", "LastTimeAddLives", "LastTimeAddFreeSpin" };
                string[] saved = keys.Select(k => PlayerPrefs.GetString(k)).ToArray();
                Assert.All(saved, Assert.NotEmpty);

                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                // The fresh boot empties PlayerPrefs, so the de-DE strings are written back and
                // then read under en-US.
                UIProgMap map = Boot.ToMap(7, () =>
                {
                    for (int i = 0; i < keys.Length; i++) PlayerPrefs.SetString(keys[i], saved[i]);
                    PlayerPrefs.SetInt("Lives", 9);
                    PlayerPrefs.SetInt("FreeSpin", 0);
                });
                Assert.Empty(Engine.Errors);
                Assert.False(map.m_PanelDailyGift.gameObject.activeSelf);
                // Nine lives stay 9 and the free spin stays 0, so both saved times read as recent.
                // A failed or far-past read would instead log errors or refill them.
                Assert.Equal("9", map.m_UILivesBar.m_UITextLives.text);
                Assert.Equal(0, GameManager.Instance.GetFreeSpin());
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void ACompletedAchievementIsClaimedOnceForItsCoinsAndStaysClaimed()
        {
            // The second quest, completed, heads the list.
            UIProgMap map = Boot.ToMap(7, () => PlayerPrefs.SetInt("QuestCollected1", 10));
            // The icon shows while a completed quest waits to be claimed.
            Assert.True(map.m_NotifIcon.gameObject.activeSelf);
            Boot.Press(map, "ButtonAchievements");
            Transform row = map.m_PanelAchievements.GetComponent<UIPanelAchievement>().m_Root.GetChild(0);
            Assert.Equal("Adventurer", row.GetComponent<UIAchievement>().m_TextTitle.text);
            int coins = GameManager.Instance.GetCoin();
            Boot.Press(row, "Claim");
            // Claim is tapped twice, yet coins rise by only 50, once.
            Boot.Press(row, "Claim");

            Assert.Equal(coins + 50, GameManager.Instance.GetCoin());
            Assert.False(map.m_NotifIcon.gameObject.activeSelf);
            Assert.True(row.Find("Completed").gameObject.activeSelf);
            // A new QuestManager reads the saved quests, so this shows that the claim was stored,
            // not just shown.
            Assert.True(new QuestManager().m_QuestList[1].claimed);
            Assert.False(new QuestManager().AnyToClaim());
            Boot.Close(map.m_PanelAchievements);

            // Opened again, each row still shows its own quest.
            Boot.Press(map, "ButtonAchievements");
            // row is the same Transform kept from before. Reopening must show that same quest in
            // it again.
            Assert.Equal("Adventurer", row.GetComponent<UIAchievement>().m_TextTitle.text);
            Assert.True(row.Find("Completed").gameObject.activeSelf);
        }

        [Fact]
        public void BuyingAStartBoostForCoinsIsLoggedToAnalytics()
        {
            UIProgMap map = Boot.ToMap(12, () => PlayerPrefs.SetInt("Coin", 100));
            FirebaseAnalytics.LoggedEvents.Clear();
            Boot.Run("clickat Level12");
            UILevelInfo info = map.m_PanelLevelInfo.GetComponent<UILevelInfo>();
            Boot.Press(info, "StartBoost2");
            UIPanelBooster booster = Object.FindObjectOfType<UIPanelBooster>();
            Boot.Press(booster, "Buy");

            // Buying start boost 2 takes 100 coins down to 40 and its count up to 3.
            Assert.Equal(40, GameManager.Instance.GetCoin());
            Assert.Equal(3, GameManager.Instance.GetStartBoostLeft(2));
            var logged = FirebaseAnalytics.LoggedEvents.Single();
            Assert.Equal("BuyPreBooster", logged.Name);
            // The event carries exactly these two parameters in this order; the second is the id
            // of the boost bought.
            Assert.Equal(new[] { "Level", "PreBoostID" }, logged.Parameters.Select(p => p.Name));
            Assert.Equal(2, logged.Parameters[1].Value);
            // The booster panel's coin text follows the new balance.
            Assert.Equal("40", booster.m_CurrentCoinText.text);
            Boot.Close(booster);
        }

        // AdsManager's choice: nothing within 20 s of an ad, the offer on every seventh request that
        // passes, an interstitial when one is loaded, only offers once ads are removed, skipped
        // requests while the skip time lasts.
        [Fact]
        public void AdsManagerChoosesBetweenInterstitialOfferAndNothing()
        {
            Boot.Start();
            Engine.Run(0.5f);
            MobileAds.Shown.Clear();
            AdsManager ads = AdsManager.Instance;
            // With an interstitial loaded and no ad shown yet, the first request picks it.
            Assert.Equal(AdsType.INTERSTITIAL, ads.JudgeWhatWillbeShown(false));
            ads.ShowInterstitial();
            Assert.Single(MobileAds.Shown, s => s.StartsWith("interstitial"));
            Assert.Equal(AdsType.NOTHING, ads.JudgeWhatWillbeShown(false));
            // 20.5 seconds clears the 20-second gap after the last ad.
            Engine.Run(20.5f);
            Assert.Equal(AdsType.INTERSTITIAL, ads.JudgeWhatWillbeShown(false));

            // A skip time of 1 makes the next request return NOTHING.
            ads.SetSkipTime(1);
            Assert.Equal(AdsType.NOTHING, ads.JudgeWhatWillbeShown(false));
            // Once ads are removed no interstitial is picked; requests return NOTHING until the
            // one that falls on the offer.
            GameManager.Instance.RemoveAds();
            Assert.Equal(AdsType.NOTHING, ads.JudgeWhatWillbeShown(false));
            Assert.Equal(AdsType.NOTHING, ads.JudgeWhatWillbeShown(false));
            Assert.Equal(AdsType.NOTHING, ads.JudgeWhatWillbeShown(false));
            Assert.Equal(AdsType.OFFER, ads.JudgeWhatWillbeShown(false));
            // Any ad shown restarts the 20-second gap, so the next request is NOTHING again.
            ads.ShowInterstitial();
            Assert.Equal(AdsType.NOTHING, ads.JudgeWhatWillbeShown(false));
        }

        [Fact]
        public void AnInterstitialIsDueAfterEnoughGamesFromTheMinimumLevelWithAdsKept()
        {
            Boot.Start();
            GameManager gm = GameManager.Instance;
            // Level 5 is below the minimum for ads; level 6 reaches it.
            PlayerPrefs.SetInt("CurrentLevel", 5);
            Assert.False(gm.IsTimeToShowAds());
            PlayerPrefs.SetInt("CurrentLevel", 6);
            Assert.True(gm.IsTimeToShowAds());
            // Without the first-ads override an ad is due only after a game has ended, shown by
            // endGameCount 1. Removing ads then outweighs both.
            gm.DisableFirstAdsOverride();
            Assert.False(gm.IsTimeToShowAds());
            gm.endGameCount = 1;
            Assert.True(gm.IsTimeToShowAds());
            gm.RemoveAds();
            Assert.False(gm.IsTimeToShowAds());
        }

        [Fact]
        public void ASpinRefillsOnlyAfterTwelveFullHoursAndTheClockRestartsWhenLeavingFull()
        {
            Boot.Start();
            // A spin unit with a 43200-second, twelve-hour period, saved under the key Spin and
            // timed by LastTimeAddSpin.
            TimeRefillUnit spins = new TimeRefillUnit(43200, 1, 1, "Spin");
            spins.Load();
            Assert.Equal(1, spins.GetCurrentValue());
            // Two consumes from 1 leave 0, not -1.
            spins.Consume();
            spins.Consume();
            Assert.Equal(0, spins.GetCurrentValue());
            spins.Update();
            // Leaving full starts the clock now, so a full twelve hours remain.
            Assert.Equal("12:00:00", spins.GetTimeToNextAdd(3, "full"));

            // 43190 seconds ago is 10 short of 43200, so nothing refills and 00:00:10 remains.
            PlayerPrefs.SetString("LastTimeAddSpin", DateTime.Now.AddSeconds(-43190).ToString());
            spins.Load();
            spins.Update();
            Assert.Equal(0, spins.GetCurrentValue());
            Assert.Equal("00:00:10", spins.GetTimeToNextAdd(3, "full"));
            // Three days ago is many periods back, yet the value stops at 1 and the text is the
            // given "full" argument.
            PlayerPrefs.SetString("LastTimeAddSpin", DateTime.Now.AddDays(-3).ToString());
            spins.Load();
            spins.Update();
            Assert.Equal(1, spins.GetCurrentValue());
            Assert.Equal("full", spins.GetTimeToNextAdd(3, "full"));
            Assert.Equal(1, PlayerPrefs.GetInt("Spin"));
        }

        [Fact]
        public void QuestsCountOnlyTheirOwnKindAndColourUpToTheTarget()
        {
            Boot.Start();
            QuestManager quests = new QuestManager();
            // Only one of the two candy colours counts for Red Candies, while Candy Lover counts
            // both. The 40 stars stop at Star Collector's target of 30.
            quests.OnCandyCollected(4);
            quests.OnCandyCollected(2);
            quests.OnStarCollected(40);
            quests.OnCookieCollected();
            Func<string, int> count = title => quests.m_QuestList.Single(q => q.title == title).collected;

            Assert.Equal(1, count("Red Candies"));
            Assert.Equal(2, count("Candy Lover"));
            Assert.Equal(30, count("Star Collector"));
            Assert.Equal(1, count("Cookie Cracker"));
            Assert.Equal(0, count("Ice Cream Rescue") + count("Adventurer") + count("Fairy Friend"));
            Assert.True(quests.AnyToClaim());
            // After Save, a new manager reads back the stored counts.
            quests.Save();
            Assert.Equal(2, new QuestManager().m_QuestList.Single(q => q.title == "Candy Lover").collected);
        }

        // Back on the map after the session's tenth win: the newest level opens the review prompt;
        // "Yes" opens the store's review page, records the answer and goes on to the level.
        [Fact]
        public void TheTenthWinOfASessionAsksForAReviewBeforeTheNextLevel()
        {
            UIProgMap map = Boot.ToMap(8);
            // Ten session wins and a won last level with a new level open make the loading scene's
            // return to the map raise the review prompt instead of the level info.
            GameManager.Instance.SessionWinCount = 10;
            Refrigerator.Instance.IsLastLevelWin = Refrigerator.Instance.HaveNewLevel = true;
            Refrigerator.Instance.PreviousScene = "PlayScene";
            Refrigerator.Instance.NextScene = "ProgMap";
            SceneManager.LoadScene("LoadingScene");
            // Eight seconds of frames let the loading scene reach the map.
            Engine.Run(8f);
            map = Object.FindObjectOfType<UIProgMap>();
            Assert.True(map.m_PanelAskReview.gameObject.activeSelf);
            Assert.False(map.m_PanelLevelInfo.activeSelf);

            var log = new System.IO.StringWriter();
            // OpenURL shows up only in the log, so the log is captured. The platform is Android
            // just for the tap and is reset in finally.
            Engine.LogOutput = log;
            Engine.Platform = RuntimePlatform.Android;
            try { Boot.Press(map.m_PanelAskReview, "Yes"); }
            finally { Engine.Platform = RuntimePlatform.LinuxPlayer; }
            Assert.Contains("OpenURL " + GlobalConfig.ANDROID_REVIEW_LINK, log.ToString());
            // The answer is recorded as review status 1, and the flow goes on to the level info.
            Assert.Equal(1, GameManager.Instance.GetReviewStatus());
            Assert.True(map.m_PanelLevelInfo.activeSelf);
        }

        // The map's cross promotion: the bubble opens the promoted game's page; the button switches
        // to the other game's skin after a few seconds and opens that game's page on Android.
        [Fact]
        public void TheCrossPromotionOpensItsLinkAndSwitchesGames()
        {
            UIProgMap map = Boot.ToMap(7);
            var log = new System.IO.StringWriter();
            Engine.LogOutput = log;
            Boot.Press(map, "CrossPromoBubble");
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.promogame", log.ToString());

            UICrossPromoButton promo = map.GetComponentInChildren<UICrossPromoButton>();
            // Waiting past m_TimeToSwitch lets the button change to the other game's skin.
            Engine.Run(promo.m_TimeToSwitch + 1.5f);
            Assert.Equal("SweetMania", promo.m_SkeletonGraphics.Skeleton.Skin.Name);
            Engine.Platform = RuntimePlatform.Android;
            try { Boot.Press(map, "CrossPromoButton"); }
            finally { Engine.Platform = RuntimePlatform.LinuxPlayer; }
            // EndsWith checks that the last logged line is that game's link, opened by the Android
            // tap.
            Assert.EndsWith("OpenURL " + GlobalConfig.ANDROID_GAME_PROMO_LINK1 + Environment.NewLine, log.ToString());
        }

        // The coin bar shows the daily gift granted as the map starts; it and the wheel's coins
        // follow a coin spin.
        [Fact]
        public void TheCoinsShownFollowTheDailyGiftAndASpin()
        {
            UIProgMap map = Boot.ToMap(7, () =>
            {
                PlayerPrefs.SetString("DailyGiftLastDay", DateTime.Now.AddDays(-2).ToString());
                PlayerPrefs.SetInt("FreeSpin", 0);
                PlayerPrefs.SetInt("AdsSpin", 0);
            });
            Text bar = map.transform.Find("CoinBar/Coin").GetComponent<Text>();
            // The bar already includes the gift paid as the map started, showing 25.
            Assert.Equal("25", bar.text);
            Boot.Press(map, "ButtonSpin");
            Text wheelCoins = map.m_UISpinner.transform.Find("Coins").GetComponent<Text>();
            Engine.Run(1f);
            Assert.Equal("25", wheelCoins.text);
            // Free and ad spins are zeroed, so this spin is paid with coins, and both the bar and
            // the wheel drop from 25 to 10.
            Boot.Press(map.m_UISpinner, "ButtonSpin");
            Engine.Run(1f);
            Assert.Equal("10", bar.text);
            Assert.Equal("10", wheelCoins.text);
        }

        // Unlimited lives started an hour less two seconds ago: the bar counts the last seconds
        // down, then shows the lives again.
        [Fact]
        public void UnlimitedLivesCountDownOnTheBarAndEnd()
        {
            // 3598 seconds ago is two seconds short of one hour, so the unlimited time has about
            // two seconds left.
            DateTime start = DateTime.Now.AddSeconds(-3598);
            UIProgMap map = Boot.ToMap(7, () =>
            {
                PlayerPrefs.SetInt("UnlimitedTime", 1);
                PlayerPrefs.SetString("UnlimitedStartTime", start.ToString());
            });
            UILivesBar bar = map.m_UILivesBar;
            Assert.True(bar.m_UnlimitedLife.activeSelf);
            Assert.Matches("^00:00:0[0-2]$", bar.m_UITextTimer.text);
            // The bar counts against the real clock, so real time is slept between steps, up to 40
            // × 0.1 = 4 seconds, for the last two seconds to run out.
            for (int i = 0; i < 40 && bar.m_UnlimitedLife.activeSelf; i++)
            {
                System.Threading.Thread.Sleep(100);
                Engine.Step();
            }
            Assert.False(bar.m_UnlimitedLife.activeSelf);
            // When unlimited time ends, the bar shows 10 lives and the timer reads FULL.
            Assert.Equal("10", bar.m_UITextLives.text);
            Assert.Equal("FULL", bar.m_UITextTimer.text);
        }

        // The start plans the daily push and, with lives short, the full-lives one at the time all
        // refill; the free spin used plans its push for when the next one is ready.
        [Fact]
        public void PushesArePlannedForTheDayFullLivesAndTheNextFreeSpin()
        {
            DateTime now = DateTime.Now;
            UIProgMap map = Boot.ToMap(7, () =>
            {
                PlayerPrefs.SetInt("Lives", 8);
                // Eight lives, with the last one added five minutes ago. The full-lives push must
                // land 34 to 36 minutes from now.
                PlayerPrefs.SetString("LastTimeAddLives", now.AddMinutes(-5).ToString());
            });
            var pushes = GameManager.Instance.m_PushMgr.m_Scheduled;
            Func<string, double> minutes = kind => (pushes[kind] - now).TotalMinutes;
            // At the start only these two pushes are planned; the keys are sorted so the order
            // does not matter.
            Assert.Equal(new[] { "Daily", "FullLives" }, pushes.Keys.OrderBy(k => k));
            Assert.InRange(minutes("Daily"), 24 * 60 - 1, 24 * 60 + 1);
            Assert.InRange(minutes("FullLives"), 34, 36);

            Boot.Press(map, "ButtonSpin");
            // The spin is tapped after this frame's updates.
            IEnumerator SpinAfterUpdates()
            {
                yield return null;
                map.m_UISpinner.transform.Find("ButtonSpin").GetComponent<Button>().Press();
            }
            // Run on the map so that the press comes on a frame after ButtonSpin opened the wheel.
            map.StartCoroutine(SpinAfterUpdates());
            Engine.Run(0.2f);
            // Using the free spin plans its push twelve hours out, give or take a minute.
            Assert.InRange(minutes("FreeSpin"), 12 * 60 - 1, 12 * 60 + 1);
        }
    }
}
