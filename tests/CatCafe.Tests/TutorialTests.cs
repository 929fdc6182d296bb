/*
 * Plays each tutorial level through taps and clicks and checks talk lines against tutorial preset
 * text, along with money, saved progress and printed log lines. StartAt writes the level's saved
 * state, starts, clicks past the title and waits out the opening. Talk lines advance by tapping
 * after the half-second each line needs. Fights are lost by letting the clock run out and won by
 * tapping or clicking talk points. Level tests end with Restart, which checks the line the next
 * start shows. One test checks preset money totals instead of playing.
 */
using CatCafeHost;
using SolroVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// T1–T5: the tutorial from a fresh save to the main scene, with taps and clicks only. Each
    /// level starts from the save the level before leaves, and ends by quitting and starting again.
    /// </summary>
    public class TutorialTests : GameTest
    {
        [Fact]
        public void Level1TalksServesTheFirstCustomerAndDrawsATicket()
        {
            StartAt(TutorialState.Level_1);
            Assert.Equal(TP(1), Talk());
            Assert.Equal("S001", Engine.FindByPath("CharacterUI/ClerkImage").GetComponent<Image>().sprite.name);
            TapTalk();
            Player.Tap(360, 640);               // too soon: the line shows for half a second first
            Assert.Equal(TP(2), Talk());
            TapTalk();
            TapTalk();
            Assert.Equal(TP(4), Talk());

            Player.Wait(1f);
            // Serving customer 1 pays 10. That 10 later counts toward the clerk's price.
            Serve("1");
            Assert.True(Printed("[se] SE03"));
            Assert.Equal("10", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Player.Wait(1f);
            for (int n = 6; n <= 10; n++)
            {
                TapTalk();
                Assert.Equal(TP(n), Talk());
                Assert.Equal(n == 8, Player.IsShown("UserCanvas/TutorialMask"));
            }
            Assert.True(Player.IsShown("TopUI/TutorialMask"));

            Player.Wait(0.6f);
            Click("TopUI/Lottery");
            Player.Wait(0.5f);
            Click("LotteryUI/UIGroup/Tickets/Ticket5");
            Player.Wait(1.5f);
            Assert.StartsWith("獲得", Player.TextAt("Dialog3/Text"));
            Click("Dialog3/OkBtn");
            // Drawing ticket 5 leaves a count of 5. The lottery button is then not interactable,
            // so this is the only draw.
            Assert.Equal(5, Save.LotteryData.Count);
            Assert.Equal("not interactable", Player.Click("TopUI/Lottery"));
            Assert.Equal(TP(11), Talk());
            TapTalk();
            TapTalk();
            Player.Wait(0.5f);
            Assert.True(Printed("[analytics] Help1 step=1"));
            // The saved state moves to Level_2_1 before any restart.
            Assert.Equal((int)TutorialState.Level_2_1, Save.TutorialData.State);

            Restart();
            Assert.Equal(TP(13), Talk());
            Assert.Equal(5, Save.LotteryData.Count);
        }

        [Fact]
        public void Level1AddCustomerGaugeBringsACustomerOnTheTwentiethPress()
        {
            StartAt(TutorialState.Level_1);
            TalkThrough(2, 4);
            Player.Wait(1f);
            Serve("1");
            Player.Wait(4f);                    // the served customer walks out
            // The tutorial's own CustomerSystem counts customers in the scene; the served one has
            // already left.
            SolroVio.Tutorial.CustomerSystem customers = Core.GetSystem<SolroVio.Tutorial.CustomerSystem>();
            Assert.Equal(0, customers.GetCurrentCustomerCount());

            // Each press fills the gauge by a twentieth. Nineteen presses give 0.95 and still no
            // customer; the twentieth fills it and brings one.
            for (int i = 0; i < 19; i++)
            {
                Click("UserCanvas/AddCustomer/Button");
            }
            Assert.Equal(0.95f, Engine.FindByPath("UserCanvas/AddCustomer/Value").GetComponent<Image>().fillAmount, 3);
            Assert.Equal(0, customers.GetCurrentCustomerCount());
            Click("UserCanvas/AddCustomer/Button");
            Assert.Equal(1, customers.GetCurrentCustomerCount());
        }

        [Fact]
        public void Level2_1FightsBoss34AndRepeatsALostFight()
        {
            Saved("Money", 10);
            StartAt(TutorialState.Level_2_1);
            Assert.True(Printed("[bgm] BGM03"));
            Assert.Equal(TP(13), Talk());
            TalkThrough(14, 17);
            TapTalk();
            Player.Wait(1.5f);
            Assert.True(Printed("[story] Boss34_Before"));
            Transform hp = Engine.FindByPath("CustomerPKUI/SelectOption/HpButton").transform;
            // The HP button comes after the tutorial mask among its siblings, so it is drawn above
            // the mask and can be clicked.
            Assert.True(hp.GetSiblingIndex() > Engine.FindByPath("CustomerPKUI/SelectOption/TutorialMask").transform.GetSiblingIndex());

            Click("CustomerPKUI/SelectOption/HpButton");
            Player.Wait(14f);                   // no taps: the 10 s run out and the fight is lost
            Assert.Equal(TP(18), Talk());
            Assert.Equal("10", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Log.Clear();
            TapTalk();
            Assert.True(Printed("[bgm] BGM03"));
            Assert.True(Printed("[story] Boss34_Before"));

            Player.Wait(1.5f);
            Click("CustomerPKUI/SelectOption/HpButton");
            // Six taps win the HP fight for 150, so money becomes 10 + 150 = 160. The defeat count
            // sits at zero-based index 33.
            for (int i = 0; i < 6; i++)
            {
                Player.Tap(360, 700);
            }
            Assert.Equal("金錢 +150\n", Player.TextAt("CustomerPKUI/EndFrame/LayoutGroup/Money/Text"));
            Player.Wait(4f);
            Assert.Equal(TP(19), Talk());
            Assert.Equal("160", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Assert.Equal(1, Save.DefeatCountData[33].DefeatCount);
            Assert.Equal((int)TutorialState.Level_2_2, Save.TutorialData.State);

            Restart();
            Assert.Equal(TP(23), Talk());
        }

        [Fact]
        public void Level2_2FightsBoss35ByTalkAndRepeatsALostFight()
        {
            // 160 is what Level_2_1 leaves.
            Saved("Money", 160);
            StartAt(TutorialState.Level_2_2);
            Assert.Equal(TP(23), Talk());
            TalkThrough(24, 24);
            TapTalk();
            Player.Wait(1.5f);
            Assert.True(Printed("[story] Boss35_Before"));

            Click("CustomerPKUI/SelectOption/TalkButton");
            Player.Wait(14f);
            Assert.Equal(TP(18), Talk());
            TapTalk();
            Player.Wait(1.5f);
            Click("CustomerPKUI/SelectOption/TalkButton");
            // Four clicks on shown talk points win the talk fight. Money becomes 160 + 150 = 310,
            // counted at index 34.
            for (int hit = 0; hit < 4; hit++)
            {
                Player.Wait(0.45f);             // a new set of points every 0.4 s
                ClickATalkPoint();
            }
            Player.Wait(4f);
            Assert.Equal(TP(25), Talk());
            Assert.Equal("310", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Assert.Equal(1, Save.DefeatCountData[34].DefeatCount);
            Assert.Equal((int)TutorialState.Level_3, Save.TutorialData.State);

            Restart();
            Assert.Equal(TP(27), Talk());
        }

        [Fact]
        public void Level3HiresClerk3AndPlaysHerStory()
        {
            Saved("Money", 310);                // customer 1 (10) and the two fights (150 each)
            StartAt(TutorialState.Level_3);
            Assert.Equal(TP(27), Talk());
            TapTalk();
            // Only the clerk button is unmasked in the bottom bar. Once the clerk panel opens,
            // that button cannot be pressed again and the mask moves into the panel.
            Assert.True(Player.IsShown("BottomUI/BG/TutorialMask"));
            Click("BottomUI/BG/Clerk");
            Player.Wait(1f);
            Assert.Equal("小黑", Player.TextAt("ClerkUI/GroupUI/CharacterNameText"));
            Assert.Equal("not interactable", Player.Click("BottomUI/BG/Clerk"));
            Assert.False(Player.IsShown("BottomUI/BG/TutorialMask"));
            Assert.True(Player.IsShown("ClerkUI/GroupUI/TutorialMask"));

            // Hiring clerk 3 plays her story and takes her price, which leaves 10 from 310. It
            // marks clerksData[2] and advances the state to Level_4.
            Click("ClerkUI/GroupUI/ChangeClerkBtn");
            Assert.True(Printed("[story] Clerk3_0_0"));
            Player.Wait(1f);
            Assert.Equal(TP(28), Talk());
            Assert.Equal("10", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Assert.True(Save.clerksData[2].HasClerk);
            Assert.Equal((int)TutorialState.Level_4, Save.TutorialData.State);

            Restart();
            Assert.Equal(TP(28), Talk());
        }

        [Fact]
        public void Level3WithoutTheClerksPriceSaysSoAndHiresNoOne()
        {
            // One less than clerk 3's preset price shows system preset 5's text in Dialog1, hires
            // no one and keeps the state at Level_3.
            Saved("Money", Preset<ClerkPreset>.Find(3).money - 1);
            StartAt(TutorialState.Level_3);
            TapTalk();
            Click("BottomUI/BG/Clerk");
            Player.Wait(1f);
            Click("ClerkUI/GroupUI/ChangeClerkBtn");

            Assert.Equal(Preset<SystemPreset>.Find(5).text, Player.TextAt("Dialog1/Text"));
            Assert.False(Save.clerksData[2].HasClerk);
            Assert.Equal((int)TutorialState.Level_3, Save.TutorialData.State);
        }

        [Fact]
        public void TheTutorialHandsOutEnoughToHireClerk3()
        {
            // Customer 1 and both bosses must together pay at least clerk 3's price. Neither boss
            // may take money on a loss, so repeated lost fights do not lower that total.
            int handedOut = Preset<CustomerPreset>.Find(1).money + Preset<BossCustomersPreset>.Find(34).money
                + Preset<BossCustomersPreset>.Find(35).money;
            Assert.True(handedOut >= Preset<ClerkPreset>.Find(3).money);
            Assert.Equal(0, Preset<BossCustomersPreset>.Find(34).loseMoney + Preset<BossCustomersPreset>.Find(35).loseMoney);
        }

        [Theory]
        [InlineData("Dialog2/YesBtn", true)]
        [InlineData("Dialog2/NoBtn", false)]
        public void Level4AsksForAReviewAndEndsInTheMainScene(string answer, bool opensReview)
        {
            StartAt(TutorialState.Level_4);
            Assert.Equal(TP(28), Talk());
            TapTalk();
            Assert.True(Printed("[analytics] Help2 step=2"));
            Assert.Equal(TP(29), Player.TextAt("Dialog2/Text"));

            Click(answer);
            Player.Wait(0.5f);
            Assert.Equal(opensReview, Log.Exists(line => line.StartsWith("[url] ")));
            Assert.True(Printed("[scene] MainScene"));
            Assert.Equal((int)TutorialState.Done, Save.TutorialData.State);

            Restart();
            Assert.True(Printed("[scene] MainScene"));
            Assert.False(Printed("[scene] TutorialScene"));
        }

        #region Helpers

        private void StartAt(TutorialState state)
        {
            // Level 1 writes no state, so it starts from whatever the save file holds; Restart
            // relies on this to keep the state the level left.
            if (state != TutorialState.Level_1)
            {
                Saved("TutorialState", (int)state);
            }
            Player.Start(SaveFile);
            Click("StartUI/AnyStart");
            // Levels 2-1 and 2-2 open with the boss's 3 s entrance.
            Player.Wait(3.5f);
        }

        private void Restart()
        {
            Player.Quit();
            // Clearing the log makes Printed see only the new run.
            Log.Clear();
            StartAt(TutorialState.Level_1);
        }

        private static string TP(int id)
        {
            // Expected lines come from the same preset data the game shows, looked up by id.
            return Preset<TutorialPreset>.Find(id).text;
        }

        private static string Talk()
        {
            return Player.TextAt("CharacterUI/Frame/Text");
        }

        // A tap anywhere, once the line has shown for half a second.
        private static void TapTalk()
        {
            Player.Wait(0.6f);
            Player.Tap(360, 640);
        }

        private static void TalkThrough(int first, int last)
        {
            // Taps once per line from first to last inclusive and checks each one, so (24, 24)
            // advances a single line.
            for (int n = first; n <= last; n++)
            {
                TapTalk();
                Assert.Equal(TP(n), Talk());
            }
        }

        // Holds the pointer on the walking customer.
        private static void Serve(string customer)
        {
            // The customer is named by its object name under SpriteCanvas, "1" for the first, and
            // the hold lands on its body image.
            HoldOn(Engine.FindByPath("SpriteCanvas/" + customer + "/Image/Body").transform);
        }

        private void ClickATalkPoint()
        {
            // Points are named 0 to 9. The first one shown is clicked, and the test fails if none
            // is shown.
            for (int i = 0; i < 10; i++)
            {
                if (Player.IsShown("CustomerPKUI/TalkGroup/PointGroup/" + i))
                {
                    Click("CustomerPKUI/TalkGroup/PointGroup/" + i);
                    return;
                }
            }
            Assert.Fail("no talk point shown");
        }

        #endregion
    }
}
