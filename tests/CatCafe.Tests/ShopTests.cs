/*
 * Checks the item shop and the in-app store: buying sign boards, coffee beans and cakes with cat
 * money, using them, purchases and restores through the AppStore Store class, and how the buttons
 * behave offline. The constructor and Dispose both clear Store's test state, so products marked
 * paid or owned in one test do not carry into the next. Items are addressed as Item1 to Item3
 * under the item list, and store calls log [store] lines that the tests match. Save state is
 * checked both in memory and in the save text written on Quit.
 */
using System;
using AppStore;
using CatCafeHost;
using SolroVio;
using UnityEngine;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J28–J34: items for cat money, using them, in-app purchases through the store stand-in and
    /// their restore.
    /// </summary>
    public class ShopTests : GameTest, IDisposable
    {
        /// <summary>
        /// Path prefix of the item rows in the item list.
        /// </summary>
        private const string Items = "ItemList/Viewport/Content/";
        /// <summary>
        /// Buy button of the product checked in the purchase tests.
        /// </summary>
        private const string NoBossBtn = "ShopItemList/Viewport/Content/ShopItem3/BuyBtn";

        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test.
        /// </summary>
        public ShopTests()
        {
            Store.ClearForTest();
        }

        /// <summary>
        /// Declared with new, so it hides the base Dispose; it clears the store state, then calls
        /// the base.
        /// </summary>
        public new void Dispose()
        {
            Store.ClearForTest();
            base.Dispose();
        }

        /// <summary>
        /// Enters the main scene with a finished tutorial on this network and platform (the engine
        /// resets both when the game starts).
        /// </summary>
        private void StartMainOn(NetworkReachability network, RuntimePlatform platform)
        {
            Saved("TutorialState", (int)TutorialState.Done);
            Player.Start(SaveFile);
            // Set after Player.Start and before the click on AnyStart, so the values chosen here
            // are in place when the main scene loads.
            Application.internetReachability = network;
            Application.platform = platform;
            Click("StartUI/AnyStart");
            Player.Wait(1f);
        }

        private void OpenItems()
        {
            Click("BottomUI/BG/Shop");
            Click("ShopUI/ToggleGroup/Item");
        }

        /// <summary>
        /// Number of customers currently in the shop.
        /// </summary>
        private int Customers()
        {
            return Core.GetSystem<SolroVio.CustomerSystem>().GetCurrentCustomerCount();
        }

        [Fact]
        public void J28_BuyingASignBoardSpendsCatMoneyAndShowsTheCount()
        {
            // 25 cat money against a price of 10 leaves 15 after the purchase.
            Saved("ItemData_CatMoney", 25);
            StartMain();
            OpenItems();
            Assert.Equal("10", Player.TextAt(Items + "Item1/BuyBtn/Text"));

            Click(Items + "Item1/BuyBtn");
            Assert.Equal("要購買看板嗎？\n目前貓幣：25", Player.TextAt("Dialog2/Text"));
            Click("Dialog2/YesBtn");

            // The use button shows the number owned.
            Assert.Equal("使用（1）", Player.TextAt(Items + "Item1/UseBtn/Text"));
            Assert.Equal("15", Player.TextAt("TopUI/CatMoney/CountText"));
            Assert.True(Printed("[analytics] BuyShopItem item=看板"));
            Player.Quit();
            Assert.Contains("\"ItemData_Kanban\": 1", Player.SaveText());
            Assert.Contains("\"ItemData_CatMoney\": 15", Player.SaveText());
        }

        [Fact]
        public void J28_TooLittleCatMoneyShowsItsDialogAndBuysNothing()
        {
            // 29 cat money is not enough for Item3.
            Saved("ItemData_CatMoney", 29);
            StartMain();
            OpenItems();

            Click(Items + "Item3/BuyBtn");
            Assert.Equal("貓幣不足。", Player.TextAt("Dialog1/Text"));
            Assert.False(Player.IsShown("Dialog2"));
            Click("Dialog1/OkBtn");
            Assert.Equal("使用（0）", Player.TextAt(Items + "Item3/UseBtn/Text"));
            Assert.Equal(29, Save.itemData.CatMoney);
        }

        [Fact]
        public void J29_UsingASignBoardDrawsCustomersForAWhile()
        {
            Saved("ItemData_Kanban", 1);
            StartMain();
            // The count before use is the baseline for the customers the sign board brings.
            int before = Customers();
            OpenItems();

            Click(Items + "Item1/UseBtn");
            Assert.Equal("要使用看板嗎？\n持有數量：1", Player.TextAt("Dialog2/Text"));
            Click("Dialog2/YesBtn");
            Assert.True(Printed("[se] SE10"));
            Assert.False(Player.IsShown("ShopUI"));
            Assert.Equal(0, Save.itemData.Kanban);

            // Within ten seconds, at least three more customers have come.
            Player.Wait(10f);
            Assert.True(Customers() >= before + 3, $"{before} -> {Customers()}");
            // After sixty more seconds the effect has ended, so the count holds steady over the
            // next ten.
            Player.Wait(60f);
            int after = Customers();
            Player.Wait(10f);
            Assert.Equal(after, Customers());
        }

        [Fact]
        public void J29_J30_J31_NoneOwnedOrTopLevelShowsItsDialogAndUsesNothing()
        {
            // One coffee bean but no sign board or cake; level 20 is the top level, so the bean is
            // refused.
            Saved("ItemData_CoffeeBeans", 1);
            Saved("Level", 20);
            StartMain();
            OpenItems();
            Click(Items + "Item1/UseBtn");
            Assert.Equal("沒有這個道具。", Player.TextAt("Dialog1/Text"));
            Click("Dialog1/OkBtn");
            Click(Items + "Item3/UseBtn");
            Assert.Equal("沒有這個道具。", Player.TextAt("Dialog1/Text"));
            Click("Dialog1/OkBtn");
            Click(Items + "Item2/UseBtn");
            Assert.Equal("已經是最高等級了。", Player.TextAt("Dialog1/Text"));
            Click("Dialog1/OkBtn");

            Assert.False(Printed("[se] SE10"));
            // Nothing is used, so the bean count stays at 1.
            Assert.Equal(1, Save.itemData.CoffeeBeans);
        }

        [Fact]
        public void J30_CoffeeBeansGiveTwentyExpAndCanLevelUp()
        {
            Saved("ItemData_CoffeeBeans", 2);
            // 25 + 20 = 45 exp passes the level 1 threshold; 15 is left at level 2, so the
            // threshold here is 30.
            Saved("LevelExp", 25);
            StartMain();
            OpenItems();

            Click(Items + "Item2/UseBtn");
            Assert.Equal("要使用咖啡豆嗎？\n持有數量：2", Player.TextAt("Dialog2/Text"));
            Click("Dialog2/YesBtn");

            Assert.Equal("Lv.2", Player.TextAt("TopUI/Level/LevelText"));
            Assert.Equal(15, Save.playerData.LevelExp);
            Assert.Equal("使用（1）", Player.TextAt(Items + "Item2/UseBtn/Text"));
            Assert.True(Printed("[se] SE10"));
            Player.Quit();
            Assert.Contains("\"Level\": 2", Player.SaveText());
            Assert.Contains("\"LevelExp\": 15", Player.SaveText());
            Assert.Contains("\"ItemData_CoffeeBeans\": 1", Player.SaveText());
        }

        [Fact]
        public void J31_ACakeGivesTheClerkFiftyLoveUntilFull()
        {
            Saved("ItemData_Cake", 3);
            // Clerk 1's first love entry starts at level 4 with 40 exp; one cake adds 50, giving
            // 90.
            Saved("ClerkData_1LoveLevels", new int[] { 4, 1 });
            Saved("ClerkData_1LoveExps", new int[] { 40, 0 });
            StartMain();
            OpenItems();

            Click(Items + "Item3/UseBtn");
            Assert.StartsWith("要把蛋糕送給", Player.TextAt("Dialog2/Text"));
            Click("Dialog2/YesBtn");
            Assert.Equal(90, Save.clerksData[0].LoveExps[0]);
            Assert.Equal("使用（2）", Player.TextAt(Items + "Item3/UseBtn/Text"));

            // Level 4 with 90 + 50 exp reaches the top level: the next cake is refused and kept.
            Click(Items + "Item3/UseBtn");
            Click("Dialog2/YesBtn");
            Click(Items + "Item3/UseBtn");
            Assert.Equal("好感度已經滿了。", Player.TextAt("Dialog1/Text"));
            // Three cakes, two given and one refused, leave 1.
            Assert.Equal(1, Save.itemData.Cake);
        }

        [Fact]
        public void J32_J33_PurchasesThroughTheStoreAreRefusedAndGrantNothing()
        {
            StartMain();
            Click("BottomUI/BG/Shop");
            // The sale mark is hidden while the product is not owned.
            Assert.False(Player.IsShown("CatMoneyItem1/Sale"));
            // An unpaid purchase fails and logs a failed line.
            Click("CatMoneyItem1/BuyBtn");
            Click("ShopUI/ToggleGroup/ShopItem");
            // The button shows the price reported by the store.
            Assert.Equal("NT$60", Player.TextAt(NoBossBtn + "/Text"));
            Click(NoBossBtn);

            Assert.True(Printed("[store] purchase catmoney_50 failed"));
            Assert.True(Printed("[store] purchase no_boss_formal failed"));
            Assert.Equal(0, Save.itemData.CatMoney);
            Assert.False(Save.playerData.IsHasNoBoss);
            Assert.False(Player.IsShown("ShopItem3/Sale"));
        }

        [Fact]
        public void J32_OfflineTheButtonsAreDisabledAndSaySo()
        {
            // Offline on Android, buttons refuse purchases before any store call.
            StartMainOn(NetworkReachability.NotReachable, RuntimePlatform.Android);
            Click("BottomUI/BG/Shop");
            Click("CatMoneyItem0/BuyBtn");
            Assert.Equal("沒有網路連線，無法購買。", Player.TextAt("Dialog1/Text"));
            Click("Dialog1/OkBtn");

            Click("ShopUI/ToggleGroup/ShopItem");
            Assert.Equal("離線中", Player.TextAt(NoBossBtn + "/Text"));
            // Offline, the product's button cannot be clicked at all.
            Assert.Equal("not interactable", Player.Click(NoBossBtn));
            Assert.DoesNotContain(Log, line => line.StartsWith("[store] purchase"));
        }

        [Fact]
        public void J32_J33_APaidPurchaseGrantsItsProduct()
        {
            // Marks both products as paid, so their purchases succeed.
            Store.SetPaidForTest("catmoney_120");
            Store.SetPaidForTest("no_boss_formal");
            StartMain();
            Click("BottomUI/BG/Shop");
            Click("CatMoneyItem2/BuyBtn");
            // The paid cat money pack adds 120.
            Assert.Equal("120", Player.TextAt("TopUI/CatMoney/CountText"));

            Click("ShopUI/ToggleGroup/ShopItem");
            Click(NoBossBtn);
            Assert.True(Save.playerData.IsHasNoBoss);

            // Reopened, the product shows as owned and cannot be bought again.
            Click("ShopUI/BG");
            Click("BottomUI/BG/Shop");
            Click("ShopUI/ToggleGroup/ShopItem");
            Assert.Equal("已購買", Player.TextAt(NoBossBtn + "/Text"));
            Assert.True(Player.IsShown("ShopItem3/Sale"));
            Assert.Equal("not interactable", Player.Click(NoBossBtn));
            Player.Quit();
            Assert.Contains("\"IsHasNoBoss\": true", Player.SaveText());
            Assert.Contains("\"ItemData_CatMoney\": 120", Player.SaveText());
        }

        [Fact]
        public void J34_RestoreOnIPhoneGrantsOwnedProducts()
        {
            // Marks two products as already owned, for restore to find.
            Store.SetOwnedForTest("remove_ads_formal");
            Store.SetOwnedForTest("three_customer");
            StartMainOn(NetworkReachability.ReachableViaLocalAreaNetwork, RuntimePlatform.IPhonePlayer);
            Click("TopUI/Config");
            Click("OptionUI/UIGroup/Setup/ResetShop");
            Click("Dialog2/YesBtn");

            // Restore reports the two owned products.
            Assert.True(Printed("[store] restore 2"));
            // The restored remove-ads product clears IsHasAds, and the three-customer product sets
            // IsHasAddTap.
            Assert.False(Save.playerData.IsHasAds);
            Assert.True(Save.playerData.IsHasAddTap);
            // The cafe set was not owned, so it is not granted.
            Assert.False(Save.playerData.IsHasCatCafeSet1);
            Player.Quit();
            // The saved key for the ads flag begins with a lowercase i.
            Assert.Contains("\"isHasAds\": false", Player.SaveText());
            Assert.Contains("\"IsHasAddTap\": true", Player.SaveText());
        }
    }
}
