/*
 * Drives the casino's boot from the Loading scene into the lobby with server data chosen per test.
 * It then checks what the boot saves in the anti-cheat prefs, what the user singleton holds and
 * what the lobby shows. The prefs key is set before any write so saved values match what the game
 * reads. Some tests edit the example data before booting, or change singleton fields after it and
 * call a lobby command directly. One test resets the engine between two boots to see what carries
 * over to the next start.
 */
using System;
using System.IO;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boot, sign-in and lobby of the slot casino.</summary>
    public class LobbyTests : CasinoTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FirstBootSeedsCreditsSignsInAsGuestStoresTheSlotsTuningAndOpensTheLobby(bool triedFacebookBefore)
        {
            ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
            // Whichever way the stored flag reads, the data has no Facebook user, so the boot ends
            // signed in as the guest.
            ObscuredPrefs.SetBool("FacebookLoged", triedFacebookBefore);
            ServerData(WithoutFacebookUser());
            BootToLobby();

            // The first boot seeds 1000 credits, which the lobby's score text shows as "1,000". It
            // also stores the slot tuning: 10 lines here.
            Assert.Equal(1000, ObscuredPrefs.GetInt("Credits"));
            Assert.Equal("Guest", UserManager.Instance.GetName());
            Assert.Equal("player-1", UserManager.Instance.GetID());
            Assert.Equal(10, ObscuredPrefs.GetInt("MaxLines"));
            Assert.Equal("1,000", Host.Find<AnimationScore>().ScoreText.text);
            Assert.Equal("Guest", Host.Find<MenuControllerScript>().AvatarText.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void WithoutConnectionTheBootOpensTheLobbyLoggedOut()
        {
            // With no network, the boot skips sign-in altogether. No tuning is stored, the name
            // stays empty and the Facebook button is hidden.
            Application.internetReachability = NetworkReachability.NotReachable;
            Start("Loading");
            Host.Run(0.2f);

            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.False(ObscuredPrefs.HasKey("MaxLines"));
            Assert.Equal("", UserManager.Instance.GetName());
            Assert.False(Host.Find<MenuControllerScript>().LoginFacebookButton.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AFailedSignInStillOpensTheLobbyLoggedOut()
        {
            // Empty server data answers no request, so sign-in fails. The boot still reaches the
            // lobby within 3 s and stores no tuning.
            ServerData("{}");
            Start("Loading");
            Host.Run(3);

            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.False(ObscuredPrefs.HasKey("MaxLines"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData("BookOfEgypt", 10)]
        [InlineData("BookOfRa", 9)]
        [InlineData("NoSuchSlot", 0)]
        public void TheBootStoresOnlyTheBlockOfTheSlotThisBuildRuns(string slot, int maxLines)
        {
            // Only the block matching this scene name is stored: BookOfEgypt gives 10 lines and
            // BookOfRa 9. An unknown name stores nothing, so MaxLines reads 0.
            UserManager.Instance.SlotSceneName = slot;
            BootToLobby();

            Assert.Equal(maxLines, ObscuredPrefs.GetInt("MaxLines"));
        }

        [Fact]
        public void TheTournamentBadgeCountsFinishedMatchesWithPrizesNotTaken()
        {
            JObject data = ExampleServerData();
            // Of the three matches, only the first is complete with its prize not taken, so the
            // badge shows "1". A claimed match and an unfinished one are not counted.
            data["events"]["USER_MATCH_GET_DATA"] = JObject.Parse(@"{ ""SrvTime"": 5000, ""Matches"": [
                { ""IsComplete"": 1, ""IsPrizeGot"": 0 }, { ""IsComplete"": 1, ""IsPrizeGot"": 1 }, { ""IsComplete"": 0, ""IsPrizeGot"": 0 } ] }");
            ServerData(data.ToString());
            BootToLobby();

            CLobby lobby = Host.Find<CLobby>();
            Assert.True(lobby.TornamentNotification.gameObject.activeSelf);
            Assert.Equal("1", lobby.TornamentNotificationText.text);
        }

        /// <summary>The example's server data with no Facebook user on the device: a Facebook log-in fails.</summary>
        static string WithoutFacebookUser()
        {
            JObject data = ExampleServerData();
            data.Remove("facebook");
            return data.ToString();
        }

        [Fact]
        public void AFacebookLogInReloadsTheLobbyUnderTheFacebookNameAndTheNextStartSignsInWithFacebookAgain()
        {
            BootToLobby();
            Host.Command("LoginToFacebookPressed");
            Host.Run(3);
            // The log-in reloads Loading and then Lobby, so each scene appears twice in load
            // order.
            Assert.Equal(new[] { "Loading", "Lobby", "Loading", "Lobby" }, SceneManager.LoadedScenes);
            Assert.Equal("Sam", Host.Find<MenuControllerScript>().AvatarText.text);
            Assert.Equal("fb-1", UserManager.Instance.GetFBId());

            // Only the engine is reset; the saved-data folder stays. The quit flag is cleared so
            // the singleton can be made again, and the next boot then finds the saved Facebook
            // log-in.
            EngineLoop.Reset();
            typeof(CSingleton<UserManager>).GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            BootToLobby();
            Assert.True(UserManager.Instance.IsFBLoggedIn());
            Assert.Equal("Sam", Host.Find<MenuControllerScript>().AvatarText.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void LobbyPanelsSwitchAndAFailedFacebookLoginEndsWithTheDarkPanelHidden()
        {
            ServerData(WithoutFacebookUser());
            BootToLobby();
            var menu = Host.Find<MenuControllerScript>();

            Host.Command("LeaderboardButtonPressed");
            Assert.True(menu.LeaderboardRootObject.gameObject.activeSelf);
            Assert.False(menu.SlotsRootObject.gameObject.activeSelf);
            // Each lobby button shows its own panel and hides the one shown before.
            Host.Command("DebugButtonPressed");
            Assert.True(menu.DebugRootObject.gameObject.activeSelf);
            Assert.False(menu.LeaderboardRootObject.gameObject.activeSelf);
            Host.Command("SlotsButtonPressed");
            Assert.True(menu.SlotsRootObject.gameObject.activeSelf);

            Host.Command("LoginToFacebookPressed");
            Host.Run(0.2f);
            // Without a Facebook user the log-in fails. The dark panel it shows is hidden again
            // and the lobby stays loaded.
            Assert.False(menu.DarkPanel.activeSelf);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ExitGameQuitsAfterItsAdAndDelay()
        {
            BootToLobby();
            Host.Command("ExitGame");
            Assert.False(Application.HasQuit);
            // The ad is shown at once and written to the test output, but the quit waits for a
            // delay under 0.4 s.
            Assert.Contains("ads: StartApp ad shown", Output.ToString());

            Host.Run(0.4f);
            Assert.True(Application.HasQuit);
        }

        [Fact]
        public void RunSlotSavesTheTuningAndLeavesForTheSlotRoute()
        {
            BootToLobby();
            Host.Command("RunSlot");

            // RunSlot copies the stored tuning into the user singleton before leaving. It loads
            // the bundle loading scene first.
            Assert.Equal(10, UserManager.Instance.MaxLines);
            Assert.Equal(15, UserManager.Instance.SlotSpinRandMax);
            Assert.Equal(5, UserManager.Instance.SlotChanceGetScatterInBonusGame);
            Assert.Contains("LoadingAssetBundleScene", SceneManager.LoadedScenes);

            Host.Run(0.2f);
            Assert.Equal("BookOfEgypt", SceneManager.GetActiveScene().name);
            // The slot machine takes its RandMax from the tuning saved by RunSlot.
            Assert.Equal(15, Host.Find<CSlotMachineBookOfEgypt>().RandMax);
        }

        [Fact]
        public void RunSlotWithTooFewCreditsShowsTheMessageUntilItIsHidden()
        {
            BootToLobby();
            // The minimum bet is set one above the 1,000 starting credits, so the slot cannot
            // start.
            UserManager.Instance.MinBetAvaibleSlot = 1001;
            var menu = Host.Find<MenuControllerScript>();

            Host.Command("RunSlot");
            Assert.True(menu.PanelMessage.gameObject.activeSelf);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);

            Host.Command("HidePanelButtonPressed");
            Assert.False(menu.PanelMessage.gameObject.activeSelf);
        }

        [Theory]
        [InlineData("2.0", "0", true, false)]
        [InlineData("0", "1.10", false, true)]
        [InlineData("1.0", "1", false, false)]
        public void VersionCheckShowsTheUpdatePanelTheStoredVersionsAsk(string required, string recommended, bool requiredShown, bool recommendedShown)
        {
            BootToLobby();
            // The versions are set after the boot, so CheckVersion reads these values rather than
            // the server's. "2.0" shows only the required panel, with its text. "1.10" as the
            // recommended version shows only the recommended panel. "1.0" and "1" show neither
            // panel.
            UserManager.Instance.RequiredMinVersion = required;
            UserManager.Instance.RecommendedMinVersion = recommended;
            var update = Host.Find<UpdateControllerScript>();

            Host.Command("CheckVersion");

            Assert.Equal(requiredShown, update.UpdateRequiredPanel.activeSelf);
            Assert.Equal(recommendedShown, update.UpdateRecommendedPanel.activeSelf);
            if (requiredShown) Assert.Equal("This version is too old: please update", update.UpdateRequiredText.text);
        }
    }
}
