/// <summary>
/// The teen patti variants the main menu opens
/// </summary>
public enum Teenpatti_Games
{
    Classic,
    AK47,
    Muflish,
    Joker
}
