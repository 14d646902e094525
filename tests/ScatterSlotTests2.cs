using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The slot machines with a separate scatter, part 2, each started from its scene of the
    /// example. The engine's Random is seeded before the scene loads, so the reels land the same way
    /// every run: seed 3 gives a line win on the first spin on every machine. Each reel's strip
    /// holds 120 symbols (the symbols in turn, round and round) and a spin moves it 44 cells plus a
    /// random 10 to 14; on free spins the reels move that offset off a scatter they see coming, so
    /// free spins show fewer scatters than base spins and the bonus, at the scene's own spin count,
    /// ends within a few minutes of game time. The free-spin tests spin until three scatters come (at
    /// most ten spins); FreeSpinsSeed names a seed that brings them.</summary>
    public class ScatterSlotTests2 : EngineTest
    {
        public static readonly TheoryData<string> Machines = new TheoryData<string>
        {
            "PharaohsGold", "PharaohsGold2", "PharaohsGold3", "Ramses2", "SilverFox", "Simba", "Slot13", "TheMoneysTime",
            "TheMoneysTimeDeluxe", "TreasuresOfCleopatra", "UnicornMagic", "WildAfrica", "WildNightHunter",
        };
        const int WinSeed = 3;

        static CSlotMachineBase Machine => Host.Find<CSlotMachineBase>();
        static object Field(string name) => Field(Machine, name);
        static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        static int Number(string text) => int.Parse(((Text)Field(text)).text);
        static int Credits => Number("CreditsText");
        static int Win => Number("WinText");
        static int Spinning => (int)Field("m_SpinedSymbolsCount");
        static int BonusSpins => Field("m_BonusSpinCount") is ObscuredInt n ? n : (int)Field("m_BonusSpinCount");
        static bool OnBonusReels => Field("m_Reels") == Field("m_Reels_Bonus");

        void StartSeeded(string machine, int seed)
        {
            UnityEngine.Random.InitState(seed);
            Start(machine);
            Host.Run(0.5f);
        }

        /// <summary>Spins and runs until the reels have landed and the lines are evaluated.</summary>
        static void Spin()
        {
            Host.Command("StartSpin");
            Host.Run(8);
        }

        /// <summary>Spins (taking each win) until scatters start the free spins, at most ten times.</summary>
        static void SpinUntilFreeSpins()
        {
            for (int spin = 0; spin < 10; spin++)
            {
                Spin();
                if (Machine.IsBonusGameActive()) return;
                Host.Command("OnTakeButtonClick");
                Host.Run(16);
            }
        }

        /// <summary>Runs frames until the condition holds (at most the given seconds).</summary>
        static bool RunUntil(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds / Host.FrameLength; i++)
            {
                if (done()) return true;
                Host.Frame();
            }
            return done();
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void SpinTakesTheBetAndTakePaysTheWin(string machine)
        {
            StartSeeded(machine, WinSeed);
            int credits = Credits, bet = Number("BetText");
            Host.Command("StartSpin");
            Assert.Equal(credits - bet, Credits);
            Host.Run(8);
            Assert.Equal(0, Spinning);
            int win = Win;
            Assert.True(win > 0);
            Assert.False(Machine.IsBonusGameActive());

            Host.Command("OnTakeButtonClick");
            Assert.Equal(credits - bet + win, Credits);
            Assert.Equal(0, Win);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void BetAndLineControlsSetTheStake(string machine)
        {
            StartSeeded(machine, WinSeed);
            int credits = Credits, lines = Number("LinesText");
            Host.Command("IncBetLine");
            Assert.Equal(2, Number("BetLineText"));
            Host.Run(0.5f);
            string linesControl = machine == "Simba" ? "DecActiveLinesLevel" : "DecActivePayLines";
            Host.Command(linesControl);
            int bet = Number("BetText");
            Assert.True(bet < 2 * lines, linesControl + " lowers the stake");
            Host.Command("StartSpin");
            Assert.Equal(credits - bet, Credits);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void AutoSpinRepeatsUntilStopped(string machine)
        {
            // Seed 1's first spins bring no free spins, which would go on spinning.
            StartSeeded(machine, 1);
            Host.Command("StartSpin");
            Host.Run(0.5f);
            Host.Command("OnAutoButtonClick");
            int spins = 1, last = Spinning;
            for (int i = 0; i < 60 / Host.FrameLength && spins < 3; i++)
            {
                Host.Frame();
                if (last <= 0 && Spinning > 0) spins++;
                last = Spinning;
            }
            Assert.Equal(3, spins);

            Host.Command("OnStopAutoButtonClick");
            Assert.False((bool)Field("m_IsAutoSpin"));
            RunUntil(() => Spinning <= 0, 10);
            Host.Run(3);
            Host.Command("OnTakeButtonClick");
            int credits = Credits;
            Host.Run(10);
            Assert.Equal(credits, Credits);
            Assert.Equal(0, Spinning);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void StopSpinLandsTheReelsAtOnce(string machine)
        {
            StartSeeded(machine, WinSeed);
            Host.Command("StartSpin");
            Host.Run(0.5f);
            Host.Command("StopSpin");
            Host.Run(2);
            Assert.Equal(0, Spinning);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void StateIsRestoredWhenTheSceneLoadsAgain(string machine)
        {
            StartSeeded(machine, WinSeed);
            Host.Command("IncBetLine");
            int credits = Credits, bet = Number("BetText");
            Spin();
            int win = Win;
            Assert.True(win > 0);

            SceneManager.LoadScene(machine);
            Host.Run(1);
            // The win left untaken is paid when the machine starts again; Simba starts again from
            // the lowest bet.
            Assert.Equal(credits - bet + win, Credits);
            Assert.Equal(0, Win);
            Assert.Equal(machine == "Simba" ? 1 : 2, Number("BetLineText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>A seed whose first spin brings three scatters on every machine, and whose free spins
        /// end and pay: after about 40 s of game time, 150 s on TheMoneysTime, TheMoneysTimeDeluxe,
        /// TreasuresOfCleopatra and WildAfrica, and 125 s on Slot13 (whose free spins add a spin for
        /// each scatter).</summary>
        const int FreeSpinsSeed = 10;

        [Theory]
        [MemberData(nameof(Machines))]
        public void ScattersStartFreeSpinsOnTheBonusReels(string machine)
        {
            StartSeeded(machine, FreeSpinsSeed);
            for (int spin = 0; spin < 10 && !Machine.IsBonusGameActive(); spin++)
            {
                Spin();
                Host.Command("OnTakeButtonClick");
                Host.Run(16);
            }
            Assert.True(RunUntil(() => Machine.IsBonusGameActive() && Spinning > 0, 30), "the free spins start");
            Assert.True(OnBonusReels);
            int credits = Credits;
            Assert.True(BonusSpins > 0);

            Assert.True(RunUntil(() => !Machine.IsBonusGameActive(), 300), "the free spins end");
            Assert.Equal(credits, Credits);
            Assert.True(RunUntil(() => !OnBonusReels, 30), "the base reels come back");
            int win = Win;
            Assert.True(win > 0);
            Host.Command("OnTakeButtonClick");
            Assert.Equal(credits + win, Credits);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void FreeSpinsResumeAfterReload(string machine)
        {
            StartSeeded(machine, FreeSpinsSeed);
            SpinUntilFreeSpins();
            Assert.True(RunUntil(() => Machine.IsBonusGameActive() && Spinning > 0, 30));
            int spinsLeft = BonusSpins, credits = Credits;

            SceneManager.LoadScene(machine);
            Host.Run(1);
            Assert.True(Machine.IsBonusGameActive());
            Assert.True(OnBonusReels);
            Assert.True(Spinning > 0, "the bonus goes on spinning");
            Assert.Equal(spinsLeft - 1, BonusSpins);
            Assert.Equal(credits, Credits);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void RiskGameDoublesKeepsOrClearsTheWin(string machine)
        {
            StartSeeded(machine, WinSeed);
            Spin();
            int win = Win;
            Assert.True(win > 0);

            // Rounds until a dead heat has been played (winning the others), then one lost round.
            bool deadHeat = false;
            for (int round = 0; round < 30 && !deadHeat; round++)
            {
                deadHeat = PlayRisk(c => c == 0) ?? PlayRisk(c => c > 0).Value;
                if (deadHeat) Assert.Equal(win, Win);
                else Assert.Equal(win *= 2, Win);
            }
            Assert.True(deadHeat, "a dead heat was dealt");
            PlayRisk(c => c < 0);
            Assert.Equal(0, Win);

            // The lost win stays lost when the machine starts again.
            int credits = Credits;
            SceneManager.LoadScene(machine);
            Host.Run(1);
            Assert.Equal((credits, 0), (Credits, Win));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>Opens a risk round and picks a player card whose comparison with the dealer's
        /// card matches; null when the deal has none (the round stays open).</summary>
        bool? PlayRisk(Func<int, bool> pick)
        {
            object riskGame = Field("m_RiskGame");
            var cards = ((IEnumerable)Field(riskGame, "PlayerCards")).Cast<CCard>().ToList();
            if (!(bool)Field("m_IsRiskGameActive") || cards.All(c => c.IsOpen()))
            {
                Host.Command("OnRiskButtonClick");
                Host.Run(3);
            }
            ECardType dealer = ((CCard)Field(riskGame, "DealerCard")).GetCardType();
            CCard card = cards.FirstOrDefault(c => pick(c.GetCardType().CompareTo(dealer)));
            if (card == null) return null;
            bool deadHeat = card.GetCardType() == dealer;
            Host.Command("OnMouseUp @" + card.name);
            Host.Run(2);
            return deadHeat;
        }

        /// <summary>Risk rounds won (or tied) one after another, each opened as soon as the last is
        /// done: the waiting blink that each of them starts stays one, its sound once a cycle (2 s).</summary>
        [Theory]
        [MemberData(nameof(Machines))]
        public void RiskRoundsWonInARowKeepOneWaitingBlink(string machine)
        {
            StartSeeded(machine, WinSeed);
            Spin();
            object riskGame = Field("m_RiskGame");
            Button risk = (Button)Field("RiskButton");
            for (int kept = 0, round = 0; kept < 2 && round < 40; round++)
            {
                Host.Command("OnRiskButtonClick");
                Host.Run(kept == 0 ? 3 : 1.2f);
                ECardType dealer = ((CCard)Field(riskGame, "DealerCard")).GetCardType();
                CCard card = ((IEnumerable)Field(riskGame, "PlayerCards")).Cast<CCard>().FirstOrDefault(c => c.GetCardType() >= dealer);
                if (card == null) continue;
                Host.Command("OnMouseUp @" + card.name);
                Assert.True(RunUntil(() => risk.interactable, 2));
                kept++;
            }

            AudioSource audio = (AudioSource)Field("m_Audio");
            int plays = 0;
            for (int i = 0; i < 3 / Host.FrameLength; i++)
            {
                audio.PlayOneShot(null);
                Host.Frame();
                if (audio.LastOneShot == (AudioClip)Field("WaitingTakeWon")) plays++;
            }
            Assert.Equal(1, plays);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void InfoPagesAndExits(string machine)
        {
            StartSeeded(machine, WinSeed);
            CMenuInfo info = (CMenuInfo)Field("m_MenuInfo");
            Host.Command("OnInfoButtonClick");
            Host.Run(1);
            Assert.True(info.gameObject.activeSelf);
            Assert.True(info.NextButton.interactable);
            Host.Command("OnNextButtonClick");
            Assert.Equal(-1006f, info.ScrollRect.content.anchoredPosition.x);
            Host.Run(1);
            Host.Command("HideMenu");
            Host.Run(1);
            Assert.False(info.gameObject.activeSelf);

            foreach (var exit in new[] { ("ExitToFreeCredits", "FreeCredits"), ("ExitToTournaments", "TournamentsMenu"), ("ExitToLobby", "Lobby") })
            {
                if (SceneManager.GetActiveScene().name != machine) { SceneManager.LoadScene(machine); Host.Run(1); }
                Host.Command(exit.Item1);
                Host.Run(2);
                Assert.Equal(exit.Item2, SceneManager.GetActiveScene().name);
            }
            Assert.Empty(EngineLoop.Exceptions);
        }
        /// <summary>A run of wilds alone (a landed line turned to wilds, then checked as the landing
        /// does) pays without an error: its win clip is the wild's. Simba and the machines that read
        /// the clip at the unset line type (-1) before.</summary>
        [Theory]
        [InlineData("Simba")] [InlineData("CloverOfFortune")] [InlineData("DolphinAndPearls")] [InlineData("DolphinAndPearlsDeluxe")]
        [InlineData("GryphonTreasuresDeluxe")] [InlineData("IdolsOfAztecs")] [InlineData("TheMoneysTime")] [InlineData("TheMoneysTimeDeluxe")]
        [InlineData("TreasuresOfCleopatra")] [InlineData("WildAfrica")] [InlineData("FruitsAndStars")] [InlineData("Kefa")]
        [InlineData("EmperorOfChina")] [InlineData("FruitsOfRa")] [InlineData("GryphonTreasures")] [InlineData("HeraldsOfLuck")] [InlineData("JuiceFruits")]
        [InlineData("LuckyCoin")] [InlineData("LuckyLadysCharm")] [InlineData("MagicKingdom")] [InlineData("PharaohsGold")] [InlineData("PharaohsGold2")]
        [InlineData("PharaohsGold3")] [InlineData("Ramses2")] [InlineData("SilverFox")] [InlineData("UnicornMagic")] [InlineData("WildNightHunter")]
        public void PaysARunOfWildsAlone(string machine)
        {
            StartSeeded(machine, WinSeed);
            Spin();
            var symbols = (Array)Field("m_Symbols");
            FieldInfo type = symbols.GetType().GetElementType().GetField("Type");
            object wild = Enum.Parse(type.FieldType, "ST_WILD");
            foreach (Vector2 cell in ((CPayLineConfig)Field("PayLinesConfig")).GetLineCells(0))
                type.SetValue(symbols.GetValue((int)cell.x, (int)cell.y), wild);
            Machine.GetType().GetMethod("CheckPayLines", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Machine, null);
            AudioClip wildClip = ((System.Collections.Generic.List<AudioClip>)Field("IconsWonLong"))[(int)wild];
            Assert.Contains(((IEnumerable)Field("m_WonLines")).Cast<object>(), line => ReferenceEquals(Field(line, "m_WonClip"), wildClip));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
