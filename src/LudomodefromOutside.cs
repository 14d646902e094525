/// <summary>
/// The ludo mode chosen in the main menu before the ludo game is opened
/// </summary>
public enum LudomodefromOutside
{
    ludo_online,
    ludo_computer,
    ludo_timer,
    ludo_local,
    ludo_private
}
