/// <summary>
/// The player's settings, saved on the device. settings[] holds the table's music, sound and vibration switches.
/// </summary>
[System.Serializable]
public class SettingsData
{
    public bool isMusicOn;
    public bool isSfxOn;
    public bool notification;
    public bool vibration;
    public bool gameChat;
    public bool FriendsNotification;
    public bool BuddyRequest;
    public bool OnlineStatus;
    public bool[] settings = { true, true, true };
}
