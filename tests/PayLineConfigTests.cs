/*
 * Checks that CPayLineConfig turns its flat flag array into one cell per reel for a pay line.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PayLineConfigTests : EngineTest
    {
        [Fact]
        public void LineCellsTakeTheFirstFlaggedRowOfEachReelCountedFromTheTop()
        {
            var config = new GameObject("PayLines").AddComponent<CPayLineConfig>();
            // Each line owns ReelsCount * SymbolsCount flags, indexed reel + row * 5.
            int perLine = CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount;
            // line 1: reel 0 in row 0, reel 1 in row 1, reel 2 in rows 1 and 2 (row 1 wins), reel 3 none
            config.m_Cells[perLine + 0] = true;
            config.m_Cells[perLine + 1 + 1 * 5] = true;
            config.m_Cells[perLine + 2 + 1 * 5] = true;
            config.m_Cells[perLine + 2 + 2 * 5] = true;
            config.m_Cells[perLine + 4 + 2 * 5] = true;

            Vector2[] cells = config.GetLineCells(1);

            // Rows come back flipped: reel 0's row 0 gives y 2, reel 4's row 2 gives 0, and reel
            // 3, with no flag, gives 0.
            Assert.Equal(new[] { new Vector2(0, 2), new Vector2(1, 1), new Vector2(2, 1), new Vector2(3, 0), new Vector2(4, 0) }, cells);
        }
    }
}
