// Stand-in for the GameSparks SDK's platform namespace (GameSparks.Platforms.DesktopPC), which
// files import but whose members they do not call.
namespace GameSparks.Platforms.DesktopPC
{
    internal static class DesktopPlatform { }
}
