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
    /// <summary>The fruit machines with one reel set (a scatter starts the free spins), each started
    /// from its scene of the example.</summary>
    public class FruitSlotTests : EngineTest
    {
        public static readonly TheoryData<string> Machines = new TheoryData<string> { "CashFarm", "FruitsAndStars", "FruitsOfRa", "JuiceFruits", "Kefa" };

        public FruitSlotTests()
        {
            // A quit in an earlier test leaves the singleton refusing instances.
            typeof(CSingleton<UserManager>).GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        static CSlotMachineBase Machine => Host.Find<CSlotMachineBase>();
        static object Get(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        static int Number(string text) => int.Parse(((Text)Get(Machine, text)).text);
        static Button Button(string name) => (Button)Get(Machine, name);
        static int BonusSpins => Convert.ToInt32(Get(Machine, "m_BonusSpinCount").ToString());

        /// <summary>Starts the machine's scene with the engine's Random seeded, so a run repeats.</summary>
        void StartMachine(string machine, int seed)
        {
            UnityEngine.Random.InitState(seed);
            Start(machine);
            Host.Run(1);
        }

        /// <summary>Spins by hand until a spin wins (each spin takes the bet); returns the credits
        /// after the winning spin's bet.</summary>
        static int SpinUntilWin()
        {
            for (int spin = 0; spin < 30; spin++)
            {
                int credits = Number("CreditsText");
                Host.Command("StartSpin");
                Assert.Equal(credits - Number("BetText"), Number("CreditsText"));
                Host.Run(8);
                Assert.False(Machine.IsBonusGameActive());
                if (Number("WinText") > 0) return credits - Number("BetText");
            }
            throw new Xunit.Sdk.XunitException("no win in 30 spins");
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void SpinTakesBetTimesLinesAndTakePaysTheWin(string machine)
        {
            StartMachine(machine, 1);
            Host.Command("IncBetLine");
            Assert.Equal(2, Number("BetLineText"));
            Assert.Equal(2 * 15, Number("BetText"));

            int credits = SpinUntilWin();
            int win = Number("WinText");
            Assert.True(Button("TakeButton").gameObject.activeSelf);
            Assert.True(Button("SpinButton").interactable);

            Host.Command("OnTakeButtonClick");
            Assert.Equal(credits + win, Number("CreditsText"));
            Assert.Equal(0, Number("WinText"));
            Assert.Empty(EngineLoop.Exceptions);
        }
        [Theory]
        [MemberData(nameof(Machines))]
        public void LinesPayRunsOfOneSymbolFromTheLeftmostReel(string machine)
        {
            StartMachine(machine, 7);
            SpinUntilWin();
            var lines = ((System.Collections.IEnumerable)Get(Machine, "m_WonLines")).Cast<object>().ToList();
            Assert.Equal(Number("WinText"), lines.Sum(l => (int)Get(l, "m_ScoreValue")));
            foreach (object line in lines.Where(l => (EWonType)Get(l, "m_WonType") != EWonType.WT_SCATTER))
            {
                // The scene's lines are read left to right: a run starts on the first reel.
                var cells = (List<int>)Get(line, "m_OutLineCells");
                Assert.Equal(Enumerable.Range(0, cells.Count), cells);
                var kinds = ((System.Collections.IEnumerable)Get(line, "m_Symbols")).Cast<CSymbolBase>().Where(x => !x.IsWild()).Select(x => Get(x, "Type")).Distinct();
                Assert.True(kinds.Count() <= 1);
            }
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void BetLinesStopSpinAndAutoSpin(string machine)
        {
            StartMachine(machine, 2);
            Host.Command("IncBetLine");
            Host.Run(0.4f);
            Host.Command("DecActivePayLines");
            Assert.Equal(14, Number("LinesText"));
            Assert.Equal(2 * 14, Number("BetText"));

            // The stop button shows after a while; stopping lands the reels well before a full spin.
            Host.Run(0.4f);
            int credits = Number("CreditsText");
            Host.Command("StartSpin");
            Assert.Equal(credits - 28, Number("CreditsText"));
            Host.Run(1.7f);
            Assert.True(Button("StopSpinButton").gameObject.activeSelf);
            Host.Command("StopSpin");
            Host.Run(1);
            Assert.True(Button("SpinButton").interactable);
            if (Number("WinText") > 0) Host.Command("OnTakeButtonClick");

            // Auto spin goes on by itself, taking each win, until it is stopped.
            Host.Run(0.4f);
            Host.Command("StartSpin");
            Host.Run(0.4f);
            Host.Command("OnAutoButtonClick");
            Assert.True(Button("StopAutoButton").gameObject.activeSelf);
            int spins = 0, last = Number("CreditsText");
            for (int step = 0; step < 300; step++)
            {
                Host.Run(0.1f);
                if (Number("CreditsText") == last - 28) spins++;
                last = Number("CreditsText");
            }
            Assert.True(spins >= 3, spins + " spins");
            Host.Command("OnStopAutoButtonClick");
            Host.Run(8);
            credits = Number("CreditsText");
            Host.Run(10);
            Assert.Equal(credits, Number("CreditsText"));
            Assert.True(Button("SpinButton").interactable);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void RunningOutOfCreditsLowersTheLinesThenEndsTheGame(string machine)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Credits", 20);
            StartMachine(machine, 1);
            Host.Command("StartSpin");
            Host.Run(8);
            Assert.Equal((5, 0), (Number("CreditsText"), Number("WinText")));
            Assert.Equal(5, Number("LinesText"));
            Host.Command("StartSpin");
            Host.Run(8);
            Assert.Equal((0, 0), (Number("CreditsText"), Number("WinText")));
            Assert.True(Host.Find<CMenuInfo>().GameOverMenuPanel.activeSelf);
            Assert.False(Button("SpinButton").interactable);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void ReloadRestoresBetAndPaysAnUntakenWin(string machine)
        {
            StartMachine(machine, 1);
            Host.Command("IncBetLine");
            int credits = SpinUntilWin();
            int win = Number("WinText");

            Host.Command("scene " + machine);
            Host.Run(1);
            Assert.Equal(credits + win, Number("CreditsText"));
            Assert.Equal(0, Number("WinText"));
            Assert.Equal(2, Number("BetLineText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>Runs frames until the condition holds, for at most the given seconds.</summary>
        static void RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += 0.1f) Host.Run(0.1f);
            Assert.True(done(), "not reached in " + seconds + " s");
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void ThreeScattersStartFreeSpinsThatResumeAfterReload(string machine)
        {
            // Auto spin goes on until three scatters land (seed 1: after twelve spins, and no scatters
            // land again in the first free spins, so the count falls to 7).
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Credits", 100000);
            StartMachine(machine, 1);
            Host.Command("StartSpin");
            Host.Run(0.4f);
            Host.Command("OnAutoButtonClick");
            RunUntil(() => Machine.IsBonusGameActive(), 3000);
            var grid = ((Array)Get(Machine, "m_Symbols")).Cast<CSymbolBase>();
            Assert.True(grid.Count(s => s.IsScatter()) >= 3);
            Assert.Equal(10, BonusSpins);

            // Free spins take no credits.
            int credits = Number("CreditsText");
            RunUntil(() => BonusSpins <= 7, 60);
            Assert.Equal(credits, Number("CreditsText"));

            // Loaded again, the machine goes on with the next free spin and keeps the bonus win.
            int spins = BonusSpins, win = Number("WinText");
            Host.Command("scene " + machine);
            Host.Run(0.1f);
            Assert.True(Machine.IsBonusGameActive());
            Assert.Equal(spins - 1, BonusSpins);
            Assert.Equal(win, Number("WinText"));
            Assert.Equal(credits, Number("CreditsText"));

            // At the end the bonus win waits for Take.
            RunUntil(() => !Machine.IsBonusGameActive(), 1500);
            Host.Run(1);
            win = Number("WinText");
            Assert.True(win > 0);
            Assert.Equal(credits, Number("CreditsText"));
            Host.Command("OnTakeButtonClick");
            Assert.Equal(credits + win, Number("CreditsText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>Opens a risk round and picks a player card that ranks above (1), level with (0)
        /// or below (-1) the dealer's card as wanted, else one above, else one level; returns the
        /// comparison picked.</summary>
        internal static int Risk(int wanted)
        {
            Host.Command("OnRiskButtonClick");
            Host.Run(1.5f);
            CRiskGameBase risk = Host.Find<CRiskGameBase>();
            ECardType dealer = ((CCard)Get(risk, "DealerCard")).GetCardType();
            CCard pick = ((List<CCard>)Get(risk, "PlayerCards")).OrderBy(c => Math.Sign(c.GetCardType() - dealer) == wanted ? 0 : c.GetCardType() > dealer ? 1 : 2).First();
            Host.Command("OnMouseUp @" + pick.name);
            Host.Run(1.5f);
            return Math.Sign(pick.GetCardType() - dealer);
        }

        /// <summary>A run of wilds alone (seed 23577: on the first spin, beside the three scatters that
        /// start the free spins) pays without an error: its win clip is the wild's.</summary>
        [Fact]
        public void CashFarmPaysARunOfWildsAlone()
        {
            StartMachine("CashFarm", 23577);
            Host.Command("IncBetLine");
            Host.Command("StartSpin");
            Host.Run(12);
            int win = Number("WinText");
            Host.Command("scene CashFarm");
            Host.Run(12);
            Assert.Empty(EngineLoop.Exceptions);
            Assert.True(Number("WinText") > win);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void RiskDoublesOnAHigherCardKeepsOnEqualAndClearsOnLower(string machine)
        {
            StartMachine(machine, 1);
            SpinUntilWin();
            int win = Number("WinText"), credits = Number("CreditsText");

            // Rounds go on until each outcome has come, a won round doubling the win.
            foreach (int wanted in new[] { 1, 0, -1 })
                for (int round = 0, got = 2; got != wanted; round++)
                {
                    Assert.True(round < 20);
                    got = Risk(wanted);
                    win = got > 0 ? win * 2 : got < 0 ? 0 : win;
                    Assert.Equal(win, Number("WinText"));
                    Assert.Equal(got >= 0, Button("TakeButton").interactable);
                }
            Assert.True(Button("CloseRiskButton").gameObject.activeSelf);
            Host.Command("OnCloseRiskButtonClick");
            Host.Run(1);
            Assert.Equal(credits, Number("CreditsText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void InfoPagesAndExits(string machine)
        {
            StartMachine(machine, 2);
            Host.Command("IncBetLine");
            Host.Run(0.4f);
            CMenuInfo info = Host.Find<CMenuInfo>();
            RectTransform pages = info.ScrollRect.content;
            Host.Command("OnInfoButtonClick");
            Host.Run(1);
            Assert.True(info.gameObject.activeSelf);
            // The pay table shows each symbol's pays at the bet (a scatter's on all lines).
            foreach (var row in info.PayTableInfo.m_PayInfoObjects)
                Assert.Equal(row.m_Symbol.GetPayData().Select(p => (p.Cost * 2 * (row.m_Symbol.IsScatter() ? 15 : 1)).ToString()), row.m_PayDataTexts.Select(t => t.text));
            Assert.Equal(12, info.PayTableInfo.m_PayInfoObjects.Count);
            Assert.Equal(0f, pages.anchoredPosition.y);
            Assert.True(info.NextButton.interactable);
            foreach (float x in new[] { -1006f, -2012f, 0f })
            {
                Host.Command("OnNextButtonClick");
                Assert.Equal(x, pages.anchoredPosition.x);
            }
            Host.Run(1);
            Host.Command("HideMenu");
            Host.Run(1);
            Assert.False(info.gameObject.activeSelf);

            foreach (var exit in new[] { ("OnMenuButtonClick", "Lobby"), ("OnGetMoreCreditsButtonClick", "FreeCredits"), ("OnTournamentsButtonClick", "TournamentsMenu") })
            {
                Host.Command("scene " + machine);
                Host.Run(1);
                Host.Command("OnInfoButtonClick");
                Host.Run(1);
                Host.Command(exit.Item1);
                Host.Run(0.5f);
                Assert.Equal(machine, SceneManager.GetActiveScene().name);
                Host.Run(1);
                Assert.Equal(exit.Item2, SceneManager.GetActiveScene().name);
            }
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
