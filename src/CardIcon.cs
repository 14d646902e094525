/// <summary>
/// The suit of a card as the server names it (cardType)
/// </summary>
public enum CardIcon
{
    SPADES,
    HEARTS,
    CLUBS,
    DIAMONDS
}
