/*
 * Converts the server's card strings to suit and rank values and looks up the matching face
 * sprite. GetCardSprite reads the static instance, so Awake must have run first.
 */
using System;
using UnityEngine;

/// <summary>
/// The card faces: cardSprites holds the 13 ranks of each suit in CardIcon order, ace first
/// </summary>
public class CardsManager : MonoBehaviour
{
    public static CardsManager instance;
    public Sprite[] cardSprites;
    public Color discardedCardColor = new Color(0.6f, 0.6f, 0.6f);

    void Awake()
    {
        instance = this;
    }

    public static CardIcon GetCardIcon(string cardType)
    {
        // Names are matched ignoring case, so "hearts" gives HEARTS; an unknown name throws.
        return (CardIcon)Enum.Parse(typeof(CardIcon), cardType, true);
    }

    public static CardNumber GetCardNumber(string cardTitle)
    {
        switch (cardTitle.ToUpper())
        {
            case "A":
                return CardNumber.ACE;
            case "J":
                return CardNumber.JACK;
            case "Q":
                return CardNumber.QUEEN;
            case "K":
                return CardNumber.KING;
            default:
                // Numeric ranks shift down by one: "7" gives 6, which is SEVEN. A title that is
                // not a number throws.
                return (CardNumber)(int.Parse(cardTitle) - 1);
        }
    }

    public static Sprite GetCardSprite(CardData cardData)
    {
        // Example: HEARTS (1) and KING (12) give 1*13+12 = 25. An index past the end of the array
        // returns null.
        int index = (int)cardData.cardIcon * 13 + (int)cardData.cardNumber;
        if (index < instance.cardSprites.Length)
        {
            return instance.cardSprites[index];
        }
        return null;
    }
}
