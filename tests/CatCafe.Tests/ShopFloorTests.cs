/*
 * Exercises the shop floor in live play: customers are served by touching and dragging over them,
 * arrive from the twenty-press gauge, the carton, the ad bonus and offline time, and the Shiba Inu
 * pays cat money through a rewarded ad. Screen points come from Player.OnScreen on each object's
 * transform, so taps land where the object is drawn at that moment. Effects are counted from [se],
 * [bgm] and [ad] log lines and read from the UI, from CustomerSystem and from the save text, which
 * Flat strips of spaces so one pattern matches any spacing. The long waits rely on the spawn and
 * stay times noted beside them.
 */
using System;
using System.Collections.Generic;
using CatCafeHost;
using SolroVio;
using UnityEngine;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J2–J7: the shop floor (customers, tap gauge, carton, Shiba Inu, ad bonus, restart and offline time).
    /// </summary>
    public class ShopFloorTests : GameTest
    {
        /// <summary>
        /// The started game's CustomerSystem, fetched again on every access.
        /// </summary>
        private static CustomerSystem Customers => Core.GetSystem<CustomerSystem>();

        /// <summary>
        /// Screen point of the current customer at index, in the order of the system's current
        /// list.
        /// </summary>
        private static Vector2 CustomerPoint(int index)
        {
            return Player.OnScreen(Customers.GetCurrentCustomers()[index].GameObject.transform);
        }

        /// <summary>
        /// Taps the transform the given number of times, taking its screen point again before each
        /// tap in case it has moved.
        /// </summary>
        private void Press(Transform transform, int times)
        {
            for (int i = 0; i < times; i++)
            {
                Vector2 p = Player.OnScreen(transform);
                Player.Tap(p.x, p.y);
            }
        }

        /// <summary>
        /// Removes every space from the save text, so patterns such as "Money":15, match whatever
        /// spacing the writer uses; spaces inside values are removed too.
        /// </summary>
        private static string Flat()
        {
            return Player.SaveText().Replace(" ", "");
        }

        /// <summary>
        /// Counts log lines exactly equal to line, for sounds that must play a set number of times.
        /// </summary>
        private int Count(string line)
        {
            return Log.FindAll(x => x == line).Count;
        }

        [Fact]
        public void DraggingOverCustomersServesEachOnceAndSavesOnRelease()
        {
            // Two customers, with IDs 1 and 2, are in the shop at start.
            Saved("NowCustomerIDs", new List<int> { 1, 2 });
            StartMain();
            Assert.Equal(2, Customers.GetCurrentCustomerCount());

            Vector2 first = CustomerPoint(0);
            Player.Touch(first.x, first.y);
            // Two drags over the first customer still serve it only once.
            Player.Drag(first.x, first.y);
            Player.Drag(first.x, first.y);
            Vector2 second = CustomerPoint(1);
            Player.Drag(second.x, second.y);
            // The release writes the save that is checked below.
            Player.Release();

            // 10 + 5 coins, 2 + 1 exp, each visit counted once
            Assert.Equal(2, Count("[se] SE03"));
            Assert.Equal("15", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Assert.StartsWith("3 / ", Player.TextAt("TopUI/Level/ExpText"));
            string save = Flat();
            Assert.Contains("\"Money\":15,", save);
            Assert.Contains("\"LevelExp\":3,", save);
            Assert.Contains("\"ClickCountData_1Count\":1", save);
            Assert.Contains("\"ClickCountData_2Count\":1", save);

            // served customers walk out, leave the shop list and go back to the pool
            Player.Wait(4f);
            // Four seconds is long enough for both served customers to walk out.
            Assert.Equal(0, Customers.GetCurrentCustomerCount());
            Assert.Contains("\"NowCustomerIDs\":[]", Flat());
        }

        [Fact]
        public void TwentyGaugePressesBringOneCustomerAndNoneBeyondTheCap()
        {
            StartMain();
            // 19 presses leave the gauge one short, so no customer arrives yet.
            for (int i = 0; i < 19; i++)
            {
                Click("BottomUI/BG/AddCustomer/Button");
            }
            Assert.Equal(0, Customers.GetCurrentCustomerCount());
            Click("BottomUI/BG/AddCustomer/Button");
            Assert.Equal(1, Customers.GetCurrentCustomerCount());
            // Every press plays SE02, the one that fills the gauge included.
            Assert.Equal(20, Count("[se] SE02"));
        }

        [Fact]
        public void PressingTheCartonTenTimesPlaysTheCatAndBringsCustomers()
        {
            StartMain();
            // the carton comes within AUTO_ADD_CARTON_RANDOM_CYCLE_TIME (60..120 s)
            Player.Wait(121f);
            Transform carton = Customers.Carton.GameObject.transform;
            Assert.True(carton.gameObject.activeInHierarchy);

            // Nine presses leave the carton out; the tenth removes it, plays SE08 and starts the
            // clerk animation.
            Press(carton, 9);
            Assert.Equal(9, Count("[se] SE05"));
            Assert.True(carton.gameObject.activeSelf);
            Press(carton, 1);
            Assert.Equal(10, Count("[se] SE05"));
            Assert.True(Printed("[se] SE08"));
            Assert.False(carton.gameObject.activeSelf);
            Assert.True(Player.IsShown("AnimationUI/Clerk"));

            // After 1 s the animation has ended, five customers have come, and the sprite canvas
            // is back.
            Player.Wait(1f);
            Assert.Equal(5, Customers.GetCurrentCustomerCount());
            Assert.False(Player.IsShown("AnimationUI"));
            Assert.True(Player.IsShown("SpriteCanvas"));
        }

        [Fact]
        public void PressingTheShibaInuGivesCatMoneyOnce()
        {
            StartMain();
            // the dog comes within 150 s and stays 20 s
            Transform dog = Customers.ShibaInu.GameObject.transform;
            // Waits in one-second steps, at most 151, and stops as soon as the dog is active.
            for (int i = 0; i < 151 && !dog.gameObject.activeInHierarchy; i++)
            {
                Player.Wait(1f);
            }
            Assert.True(dog.gameObject.activeInHierarchy);

            Press(dog, 1);
            // Two seconds is enough for the rewarded ad and the payout.
            Player.Wait(2f);

            Assert.Equal(1, Count("[ad] rewarded"));
            Assert.Equal("5", Player.TextAt("TopUI/CatMoney/CountText"));
            Assert.Contains("\"ItemData_CatMoney\":5", Flat());
            Assert.False(Player.IsShown("AnimationUI"));
            // After the reward the UI returns to the character state.
            Assert.Equal(UIState.eCharacterUI, MonoInstance<MainManager>.GetInstance().GetCurrentUIState());
        }

        [Fact]
        public void TheAdButtonGivesACustomerBonusWithACountdown()
        {
            StartMain();
            Assert.False(Player.IsShown("TopUI/Ads"));
            // the offer comes after 120 s
            Player.Wait(121f);
            Assert.True(Player.IsShown("TopUI/Ads"));

            Click("TopUI/Ads");
            Player.Wait(0.5f);
            // Half a second into a 30-second countdown, the text reads 00:29.
            Assert.Equal("00:29", Player.TextAt("TopUI/Ads/Image/Text"));
            Assert.Equal("not interactable", Player.Click("TopUI/Ads"));

            Player.Wait(10f);
            // Within ten seconds of the bonus, at least three customers have come.
            Assert.True(Customers.GetCurrentCustomerCount() >= 3);

            Player.Wait(21f);
            // 0.5 + 10 + 21 = 31.5 s, past the 30-second countdown, so the button hides; the ad
            // was rewarded once in all.
            Assert.False(Player.IsShown("TopUI/Ads"));
            Assert.Equal(1, Count("[ad] rewarded"));
        }

        [Fact]
        public void CustomersComeBackAfterARestartAndTimeAwayAddsMore()
        {
            // The last time offline is set ten minutes in the past.
            Saved("OffLineDateTime", DateTime.Now.AddMinutes(-10));
            StartMain();
            // 10 minutes away: 3 customers
            Assert.Equal(3, Customers.GetCurrentCustomerCount());
            // Twenty presses fill the gauge once, adding one customer to the three.
            for (int i = 0; i < 20; i++)
            {
                Click("BottomUI/BG/AddCustomer/Button");
            }
            Assert.Equal(4, Customers.GetCurrentCustomerCount());

            Player.Quit();
            StartMain();
            // A restart with no time away brings back the same 4 customers.
            Assert.Equal(4, Customers.GetCurrentCustomerCount());

            Player.Quit();
            Saved("OffLineDateTime", DateTime.Now.AddDays(-1));
            StartMain();
            // a day away fills up to the offline cap: 10, +5 by clerk 1's skill
            Assert.Equal(15, Customers.GetCurrentCustomerCount());
        }

        /// <summary>
        /// Touches the first customer, then each frame drags onto the first customer not yet
        /// leaving, until the SE03 count reaches count or 300 drags pass. The count covers the
        /// whole log, so Serve(15) right after Serve(14) serves just one more.
        /// </summary>
        private void Serve(int count)
        {
            Vector2 p = CustomerPoint(0);
            Player.Touch(p.x, p.y);
            for (int frame = 0; frame < 300 && Count("[se] SE03") < count; frame++)
            {
                // Served customers switch to Leave, so they are skipped to reach the next one
                // still waiting.
                OnClickObject next = Customers.GetCurrentCustomers().Find(x => ((Customer)x).Movement.action != ENUM_CAIState.Leave);
                p = Player.OnScreen(next.GameObject.transform);
                Player.Drag(p.x, p.y);
            }
            Player.Release();
        }

        [Fact]
        public void CustomersAreNotServedOffTheCharacterPanelOrUnderADialog()
        {
            Saved("NowCustomerIDs", new List<int> { 1 });
            StartMain();

            // With the clerk panel open, a touch on a customer must not serve it.
            Click("BottomUI/BG/Clerk");
            Vector2 p = CustomerPoint(0);
            Player.Touch(p.x, p.y);
            Player.Drag(p.x, p.y);
            Player.Release();
            // Clicking the panel's background closes it before the dialog check.
            Click("ClerkUI/BG");

            // Opens a one-button dialog; a touch under it must not serve either.
            Game.OpenDialog1Button("x", null);
            p = CustomerPoint(0);
            Player.Touch(p.x, p.y);
            Player.Drag(p.x, p.y);
            Player.Release();

            Assert.False(Printed("[se] SE03"));
            Assert.Equal(0, Save.playerData.Money);
            Assert.Equal(1, Customers.GetCurrentCustomerCount());
        }

        [Fact]
        public void TheFifteenthServedCustomerBringsABoss()
        {
            // Fifteen customers are placed so that a fifteenth can be served.
            Saved("NowCustomerIDs", new List<int> { 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3 });
            StartMain();

            Serve(14);
            Assert.False(Printed("[bgm] BGM03"));
            // Serve counts from the start of the log, so this serves just the fifteenth.
            Serve(15);
            Assert.True(Printed("[bgm] BGM03"));
            // The boss's HasAppeared flag is written to the save.
            Assert.Contains("HasAppeared\":true", Flat());
        }

        [Fact]
        public void TheTapPurchaseBringsThreeUpToTheCapAndTheButtonReturnsWhenOneLeaves()
        {
            // The tap purchase is owned from the start.
            Saved("IsHasAddTap", true);
            Saved("NowCustomerIDs", new List<int> { 1, 2, 3, 1, 2, 3, 1, 2 });
            StartMain();
            for (int i = 0; i < 20; i++)
            {
                Click("BottomUI/BG/AddCustomer/Button");
            }
            // Eight customers plus the purchase's three would be 11, but the count stops at the
            // cap of 10.
            Assert.Equal(10, Customers.GetCurrentCustomerCount());
            // At the cap the gauge is hidden.
            Assert.False(Player.IsShown("BottomUI/BG/AddCustomer"));

            Serve(1);
            // The served customer leaves within 4 s, bringing the count to 9, below the cap, so
            // the gauge shows again.
            Player.Wait(4f);
            Assert.Equal(9, Customers.GetCurrentCustomerCount());
            Assert.True(Player.IsShown("BottomUI/BG/AddCustomer"));
        }

        [Fact]
        public void HoldingTheCartonCountsOncePressAndAnUnpressedDogLeaves()
        {
            StartMain();
            Player.Wait(121f);
            Vector2 p = Player.OnScreen(Customers.Carton.GameObject.transform);
            // Holding a single touch for a second counts as one press.
            Player.Touch(p.x, p.y);
            Player.Wait(1f);
            Player.Release();
            Assert.Equal(1, Count("[se] SE05"));

            Transform dog = Customers.ShibaInu.GameObject.transform;
            for (int i = 0; i < 151 && !dog.gameObject.activeInHierarchy; i++)
            {
                Player.Wait(1f);
            }
            // The dog stays 20 s, so 25 s more makes sure it has left unpressed.
            Player.Wait(25f);
            Assert.False(dog.gameObject.activeInHierarchy);
            Assert.False(Printed("[ad] rewarded"));
        }

        [Fact]
        public void AnAdClosedEarlyGivesNeitherBonusNorCatMoney()
        {
            StartMain();
            Player.Wait(121f);
            // Makes the rewarded ad report that it was not watched; the finally block restores the
            // default for other tests.
            AdNetwork.RewardedAd.WatchResultForTest = false;
            try
            {
                Click("TopUI/Ads");
                Player.Wait(4f);
                // The closed ad hides the countdown image and adds no customers.
                Assert.False(Player.IsShown("TopUI/Ads/Image"));
                Assert.Null(Player.Click("TopUI/Ads"));
                Assert.Equal(0, Customers.GetCurrentCustomerCount());

                Transform dog = Customers.ShibaInu.GameObject.transform;
                for (int i = 0; i < 151 && !dog.gameObject.activeInHierarchy; i++)
                {
                    Player.Wait(1f);
                }
                Press(dog, 1);
                Player.Wait(2f);
                // The unwatched ad paid no cat money for the dog either.
                Assert.DoesNotContain("ItemData_CatMoney\":5", Flat());
                Assert.Equal(UIState.eCharacterUI, MonoInstance<MainManager>.GetInstance().GetCurrentUIState());
            }
            finally
            {
                AdNetwork.RewardedAd.WatchResultForTest = true;
            }
        }

        [Fact]
        public void AClockBeforeTheSavedTimeAddsNoOneAndPausingWritesTheTime()
        {
            // The saved time is a day ahead, so elapsed time is negative and no customers are
            // added.
            Saved("OffLineDateTime", DateTime.Now.AddDays(1));
            StartMain();
            Assert.Equal(0, Customers.GetCurrentCustomerCount());

            // Pausing writes the current time; only its date part is compared.
            Engine.Pause(true);
            Assert.Contains("\"OffLineDateTime\": \"" + DateTime.Now.ToString("yyyy-MM-dd"), Player.SaveText());
        }
    }
}
