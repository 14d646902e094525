/*
 * Settles a round of chip bets on a roulette-style table once the result number has been stored.
 * Both settlement methods read the result from PlayerPrefs key "casinoNo" and walk
 * MakeBet.instance's chip and amount lists by index. Each chip is identified by the name of the
 * table spot it sits on, and its stake is multiplied by a fixed factor when that spot is listed
 * for the result. The summed payout is compared with "totalbetamount" to animate a net loss or
 * gain label, then credited according to "game_mode". Finally every round list, placed chip and
 * the bet total is reset.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace casino_roulette
{
    /// <summary>
    /// Keeps no round state of its own apart from the two scratch lists. Bets, amounts and placed
    /// chips live on MakeBet.instance, the result and totals live in PlayerPrefs, and the UI
    /// anchors come from TableScreenManager.instance, so all of those must exist before either
    /// settlement method is called.
    /// </summary>
    public class WinnerWinManager : MonoBehaviour
    {
        /// <summary>
        /// Prefab for the floating result label, used for both outcomes. A net loss uses it as it
        /// is, and a net gain tints its first Image green. It needs a child named "Text" holding a
        /// legacy UI Text, because both methods look that child up with transform.Find and write to
        /// it with no null check.
        /// </summary>
        public GameObject LossPrefab;

        /// <summary>
        /// Chips whose spot name matched none of the winning groups for the current result. The
        /// list is filled during the per-chip loop and cleared later in the same call, so between
        /// settlements it is normally empty, and nothing in this class reads it back.
        /// </summary>
        public List<GameObject> LossGOBJ = new();
        /// <summary>
        /// Chips that earned a payout this round, added in the same loop that adds to the running
        /// total. Like LossGOBJ, it is emptied before the settlement method returns.
        /// </summary>
        public List<GameObject> WinGOBJ = new();

        /// <summary>
        /// Factor for a chip on the exact result spot. The product is the whole amount credited and
        /// nothing is added for the stake, so a 10 stake returns 360. winnumber_12 declares a local
        /// of the same name set to 11, which hides this constant inside that method.
        /// </summary>
        public const int forsingleno = 36;
        /// <summary>
        /// Factor for spots whose names join two numbers with an underscore, such as "2_5" or
        /// "0_00". A 10 stake returns 180. It is hidden by a local of 5 in winnumber_12.
        /// </summary>
        public const int fortwojoin = 18;
        /// <summary>
        /// Factor for four-number spots named like "2_5_1_4". A 10 stake returns 90. No local hides
        /// it, so winnumber_12 also pays 9× on these spots.
        /// </summary>
        public const int forfourjoin = 9;
        /// <summary>
        /// Factor for three-number spots, written either as a range such as "4to6" or as a triple
        /// such as "0_2_1". A 10 stake returns 120 here, while winnumber_12 uses a local 3 instead.
        /// </summary>
        public const int forthreejoin = 12;
        /// <summary>
        /// Factor for six-number ranges such as "1to6" or "4to9". Both methods read this constant,
        /// so a 10 stake returns 60 in either.
        /// </summary>
        public const int forsixjoin = 6;

        /// <summary>
        /// Factor for the wide spots "1to18", "19to36", "Red", "Black", "ODD" and "Even", and also
        /// for the spaced names that only winnumber_12 matches. A 10 stake returns 20, which is a
        /// net gain of 10 over the stake.
        /// </summary>
        public const int forlowprofit_1to18 = 2;
        /// <summary>
        /// Factor for the dozen spots "1st12", "2nd12" and "3rd12" and the row spots "2to1Up",
        /// "2to1Middle" and "2to1Down". A 10 stake returns 30.
        /// </summary>
        public const int for1st12_2to1 = 3;

        /// <summary>
        /// Settles the round with the full factors. Preconditions: MakeBet.instance and
        /// TableScreenManager.instance are set, amountlist has at least as many entries as
        /// Addedlist, and every chip still has a parent. The steps run in a fixed order: read, pay
        /// out, show the label, credit, clear. The label must come before the clear because it
        /// compares against "totalbetamount", which is reset to 0 only at the very end.
        /// </summary>
        public void WinCheck()
        {

            // The result comes from PlayerPrefs, not from a parameter, so whatever stores
            // "casinoNo" must have run before this call. A missing key reads as 0 and is settled
            // as a real result of 0.
            int currentno = PlayerPrefs.GetInt("casinoNo", 0);
            // The count is taken once before the loops. Addedlist is not modified inside them, so
            // this bound stays valid for every index read below.
            int totalbetcount = MakeBet.instance.Addedlist.Count;
            // Logs the stored result before any chip is examined. This helps match a settlement to
            // the number that was stored.
            Debug.Log(" win no checkk = " + currentno);

            // Running sum of stake times factor for every winning chip. Losing chips add nothing,
            // so when no chip wins this stays 0 and the whole stake is shown as lost.
            int totaladdeded = 0;
            // 37 is settled outside the switch and recognises only the six spot names listed in
            // this block. Every other chip for this result goes to the loss list, including the
            // half, colour, parity, dozen and row spots.
            if (currentno == 37)
            {
                // Iterates by index because each chip's stake is stored at the same index in a
                // separate list.
                for (int i = 0; i < totalbetcount; i++)
                {

                    // Addedlist[i] and amountlist[i] describe the same chip, so the two lists must
                    // stay index-aligned. If amountlist is shorter, the read on the next line
                    // throws.
                    var bteted = MakeBet.instance.Addedlist[i];
                    var amfbte = MakeBet.instance.amountlist[i];

                    // Despite the variable name, this is the name of the chip's direct parent,
                    // which is the spot the chip was placed on. Spot object names are therefore
                    // part of the settlement rules: renaming one in the scene turns every chip
                    // placed on it into a loss.
                    var grandparentname = bteted.transform.parent.name;

                    // Groups are tested from the narrowest to the widest, and each group ends with
                    // continue. A chip is therefore paid at most once, by the first group whose
                    // names include its spot.
                    if (grandparentname == "00")
                    {
                        // Worked example: a stake of 50 on "00" adds 50 × 36 = 1800 to the total.
                        int winamt = amfbte * forsingleno;
                        totaladdeded = totaladdeded + winamt;
                        WinGOBJ.Add(bteted);
                        continue;
                    }
                    // Two-number spots that include the "00" spot pay 18× here, so 50 on "0_00"
                    // adds 900.
                    if (grandparentname == "00_2"
                    || grandparentname == "00_3"
                    || grandparentname == "0_00"
                    )
                    {
                        // Reached only for the three names just tested, after the exact-number
                        // check has already failed.
                        int winamt = amfbte * fortwojoin;
                        totaladdeded = totaladdeded + winamt;
                        WinGOBJ.Add(bteted);
                        continue;
                    }

                    // Three-number spots containing "00" pay 12×. "00_2_3" and "00_2_0" are also
                    // listed for result 2, and "00_2_3" for result 3, so the same chip can win on
                    // several results.
                    if (grandparentname == "00_2_3" ||
                        grandparentname == "00_2_0"
                        )
                    {
                        int winamt = amfbte * forthreejoin;
                        totaladdeded = totaladdeded + winamt;
                        WinGOBJ.Add(bteted);
                        continue;
                    }

                    // Reached only when no group above matched. The chip earns nothing and is only
                    // recorded.
                    LossGOBJ.Add(bteted);
                }

            }


            else
            {

                // Results 0 to 36 each have their own case listing the spots that cover that
                // number. There is no default branch, so any other stored value leaves both lists
                // empty and totaladdeded at 0, and the whole bet total is shown as lost.
                switch (currentno)
                {
                    // Result 0 pays only three groups: "0" at 36×, the two-number spots "0_2",
                    // "0_00" and "1_0" at 18×, and "0_2_1" at 12×. No range, colour, parity, half
                    // or dozen spot is listed, so chips on any of those end in the loss list for
                    // this result.
                    case 0:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            // Example: 20 on "0" adds 720, and 20 on "1_0" in the same round adds
                            // 360, for a total of 1080.
                            if (grandparentname == "0")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "0_2"
                            || grandparentname == "0_00"
                            || grandparentname == "1_0"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "0_2_1")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Every chip not named in the three groups above, including "1to18"
                            // and "Red", is lost when the result is 0.
                            LossGOBJ.Add(bteted);
                        }
                        break;


                    // Result 1 pays "1" at 36×, "1_0", "1_2" and "1_4" at 18×, and "0_2_1" and
                    // "1to3" at 12×. It also pays "1to6" at 6×, "2_5_1_4" at 9×, "1to18", "Red"
                    // and "ODD" at 2×, and "1st12" or "2to1Down" at 3×.
                    case 1:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            // Example: 10 on "1" adds 360, the largest payout a single 10 chip can
                            // earn in this method.
                            if (grandparentname == "1")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1_0"
                            || grandparentname == "1_2"
                            || grandparentname == "1_4"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "0_2_1" ||
                                grandparentname == "1to3"
                                )
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "1to6" adds 60. No name appears in two groups of this
                            // case, so the order of the tests does not change which factor a chip
                            // receives.
                            if (grandparentname == "1to6")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "2_5_1_4")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 25 on "ODD" adds 50. A chip on "Even" would pass this test
                            // and fall through to the loss line.
                            if (grandparentname == "1to18"
                            || grandparentname == "Red"
                            || grandparentname == "ODD"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 1, a chip on "Black", "Even" or "4to6" matches none of
                            // the groups and is recorded as lost.
                            LossGOBJ.Add(bteted);
                        }
                        break;


                    // Result 2 has five two-number spots at 18×: "2_5", "1_2", "2_3", "0_2" and
                    // "00_2". It has four three-number spots at 12×, two of which include the "00"
                    // spot. Its wide spots are "1to18", "Black" and "Even", and its row is
                    // "2to1Middle".
                    case 2:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "2")
                            {
                                // Logs the factor constant, not the chip's computed winnings.
                                Debug.Log("winner = " + forsingleno);
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2_5"
                            || grandparentname == "1_2"
                            || grandparentname == "2_3"
                            || grandparentname == "0_2"
                            || grandparentname == "00_2"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "00_2_0" adds 120. The same chip also wins 120 when
                            // the result is 37.
                            if (grandparentname == "0_2_1" || grandparentname == "1to3" ||
                                grandparentname == "00_2_3" || grandparentname == "00_2_0"
                                )
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "1to6")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Result 2 lies in two four-number spots, "2_5_1_4" and "3_6_2_5". 10
                            // on either adds 90.
                            if (grandparentname == "2_5_1_4" ||
                                grandparentname == "3_6_2_5"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Black"
                            || grandparentname == "Even"
                            )
                            {
                                // Like the earlier log, this prints the factor 2 rather than an
                                // amount. With a 15 stake, the amount added is 30.
                                Debug.Log("winner = " + forlowprofit_1to18);
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // Spots for other numbers, and "Red" or "ODD", reach this line for
                            // result 2.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 3 pays "3", the two-number spots "3_6", "00_3" and "2_3", and the
                    // three-number spots "1to3" and "00_2_3". It also pays "1to6", the single
                    // four-number spot "3_6_2_5", the wide spots "1to18", "Red" and "ODD", and
                    // "1st12" or "2to1Up".
                    case 3:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "3")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3_6"
                            || grandparentname == "00_3"
                            || grandparentname == "2_3"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 25 on "00_2_3" adds 25 × 12 = 300 whether the result is 2,
                            // 3 or 37, because that name is listed in all three branches.
                            if (grandparentname == "1to3" || grandparentname == "00_2_3")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "1to6")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "3_6_2_5")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Red"
                            || grandparentname == "ODD"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // A chip on "2to1Down" or "2to1Middle" is lost for result 3, because
                            // only "2to1Up" is listed here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 4 is the first with two six-number ranges, "1to6" and "4to9", and two
                    // four-number spots, "2_5_1_4" and "5_8_4_7". Its three-number spot is the
                    // range "4to6". Its wide spots are "1to18", "Black" and "Even", with "1st12"
                    // and "2to1Down" at 3×.
                    case 4:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "4")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1_4"
                            || grandparentname == "4_7"
                            || grandparentname == "4_5"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "4to6")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "1to6" and 10 on "4to9" both win for result 4, adding
                            // 60 each and 120 together.
                            if (grandparentname == "1to6" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "2_5_1_4" || grandparentname == "5_8_4_7")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Black"
                            || grandparentname == "Even"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // A chip on "1to3" or "Red" falls through to this line for result 4.
                            LossGOBJ.Add(bteted);
                        }


                        break;


                    // Result 5 lies in four two-number spots ("2_5", "5_8", "4_5", "5_6") and four
                    // four-number spots, which is the largest four-number count any result has.
                    // Its wide spots are "1to18", "Red" and "ODD", and its row is "2to1Middle".
                    case 5:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "5")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2_5"
                            || grandparentname == "5_8"
                            || grandparentname == "4_5"
                            || grandparentname == "5_6"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "4to6")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "1to6" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: chips of 5 on each of the four listed spots add 4 × 5 × 9 =
                            // 180. A fifth chip of 5 on "5" adds another 180.
                            if (grandparentname == "3_6_2_5" || grandparentname == "5_8_4_7" ||
                                grandparentname == "6_9_5_8" || grandparentname == "2_5_1_4"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Red"
                            || grandparentname == "ODD"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 5, a chip on "Black" or "Even" reaches this line and is
                            // counted as lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 6 pays "6", and "3_6", "6_9" and "5_6" at 18×. It pays "4to6" at 12×,
                    // "1to6" and "4to9" at 6×, and "3_6_2_5" and "6_9_5_8" at 9×. It also pays
                    // "1to18", "Black" and "Even" at 2×, and "1st12" or "2to1Up" at 3×.
                    case 6:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "6")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3_6"
                            || grandparentname == "6_9"
                            || grandparentname == "5_6"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "4to6")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "1to6" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 8 on "6_9_5_8" adds 72.
                            if (grandparentname == "3_6_2_5" || grandparentname == "6_9_5_8")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Black"
                            || grandparentname == "Even"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // Chips on "7to9" or "7to12" are not listed for result 6 and are lost
                            // here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 7 moves to the next ranges: "7to9" at 12×, and "7to12" with "4to9" at
                    // 6×. Its four-number spots are "5_8_4_7" and "8_11_7_10". Its wide names are
                    // written in a different order from result 1, which does not change the OR
                    // test.
                    case 7:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "7")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "4_7"
                            || grandparentname == "7_10"
                            || grandparentname == "7_8"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to9")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 12 on "7to12" adds 72. The same chip loses when the result
                            // is 6.
                            if (grandparentname == "7to12" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "5_8_4_7" || grandparentname == "8_11_7_10")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 7, chips on "Black", "Even" or "4to6" are recorded here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 8 has four two-number spots and four four-number spots. A chip of the
                    // same size on every one of them adds 4 × 18 + 4 × 9 = 108 times the stake.
                    // Its wide spots are "1to18", "Even" and "Black", and its row is "2to1Middle".
                    case 8:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "8")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "8_11"
                            || grandparentname == "5_8"
                            || grandparentname == "7_8"
                            || grandparentname == "8_9"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to9")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Two ranges cover 8, "7to12" and "4to9", and each pays 6×.
                            if (grandparentname == "7to12" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "5_8_4_7" || grandparentname == "8_11_7_10" ||
                                grandparentname == "6_9_5_8" || grandparentname == "9_12_8_11"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 8, chips on "Red", "ODD" or "2to1Up" end here.
                            LossGOBJ.Add(bteted);
                        }


                        break;


                    // Result 9 pays "9", "6_9", "9_12" and "8_9", "7to9", "7to12" and "4to9", and
                    // "6_9_5_8" and "9_12_8_11". It also pays the wide spots "1to18", "ODD" and
                    // "Red", and "1st12" or "2to1Up".
                    case 9:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "9")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "6_9"
                            || grandparentname == "9_12"
                            || grandparentname == "8_9"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to9")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to12" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: a stake of 4 on "9_12_8_11" adds 36.
                            if (grandparentname == "6_9_5_8" || grandparentname == "9_12_8_11")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 9, chips on "Even", "Black" or "10to12" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 10 begins the "10to12" three-number spot and the "10to15" six-number
                    // range, alongside "7to12". Its wide spots are "1to18", "Even" and "Black",
                    // with "1st12" and "2to1Down" at 3×.
                    case 10:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "10")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "7_10"
                            || grandparentname == "10_13"
                            || grandparentname == "10_11"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "10to12")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to12" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Its two four-number spots are "8_11_7_10" and "11_14_10_13". 10 on
                            // each adds 180 together.
                            if (grandparentname == "8_11_7_10" || grandparentname == "11_14_10_13")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 10, chips on "7to9" or "ODD" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 11 has four two-number spots and four four-number spots. In this
                    // method its wide group is "1to18", "ODD" and "Black", so a chip on "Red" is
                    // lost for 11 while one on "Black" pays 2×.
                    case 11:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "11")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "8_11"
                            || grandparentname == "11_14"
                            || grandparentname == "10_11"
                            || grandparentname == "11_12"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "10to12")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to12" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: chips of 2 on each of the four spots add 4 × 2 × 9 = 72.
                            if (grandparentname == "12_15_11_14" || grandparentname == "9_12_8_11" ||
                                grandparentname == "8_11_7_10" || grandparentname == "11_14_10_13"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 11, "Red" and "Even" chips fall through to this line.
                            LossGOBJ.Add(bteted);
                        }
                        break;


                    // Result 12 closes the run paid by "1st12", which still pays 3× here, and its
                    // row is "2to1Up". In this method its wide spots are "1to18", "Even" and
                    // "Red".
                    case 12:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "12")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "9_12"
                            || grandparentname == "12_15"
                            || grandparentname == "11_12"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "10to12")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "10to15" adds 60, as it does for every result from 10
                            // to 15.
                            if (grandparentname == "7to12" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "9_12_8_11" || grandparentname == "12_15_11_14")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 12, chips on "Black" or "ODD" are recorded as lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 13 is the first to list "2nd12" instead of "1st12" in the 3× group,
                    // so a "1st12" chip is lost from here to 36. Result 13 pays "13to15" at 12×
                    // and "13to18" and "10to15" at 6×. Its wide spots are "1to18", "ODD" and
                    // "Black".
                    case 13:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "13")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "10_13"
                            || grandparentname == "13_16"
                            || grandparentname == "13_14"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to15")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 6 on "14_17_13_16" adds 54.
                            if (grandparentname == "14_17_13_16" || grandparentname == "11_14_10_13")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 13, a chip on "1st12" or "10to12" is lost here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 14 pays "14" at 36× and the four two-number spots "11_14", "14_17",
                    // "13_14" and "14_15" at 18×. It pays "13to15" at 12×, "13to18" and "10to15"
                    // at 6×, and four four-number spots at 9×. It also pays "1to18", "Even" and
                    // "Red" at 2×, and "2nd12" or "2to1Middle" at 3×.
                    case 14:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "14")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "11_14"
                            || grandparentname == "14_17"
                            || grandparentname == "13_14"
                            || grandparentname == "14_15"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to15")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 3 on each of the four four-number spots adds 4 × 3 × 9 =
                            // 108.
                            if (grandparentname == "15_18_14_17" || grandparentname == "12_15_11_14" ||
                                grandparentname == "11_14_10_13" || grandparentname == "14_17_13_16"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 14, chips on "ODD", "Black" or "19to36" reach this line.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 15 pays "15", "12_15", "15_18" and "14_15", "13to15", "13to18" and
                    // "10to15", and "12_15_11_14" and "15_18_14_17". It also pays the wide spots
                    // "1to18", "ODD" and "Black", and "2nd12" or "2to1Up".
                    case 15:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "15")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "12_15"
                            || grandparentname == "15_18"
                            || grandparentname == "14_15"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to15")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 30 on "13to18" adds 180.
                            if (grandparentname == "13to18" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "12_15_11_14" || grandparentname == "15_18_14_17")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Nothing is tested after the seven groups, so any spot name not
                            // written in them, even one that differs only in spacing, is a loss.
                            LossGOBJ.Add(bteted);
                        }


                        break;


                    // Result 16 is settled like its neighbours but logs more. It pays "16",
                    // "13_16", "16_19" and "16_17", "16to18", "13to18" and "16to21", and
                    // "17_20_16_19" and "14_17_13_16". It also pays "1to18", "Even" and "Red", and
                    // "2nd12" or "2to1Down".
                    case 16:
                        // Logged once when the result is 16, before any chip is examined.
                        Debug.Log("case 16 calling");
                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;
                            // Logs every chip's spot name for this result, one line per entry in
                            // Addedlist. This shows the exact parent name when a chip is
                            // unexpectedly counted as lost.
                            Debug.Log("case 16 calling" + grandparentname);

                            if (grandparentname == "16")
                            {
                                // Logged only for chips on the exact number, just before the 36×
                                // payout. 10 on "16" adds 360.
                                Debug.Log("case 16 calling parent true");
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "13_16"
                            || grandparentname == "16_19"
                            || grandparentname == "16_17"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "16to18")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "17_20_16_19" || grandparentname == "14_17_13_16")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // For result 16, chips on "ODD", "Black" or "2to1Middle" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 17 lies in four two-number spots ("14_17", "17_20", "17_18", "16_17")
                    // and four four-number spots. Its wide spots are "1to18", "ODD" and "Black",
                    // its dozen is "2nd12" and its row is "2to1Middle".
                    case 17:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "17")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "14_17"
                            || grandparentname == "17_20"
                            || grandparentname == "17_18"
                            || grandparentname == "16_17"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "16to18")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 5 on "16to21" adds 30. The same chip also wins for 16, 18,
                            // 19, 20 and 21.
                            if (grandparentname == "13to18" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "18_21_17_20" || grandparentname == "15_18_14_17" ||
                                grandparentname == "14_17_13_16" || grandparentname == "17_20_16_19"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 17, chips on "Red" or "Even" fall through to this line.
                            LossGOBJ.Add(bteted);
                        }
                        break;


                    // Result 18 is the highest number whose half spot is "1to18". It pays "18",
                    // "15_18", "18_21" and "17_18", "16to18", "13to18" and "16to21", and
                    // "15_18_14_17" and "18_21_17_20". It also pays "1to18", "Even" and "Red", and
                    // "2nd12" or "2to1Up".
                    case 18:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "18")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "15_18"
                            || grandparentname == "18_21"
                            || grandparentname == "17_18"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "16to18")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "15_18_14_17" || grandparentname == "18_21_17_20")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // Example: 40 on "1to18" adds 80, which is the stake back plus 40.
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 18, a chip on "19to36" or "ODD" is lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // From result 19 on, the half spot paid at 2× is "19to36" and "1to18" is no
                    // longer listed, so a "1to18" chip is lost for 19 to 36. Result 19 also pays
                    // "19to21" at 12×, "19to24" and "16to21" at 6×, and "2nd12" or "2to1Down" at
                    // 3×.
                    case 19:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "19")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "16_19"
                            || grandparentname == "19_22"
                            || grandparentname == "19_20"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to21")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Its four-number spots are "20_23_19_22" and "17_20_16_19". 7 on the
                            // first adds 63.
                            if (grandparentname == "20_23_19_22" || grandparentname == "17_20_16_19")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 19, chips on "1to18", "Black" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 20 pays "20" at 36×, four two-number spots ("17_20", "20_23",
                    // "19_20", "20_21") at 18× and "19to21" at 12×. It pays "19to24" and "16to21"
                    // at 6× and four four-number spots at 9×. It also pays "19to36", "Even" and
                    // "Black" at 2×, and "2nd12" or "2to1Middle" at 3×.
                    case 20:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "20")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "17_20"
                            || grandparentname == "20_23"
                            || grandparentname == "19_20"
                            || grandparentname == "20_21"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to21")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Chips of 10 on all four of these spots add 360, the same as a single
                            // 10 chip on "20".
                            if (grandparentname == "17_20_16_19" || grandparentname == "20_23_19_22" ||
                                grandparentname == "21_24_20_23" || grandparentname == "18_21_17_20"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 20, a chip on "Red" or "ODD" is lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 21 pays "21"; "18_21", "21_24" and "20_21"; "19to21"; "19to24" and
                    // "16to21"; and "18_21_17_20" and "21_24_20_23". It also pays the wide spots
                    // "19to36", "ODD" and "Red", and "2nd12" or "2to1Up".
                    case 21:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "21")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "18_21"
                            || grandparentname == "21_24"
                            || grandparentname == "20_21"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 9 on "19to21" adds 108.
                            if (grandparentname == "19to21")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "18_21_17_20" || grandparentname == "21_24_20_23")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 21, chips on "Black" or "2to1Down" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 22 begins the "22to24" three-number spot and the "22to27" range,
                    // alongside "19to24". Its wide spots are "19to36", "Even" and "Black", and its
                    // row is "2to1Down".
                    case 22:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "22")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19_22"
                            || grandparentname == "22_25"
                            || grandparentname == "22_23"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "22to24")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // The four-number spots for 22 are "20_23_19_22" and "23_26_22_25". 11
                            // on either adds 99.
                            if (grandparentname == "20_23_19_22" || grandparentname == "23_26_22_25")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 22, chips on "19to21" or "Red" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 23 lies in four two-number spots and four four-number spots, so many
                    // chips can win at once. Its wide spots are "19to36", "ODD" and "Red", its
                    // dozen is "2nd12" and its row is "2to1Middle".
                    case 23:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "23")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "20_23"
                            || grandparentname == "23_26"
                            || grandparentname == "23_24"
                            || grandparentname == "22_23"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "22to24")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example round: 10 on "23", 10 on "23_26" and 10 on "24_27_23_26" add
                            // 360 + 180 + 90 = 630.
                            if (grandparentname == "20_23_19_22" || grandparentname == "23_26_22_25" ||
                                grandparentname == "21_24_20_23" || grandparentname == "24_27_23_26"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 23, "Even" and "Black" chips are recorded as lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 24 is the last result paid by "2nd12". It also pays "24", "21_24",
                    // "24_27" and "23_24", "22to24", "19to24" and "22to27", and "21_24_20_23" and
                    // "24_27_23_26". Finally it pays "19to36", "Even" and "Black", and "2to1Up".
                    case 24:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "24")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "21_24"
                            || grandparentname == "24_27"
                            || grandparentname == "23_24"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "22to24")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "19to24" adds 60 for any result from 19 to 24.
                            if (grandparentname == "19to24" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "21_24_20_23" || grandparentname == "24_27_23_26")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 24, chips on "Red", "ODD" or "25to27" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 25 pays "25", "22_25", "25_28" and "25_26", "25to27", "25to30" and
                    // "22to27", and "26_29_25_28" and "23_26_22_25". It also pays "19to36", "ODD"
                    // and "Red", and "3rd12" or "2to1Down".
                    case 25:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "25")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "22_25"
                            || grandparentname == "25_28"
                            || grandparentname == "25_26"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to27")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "26_29_25_28" || grandparentname == "23_26_22_25")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // Example: 10 on "3rd12" and 10 on "2to1Down" each add 30, 60 in all.
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 25, chips on "2nd12" or "Black" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 26 lies in four two-number spots and four four-number spots. Its wide
                    // spots are "19to36", "Even" and "Black", and its row is "2to1Middle".
                    case 26:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "26")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "23_26"
                            || grandparentname == "26_29"
                            || grandparentname == "25_26"
                            || grandparentname == "26_27"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to27")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 2 on "27_30_26_29" adds 18.
                            if (grandparentname == "26_29_25_28" || grandparentname == "27_30_26_29" ||
                                grandparentname == "23_26_22_25" || grandparentname == "24_27_23_26"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 26, chips on "Red" or "ODD" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 27 pays "27", "24_27", "27_30" and "26_27", "25to27", "25to30" and
                    // "22to27", and "24_27_23_26" and "27_30_26_29". It also pays "19to36", "ODD"
                    // and "Red", and "3rd12" or "2to1Up".
                    case 27:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "27")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "24_27"
                            || grandparentname == "27_30"
                            || grandparentname == "26_27"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to27")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "22to27" adds 60. 27 is the highest result that lists
                            // this range.
                            if (grandparentname == "25to30" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "24_27_23_26" || grandparentname == "27_30_26_29")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 27, chips on "Black", "Even" or "28to30" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 28 begins "28to30" and "28to33", alongside "25to30". Its wide spots
                    // are "19to36", "Even" and "Black", and its row is "2to1Down".
                    case 28:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "28")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "25_28"
                            || grandparentname == "28_31"
                            || grandparentname == "28_29"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "28to30")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Four-number spots for 28 are "26_29_25_28" and "29_32_28_31". 12 on
                            // either adds 108.
                            if (grandparentname == "26_29_25_28" || grandparentname == "29_32_28_31")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 28, chips on "25to27" or "Red" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 29 lies in four two-number spots and four four-number spots. Its wide
                    // group is "19to36", "ODD" and "Black", and its row is "2to1Middle".
                    case 29:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "29")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "26_29"
                            || grandparentname == "29_32"
                            || grandparentname == "28_29"
                            || grandparentname == "29_30"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "28to30")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Chips of 1 on all four of these spots add 36, the same as 1 on "29".
                            if (grandparentname == "30_33_29_32" || grandparentname == "27_30_26_29" ||
                                grandparentname == "26_29_25_28" || grandparentname == "29_32_28_31"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 29, chips on "Red" or "Even" fall through to this line.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 30 pays "30", "29_30", "27_30" and "30_33", "28to30", "25to30" and
                    // "28to33", and "27_30_26_29" and "30_33_29_32". It also pays "19to36", "Even"
                    // and "Red", and "3rd12" or "2to1Up".
                    case 30:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "30")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "29_30"
                            || grandparentname == "27_30"
                            || grandparentname == "30_33"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "28to30")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 15 on "25to30" adds 90.
                            if (grandparentname == "25to30" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "27_30_26_29" || grandparentname == "30_33_29_32")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 30, chips on "ODD", "Black" or "31to33" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 31 begins "31to33" and "31to36", alongside "28to33". Its wide spots
                    // are "19to36", "ODD" and "Black", and its row is "2to1Down".
                    case 31:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "31")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "28_31"
                            || grandparentname == "31_34"
                            || grandparentname == "31_32"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to33")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Four-number spots for 31 are "32_35_31_34" and "29_32_28_31". 5 on
                            // either adds 45.
                            if (grandparentname == "32_35_31_34" || grandparentname == "29_32_28_31")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 31, chips on "Red", "Even" or "28to30" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 32 lies in four two-number spots ("31_32", "32_33", "29_32", "32_35")
                    // and four four-number spots. Its wide spots are "19to36", "Even" and "Red",
                    // and its row is "2to1Middle".
                    case 32:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "32")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "31_32"
                            || grandparentname == "32_33"
                            || grandparentname == "29_32"
                            || grandparentname == "32_35"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to33")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "33_36_32_35" adds 90. The same chip also wins for
                            // 33, 35 and 36.
                            if (grandparentname == "32_35_31_34" || grandparentname == "33_36_32_35" ||
                                grandparentname == "30_33_29_32" || grandparentname == "29_32_28_31"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 32, "ODD" and "Black" chips are recorded as lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 33 pays "33", "30_33", "33_36" and "32_33", "31to33", "31to36" and
                    // "28to33", and "30_33_29_32" and "33_36_32_35". It also pays "19to36", "ODD"
                    // and "Black", and "3rd12" or "2to1Up".
                    case 33:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "33")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "30_33"
                            || grandparentname == "33_36"
                            || grandparentname == "32_33"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to33")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "28to33" adds 60. 33 is the highest result that lists
                            // this range.
                            if (grandparentname == "31to36" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "30_33_29_32" || grandparentname == "33_36_32_35")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 33, chips on "Red", "Even" or "34to36" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 34 has fewer listed spots than its neighbours: two two-number spots
                    // ("31_34", "34_35"), one range of each size ("34to36" at 12× and "31to36" at
                    // 6×) and one four-number spot, "32_35_31_34".
                    case 34:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "34")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "31_34"
                            || grandparentname == "34_35"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "34to36")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Only one four-number spot is listed for 34, so a chip on
                            // "33_36_32_35" is lost for this result.
                            if (grandparentname == "32_35_31_34")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 34, chips on "ODD", "Black" or "28to33" end here.
                            LossGOBJ.Add(bteted);
                        }


                        break;


                    // Result 35 pays "35", "32_35", "34_35" and "35_36", "34to36", "31to36", and
                    // "32_35_31_34" and "33_36_32_35". It also pays "19to36", "ODD" and "Black",
                    // and "3rd12" or "2to1Middle".
                    case 35:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "35")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "32_35"
                            || grandparentname == "34_35"
                            || grandparentname == "35_36"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "34to36")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on each of the two four-number spots adds 180.
                            if (grandparentname == "32_35_31_34" || grandparentname == "33_36_32_35")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 35, chips on "Red" or "Even" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 36 is the last case. It pays "36", "33_36" and "35_36", "34to36",
                    // "31to36", and the single four-number spot "33_36_32_35". It also pays
                    // "19to36", "Even" and "Red", and "3rd12" or "2to1Up".
                    case 36:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "36")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "33_36"
                            || grandparentname == "35_36"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "34to36")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "33_36_32_35" adds 90.
                            if (grandparentname == "33_36_32_35")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 36, chips on "ODD", "Black" or "2to1Down" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;
                }
            }

            // Net result of the round: the stored stake total minus everything paid out. Example:
            // 30 staked across three chips where only a 10 chip on a winning colour pays 20 gives
            // 30 − 20 = 10, shown below as a loss of 10. A missing key reads as 0, which makes
            // this negative whenever anything won.
            int remainingbetamt = PlayerPrefs.GetInt("totalbetamount") - totaladdeded;

            // Only a strictly positive shortfall shows the loss label. An exact break-even shows
            // nothing, and a net gain is handled by the next block instead.
            if (remainingbetamt > 0)
            {
                // The label is parented under the loss spawn point so it starts there, then moves
                // in world space toward the loss target.
                var g1 = Instantiate(LossPrefab, TableScreenManager.instance.losscoinGenrateTarget.transform);
                // Shows the shortfall with a leading minus sign and a trailing currency symbol,
                // for example "-10₹".
                g1.transform.Find("Text").GetComponent<Text>().text = "-" + remainingbetamt + "₹";
                // DOMove is the DOTween shortcut that moves the transform to a world position,
                // here over 1 second.
                g1.transform.DOMove(TableScreenManager.instance.CoinLoseMoveTarget.transform.position, 1f);
                // The 2-second delay outlives the 1-second move, so the label stays at the target
                // for about a second before it is removed.
                Destroy(g1, 2f);
            }

            // Reads totalbetamount again instead of reusing the difference. The stored value has
            // not changed between the two reads, so this is the same as remainingbetamt < 0.
            // Example: 10 staked on "7" alone pays 360, and 360 > 10.
            if (totaladdeded > PlayerPrefs.GetInt("totalbetamount"))
            {
                // Net gain shown to the player: 360 − 10 = 350 for the example above, displayed as
                // "+350₹".
                int remainwinamt = totaladdeded - PlayerPrefs.GetInt("totalbetamount");

                var g1 = Instantiate(LossPrefab, TableScreenManager.instance.losscoinGenrateTarget.transform);
                // Reuses the loss prefab and recolours it. GetComponentInChildren returns the
                // first Image on the prefab root or its children, so that Image is the one that
                // turns green.
                g1.GetComponentInChildren<Image>().color = Color.green;
                g1.transform.Find("Text").GetComponent<Text>().text = "+" + remainwinamt + "₹";
                // Moves toward the win target instead of the loss target. Apart from the colour
                // and the sign, this is the only difference from the loss label.
                g1.transform.DOMove(TableScreenManager.instance.WinCoinTarget.transform.position, 1f);
                Destroy(g1, 2f);
            }

            // In game_mode 1 the full payout, not the net gain, is added to the stored silver
            // coins. Nothing here subtracts the stake, so the stored balance changes by exactly
            // totaladdeded.
            if (PlayerPrefs.GetInt("game_mode") == 1)
                PlayerPrefs.SetInt("silvercoin", PlayerPrefs.GetInt("silvercoin") + totaladdeded);

            // CoinWindows[0] must exist and have a child named "Text".
            var txtasset = TableScreenManager.instance.CoinWindows[0].transform.Find("Text").GetComponent<Text>();
            // Refreshed in every game mode. It shows silvercoin, or 5000 when that key has never
            // been written.
            txtasset.text = PlayerPrefs.GetInt("silvercoin", 5000).ToString();

            // The scratch lists are emptied on every call, so the next settlement starts without
            // the previous round's chips.
            WinGOBJ.Clear();
            LossGOBJ.Clear();
            // The chip and amount lists are cleared together so they stay index-aligned for the
            // next round. Clearing only one of them would pair new chips with old amounts.
            MakeBet.instance.Addedlist.Clear();
            MakeBet.instance.amountlist.Clear();
            // Destroys each chip object placed on the table. Unity defers Destroy to the end of
            // the frame, so the loop can keep indexing the list while it still holds the
            // references.
            for (int i = 0; i < MakeBet.instance.coinInOther.Count; i++)
            {
                Destroy(MakeBet.instance.coinInOther[i]);
            }
            // The references are dropped only after every chip has been handed to Destroy above.
            MakeBet.instance.coinInOther.Clear();

            // game_mode 2 credits DataManager's in-memory balance instead of PlayerPrefs, and
            // reports the payout over the socket.
            if (PlayerPrefs.GetInt("game_mode") == 2)
            {
                // Adds the gross payout, as the silver-coin branch does. A round with no winning
                // chip adds and sends 0.
                DataManager.Instance.amount += totaladdeded;
                MakeBet.instance.coinTxt.text = DataManager.Instance.amount.ToString();
                // The message carries three keys, winAmount, userId and roomId, under the event
                // name "winAmount".
                JSONObject jsonObject = new JSONObject();
                jsonObject.AddField("winAmount", totaladdeded);
                Debug.Log("room Id Winner = " + DataManager.Instance.roomId);
                jsonObject.AddField("userId", DataManager.Instance.userId);
                jsonObject.AddField("roomId", DataManager.Instance.roomId);
                // Sent after the local balance and coin text are updated, so the new amount is
                // already shown when the message goes out. The third argument is an empty string.
                tp.TestSocketIO.Instance.SendData("winAmount", jsonObject, "");
            }

            // Reset last, because both label branches above read this key. Resetting it earlier
            // would make every round with any payout look like a pure gain.
            PlayerPrefs.SetInt("totalbetamount", 0);
            // Reads back the key just written, so the displayed total becomes "0".
            TableScreenManager.instance.TotalBetAmtTxt.text = PlayerPrefs.GetInt("totalbetamount").ToString();

        }

        /// <summary>
        /// Settles the round the same way as WinCheck but with lower payouts for the three
        /// narrowest bet types. For results 1 to 12 it also matches a few extra spot names in the
        /// 2× group. The preconditions, labels, crediting, clearing and socket message are the same
        /// as in WinCheck.
        /// </summary>
        public void winnumber_12()
        {
            // These three locals hide the class constants of the same names for the whole method.
            // forsixjoin, forfourjoin, forlowprofit_1to18 and for1st12_2to1 are not redeclared and
            // still read 6, 9, 2 and 3. A 10 stake therefore pays 110 on the exact number, 90 on a
            // four-number spot and 60 on a six-number range.
            int forsingleno = 11;
            // Two-number spots pay 5× here, so a 10 stake returns 50.
            int fortwojoin = 5;
            // Three-number spots pay 3× here, the same factor as the dozens and rows, so a 10
            // stake returns 30.
            int forthreejoin = 3;

            // Read the same way as in WinCheck. A missing key settles as result 0.
            int currentno = PlayerPrefs.GetInt("casinoNo", 0);
            int totalbetcount = MakeBet.instance.Addedlist.Count;
            Debug.Log(" win no checkk = " + currentno);

            // Starts at 0, so a round with no winning chip credits nothing and shows the whole
            // stake as lost.
            int totaladdeded = 0;
            // Result 37 checks the same six spot names as WinCheck, paid at 11, 5 and 3.
            if (currentno == 37)
            {
                // Walks chips and stakes by shared index, so amountlist must be at least as long
                // as Addedlist.
                for (int i = 0; i < totalbetcount; i++)
                {

                    var bteted = MakeBet.instance.Addedlist[i];
                    var amfbte = MakeBet.instance.amountlist[i];

                    // This is the chip's direct parent name, and it must match one of the strings
                    // below exactly, including case and spaces.
                    var grandparentname = bteted.transform.parent.name;

                    if (grandparentname == "00")
                    {
                        // Example: 50 on "00" adds 50 × 11 = 550 here, against 1800 in WinCheck.
                        int winamt = amfbte * forsingleno;
                        totaladdeded = totaladdeded + winamt;
                        WinGOBJ.Add(bteted);
                        continue;
                    }
                    if (grandparentname == "00_2"
                    || grandparentname == "00_3"
                    || grandparentname == "0_00"
                    )
                    {
                        // Example: 50 on "00_3" adds 250.
                        int winamt = amfbte * fortwojoin;
                        totaladdeded = totaladdeded + winamt;
                        WinGOBJ.Add(bteted);
                        continue;
                    }

                    if (grandparentname == "00_2_3" ||
                        grandparentname == "00_2_0"
                        )
                    {
                        // Example: 50 on "00_2_0" adds 150.
                        int winamt = amfbte * forthreejoin;
                        totaladdeded = totaladdeded + winamt;
                        WinGOBJ.Add(bteted);
                        continue;
                    }

                    // No group matched, so the chip is recorded as lost.
                    LossGOBJ.Add(bteted);
                }

            }


            else
            {

                // Same 0–36 layout as WinCheck, again with no default branch. The differences are
                // the factors above and the 2× spot names for results 1 to 12.
                switch (currentno)
                {
                    // For result 0, "0" pays 11×, "0_2", "0_00" and "1_0" pay 5×, and "0_2_1" pays
                    // 3×. Every other spot is lost.
                    case 0:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            // Example: 20 on "0" adds 220.
                            if (grandparentname == "0")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "0_2"
                            || grandparentname == "0_00"
                            || grandparentname == "1_0"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "0_2_1")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 0, chips on wide or dozen spots end here, as in WinCheck.
                            LossGOBJ.Add(bteted);
                        }
                        break;


                    // Result 1 pays "1" at 11×, three two-number spots at 5×, "0_2_1" and "1to3"
                    // at 3×, "1to6" at the class factor 6× and "2_5_1_4" at 9×. The 2× group lists
                    // "1 to 6", with spaces, in place of "1to18".
                    case 1:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "1")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1_0"
                            || grandparentname == "1_2"
                            || grandparentname == "1_4"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "0_2_1" ||
                                grandparentname == "1to3"
                                )
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "1to6" adds 60, while 10 on "1" adds 110.
                            if (grandparentname == "1to6")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "2_5_1_4")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Only a chip whose parent is named exactly "1 to 6" matches here at
                            // 2×. A "1to6" chip has already been paid 6× above, and a "1to18" chip
                            // matches no group for this result.
                            if (grandparentname == "1 to 6"
                            || grandparentname == "Red"
                            || grandparentname == "ODD"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 1, a "1to18" chip reaches this line together with "Black"
                            // and "Even" chips.
                            LossGOBJ.Add(bteted);
                        }
                        break;


                    // Result 2 pays "2" at 11×, five two-number spots at 5× and four three-number
                    // spots at 3×. It also pays "1to6", two four-number spots, the 2× group "1 to
                    // 6", "Black" and "Even", and "1st12" or "2to1Middle".
                    case 2:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "2")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2_5"
                            || grandparentname == "1_2"
                            || grandparentname == "2_3"
                            || grandparentname == "0_2"
                            || grandparentname == "00_2"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "0_2_1" || grandparentname == "1to3"
                                || grandparentname == "00_2_3" || grandparentname == "00_2_0"
                                )
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "1to6")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "3_6_2_5" adds 90, more than the 50 added by 10 on
                            // "2_5".
                            if (grandparentname == "2_5_1_4"
                                 || grandparentname == "3_6_2_5"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // The spaced name "1 to 6" is the only half-style entry in this 2×
                            // group.
                            if (grandparentname == "1 to 6"
                            || grandparentname == "Black"
                            || grandparentname == "Even"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 2, "Red", "ODD" and "1to18" chips are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 3 pays "3" at 11×, "3_6", "00_3" and "2_3" at 5×, "1to3" and "00_2_3"
                    // at 3×, "1to6" at 6× and "3_6_2_5" at 9×. It also pays "1 to 6", "Red" and
                    // "ODD" at 2×, and "1st12" or "2to1Up" at 3×.
                    case 3:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "3")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3_6"
                            || grandparentname == "00_3"
                            || grandparentname == "2_3"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 25 on "00_2_3" adds 75 here, against 300 in WinCheck.
                            if (grandparentname == "1to3" || grandparentname == "00_2_3")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "1to6")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "3_6_2_5")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1 to 6"
                            || grandparentname == "Red"
                            || grandparentname == "ODD"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 3, chips on "Black", "Even" or "1to18" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 4 adds "4 to 9" to the 2× group beside "1 to 6", "Black" and "Even".
                    // The unspaced "4to9" is tested earlier in the six-number group, so a chip on
                    // "4to9" pays 6× and one on "4 to 9" pays 2×.
                    case 4:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "4")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1_4"
                            || grandparentname == "4_7"
                            || grandparentname == "4_5"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "4to6")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "4to9" adds 60.
                            if (grandparentname == "1to6" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "5_8_4_7" adds 90.
                            if (grandparentname == "2_5_1_4" || grandparentname == "5_8_4_7")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // Example: 10 on "4 to 9" adds 20.
                            if (grandparentname == "1 to 6"
                            || grandparentname == "Black"
                            || grandparentname == "Even"
                            || grandparentname == "4 to 9"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 4, chips on "Red", "ODD" or "1to18" are lost.
                            LossGOBJ.Add(bteted);
                        }


                        break;


                    // Result 5 pays four two-number spots at 5×, "4to6" at 3×, "1to6" and "4to9"
                    // at 6×, and four four-number spots at 9×. It also pays "1 to 6", "Red", "ODD"
                    // and "4 to 9" at 2×, and "1st12" or "2to1Middle".
                    case 5:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "5")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2_5"
                            || grandparentname == "5_8"
                            || grandparentname == "4_5"
                            || grandparentname == "5_6"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "4to6")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "1to6" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // With the class factor 9 still in force, 10 on each of these four
                            // spots adds 360, more than the 110 paid for 10 on "5".
                            if (grandparentname == "3_6_2_5" || grandparentname == "5_8_4_7" ||
                              grandparentname == "6_9_5_8" || grandparentname == "2_5_1_4"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1 to 6"
                            || grandparentname == "Red"
                            || grandparentname == "ODD"
                            || grandparentname == "4 to 9"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 5, "Black", "Even" and "1to18" chips fall through here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 6: "6" pays 11×; "3_6", "6_9" and "5_6" pay 5×; "4to6" pays 3×;
                    // "1to6" and "4to9" pay 6×; "3_6_2_5" and "6_9_5_8" pay 9×. Then "1 to 6",
                    // "Black", "Even" and "4 to 9" pay 2×, and "1st12" or "2to1Up" pay 3×.
                    case 6:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "6")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3_6"
                            || grandparentname == "6_9"
                            || grandparentname == "5_6"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "4to6")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "1to6" and 10 on "4to9" add 120 together, as in
                            // WinCheck, because the six-number factor is not redeclared.
                            if (grandparentname == "1to6" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "3_6_2_5" || grandparentname == "6_9_5_8")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1 to 6"
                            || grandparentname == "Black"
                            || grandparentname == "Even"
                            || grandparentname == "4 to 9"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 6, chips on "Red", "ODD" or "1to18" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // For result 7 the 2× group lists "4 to 9", "ODD" and "Red" and has no half
                    // spot, so a "1to18" chip is lost for 7 in this method. The other groups hold
                    // the same names as WinCheck's case 7, paid at 11, 5, 3, 6, 9 and 3.
                    case 7:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "7")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "4_7"
                            || grandparentname == "7_10"
                            || grandparentname == "7_8"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 20 on "7to9" adds 60.
                            if (grandparentname == "7to9")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to12" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "5_8_4_7" || grandparentname == "8_11_7_10")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "4 to 9"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 7, chips on "1to18", "Black" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 8 brings "1to18" back into the 2× group and adds "4 to 9" beside
                    // "Even" and "Black". Four two-number spots pay 5× and four four-number spots
                    // pay 9×.
                    case 8:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "8")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "8_11"
                            || grandparentname == "5_8"
                            || grandparentname == "7_8"
                            || grandparentname == "8_9"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to9")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to12" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 1 on each of these four spots adds 36, while 1 on "8" adds
                            // 11.
                            if (grandparentname == "5_8_4_7" || grandparentname == "8_11_7_10" ||
                              grandparentname == "6_9_5_8" || grandparentname == "9_12_8_11"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            || grandparentname == "4 to 9"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 8, chips on "Red" or "ODD" are lost.
                            LossGOBJ.Add(bteted);
                        }


                        break;


                    // Result 9 has the largest 2× group: "1to18", "ODD", "Red", "4 to 9" and "9 to
                    // 12". Otherwise "9" pays 11×; "6_9", "9_12" and "8_9" pay 5×; "7to9" pays 3×;
                    // "7to12" and "4to9" pay 6×; "6_9_5_8" and "9_12_8_11" pay 9×; "1st12" or
                    // "2to1Up" pay 3×.
                    case 9:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "9")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "6_9"
                            || grandparentname == "9_12"
                            || grandparentname == "8_9"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to9")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to12" || grandparentname == "4to9")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "6_9_5_8" || grandparentname == "9_12_8_11")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // Five names pay 2× here. 10 on each of "ODD" and "9 to 12" adds 40
                            // together.
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            || grandparentname == "4 to 9"
                            || grandparentname == "9 to 12"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 9, chips on "Black" or "Even" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 10 adds "9 to 12" to the 2× group with "1to18", "Even" and "Black".
                    // It pays "10to12" at 3×, "7to12" and "10to15" at 6×, "8_11_7_10" and
                    // "11_14_10_13" at 9×, and "1st12" or "2to1Down" at 3×.
                    case 10:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "10")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "7_10"
                            || grandparentname == "10_13"
                            || grandparentname == "10_11"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "10to12" adds 30, the same as 10 on "1st12".
                            if (grandparentname == "10to12")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to12" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "8_11_7_10" || grandparentname == "11_14_10_13")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            || grandparentname == "9 to 12"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 10, chips on "Red", "ODD" or "4 to 9" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 11 pays four two-number spots at 5× and four four-number spots at 9×.
                    // Its 2× group is "1to18", "ODD", "Red" and "9 to 12", so a "Black" chip is
                    // lost for 11 in this method.
                    case 11:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "11")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "8_11"
                            || grandparentname == "11_14"
                            || grandparentname == "10_11"
                            || grandparentname == "11_12"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "10to12")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "7to12" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 3 on each of the four spots adds 4 × 3 × 9 = 108.
                            if (grandparentname == "12_15_11_14" || grandparentname == "9_12_8_11" ||
                              grandparentname == "8_11_7_10" || grandparentname == "11_14_10_13"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            || grandparentname == "9 to 12"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 11 here, "Black" and "Even" chips end on this line.
                            LossGOBJ.Add(bteted);
                        }
                        break;


                    // Result 12 has the 2× group "1to18", "Even", "Black" and "9 to 12", so a
                    // "Red" chip is lost. "12" pays 11×; "9_12", "12_15" and "11_12" pay 5×;
                    // "10to12" pays 3×; "7to12" and "10to15" pay 6×; two four-number spots pay 9×;
                    // "1st12" or "2to1Up" pay 3×.
                    case 12:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "12")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "9_12"
                            || grandparentname == "12_15"
                            || grandparentname == "11_12"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "10to12")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "7to12" adds 60.
                            if (grandparentname == "7to12" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "9_12_8_11" || grandparentname == "12_15_11_14")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            || grandparentname == "9 to 12"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1st12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 12 here, "Red" and "ODD" chips are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // From result 13 on, the spot lists in this method are the same as in WinCheck
                    // and only the 11, 5 and 3 factors differ. For 13 the dozen is "2nd12", the
                    // row is "2to1Down", and the 2× group is "1to18", "ODD" and "Black".
                    case 13:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "13")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "10_13"
                            || grandparentname == "13_16"
                            || grandparentname == "13_14"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "13to15" adds 30.
                            if (grandparentname == "13to15")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "14_17_13_16" || grandparentname == "11_14_10_13")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 13, chips on "1st12" or "Red" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 14: "14" pays 11×; "11_14", "14_17", "13_14" and "14_15" pay 5×;
                    // "13to15" pays 3×; "13to18" and "10to15" pay 6×; four four-number spots pay
                    // 9×. "1to18", "Even" and "Red" pay 2×, and "2nd12" or "2to1Middle" pay 3×.
                    case 14:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "14")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "11_14"
                            || grandparentname == "14_17"
                            || grandparentname == "13_14"
                            || grandparentname == "14_15"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to15")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Here a four-number spot pays more than a two-number one: 10 on
                            // "14_17_13_16" adds 90, while 10 on "14_17" adds 50.
                            if (grandparentname == "15_18_14_17" || grandparentname == "12_15_11_14" ||
                              grandparentname == "11_14_10_13" || grandparentname == "14_17_13_16"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 14, chips on "ODD" or "Black" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 15: "15" pays 11×; "12_15", "15_18" and "14_15" pay 5×; "13to15" pays
                    // 3×; "13to18" and "10to15" pay 6×; "12_15_11_14" and "15_18_14_17" pay 9×.
                    // "1to18", "ODD" and "Black" pay 2×, and "2nd12" or "2to1Up" pay 3×.
                    case 15:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "15")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "12_15"
                            || grandparentname == "15_18"
                            || grandparentname == "14_15"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to15")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 30 on "13to18" adds 180, unchanged from WinCheck.
                            if (grandparentname == "13to18" || grandparentname == "10to15")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "12_15_11_14" || grandparentname == "15_18_14_17")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // For result 15, chips on "Even" or "Red" end here.
                            LossGOBJ.Add(bteted);
                        }


                        break;

                    // Result 16 keeps the same three log lines as WinCheck. 10 on "16" adds 110,
                    // and 10 on "16to18" adds 30.
                    case 16:
                        // Logged once per settlement with result 16.
                        Debug.Log("case 16 calling");
                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;
                            // One log line per chip with its spot name, written before the groups
                            // are tested.
                            Debug.Log("case 16 calling" + grandparentname);

                            if (grandparentname == "16")
                            {
                                // Logged only for a chip on the exact number, before the 11×
                                // payout.
                                Debug.Log("case 16 calling parent true");
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "13_16"
                            || grandparentname == "16_19"
                            || grandparentname == "16_17"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "16to18")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 4 on "17_20_16_19" adds 36.
                            if (grandparentname == "17_20_16_19" || grandparentname == "14_17_13_16")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 16, chips on "ODD" or "Black" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 17 pays four two-number spots at 5× and four four-number spots at 9×.
                    // Its 2× group is "1to18", "ODD" and "Black", with "2nd12" or "2to1Middle" at
                    // 3×.
                    case 17:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "17")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "14_17"
                            || grandparentname == "17_20"
                            || grandparentname == "17_18"
                            || grandparentname == "16_17"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "16to18")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "18_21_17_20" adds 90, while 10 on "17" adds 110.
                            if (grandparentname == "18_21_17_20" || grandparentname == "15_18_14_17" ||
                              grandparentname == "14_17_13_16" || grandparentname == "17_20_16_19"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "1to18"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 17, chips on "Red" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }
                        break;


                    // Result 18: "18" pays 11×; "15_18", "18_21" and "17_18" pay 5×; "16to18" pays
                    // 3×; "13to18" and "16to21" pay 6×; two four-number spots pay 9×. "1to18",
                    // "Even" and "Red" pay 2×, and "2nd12" or "2to1Up" pay 3×.
                    case 18:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "18")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "15_18"
                            || grandparentname == "18_21"
                            || grandparentname == "17_18"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "16to18")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "13to18" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "15_18_14_17" || grandparentname == "18_21_17_20")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // Example: 40 on "1to18" adds 80, the same as in WinCheck, because the
                            // 2× factor is not redeclared.
                            if (grandparentname == "1to18"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 18, chips on "19to36" or "ODD" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 19: "19" pays 11×; "16_19", "19_22" and "19_20" pay 5×; "19to21" pays
                    // 3×; "19to24" and "16to21" pay 6×; "20_23_19_22" and "17_20_16_19" pay 9×.
                    case 19:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "19")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "16_19"
                            || grandparentname == "19_22"
                            || grandparentname == "19_20"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to21")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "20_23_19_22" || grandparentname == "17_20_16_19")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // "1to18" is not in this group. From result 19 on, only "19to36" pays
                            // as a half spot.
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 19, chips on "1to18", "Black" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 20 pays four two-number spots at 5× and four four-number spots at 9×.
                    // Its 2× group is "19to36", "Even" and "Black", and "2nd12" or "2to1Middle"
                    // pay 3×.
                    case 20:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "20")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "17_20"
                            || grandparentname == "20_23"
                            || grandparentname == "19_20"
                            || grandparentname == "20_21"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to21")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Chips of 10 on all four spots add 360 here, while a single 10 chip
                            // on "20" adds 110.
                            if (grandparentname == "17_20_16_19" || grandparentname == "20_23_19_22" ||
                              grandparentname == "21_24_20_23" || grandparentname == "18_21_17_20"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 20, chips on "Red" or "ODD" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 21: "21" pays 11×; "18_21", "21_24" and "20_21" pay 5×; "19to21" pays
                    // 3×; "19to24" and "16to21" pay 6×; two four-number spots pay 9×. "19to36",
                    // "ODD" and "Red" pay 2×, and "2nd12" or "2to1Up" pay 3×.
                    case 21:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "21")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "18_21"
                            || grandparentname == "21_24"
                            || grandparentname == "20_21"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 9 on "19to21" adds 27.
                            if (grandparentname == "19to21")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "16to21")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "18_21_17_20" || grandparentname == "21_24_20_23")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 21, chips on "Black" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 22: "22" pays 11×; "19_22", "22_25" and "22_23" pay 5×; "22to24" pays
                    // 3×; "19to24" and "22to27" pay 6×; "20_23_19_22" and "23_26_22_25" pay 9×.
                    // "19to36", "Even" and "Black" pay 2×, and "2nd12" or "2to1Down" pay 3×.
                    case 22:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "22")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19_22"
                            || grandparentname == "22_25"
                            || grandparentname == "22_23"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "22to24")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 11 on either spot adds 99.
                            if (grandparentname == "20_23_19_22" || grandparentname == "23_26_22_25")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 22, chips on "Red" or "ODD" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 23 pays four two-number spots at 5× and four four-number spots at 9×.
                    // Its 2× group is "19to36", "ODD" and "Red", and "2nd12" or "2to1Middle" pay
                    // 3×.
                    case 23:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "23")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "20_23"
                            || grandparentname == "23_26"
                            || grandparentname == "23_24"
                            || grandparentname == "22_23"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "22to24")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "19to24" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "23", "23_26" and "24_27_23_26" adds 110 + 50 + 90 =
                            // 250 here, against 630 in WinCheck.
                            if (grandparentname == "20_23_19_22" || grandparentname == "23_26_22_25" ||
                              grandparentname == "21_24_20_23" || grandparentname == "24_27_23_26"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 23, chips on "Black" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 24 is the last result paid by "2nd12" in this method as well. "24"
                    // pays 11×; "21_24", "24_27" and "23_24" pay 5×; "22to24" pays 3×; "19to24"
                    // and "22to27" pay 6×; two four-number spots pay 9×.
                    case 24:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "24")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "21_24"
                            || grandparentname == "24_27"
                            || grandparentname == "23_24"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "22to24")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "19to24" adds 60 for any result from 19 to 24.
                            if (grandparentname == "19to24" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "21_24_20_23" || grandparentname == "24_27_23_26")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "2nd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 24, chips on "Red", "ODD" or "3rd12" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 25 switches the dozen to "3rd12". "25" pays 11×; "22_25", "25_28" and
                    // "25_26" pay 5×; "25to27" pays 3×; "25to30" and "22to27" pay 6×; two
                    // four-number spots pay 9×. "19to36", "ODD" and "Red" pay 2×.
                    case 25:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "25")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "22_25"
                            || grandparentname == "25_28"
                            || grandparentname == "25_26"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to27")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "26_29_25_28" || grandparentname == "23_26_22_25")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // Example: 10 on "3rd12" and 10 on "2to1Down" each add 30, 60 in all.
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 25, chips on "2nd12" or "Black" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 26 pays four two-number spots at 5× and four four-number spots at 9×.
                    // Its 2× group is "19to36", "Even" and "Black", and "3rd12" or "2to1Middle"
                    // pay 3×.
                    case 26:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "26")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "23_26"
                            || grandparentname == "26_29"
                            || grandparentname == "25_26"
                            || grandparentname == "26_27"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to27")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 2 on "27_30_26_29" adds 18.
                            if (grandparentname == "26_29_25_28" || grandparentname == "27_30_26_29" ||
                              grandparentname == "23_26_22_25" || grandparentname == "24_27_23_26"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 26, chips on "Red" or "ODD" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 27: "27" pays 11×; "24_27", "27_30" and "26_27" pay 5×; "25to27" pays
                    // 3×; "25to30" and "22to27" pay 6×; two four-number spots pay 9×. "19to36",
                    // "ODD" and "Red" pay 2×, and "3rd12" or "2to1Up" pay 3×.
                    case 27:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "27")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "24_27"
                            || grandparentname == "27_30"
                            || grandparentname == "26_27"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "25to27" adds 30 here, against 120 in WinCheck.
                            if (grandparentname == "25to27")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "22to27")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "24_27_23_26" || grandparentname == "27_30_26_29")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 27, chips on "Black" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 28: "28" pays 11×; "25_28", "28_31" and "28_29" pay 5×; "28to30" pays
                    // 3×; "25to30" and "28to33" pay 6×; "26_29_25_28" and "29_32_28_31" pay 9×.
                    // "19to36", "Even" and "Black" pay 2×, and "3rd12" or "2to1Down" pay 3×.
                    case 28:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "28")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "25_28"
                            || grandparentname == "28_31"
                            || grandparentname == "28_29"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "28to30")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 12 on either spot adds 108.
                            if (grandparentname == "26_29_25_28" || grandparentname == "29_32_28_31")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 28, chips on "Red" or "ODD" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 29 pays four two-number spots at 5× and four four-number spots at 9×.
                    // Its 2× group is "19to36", "ODD" and "Black", and "3rd12" or "2to1Middle" pay
                    // 3×.
                    case 29:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "29")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "26_29"
                            || grandparentname == "29_32"
                            || grandparentname == "28_29"
                            || grandparentname == "29_30"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "28to30")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "25to30" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Chips of 1 on all four spots add 36, while 1 on "29" adds 11.
                            if (grandparentname == "30_33_29_32" || grandparentname == "27_30_26_29" ||
                              grandparentname == "26_29_25_28" || grandparentname == "29_32_28_31"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 29, chips on "Red" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 30: "30" pays 11×; "29_30", "27_30" and "30_33" pay 5×; "28to30" pays
                    // 3×; "25to30" and "28to33" pay 6×; two four-number spots pay 9×. "19to36",
                    // "Even" and "Red" pay 2×, and "3rd12" or "2to1Up" pay 3×.
                    case 30:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "30")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "29_30"
                            || grandparentname == "27_30"
                            || grandparentname == "30_33"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "28to30")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 15 on "25to30" adds 90.
                            if (grandparentname == "25to30" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "27_30_26_29" || grandparentname == "30_33_29_32")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 30, chips on "ODD" or "Black" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 31: "31" pays 11×; "28_31", "31_34" and "31_32" pay 5×; "31to33" pays
                    // 3×; "31to36" and "28to33" pay 6×; "32_35_31_34" and "29_32_28_31" pay 9×.
                    // "19to36", "ODD" and "Black" pay 2×, and "3rd12" or "2to1Down" pay 3×.
                    case 31:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "31")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "28_31"
                            || grandparentname == "31_34"
                            || grandparentname == "31_32"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "31to33" adds 30.
                            if (grandparentname == "31to33")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "32_35_31_34" || grandparentname == "29_32_28_31")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 31, chips on "Red" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 32 pays four two-number spots at 5× and four four-number spots at 9×.
                    // Its 2× group is "19to36", "Even" and "Red", and "3rd12" or "2to1Middle" pay
                    // 3×.
                    case 32:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "32")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "31_32"
                            || grandparentname == "32_33"
                            || grandparentname == "29_32"
                            || grandparentname == "32_35"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to33")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "33_36_32_35" adds 90, and the same chip also wins
                            // for 33, 35 and 36.
                            if (grandparentname == "32_35_31_34" || grandparentname == "33_36_32_35" ||
                              grandparentname == "30_33_29_32" || grandparentname == "29_32_28_31"
                                )
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 32, chips on "ODD" or "Black" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 33: "33" pays 11×; "30_33", "33_36" and "32_33" pay 5×; "31to33" pays
                    // 3×; "31to36" and "28to33" pay 6×; two four-number spots pay 9×. "19to36",
                    // "ODD" and "Black" pay 2×, and "3rd12" or "2to1Up" pay 3×.
                    case 33:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "33")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "30_33"
                            || grandparentname == "33_36"
                            || grandparentname == "32_33"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 20 on "31to33" adds 60.
                            if (grandparentname == "31to33")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36" || grandparentname == "28to33")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "30_33_29_32" || grandparentname == "33_36_32_35")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 33, chips on "Red" or "Even" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 34 lists only two two-number spots ("31_34", "34_35"), one
                    // three-number range, one six-number range and one four-number spot. These pay
                    // 5×, 3×, 6× and 9× respectively.
                    case 34:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "34")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "31_34"
                            || grandparentname == "34_35"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "34to36")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Only "32_35_31_34" is listed for 34, so a chip on "33_36_32_35" is
                            // lost for this result.
                            if (grandparentname == "32_35_31_34")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Down"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 34, chips on "ODD" or "Black" end here.
                            LossGOBJ.Add(bteted);
                        }


                        break;


                    // Result 35: "35" pays 11×; "32_35", "34_35" and "35_36" pay 5×; "34to36" pays
                    // 3×; "31to36" pays 6×; two four-number spots pay 9×. "19to36", "ODD" and
                    // "Black" pay 2×, and "3rd12" or "2to1Middle" pay 3×.
                    case 35:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "35")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "32_35"
                            || grandparentname == "34_35"
                            || grandparentname == "35_36"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "34to36" adds 30.
                            if (grandparentname == "34to36")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "32_35_31_34" || grandparentname == "33_36_32_35")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "ODD"
                            || grandparentname == "Black"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Middle"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 35, chips on "Red" or "Even" are lost.
                            LossGOBJ.Add(bteted);
                        }

                        break;


                    // Result 36, the last case: "36" pays 11×; "33_36" and "35_36" pay 5×;
                    // "34to36" pays 3×; "31to36" pays 6×; "33_36_32_35" pays 9×. "19to36", "Even"
                    // and "Red" pay 2×, and "3rd12" or "2to1Up" pay 3×.
                    case 36:

                        for (int i = 0; i < totalbetcount; i++)
                        {

                            var bteted = MakeBet.instance.Addedlist[i];
                            var amfbte = MakeBet.instance.amountlist[i];

                            var grandparentname = bteted.transform.parent.name;

                            if (grandparentname == "36")
                            {
                                int winamt = amfbte * forsingleno;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "33_36"
                            || grandparentname == "35_36"
                            )
                            {
                                int winamt = amfbte * fortwojoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "34to36")
                            {
                                int winamt = amfbte * forthreejoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            if (grandparentname == "31to36")
                            {
                                int winamt = amfbte * forsixjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }

                            // Example: 10 on "33_36_32_35" adds 90.
                            if (grandparentname == "33_36_32_35")
                            {
                                int winamt = amfbte * forfourjoin;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "19to36"
                            || grandparentname == "Even"
                            || grandparentname == "Red"
                            )
                            {
                                int winamt = amfbte * forlowprofit_1to18;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            if (grandparentname == "3rd12"
                                 || grandparentname == "2to1Up"
                            )
                            {
                                int winamt = amfbte * for1st12_2to1;
                                totaladdeded = totaladdeded + winamt;
                                WinGOBJ.Add(bteted);
                                continue;
                            }
                            // For result 36, chips on "ODD", "Black" or "2to1Down" end here.
                            LossGOBJ.Add(bteted);
                        }

                        break;
                }
            }

            // Computed the same way as in WinCheck, but with the smaller factors. A lone 10 chip
            // on the result returns 110, so with 10 staked the difference is −100 and the gain
            // branch runs.
            int remainingbetamt = PlayerPrefs.GetInt("totalbetamount") - totaladdeded;

            // Only a positive shortfall shows the red "-" label. A round where payouts exactly
            // equal the stake shows neither label.
            if (remainingbetamt > 0)
            {
                // Spawned under the loss spawn point from TableScreenManager.instance.
                var g1 = Instantiate(LossPrefab, TableScreenManager.instance.losscoinGenrateTarget.transform);
                g1.transform.Find("Text").GetComponent<Text>().text = "-" + remainingbetamt + "₹";
                // One-second DOTween move toward the loss target.
                g1.transform.DOMove(TableScreenManager.instance.CoinLoseMoveTarget.transform.position, 1f);

                // Removed after 2 seconds, leaving about a second at rest after the move ends.
                Destroy(g1, 2f);
            }

            // Mirrors the loss test. For the example above, 110 > 10 takes this branch.
            if (totaladdeded > PlayerPrefs.GetInt("totalbetamount"))
            {
                // For the example above this is 110 − 10 = 100, shown as "+100₹".
                int remainwinamt = totaladdeded - PlayerPrefs.GetInt("totalbetamount");

                var g1 = Instantiate(LossPrefab, TableScreenManager.instance.losscoinGenrateTarget.transform);
                // Turns the first Image found on the label green to mark a gain.
                g1.GetComponentInChildren<Image>().color = Color.green;
                g1.transform.Find("Text").GetComponent<Text>().text = "+" + remainwinamt + "₹";
                // Heads to the win target instead of the loss target.
                g1.transform.DOMove(TableScreenManager.instance.WinCoinTarget.transform.position, 1f);
                Destroy(g1, 2f);
            }

            // game_mode 1 adds the gross payout to the stored silver coins. With the smaller
            // factors, 10 on the result adds 110 instead of 360.
            if (PlayerPrefs.GetInt("game_mode") == 1)
                PlayerPrefs.SetInt("silvercoin", PlayerPrefs.GetInt("silvercoin") + totaladdeded);

            // Updates the first coin window's text from silvercoin in every mode, showing 5000 if
            // the key is missing.
            var txtasset = TableScreenManager.instance.CoinWindows[0].transform.Find("Text").GetComponent<Text>();
            txtasset.text = PlayerPrefs.GetInt("silvercoin", 5000).ToString();

            // The win and loss lists are emptied at the end of every settlement.
            WinGOBJ.Clear();
            LossGOBJ.Clear();
            // Both parallel lists are cleared together, keeping chip and stake indices aligned for
            // the next round.
            MakeBet.instance.Addedlist.Clear();
            MakeBet.instance.amountlist.Clear();
            // Hands each placed chip to Destroy. The actual removal happens at the end of the
            // frame, after this loop.
            for (int i = 0; i < MakeBet.instance.coinInOther.Count; i++)
            {
                Destroy(MakeBet.instance.coinInOther[i]);
            }
            // Drops the references only after every chip has been passed to Destroy.
            MakeBet.instance.coinInOther.Clear();

            // game_mode 2 credits DataManager and reports over the socket instead of touching
            // PlayerPrefs coins.
            if (PlayerPrefs.GetInt("game_mode") == 2)
            {
                // Gross payout, 0 when nothing won.
                DataManager.Instance.amount += totaladdeded;
                MakeBet.instance.coinTxt.text = DataManager.Instance.amount.ToString();
                // Same three fields and event name as in WinCheck, so the message format does not
                // depend on which method settled the round.
                JSONObject jsonObject = new JSONObject();
                jsonObject.AddField("winAmount", totaladdeded);
                Debug.Log("room Id Winner = " + DataManager.Instance.roomId);
                jsonObject.AddField("userId", DataManager.Instance.userId);
                jsonObject.AddField("roomId", DataManager.Instance.roomId);
                // Sent after the local balance is updated and displayed.
                tp.TestSocketIO.Instance.SendData("winAmount", jsonObject, "");
            }

            // Cleared last, because both label branches above read this key.
            PlayerPrefs.SetInt("totalbetamount", 0);
            // Displays the value just written, which is always "0".
            TableScreenManager.instance.TotalBetAmtTxt.text = PlayerPrefs.GetInt("totalbetamount").ToString();
        }

        /// <summary>
        /// Starts loading the scene at build index 1 asynchronously and returns at once. The
        /// returned operation is not kept, so nothing here waits for or reacts to completion. Index
        /// 1 must exist in the build settings.
        /// </summary>
        public void ExitWinnerWin()
        {
            SceneManager.LoadSceneAsync(1);
        }


    }
}
