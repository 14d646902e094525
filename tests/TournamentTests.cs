/*
 * Tournament tests boot the casino to the lobby with credits stored through ObscuredPrefs under
 * the slot machine's anti-cheat key. Where a test needs other data, it edits the example server
 * data and passes it to ServerData before booting. The tests then press buttons and advance time,
 * checking credits, the active scene, panel texts and the "gamesparks:" event lines written to
 * output. OpenTournaments is the shared entry to the tournaments panel, and PlayTournament builds
 * on it to start a slot in a tournament.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tournaments: the list, entry, play in a slot, history and prizes, the info scene.</summary>
    public class TournamentTests : CasinoTest
    {
        /// <summary>Boots with these credits and opens the lobby's tournaments panel.</summary>
        void OpenTournaments(int credits = 1000)
        {
            // ObscuredPrefs encrypts with its CryptoKey, so the key is set first to store credits
            // that the game and Credits() read back under the same key.
            ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
            ObscuredPrefs.SetInt("Credits", credits);
            BootToLobby();
            Host.Command("TournamentSelectButtonPressed");
            Host.Run(0.2f);
        }

        /// <summary>
        /// Reads through the same static key, so asserts see what the game itself wrote.
        /// </summary>
        static int Credits() { return ObscuredPrefs.GetInt("Credits"); }

        /// <summary>
        /// 1000 credits show the low tournament and a million the high one; in both rows the first
        /// prize is five times the entry cost, formatted with thousands separators.
        /// </summary>
        [Theory]
        [InlineData(1000, "100", "500")]
        [InlineData(1000000, "1,000,000", "5,000,000")]
        public void TheListShowsTheHighOrLowTournamentByCreditsWithItsPrizePool(int credits, string entryCost, string firstPrize)
        {
            OpenTournaments(credits);

            // Two planks are listed, and the spun count reads 10.
            Assert.Equal(2, Host.Find<TournamentControllerScript>().TournamentVisibleListParent.childCount);
            CTournamentButton plank = Host.Find<CTournamentButton>();
            Assert.Equal(entryCost, plank.EntryCostText.text);
            Assert.Equal("Ten players", plank.NameText.text);
            Assert.Equal(10, UserManager.Instance.GetTournamentSpunCount());

            // The info button on the cloned plank opens three prize pool rows, and the Rank 1 row
            // is picked by its text.
            Host.Command("InfoButtonPressed @TournamentPlayPlankBase(Clone)");
            var prizes = Object.FindObjectsOfType<CPrizePoolPanel>();
            Assert.Equal(3, prizes.Length);
            Assert.Equal(firstPrize, prizes.Single(p => p.RankText.text == "Rank: 1").PrizePoolText.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void EntryTakesTheCostAndStartsTheSlotInTournament()
        {
            OpenTournaments();
            Host.Command("OnPlayButtonClick");
            Host.Run(0.2f);

            // Entry takes the cost of 100 from 1000, leaving 900, marks the tournament active and
            // loads the slot scene.
            Assert.Equal(900, Credits());
            Assert.True(ObscuredPrefs.GetBool("IsTournamentActive"));
            Assert.Equal("BookOfEgypt", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void EntryWithTooFewCreditsShowsTheMessageAndStays()
        {
            OpenTournaments();
            // Switching to the high panel gives an entry that 1000 credits do not cover: the
            // message panel shows, credits stay at 1000 and the lobby remains.
            Host.Command("ShowHighTournamentPanel");
            Host.Command("OnPlayButtonClick");

            Assert.True(Host.Find<MenuControllerScript>().PanelMessage.gameObject.activeSelf);
            Assert.Equal(1000, Credits());
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AReplayResumesTheSavedMatchForFree()
        {
            JObject data = ExampleServerData();
            // A saved match injected into the lost-time event makes the plank show RePlay in place
            // of Play.
            data["events"]["USER_MATCH_GET_LOST_TIME"] = JObject.Parse(@"{ ""MatchesLostTime"": [ { ""ID"": ""match-7"", ""EntryCost"": 100,
                ""SpinCount"": 4, ""TimeLeft"": 125, ""Score"": 300, ""WinSum"": 0, ""IsBonusGameActive"": 0, ""BonusIconType"": -1, ""BonusSpinCount"": 0 } ] }");
            ServerData(data.ToString());
            OpenTournaments();
            CTournamentButton plank = Host.Find<CTournamentButton>();
            Assert.True(plank.RePlayButton.gameObject.activeSelf);
            Assert.False(plank.PlayButton.gameObject.activeSelf);

            Host.Command("OnRePlayButtonClick");
            Host.Run(0.2f);

            // Resuming is free: credits stay at 1000, the saved score of 300 and 4 spins are
            // restored, and no new match is added.
            Assert.Equal(1000, Credits());
            CTournamentGame game = Host.Find<CTournamentGame>();
            Assert.Equal("300", game.ScoreText.text);
            Assert.Equal("4", game.SpinLeftText.text);
            Assert.DoesNotContain("USER_MATCH_ADD", Output.ToString());
        }

        /// <summary>Enters the low tournament with these limits and opens the slot.</summary>
        CSlotMachineBookOfEgypt PlayTournament(int spins, int seconds)
        {
            JObject data = ExampleServerData();
            // The spin and time limits are overridden in the tournament properties before boot.
            data["properties"]["Tournaments"]["TM_SpinCount"] = spins;
            data["properties"]["Tournaments"]["TM_Time"] = seconds;
            ServerData(data.ToString());
            OpenTournaments();
            Host.Command("OnPlayButtonClick");
            Host.Run(0.5f);
            return Host.Find<CSlotMachineBookOfEgypt>();
        }

        [Fact]
        public void TournamentPlayUsesItsBetPostsTheMatchAndEndsAtTheSpinLimit()
        {
            // Seeding Unity's random makes the spin outcome repeat on every run.
            Random.InitState(1);
            CSlotMachineBookOfEgypt machine = PlayTournament(1, 300);
            CTournamentGame game = machine.m_TournamentGame;
            // Tournament play fixes the bet line at 10 and registers match-1 of type TM_TEN at a
            // cost of 100.
            Assert.Equal("10", machine.BetLineText.text);
            Assert.Contains("gamesparks: USER_MATCH_ADD ID=match-1, Type=TM_TEN, EntryCost=100", Output.ToString());
            Assert.Equal("1.Anna", game.ParticipantsUI[0].PositionNameText.text);

            Host.Command("StartSpin");
            // With a limit of one spin, the counter drops to 0 as the spin starts; after the take
            // button, the match is completed and its score is copied to the end screen.
            Assert.Equal("0", game.SpinLeftText.text);
            Host.Run(6);
            Host.Command("OnTakeButtonClick");
            Host.Run(1);

            Assert.Contains("gamesparks: USER_MATCH_COMPLETE ID=match-1", Output.ToString());
            Assert.True(machine.m_MenuInfo.TournamentOverImage.activeSelf);
            Assert.Equal(game.ScoreText.text, machine.m_MenuInfo.TournamentsScoreText.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TournamentTimeCountsDownAndItsEndFinishesTheGame()
        {
            CSlotMachineBookOfEgypt machine = PlayTournament(10, 3);
            // After the 0.5 seconds spent in PlayTournament, 2.5 of the 3 seconds remain, shown as
            // 00:02.
            Assert.Equal("00:02", machine.m_TournamentGame.TimeLeftText.text);

            Host.Run(3);
            Assert.Equal("00:00", machine.m_TournamentGame.TimeLeftText.text);
            Assert.Contains("gamesparks: USER_MATCH_COMPLETE ID=match-1", Output.ToString());
            Assert.True(machine.m_MenuInfo.TournamentOverImage.activeSelf);
        }

        [Fact]
        public void AfterAFacebookSignInTheHistoryListsTheMatchesWithThePrizeTheCodeComputesAndTheTakeButtonPaysIt()
        {
            // A start after the matches ended: the backend holds them; the tournament list is not opened.
            JObject data = ExampleServerData();
            // The match data the completion event would install is copied in ahead of time, so
            // this boot already sees finished matches.
            data["events"]["USER_MATCH_GET_DATA"] = data["events"]["USER_MATCH_COMPLETE"]["_sets"]["USER_MATCH_GET_DATA"];
            ServerData(data.ToString());
            ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
            // The Facebook flag is set before boot, and the lobby shows one pending notification.
            ObscuredPrefs.SetBool("FacebookLoged", true);
            BootToLobby();
            CLobby lobby = Host.Find<CLobby>();
            Assert.Equal("1", lobby.TornamentNotificationText.text);

            Host.Command("TournamentsHistoryButtonPressed");
            Host.Run(0.2f);
            // The finished match is second in the example's GET_MATCH_DATA of two players, for 100 each:
            // 30% of the pool plus the unfilled third place's 20% shared by both, 80; the other counts down.
            var rows = Object.FindObjectsOfType<CTournamentHistoryPanel>();
            // The pending match shows a countdown and no Take button; the finished one shows place
            // 2, prize 80 and a Take button.
            Assert.Equal(new[] { ("Pending", "00:19", false), ("2", "80", true) }, rows.Select(r => (r.PlaceText.text, r.PrizeText.text, r.TakeButton.gameObject.activeSelf)));

            Host.Command("click TakeButton");
            Host.Run(0.2f);
            // Taking pays the 80, bringing credits from 1000 to 1080, and clears the lobby
            // notification.
            Assert.Equal(1080, Credits());
            Assert.False(lobby.TornamentNotification.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Both play buttons enter the slot for 100, while exit returns to the tournaments menu
        /// with credits untouched.
        /// </summary>
        [Theory]
        [InlineData("OnSlot1PlayButtonClick", "BookOfEgypt", 900)]
        [InlineData("OnPlayButtonClick", "BookOfEgypt", 900)]
        [InlineData("OnExitButtonCkick", "TournamentsMenu", 1000)]
        public void TheInfoSceneShowsTheTournamentAndPlaysOrExits(string button, string scene, int credits)
        {
            OpenTournaments();
            Host.Command("InfoButtonPressed @TournamentPlayPlankBase(Clone)");
            Host.Command("scene TournamentInfo");
            Host.Run(0.1f);
            CTournamentInfo info = Host.Find<CTournamentInfo>();
            Assert.Equal("10", info.TournamentPlayerCountText.text);
            // The duration is shown as minutes and seconds.
            Assert.Equal("05:00", info.TournamentDurationText.text);
            Assert.Equal("100", info.TournamentEntryCostText.text);

            Host.Command(button);
            Host.Run(1.2f);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal(credits, Credits());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheInfoSceneShowsTheMessageForAnEntryTheCreditsDoNotCover()
        {
            // At 50 credits the entry of 100 is refused: the not-enough-credit panel shows, the
            // info scene stays and credits remain 50.
            OpenTournaments(50);
            Host.Command("InfoButtonPressed @TournamentPlayPlankBase(Clone)");
            Host.Command("scene TournamentInfo");
            Host.Run(0.1f);

            Host.Command("OnPlayButtonClick");
            Host.Run(1.2f);
            Assert.True(Host.Find<CTournamentInfo>().NotEnoughCreditPanel.activeSelf);
            Assert.Equal(("TournamentInfo", 50), (SceneManager.GetActiveScene().name, Credits()));
        }
    }
}
