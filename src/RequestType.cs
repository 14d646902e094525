/// <summary>
/// The server requests; a value indexes GameConstants.GAME_URLS
/// </summary>
public enum RequestType
{
    Login = 2,
    GetAppVersion = 5,
    GetRoomDetails = 10,
    GetPlayerProgressData = 12,
    SetKycDetails = 19,
    UpdateDeviceId = 23,
    AddRewardCoins = 24,
    GetTransactionHistoryData = 28,
    UpdateReferredAmount = 29,
    GetSpinWheelPrizes = 37,
    AddBonus = 38
}
