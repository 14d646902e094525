namespace Example
{
    /// <summary>The slot casino's screens: boot, lobby and the lobby's scenes.</summary>
    public static partial class SceneTable
    {
        static partial void AddCasinoScenes()
        {
            Add(Casino, "FortuneWheel", -1, new[] { typeof(CFortuneWheelArrow) });
        }
    }
}
