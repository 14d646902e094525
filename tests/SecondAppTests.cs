/*
 * Drives the second app's main menu through scripted UI commands against a per-test local server,
 * then checks the screens, texts, saved state and the requests the app sent. The abstract base
 * resets the static game state, saves a player, serves one fixed answer per request path and
 * starts the menu. Tests call SavedPlayer, then Serve, then StartMenu, in that order, so the
 * player and the answers are in place before the log-in runs. After that they issue commands,
 * advance time with Host.Run and assert.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using GameServerStub;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The second app's tests' setup: the saved player, the test's own server data, the main menu.</summary>
    public abstract class SecondAppTest : EngineTest
    {
        /// <summary>
        /// Successful log-in answer for user 101: mainWallet 250.50 and winWallet 120.75 drive the
        /// wallet texts the tests expect, and the fields are quoted strings.
        /// </summary>
        protected const string Asha = "{\"success\":1,\"status\":true,\"message\":\"ok\",\"result\":{\"userId\":101,\"userName\":\"Asha\",\"emailId\":\"a@example.com\",\"mobile\":\"9000000001\",\"countryName\":\"India\",\"socialId\":\"\",\"userProfile\":\"\",\"referalCode\":\"ASHA101\",\"mainWallet\":\"250.50\",\"winWallet\":\"120.75\",\"referredAmt\":\"0\",\"gullak_wallet\":\"15\",\"lastSpinDate\":\"\"}}";
        /// <summary>
        /// Settings answer whose version is 1.0 with maintenance off, so the menu opens normally;
        /// the theory swaps in answers with maintenance on or version 2.0.
        /// </summary>
        protected const string UpToDate = "{\"status\":true,\"result\":[{\"version\":\"1.0\",\"maintainance\":\"No\",\"maintainanceMsg\":\"\"}]}";
        protected GameServer m_Server;

        /// <summary>
        /// The GlobalGameManager fields are static and outlive each test instance, so every test
        /// restarts from a first load with no user id.
        /// </summary>
        protected SecondAppTest()
        {
            GlobalGameManager.isFirstTimeLoading = true;
            GlobalGameManager.USER_ID = 0;
        }

        public override void Dispose()
        {
            // The server may never have been started (null) if a test did not call Serve; it is
            // disposed before the engine state is torn down.
            m_Server?.Dispose();
            base.Dispose();
        }

        /// <summary>Starts the server stand-in with one answer per path.</summary>
        protected void Serve(params (string path, string answer)[] answers)
        {
            // Each path maps to a one-element array holding an object with an "answer" key. An
            // answer starting with "{" is parsed into a JSON object. Any other answer, including
            // one starting with "[", stays a plain string. Calling Serve again replaces m_Server
            // with a server built from the new answers.
            var data = new JObject();
            foreach (var (path, answer) in answers)
                data[path] = new JArray(new JObject { ["answer"] = answer.StartsWith("{") ? JToken.Parse(answer) : answer });
            m_Server = GameServer.Start(data);
        }

        /// <summary>The player saved on the device (as the app saves it), signed in with a verified number.</summary>
        protected static void SavedPlayer(bool verified = true)
        {
            // The password and mobile number here are what the log-in request must carry (see the
            // /login body check); verified false gives a player who counts as not logged in.
            var player = new PlayerPersonalDetails { userName = "Asha", mobileNo = "9000000001", password = "pass123", IsOtpVerified = verified };
            // Saved with LitJson under the same key the app reads, so the app treats it as its own
            // saved player.
            PlayerPrefs.SetString("PlayerPersonalDetails", LitJson.JsonMapper.ToJson(player));
        }

        /// <summary>Starts the main menu and waits for the splash and the log-in.</summary>
        protected void StartMenu()
        {
            Start("MainMenu");
            // 3.5 seconds of engine time cover the splash, the log-in round trip and the settings
            // check before any assertion.
            Host.Run(3.5f);
        }

        protected static List<ScreenType> Screens()
        {
            // Only screens not in the middle of hiding count, so a screen that is animating out is
            // already absent.
            return Object.FindObjectsOfType<ScreenScript>().Where(s => !s.IsHiding()).Select(s => s.GetScreenType()).ToList();
        }

        /// <summary>
        /// Null when no message box exists, which lets tests assert that a dismissed message is
        /// gone.
        /// </summary>
        protected static string Message() { return Host.Find<MessageScript>()?.descText.text; }

        /// <summary>The address the code named for the last request to that path.</summary>
        protected static string Address(string path) { return UnityEngine.Networking.WebSettings.Requested.Last(u => u.EndsWith(path)); }
    }

    /// <summary>The second app's main menu: sign-in, game launcher, screens, rooms and spin wheel,
    /// against this test's own server data.</summary>
    public class SecondAppTests : SecondAppTest
    {
        [Fact]
        public void ASavedPlayerSignsInAndTheMainMenuShowsTheWallets()
        {
            SavedPlayer();
            Serve(("/login", Asha), ("/getSettings", UpToDate));
            StartMenu();

            MainMenuController menu = MainMenuController.instance;
            // The expected 370 equals the whole parts of mainWallet 250 and winWallet 120 added
            // together; the win wallet alone shows 120.
            Assert.Equal("370", menu.coinText.text);
            Assert.Equal("120", menu.coinText_winwallet.text);
            Assert.Equal("Asha", menu.userName.text);
            Assert.Equal("101", GlobalGameManager.instance.GetPlayerPersonalDetails().userId);
            Assert.Contains(ScreenType.MAIN_MENU, Screens());
            // The app sends the mobile number under the "email" key along with the saved password.
            Assert.Contains("\"email\":\"9000000001\",\"password\":\"pass123\"", m_Server.Requests.First(r => r.Path == "/login").Body);
            Assert.StartsWith("https://", Address("/login"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData("{\"success\":0,\"status\":false,\"message\":\"Invalid password\"}", UpToDate, "Authorization failed Invalid password please login again to continue")]
        [InlineData("{\"success\":0,\"status\":false,\"message\":\"User is blocked by admin\"}", UpToDate, "Your record is obstructed by administrator")]
        [InlineData("{\"success\":0,\"status\":false,\"message\":\"Device Id not matched\"}", UpToDate, "This account is already used on a different device")]
        [InlineData(Asha, "{\"status\":true,\"result\":[{\"version\":\"1.0\",\"maintainance\":\"Yes\",\"maintainanceMsg\":\"Back at noon\"}]}", "Back at noon")]
        [InlineData(Asha, "{\"status\":true,\"result\":[{\"version\":\"2.0\",\"maintainance\":\"No\",\"maintainanceMsg\":\"\"}]}", "New app version found")]
        public void ARefusedLogInOrAnOutdatedAppShowsItsMessage(string login, string settings, string message)
        {
            // Three cases are refused log-ins mapped to the app's own wording. One has maintenance
            // on and shows the server's maintenance message. One reports version 2.0 against an
            // installed version assumed older, and expects the update prompt.
            SavedPlayer();
            Serve(("/login", login), ("/getSettings", settings));
            StartMenu();

            Assert.StartsWith(message, Message());
            // Only the authorization failure sends the player back to registration and clears the
            // saved verification flag.
            if (message.StartsWith("Authorization"))
            {
                Assert.Contains(ScreenType.REGISTRATION, Screens());
                Assert.False(GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified);
            }
        }

        [Fact]
        public void AServerThatDoesNotAnswerTheLogInIsAskedAgainThenReported()
        {
            SavedPlayer();
            // /login has no answer, so the request is never answered.
            Serve(("/getSettings", UpToDate));
            StartMenu();

            // One first attempt plus one retry gives exactly 2 log-in requests before the failure
            // message.
            Assert.Equal(2, m_Server.Requests.Count(r => r.Path == "/login"));
            Assert.Equal("Server is not responding please try again later.", Message());
            // With no log-in answer, the wallet text is never filled.
            Assert.Equal("", MainMenuController.instance.coinText.text);
        }

        [Fact]
        public void GameButtonsDownloadAGameThenOpenItOrAskToLogIn()
        {
            SavedPlayer();
            Serve(("/login", Asha), ("/getSettings", UpToDate), ("/partner-b/andarbahar", "andarbahar_gamescene"));
            StartMenu();

            // The first click downloads the bundle served at /partner-b/andarbahar; the second
            // click opens the downloaded scene.
            Host.Command("HandleUiEvents Andar_bahar @andarbahar_gameicon");
            Host.Run(0.5f);
            // Slot 3 of the bundle list holds this game, and the PlayerPrefs flag named after the
            // bundle records the download as 1.
            Assert.Equal("andarbahar_gamescene", global_all_scene_manager.instance.assetsbundlelistgameobject[3].name);
            Assert.Equal(1, PlayerPrefs.GetInt("andarbahar_gamescene"));
            Host.Command("HandleUiEvents Andar_bahar @andarbahar_gameicon");
            Assert.NotNull(GameObject.Find("andarbahar_gamescene(Clone)"));

            Host.Run(1);
            // The generic GAME button has no game behind it and only shows a message.
            Host.Command("HandleUiEvents GAME");
            Assert.Equal("Coming Soon", Message());

            // Clearing the verification flag makes the next game click ask for a log-in instead of
            // downloading, so slot 1 stays null.
            GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified = false;
            Host.Command("OnClickOnOk");
            Host.Run(1);
            Host.Command("HandleUiEvents Teenpatti @teenpatti_gameicon");
            Assert.Equal("Please login to continue", Message());
            Assert.Null(global_all_scene_manager.instance.assetsbundlelistgameobject[1]);

            // A bundle the server does not have is not recorded as downloaded, in either way of loading.
            GlobalGameManager.instance.GetPlayerPersonalDetails().IsOtpVerified = true;
            Host.Command("OnClickOnOk");
            Host.Run(1);
            // Neither the roulette nor the teen patti bundle path is served, so each load attempt
            // fails and leaves no PlayerPrefs key.
            Host.Command("HandleUiEvents roullet12 @Roulette12_gameicon");
            Host.Command("HandleUiEvents Teenpatti @teenpatti_gameicon");
            Host.Run(1);
            Assert.False(PlayerPrefs.HasKey("table_12_casino") || PlayerPrefs.HasKey("teenpatti_object"));
        }

        [Fact]
        public void ScreensSwitchAndAMessageHidesOnOk()
        {
            SavedPlayer();
            Serve(("/login", Asha), ("/getSettings", UpToDate));
            StartMenu();

            Host.Command("HandleUiEvents SETTINGS");
            // SETTINGS is checked straight after the command, while LEADERBOARD needs half a
            // second before the old screen has finished hiding.
            Assert.Contains(ScreenType.SETTINGS, Screens());
            Host.Run(1);
            Host.Command("HandleUiEvents LEADERBOARD");
            Host.Run(0.5f);
            Assert.Contains(ScreenType.LEADERBOARD, Screens());
            Assert.DoesNotContain(ScreenType.SETTINGS, Screens());
            Host.Run(1);
            Host.Command("HandleUiEvents PLAYER_PROFILE");
            Host.Run(0.5f);
            Assert.NotNull(PlayerProfileManager.instance);

            // ShowMessage is called directly to test the message box apart from any server answer.
            MainMenuController.instance.ShowMessage("Hello");
            Assert.Equal("Hello", Message());
            Host.Command("OnClickOnOk");
            Host.Run(1);
            Assert.Null(Host.Find<MessageScript>());
        }

        [Fact]
        public void RoomsReadTheBetListAndTheRoomsRequest()
        {
            SavedPlayer();
            Serve(("/login", Asha), ("/getSettings", UpToDate), ("/main/rummy", "GamePlay"),
                ("/getrummyrooms", "{\"userObject\":[" +
                    "{\"roomId\":\"7\",\"adminCommission\":\"10\",\"valueType\":\"Points\",\"roomTitle\":\"Pool\",\"roomSubTitle\":\"\",\"isDropPoint\":\"Yes\",\"maxPointLimit\":\"80\",\"gameOrpoint\":\"101\",\"firstDropPoint\":\"20\",\"middleDropPoint\":\"40\",\"gameType\":\"Pool\",\"players\":[\"2\"],\"values\":[\"10\"]}," +
                    "{\"roomId\":\"8\",\"adminCommission\":\"10\",\"valueType\":\"Points\",\"roomTitle\":\"Point\",\"roomSubTitle\":\"\",\"isDropPoint\":\"No\",\"maxPointLimit\":\"80\",\"gameOrpoint\":\"0\",\"firstDropPoint\":\"20\",\"middleDropPoint\":\"40\",\"gameType\":\"Point\",\"players\":[\"2\",\"6\"],\"values\":[\"5\"]}]}"));
            Start("MainMenu");
            // Set after the scene starts but before time runs, so the bet list is in place when
            // the room handler reads it. Bets come from bm_amount (10, 50) and pot limits from
            // bm_maxpot (1000, 5000); bm_startbuyin is not checked.
            tp.DataManager.Instance.boolresponce_ = "{\"status\":true,\"result\":[{\"bm_amount\":10,\"bm_startbuyin\":100,\"bm_maxpot\":1000},{\"bm_amount\":50,\"bm_startbuyin\":500,\"bm_maxpot\":5000}]}";
            Host.Run(3.5f);

            MainMenuRoomHandller rooms = MainMenuRoomHandller.instance;
            Assert.Equal(new List<float> { 10, 50 }, rooms.bet);
            Assert.Equal(new List<float> { 1000, 5000 }, rooms.potlimit);

            // First click downloads the GamePlay bundle from /main/rummy, and the second, a second
            // later, opens room selection as a point game, so ispool_game stays false.
            Host.Command("HandleUiEvents PointRummy @Point_Rummy_gameicon");
            Host.Run(1);
            Host.Command("HandleUiEvents PointRummy @Point_Rummy_gameicon");
            Assert.Contains(ScreenType.ROOM_SELECTION, Screens());
            Assert.False(GlobalGameManager.instance.ispool_game);
            Host.Command("OnlineClickOnDeal");
            Assert.True(GlobalGameManager.instance.isDeal_game);

            Host.Run(1);
            Host.Command("ShowRooms");
            Host.Run(0.5f);
            // Reads the private field downloadedRoomDetails by reflection; renaming it makes
            // GetField return null and the test fail.
            var loaded = (List<RoomData>)typeof(MainMenuRoomHandller).GetField("downloadedRoomDetails", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(rooms);
            // The server lists room 7 then 8, but the loaded list holds 8 first. Room 7
            // ("gameType":"Pool") is therefore at index 1, and room 8 ("isDropPoint":"No") is at
            // index 0 with no drop.
            Assert.Equal(new[] { "8", "7" }, loaded.Select(r => r.roomId));
            Assert.Equal(GameType.POOL, loaded[1].gameType);
            Assert.False(loaded[0].isDropAvailable);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheSpinWheelShowsTheServersPrizesAndPostsTheWonCoins()
        {
            SavedPlayer();
            // Fifteen prizes with values 10, 20, … 150, as strings.
            string prizes = "{\"status\":true,\"result\":[" + string.Join(",", Enumerable.Range(1, 15).Select(i => "{\"value\":\"" + i * 10 + "\"}")) + "]}";
            Serve(("/login", Asha), ("/getSettings", UpToDate), ("/getSpinPrices", prizes), ("/addSpinWheel", "{\"status\":true,\"message\":\"Coins added\"}"));
            StartMenu();
            Host.Run(1);

            Host.Command("HandleUiEvents FORTUNE_WHEEL");
            Host.Run(1);
            FortuneWheelScript wheel = Host.Find<FortuneWheelScript>();
            // Child 14 is the fifteenth slot, which shows 15 × 10 = 150.
            Assert.Equal("150", wheel.wheel.GetChild(14).Find("Text").GetComponent<Text>().text);
            Assert.Equal("Spin is Available", wheel.remainingTimeText.text);

            Host.Command("OnClickOnButton spin");
            // Six seconds let the wheel stop and post the reward; the posted coins must be one of
            // the fifteen prize values.
            Host.Run(6);
            var reward = JObject.Parse(m_Server.Requests.Single(r => r.Path == "/addSpinWheel").Body);
            Assert.Equal("101", (string)reward["userId"]);
            Assert.Contains((string)reward["coins"], Enumerable.Range(1, 15).Select(i => (i * 10).ToString()));
            Assert.Equal("Coins added", Message());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
