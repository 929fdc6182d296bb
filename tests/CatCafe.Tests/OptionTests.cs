/*
 * Checks the options panel: the music and sound toggles and their saved flags, the review and
 * privacy links behind a yes/no dialog, the partner pages with their one-time cake, and the level
 * badge easter egg. Results are read from the log lines the host tags [se], [bgm], [url] and
 * [analytics], from the scene, and from the save text written on Quit. The music and partner tests
 * restart the game midway to prove their state survives a reload.
 */
using CatCafeHost;
using SolroVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J37–J40: music and sound, the review and privacy links, partner pages and their cake, the
    /// easter egg.
    /// </summary>
    public class OptionTests : GameTest
    {
        /// <summary>
        /// Path prefix of the controls on the settings page.
        /// </summary>
        private const string Setup = "OptionUI/UIGroup/Setup/";

        [Fact]
        public void J37_MusicAndSoundOffStopThemAndStayOffAfterARestart()
        {
            StartMain();
            Click("TopUI/Config");
            Click(Setup + "BGM/Toggle");
            Click(Setup + "Sound/Toggle");
            // With sound off, the AudioController's AudioSource is muted.
            Assert.True(Singleton<AudioController>.Instance.GetComponent<AudioSource>().mute);
            // The log is cleared so the next check sees only what the page turn plays.
            Log.Clear();
            // A page turn normally plays a click sound; with sound off nothing tagged [se] is
            // logged.
            Click("OptionUI/UIGroup/RightBtn");
            Assert.DoesNotContain(Log, line => line.StartsWith("[se]"));

            // The restart proves both flags were saved: nothing plays at startup and both toggles
            // come back off.
            Player.Quit();
            Log.Clear();
            StartMain();
            Assert.DoesNotContain(Log, line => line.StartsWith("[se]") || line.StartsWith("[bgm]"));
            Click("TopUI/Config");
            Assert.False(Engine.FindByPath(Setup + "BGM/Toggle").GetComponent<Toggle>().isOn);
            Assert.False(Engine.FindByPath(Setup + "Sound/Toggle").GetComponent<Toggle>().isOn);

            // Sound back on: the click sounds play again, music stays off.
            Click(Setup + "Sound/Toggle");
            Click("OptionUI/UIGroup/RightBtn");
            Assert.True(Printed("[se] SE12"));
            Player.Quit();
            // The save text is read after Quit, which writes the file.
            Assert.Contains("\"BgmMute\": true", Player.SaveText());
            Assert.Contains("\"SoundMute\": false", Player.SaveText());
        }

        [Fact]
        public void J38_TheReviewAndPrivacyButtonsOpenTheirAddresses()
        {
            StartMain();
            Click("TopUI/Config");
            Click(Setup + "Comment");
            // Answering No opens nothing, so no [url] line is logged.
            Click("Dialog2/NoBtn");
            Assert.DoesNotContain(Log, line => line.StartsWith("[url]"));
            Click(Setup + "Comment");
            Click("Dialog2/YesBtn");
            Click(Setup + "Privacy");
            // The restore purchases button is not shown on the platform this test runs with.
            Assert.False(Player.IsShown(Setup + "ResetShop"));

            Assert.True(Printed("[url] https://catcafe-site.example/review"));
            Assert.True(Printed("[url] https://catcafe-site.example/privacy"));
        }

        [Fact]
        public void J39_APartnerHomePageGivesOneCakeNeverASecond()
        {
            StartMain();
            Click("TopUI/Config");
            // Pages read n / 3, and the left button from page 1 wraps round to page 3.
            Assert.Equal("1 / 3", Player.TextAt("OptionUI/UIGroup/PageCount"));
            Click("OptionUI/UIGroup/LeftBtn");
            Assert.Equal("3 / 3", Player.TextAt("OptionUI/UIGroup/PageCount"));
            // Once page 3 has been shown, IsCaredForUs is set in the save.
            Assert.True(Save.playerData.IsCaredForUs);
            // A swipe to the left turns to the next page, wrapping to the first.
            Player.Touch(500, 640);
            Player.Drag(300, 640);
            Player.Release();
            Assert.Equal("1 / 3", Player.TextAt("OptionUI/UIGroup/PageCount"));
            Click("OptionUI/UIGroup/RightBtn");
            // The right button from page 1 leads to page 2, the first partner page.
            Assert.Equal("甲夥伴工作室", Player.TextAt("Cooperation/Name"));
            // CakeGet marks a partner whose cake has not been given yet.
            Assert.True(Player.IsShown("Cooperation/CakeGet"));

            Click("Cooperation/HomePage");
            Click("Dialog2/YesBtn");
            Assert.True(Printed("[url] https://partner-a.example/"));
            Assert.True(Printed("[analytics] ClickLink cooperation=甲夥伴工作室"));
            Assert.Equal("獲得 蛋糕！", Player.TextAt("Dialog3/Text"));
            // The cake is added only on OK, and the mark goes away.
            Click("Dialog3/OkBtn");
            Assert.Equal(1, Save.itemData.Cake);
            Assert.False(Player.IsShown("Cooperation/CakeGet"));

            // A second visit still opens the link but shows no reward dialog.
            Click("Cooperation/HomePage");
            Click("Dialog2/YesBtn");
            Assert.False(Player.IsShown("Dialog3"));

            // Still given after a restart, on this page only.
            Player.Quit();
            StartMain();
            Click("TopUI/Config");
            // After the restart, page 2 keeps its given state while page 3, the other partner,
            // still shows its own mark.
            Click("OptionUI/UIGroup/RightBtn");
            Assert.False(Player.IsShown("Cooperation/CakeGet"));
            Click("OptionUI/UIGroup/RightBtn");
            Assert.True(Player.IsShown("Cooperation/CakeGet"));
            Assert.Equal(1, Save.itemData.Cake);
        }

        [Fact]
        public void J40_PressingTheLevelBadgeCountsTheEasterEgg()
        {
            // The first-login achievement is already taken, so no other one lights the mark.
            Saved("Achievement_1IsReceived", true);
            StartMain();
            Assert.False(Player.IsShown("TopUI/Ach/CanReceive"));
            // Pressing the level badge plays SE13 and sets the easter egg flag.
            Click("TopUI/Level");

            Assert.True(Printed("[se] SE13"));
            Assert.True(Save.playerData.IsExploredEasterEgg);
            // The easter egg counts toward an achievement, which lights the can-receive mark.
            Assert.True(Player.IsShown("TopUI/Ach/CanReceive"));
            Player.Quit();
            Assert.Contains("\"IsExploredEasterEgg\": true", Player.SaveText());
        }
    }
}
