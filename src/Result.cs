/*
 * Defines the score record a game produces and the card data type: a suit plus a value whose
 * integer is its Point, printed as suit symbol and rank.
 */
using System;
using UnityEngine;

[Serializable]
public class HandDetail
{
    public int point;
    public HandType handType;
    public string description = string.Empty;
}

[Serializable]
public class Card
{
    public CardType Type;
    public CardValue Value;

    public Card(CardType t, CardValue v)
    {
        Type = t;
        Value = v;
    }
    /// <summary>
    /// Scoring code compares and weights cards by this enum integer.
    /// </summary>
    public int Point
    {
        get
        {
            return (int)Value;
        }
    }

    public override string ToString()
    {
        // A suit matching none of the cases prints no symbol.
        string type = string.Empty;
        switch (Type)
        {
            case CardType.Club:
                type = "♣";
                break;
            case CardType.Diamond:
                type = "♦";
                break;
            case CardType.Heart:
                type = "♥";
                break;
            case CardType.Spade:
                type = "♠";
                break;
        }

        // A number by default, letters for Ace and court cards; a Heart Ten prints ♥10.
        string val = Point + string.Empty;
        switch (Value)
        {
            case CardValue.Ace:
                val = "A";
                break;
            case CardValue.Queen:
                val = "Q";
                break;
            case CardValue.King:
                val = "K";
                break;
            case CardValue.Jack:
                val = "J";
                break;
        }

        return type + val;
    }
}
