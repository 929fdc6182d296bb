/*
 * Drives the game from its start screen and checks which scene loads and what the top bar shows,
 * once with a fresh save and once with money, level and cat money already saved.
 */
using CatCafeHost;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J1 and the scene routing: the title leads to the tutorial until it is done.
    /// </summary>
    public class StartTests : GameTest
    {
        [Fact]
        public void FreshSaveEntersTheTutorial()
        {
            // A fresh save goes to the tutorial, never to the main scene, and the level reads
            // Lv.1.
            Player.Start(SaveFile);
            Click("StartUI/AnyStart");
            Player.Wait(0.5f);

            Assert.True(Printed("[se] SE08"));
            Assert.True(Printed("[scene] TutorialScene"));
            Assert.False(Printed("[scene] MainScene"));
            Assert.Equal("Lv.1", Player.TextAt("TopUI/Level/LevelText"));
        }

        [Fact]
        public void FinishedTutorialEntersTheMainSceneWithTheSavedTopBar()
        {
            Saved("Money", 1234);
            Saved("Level", 3);
            Saved("ItemData_CatMoney", 56);
            StartMain();

            Assert.True(Printed("[scene] MainScene"));
            // The saved 1234 is shown with a thousands separator, as 1,234.
            Assert.Equal("1,234", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Assert.Equal("Lv.3", Player.TextAt("TopUI/Level/LevelText"));
            Assert.Equal("56", Player.TextAt("TopUI/CatMoney/CountText"));
        }
    }
}
