/// <summary>
/// The app's scenes; a value indexes GlobalGameManager.gameScensPrefabs
/// </summary>
public enum GameScenes
{
    MainMenu,
    GamePlay
}
