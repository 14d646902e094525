/// <summary>
/// Carries two public strings, mobile and otp, with no behavior.
/// </summary>
public class OTPVerification
{
    public string mobile;
    public string otp;
}
