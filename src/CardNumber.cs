/// <summary>
/// The rank of a card; the server names it A, 2 to 10, J, Q, K (cardTitle)
/// </summary>
public enum CardNumber
{
    ACE,
    TWO,
    THREE,
    FOUR,
    FIVE,
    SIX,
    SEVEN,
    EIGHT,
    NINE,
    TEN,
    JACK,
    QUEEN,
    KING
}
