/// <summary>
/// The player's progress: matches won per game mode (four counts each)
/// </summary>
[System.Serializable]
public class PlayerProgressData
{
    public string socialId;
    public string profilePicture;
    public int[,] winMatches;
}
