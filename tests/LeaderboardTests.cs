/*
 * Boots to the lobby, opens the leaderboard scene and checks the total board's rows and the
 * player's place. It then switches to the weekly board and leaves through the exit button.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The leaderboard scene: total, daily, weekly and monthly boards with the player's own entry.</summary>
    public class LeaderboardTests : CasinoTest
    {
        [Fact]
        public void ShowsEachBoardWithThePlayersPlaceAndExitsToTheLobby()
        {
            BootToLobby();
            Host.Command("scene Leaderboard");
            Host.Run(0.2f);
            var board = Host.Find<CLeaderboard>();

            // Rows come from page 0's content in child order, so the name assertion also checks
            // their order. The top score shows with a thousands separator, and the second row's
            // place reads "2.".
            CLeaderboardPanel[] rows = board.LeaderboardPages[0].content.GetComponentsInChildren<CLeaderboardPanel>();
            Assert.Equal(new[] { "Anna", "Guest" }, rows.Select(r => r.NameText.text));
            Assert.Equal("52,000", rows[0].ScoreText.text);
            Assert.Equal("2.", board.UserLeaderboardPlaceText.text);

            Host.Command("OnWeeklyButtonClick");
            Host.Run(0.2f);
            // The weekly board is page 2 and replaces page 0 rather than showing beside it. The
            // player's score text follows the board that is shown.
            Assert.True(board.LeaderboardPages[2].gameObject.activeSelf);
            Assert.False(board.LeaderboardPages[0].gameObject.activeSelf);
            Assert.Equal("700", board.UserLeaderboardScoreText.text);

            Host.Command("OnExitButtonClick");
            // The lobby is not active right after the exit command, only after this 1.1 s run.
            Host.Run(1.1f);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
