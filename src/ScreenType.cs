/// <summary>
/// The main menu's screens; a value indexes MainMenuController.screens. Indices 18 and 25 are the
/// fruit cutter and teen patti mode screens, which the main menu opens by index.
/// </summary>
public enum ScreenType
{
    MAIN_MENU,
    GAMES,
    PLAYER_PROFILE,
    TOP_MENU,
    BOTTOM_MENU,
    PRIVATE_ROOM,
    SETTINGS,
    PAYMENT,
    CARD_SELECTION,
    SUPPORT,
    COUPON_SCREEN,
    LEADERBOARD,
    MESSAGE,
    LOADING,
    SPLASH,
    REGISTRATION,
    TABLE_SELECTION,
    TUTORIAL,
    ROOM_SELECTION = 19,
    HOW_TO_PLAY,
    FORTUNE_WHEEL,
    IDENTITY_SCREEN,
    AMBIENCE,
    TOURNAMENT,
    FETCHING_DATA = 26,
    NULL
}
