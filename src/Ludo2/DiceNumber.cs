namespace Ludo2
{
    /// <summary>
    /// A dice result; a token moves the value plus one squares (ONE = 0 moves 1, SIX = 5 moves 6)
    /// </summary>
    public enum DiceNumber
    {
        ONE,
        TWO,
        THREE,
        FOUR,
        FIVE,
        SIX
    }
}
