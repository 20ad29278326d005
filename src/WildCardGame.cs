/*
 * Scores a hand with wild values. doBestPossible splits the sorted cards into wild and other cards
 * and rebuilds cards as the others plus new Card objects chosen for the best hand; the base steps
 * then sort, score and restore dealt order. New cards match nothing in baseCard, so they stay
 * where the swaps leave them, and Player shows them as flips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WildCardGame : SimpleGame
{
    public List<CardValue> wildValues;
    /// <summary>
    /// Scratch lists rebuilt on each doBestPossible call.
    /// </summary>
    List<Card> otherCards, wildCards;

    public WildCardGame() { }
    public WildCardGame(List<Card> c, List<CardValue> wc)
    {
        if (c.Count != 3)
        {
            "Enter 3 Length ArrayList".Log();
            return;
        }
        baseCard = new List<Card>(c);
        wildValues = wc;

        cards = c;
        sortCard();
        doBestPossible();
        sortCard();
        calculateResult();
        ArrageByBaseCard();
    }

    public void doBestPossible()
    {
        otherCards = new List<Card>();
        wildCards = new List<Card>();
        // find wild & other cards
        foreach (Card item in cards)
        {
            if (wildValues.Exists((a) => a == item.Value))
            {
                wildCards.Add(item);
            }
            else
            {
                otherCards.Add(item);
            }
        }

        if (wildCards.Count == 3)
        {
            // FindAll returns an empty list, never null; with no Ace among three wilds, three new
            // Aces are made.
            cards = (wildCards.FindAll((a) => a.Value == CardValue.Ace)) ?? new List<Card>();
            setTrioOf(CardValue.Ace);
        }
        else if (wildCards.Count == 2)
        {
            // Two wilds make a trio of the one other card.
            cards = otherCards;
            setTrioOf(otherCards[0].Value);
        }
        else if (wildCards.Count == 1)
        {
            // otherCards keeps the ascending order from the sort done before the split.
            if (otherCards[0].Value == otherCards[1].Value)
            {
                cards = otherCards;
                setTrioOf(otherCards[0].Value);
            }
            else if (canSequence())
            {
                cards = otherCards;
                // The new card takes the higher card's suit, so the run is pure only when both
                // suits match.
                cards.Add(new Card(otherCards[1].Type, getSequenceCard()));
            }
            else if (otherCards[0].Type == otherCards[1].Type)
            {
                cards = otherCards;
                // Adds the highest value not already held, in their suit; e.g. ♥5 and ♥9 gain an
                // Ace of hearts.
                CardValue highestFree = CardValue.Ace;
                for (int i = (int)CardValue.Ace; i >= (int)CardValue.Two; i--)
                {
                    if (!cards.Exists((a) => (int)a.Value == i))
                    {
                        highestFree = (CardValue)i;
                        break;
                    }
                }
                cards.Add(new Card(otherCards[0].Type, highestFree));
            }
            else
            {
                cards = otherCards;
                // Otherwise it pairs the higher card, using a suit absent from the hand.
                cards.Add(new Card(findOtherType(), otherCards[1].Value));
            }
        }
        else
        {
            cards = otherCards;
        }
    }

    bool canSequence()
    {
        // Gaps of 1 or 2 fit a run; a gap of 0 was already taken by the pair branch.
        int diff = (int)otherCards[1].Value - (int)otherCards[0].Value;
        if (diff <= 2)
        {
            return true;
        }
        if (otherCards[1].Value == CardValue.Ace)
        {
            if (otherCards[0].Value == CardValue.Two || otherCards[0].Value == CardValue.Three)
            {
                return true;
            }
        }
        return false;
    }

    CardValue getSequenceCard()
    {
        if (otherCards[0].Value == CardValue.King && otherCards[1].Value == CardValue.Ace)
            return CardValue.Queen;
        if (otherCards[0].Value == CardValue.Two && otherCards[1].Value == CardValue.Three)
            return CardValue.Ace;
        if (otherCards[0].Value == CardValue.Two && otherCards[1].Value == CardValue.Ace)
            return CardValue.Three;
        if (otherCards[0].Value == CardValue.Three && otherCards[1].Value == CardValue.Ace)
            return CardValue.Two;

        int diff = (int)otherCards[1].Value - (int)otherCards[0].Value;

        // A gap of 2 fills the middle, a gap of 1 extends above; e.g. 5 and 7 give 6, while 5 and
        // 6 give 7.
        return (CardValue)((int)(diff == 2 ? otherCards[0] : otherCards[1]).Value + 1);

    }

    void setTrioOf(CardValue v)
    {
        // Adds copies of v until three cards are held.
        for (int i = cards.Count; i < 3; i++)
        {
            cards.Add(new Card(findOtherType(), v));
        }
    }

    CardType findOtherType()
    {
        // Returns the first suit from 1 to 4 missing from cards, else Club.
        for (int i = 1; i < 5; i++)
        {
            if (!cards.Exists((a) => (int)a.Type == i))
            {
                return (CardType)i;
            }
        }

        return CardType.Club;
    }
}
