using UnityEngine;

namespace Ludo2
{
    /// <summary>
    /// One player on the board: the four tokens of a colour, the path they walk, the player's dice
    /// result and turn. globalValue is where the path starts on the shared track, so a token at
    /// position n stands on shared square n + globalValue (wrapping past 52).
    /// </summary>
    public class PlayerScript : MonoBehaviour
    {
        public BoardColors boardColor;
        public PlayerData playerData;
        public bool isMe;
        public bool quickMode;
        public bool stillOnQuickModePath;
        public int globalValue;
        public Sprite tokenSprite;
        public TokenScript[] tokens;
        public WayPoint[] wayPoints;
        public WayPoint[] quickModeWayPoints;
        public bool playsAgain;

        private DiceNumber diceResult;

        void Start()
        {
            for (int i = 0; i < tokens.Length; i++)
            {
                tokens[i].Init(this, tokenSprite, i, boardColor);
            }
        }

        /// <summary>
        /// Takes the player's dice result and lights the tokens that can move with it
        /// </summary>
        public void SetDiceResult(DiceNumber diceNumber)
        {
            diceResult = diceNumber;
            int movableTokens = 0;
            foreach (TokenScript token in tokens)
            {
                if (token.CheckMovableToken(diceNumber))
                {
                    movableTokens++;
                }
            }
            Debug.Log(boardColor + " rolled " + ((int)diceNumber + 1) + ", movable tokens: " + movableTokens);
        }

        public DiceNumber GetDiceResult()
        {
            return diceResult;
        }

        public bool IsMe()
        {
            return isMe;
        }

        public bool isQuickMode()
        {
            return quickMode;
        }

        public bool IsStillOnQuickModePath()
        {
            return stillOnQuickModePath;
        }

        public int GetGlobalValue()
        {
            return globalValue;
        }

        public WayPoint[] GetWayPoint()
        {
            return wayPoints;
        }

        public WayPoint[] GetQickModeWayPoints()
        {
            return quickModeWayPoints;
        }

        public PlayerData GetPlayerData()
        {
            return playerData;
        }

        /// <summary>
        /// Lights or darkens the movable effect of the tokens from startIndex on
        /// </summary>
        public void ToggleMovableToken(bool isShow, int startIndex)
        {
            for (int i = startIndex; i < tokens.Length; i++)
            {
                tokens[i].ToggleMovableToken(isShow);
            }
        }

        /// <summary>
        /// Ends the player's move: a capture, a token reaching home or a six plays again, otherwise
        /// the turn passes on
        /// </summary>
        public void OnTurnCompleted(bool isKilledToken, bool isTokenReachedHome = false, bool isTurnSkipped = false)
        {
            ToggleMovableToken(false, 0);
            playsAgain = !isTurnSkipped && (isKilledToken || isTokenReachedHome || diceResult == DiceNumber.SIX);
            Debug.Log(boardColor + " turn completed" + (playsAgain ? ", plays again" : ", turn passes"));
        }
    }
}
