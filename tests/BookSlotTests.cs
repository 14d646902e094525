using System;
using System.Collections;
using System.Collections.Generic;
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
    /// <summary>The book family of slot machines, each started from its scene of the example and
    /// driven the way the player and the scene's animation clips drive it.</summary>
    public class BookSlotTests : EngineTest
    {
        public static readonly TheoryData<string> Machines = new TheoryData<string>
        {
            "AncientArk", "BookOfAztec", "BookOfEgypt", "BookOfMaya", "BookOfRa", "BookOfRaDeluxe", "BookOfStars",
            "EgyptianTreasures", "PharaohsRing", "PoseidonsTreasures", "RedLady", "ScrollOfAdventure",
        };

        /// <summary>The clip events that carry the bonus game's book on, where clips do: those the
        /// first clip calls, then those each page's clip calls.</summary>
        static readonly Dictionary<string, string[][]> BookClips = new Dictionary<string, string[][]>
        {
            ["AncientArk"] = new[] { new string[0], new[] { "AnimationStart", "AnimatopnCompleted" } },
            ["BookOfStars"] = new[] { new[] { "AnimationStart", "AnimationFirstCompleted" }, new[] { "AnimationStart", "AnimatopnCompleted" } },
            ["RedLady"] = new[] { new[] { "AnimationStart", "AnimationFirstCompleted" }, new[] { "AnimationStart", "AnimatopnCompleted" } },
            ["BookOfMaya"] = new[] { new[] { "AnimationOpenBookCompleted" }, new[] { "AnimationOpenPageCompleted" } },
            ["BookOfRaDeluxe"] = new[] { new[] { "AnimationOpenBookCompleted" }, new[] { "AnimationOpenPageCompleted" } },
            ["PharaohsRing"] = new[] { new[] { "AnimationOpenBookCompleted" }, new[] { "AnimationOpenPageStart", "AnimationOpenPageCompleted" } },
        };

        const float SpinTime = 18f;
        int m_Credits, m_Bet;

        public BookSlotTests() { NewPlayer(); }

        static void NewPlayer()
        {
            // The last test's teardown destroyed the singletons; a new run of the game starts.
            typeof(CSingleton<UserManager>).GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>A fresh engine and saved data: the game as first installed.</summary>
        void StartOver()
        {
            Dispose();
            Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            NewPlayer();
        }

        /// <summary>Presses the machine's button wired to that method (reels and symbols have
        /// methods of the same names).</summary>
        static void Press(string method) { Host.Command(method + " @" + Machine.name); }

        static CSlotMachineBase Machine => Host.Find<CSlotMachineBase>();
        static T Get<T>(object owner, string field) => (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        static T Get<T>(string field) => Get<T>(Machine, field);
        static int Shown(string text) => int.Parse(Get<Text>(text).text);
        static int BonusIcon => Convert.ToInt32(Machine.GetType().GetMethod("GetBonusIconType").Invoke(Machine, null));
        static int BonusSpinsLeft => (int)Machine.GetType().GetMethod("GetBonusSpinCount").Invoke(Machine, null);
        static bool SpinButtonUp => Get<Button>("SpinButton").interactable;

        /// <summary>The symbols on the reels in play, with their types.</summary>
        static IEnumerable<(Component Symbol, int Type)> ReelSymbols()
        {
            Array grid = Get<Array>("m_Symbols");
            foreach (Component s in grid)
                if (s != null) yield return (s, Convert.ToInt32(s.GetType().GetMethod("GetSymbolType").Invoke(s, null)));
        }

        /// <summary>A returning player (100000 credits) starts the machine, from one seed after
        /// another (from the first given), until the attempt succeeds; each seed plays its own
        /// spins.</summary>
        void Seeded(string machine, Func<bool> attempt, int first = 1)
        {
            for (int seed = first; seed < first + 40; seed++)
            {
                if (seed > first) StartOver();
                UnityEngine.Random.InitState(seed);
                ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
                ObscuredPrefs.SetInt("Credits", 100000);
                Start(machine);
                Host.Run(0.5f);
                if (attempt()) return;
            }
            throw new Exception(machine + ": no start of 40 played as wanted");
        }

        /// <summary>Spins (taking each win) until a spin lands as wanted; keeps the credits before
        /// that spin and its cost.</summary>
        bool SpinUntil(Func<bool> landed, int spins = 12)
        {
            for (int spin = 0; spin < spins; spin++)
            {
                Press("OnTakeButtonClick");
                Host.Run(0.5f);
                m_Credits = Shown("CreditsText");
                m_Bet = Shown("BetText");
                Press("StartSpin");
                Host.Run(8);
                if (landed()) return true;
                Host.Run(0.5f);
            }
            return false;
        }

        /// <summary>Whether the landed spin's wins are still shown for the first time: books start
        /// the bonus only once that pass has shown each line, which many winning lines make longer
        /// than the spin's wait.</summary>
        static bool FirstWinShowRuns => Get<bool>("m_IsWonEffectEnabled") && Get<bool>("m_IsWonEffectShowFirstTime");

        /// <summary>Whether the last spin started the bonus, once its wins have been shown.</summary>
        static bool BonusStarted()
        {
            for (int i = 0; i < 60 && FirstWinShowRuns && !Machine.IsBonusGameActive(); i++) Host.Run(0.5f);
            return Machine.IsBonusGameActive();
        }

        /// <summary>What the last spin won (shown, or already taken as AncientArk takes it).</summary>
        int Won => Shown("WinText") + Shown("CreditsText") - (m_Credits - m_Bet);
        bool LineWin() => Won > 0 && !Machine.IsBonusGameActive();

        [Theory]
        [MemberData(nameof(Machines))]
        public void ASpinCostsBetTimesLinesItsLineWinIsPaidOnTakeAndTheCreditsAreKeptOverAReload(string machine)
        {
            Seeded(machine, () => SpinUntil(LineWin));
            int win = Won;

            Press("OnTakeButtonClick");
            Assert.Equal(m_Credits - m_Bet + win, Shown("CreditsText"));
            Assert.Equal(0, Shown("WinText"));

            Start(machine);
            Host.Run(0.5f);
            Assert.Equal(m_Credits - m_Bet + win, Shown("CreditsText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void BetAndLineButtonsChangeTheStakeAndTheBetIsKeptOverAReload(string machine)
        {
            Start(machine);
            Host.Run(0.5f);
            int betLine = Shown("BetLineText"), stake = Shown("BetText");

            Press("IncBetLine");
            Host.Run(0.5f);
            int higher = Shown("BetLineText");
            Assert.True(higher > betLine);
            Assert.Equal(stake * higher / betLine, Shown("BetText"));

            Press("DecActivePayLines");
            Host.Run(0.5f);
            int fewer = Shown("BetText");
            Assert.True(fewer < stake * higher / betLine);
            Press("IncActivePayLines");
            Host.Run(0.5f);
            Assert.Equal(stake * higher / betLine, Shown("BetText"));

            Start(machine);
            Host.Run(0.5f);
            Assert.Equal(higher, Shown("BetLineText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void AutoSpinSpinsOnUntilStoppedAndStopSpinLandsTheReelsEarly(string machine)
        {
            Start(machine);
            Host.Run(0.5f);
            // A spin takes over three seconds; stopped after half a second it is done two later.
            Press("StartSpin");
            Host.Run(2.8f);
            Assert.False(SpinButtonUp);
            Host.Run(SpinTime);
            Seeded(machine, () =>
            {
                Press("StartSpin");
                Host.Run(0.5f);
                Press("StopSpin");
                Host.Run(2.3f);
                return SpinButtonUp;
            });

            // Auto spin, from a start where a spin follows the first before any bonus.
            Seeded(machine, () =>
            {
                int stake = Shown("BetText"), credits = Shown("CreditsText"), spins = 0;
                Press("OnAutoButtonClick");
                Press("StartSpin");
                for (int i = 0; i < 120 && spins < 2 && !Machine.IsBonusGameActive(); i++)
                {
                    Host.Run(0.5f);
                    if (Shown("CreditsText") == credits - stake) spins++;
                    credits = Shown("CreditsText");
                }
                return spins == 2;
            });

            Press("OnStopAutoButtonClick");
            Host.Run(SpinTime);
            int kept = Shown("CreditsText");
            Host.Run(SpinTime);
            Assert.Equal(kept, Shown("CreditsText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>Plays the book's clips, where clips carry it on, until the bonus symbol is picked.</summary>
        static void PlayBookClips(string machine)
        {
            if (!BookClips.TryGetValue(machine, out string[][] clips)) return;
            foreach (string clipEvent in clips[0]) { Host.Command(clipEvent); Host.Run(0.2f); }
            for (int page = 0; page < 30 && BonusIcon < 0; page++)
                foreach (string clipEvent in clips[1]) { Host.Command(clipEvent); Host.Run(0.2f); }
        }

        /// <summary>The seed from which the machine lands books on the first spin and its bonus of the
        /// scene's ten free spins a book shows an expanded symbol and ends within about a minute (the
        /// README's seeds); the ring machines' free spins mostly bring more books and go on, but not
        /// from 117.</summary>
        static int FreeSpinsSeed(string machine) => machine == "BookOfStars" || machine == "PharaohsRing" ? 117 : machine == "BookOfMaya" ? 40 : 24;

        [Theory]
        [MemberData(nameof(Machines))]
        public void EnoughBooksStartFreeSpinsWhoseSymbolExpandsAndPaysAndTheBonusGoesOnAfterAReload(string machine)
        {
            int credits = 0, icon = 0, total = 0;
            Seeded(machine, () =>
            {
                if (!SpinUntil(BonusStarted)) return false;
                Host.Run(10);
                credits = Shown("CreditsText");
                Assert.Equal(m_Credits - m_Bet + Won - Shown("WinText"), credits);
                Assert.InRange(BonusSpinsLeft, 1, Get<int>("BonusSpinCount"));

                PlayBookClips(machine);
                Host.Run(3);
                icon = BonusIcon;
                Assert.True(icon > 0, machine + " picked no bonus symbol");
                if (!Machine.IsBonusGameActive()) return false;

                // Reloaded, the bonus goes on with its symbol and spins.
                int left = BonusSpinsLeft;
                Start(machine);
                Assert.True(Machine.IsBonusGameActive());
                Assert.Equal(icon, BonusIcon);
                Assert.True(BonusSpinsLeft < left || left == 0);

                bool expanded = false;
                total = Shown("WinText") + Shown("CreditsText");
                for (int i = 0; i < 600 && Machine.IsBonusGameActive(); i++)
                {
                    Host.Run(0.5f);
                    // Free spins cost nothing (AncientArk takes each win as it lands).
                    Assert.True(Shown("CreditsText") >= credits);
                    credits = Shown("CreditsText");
                    // An expanded cell shows the bonus symbol in a cell of another symbol.
                    expanded |= ReelSymbols().Any(s => s.Type != icon && s.Symbol.GetComponent<Animator>().CurrentState?.StartsWith("Bonus") == true);
                }
                return expanded && !Machine.IsBonusGameActive();
            }, FreeSpinsSeed(machine));
            Host.Run(10);
            Assert.True(Shown("WinText") + Shown("CreditsText") > total);

            int win = Shown("WinText");
            credits = Shown("CreditsText");
            Press("OnTakeButtonClick");
            Assert.Equal(credits + win, Shown("CreditsText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>Deals until a player card ranks as wanted against the dealer's, and picks it.</summary>
        static void PickCard(Func<ECardType, ECardType, bool> wanted)
        {
            CRiskGameBase risk = Get<CRiskGameBase>("m_RiskGame");
            for (int deal = 0; deal < 100; deal++)
            {
                Press("OnRiskButtonClick");
                Host.Run(2);
                ECardType dealer = Get<CCard>(risk, "DealerCard").GetCardType();
                CCard card = Get<List<CCard>>(risk, "PlayerCards").FirstOrDefault(c => wanted(c.GetCardType(), dealer));
                if (card == null) continue;
                Host.Command("OnMouseUp @" + card.name);
                Host.Run(2);
                return;
            }
            throw new Exception("no deal of 100 had the card wanted");
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void TheRiskGameDoublesTheWinOnAHigherCardKeepsItOnTheSameRankAndLosesItOnALowerOne(string machine)
        {
            Seeded(machine, () => SpinUntil(LineWin));
            int win = Shown("WinText"), credits = Shown("CreditsText");

            PickCard((player, dealer) => player > dealer);
            Assert.Equal(2 * win, Shown("WinText"));
            PickCard((player, dealer) => player == dealer);
            Assert.Equal(2 * win, Shown("WinText"));
            PickCard((player, dealer) => player < dealer);
            Assert.Equal(0, Shown("WinText"));

            Press("OnCloseRiskButtonClick");
            Host.Run(2);
            Assert.Equal(credits, Shown("CreditsText"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [MemberData(nameof(Machines))]
        public void TheInfoPagesTurnAndTheMenuLeadsToTheLobbyFreeCreditsAndTournaments(string machine)
        {
            Start(machine);
            Host.Run(0.5f);
            CMenuInfo info = Get<CMenuInfo>("m_MenuInfo");
            Press("OnInfoButtonClick");
            Host.Run(1);
            Assert.True(info.NextButton.interactable);
            Host.Command("OnNextButtonClick");
            Assert.Equal(-1006, info.ScrollRect.content.anchoredPosition.x);
            Host.Run(1);
            Host.Command("HideMenu");
            Host.Run(1);
            Assert.False(info.NextButton.gameObject.activeSelf);

            foreach (var exit in new[] { ("OnMenuButtonClick", "Lobby"), ("OnGetMoreCreditsButtonClick", "FreeCredits"), ("OnTournamentsButtonClick", "TournamentsMenu") })
            {
                Start(machine);
                Host.Run(0.5f);
                Host.Command(exit.Item1);
                Host.Run(1.5f);
                Assert.Equal(exit.Item2, SceneManager.GetActiveScene().name);
            }
        }

        /// <summary>Whether the symbols of a base reel are still scrolling.</summary>
        static bool Spinning(int reel) => Get<IEnumerable>("BaseReel").Cast<Component>().ElementAt(reel) is Component r
            && Get<IEnumerable>(r, "m_Symbols").Cast<Component>().Any(s => Get<bool>(s, "m_IsScrollingActive"));

        [Theory]
        [MemberData(nameof(Machines))]
        public void TheReelsStartFromTheSideThePayLinesAreReadFrom(string machine)
        {
            foreach (var (check, first, last) in new[] { ("CPT_LeftToRight", 0, 4), ("CPT_RightToLeft", 4, 0) })
            {
                StartOver();
                Start(machine);
                Host.Run(0.5f);
                Host.Command("set CSlotMachine" + machine + ".CheckType " + check);
                Press("StartSpin");
                Host.Run(3);
                Assert.False(Spinning(first), machine + " " + check);
                Assert.True(Spinning(last), machine + " " + check);
            }
        }

        /// <summary>BookOfMaya's extra-bet round respins only the reels that show no book, whichever
        /// side the pay lines are read from (here the first reel shows one).</summary>
        [Fact]
        public void TheExtraBetRespinLeavesTheReelsWithABookRightToLeftToo()
        {
            Start("BookOfMaya");
            Host.Run(0.5f);
            Press("StartSpin");
            Host.Run(8);
            Host.Command("set CSlotMachineBookOfMaya.CheckType CPT_RightToLeft");
            Get<List<bool>>("IndexReelWithBonusIcon").AddRange(new[] { true, false, false, false, false });
            Press("SpinExtraBetMode");
            Host.Run(0.5f);
            Assert.True(Spinning(4));
            Host.Run(3);
            Assert.False(Spinning(0));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData("BookOfStars")]
        [InlineData("PharaohsRing")]
        public void TheRingIsAWildOnlyWhileTheExtraBetDoublesTheStake(string machine)
        {
            Start(machine);
            Host.Run(0.5f);
            int stake = Shown("BetText");
            IEnumerable<string> Rings() => new[] { "BaseReel", "BonusReel" }.SelectMany(set => Get<IEnumerable>(set).Cast<Component>())
                .SelectMany(r => Get<IEnumerable>(r, "m_Symbols").Cast<Component>()).Where(s => Get<bool>(s, "IsRingType"))
                .Select(s => s.GetType().GetMethod("GetSymbolType").Invoke(s, null).ToString()).ToList();
            Assert.All(Rings(), t => Assert.Equal("ST_WILD", t));

            Press("DecActivePayLines");
            Host.Run(0.5f);
            Assert.Equal(stake / 2, Shown("BetText"));
            Assert.All(Rings(), t => Assert.Equal("ST_RINGOFF", t));

            Press("IncActivePayLines");
            Host.Run(0.5f);
            Assert.Equal(stake, Shown("BetText"));
            Assert.All(Rings(), t => Assert.Equal("ST_WILD", t));
            Assert.NotEmpty(Rings());
        }
    }
}
