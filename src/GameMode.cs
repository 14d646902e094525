/// <summary>
/// The ways a game can be played; fruit_dagger.PlayerPrefsData sizes its win counts by the number of modes
/// </summary>
public enum GameMode
{
    OFFLINE,
    ONLINE,
    PLAY_WITH_FRIENDS,
    FUN_MODE,
    LOCAL_PLAYER
}
