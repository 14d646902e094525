using UnityEngine;

/// <summary>
/// A card: its suit, rank and face, and whether it was thrown away (discarded) rather than picked
/// </summary>
[System.Serializable]
public class CardData
{
    public CardIcon cardIcon;
    public CardNumber cardNumber;
    public Sprite cardsSprite;
    public bool isDiscarded;
}
