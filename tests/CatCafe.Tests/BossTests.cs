/*
 * Tests of the boss encounter: customers are served one at a time by holding their sprites, each
 * serve counted by one SE03 line, and the fifteenth serve brings a boss with its music and banner
 * unless every boss open at the level is blacklisted. After the boss's opening talk the select
 * panel offers a timed tap battle, a talk battle fought by clicking shown points, or an apology,
 * and the tests check the end frame's texts against the boss preset and the money, love, defeat
 * and apology values kept in the save. StartWithCustomers, ServeCustomers and OpenSelectOption
 * must run in that order; OpenSelectOption returns the boss ID read from the printed story label.
 */
using System.Collections.Generic;
using CatCafeHost;
using SolroVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J9–J12: a boss comes after 15 served customers; the tap battle, the talk battle and the apology.
    /// </summary>
    public class BossTests : GameTest
    {
        /// <summary>
        /// Prefix of the battle panel's paths; with its slash trimmed it names the panel itself.
        /// </summary>
        private const string PK = "CustomerPKUI/";

        [Fact]
        public void FifteenServedCustomersBringABossWithItsMusicAndBanner()
        {
            StartWithCustomers();
            ServeCustomers(14);
            // Fourteen serves do not bring the boss music; the fifteenth does.
            Assert.False(Printed("[bgm] BGM03"));

            ServeCustomers(1);
            Assert.True(Printed("[bgm] BGM03"));
            Assert.True(Player.IsShown("BossAppearUI"));
            Assert.False(Player.IsShown("CharacterUI"));
            // While the banner shows, a click on the clerk is reported as blocked.
            Assert.Equal("blocked by BottomUI", Player.Click("BottomUI/BG/Clerk"));

            int id = OpenSelectOption();
            Assert.True(Player.IsShown("TopUI/Mask"));
            Assert.False(Player.IsShown(PK + "HPFrame"));
            // Showing a boss marks it as having appeared in the save.
            Assert.True(ES3.Load<bool>($"DefeatCountData_{id}HasAppeared", false));
        }

        [Fact]
        public void NoEligibleBossMeansNoBossAppears()
        {
            // Level 1 offers bosses 1 to 3 only.
            for (int id = 1; id <= 3; id++)
            {
                // Every boss that level 1 can pick is blacklisted here.
                Saved($"DefeatCountData_{id}IsBlacklist", true);
            }
            StartWithCustomers();
            ServeCustomers(15);
            // Waits 5 seconds past the fifteenth serve, longer than the 4.5 seconds
            // OpenSelectOption allows a boss to reach its opening talk.
            Player.Wait(5f);

            Assert.False(Printed("[bgm] BGM03"));
            Assert.DoesNotContain(Log, line => line.StartsWith("[story] Boss"));
            Assert.True(Player.IsShown("CharacterUI"));
        }

        [Fact]
        public void TapBattleWonByTappingGivesTheRewardTheSaveHolds()
        {
            StartWithCustomers();
            ServeCustomers(15);
            int id = OpenSelectOption();
            BossCustomersPreset boss = Preset<BossCustomersPreset>.Find(id);
            // Money before the fight, to measure the reward or loss against.
            int money = ES3.Load<int>("Money", 0);

            Click(PK + "SelectOption/HpButton");
            // The tap battle's timer starts at ten seconds.
            Assert.Equal("10.00", Player.TextAt(PK + "HPFrame/TimeText"));
            int taps = 0;
            while (!Player.IsShown(PK + "EndFrame"))
            {
                // Taps the screen at (200, 900), counting taps, until the end frame shows.
                Player.Tap(200, 900);
                taps++;
            }

            // HP level 1 deals 10 a tap.
            Assert.Equal((boss.outHp + 9) / 10, taps);
            // The taps needed are outHp divided by 10, rounded up: an outHp of 95 takes (95 + 9) /
            // 10 = 10 taps; each tap also prints one SE07 line.
            Assert.Equal(taps, Log.FindAll(line => line == "[se] SE07").Count);
            // A win shows the preset's money and love, adds the money to the saved total, sets the
            // first entry of clerk 1's love exps to the love and counts one defeat.
            Assert.Equal($"金錢 +{boss.money}\n", Player.TextAt(PK + "EndFrame/LayoutGroup/Money/Text"));
            Assert.Equal($"好感 +{boss.love}", Player.TextAt(PK + "EndFrame/LayoutGroup/Love/Text"));
            Assert.Equal(money + boss.money, ES3.Load<int>("Money", 0));
            Assert.Equal(boss.love, ES3.Load<int[]>("ClerkData_1LoveExps", null)[0]);
            Assert.Equal(1, ES3.Load<int>($"DefeatCountData_{id}Count", 0));
        }

        [Fact]
        public void TapBattleLostWhenTheTimeRunsOut()
        {
            StartWithCustomers();
            ServeCustomers(15);
            int id = OpenSelectOption();
            BossCustomersPreset boss = Preset<BossCustomersPreset>.Find(id);
            int money = ES3.Load<int>("Money", 0);

            Click(PK + "SelectOption/HpButton");
            // After one tap, 8 of the 10 seconds turn the timer red without ending the battle; 2
            // more seconds end it as a loss.
            Player.Tap(200, 900);
            Player.Wait(8f);
            Assert.Equal(Color.red, Engine.FindByPath(PK + "HPFrame/TimeText").GetComponent<Text>().color);
            Assert.False(Player.IsShown(PK + "EndFrame"));
            Player.Wait(2f);

            Assert.True(Player.IsShown(PK + "EndFrame"));
            // A loss shows and takes away the preset's loseMoney, hides the exp line and counts no
            // defeat.
            Assert.Equal($"金錢 -{boss.loseMoney}\n", Player.TextAt(PK + "EndFrame/LayoutGroup/Money/Text"));
            Assert.False(Player.IsShown(PK + "EndFrame/LayoutGroup/Exp"));
            Assert.Equal(money - boss.loseMoney, ES3.Load<int>("Money", 0));
            Assert.Equal(0, ES3.Load<int>($"DefeatCountData_{id}Count", 0));
        }

        [Fact]
        public void TalkBattleDamagesOnlyOnShownPointsThatAreHit()
        {
            StartWithCustomers();
            ServeCustomers(15);
            int id = OpenSelectOption();
            BossCustomersPreset boss = Preset<BossCustomersPreset>.Find(id);

            Click(PK + "SelectOption/TalkButton");
            Image hp = Engine.FindByPath(PK + "HPFrame/Hp").GetComponent<Image>();
            // A plain screen tap in the talk battle leaves the HP bar full and plays no SE01.
            Player.Tap(200, 900);
            Assert.Equal(1f, hp.fillAmount);
            Assert.False(Printed("[se] SE01"));

            string point = ShownPoint();
            Assert.NotNull(point);
            // A clicked point hides, plays SE01 and takes 10 off talkHp: with a talkHp of 100 the
            // bar falls to 0.9.
            Click(point);
            Assert.False(Player.IsShown(point));
            Assert.True(Printed("[se] SE01"));
            // Eloquence level 1 deals 10 a hit.
            Assert.Equal(1f - 10f / boss.talkHp, hp.fillAmount, 3);

            // Clicks each point as it appears, waiting 0.1 seconds while none is shown, until the
            // end frame; then no point stays shown and one defeat is saved.
            while (!Player.IsShown(PK + "EndFrame"))
            {
                point = ShownPoint();
                if (point == null)
                {
                    Player.Wait(0.1f);
                    continue;
                }
                Click(point);
            }
            Assert.Null(ShownPoint());
            Assert.Equal(1, ES3.Load<int>($"DefeatCountData_{id}Count", 0));
        }

        [Fact]
        public void ApologyRaisesCountAndRankThenTheCafeComesBack()
        {
            // A saved apology count of 2 becomes 3 after the apology, with rank 2.
            Saved("ApologizeExp", 2);
            StartWithCustomers();
            ServeCustomers(15);
            OpenSelectOption();

            Click(PK + "SelectOption/ApologizeButton");
            Assert.Equal(3, ES3.Load<int>("ApologizeExp", 0));
            Assert.Equal(2, ES3.Load<int>("ApologizeLevel", 0));
            Assert.True(Player.IsShown(PK + "EndFrame"));
            // Apologising ends the battle at once, with no money line in the end frame.
            Assert.False(Player.IsShown(PK + "EndFrame/LayoutGroup/Money"));

            // The log is cleared so the 3.5-second wait can be checked to print only BGM01, after
            // which the panel and the mask are gone.
            Log.Clear();
            Player.Wait(3.5f);
            Assert.Equal(new List<string> { "[bgm] BGM01" }, Log);
            Assert.True(Player.IsShown("CharacterUI"));
            Assert.False(Player.IsShown(PK.TrimEnd('/')));
            Assert.False(Player.IsShown("TopUI/Mask"));
            Click("BottomUI/BG/Personal");
            // The personal panel's apology row shows the new rank.
            Assert.Equal("Lv.2", Player.TextAt("PersonalUI/UIGroup/TrainingType/Apologize/Level"));
        }

        private void StartWithCustomers()
        {
            // Saves ten customers of preset ID 1 as the current ones before the main scene starts.
            Saved("NowCustomerIDs", new List<int> { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 });
            StartMain();
        }

        /// <summary>
        /// Waits through the banner and the boss's opening talk; returns the boss ID.
        /// </summary>
        private int OpenSelectOption()
        {
            // 4.5 seconds cover the banner and the opening talk; the ID is then cut from the story
            // label, so "[story] Boss2_Before" gives 2.
            Player.Wait(4.5f);
            string story = Log.Find(line => line.StartsWith("[story] Boss"));
            Assert.NotNull(story);
            Assert.True(Player.IsShown(PK + "SelectOption"));
            return int.Parse(story.Substring("[story] Boss".Length).Replace("_Before", ""));
        }

        /// <summary>
        /// Serves this many customers, one at a time (touch, hold, release), summoning more as needed.
        /// </summary>
        private void ServeCustomers(int count)
        {
            // served grows only by the SE03 lines each hold printed, so a hold that serves nobody
            // is repeated; with no waiting customer the add button is clicked 20 times and 0.3
            // seconds pass before looking again.
            for (int served = 0; served < count;)
            {
                GameObject body = WaitingCustomer();
                if (body == null)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        Click("BottomUI/BG/AddCustomer/Button");
                    }
                    Player.Wait(0.3f);
                    continue;
                }
                int before = Log.FindAll(line => line == "[se] SE03").Count;
                HoldOn(body.transform);
                served += Log.FindAll(line => line == "[se] SE03").Count - before;
            }
        }

        /// <summary>
        /// Returns the first object tagged Customer under SpriteCanvas whose grandparent's instance
        /// ID maps to a Customer that is not leaving, or null.
        /// </summary>
        private static GameObject WaitingCustomer()
        {
            CustomerSystem customers = Core.GetSystem<CustomerSystem>();
            foreach (Transform t in Engine.FindByPath("SpriteCanvas").GetComponentsInChildren<Transform>())
            {
                if (t.gameObject.tag == "Customer")
                {
                    Customer customer = customers.GetCustomer(t.parent.parent.gameObject.GetInstanceID()) as Customer;
                    if (customer != null && customer.Movement.action != ENUM_CAIState.Leave)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        private static string ShownPoint()
        {
            // Checks point slots 0 to 9 in order and returns the path of the first one shown, or
            // null.
            for (int i = 0; i < 10; i++)
            {
                if (Player.IsShown(PK + "TalkGroup/PointGroup/" + i))
                {
                    return PK + "TalkGroup/PointGroup/" + i;
                }
            }
            return null;
        }
    }
}
