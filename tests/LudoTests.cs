/*
 * Plays the Ludo scene and checks token moves, which tokens a dice result makes movable,
 * finishing, captures, extra turns and socket emits. Each test places tokens with ValidatePos,
 * gives BLUE a dice result, clicks a token and runs the host so the move completes before the
 * checks. Red's path starts at shared square 14, so Red's position p is Blue's square (p + 12) %
 * 52 + 1.
 */
using System.Linq;
using Example;
using Ludo2;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Ludo token moves on the example's board: Blue (this device's player, path from shared square 1)
    /// and Red (path from square 14), dice results and server positions given as the game would.</summary>
    public class LudoTests : EngineTest
    {
        static TokenScript Token(string name) { return GameObject.Find(name).GetComponent<TokenScript>(); }
        static PlayerScript Blue() { return GameObject.Find("BLUE").GetComponent<PlayerScript>(); }

        [Fact]
        public void ASixLeavesHomeATwoMovesOnAndLandingOnRedSendsItHome()
        {
            Start("Ludo");
            // Online mode makes the moves emit; the finishing test leaves it unset and expects no
            // emit at all.
            GlobalGameManager.instance.SetRoomData(new RoomData { gameMode = GameMode.ONLINE });
            TokenScript blue1 = Token("Blue1"), red1 = Token("Red1");
            // Red1's home transform, kept to show that the capture sends it back there.
            Vector3 redHome = red1.transform.position;

            Host.Command("SetDiceResult SIX @BLUE");
            // A six lets every token still at home leave.
            Assert.All(Blue().tokens, t => Assert.True(t.IsActive()));
            Host.Command("OnClickOnToken @Blue1");
            Host.Run(1);
            Assert.Equal(1, blue1.GetCurrentPos());
            Assert.True(Blue().playsAgain);
            Assert.All(Blue().tokens, t => Assert.False(t.IsActive()));

            Host.Command("SetDiceResult TWO @BLUE");
            // With a two, only Blue1 may move, since it is already out.
            Assert.Equal(new[] { true, false, false, false }, Blue().tokens.Select(t => t.IsActive()));
            Host.Command("ValidatePos 42 @Red1");
            // (42 + 12) % 52 + 1 = 3, the square Blue1 reaches from 1 with a two.
            Assert.Equal(3, red1.GetGlobalPos());
            Host.Command("OnClickOnToken @Blue1");
            Host.Run(3);

            Assert.Equal(3, blue1.GetCurrentPos());
            // Waypoints are zero-based, so position 3 is index 2.
            Assert.Equal(Blue().GetWayPoint()[2].pos, blue1.transform.position);
            Assert.Equal(0, red1.GetCurrentPos());
            Assert.Equal(redHome, red1.transform.position);
            Assert.True(Blue().playsAgain);
            // One tokenMove emit with tokenId 0 for each move: the six and the two.
            Assert.Equal(2, Output.ToString().Split('\n').Count(l => l.Contains("socket emit: tokenMove") && l.Contains("\"tokenId\":0")));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ATokenReachingTheEndFinishesAndShowsTheWin()
        {
            Start("Ludo");
            Host.Command("ValidatePos 55 @Blue2");
            Host.Command("SetDiceResult TWO @BLUE");
            Host.Command("OnClickOnToken @Blue2");
            Host.Run(1);

            // 55 + 2 = 57 lands exactly on END_POS, and a finished token is moved to the world
            // origin.
            Assert.Equal(TokenScript.END_POS, Token("Blue2").GetCurrentPos());
            Assert.Equal(Vector3.zero, Token("Blue2").transform.position);
            Assert.True(InGameManager.instance.tokenWinAnimation.activeSelf);
            Assert.True(Blue().playsAgain);
            Assert.DoesNotContain("socket emit", Output.ToString());
        }

        [Theory]
        [InlineData(0, DiceNumber.SIX, true)]
        [InlineData(0, DiceNumber.FIVE, false)]
        [InlineData(51, DiceNumber.SIX, true)]
        [InlineData(52, DiceNumber.SIX, false)]
        [InlineData(53, DiceNumber.FOUR, true)]
        [InlineData(53, DiceNumber.FIVE, false)]
        public void ATokenMayMoveOnlyWithinTheEndAndLeavesHomeOnASix(int pos, DiceNumber dice, bool movable)
        {
            Start("Ludo");
            Token("Blue1").ValidatePos(pos);
            Blue().SetDiceResult(dice);
            // From home only a six moves; on the board a move may reach 57 but not pass it: 51 + 6
            // and 53 + 4 move, 52 + 6 and 53 + 5 do not.
            Assert.Equal(movable, Token("Blue1").IsActive());
        }

        [Theory]
        [InlineData(new[] { 35 }, 0)]        // Red on Blue's square 48, a stop square: safe
        [InlineData(new[] { 42, 42 }, 0)]    // two Red tokens on the square stay
        [InlineData(new[] { 42, 42, 42 }, 1)] // of three, one goes home
        public void LandingCapturesOneOrThreeOpponentsOffTheStopSquares(int[] redPositions, int captured)
        {
            Start("Ludo");
            int target = (redPositions[0] + 12) % 52 + 1;
            for (int i = 0; i < redPositions.Length; i++) Token("Red" + (i + 1)).ValidatePos(redPositions[i]);
            // Two short of the target, so the TWO lands on it: Red at 35 gives target 48, Red at
            // 42 gives 3.
            Token("Blue1").ValidatePos(target - 2);
            Host.Command("SetDiceResult TWO @BLUE");
            Host.Command("OnClickOnToken @Blue1");
            Host.Run(3);

            Assert.Equal(target, Token("Blue1").GetCurrentPos());
            Assert.Equal(captured, Enumerable.Range(1, redPositions.Length).Count(i => Token("Red" + i).GetCurrentPos() == 0));
            // Only a capture grants another turn.
            Assert.Equal(captured > 0, Blue().playsAgain);
        }
    }
}
