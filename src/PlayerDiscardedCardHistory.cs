using System.Collections.Generic;

/// <summary>
/// The cards one player (by user id) has thrown or picked in the current game
/// </summary>
[System.Serializable]
public class PlayerDiscardedCardHistory
{
    public int userId;
    public List<CardData> cards = new List<CardData>();
}
