using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// Helpers for amounts, levels and the KYC numbers
/// </summary>
public static class Utility
{
    public const int MATCHES_PER_LEVEL = 10;

    /// <summary>
    /// An amount without its decimals: "120.75" gives "120"
    /// </summary>
    public static string DeleteDecimals(string amount)
    {
        int point = amount.IndexOf('.');
        return point < 0 ? amount : amount.Substring(0, point);
    }

    /// <summary>
    /// An amount as shown on the screens: a number with at most two decimals; other text as it is
    /// </summary>
    public static string ConvertAmountText(string amount)
    {
        if (float.TryParse(amount, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        return amount;
    }

    /// <summary>
    /// The player's level from the matches won in all modes: { level, matches won in this level, matches per level }
    /// </summary>
    public static int[] GetUserLevel(PlayerProgressData progressData)
    {
        int won = 0;
        foreach (int count in progressData.winMatches)
            won += count;
        return new int[] { won / MATCHES_PER_LEVEL + 1, won % MATCHES_PER_LEVEL, MATCHES_PER_LEVEL };
    }

    /// <summary>
    /// An Aadhaar number: 12 digits, the first not 0 or 1 (spaces allowed)
    /// </summary>
    public static bool IsValidAdharNo(string number)
    {
        return Regex.IsMatch(number.Replace(" ", ""), "^[2-9][0-9]{11}$");
    }

    /// <summary>
    /// A PAN: five letters, four digits, a letter
    /// </summary>
    public static bool IsValidPanNo(string number)
    {
        return Regex.IsMatch(number.ToUpperInvariant(), "^[A-Z]{5}[0-9]{4}[A-Z]$");
    }
}
