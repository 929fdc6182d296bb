/*
 * Exercises the decoration screen: paging through decorations, lock conditions, buying with money,
 * and applying a decoration so that the background and customer pools change and the choice
 * survives a restart. Tests seed the save, open DecorateUI, and check name and button texts, the
 * background sprite, the raw save text from Player.SaveText and the CustomerSystem pools.
 * OpenSecondDecoration pages right once from the first decoration and confirms it landed on the
 * expected one before the test goes on.
 */
using CatCafeHost;
using SolroVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J17–J18: buying a decoration and applying it.
    /// </summary>
    public class DecorationTests : GameTest
    {
        private static string Background()
        {
            // Reads "BG_01" for the first decoration and "BG_02" once decoration 2 is applied.
            return Engine.FindByPath("BGCanvas/BG").GetComponent<Image>().sprite.name;
        }

        private void OpenSecondDecoration()
        {
            Click("BottomUI/BG/Decorate");
            Click("DecorateUI/UIGroup/RightBtn");
            // Checking the name here keeps a paging mistake from showing up later as a wrong price
            // or dialog.
            Assert.Equal("和風茶屋", Player.TextAt("DecorateUI/UIGroup/NameBG/NameText"));
        }

        [Fact]
        public void ALockedDecorationShowsWhy()
        {
            StartMain();
            Click("BottomUI/BG/Decorate");
            Click("DecorateUI/UIGroup/RightBtn");
            // A swipe to the left turns to the next page.
            Player.Touch(500f, 640f);
            Player.Drag(300f, 640f);
            Player.Release();

            Assert.Equal("森林小屋", Player.TextAt("DecorateUI/UIGroup/NameBG/NameText"));
            Assert.False(Player.IsShown("DecorateUI/UIGroup/BuyBtn"));
            // Pressing the lock mask explains the lock, giving both the needed and the current
            // level.
            Click("DecorateUI/UIGroup/PreviewBG/Preview/LockMask");
            Assert.Equal("需要等級 5 才能解鎖（目前等級 1）。", Player.TextAt("Dialog1/Text"));
        }

        [Fact]
        public void EveryConditionMustHoldToUnlock()
        {
            Saved("Level", 5);
            Saved("ClickCountData_1Count", 30);
            StartMain();
            Click("BottomUI/BG/Decorate");
            // From the first decoration the left button wraps around to the fourth.
            Click("DecorateUI/UIGroup/LeftBtn");

            // The fourth decoration needs 30 visits of customer 1.
            Assert.Equal("海邊露台", Player.TextAt("DecorateUI/UIGroup/NameBG/NameText"));
            // A price on the buy button means every condition of this decoration holds.
            Assert.Equal("$800", Player.TextAt("DecorateUI/UIGroup/BuyBtn/Text"));

            // The third needs level 5 and HP level 2: the level alone is not enough.
            Click("DecorateUI/UIGroup/LeftBtn");
            Assert.Equal("森林小屋", Player.TextAt("DecorateUI/UIGroup/NameBG/NameText"));
            Assert.True(Player.IsShown("DecorateUI/UIGroup/PreviewBG/Preview/LockMask"));
            Assert.False(Player.IsShown("DecorateUI/UIGroup/BuyBtn"));
        }

        [Fact]
        public void AnUnlockedDecorationIsBought()
        {
            Saved("Money", 1000);
            StartMain();
            OpenSecondDecoration();
            Assert.Equal("$200", Player.TextAt("DecorateUI/UIGroup/BuyBtn/Text"));

            Click("DecorateUI/UIGroup/BuyBtn");
            Assert.Equal("要花費 $200 購買這個裝潢嗎？", Player.TextAt("Dialog2/Text"));
            Click("Dialog2/YesBtn");

            // 1000 minus the $200 price leaves 800, both on screen and in the save file.
            Assert.Equal("800", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Assert.Contains("\"Money\": 800", Player.SaveText());
            Assert.Contains("\"DecorationData_2IsHas\": true", Player.SaveText());
            // Buying is followed by a second question about applying now; No keeps BG_01 and turns
            // the button into an apply button.
            Assert.Equal("要現在套用這個裝潢嗎？", Player.TextAt("Dialog2/Text"));
            Click("Dialog2/NoBtn");
            Assert.Equal("套用", Player.TextAt("DecorateUI/UIGroup/BuyBtn/Text"));
            Assert.Equal("BG_01", Background());
        }

        [Fact]
        public void AnOwnedDecorationIsAppliedAndKeptAtTheNextStart()
        {
            Saved("DecorationData_2IsHas", true);
            StartMain();
            CustomerSystem customers = Core.GetSystem<CustomerSystem>();
            // Before decoration 2 is applied, customer preset 2 and boss 1 are both in the pools.
            Assert.Contains(customers.CurrentPresets, preset => preset.ID == 2);
            Assert.Contains(1, customers.BossCurrentPresets);

            OpenSecondDecoration();
            Click("DecorateUI/UIGroup/BuyBtn");
            Assert.Equal("要現在套用這個裝潢嗎？", Player.TextAt("Dialog2/Text"));
            Click("Dialog2/YesBtn");
            Assert.True(Player.IsShown("LoadingUI"));
            Assert.True(Game.IsLoading());
            // 1.1 seconds lets the loading screen finish before the background is read.
            Player.Wait(1.1f);
            Assert.False(Player.IsShown("LoadingUI"));

            Assert.Equal("BG_02", Background());
            Assert.Contains("\"NowDecorationID\": 2", Player.SaveText());
            // Applying decoration 2 takes customer preset 2 and boss 1 out of the pools.
            Assert.DoesNotContain(customers.CurrentPresets, preset => preset.ID == 2);
            Assert.DoesNotContain(1, customers.BossCurrentPresets);
            Assert.False(Player.IsShown("DecorateUI/UIGroup/BuyBtn"));
            // Quitting and starting again reloads from the same save file, so the checks below
            // show the decoration and the pool changes persist.
            Player.Quit();

            StartMain();
            Assert.Equal("BG_02", Background());
            Assert.DoesNotContain(Core.GetSystem<CustomerSystem>().CurrentPresets, preset => preset.ID == 2);
            Assert.DoesNotContain(1, Core.GetSystem<CustomerSystem>().BossCurrentPresets);
        }

        [Fact]
        public void TooLittleMoneyShowsItsDialog()
        {
            // 150 is below the $200 price.
            Saved("Money", 150);
            StartMain();
            OpenSecondDecoration();

            Click("DecorateUI/UIGroup/BuyBtn");
            Assert.Equal("金錢不足。", Player.TextAt("Dialog1/Text"));
            Assert.False(Player.IsShown("Dialog2"));
            Assert.Equal(150, Save.playerData.Money);
            // DecorationData is zero-based, so index 1 is decoration 2.
            Assert.False(Save.DecorationData[1].IsHas);
        }
    }
}
