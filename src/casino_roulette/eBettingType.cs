namespace casino_roulette
{
    /// <summary>
    /// The roulette table being played; the main menu opens the 36-number table (with "00") as 2
    /// </summary>
    public enum eBettingType
    {
        AmericanRoulette = 2
    }
}
