/*
 * Drives the lottery screen through the game's UI with a seeded random roll, then checks the saved
 * ticket count, the refill timer, the reward dialog and the six ticket marks on the top bar. Each
 * test that needs a starting stock writes it with Saved before StartMain, because the stored count
 * and completion time are read when the main scene starts. Ticket and Points read sprites by scene
 * path, so the checks see what the player would see on screen.
 */
using System;
using CatCafeHost;
using SolroVio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CatCafe.Tests
{
    /// <summary>
    /// J35 drawing a lottery ticket, J36 the ticket refill, and the refill cap (slip S2).
    /// </summary>
    public class LotteryTests : GameTest
    {
        /// <summary>
        /// Path prefix shared by the six ticket buttons, Ticket0 to Ticket5.
        /// </summary>
        private const string TICKETS = "LotteryUI/UIGroup/Tickets/";

        [Fact]
        public void DrawSpendsATicketShowsTheRewardAndGrantsItOnOk()
        {
            StartMain();
            Click("TopUI/Lottery");
            Assert.True(Player.IsShown("LotteryUI"));

            // A roll of 1..100 from this seed lands in the MiddleMoney band (the first 25).
            UnityEngine.Random.InitState(1);
            // This roll only proves that the seed's first value falls in the first band; InitState
            // is called again on the next line so the click below draws that same value.
            Assert.InRange(UnityEngine.Random.Range(1, 101), 1, ConstData.LOTTERY_REWARD_CHANCE[0]);
            UnityEngine.Random.InitState(1);
            Click(TICKETS + "Ticket0");
            Assert.True(Printed("[se] SE12"));
            // A full stock of six, less the one just drawn, leaves 5.
            Assert.Equal(5, ES3.Load("LotteryCount", 0));
            // The timer starts when the full stock is broken.
            Assert.InRange(ES3.Load("LotteryCompleteTime", DateTime.MinValue), DateTime.Now.AddSeconds(290), DateTime.Now.AddSeconds(301));
            // While the reveal plays, the other tickets refuse clicks.
            Assert.Equal("not interactable", Player.Click(TICKETS + "Ticket1"));

            // At 0.3 s the clicked ticket shows the reward art, and 0.8 s later the lottery closes
            // and the dialog opens.
            Player.Wait(0.3f);
            Assert.Equal("Coin_Medium", Ticket(0).sprite.name);
            Player.Wait(0.8f);
            Assert.True(Printed("[se] SE06"));
            Assert.False(Player.IsShown("LotteryUI"));
            Assert.Equal("獲得 銀幣(中)！", Player.TextAt("SystemDialog/Dialog3/Text"));
            // The coins are granted only when the dialog's OK is pressed, not when the reward is
            // shown.
            Assert.Equal(0, ES3.Load("Money", 0));

            Click("SystemDialog/Dialog3/OkBtn");
            Assert.Equal(100, ES3.Load("Money", 0));
            Assert.Equal("100", Player.TextAt("TopUI/MoneyBG/MoneyText"));
            // The ticket art is back and the tickets are unlocked for the next draw.
            Assert.NotEqual("Coin_Medium", Ticket(0).sprite?.name);
            Assert.True(Ticket(1).GetComponent<Button>().interactable);
        }

        [Fact]
        public void NoTicketKeepsTheLotteryClosed()
        {
            // With no tickets and a refill due in 200 s, the button must not open the screen, and
            // the countdown reads three minutes and some seconds.
            Saved("LotteryCount", 0);
            Saved("LotteryCompleteTime", DateTime.Now.AddSeconds(200));
            StartMain();

            Click("TopUI/Lottery");
            Player.Wait(0.5f);
            Assert.False(Player.IsShown("LotteryUI"));
            Assert.StartsWith("Next : 03 : ", Player.TextAt("TopUI/Lottery/TimeText"));
        }

        [Fact]
        public void ATicketComesBackEveryFiveMinutes()
        {
            Saved("LotteryCount", 3);
            // The completion time passed one second ago, so one ticket is due at start: 3 becomes
            // 4, and the next timer restarts near five minutes, which makes the text begin with 04
            // : 5.
            Saved("LotteryCompleteTime", DateTime.Now.AddSeconds(-1));
            StartMain();

            Assert.Equal(4, ES3.Load("LotteryCount", 0));
            Assert.StartsWith("Next : 04 : 5", Player.TextAt("TopUI/Lottery/TimeText"));
            // Marks light from the first slot on, one per ticket held, so four tickets light the
            // first four.
            Assert.Equal(new[] { true, true, true, true, false, false }, Points());
        }

        [Fact]
        public void TimeAwayRefillsOnePerFiveMinutesUpToSix()
        {
            // 700 s overdue: the due ticket and two more.
            Saved("LotteryCount", 1);
            Saved("LotteryCompleteTime", DateTime.Now.AddSeconds(-700));
            StartMain();
            // The 1 stored ticket plus 3 refilled gives 4.
            Assert.Equal(4, ES3.Load("LotteryCount", 0));
            Player.Quit();

            // A day away fills the stock and no more; every slot then draws.
            Saved("LotteryCount", 4);
            Saved("LotteryCompleteTime", DateTime.Now.AddDays(-1));
            StartMain();
            // A day overdue would earn far more than six tickets, but the count stops at 6.
            Assert.Equal(6, ES3.Load("LotteryCount", 0));
            Assert.Equal(new[] { true, true, true, true, true, true }, Points());
            Click("TopUI/Lottery");
            // Each draw closes the lottery screen, so it is reopened before every draw but the
            // last, and after the last it stays closed.
            for (int i = 0; i < 6; i++)
            {
                Click(TICKETS + "Ticket" + i);
                // 1.2 s covers the 0.3 s reveal and the 0.8 s close seen in the first test.
                Player.Wait(1.2f);
                Click("SystemDialog/Dialog3/OkBtn");
                if (i < 5)
                {
                    Click("TopUI/Lottery");
                }
            }
            // The default of -1 keeps a missing key from passing as 0.
            Assert.Equal(0, ES3.Load("LotteryCount", -1));
            Assert.Equal(new[] { false, false, false, false, false, false }, Points());
            Click("TopUI/Lottery");
            Assert.False(Player.IsShown("LotteryUI"));
        }

        /// <summary>
        /// Returns the Image of ticket i, whose sprite swaps to the reward art during a draw.
        /// </summary>
        private static Image Ticket(int i)
        {
            return Engine.FindByPath(TICKETS + "Ticket" + i).GetComponent<Image>();
        }

        // Which of the top bar's six ticket marks are lit.
        private static bool[] Points()
        {
            bool[] lit = new bool[6];
            for (int i = 0; i < 6; i++)
            {
                // A mark counts as lit only when its sprite has the lit art's name; any other
                // sprite reads as unlit.
                lit[i] = Engine.FindByPath("TopUI/Lottery/PointGroup/Point" + i).GetComponent<Image>().sprite.name == "001_Lottery_03";
            }
            return lit;
        }
    }
}
