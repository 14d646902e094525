/// <summary>
/// The update-device request's body: moves the account to this device
/// </summary>
[System.Serializable]
public class UpdateDeviceIdData
{
    public string email;
    public string password;
    public string LoginType;
    public string deviceId;
    public string playerId;
    public string deviceName;
    public string deviceOs;
    public string deviceRam;
    public string deviceModel;
    public string deviceProcessor;
}
