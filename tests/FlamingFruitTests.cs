using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The fruit line game (the slot machine FlamingFruit), opened from the second app's main menu
    /// once player 101 signed in: it plays for her wallets (370) and posts each bet and win to its history.</summary>
    public class FlamingFruitTests : SecondAppTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test,
        /// whatever the one before did.
        /// </summary>
        public FlamingFruitTests()
        {
            // A quit in an earlier test leaves the singleton refusing instances.
            typeof(CSingleton<UserManager>).GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        static CSlotMachineFlamingFruit Machine => Host.Find<CSlotMachineFlamingFruit>();
        /// <summary>
        /// Reads any instance field by name, public or private; a wrong name makes GetField return
        /// null and the call throw.
        /// </summary>
        static object Get(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        static int Number(Text text) => int.Parse(text.text);
        /// <summary>
        /// Goes through ToString so any field type whose text is a whole number can be read.
        /// </summary>
        static int BonusSpins => Convert.ToInt32(Get(Machine, "m_BonusSpinCount").ToString());

        /// <summary>Signs player 101 in at the main menu (her main wallet as given), then opens the game
        /// with the engine's Random seeded.</summary>
        void OpenFruitLine(int seed, string mainWallet = "250.50")
        {
            SavedPlayer();
            // Each /fruitline post gets a saved reply.
            Serve(("/login", Asha.Replace("250.50", mainWallet)), ("/getSettings", UpToDate), ("/fruitline", "{\"success\":1,\"status\":true,\"message\":\"History saved\"}"));
            StartMenu();
            UnityEngine.Random.InitState(seed);
            Host.Command("scene FlamingFruit");
            Host.Run(1);
        }

        /// <summary>The history the game posted: (type, amount), 1 a bet and 2 a win.</summary>
        List<(string type, int amount)> History()
        {
            // Runs a few frames first so that posts sent on the last frames are among the recorded
            // requests.
            Host.Run(0.2f);
            // Each body is URL-decoded, then split on & and =, so "userId=101&type=1&betAmount=30"
            // gives ("1", 30). A post for any other userId fails the test.
            return m_Server.Requests.Where(r => r.Path == "/fruitline").Select(r => Uri.UnescapeDataString(r.Body).Split('&').Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1]))
                .Select(f => { Assert.Equal("101", f["userId"]); return (f["type"], int.Parse(f["betAmount"])); }).ToList();
        }

        static void RunUntil(Func<bool> done, float seconds)
        {
            // Steps 0.1 s at a time and checks done before each step, so it stops as soon as the
            // goal is reached; the assert fails only if the time runs out first.
            for (float t = 0; t < seconds && !done(); t += 0.1f) Host.Run(0.1f);
            Assert.True(done(), "not reached in " + seconds + " s");
        }

        [Fact]
        public void BetsAreTakenFromTheWalletAndWinsPaidAtOnceEachPostedToTheHistory()
        {
            OpenFruitLine(2);
            Assert.Equal("Asha", Machine.Name_user.text);
            Assert.Equal(370, Number(Machine.CreditsText));

            // The highest bet is more than the wallet holds: the spin is refused.
            Host.Command("Max_bet_line_index");
            // A line bet of 100 makes a stake of 1500, so 15 lines are active, which is more than
            // the 370 in the wallet.
            Assert.Equal(100, Number(Machine.BetLineText));
            Assert.Equal(1500, Number(Machine.BetText));
            Host.Command("StartSpin");
            Assert.True(Machine.error_pnl.activeSelf);
            Assert.Equal(370, Number(Machine.CreditsText));
            Assert.Empty(History());

            for (int i = 0; i < 5; i++)
            {
                Host.Run(0.4f);
                Host.Command("DecBetLine");
            }
            // Five presses take the line bet from 100 down to 2, giving a stake of 2 × 15 = 30.
            Assert.Equal(2, Number(Machine.BetLineText));
            Assert.Equal(30, Number(Machine.BetText));
            var expected = new List<(string, int)>();
            // The loop ends after the first winning spin, because expected then holds a "2", or
            // after 20 spins.
            for (int spin = 0; spin < 20 && expected.All(h => h.Item1 == "1"); spin++)
            {
                int credits = Number(Machine.CreditsText);
                Host.Command("StartSpin");
                // The stake leaves the wallet as soon as the spin starts; any win is added once
                // the reels land.
                Assert.Equal(credits - 30, Number(Machine.CreditsText));
                expected.Add(("1", 30));
                Host.Run(8);
                int win = Number(Machine.WinText);
                if (win == 0) continue;
                Assert.Equal(credits - 30 + win, Number(Machine.CreditsText));
                expected.Add(("2", win));
            }
            // The order matters: one bet per spin, each followed by its win when it has one.
            Assert.Equal(expected, History());
            Assert.StartsWith("https://", Address("/fruitline"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AutoSpinGoesOnUntilStoppedAndStopSpinLandsTheReelsEarly()
        {
            OpenFruitLine(3);
            Host.Command("OnAutoButtonClick");
            Host.Run(30);
            // After 30 s of auto spin, at least four bets must have been posted.
            int bets = History().Count(h => h.type == "1");
            Assert.True(bets >= 4, bets + " spins");
            Host.Command("OnStopAutoButtonClick");
            // Eight seconds let the spin under way land; no new bet may follow in the next ten.
            Host.Run(8);
            int spins = History().Count(h => h.type == "1");
            Host.Run(10);
            Assert.Equal(spins, History().Count(h => h.type == "1"));

            Host.Command("StartSpin");
            Host.Run(1.7f);
            Host.Command("StopSpin");
            Host.Run(1);
            Assert.True(Machine.SpinButton.interactable);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ThreeScattersStartFreeSpinsThatTakeNothingFromTheWallet()
        {
            // Seed 14 lands three scatters within a few spins.
            OpenFruitLine(14, "100000");
            Host.Command("OnAutoButtonClick");
            RunUntil(() => Machine.IsBonusGameActive(), 3000);
            Assert.True(((Array)Get(Machine, "m_Symbols")).Cast<CSymbolBase>().Count(s => s.IsScatter()) >= 3);
            // A bonus starts only with at least three scatters on the grid, and it grants 10 free
            // spins.
            Assert.Equal(10, BonusSpins);

            int bets = History().Count(h => h.type == "1"), credits = Number(Machine.CreditsText);
            // Watches the free spins run from 10 down to 7; the credits may only rise, and no bet
            // is posted.
            for (int step = 0; BonusSpins > 7; step++)
            {
                Assert.True(step < 600);
                Host.Run(0.1f);
                Assert.True(Number(Machine.CreditsText) >= credits);
                credits = Number(Machine.CreditsText);
            }
            Assert.Equal(bets, History().Count(h => h.type == "1"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void RiskDoublesTheWinOnAHigherCardKeepsItOnEqualAndClearsItOnLower()
        {
            // Seed 7's first spin wins on a line (seed 13's lands three scatters, whose free spins
            // then replace the win while the risk rounds go on).
            OpenFruitLine(7);
            int win = 0;
            for (int spin = 0; spin < 20 && win == 0; spin++)
            {
                Host.Command("StartSpin");
                Host.Run(8);
                win = Number(Machine.WinText);
            }
            Assert.True(win > 0);

            foreach (int wanted in new[] { 1, 0, -1 })
                for (int round = 0, got = 2; got != wanted; round++)
                {
                    Assert.True(round < 20);
                    got = FruitSlotTests.Risk(wanted);
                    win = got > 0 ? win * 2 : got < 0 ? 0 : win;
                    Assert.Equal(win, Number(Machine.WinText));
                }
            Assert.True(Machine.CloseRiskButton.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void InfoPagesAndTheExitBackToTheMainMenu()
        {
            OpenFruitLine(2);
            CMenuInfo info = Host.Find<CMenuInfo>();
            Host.Command("OnInfoButtonClick");
            Host.Run(1);
            Assert.Equal(0f, info.ScrollRect.content.anchoredPosition.y);
            Host.Command("OnNextButtonClick");
            // The page moves at once, before any frame runs.
            Assert.Equal(-1006f, info.ScrollRect.content.anchoredPosition.x);

            Host.Command("OnMenuButtonClick");
            Host.Run(1.2f);
            // Leaving for the menu destroys both singletons within 1.2 s; the main menu is active
            // half a second later.
            Assert.True(tp.TestSocketIO.Instance == null);
            Assert.True(tp.DataManager.Instance == null);
            Host.Run(0.5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
