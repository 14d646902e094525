namespace Ludo2
{
    /// <summary>
    /// The colours of the board's four players and their tokens
    /// </summary>
    public enum BoardColors
    {
        BLUE,
        RED,
        GREEN,
        YELLOW
    }
}
