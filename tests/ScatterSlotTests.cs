/*
 * Plays each of thirteen slot scenes from a fixed Random seed. Through the machine's UI texts and
 * reflected private fields it checks the bet and credit arithmetic, auto and stopped spins,
 * running out of credits, free spins on the bonus reels, the risk card game, and the info and exit
 * buttons. Tests drive the machine with host commands named after its handlers and let time pass
 * with Host.Run, so each check comes after the reels have landed or the scene has changed. State
 * the machine saves is checked by loading its scene again.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The slot machines with a separate scatter (part 1), each started from its scene of
    /// the example, whose reels repeat the twelve symbols in order (the same on all thirteen, so a
    /// seed lands them alike). WinSeed lands a win on the first spin; NoWinSeed a first spin without
    /// any win, at 20 credits and at 15; BonusSeed three scatters on the first spin, and free spins
    /// at the scene's own count (ten, DragonsDeep five) that bring no more and end within about a
    /// minute (a spin moves 44 cells plus 10 to 14, and in free spins the reels move off a scatter
    /// found there, so free spins show fewer scatters than base spins; still, many seeds' rounds are
    /// extended, some for minutes).</summary>
    public class ScatterSlotTests : CasinoTest
    {
        public static readonly TheoryData<string> Machines = new TheoryData<string>
        {
            "Cindereela", "CloverOfFortune", "DolphinAndPearls", "DolphinAndPearlsDeluxe", "DragonsDeep", "EmperorOfChina",
            "GryphonTreasures", "GryphonTreasuresDeluxe", "HeraldsOfLuck", "IdolsOfAztecs", "LuckyCoin", "LuckyLadysCharm", "MagicKingdom",
        };

        const int WinSeed = 3;
        const int NoWinSeed = 2;
        const int BonusSeed = 25;

        static CSlotMachineBase Machine => Host.Find<CSlotMachineBase>();
        /// <summary>
        /// Reads an instance field, public or not, by name; an unknown name leaves GetField null,
        /// and the call throws here.
        /// </summary>
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        static int Number(string text) => int.Parse(Field<Text>(Machine, text).text);
        /// <summary>
        /// Goes through ToString, so it reads any counter type whose text is the number.
        /// </summary>
        static int Count(string field) => int.Parse(Field<object>(Machine, field).ToString());
        static bool Shown(string button) => Field<Button>(Machine, button).gameObject.activeSelf;
        /// <summary>Whether the symbols of a reel set (BaseReel or BonusReel) are the ones shown.</summary>
        static bool ReelsShown(string set) => Field<IEnumerable>(Machine, set).Cast<Component>()
            .All(r => Field<IEnumerable>(r, "m_Symbols").Cast<Component>().All(s => s.gameObject.activeSelf));

        void StartSeeded(string machine, int seed)
        {
            // Seeded before the scene loads, so its reels land the same way on each run.
            UnityEngine.Random.InitState(seed);
            Start(machine);
            Host.Run(0.5f);
        }

        void Do(string method)
        {
            Host.Command(method);
            Host.Run(0.5f);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void BaseGame_SpinsPaysAndKeepsItsState(string machine)
        {
            StartSeeded(machine, WinSeed);
            Assert.Equal(1000, Number("CreditsText"));
            Do("IncBetLine");
            Do("DecActivePayLines");
            // IncBetLine gives 2 per line and DecActivePayLines 14 lines, so the bet is 2 * 14 =
            // 28; once both are undone it is 1 * 15 = 15.
            Assert.Equal((2, 14, 28), (Number("BetLineText"), Number("LinesText"), Number("BetText")));
            Do("DecBetLine");
            Do("IncActivePayLines");
            Assert.Equal(15, Number("BetText"));

            Host.Command("StartSpin");
            // The bet leaves the credits as soon as the spin starts: 1000 - 15 = 985.
            Assert.Equal(985, Number("CreditsText"));
            // Eight seconds let the reels land and the lines be paid into WinText.
            Host.Run(8);
            int win = Number("WinText");
            Assert.True(win > 0);
            Assert.True(Shown("TakeButton") && Shown("RiskButton"));
            Do("OnTakeButtonClick");
            Assert.Equal((985 + win, 0), (Number("CreditsText"), Number("WinText")));

            // Stop spin lands the reels early; auto spin goes on until it is stopped.
            Host.Command("StartSpin");
            Host.Run(0.5f);
            Host.Command("StopSpin");
            Host.Run(2.5f);
            // Stopped half a second in, the reels have landed within 2.5 s and the spin button
            // works again.
            Assert.True(Field<Button>(Machine, "SpinButton").interactable);
            Host.Run(6);
            Do("OnTakeButtonClick");
            // Reseeded so the auto spins follow a fixed course.
            UnityEngine.Random.InitState(1);
            Host.Command("StartSpin");
            Do("OnAutoButtonClick");
            int spins = 0;
            // A fall in credits between two frames means a new bet was taken, so it counts as one
            // spin; taking wins only raises the credits.
            for (int frame = 0; frame < 30 * 30; frame++)
            {
                int before = Number("CreditsText");
                Host.Frame();
                if (Number("CreditsText") < before) spins++;
            }
            Assert.True(spins >= 3);
            Do("OnStopAutoButtonClick");
            Host.Run(15);
            Do("OnTakeButtonClick");
            int credits = Number("CreditsText");
            Host.Run(15);
            // Credits unchanged after 15 s show that no spin started after the stop.
            Assert.Equal(credits, Number("CreditsText"));

            Do("IncBetLine");
            Host.Command("scene " + machine);
            Host.Run(0.5f);
            // Credits and the bet per line are kept across the scene load.
            Assert.Equal((credits, 2), (Number("CreditsText"), Number("BetLineText")));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void CreditsRunningOut_LowerTheLinesThenEndTheGame(string machine)
        {
            // The machine's key, so the credits written here are the ones it reads.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Credits", 20);
            StartSeeded(machine, NoWinSeed);
            Host.Command("StartSpin");
            Host.Run(8);
            // 20 - 15 leaves 5 with no win, and the lines fall to 5, a bet of 5 at 1 per line,
            // which is what is left.
            Assert.Equal((0, 5, 5), (Number("WinText"), Number("CreditsText"), Number("LinesText")));

            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("Credits", 15);
            // Reseeded so the reload repeats the same losing spin, now from 15 credits, leaving 0.
            UnityEngine.Random.InitState(NoWinSeed);
            Host.Command("scene " + machine);
            Host.Run(0.5f);
            Host.Command("StartSpin");
            Host.Run(8);
            Assert.Equal((0, 0), (Number("WinText"), Number("CreditsText")));
            Assert.True(Field<CMenuInfo>(Machine, "m_MenuInfo").GameOverMenuPanel.activeSelf);
            Assert.False(Field<Button>(Machine, "SpinButton").interactable);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void FreeSpins_StartOnScattersCostNothingResumeAndEnd(string machine)
        {
            StartSeeded(machine, BonusSeed);
            Host.Command("StartSpin");
            // Polls once a second, for up to 30 s, until the bonus reels are shown.
            for (int i = 0; i < 30 && !ReelsShown("BonusReel"); i++) Host.Run(1);
            Assert.True(Machine.IsBonusGameActive());
            Assert.True(ReelsShown("BonusReel") && !ReelsShown("BaseReel"));
            // Only the first, paid spin has cost anything.
            Assert.Equal(985, Number("CreditsText"));
            int spins = Count("m_BonusSpinCount");
            Assert.True(spins >= 4);

            Host.Command("scene " + machine);
            Host.Run(1);
            Assert.True(Machine.IsBonusGameActive());
            Assert.True(ReelsShown("BonusReel"));
            // Reloaded in the middle of the bonus, the machine resumes the free spins with fewer
            // left.
            Assert.True(Count("m_BonusSpinCount") < spins);

            // Up to 200 s for the free spins to run out, then 10 s more for the base reels to come
            // back.
            for (int i = 0; i < 40 && Machine.IsBonusGameActive(); i++) Host.Run(5);
            Host.Run(10);
            Assert.False(Machine.IsBonusGameActive());
            Assert.True(ReelsShown("BaseReel") && !ReelsShown("BonusReel"));
            // The bonus win waits in WinText until it is taken.
            Assert.Equal(985, Number("CreditsText"));
            int win = Number("WinText");
            Do("OnTakeButtonClick");
            Assert.Equal(985 + win, Number("CreditsText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void RiskGame_WonDoublesLostClearsDeadHeatKeeps(string machine)
        {
            StartSeeded(machine, WinSeed);
            Host.Command("StartSpin");
            Host.Run(8);
            int win = Number("WinText");
            Assert.True(win > 0);

            // A dead heat keeps the win, a higher card doubles it and a lower one clears it; this
            // order keeps a win on the table for each round.
            Risk(c => c == 0);
            Assert.Equal(win, Number("WinText"));
            Risk(c => c > 0);
            Assert.Equal(win * 2, Number("WinText"));
            Risk(c => c < 0);
            Assert.Equal(0, Number("WinText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>Deals risk rounds (each from its own seed) until a player card compares with the
        /// dealer's as asked, then picks it.</summary>
        void Risk(Func<int, bool> compared)
        {
            var risk = Field<CRiskGameBase>(Machine, "m_RiskGame");
            for (int seed = 1; seed < 50; seed++)
            {
                // Each try reseeds, so each dealt round differs.
                UnityEngine.Random.InitState(seed);
                Host.Command("OnRiskButtonClick");
                Host.Run(2);
                ECardType dealer = Field<CCard>(risk, "DealerCard").GetCardType();
                // CompareTo on the card types gives a sign: 0 is a dead heat, and above 0 means a
                // higher player card.
                CCard card = Field<System.Collections.Generic.List<CCard>>(risk, "PlayerCards").FirstOrDefault(c => compared(c.GetCardType().CompareTo(dealer)));
                // No fitting card in this deal, so deal again with the next seed.
                if (card == null) continue;
                // Picks the card by sending OnMouseUp to its object.
                Host.Command("OnMouseUp @" + card.name);
                Host.Run(2);
                return;
            }
            Assert.Fail("no deal has a card that compares so");
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void InfoPagesAndExits(string machine)
        {
            StartSeeded(machine, 1);
            var menu = Field<CMenuInfo>(Machine, "m_MenuInfo");
            Do("OnInfoButtonClick");
            Assert.True(menu.gameObject.activeSelf && menu.NextButton.interactable);
            Do("OnNextButtonClick");
            // The second info page scrolls the content 1006 units to the left.
            Assert.Equal(-1006f, menu.ScrollRect.content.anchoredPosition.x);
            Do("HideMenu");
            Host.Run(1);
            Assert.False(menu.gameObject.activeSelf);

            foreach (var exit in new[] { ("OnMenuButtonClick", "Lobby"), ("OnGetMoreCreditsButtonClick", "FreeCredits"), ("OnTournamentsButtonClick", "TournamentsMenu") })
            {
                // Each exit starts from a fresh load of the machine, because the previous exit
                // left it.
                Host.Command("scene " + machine);
                Host.Run(0.5f);
                Host.Command(exit.Item1);
                Host.Run(2);
                Assert.Equal(exit.Item2, SceneManager.GetActiveScene().name);
            }
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
