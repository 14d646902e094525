using System.Collections.Generic;

namespace Ludo2
{
    /// <summary>
    /// The tokens of a player that can move with a dice result
    /// </summary>
    public class MovableTokensData
    {
        public DiceNumber diceNumber;
        public List<TokenScript> movableTokens = new List<TokenScript>();
    }
}
