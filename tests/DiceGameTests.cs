/*
 * Plays rounds of the dice betting game by sending, as host commands, the handlers the server
 * would call. It then checks the socket emits, the wallet, the table totals and the net win or
 * loss shown when the round resets. The constructor stores the player's details and user id before
 * the scene starts. gamePoints is written only once the scene has started.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The dice betting game (Jhandi Munda) for player 101, signed in (as the main menu's log-in leaves
    /// her: 250 in the main wallet, 370 in all); the server's events are calls of the game's handlers.</summary>
    public class DiceGameTests : EngineTest
    {
        public DiceGameTests()
        {
            var player = new PlayerPersonalDetails { userId = "101", userName = "Asha", mainWallet = "250" };
            // Saved before Start so the scene reads this player when it boots.
            PlayerPrefs.SetString("PlayerPersonalDetails", LitJson.JsonMapper.ToJson(player));
            GlobalGameManager.USER_ID = 101;
            Start("Zhandimundi");
            GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints = new[] { "370", "250" };
        }

        public override void Dispose()
        {
            // USER_ID is static, so resetting it keeps 101 from leaking into later tests.
            GlobalGameManager.USER_ID = 0;
            base.Dispose();
        }

        static GameManager_zhandimundi Game => GameManager_zhandimundi.instance;

        string Log => Output.ToString();

        /// <summary>
        /// Null when no win animation was spawned, which is how a round with nothing to show is
        /// asserted.
        /// </summary>
        static string Result() => GameObject.Find("Player/win_amount_animation(Clone)/Text")?.GetComponent<Text>().text;

        [Fact]
        public void ABetPlacedInTimeIsPaidByTheWinnerUpdateThenExitLeaves()
        {
            Host.Command("select_bet_amount 100");
            Host.Command("click_place_bet 3");
            // No bet timer has started yet, so this click sends nothing.
            Assert.DoesNotContain("placebet", Log);

            Host.Command("update_place_bet_timmer 15 1");
            Assert.Equal("Place Bet : 15s", Game.PlaceBet_time_txt.text);
            Host.Command("click_place_bet 3");
            Host.Run(1);
            // The 100 bet on type 3 is sent and leaves 250 − 100 = 150 in the main wallet. It also
            // adds 100 to the third total, TotalTexes[2].
            Assert.Contains("socket emit: placebet {\"userId\":101,\"betamount\":\"100\",\"type\":\"3\"}", Log);
            Assert.Equal("150", GlobalGameManager.instance.GetPlayerPersonalDetails().mainWallet);
            Assert.Equal("100", Game.TotalTexes[2].text);
            Assert.Equal("Spot3", GameObject.Find("7updowncoin@100_b").transform.parent.name);

            Host.Command("update_place_bet_timmer 0 0");
            Host.Command("oNDICE_RESULT 3,3,5,1,6,2");
            Host.Run(5);
            // The dice read 3,3,5,1,6,2, so each face that came up gets a win marker, and face 4
            // gets none.
            Assert.Equal(new[] { 1, 2, 3, 5, 6 }, Enumerable.Range(1, 6).Where(f => Game.type_bets_transform[f - 1].Find("win_object") != null));
            Assert.Equal("3_dice_zhnadi", Game.dices_animation_object[0].CurrentState);

            Host.Command("onWinner_Update 101 300");
            Host.Command("onupdate_wallet_amount 350");
            Host.Command("ResetData");
            // Player 101 won 300 on a 100 bet, so the shown net is 300 − 100 = +200. The wallet
            // text follows the wallet update, and the table total is cleared.
            Assert.Equal("+200", Result());
            Assert.Equal("350", Game.coins_user.text);
            Assert.Equal("0", Game.TotalTexes[2].text);

            Host.Command("exit");
            Host.Run(0.6f);
            Assert.Contains("socket disconnected", Log);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ABetBeyondTheBalanceIsRefused()
        {
            Host.Command("update_place_bet_timmer 15 1");
            Host.Command("select_bet_amount 1000");
            Host.Command("click_place_bet 2");

            Assert.True(Game.message_pnl.activeSelf);
            Assert.Equal("insufficient balance.", Game.message_txt.text);
            Assert.Equal("250", GlobalGameManager.instance.GetPlayerPersonalDetails().mainWallet);
            Assert.DoesNotContain("placebet", Log);
        }

        [Theory]
        [InlineData(101, 50, "-50")]
        [InlineData(101, 150, "+50")]
        [InlineData(202, 150, "-100")]
        [InlineData(101, 100, null)]
        public void TheRoundShowsOnlyTheNetResultOfThePlayersOwnWin(int winner, int won, string shown)
        {
            Host.Command("update_place_bet_timmer 15 1");
            Host.Command("select_bet_amount 100");
            Host.Command("click_place_bet 1");
            Host.Run(1);
            Host.Command("onWinner_Update " + winner + " " + won);

            Host.Command("ResetData");
            // When the player wins, the shown value is the win minus the 100 bet: 50 gives -50,
            // 150 gives +50 and 100 shows nothing. When player 202 wins, the whole bet shows as
            // -100.
            Assert.Equal(shown, Result());
        }
    }
}
