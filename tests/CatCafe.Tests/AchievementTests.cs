/*
 * Tests that drive the game through its UI and its save store: a test may first put values under
 * save keys with Saved, then starts the main scene, clicks objects by path and checks shown
 * objects, texts, printed log lines and the values ES3 holds. They cover claiming achievement rows
 * and the top bar's claim mark, the login-day count kept from the stored last login time, and the
 * level-up that a claimed experience reward causes, up to and past the end of the level table.
 * Achievement rows are addressed by their ID as the row object's name, so the same paths find a
 * row wherever the list sorts it.
 */
using System;
using System.Linq;
using CatCafeHost;
using SolroVio;
using UnityEngine;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J41 claiming achievements and the top bar's mark, J42 the login days, J43 the level-up.
    /// </summary>
    public class AchievementTests : GameTest
    {
        /// <summary>
        /// Path of the list's rows; each row object is named by its achievement ID, as the expected
        /// names in the sort test show.
        /// </summary>
        private const string ROWS = "AchievementUI/UIGroup/ScrollRect/Content";
        /// <summary>
        /// The top bar's mark; the tests expect it shown exactly while some row can be claimed.
        /// </summary>
        private const string MARK = "TopUI/Ach/CanReceive";

        [Fact]
        public void ACompletedAchievementIsClaimedOnce()
        {
            // A fresh main save has its first login day: row 1 (5 cat coins) can be claimed.
            StartMain();
            Assert.True(Player.IsShown(MARK));
            Click("TopUI/Ach");

            // The list builds one row per achievement preset.
            Assert.Equal(Preset<AchievementPreset>.Length, Engine.FindByPath(ROWS).transform.childCount);
            Assert.Equal("初次登入", Player.TextAt(ROWS + "/1/Title"));
            Assert.Equal("登入遊戲 1 天。", Player.TextAt(ROWS + "/1/Description"));
            // Row 2 is not reached on a fresh save, so its button shows the unreached text and
            // refuses the click.
            Assert.Equal("未達成", Player.TextAt(ROWS + "/2/ReceiveBtn/Text"));
            Assert.Equal("not interactable", Player.Click(ROWS + "/2/ReceiveBtn"));

            Click(ROWS + "/1/ReceiveBtn");
            Assert.True(Printed("[se] SE06"));
            // The reward is written to the save at once and also updates the top bar's count.
            Assert.Equal(5, ES3.Load("ItemData_CatMoney", 0));
            Assert.Equal("5", Player.TextAt("TopUI/CatMoney/CountText"));
            Assert.True(Player.IsShown(ROWS + "/1/Received"));
            Assert.False(Player.IsShown(MARK));
            // A claimed row hides its button, so the same reward cannot be claimed twice.
            Assert.Equal("not shown", Player.Click(ROWS + "/1/ReceiveBtn"));
            Player.Quit();

            // Claimed stays claimed in the next session.
            Player.Start(SaveFile);
            Click("StartUI/AnyStart");
            Player.Wait(1f);
            Assert.False(Player.IsShown(MARK));
            Click("TopUI/Ach");
            Assert.False(Player.IsShown(ROWS + "/1/ReceiveBtn"));
            Assert.Equal(5, ES3.Load("ItemData_CatMoney", 0));
        }

        [Fact]
        public void TheMarkFollowsTheEasterEggAndClaimedRowsSortFirst()
        {
            // With row 1 already claimed there is nothing to claim, so the mark starts hidden.
            Saved("Achievement_1IsReceived", true);
            StartMain();
            Assert.False(Player.IsShown(MARK));

            // Clicking the level display completes row 11, which brings the mark back.
            Click("TopUI/Level");
            Assert.True(Player.IsShown(MARK));
            Click("TopUI/Ach");
            Click(ROWS + "/11/ReceiveBtn");
            Assert.False(Player.IsShown(MARK));

            // Reopened, the claimed rows 1 and 11 lead, then the rest by ID.
            Click("TopUI/Ach");
            // The two clicks close and reopen the panel, so the list is built again in its sorted
            // order.
            Click("TopUI/Ach");
            Transform content = Engine.FindByPath(ROWS).transform;
            Assert.Equal(new[] { "1", "11", "2", "3" },
                Enumerable.Range(0, 4).Select(i => content.GetChild(i).name).ToArray());
        }

        [Fact]
        public void ANewDayAddsALoginDay()
        {
            // Three days counted and a last login one day back: starting must count a fourth day
            // and store today's date as the last login.
            Saved("CumulativeLoginDays", 3);
            Saved("PreviousLoginTime", DateTime.Now.AddDays(-1));
            StartMain();
            Click("TopUI/Ach");
            Click("TopUI/Config");

            Assert.Equal(4, ES3.Load("CumulativeLoginDays", 0));
            Assert.Equal(DateTime.Now.Date, ES3.Load("PreviousLoginTime", DateTime.MinValue).Date);
        }

        [Fact]
        public void AClockBeforeTheLastLoginCountsNothing()
        {
            Saved("CumulativeLoginDays", 3);
            // A last login two days in the future, as after the clock is set back, must leave the
            // count at 3.
            Saved("PreviousLoginTime", DateTime.Now.AddDays(2));
            StartMain();
            Click("TopUI/Ach");

            Assert.Equal(3, ES3.Load("CumulativeLoginDays", 0));
        }

        [Fact]
        public void EnoughExpRaisesTheLevelShowsTheMessageAndWidensThePool()
        {
            Saved("Achievement_1IsReceived", true);
            Saved("LevelExp", 29);
            Saved("DefeatCountData_1Count", 1);
            StartMain();
            // Before the level-up the customer pool holds no level-2 customer.
            Assert.DoesNotContain(CustomerPool(), level => level == 2);
            Assert.False(Player.IsShown("LevelUpMsgUI"));

            // Row 3 (a boss defeated) gives Exp_Small: 3 exp, one past the 30 of level 1.
            Click("TopUI/Ach");
            Click(ROWS + "/3/ReceiveBtn");

            // 29 exp plus the 3 of row 3 is 32; 30 go to level 1, so level 2 starts with 2 exp and
            // the bar shows 2 of level 2's 60.
            Assert.Equal(2, ES3.Load("Level", 0));
            Assert.Equal(2, ES3.Load("LevelExp", -1));
            Assert.Equal("Lv.2", Player.TextAt("TopUI/Level/LevelText"));
            Assert.Equal("2 / 60", Player.TextAt("TopUI/Level/ExpText"));
            Assert.True(Player.IsShown("LevelUpMsgUI"));
            Assert.Contains(CustomerPool(), level => level == 2);
        }

        [Fact]
        public void TheLastLevelStopsLevellingAndShowsZeroOverZero()
        {
            // last is the number of level rows; saving it as the level with one exp short of its
            // threshold puts the player on the top row.
            int last = Preset<LevelPreset>.Length;
            Saved("Achievement_1IsReceived", true);
            Saved("Level", last);
            Saved("LevelExp", Preset<LevelPreset>.Find(last).exp - 1);
            Saved("DefeatCountData_1Count", 1);
            StartMain();
            Click("TopUI/Ach");
            Click(ROWS + "/3/ReceiveBtn");
            // One short plus 3 exp passes the last threshold by 2: the level becomes last + 1,
            // with no further threshold, so the bar reads 0 / 0.
            Assert.Equal(last + 1, ES3.Load("Level", 0));
            Assert.Equal("0 / 0", Player.TextAt("TopUI/Level/ExpText"));

            // Row 9 (one kind of boss defeated) gives 1 more exp: no level past the table.
            Click(ROWS + "/9/ReceiveBtn");
            // The level stays at last + 1 while exp keeps growing: 2 left over plus 1 is 3.
            Assert.Equal(last + 1, ES3.Load("Level", 0));
            Assert.Equal(3, ES3.Load("LevelExp", -1));
        }

        // The levels of the customers who may come now.
        private static int[] CustomerPool()
        {
            // Collects the level field of each preset in the customer system's current list.
            return Core.GetSystem<CustomerSystem>().CurrentPresets.Select(x => x.level).ToArray();
        }
    }
}
