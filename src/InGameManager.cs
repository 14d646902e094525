using System.Collections.Generic;
using Ludo2;
using UnityEngine;

/// <summary>
/// The game table: its players, the tokens on the board and the effects shown when a token gets home
/// </summary>
public class InGameManager : MonoBehaviour
{
    public static InGameManager instance;
    public PlayerScript[] players;
    public GameObject tokenWinAnimation;
    public GameObject home_partical_animnation;
    public GameObject home_plus_point_animnation;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The tokens of every player standing on that square of the shared track (1 to 52)
    /// </summary>
    public TokenScript[] GetTokensAtPos(int globalPos)
    {
        List<TokenScript> tokensAtPos = new List<TokenScript>();
        foreach (PlayerScript player in players)
        {
            foreach (TokenScript token in player.tokens)
            {
                if (token.GetGlobalPos() == globalPos)
                {
                    tokensAtPos.Add(token);
                }
            }
        }
        return tokensAtPos.ToArray();
    }

    public void ShowTokenWinAnimation()
    {
        tokenWinAnimation.SetActive(true);
    }

    /// <summary>
    /// The player with that user id, null when none at the table has it
    /// </summary>
    public PlayerScript GetPlayerObject(int userId)
    {
        foreach (PlayerScript player in players)
        {
            if (player.GetPlayerData().userId == userId)
            {
                return player;
            }
        }
        return null;
    }
}
