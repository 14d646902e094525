/*
 * Runs the fruit-cutting game from its menu scene. A mode button loads that mode's scene,
 * StartGame begins a round, and collision commands play the part of the blade and the floor.
 * Spawned fixes the spawner's seed and steps frames until a named fruit appears, so cuts and
 * misses hit a real spawned object. Emits filters the captured output for one socket event, which
 * is how score reports are checked. The last test writes player data through the menu's commands
 * and reads it back through PlayerPrefsData.
 */
using System.Linq;
using Example;
using fruit_dagger;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The fruit-cutting game: its menu, a round in each mode, and the player's data saved and read back.</summary>
    public class FruitGameTests : EngineTest
    {
        public override void Dispose()
        {
            // Mouse buttons and the profile sprite are static, so they would carry over into the
            // next test if not cleared.
            Input.MouseButtons.Clear();
            GlobalGameManager.userProfileSprite = null;
            base.Dispose();
        }

        /// <summary>Starts the menu and picks a mode; the round's scene is loaded and the game started.</summary>
        static UiManager Round(string mode)
        {
            // The mode command starts loading the round's scene, and 0.1 seconds lets it load
            // before StartGame is sent.
            Host.Command(mode);
            Host.Run(0.1f);
            Host.Command("StartGame");
            return GameManager.instance.GetComponent<UiManager>();
        }

        static GameObject Spawned(string fruit)
        {
            // A fixed seed makes the spawn order repeat. Up to 300 frames are stepped, and null is
            // returned if the fruit never appears.
            Host.Command("seed 3");
            for (int i = 0; i < 300 && GameObject.Find(fruit + "(Clone)") == null; i++) Host.Frame();
            return GameObject.Find(fruit + "(Clone)");
        }

        /// <summary>
        /// Keeps only the output lines for that emit, joined by newlines, so an assertion cannot
        /// match another event's payload.
        /// </summary>
        string Emits(string e) { return string.Join("\n", Output.ToString().Split('\n').Where(l => l.Contains("socket emit: " + e))); }

        [Fact]
        public void TheMenuShowsThePlayersCoinsAndPictureAndLogsOut()
        {
            // Saved before Start so the menu shows these coins. The sprite is a static that the
            // menu puts into its profile image.
            PlayerPrefs.SetString("PlayerPersonalDetails", LitJson.JsonMapper.ToJson(new PlayerPersonalDetails { userName = "Asha", coins = "370" }));
            GlobalGameManager.userProfileSprite = new Sprite { name = "Asha" };
            Start("FruitMenu");

            Assert.Equal("370", MenuManager.instance.coin_txt.text);
            Assert.Equal("Asha", MenuManager.instance.profile.sprite.name);
            Host.Command("OpenStorePanel 1");
            Assert.True(MenuManager.instance.StorePanel.activeSelf);

            Host.Command("logout");
            Assert.False(PlayerPrefs.HasKey("PlayerPersonalDetails"));
            // Logging out deletes the stored details and loads FruitMenu again, hence two loads.
            Assert.Equal(new[] { "FruitMenu", "FruitMenu" }, SceneManager.LoadedScenes);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData("PlayeArcade", "FruitRound", 1, GameManager.GameMode.Arcade)]
        [InlineData("PlayeClassic", "FruitRound", 2, GameManager.GameMode.Classic)]
        [InlineData("Pla2PlayerSplitScreen", "FruitSplitScreen", 3, GameManager.GameMode.MultiplayerSplitScreen)]
        [InlineData("PlayeClassicmultiplayer", "FruitMultiplayer", 4, GameManager.GameMode.ClassicMultiplayer)]
        [InlineData("PlayeClassicTournament", "FruitMultiplayer", 5, GameManager.GameMode.Arcade)]
        public void EachModeLoadsItsSceneAndPlaysItsRules(string button, string scene, int playMode, GameManager.GameMode mode)
        {
            Start("FruitMenu");
            Round(button);

            // The tournament button loads the multiplayer scene with PlayMode 5, while the
            // expected game mode is Arcade.
            Assert.Equal(scene, SceneManager.LoadedScenes.Last());
            Assert.Equal(playMode, PlayerPrefs.GetInt("PlayMode"));
            Assert.Equal(mode, GameManager.instance.gameMode);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void InClassicACutFruitScoresAndTheThirdMissEndsTheGame()
        {
            Start("FruitMenu");
            UiManager ui = Round("PlayeClassic");
            Host.Command("mouse 400 300");
            // The mouse is placed first, then the blade entering the apple's trigger cuts it.
            Host.Command("OnTriggerEnter " + Spawned("Apple").name + " @Blade");
            Host.Frame();

            Assert.Equal("1", ui.ScoreText.text);
            Assert.NotNull(GameObject.Find("AppleBroken(Clone)"));
            Assert.Contains("\"score\":1,\"isGameOver\":0", Emits("updateScore"));
            // Each banana reaching the floor adds one lost life. The panel stays closed through
            // two misses and opens after the third, showing the score of 1.
            for (int i = 1; i <= 3; i++)
            {
                Assert.False(ui.GameOverPanel.activeSelf);
                Host.Command("OnTriggerEnter " + Spawned("Banana").name + " @Floor");
                Assert.Equal(i, ui.LostLives.Count(l => l.activeSelf));
            }
            Assert.True(ui.GameOverPanel.activeSelf);
            Assert.Equal("1", ui.ResultText.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData("PlayeClassic", 12, 12, true)]
        [InlineData("PlayeArcade", 12, 2, false)]
        [InlineData("PlayeArcade", 8, 0, false)]
        public void ACutBombEndsAClassicGameAndCostsTenPointsInArcade(string mode, int score, int scoreAfter, bool over)
        {
            Start("FruitMenu");
            UiManager ui = Round(mode);
            GameManager.instance.Smashed = score;
            // Player 1 cuts the bomb. Classic ends at 12, while Arcade subtracts ten, so 12
            // becomes 2 and 8 is held at 0 instead of -2. The camera shakes either way.
            Host.Command("Cut 1 @" + Spawned("Bomb").name);

            Assert.Equal(scoreAfter, GameManager.instance.Smashed);
            Assert.Equal(over, ui.GameOverPanel.activeSelf);
            Assert.Equal(over, Emits("updateScore").Contains("\"isGameOver\":1"));
            Assert.True(GameManager.instance.P1_Camerashaker.GetComponent<Animator>().GetBool("shake"));
        }

        [Theory]
        [InlineData("PlayeArcade", 60)]
        [InlineData("Pla2PlayerSplitScreen", 90)]
        public void TheTimerEndsTheTimedGames(string mode, int seconds)
        {
            Start("FruitMenu");
            UiManager ui = Round(mode);
            // One second before the limit the round is still on, and 1.5 more seconds take it past
            // the limit with the clock showing 0.
            Host.Run(seconds - 1);
            Assert.False(ui.GameOverPanel.activeSelf);
            Host.Run(1.5f);
            Assert.True(ui.GameOverPanel.activeSelf);
            Assert.Equal("0", ui.TimeText.text);
        }

        [Fact]
        public void OnASplitScreenEachPlayerScoresTheirOwnCuts()
        {
            Start("FruitMenu");
            UiManager ui = Round("Pla2PlayerSplitScreen");
            Host.Command("Cut 2 @" + Spawned("Melon").name);
            Host.Command("Cut 2 @" + Spawned("Apple").name);
            Host.Command("Cut 1 @" + Spawned("Banana").name);
            Host.Command("OnTriggerEnter " + Spawned("Apple").name + " @FloorPlayer2");

            // Player 2 cut two fruit and player 1 cut one. The apple reaching player 2's floor
            // changes neither score.
            Assert.Equal(("1", "2"), (ui.ScoreText.text, ui.ScoreTextPlayer2.text));
        }

        [Fact]
        public void ThePlayersDetailsProgressAndSettingsAreReadBackAsSaved()
        {
            Start("FruitMenu");
            Host.Command("SetPlayerPersonalDetails {\"userId\":\"101\",\"userName\":\"Asha\",\"emailId\":\"a@example.com\",\"mobileNo\":\"9000000001\",\"coins\":\"370\",\"mainWallet\":\"250.5\",\"isKycApproved\":true,\"IsOtpVerified\":true,\"loginType\":1}");
            Host.Command("SetPlayerProgressData {\"profilePicture\":\"p3\",\"winMatches\":[[1,2,3,4],[5,6,7,8],[0,0,0,1],[0,0,2,0],[9,0,0,0]]}");
            Host.Command("SetSettingsData {\"isMusicOn\":false,\"isSfxOn\":true,\"vibration\":true}");

            PlayerPersonalDetails read = PlayerPrefsData.GetPlayerPersonalDetails();
            Assert.Equal(("101", "Asha", "a@example.com", "9000000001", "370", "250.5"), (read.userId, read.userName, read.emailId, read.mobileNo, read.coins, read.mainWallet));
            // loginType 1 is read back as LoginType.Facebook.
            Assert.Equal((true, true, LoginType.Facebook), (read.isKycApproved, read.IsOtpVerified, read.loginType));
            PlayerProgressData progress = PlayerPrefsData.GetPlayerProgressData();
            Assert.Equal("p3", progress.profilePicture);
            Assert.Equal(GlobalGameManager.instance.GetPlayerProgressData().winMatches, progress.winMatches);
            SettingsData settings = PlayerPrefsData.GetSettingsData();
            // gameChat was never set, so it reads back false.
            Assert.Equal((false, true, true, false), (settings.isMusicOn, settings.isSfxOn, settings.vibration, settings.gameChat));
        }
    }
}
