/*
 * Plays training sessions by clicking through the character panel, then checks money, saved JSON
 * text, countdown text, dialogs and log lines. Each test writes saved values, starts the main
 * scene and opens the panel. StartTraining pays for a session and confirms it. TimePasses moves
 * the wall-clock completion time into the past, so the running game sees the end on its next
 * frame. The ad tests flip a static switch on RewardedAd to play an ad that was not watched. The
 * apology page is read from a saved level and count.
 */
using System;
using AdNetwork;
using CatCafeHost;
using SolroVio;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J24–J27: HP and eloquence training, the ad speed-up, cancelling, the apology rank.
    /// Training runs on the wall clock, so time passing is played by moving the completion time
    /// into the past, as it is when the player comes back later.
    /// </summary>
    public class TrainingTests : GameTest
    {
        /// <summary>
        /// Opens the character panel, picks the skill's image and answers yes on Dialog2. On return
        /// a session is running and its price has been taken from the saved money.
        /// </summary>
        private void StartTraining(string skill, int money)
        {
            Saved("Money", money);
            StartMain();
            Click("BottomUI/BG/Personal");
            Click($"UIGroup/TrainingType/{skill}/Image");
            Click("Dialog2/YesBtn");
        }

        private void TimePasses()
        {
            // A completion time one second before now, followed by a single frame, ends the
            // session without waiting real minutes.
            Save.TrainingCompleteTimeData.CompleteTime = DateTime.Now.AddSeconds(-1);
            Player.Wait(Player.FRAME);
        }

        [Fact]
        public void HpTrainingTakesMoneyCountsDownAndFinishesWhileAnotherPanelIsOpen()
        {
            StartTraining("Power", 1000);

            // 1000 saved, less the price of 100, leaves 900.
            Assert.Equal("900", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            // IsTraining holds the running skill: 1 after Power here, 2 after Eloquence in the
            // next test, 0 when no session runs.
            Assert.Contains("\"IsTraining\": 1", Player.SaveText());
            // A level-1 Power session lasts under a minute, so the countdown starts at 00:00:5x.
            Assert.StartsWith("00:00:5", Player.TextAt("PersonalUI/UIGroup/Detail/TimeText"));

            // Another skill is only displayed while a session runs: nothing is asked or bought.
            Click("UIGroup/TrainingType/Eloquence/Image");
            Assert.False(Player.IsShown("Dialog2"));
            Assert.False(Player.IsShown("Detail/AccelerateBtn"));
            Assert.Equal(900, Save.playerData.Money);

            // The level-up dialog waits while another panel is open. The decorate panel is up when
            // time passes, so the level and the save change but Dialog3 stays hidden until that
            // panel closes.
            Click("PersonalUI/BG");
            Click("BottomUI/BG/Decorate");
            TimePasses();
            Assert.Equal(2, Save.playerData.HPLevel);
            Assert.Contains("\"HPLevel\": 2", Player.SaveText());
            Assert.True(Printed("[analytics] TrainingHp level=2"));
            Assert.False(Player.IsShown("Dialog3"));

            // The level-up waits for the character panel.
            Click("DecorateUI/BG");
            Assert.Equal("體力提升到 Lv.2！", Player.TextAt("Dialog3/Text"));
            Assert.True(Printed("[se] SE06"));
            Assert.Equal(0, Save.playerData.IsTraining);
        }

        [Fact]
        public void EloquenceTrainingFinishedWhileAwayRaisesTheLevelAtTheNextStart()
        {
            StartTraining("Eloquence", 1000);
            Assert.Equal("900", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            Assert.Contains("\"IsTraining\": 2", Player.SaveText());
            Player.Quit();

            // The game is quit, and a completion time five minutes in the past is written. This
            // plays a session that ended while the game was closed, and it is finished during the
            // next start.
            Saved("TrainingCompleteTime", DateTime.Now.AddMinutes(-5));
            StartMain();

            Assert.Equal("口才提升到 Lv.2！", Player.TextAt("Dialog3/Text"));
            Assert.True(Printed("[analytics] TrainingInt level=2"));
            Assert.Contains("\"EloquenceLevel\": 2", Player.SaveText());
            Assert.Contains("\"IsTraining\": 0", Player.SaveText());
        }

        [Fact]
        public void TooLittleMoneyAndTheTopLevelShowTheirDialogs()
        {
            Saved("Money", 50);
            Saved("HPLevel", 10);
            StartMain();
            Click("BottomUI/BG/Personal");

            // At HPLevel 10, Power gives the top-level notice even though 50 money is short, so
            // that check comes first. Eloquence at level 1 gets the shortage notice and no confirm
            // dialog, and nothing changes.
            Click("UIGroup/TrainingType/Power/Image");
            Assert.Equal("已經是最高等級了。", Player.TextAt("Dialog1/Text"));
            Click("Dialog1/OkBtn");

            Click("UIGroup/TrainingType/Eloquence/Image");
            Assert.Equal("金錢不足，訓練需要 $100。", Player.TextAt("Dialog1/Text"));
            Assert.False(Player.IsShown("Dialog2"));
            Assert.Equal(0, Save.playerData.IsTraining);
            Assert.Equal(50, Save.playerData.Money);
        }

        [Fact]
        public void TheAdHalvesALongWaitAndTheCountdownStaysStillWhileAsked()
        {
            Saved("HPLevel", 4);
            StartTraining("Power", 1000);
            // Starting at HPLevel 4, the session lasts about half an hour, so the countdown begins
            // at 00:29.
            Assert.StartsWith("00:29:", Player.TextAt("Detail/TimeText"));

            Click("Detail/AccelerateBtn");
            Assert.StartsWith("觀看廣告可讓剩餘時間減半（剩下 00:14:", Player.TextAt("Dialog2/Text"));
            // While the prompt is open, the completion time moves forward with the clock so the
            // remaining time stands still. Two seconds of waiting must push it back by at least
            // 1.9 seconds.
            DateTime before = Save.TrainingCompleteTimeData.CompleteTime;
            Player.Wait(2f);
            Assert.True(Save.TrainingCompleteTimeData.CompleteTime - before >= TimeSpan.FromSeconds(1.9));

            Click("Dialog2/YesBtn");
            Player.Wait(0.5f);
            Assert.True(Printed("[ad] rewarded"));
            Assert.StartsWith("00:14:", Player.TextAt("Detail/TimeText"));
            // The watched ad halves the remaining time: about 29 minutes become something between
            // 14.5 and 15.1 minutes, measured against the wall clock. The session itself keeps
            // running.
            double left = (Save.TrainingCompleteTimeData.CompleteTime - DateTime.Now).TotalMinutes;
            Assert.InRange(left, 14.5, 15.1);
            Assert.Equal(1, Save.playerData.IsTraining);
        }

        [Fact]
        public void TheAdFinishesAShortWaitAndAnUnwatchedAdLetsTheCountdownRunAgain()
        {
            StartTraining("Eloquence", 1000);
            try
            {
                // false plays an ad the player did not finish. The finally block sets it back to
                // true, because the switch is static and outlives this test.
                RewardedAd.WatchResultForTest = false;
                Click("Detail/AccelerateBtn");
                Assert.Equal("觀看廣告就能馬上完成訓練，要觀看嗎？", Player.TextAt("Dialog2/Text"));
                Click("Dialog2/YesBtn");
                Player.Wait(0.2f);
                // After the unwatched ad the completion time is fixed again. It does not move in
                // the next second, and the level stays at 1, so the countdown is running.
                DateTime after = Save.TrainingCompleteTimeData.CompleteTime;
                Player.Wait(1f);
                Assert.Equal(after, Save.TrainingCompleteTimeData.CompleteTime);
                Assert.Equal(1, Save.playerData.EloquenceLevel);
            }
            finally
            {
                RewardedAd.WatchResultForTest = true;
            }

            // With a watched ad, a short session ends at once: the level-up dialog shows, the
            // label reads Lv.2 and the timer hides.
            Click("Detail/AccelerateBtn");
            Click("Dialog2/YesBtn");
            Player.Wait(0.2f);
            Assert.Equal("口才提升到 Lv.2！", Player.TextAt("Dialog3/Text"));
            Assert.Equal("Lv.2", Player.TextAt("TrainingType/Eloquence/Level"));
            Assert.False(Player.IsShown("Detail/TimeText"));
        }

        [Fact]
        public void AcceptingTheSpeedUpAfterTheSessionEndedLetsTheNextSessionFinish()
        {
            StartTraining("Power", 1000);
            Click("Detail/AccelerateBtn");
            // The session ends while the prompt is still open.
            Core.GetUI<PersonalUI>().CancelTraining();
            Click("Dialog2/YesBtn");
            Assert.False(Printed("[ad] rewarded"));

            Click("UIGroup/TrainingType/Power/Image");
            Click("Dialog2/YesBtn");
            TimePasses();
            Assert.Equal(2, Save.playerData.HPLevel);
        }

        [Fact]
        public void CancellingStopsTheSessionWithoutRefund()
        {
            StartTraining("Power", 1000);

            // CancleBtn asks first. No keeps the session; yes clears IsTraining and the timer but
            // leaves the money at 900, and later time passing raises no level and shows no dialog.
            Click("Detail/CancleBtn");
            Assert.Equal("要取消訓練嗎？已花費的金錢不會退還。", Player.TextAt("Dialog2/Text"));
            Click("Dialog2/NoBtn");
            Assert.Equal(1, Save.playerData.IsTraining);

            Click("Detail/CancleBtn");
            Click("Dialog2/YesBtn");
            Assert.Contains("\"IsTraining\": 0", Player.SaveText());
            Assert.False(Player.IsShown("Detail/TimeText"));
            Assert.Equal(900, Save.playerData.Money);

            TimePasses();
            Assert.Equal(1, Save.playerData.HPLevel);
            Assert.False(Player.IsShown("Dialog3"));
        }

        [Fact]
        public void TheApologyPageShowsTheCountAndTheRank()
        {
            // Saved level 2 and count 4 give a rank title, the count, Lv.2, and the number of
            // apologies still needed (2) in the timer slot. The speed-up and cancel buttons are
            // hidden on this page.
            Saved("ApologizeLevel", 2);
            Saved("ApologizeExp", 4);
            StartMain();
            Click("BottomUI/BG/Personal");
            Click("UIGroup/TrainingType/Apologize/Image");

            Assert.Equal("<color=blue>低頭學徒</color>", Player.TextAt("TrainingType/Apologize/Title"));
            Assert.Equal("道歉次數：4", Player.TextAt("TrainingType/Apologize/Count"));
            Assert.Equal("Lv.2", Player.TextAt("TrainingType/Apologize/Level"));
            Assert.Equal("距離下一個稱號還要道歉 2 次", Player.TextAt("Detail/TimeText"));
            Assert.False(Player.IsShown("Detail/AccelerateBtn"));
            Assert.False(Player.IsShown("Detail/CancleBtn"));
            Player.Quit();

            Saved("ApologizeLevel", 10);
            // A count above 99, here 150, is shown capped as 99+.
            Saved("ApologizeExp", 150);
            StartMain();
            Click("BottomUI/BG/Personal");
            Assert.Equal("道歉次數：99+", Player.TextAt("TrainingType/Apologize/Count"));
        }
    }
}
