/*
 * Drives the main scene through the scripted Player to check the clerk features: the voice button
 * and its speech frame, the talk time slots, hiring, switching clerks, buying outfits, love levels
 * and events, and the story scene round trip. Each test seeds the save file with Saved, calls
 * StartMain, clicks UI paths and then checks several things: on-screen text, lines that
 * Engine.Print added to Log (tagged "[se]", "[story]", "[scene]" or "[analytics]"), values reread
 * with ES3.Load, and live state on Save or the Core systems. The private helpers open a clerk page
 * by id, read the shown clerk sprite, perform a horizontal swipe and gather a clerk's lines from
 * its preset.
 */
using System;
using System.Linq;
using CatCafeHost;
using SolroVio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J8, J13–J16, J44: talking to the clerk, hiring, switching, dressing, love events and the
    /// story scene.
    /// </summary>
    public class ClerkTests : GameTest
    {
        [Fact]
        public void TheClerkSaysALineWithItsVoiceAndTheFrameCloses()
        {
            StartMain();
            Click("CharacterUI/ClerkImage/VoiceBtn");

            // The chosen line may come from either the time-of-day talks or the plain talks, so it
            // is checked against both lists of clerk 1 in outfit 0.
            Assert.Contains(Player.TextAt("CharacterUI/Frame/Text"), AllLines(1, 0));
            // Only the prefix is matched, because which voice clip of clerk 1 in outfit 0 plays is
            // not fixed.
            Assert.Contains(Log, l => l.StartsWith("[se] Clerk1_0_"));

            // The 0.2 second margin lets the frame's display timer run out before its visibility
            // is checked.
            Player.Wait(ConstData.CHARACTER_FRAME_DISPLAY_TIME + 0.2f);
            Assert.False(Player.IsShown("CharacterUI/Frame"));
        }

        [Fact]
        public void EveryTimeOfDayFallsInExactlyOneTalkSlot()
        {
            // Walks every minute from 00:00 to 23:59 and counts the TIME_INTERVAL entries, each
            // written "start~end", that contain it; exactly one must match, so the slots neither
            // overlap nor leave a gap.
            for (int minute = 0; minute < 24 * 60; minute++)
            {
                TimeSpan now = TimeSpan.FromMinutes(minute);
                int matches = 0;
                foreach (string slot in ConstData.TIME_INTERVAL)
                {
                    string[] range = slot.Split('~');
                    matches += Tools.IsInTime(now, range[0], range[1]) ? 1 : 0;
                }
                Assert.True(matches == 1, $"{now}: {matches} slots");
            }
        }

        [Fact]
        public void WithNoMatchingSlotTheClerkStillTalks()
        {
            StartMain();
            // TIME_INTERVAL is static data shared by every test, so a copy is kept and written
            // back in the finally block; otherwise later tests would see the altered slots.
            string[] saved = (string[])ConstData.TIME_INTERVAL.Clone();
            try
            {
                for (int i = 0; i < saved.Length; i++)
                {
                    // Every slot becomes the same zero-length range; the assertion below only
                    // requires that some non-empty line is still shown.
                    ConstData.TIME_INTERVAL[i] = "00:00~00:00";
                }
                Click("CharacterUI/ClerkImage/VoiceBtn");
                Assert.False(string.IsNullOrEmpty(Player.TextAt("CharacterUI/Frame/Text")));
            }
            finally
            {
                // Array.Copy writes into the existing array instead of replacing it, so code
                // holding ConstData.TIME_INTERVAL sees the restored values.
                Array.Copy(saved, ConstData.TIME_INTERVAL, saved.Length);
            }
        }

        [Fact]
        public void HiringTakesTheMoneyPlaysTheStoryAndSavesTheClerk()
        {
            // Clerk 1 already owns and wears outfit 1, so the later check for "Clerk3_0" shows the
            // hired clerk starts in her own first outfit rather than the saved index.
            Saved("Money", 1000);
            Saved("ClerkData_1HasNewCloth", true);
            Saved("NowClerkClothIndex", 1);
            StartMain();
            // Clerk 3 is reached by pressing the right button twice from clerk 1.
            OpenClerk(3);
            Assert.Equal("$300", Player.TextAt("ClerkUI/GroupUI/ChangeClerkBtn/Text"));

            Click("ClerkUI/GroupUI/ChangeClerkBtn");
            Assert.Equal("要花費 $300 雇用小黑嗎？", Player.TextAt("SystemDialog/Dialog2/Text"));
            // A swipe behind the open dialog must not turn to another clerk.
            Swipe(600, 200);
            Assert.Equal("小黑", Player.TextAt("ClerkUI/GroupUI/CharacterNameText"));
            // The first Yes confirms the purchase.
            Click("SystemDialog/Dialog2/YesBtn");
            // The second Yes answers the follow-up question in the same dialog slot and takes the
            // "switch now" choice checked below.
            Click("SystemDialog/Dialog2/YesBtn");
            // Half a second lets the hiring story play in AvgScene and the game return to
            // MainScene.
            Player.Wait(0.5f);

            Assert.True(Printed("[story] Clerk3_0_0"));
            Assert.True(Printed("[analytics] BuyClerk clerk=小黑"));
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            // 1000 minus the $300 price leaves 700.
            Assert.Equal("700", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Assert.True(ES3.Load("ClerkData_3HasClerk", false));
            // "Switch now": she is at work in her first outfit (not clerk 1's), greets the player,
            // and her skill is on.
            Assert.True(Printed("[se] Clerk3_0_Start"));
            Assert.Equal("Clerk3_0", ClerkSprite());
            Assert.Equal(15, Core.GetUI<BottomUI>().ButtonClickCount);
        }

        [Fact]
        public void HiringWithTooLittleMoneyOnlyShowsTheNotice()
        {
            // 299 is one below the $300 price, the closest failing amount.
            Saved("Money", 299);
            StartMain();
            OpenClerk(3);
            Click("ClerkUI/GroupUI/ChangeClerkBtn");

            Assert.Equal("金錢不足。", Player.TextAt("SystemDialog/Dialog1/Text"));
            Click("SystemDialog/Dialog1/OkBtn");
            Assert.False(Printed("[scene] AvgScene"));
            Assert.Equal(299, Save.playerData.Money);
            // clerksData is zero-based, so index 2 holds clerk 3.
            Assert.False(Save.clerksData[2].HasClerk);
            // The shop owner (clerk 2) is never for sale.
            Click("ClerkUI/GroupUI/LeftBtn");
            Assert.False(Player.IsShown("ClerkUI/GroupUI/ChangeClerkBtn"));
        }

        [Fact]
        public void SwitchingReleasesTheOldSkillAndLaunchesTheNewOne()
        {
            Saved("ClerkData_4HasClerk", true);
            StartMain();
            // This value, read with clerk 1 at work, is the baseline; the values after the switch
            // show clerk 1's effect is removed and clerk 4's applied.
            Assert.Equal(15, Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine);
            Click("BottomUI/BG/Clerk");
            // A swipe to the right turns back a page: clerk 1 wraps to clerk 4.
            Swipe(150, 400);
            Assert.Equal("阿花", Player.TextAt("ClerkUI/GroupUI/CharacterNameText"));
            // A clerk already owned shows the work label on this button instead of a price.
            Assert.Equal("上班", Player.TextAt("ClerkUI/GroupUI/ChangeClerkBtn/Text"));

            Click("ClerkUI/GroupUI/ChangeClerkBtn");

            Assert.Equal(10, Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine);
            Assert.Equal(5, Core.GetSystem<TrainingSystem>().EloquenceAtkBuff);
            Assert.Equal(4, ES3.Load("NowClerkID", 0));
            Assert.True(Printed("[se] Clerk4_0_Start"));
            Assert.True(Player.IsShown("CharacterUI"));
            Assert.Equal("Clerk4_0", ClerkSprite());
        }

        [Fact]
        public void ASecondOutfitIsBoughtWithCatMoneyAndWorn()
        {
            // Outfit 2 costs 30 cat money, so 40 leaves 10 after the purchase.
            Saved("ItemData_CatMoney", 40);
            StartMain();
            Click("BottomUI/BG/Clerk");
            Click("ClerkUI/GroupUI/ChangeClothesBtn");
            Assert.Equal("要花費 30 貓幣開放換裝嗎？", Player.TextAt("SystemDialog/Dialog2/Text"));
            Click("SystemDialog/Dialog2/YesBtn");
            Player.Wait(0.5f);

            Assert.True(Printed("[story] Clerk1_1_0"));
            Assert.Equal("10", Player.TextAt("TopUI/CatMoney/CountText"));
            Assert.True(ES3.Load("ClerkData_1HasNewCloth", false));
            Assert.Equal(1, ES3.Load("NowClerkClothIndex", 0));
            // Once outfit 1 is worn, the voice lines come from the outfit 1 lists.
            Click("CharacterUI/ClerkImage/VoiceBtn");
            Assert.Contains(Player.TextAt("CharacterUI/Frame/Text"), AllLines(1, 1));

            // Once unlocked, the outfits cycle for free.
            Click("BottomUI/BG/Clerk");
            // A second press just switches outfits, with no dialog and no charge, so the balance
            // stays at 10.
            Click("ClerkUI/GroupUI/ChangeClothesBtn");
            Assert.False(Player.IsShown("SystemDialog/Dialog2"));
            Assert.Equal(10, Save.itemData.CatMoney);
        }

        [Fact]
        public void AnOutfitWithTooLittleCatMoneyOnlyShowsTheNotice()
        {
            Saved("ItemData_CatMoney", 29);
            StartMain();
            Click("BottomUI/BG/Clerk");
            Click("ClerkUI/GroupUI/ChangeClothesBtn");
            // Unlike hiring, the shortage is only reported after Yes on the confirmation dialog,
            // so Yes is pressed first.
            Click("SystemDialog/Dialog2/YesBtn");

            Assert.Equal("貓幣不足。", Player.TextAt("SystemDialog/Dialog1/Text"));
            Click("SystemDialog/Dialog1/OkBtn");
            Assert.Equal(29, Save.itemData.CatMoney);
            // clerksData[0] is clerk 1.
            Assert.False(Save.clerksData[0].HasNewCloth);
            Assert.False(Printed("[scene] AvgScene"));
        }

        [Fact]
        public void ALoveEventPlaysItsStory()
        {
            // The first entry puts clerk 1 at love level 2, which opens events 0 to 2; EV3 stays
            // locked.
            Saved("ClerkData_1LoveLevels", new int[] { 2, 1 });
            StartMain();
            Click("BottomUI/BG/Clerk");
            Assert.Equal("0%", Player.TextAt("ClerkUI/GroupUI/LoveBar/LoveText"));
            // Player.Click returns a refusal string instead of null when a button cannot be
            // pressed.
            Assert.Equal("not interactable", Player.Click("ClerkUI/GroupUI/EVBtnGroup/EV3"));

            Click("ClerkUI/GroupUI/EVBtnGroup/EV2");
            Assert.Equal("要觀看小橘的劇情嗎？（2）", Player.TextAt("SystemDialog/Dialog2/Text"));
            Click("SystemDialog/Dialog2/YesBtn");
            Player.Wait(0.5f);

            Assert.True(Printed("[story] Clerk1_0_2"));
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LoveExpCarriesIntoLevelsAndStopsAtTheTop()
        {
            Saved("ClerkData_1LoveExps", new int[] { 215, 0 });
            StartMain();
            Click("BottomUI/BG/Clerk");

            // 215 exp at level 1 carries into level 3 with 15 exp: love event 3 opens.
            Assert.Equal("15%", Player.TextAt("ClerkUI/GroupUI/LoveBar/LoveText"));
            // EV3 opening shows the carried level 3; No closes the dialog without playing the
            // story.
            Click("ClerkUI/GroupUI/EVBtnGroup/EV3");
            Click("SystemDialog/Dialog2/NoBtn");
            Assert.False(Tools.IsClerkLoveExpFull(1, 0));

            // Worked through: the 215 loaded exp became level 3 with 15 left, and 15 + 1000 = 1015
            // is stored while the level stays capped at 3 and the exp now counts as full.
            Save.AddNowClerkLoveExp(1000);
            Assert.Equal(new int[] { 3, 1 }, ES3.Load("ClerkData_1LoveLevels", new int[0]));
            Assert.Equal(new int[] { 1015, 0 }, ES3.Load("ClerkData_1LoveExps", new int[0]));
            Assert.True(Tools.IsClerkLoveExpFull(1, 0));
        }

        [Fact]
        public void TheStorySceneHidesAnEmptyNameAndGoesBack()
        {
            StartMain();
            Click("BottomUI/BG/Clerk");
            Click("ClerkUI/GroupUI/EVBtnGroup/EV0");
            Click("SystemDialog/Dialog2/YesBtn");

            Assert.Equal("AvgScene", SceneManager.GetActiveScene().name);
            // The frame is fetched before the one-frame wait so the same object's state is read
            // after the scene has updated it.
            GameObject nameFrame = Engine.FindByPath("NameFrame");
            Player.Wait(Player.FRAME);
            Assert.False(nameFrame.activeSelf);

            Player.Wait(0.5f);
            // Only scene and story lines are kept; GetRange(2, 3) skips the two logged while
            // starting up and requires AvgScene, the story and the return to MainScene in that
            // order.
            Assert.Equal(new[] { "[scene] AvgScene", "[story] Clerk1_0_0", "[scene] MainScene" },
                Log.FindAll(l => l.StartsWith("[scene]") || l.StartsWith("[story]")).GetRange(2, 3));
            Assert.True(Player.IsShown("CharacterUI"));
        }

        /// <summary>
        /// Starts on clerk 1 and presses the right button id − 1 times; each press must be
        /// accepted, with a null refusal.
        /// </summary>
        private static void OpenClerk(int id)
        {
            Assert.Null(Player.Click("BottomUI/BG/Clerk"));
            for (int i = 1; i < id; i++)
            {
                Assert.Null(Player.Click("ClerkUI/GroupUI/RightBtn"));
            }
        }

        private static string ClerkSprite()
        {
            // The name encodes clerk and outfit, for example "Clerk4_0" for clerk 4 in outfit 0.
            return Engine.FindByPath("CharacterUI/ClerkImage").GetComponent<Image>().sprite.name;
        }

        /// <summary>
        /// All three steps happen at y = 640; moving right to left turns forward a page, left to
        /// right turns back.
        /// </summary>
        private static void Swipe(float fromX, float toX)
        {
            Player.Touch(fromX, 640);
            Player.Drag(toX, 640);
            Player.Release();
        }

        private static string[] AllLines(int id, int cloth)
        {
            ClerkPreset preset = Preset<ClerkPreset>.Find(id);
            // Concatenates the time-of-day talks and the plain talks of one outfit so a test can
            // check whether the shown line belongs to it.
            return preset.timeTalks[cloth].Concat(preset.talks[cloth]).ToArray();
        }
    }
}
