/// <summary>
/// The branded build of the app; the splash screen shows its logo
/// </summary>
public enum GamePackage
{
    PokerPublic,
    RockRummy
}
