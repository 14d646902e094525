/// <summary>
/// How the player signs in; the log-in request sends the mobile number for MobileNo and the social id otherwise
/// </summary>
public enum LoginType
{
    MobileNo,
    Facebook
}
