/*
 * Checks the roulette scene's payouts. Each test writes the mode ("game_mode": 1 for fun coins, 2
 * for the wallet) and the winning number ("casinoNo") to PlayerPrefs before the scene loads. It
 * then fills MakeBet's two parallel lists, chip objects and amounts, along with "totalbetamount".
 * Finally it fires an evaluation command and reads "silvercoin", the popup text, the wallet or the
 * logged socket emits.
 */
using System.Linq;
using casino_roulette;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The roulette payouts: the example's 36-number table (with "00") for player 101 in room-7,
    /// 250 in the wallet; the bets are laid as chips on the table's spots.</summary>
    public class RouletteTests : EngineTest
    {
        /// <summary>Lays each bet as the chip on its spot of the table and keeps the total.</summary>
        static void Lay(params (string spot, int amount)[] bets)
        {
            Transform table = GameObject.Find("Table").transform;
            foreach (var (spot, amount) in bets)
            {
                // A chip's index in Addedlist must match its amount's index in amountlist, so both
                // are added in the same step.
                MakeBet.instance.Addedlist.Add(table.Find(spot + "/chip").gameObject);
                MakeBet.instance.amountlist.Add(amount);
            }
            // The total is the sum of every laid amount, e.g. 10 + 20 = 30 in the wallet test.
            PlayerPrefs.SetInt("totalbetamount", bets.Sum(b => b.amount));
        }

        /// <summary>
        /// Null when no popup has spawned, so a failing assertion shows null instead of throwing.
        /// </summary>
        static string Popup() => GameObject.Find("losscoinGenrateTarget/LossPrefab(Clone)/Text")?.GetComponent<Text>().text;

        string Log => Output.ToString();

        [Fact]
        public void AStraightAnOutsideAndAnInsideBetPayInFunModeAndTheBetsAreCleared()
        {
            PlayerPrefs.SetInt("game_mode", 1);
            PlayerPrefs.SetInt("casinoNo", 17);
            Start("Roulette");
            // These are the same lists Lay builds, set through the host's text command; the total
            // of 40 two lines down is written by hand to match 10 + 20 + 10.
            Host.Command("set MakeBet.Addedlist Table/17/chip,Table/Red/chip,Table/16_17/chip");
            Host.Command("set MakeBet.amountlist 10,20,10");
            PlayerPrefs.SetInt("totalbetamount", 40);

            Host.Command("WinCheck");
            // With 17 winning, the straight pays 10 × 36 = 360 and the split 10 × 18 = 180, while
            // Red adds nothing; so 540 is paid and the popup shows the net 540 − 40 = 500.
            Assert.Equal("+500₹", Popup());
            Assert.Equal(540, PlayerPrefs.GetInt("silvercoin"));
            Assert.Equal("540", TableScreenManager.instance.CoinWindows[0].transform.Find("Text").GetComponent<Text>().text);
            Assert.Equal("0", TableScreenManager.instance.TotalBetAmtTxt.text);
            Assert.Empty(MakeBet.instance.Addedlist);
            Assert.Empty(MakeBet.instance.amountlist);
            // Fun mode must not send the winAmount event.
            Assert.DoesNotContain("winAmount", Log);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData(17, "17", 360)]
        [InlineData(17, "16_17", 180)]
        [InlineData(0, "0_2_1", 120)]
        [InlineData(17, "17_20_16_19", 90)]
        [InlineData(17, "13to18", 60)]
        [InlineData(17, "2nd12", 30)]
        [InlineData(17, "Black", 20)]
        [InlineData(37, "00", 360)]
        [InlineData(22, "22_23", 180)]
        [InlineData(35, "32_35_31_34", 90)]
        [InlineData(20, "2to1Middle", 30)]
        [InlineData(2, "17", 0)]
        [InlineData(16, "2", 0)]
        public void EachWinningBetPaysItsMultiplierOnThe36NumberTable(int number, string spot, int paid)
        {
            PlayerPrefs.SetInt("game_mode", 1);
            PlayerPrefs.SetInt("casinoNo", number);
            Start("Roulette");
            Lay((spot, 10));

            Host.Command("WinCheck");
            Assert.Equal(paid, PlayerPrefs.GetInt("silvercoin"));
            // The popup shows the net against the 10 stake: paid 360 gives "+350₹", and paid 0
            // gives "-10₹".
            Assert.Equal(paid > 10 ? "+" + (paid - 10) + "₹" : "-" + (10 - paid) + "₹", Popup());
        }

        [Theory]
        [InlineData(17, "17", 110)]
        [InlineData(17, "16_17", 50)]
        [InlineData(17, "16to18", 30)]
        [InlineData(17, "Black", 20)]
        [InlineData(22, "22_23", 50)]
        [InlineData(35, "32_35_31_34", 90)]
        [InlineData(20, "2to1Middle", 30)]
        [InlineData(16, "2", 0)]
        public void The12NumberTablePaysElevenFiveAndThree(int number, string spot, int paid)
        {
            PlayerPrefs.SetInt("game_mode", 1);
            PlayerPrefs.SetInt("casinoNo", number);
            Start("Roulette");
            Lay((spot, 10));

            // This command evaluates on the 12-number table, where a straight pays 11×, a split 5×
            // and a corner 9×, so 10 on "17" with 17 winning gives 110.
            Host.Command("winnumber_12");
            Assert.Equal(paid, PlayerPrefs.GetInt("silvercoin"));
        }

        [Fact]
        public void RealMoneyWinningsGoToTheWalletWithTheWinAmountEventThenExitLeaves()
        {
            PlayerPrefs.SetInt("game_mode", 2);
            PlayerPrefs.SetInt("casinoNo", 2);
            Start("Roulette");
            Lay(("17", 10), ("Black", 20));

            Host.Command("WinCheck");
            // casinoNo 2 leaves the straight on 17 unpaid, and Black pays 20 × 2 = 40, which is
            // also the emitted winAmount. The wallet goes from 250 to 290, and silvercoin stays 0.
            Assert.Equal(290, casino_roulette.DataManager.Instance.amount);
            Assert.Equal("290", MakeBet.instance.coinTxt.text);
            Assert.Contains("socket emit: winAmount {\"winAmount\":40,\"userId\":\"101\",\"roomId\":\"room-7\"}", Log);
            Assert.Equal(0, PlayerPrefs.GetInt("silvercoin"));

            Host.Command("ExitWinnerWin");
            Host.Run(0.1f);
            Assert.Equal("Home_screen_tp", SceneManager.GetActiveScene().name);
        }
    }
}
