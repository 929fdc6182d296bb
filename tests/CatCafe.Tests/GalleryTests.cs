/*
 * Exercises the gallery book: switching tabs, playing stories, viewing pictures, the customer and
 * boss pages, boss events, and the boss blacklist that depends on the no-boss purchase.
 * OpenGallery seeds the level, starts the game and opens the gallery, and each test seeds counts
 * first. Page elements share one name, so Element reads them by child index under a page's
 * Content, and ClickElement presses them. Results are read from texts, image colours (white for
 * unlocked or seen entries), log lines and CustomerSystem.RandomIDBossCustomer, which returns 0
 * when no boss can be picked.
 */
using CatCafeHost;
using SolroVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J19–J23: the gallery's story, picture, customer and boss pages and the boss blacklist.
    /// </summary>
    public class GalleryTests : GameTest
    {
        private const string Story = "GalleryUI/UIGroup/StoryUI";
        private const string Customer = "GalleryUI/UIGroup/CustomerUI";
        private const string Boss = "GalleryUI/UIGroup/BossUI";

        private void OpenGallery(int level)
        {
            Saved("Level", level);
            StartMain();
            Click("BottomUI/BG/Gallery");
            // The one second wait lets the gallery finish opening before any page is read.
            Player.Wait(1f);
        }

        /// <summary>
        /// The i-th element under a page's Content (they all share one name).
        /// </summary>
        private static GameObject Element(string content, int i)
        {
            return Engine.FindByPath(content).transform.GetChild(i).gameObject;
        }

        /// <summary>
        /// Presses the i-th element as Player.Click presses a path.
        /// </summary>
        private static void ClickElement(string content, int i)
        {
            GameObject element = Element(content, i);
            // A hidden element fails the test here instead of being pressed silently.
            Assert.True(element.activeInHierarchy, content + " " + i + " not shown");
            // onClick is invoked directly because the shared names give no unique path for
            // Player.Click.
            element.GetComponent<Button>().onClick.Invoke();
            Player.Wait(Player.FRAME);
        }

        [Fact]
        public void TabsOpenTheirPagesAndAStoryWithinTheLevelPlays()
        {
            OpenGallery(3);
            // The customer page is the one shown when the gallery opens.
            Assert.True(Player.IsShown(Customer));
            Assert.False(Player.IsShown(Story));
            Assert.False(Player.IsShown("AppreciationUI"));

            Click("GalleryUI/Book/BossLabel");
            Assert.True(Player.IsShown(Boss));
            Assert.False(Player.IsShown(Customer));
            Click("GalleryUI/Book/StoryLabel");
            Assert.True(Player.IsShown(Story));
            Assert.False(Player.IsShown(Boss));
            // The chosen tab is drawn over the book, the others under it.
            Transform book = Engine.FindByPath("GalleryUI/Book").transform;
            // In Unity UI later siblings draw on top, so the chosen label sits after the book
            // image and the other labels before it.
            Assert.Equal("BookImage", book.GetChild(2).name);
            Assert.Equal("StoryLabel", book.GetChild(3).name);

            string content = Story + "/LeftPage/Content";
            Assert.Equal("開店第一天", Element(content, 0).transform.Find("Text").GetComponent<Text>().text);
            // At level 3 the third story entry is shown and the fourth is not.
            Assert.True(Element(content, 2).activeSelf);
            Assert.False(Element(content, 3).activeSelf);

            ClickElement(content, 0);
            Assert.True(Printed("[scene] AvgScene"));
            Assert.True(Printed("[story] Main_01"));
            Player.Wait(0.5f);
            Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The game is back in the main scene with its bottom bar shown.
            Assert.True(Player.IsShown("BottomUI/BG/Gallery"));
        }

        [Fact]
        public void AnUnlockedPictureOpensAndALockedOneShowsItsCondition()
        {
            OpenGallery(3);
            Click("GalleryUI/Book/StoryLabel");
            string content = Story + "/RightPage/Content";
            Assert.Equal(6, Engine.FindByPath(content).transform.childCount);
            // The unlocked second picture is drawn white and the locked third one is tinted.
            Assert.Equal(Color.white, Element(content, 1).GetComponent<Image>().color);
            Assert.NotEqual(Color.white, Element(content, 2).GetComponent<Image>().color);

            ClickElement(content, 1);
            Assert.True(Player.IsShown("AppreciationUI"));
            Image picture = Engine.FindByPath("AppreciationUI").GetComponent<Image>();
            Assert.Equal("CG02", picture.sprite.name);
            // A tap while it fades in does not close it.
            Player.Tap(360, 640);
            Player.Wait(1f);
            Assert.True(Player.IsShown("AppreciationUI"));
            Assert.Equal(1f, picture.color.a);
            Player.Tap(360, 640);
            Player.Wait(1f);
            Assert.False(Player.IsShown("AppreciationUI"));

            ClickElement(content, 2);
            Assert.False(Player.IsShown("AppreciationUI"));
            // A locked picture opens no viewer and explains its unlock level instead.
            Assert.Equal("等級達到 5 解鎖。", Player.TextAt("SystemDialog/Dialog1/Text"));
            Click("SystemDialog/Dialog1/OkBtn");
            Assert.False(Player.IsShown("SystemDialog/Dialog1"));
        }

        [Fact]
        public void AVisitedCustomerShowsItsPageAndAnUnvisitedOneIsHidden()
        {
            // Customer 1 has 4 visits and customer 2 none.
            Saved("ClickCountData_1Count", 4);
            OpenGallery(3);
            string content = Customer + "/LeftPage/Content";
            Assert.Equal(Color.white, Element(content, 0).GetComponent<Image>().color);
            Assert.Equal(Color.black, Element(content, 1).GetComponent<Image>().color);
            // The right page stays hidden until an entry is pressed.
            Assert.False(Player.IsShown(Customer + "/RightPage"));

            ClickElement(content, 0);
            Assert.Equal("上班族", Player.TextAt(Customer + "/RightPage/Name"));
            Assert.Equal("趁午休來喝杯咖啡的上班族。", Player.TextAt(Customer + "/RightPage/Introduction"));
            Assert.Equal("光臨次數：4", Player.TextAt(Customer + "/RightPage/ComingCount"));
            GameObject icon = Engine.FindByPath(Customer + "/RightPage/Icon");
            Assert.Equal(Color.white, icon.GetComponent<Image>().color);
            Assert.Equal(2, icon.GetComponent<ImageAnimation>().sprites.Length);
            // After 0.25 seconds the two-frame icon animation has moved to its second sprite.
            Player.Wait(0.25f);
            Assert.Equal("1_1", icon.GetComponent<Image>().sprite.name);

            // An unvisited customer shows placeholder texts, a zero count and a black icon.
            ClickElement(content, 1);
            Assert.Equal("? ? ?", Player.TextAt(Customer + "/RightPage/Name"));
            Assert.Equal("還沒有光臨過的客人。", Player.TextAt(Customer + "/RightPage/Introduction"));
            Assert.Equal("光臨次數：0", Player.TextAt(Customer + "/RightPage/ComingCount"));
            Assert.Equal(Color.black, icon.GetComponent<Image>().color);
        }

        [Fact]
        public void AnAppearedBossShowsItsPageAndItsEventPlaysOnceDefeatedEnough()
        {
            // Boss 1 has appeared and been defeated once.
            Saved("DefeatCountData_1HasAppeared", true);
            Saved("DefeatCountData_1Count", 1);
            OpenGallery(3);
            Click("GalleryUI/Book/BossLabel");
            string content = Boss + "/LeftPage/Content";
            Text Name(int i) => Element(content, i).transform.Find("Text").GetComponent<Text>();
            Assert.Equal("插隊大叔", Name(0).text);
            Assert.Equal("???????", Name(1).text);
            // Entries 0 to 32 are shown, 33 in all; the remaining children are hidden.
            Assert.True(Element(content, 32).activeSelf);
            Assert.False(Element(content, 33).activeSelf);
            Assert.False(Element(content, 34).activeSelf);

            ClickElement(content, 0);
            string page = Boss + "/RightPage";
            Assert.Equal("插隊大叔", Player.TextAt(page + "/Name"));
            Assert.Equal("永遠覺得自己應該排第一個。", Player.TextAt(page + "/Introduction"));
            Assert.Equal("擊敗次數：1", Player.TextAt(page + "/DefeatCount"));
            // The icon sprite is named after the boss id.
            Assert.Equal("1", Engine.FindByPath(page + "/Icon").GetComponent<Image>().sprite.name);
            Assert.True(Player.IsShown(page + "/BlacklistToggle"));

            // One defeat is enough for boss 1's event to be offered and played.
            Click(page + "/EventBtn");
            Assert.True(Printed("[story] Boss1_Event"));
            Player.Wait(0.5f);
            Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ABossNotYetMetOrNotDefeatedEnoughHasNoEvent()
        {
            // Boss 2 also has one defeat, but its page offers no event, so the defeat count needed
            // differs between these two bosses.
            Saved("DefeatCountData_2HasAppeared", true);
            Saved("DefeatCountData_2Count", 1);
            OpenGallery(3);
            Click("GalleryUI/Book/BossLabel");
            string page = Boss + "/RightPage";

            ClickElement(Boss + "/LeftPage/Content", 1);
            Assert.Equal("擊敗次數：1", Player.TextAt(page + "/DefeatCount"));
            Assert.False(Player.IsShown(page + "/EventBtn"));

            // Boss 1 has not appeared in this test, so its page shows placeholders, a tinted icon,
            // and neither the toggle nor the event.
            ClickElement(Boss + "/LeftPage/Content", 0);
            Assert.Equal("???????", Player.TextAt(page + "/Name"));
            Assert.Equal("還沒有遇過的奧客。", Player.TextAt(page + "/Introduction"));
            Assert.NotEqual(Color.white, Engine.FindByPath(page + "/Icon").GetComponent<Image>().color);
            Assert.False(Player.IsShown(page + "/BlacklistToggle"));
            Assert.False(Player.IsShown(page + "/EventBtn"));
        }

        /// <summary>
        /// Bosses 2 and 3 are blacklisted, so the random boss pick can only return boss 1 or 0; the
        /// toggle reads on while a boss is allowed.
        /// </summary>
        private Toggle OpenBossOne(bool hasNoBoss)
        {
            Saved("IsHasNoBoss", hasNoBoss);
            Saved("DefeatCountData_1HasAppeared", true);
            Saved("DefeatCountData_2IsBlacklist", true);
            Saved("DefeatCountData_3IsBlacklist", true);
            OpenGallery(1);
            Click("GalleryUI/Book/BossLabel");
            ClickElement(Boss + "/LeftPage/Content", 0);
            return Engine.FindByPath(Boss + "/RightPage/BlacklistToggle").GetComponent<Toggle>();
        }

        [Fact]
        public void WithoutTheNoBossPurchaseTheBlacklistRefusesAndOffersTheShop()
        {
            Toggle toggle = OpenBossOne(false);
            Assert.True(toggle.isOn);
            Click(Boss + "/RightPage/BlacklistToggle");
            // Without the purchase the toggle springs back on and a dialog offers the shop.
            Assert.True(toggle.isOn);
            Assert.Equal("需要購買「奧客退散」才能設定黑名單，要前往商城嗎？", Player.TextAt("SystemDialog/Dialog2/Text"));
            // Nothing about boss 1's blacklist is written, and boss 1 is still picked.
            Assert.DoesNotContain("DefeatCountData_1IsBlacklist", Player.SaveText());
            Assert.Equal(1, Core.GetSystem<CustomerSystem>().RandomIDBossCustomer());

            // No keeps the gallery open, and a second press asks again.
            Click("SystemDialog/Dialog2/NoBtn");
            Assert.True(Player.IsShown(Boss + "/RightPage"));
            Click(Boss + "/RightPage/BlacklistToggle");
            Assert.True(toggle.isOn);
            Click("SystemDialog/Dialog2/YesBtn");
            // After Yes and a one second wait, the gallery is gone and the shop opens on its item
            // list, not on the cat money list.
            Player.Wait(1f);
            Assert.False(Player.IsShown("GalleryUI"));
            Assert.True(Player.IsShown("ShopUI/ShopItemList"));
            Assert.False(Player.IsShown("ShopUI/CatMoneyList"));
        }

        [Fact]
        public void WithTheNoBossPurchaseABlacklistedBossLeavesThePoolUntilAllowedAgain()
        {
            Toggle toggle = OpenBossOne(true);
            Assert.True(toggle.isOn);
            Click(Boss + "/RightPage/BlacklistToggle");
            // With the purchase the toggle turns off at once, with no dialog, and the flag is
            // saved.
            Assert.False(toggle.isOn);
            Assert.False(Player.IsShown("SystemDialog/Dialog2"));
            Assert.Contains("\"DefeatCountData_1IsBlacklist\": true", Player.SaveText());
            // With all three bosses blacklisted the random pick returns 0.
            Assert.Equal(0, Core.GetSystem<CustomerSystem>().RandomIDBossCustomer());

            // Quitting and reopening checks that the blacklist was reloaded from the save.
            Player.Quit();
            toggle = OpenBossOne(true);
            Assert.False(toggle.isOn);
            Assert.Equal(0, Core.GetSystem<CustomerSystem>().RandomIDBossCustomer());
            Click(Boss + "/RightPage/BlacklistToggle");
            // Pressing the toggle again allows boss 1, and the pick returns 1 again.
            Assert.Equal(1, Core.GetSystem<CustomerSystem>().RandomIDBossCustomer());
        }
    }
}
