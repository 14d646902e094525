/// <summary>
/// The registration screen's pages, handed to RegistrationManager.ShowScreen as their number
/// </summary>
public enum UIScreenState
{
    REGISTER,
    LOGIN,
    OTP_CONFIRMATION
}
