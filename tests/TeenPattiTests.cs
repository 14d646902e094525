/*
 * These tests drive the teen patti scenes through the engine host. Each one seeds PlayerPrefs or a
 * local HTTP server, starts a scene, sends named commands and key presses, and advances simulated
 * time with Host.Run. It then asserts on the scene name, active panels, text fields and the
 * captured output. Socket emits, toasts and platform calls all land in that output as text, so
 * most checks are substring matches against Log. Only the profile tests create m_Server, and the
 * fixture disposes it.
 */
using System.Linq;
using Example;
using GameServerStub;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The teen patti tables: splash, table screen, tips and gifts, settings, profile and the
    /// small helpers. The example's scenes seat player 101 (Asha, 250 coins) in room-7, entry fee 5.</summary>
    public class TeenPattiTests : EngineTest
    {
        /// <summary>
        /// Stays null unless ServeProfile ran in this test.
        /// </summary>
        GameServer m_Server;

        public override void Dispose()
        {
            // The null-conditional call lets tests that never started a server dispose without
            // error.
            m_Server?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Re-read on every access, so an assert made after a command also sees the lines that
        /// command wrote.
        /// </summary>
        string Log => Output.ToString();

        static string Scene => SceneManager.GetActiveScene().name;

        [Fact]
        public void TheSplashOpensTheHomeScreenOnceTheSocketIsOpen()
        {
            Start("Splash_tp");
            // A fifth of a second of simulated time is enough for the splash to open the socket
            // and load the home screen.
            Host.Run(0.2f);

            Assert.Equal("Home_screen_tp", Scene);
            Assert.True(tp.TestSocketIO.Instance.IsSocketOpen);
            // Exactly one DataManager may exist after the scene change, so the manager carried
            // from the splash is not duplicated by the home screen.
            Assert.Single(Object.FindObjectsOfType<tp.DataManager>());
            Assert.Equal("Asha", tp.UIManager.Instance.name_txt.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void APrivateTableShowsAndSharesItsCodeAndEscapeTogglesTheCloseDialog()
        {
            // Mode 4 with a stored code is the private table in this test's name; the code is
            // expected verbatim in the room code label and in the shared text.
            PlayerPrefs.SetInt("game_mode", 4);
            PlayerPrefs.SetString("myuid", "101");
            PlayerPrefs.SetString("code", "834211");
            Start("Game_screen_tp");

            tp.TableScreenManager table = tp.TableScreenManager.Instance;
            Assert.True(table.RoomCode.activeSelf);
            Assert.Equal("834211", table.RoomCode.transform.GetChild(0).GetComponent<Text>().text);
            Host.Command("sharePrivatetableCode");
            Assert.Contains("EXTRA_TEXT, I challenge you to beat my high score in Teen Patti. Get MiraVex Teen Patti from the link below. \n Room Code=834211", Log);
            // Escape pressed twice checks that the key toggles the close dialog rather than only
            // opening it.
            Host.Command("key Escape");
            Assert.True(table.closemainActivity.activeSelf);
            Host.Command("key Escape");
            Assert.False(table.closemainActivity.activeSelf);
        }

        /// <summary>
        /// Modes 1 and 4 share one leave event, while 3 and 2 each have their own; the payload
        /// always carries the example's user and room.
        /// </summary>
        [Theory]
        [InlineData(1, "leaveRoom")]
        [InlineData(4, "leaveRoom")]
        [InlineData(3, "leaveRoom2cards")]
        [InlineData(2, "leaveRoomVariation")]
        public void LeavingSendsTheModesLeaveEventAndReturnsToSceneZero(int mode, string leave)
        {
            PlayerPrefs.SetInt("game_mode", mode);
            Start("Game_screen_tp");

            // Argument 1 only opens the confirmation canvas; argument 3 confirms and emits the
            // leave.
            Host.Command("LeaveRoomBTN 1");
            Assert.True(tp.TableScreenManager.Instance.confirmationCanvas.activeSelf);
            Host.Command("LeaveRoomBTN 3");
            Assert.Contains("socket emit: " + leave + " {\"userId\":\"101\",\"roomId\":\"room-7\"}", Log);
            // The wallet still reads 250, so leaving charges nothing.
            Assert.Equal("250", GlobalGameManager.instance.GetPlayerPersonalDetails().mainWallet);
            Host.Run(0.2f);
            Assert.Equal("MainMenu", Scene);
            // Compared with == so that Unity's overloaded equality reports a destroyed singleton
            // as null, which Assert.Null would not detect.
            Assert.True(tp.TestSocketIO.Instance == null);
            Assert.True(tp.MusicManager.Instance == null);
        }

        [Theory]
        [InlineData(1, "switchTable")]
        [InlineData(2, "switchTableVariation")]
        [InlineData(3, null)]
        public void OnlyModesOneAndTwoSwitchTables(int mode, string switchEvent)
        {
            PlayerPrefs.SetInt("game_mode", mode);
            Start("Game_screen_tp");

            Host.Command("SwitchTable 3");
            if (switchEvent != null)
            {
                // The room price is serialized as the float 5.0 taken from the example's entry
                // fee.
                Assert.Contains("socket emit: " + switchEvent + " {\"currentUserId\":\"101\",\"liveRoomId\":\"room-7\",\"roomPrice\":5.0}", Log);
                Assert.True(tp.TableScreenManager.Instance.loadingFinding.activeSelf);
            }
            else
            {
                Assert.Contains("Toast.makeText(You Can not Switch This Table, 0)", Log);
                // Mode 3 is refused before any socket traffic: it gets only the toast.
                Assert.DoesNotContain("socket emit", Log);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BackFromAPauseTheTableChecksTheSeatAndLeavesWhenItIsGone(bool answered)
        {
            Start("Game_screen_tp");
            tp.GameManage game = tp.GameManage.Instance;
            // Seat index 2 is given player 101's id, so the table's seat check has a seat to find.
            game.AllUsers[2].GetComponent<tp.PlayerDataList>().userId = "101";

            // Pausing shows the Loading panel; resuming twice must still produce a single
            // checkUserVariation emit.
            Host.Command("OnApplicationPause 1");
            Assert.True(tp.TableScreenManager.Instance.Loading.activeSelf);
            Host.Command("OnApplicationPause 0");
            Host.Command("OnApplicationPause 0");
            Assert.Single(Log.Split('\n'), l => l.Contains("socket emit: checkUserVariation"));
            // Setting isres plays the part of the server's reply; without it, 3.2 seconds later
            // the table gives up and loads MainMenu.
            if (answered) tp.TableScreenManager.Instance.isres = true;
            Host.Run(3.2f);

            if (answered)
            {
                Assert.Equal("Game_screen_tp", Scene);
                // With a reply, the player stays seated but the See button, action panel and
                // loading overlay are all hidden.
                Assert.False(game.SeeBtn.activeSelf);
                Assert.False(game.ActionPanel.activeSelf);
                Assert.False(tp.TableScreenManager.Instance.Loading.activeSelf);
            }
            else Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void ATipAndAnEmojiGoToTheRoom()
        {
            Start("Game_screen_tp");

            // All_Buttons 3 opens the tip window, and two increases bring the tip to 1.0 before
            // All_Buttons 5 sends it.
            Host.Command("All_Buttons 3");
            Host.Command("Increase_BetAmount_BTN");
            Host.Command("Increase_BetAmount_BTN");
            Host.Command("All_Buttons 5");
            Assert.Contains("socket emit: tip {\"userId\":\"101\",\"roomId\":\"room-7\",\"amount\":1.0,\"tableChange\":0}", Log);
            Assert.False(Host.Find<tp.TIPWindow>().tippanel.activeSelf);

            // Emoji button 3 goes out as the chat message "_emogi_:3", and the gift window closes
            // afterwards.
            Host.Command("All_Button 2");
            Host.Command("EmojiButtons 3");
            Assert.Contains("socket emit: chatemit {\"userId\":\"101\",\"roomId\":\"room-7\",\"Message\":\"_emogi_:3\"}", Log);
            Assert.False(tp.SendGift.instance.GiftWin.activeSelf);
        }

        /// <summary>
        /// With the tip at 1.0, a balance of 6 over a fee of 5 sends it; 5.5 over 5 and 1 over 0
        /// both show the error panel instead.
        /// </summary>
        [Theory]
        [InlineData(6f, 5f, true)]
        [InlineData(5.5f, 5f, false)]
        [InlineData(1f, 0f, false)]
        public void ATipMustLeaveTheEntryFeeAndMoreThanOneCoin(float balance, float fee, bool sent)
        {
            Start("Game_screen_tp");
            (tp.DataManager.Instance.amount, tp.DataManager.Instance.roomPrice) = (balance, fee);

            Host.Command("Increase_BetAmount_BTN");
            Host.Command("Increase_BetAmount_BTN");
            Host.Command("All_Buttons 5");
            Assert.Equal(sent, Log.Contains("socket emit: tip"));
            // Sending and the error panel are exclusive: exactly one of them happens per case.
            Assert.Equal(!sent, Host.Find<tp.TIPWindow>().errorPanel.activeSelf);
        }

        [Fact]
        public void SettingsAreStoredAndRestored()
        {
            Start("Home_screen_tp");
            Host.Run(0.1f);

            Host.Command("OntSound");
            Host.Command("OntVibration");
            Host.Command("OntMusic");
            // OnPointerDown flips the ToggleSwitch, which after the reload is expected to read on.
            Host.Command("OnPointerDown");
            Host.Command("privacyBTN");
            Assert.Contains("InAppBrowser.OpenURL http://cardgame.example/", Log);
            // The music pref reads 1 here after OntMusic.
            Assert.Equal(1, PlayerPrefs.GetInt("is_BG_Music_On"));

            // Reloading the scene makes SettingScreen rebuild its toggles from the stored prefs,
            // which is what the asserts below check.
            Host.Command("scene Home_screen_tp");
            Host.Run(0.1f);
            tp.SettingScreen settings = Host.Find<tp.SettingScreen>();
            Assert.False(settings.tsound.isOn);
            Assert.False(settings.tvibration.isOn);
            Assert.False(settings.tmusic.isOn);
            Assert.True(Host.Find<tp.ToggleSwitch>().isOn);
            // Toggling sound once more sets MusicManager.IsSound to 1 and turns the toggle back
            // on.
            Host.Command("OntSound");
            Assert.Equal(1, tp.MusicManager.Instance.IsSound);
            Assert.True(settings.tsound.isOn);
        }

        /// <summary>The server stand-in answers player 101's token only; details answer with avatar 2.</summary>
        void ServeProfile()
        {
            // The header object is reused in both rules: the password rule adds currentPassword to
            // it, while the details rule matches on the header alone.
            var auth = new JObject { ["Authorization"] = "Bearer tok-101" };
            // Only a request carrying both the token and the right current password gets the
            // success answer, so "wrong99" in the password theory finds no match.
            m_Server = GameServer.Start(new JObject
            {
                ["/api/auth/updatepassword"] = new JArray(new JObject { ["when"] = new JObject(auth.Properties().Append(new JProperty("currentPassword", "pass123"))), ["answer"] = new JObject { ["success"] = true } }),
                ["/api/auth/updatedetails"] = new JArray(new JObject { ["when"] = auth, ["answer"] = JObject.Parse("{\"success\":true,\"data\":{\"name\":\"Asha\",\"avtarId\":2,\"totalGamesPlayed\":12,\"won\":5,\"loss\":7,\"music\":1,\"sound\":0,\"vibration\":1,\"amount\":240.5}}") }),
            });
        }

        [Fact]
        public void TheProfileChangesThePasswordAndTheAvatarWithTheToken()
        {
            ServeProfile();
            Start("Home_screen_tp");
            tp.ProfileUpdate profile = tp.ProfileUpdate.instance;

            // EditPanelChange 1 opens the edit panel and ChangePanel 2 its password page before
            // the three fields are typed.
            Host.Command("EditPanelChange 1");
            Host.Command("ChangePanel 2");
            Host.Command("type oldpass_txt pass123");
            Host.Command("type newpass_txt secret9");
            Host.Command("type confirm_txt secret9");
            Host.Command("UpdateData");
            Host.Run(0.2f);
            // The password change goes out form-encoded, and a successful answer closes the edit
            // panel.
            Assert.Contains("currentPassword=pass123&newPassword=secret9", m_Server.Requests.Single(r => r.Path == "/api/auth/updatepassword").Body);
            Assert.False(profile.EditPanel.activeSelf);

            // Avatar button 2 maps to profileSprites[1]; the DataManager fields are then filled
            // from the details answer: avatar 2, 12 played, 5 won, 7 lost, sound 0, 240.5 coins.
            Host.Command("ChnageAvtarButtons 2");
            Host.Run(0.2f);
            tp.DataManager player = tp.DataManager.Instance;
            Assert.Same(profile.profileSprites[1], tp.HomeScreenManager.instance.profileImg.sprite);
            Assert.Equal((2, 12, 5, 7, 0, 240.5f), (player.avtarId, player.totalGamesPlayed, player.won, player.loss, player.sound, player.amount));
            Assert.Contains("avtarId=2", m_Server.Requests.Single(r => r.Path == "/api/auth/updatedetails").Body);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Empty fields give one message per field, joined by newlines; a five-character old
        /// password plus a mismatch gives two messages; a well-formed form with the wrong password
        /// passes local checks and only logs the server error.
        /// </summary>
        [Theory]
        [InlineData("", "", "", "Enter your old password\nEnter your New password\nEnter your confirm password")]
        [InlineData("pass1", "secret9", "secret8", "Old password must be 6 character\nPassword and Confirm password must be same")]
        [InlineData("wrong99", "secret9", "secret9", null)]
        public void AFaultyPasswordFormShowsItsMessageOrTheServerRefusesIt(string old, string fresh, string confirm, string message)
        {
            ServeProfile();
            Start("Home_screen_tp");
            tp.ProfileUpdate profile = tp.ProfileUpdate.instance;
            (profile.oldpass_txt.text, profile.newpass_txt.text, profile.confirm_txt.text) = (old, fresh, confirm);

            Host.Command("EditPanelChange 1");
            Host.Command("UpdateData");
            Host.Run(0.2f);
            // The edit panel stays open in all three cases.
            Assert.True(profile.EditPanel.activeSelf);
            Assert.Equal(message != null, profile.ErrorMsg.activeSelf);
            if (message != null) Assert.Equal(message, profile.errorMsg.text);
            else Assert.Contains("Erro1111111", Log);

            // Closing the error panel resets the err string to empty.
            Host.Command("closeErrorPanel");
            Assert.Equal("", profile.err);
        }

        [Fact]
        public void TheCountdownTheFieldClearAndTheSelfDestroyRunTheirCourse()
        {
            Start("Game_screen_tp");
            tp.SecondManage countdown = tp.SecondManage.Instance;
            // The countdown starts at 10. After 2 seconds the SelfDestroy object is gone, and at
            // 10.1 seconds it shows 0 with the variation canvas up.
            Assert.Equal("10", countdown.secondTxt.text);
            Host.Run(2);
            Assert.Null(Host.Find<tp.SelfDestroy>());
            Host.Run(8.1f);
            Assert.Equal("0", countdown.secondTxt.text);
            Assert.True(tp.VariationManager.Instance.VariationCanvas.activeSelf);
            Host.Run(1);
            // One second later the variation canvas hides again.
            Assert.False(tp.VariationManager.Instance.VariationCanvas.activeSelf);

            Host.Command("scene Home_screen_tp");
            Host.Command("type Login_Screen_Management/email_txt asha@example.com");
            // OnEnable is called on the TextClear component, which empties the email field typed
            // just before.
            Host.Command("OnEnable @TextClear");
            Assert.Equal("", tp.Login_Screen_Management.instance.email_txt.text);
        }
    }
}
