/// <summary>
/// The bonus request's body after a purchase
/// </summary>
[System.Serializable]
public class AddBonus
{
    public string userId;
    public string amount;
}
