/// <summary>
/// The keys of the data saved on the device
/// </summary>
public enum PrefsKey
{
    PlayerPersonalDetails,
    PlayerProgressData,
    SettingsData,
    PreviousMatchDetails
}
