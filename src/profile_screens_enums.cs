/// <summary>
/// The page the player profile screen opens on
/// </summary>
public enum profile_screens_enums
{
    profile,
    support,
    withdraw,
    transaction,
    kyc
}
