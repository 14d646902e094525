/// <summary>
/// The spin wheel's reward request body
/// </summary>
[System.Serializable]
public class AddRewardData
{
    public string userId;
    public string coins;
}
