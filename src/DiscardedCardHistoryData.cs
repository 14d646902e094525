using System.Collections.Generic;

/// <summary>
/// The discarded-card history of the game, one entry per player
/// </summary>
[System.Serializable]
public class DiscardedCardHistoryData
{
    public List<PlayerDiscardedCardHistory> playerDiscardedCardHistory = new List<PlayerDiscardedCardHistory>();
}
