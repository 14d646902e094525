/// <summary>
/// The screens of the game play scene that InGameUiManager opens and closes
/// </summary>
public enum InGameScreens
{
    MessageScreen,
    OpenCardHistory
}
