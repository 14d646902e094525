/// <summary>
/// The signed-in player's details, kept by GlobalGameManager and saved on the device.
/// gamePoints[0] is the total of both wallets, gamePoints[1] the main wallet.
/// </summary>
[System.Serializable]
public class PlayerPersonalDetails
{
    public string userId;
    public string userName;
    public string emailId;
    public string mobileNo;
    public string password;
    public string referralCode;
    public string socialId;
    public string countryName;
    public string userProfileImageUrl;
    public string coins;
    public string bonus;
    public string mainWallet;
    public string winWallet;
    public string gullak_wallet;
    public float bonusCoins;
    public string[] gamePoints = new string[2];
    public bool isKycApproved;
    public bool IsOtpVerified;
    public LoginType loginType;
}
