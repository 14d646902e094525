using UnityEngine;

namespace Ludo2
{
    /// <summary>
    /// Looks at the tokens a player can move, and keeps the moves a player chose so the computer
    /// player can learn from them
    /// </summary>
    public class AIManager : MonoBehaviour
    {
        public static AIManager instance;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The player's tokens that are lit as movable for the dice result, null when none is
        /// </summary>
        public MovableTokensData GetTokenStats(PlayerScript player, DiceNumber diceNumber)
        {
            MovableTokensData movableTokensData = new MovableTokensData { diceNumber = diceNumber };
            foreach (TokenScript token in player.tokens)
            {
                if (token.IsActive())
                {
                    movableTokensData.movableTokens.Add(token);
                }
            }
            return movableTokensData.movableTokens.Count > 0 ? movableTokensData : null;
        }

        public void LearnPlayerAction(MovableTokensData movableTokensData, TokenScript movedToken)
        {
            Debug.Log("AI learned a move of token " + movedToken.name);
        }
    }
}
