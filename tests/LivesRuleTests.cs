/*
 * Checks the refill timers, the unlimited-time window, best-result saving and the bounds on lives
 * directly on the game's classes, without playing a level. Each test calls Boot.Start first and
 * seeds PlayerPrefs where a stored count or time matters, then calls Load and Update so the unit
 * reads it. The time strings allow a second of slack because DateTime.Now moves on while the test
 * runs.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The rules the lives, refills and level results rest on.
    public class LivesRuleTests
    {
        [Fact]
        public void TimeRefillUnitAddsEveryWholePeriodPassedUpToItsMaximum()
        {
            Boot.Start();
            PlayerPrefs.SetInt("Spin", 0);
            PlayerPrefs.SetString("LastTimeAddSpin", DateTime.Now.AddSeconds(-150).ToString());
            // With 60 as the period, 150 seconds hold two whole periods, so 0 + 2 = 2 and 30
            // seconds of the third remain; the first argument to GetTimeToNextAdd gives "mm:ss"
            // for 2 and "hh:mm:ss" for 3.
            TimeRefillUnit unit = new TimeRefillUnit(60, 3, 1, "Spin");
            unit.Load();
            unit.Update();
            Assert.Equal(2, unit.GetCurrentValue());
            Assert.Contains(unit.GetTimeToNextAdd(2, "full"), new[] { "00:30", "00:29" });
            Assert.Contains(unit.GetTimeToNextAdd(3, "full"), new[] { "00:00:30", "00:00:29" });
            Assert.Equal(2, PlayerPrefs.GetInt("Spin"));

            // Five hours hold far more periods than needed, so the value stops at its maximum of 3
            // and the "full" text is returned.
            PlayerPrefs.SetString("LastTimeAddSpin", DateTime.Now.AddHours(-5).ToString());
            unit.Load();
            unit.Update();
            Assert.Equal(3, unit.GetCurrentValue());
            Assert.Equal("full", unit.GetTimeToNextAdd(2, "full"));
        }

        [Fact]
        public void TimeRefillUnitConsumesDownToZeroAndRestartsTheClockOnlyWhenLeavingFull()
        {
            Boot.Start();
            TimeRefillUnit unit = new TimeRefillUnit(60, 1, 1, "Spin");
            // An hour ago fills the one-slot unit; consuming from full starts a new 60-second
            // reload, and a second Consume at 0 leaves 0.
            PlayerPrefs.SetString("LastTimeAddSpin", DateTime.Now.AddHours(-1).ToString());
            unit.Load();
            unit.Consume();
            unit.Update();
            Assert.Equal(0, unit.GetCurrentValue());
            Assert.Contains(unit.GetRemainingReloadTime(), new[] { 60, 59 });
            unit.Consume();
            Assert.Equal(0, unit.GetCurrentValue());
        }

        [Fact]
        public void UnlimitedTimeCountsHoursFromItsStartAndEndsWhenTheyPass()
        {
            Boot.Start();
            UnlimitedTimeRefill unlimited = new UnlimitedTimeRefill(0, "Start", "Hours");
            // The two additions sum to three hours.
            unlimited.AddTime(2);
            unlimited.AddTime(1);
            unlimited.Update();
            Assert.True(unlimited.IsUnlimitedTime());
            Assert.Contains(unlimited.GetRemainingTime(3, "0"), new[] { "03:00:00", "02:59:59" });

            // Two hours started 110 minutes ago leave 10 minutes.
            unlimited.Setup(2, DateTime.Now.AddMinutes(-110));
            unlimited.Load();
            unlimited.Update();
            Assert.Contains(unlimited.GetRemainingTime(3, "0"), new[] { "00:10:00", "00:09:59" });

            // Two hours started three hours ago have passed, so the default "0" given as the
            // second argument is returned.
            unlimited.Setup(2, DateTime.Now.AddHours(-3));
            unlimited.Load();
            Assert.False(unlimited.IsUnlimitedTime());
            Assert.Equal("0", unlimited.GetRemainingTime(3, "0"));
        }

        [Fact]
        public void LevelResultsKeepTheBest()
        {
            Boot.Start();
            GameManager gm = GameManager.Instance;
            // For each result the lower second value is kept out: 2 over 1, 3000 over 1000, 3 over
            // 0, and a level never saved reads 0.
            gm.SetLevelResult(5, 2);
            gm.SetLevelResult(5, 1);
            gm.SetLevelScore(5, 3000);
            gm.SetLevelScore(5, 1000);
            gm.SetLevelResultEvent(5, 3);
            gm.SetLevelResultEvent(5, 0);
            Assert.Equal(2, gm.GetLevelResult(5));
            Assert.Equal(3000, gm.GetLevelScore(5));
            Assert.Equal(3, gm.GetLevelResultEvent(5));
            Assert.Equal(0, gm.GetLevelResult(6));
        }

        [Fact]
        public void LivesStayBetweenZeroAndTenAndUnlimitedTimeTakesNone()
        {
            Boot.Start();
            GameManager gm = GameManager.Instance;
            // Twelve deductions and twelve additions go past both ends; the lives stop at 0 and at
            // 10.
            for (int i = 0; i < 12; i++)
                gm.DeduceLives();
            Assert.Equal(0, gm.GetLives());
            Assert.Equal(0, PlayerPrefs.GetInt("Lives"));
            for (int i = 0; i < 12; i++)
                gm.AddLives();
            Assert.Equal(10, gm.GetLives());
            Assert.Equal("FULL", gm.GetTimeToNextLive());
            // When lives are full, no "FullLives" push is left scheduled.
            Assert.False(gm.m_PushMgr.m_Scheduled.ContainsKey("FullLives"));

            gm.AddUnlimitedLifeTime(1);
            // During unlimited time a deduction leaves the lives at 10.
            gm.DeduceLives();
            Assert.Equal(10, gm.GetLives());
        }
    }
}
