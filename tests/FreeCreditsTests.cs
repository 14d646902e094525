/*
 * Boots the slot casino to its lobby and exercises each free-credits source and the fortune wheel.
 * The balance is read from the Credits key in ObscuredPrefs. Tests that need other server answers
 * edit the example server data and install it through ServerData before booting.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The lobby's free credits and the fortune wheel.</summary>
    public class FreeCreditsTests : CasinoTest
    {
        [Fact]
        public void EveryHourRewardAddsCreditsAndRestartsItsTimer()
        {
            BootToLobby();
            var credits = Host.Find<MoreCreditsControllerScript>();
            Assert.True(credits.EveryHourButton.interactable);

            Host.Command("OnEveryHourButtonPressed");
            Host.Run(0.2f);

            // The hourly reward raises the balance to 1100. The button then locks, and its caption
            // restarts with a value beginning "59:".
            Assert.Equal(1100, ObscuredPrefs.GetInt("Credits"));
            Assert.False(credits.EveryHourButton.interactable);
            Assert.StartsWith("59:", credits.EveryHourCaptionTimerValue.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void VideoRewardAddsTheAdsBonusCreditsAndTheOfferWallNone()
        {
            BootToLobby();

            Host.Command("OnVideoRewardButtonPressed");
            Host.Run(0.2f);
            // The video reward brings the balance to 1500. The offer wall below only shows and
            // leaves the balance unchanged.
            Assert.Equal(1500, ObscuredPrefs.GetInt("Credits"));

            Host.Command("OnOfferButtonPressed");
            Assert.Contains("ads: offer wall shown", Output.ToString());
            Assert.Equal(1500, ObscuredPrefs.GetInt("Credits"));
        }

        [Fact]
        public void TheFortuneButtonCountsDownUntilTheWheelIsReadyThenLoadsIt()
        {
            JObject data = ExampleServerData();
            // Period 600000 minus delta 599000 leaves 1000 to wait. The test expects that to run
            // out within 1.5 seconds, so the button starts locked.
            data["events"]["USER_FREE_CREDITS_FORTUNE_GET_SPIN_TIME"] = JObject.Parse(@"{ ""FortuneSpinPeriod"": 600000, ""FortuneSpinDeltaTime"": 599000 }");
            ServerData(data.ToString());
            BootToLobby();
            var credits = Host.Find<MoreCreditsControllerScript>();
            Assert.False(credits.ReelFortuneButton.interactable);

            Host.Run(1.5f);
            Assert.True(credits.ReelFortuneButton.interactable);
            Assert.Equal("00:00:00", credits.ReelFortuneCaptionTimerValue.text);

            Host.Command("OnReelFortuneButtonPressed");
            Assert.Equal("FortuneWheel", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void OfflineEveryFreeCreditsButtonIsOff()
        {
            // With no network and only 0.2 seconds run, each button is expected to be off and the
            // hourly caption to show dashes instead of a time.
            Application.internetReachability = NetworkReachability.NotReachable;
            Start("Loading");
            Host.Run(0.2f);
            var credits = Host.Find<MoreCreditsControllerScript>();

            Assert.False(credits.EveryHourButton.interactable);
            Assert.False(credits.ReelFortuneButton.interactable);
            Assert.False(credits.VideoRewardButton.interactable);
            Assert.Equal("-----", credits.EveryHourCaptionTimerValue.text);
        }

        [Fact]
        public void TheWheelPaysTheChosenSectorTimesTheDayCountAndRefusesASecondSpin()
        {
            JObject data = ExampleServerData();
            // Sector 5 is the only reward with any percent weight, so the spin is expected to land
            // there.
            data["properties"]["FreeCredits"]["FortuneWheel"]["Rewards"] = JArray.Parse(@"[
                { ""Value"": 300, ""Percent"": 100, ""WheelPos"": 5 }, { ""Value"": 1000, ""Percent"": 0, ""WheelPos"": 9 } ]");
            // Day count 3 multiplies the 300 reward to 900. The final balance of 1900 therefore
            // implies a starting balance of 1000.
            data["events"]["USER_ENTRY_GET_TIME"] = JObject.Parse(@"{ ""UserDayCount"": 3 }");
            ServerData(data.ToString());
            BootToLobby();
            Host.Command("OnReelFortuneButtonPressed");
            Host.Run(0.2f);
            var wheel = Host.Find<CFortuneWheel>();

            Host.Command("click SpinButton");
            Host.Run(1);
            Host.Command("click StopButton");
            Host.Run(10);

            Assert.Equal(1900, ObscuredPrefs.GetInt("Credits"));
            // Converts the wheel's rotation into the angle under the pointer. Dividing by one
            // sector's width, 360 / RewardsCount, gives the sector index.
            float angle = (360 - wheel.Wheel.localEulerAngles.z) % 360;
            Assert.Equal(5, (int)(angle / (360f / wheel.RewardsCount)));
            // Index 2 is the third day marker, matching day count 3. The hidden spin button and
            // the shown wait image block a second spin.
            Assert.True(wheel.RewardDays[2].activeSelf);
            Assert.False(wheel.SpinButton.gameObject.activeSelf);
            Assert.True(wheel.TimeImage.activeSelf);

            Host.Command("OnExitButtonClick");
            Host.Run(1.1f);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
