/// <summary>
/// The main menu's screen layers; a value indexes MainMenuController.screenLayer
/// </summary>
public enum UIScreenLayers
{
    LAYER_1,
    LAYER_2,
    LAYER_3,
    LAYER_4,
    LAYER_5,
    LAYER_6,
    LAYER_7
}
