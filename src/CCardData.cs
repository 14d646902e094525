/*
 * Serializable pairing of a card type with the sprite shown for it.
 */
using UnityEngine;

[System.Serializable]
public class CCardData
{
    public ECardType m_Type;
    public Sprite m_Sprite;
}
