/// <summary>
/// The log-in request's body
/// </summary>
[System.Serializable]
public class LoginData
{
    public string email;
    public string password;
    public string LoginType;
    public string deviceId;
}
