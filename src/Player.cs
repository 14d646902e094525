/// <summary>
/// A player of a match (MatchData.players)
/// </summary>
[System.Serializable]
public class Player
{
}
