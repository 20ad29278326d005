/*
 * Scores a standard three-card hand. The constructor copies the dealt order, sorts cards
 * ascending, classifies from Trail down to HighCard with point = hand type × 6000 plus a tiebreak,
 * then restores the dealt order. Subclasses change cards between these steps and reuse them. A
 * list that is not exactly three cards leaves every field unset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleGame
{
    public HandDetail result;
    public List<Card> cards;
    public List<Card> baseCard;

    /// <summary>
    /// Lets subclasses fill the fields themselves.
    /// </summary>
    public SimpleGame() { }

    public SimpleGame(List<Card> c)
    {
        if (c.Count != 3)
        {
            "Enter 3 Length ArrayList".Log();
            return;
        }
        baseCard = new List<Card>(c);
        cards = c;
        sortCard();
        calculateResult();
        ArrageByBaseCard();
    }

    /// <summary>
    /// Card has no Equals override, so matches are by reference and substituted cards never match.
    /// Example: dealt K, 2, 5 sorts to 2, 5, K; i=0 swaps K in, giving K, 5, 2; i=1 swaps 2 in,
    /// giving K, 2, 5.
    /// </summary>
    protected void ArrageByBaseCard()
    {
        for (int i = 0; i < 3; i++)
        {
            if (cards[i] != baseCard[i])
            {
                if (cards.Contains(baseCard[i]))
                {
                    int indexOfBaseI = cards.IndexOf(baseCard[i]);

                    Card temp = cards[i];
                    cards[i] = cards[indexOfBaseI];
                    cards[indexOfBaseI] = temp;
                }
                else
                {
                    // When the dealt card for i was replaced, an original card found here is
                    // swapped to its own dealt index.
                    if (baseCard.Contains(cards[i]))
                    {
                        int dealtIndex = baseCard.IndexOf(cards[i]);
                        int currentIndex = cards.IndexOf(baseCard[dealtIndex]);

                        Card temp = cards[dealtIndex];
                        cards[dealtIndex] = cards[currentIndex];
                        cards[currentIndex] = temp;
                    }
                }
            }
        }
    }

    protected void calculateResult()
    {
        result = new HandDetail();

        // Trail
        if (getNumOfSameCard() == 3)
        {
            result.handType = HandType.Trail;
            // Each hand type adds a band 6000 wide on top of a tiebreak; the largest tiebreak, the
            // doubled A-2-3 run (5968), stays inside one band.
            result.point = (int)result.handType * 6000 + getTotalPoint();
            result.description = result.handType.ToString() + " of " + cards[1].ToString();
        }
        // Pure Sequence
        else if (isColor() && isSequence())
        {
            result.handType = HandType.PureSequence;
            // Doubling lifts A-2-3 above every other run in its band.
            result.point = (int)result.handType * 6000 + (getTotalPoint() * (isA23() ? 2 : 1));
            result.description = result.handType.ToString();
        }
        // Sequence
        else if (isSequence())
        {
            result.handType = HandType.Sequence;
            result.point = (int)result.handType * 6000 + (getTotalPoint() * (isA23() ? 2 : 1));
            result.description = result.handType.ToString();
        }
        // Color
        else if (isColor())
        {
            result.handType = HandType.Color;
            result.point = (int)result.handType * 6000 + getTotalPoint();
            result.description = result.handType.ToString() + " of " + cards[2].ToString();
        }
        // Pair
        else if (getNumOfSameCard() == 2)
        {
            result.handType = HandType.Pair;
            // Sorting puts the pair in the middle, so cards[1] holds the paired value and its ×50
            // term dominates; a pair of Fives with a King scores the three Points plus 250.
            result.point = (int)result.handType * 6000 + ((cards[0].Point) + (cards[1].Point) + (cards[2].Point)) + (cards[1].Point * 50);
            result.description = result.handType.ToString() + " of " + cards[1].ToString();
        }
        // High Card
        else
        {
            result.handType = HandType.HighCard;
            result.point = (int)result.handType * 6000 + (getTotalPoint());
            result.description = result.handType.ToString() + " of " + cards[2].ToString();
        }
    }

    protected void sortCard()
    {
        cards.Sort((a, b) =>
        {
            return a.Value.CompareTo(b.Value);
        });
    }

    protected int getNumOfSameCard()
    {
        // Relies on the sort: equal values sit next to each other.
        if (cards[0].Value == cards[1].Value && cards[1].Value == cards[2].Value)
            return 3;
        else if (cards[0].Value == cards[1].Value || cards[1].Value == cards[2].Value)
            return 2;
        return 1;
    }

    protected int getTotalPoint()
    {
        // Weights 1, 14 and 210 rank by highest card first; e.g. Two, Three, Five give 2 + 42 +
        // 1050 = 1094.
        return cards[0].Point + cards[1].Point * 14 + cards[2].Point * 210;
    }


    protected bool isColor()
    {
        return cards[0].Type == cards[1].Type && cards[1].Type == cards[2].Type;
    }

    protected bool isSequence()
    {
        if (isA23())
            return true;
        // After sorting, a run has consecutive Points.
        return cards[0].Point == cards[1].Point - 1 && cards[1].Point == cards[2].Point - 1;
    }

    protected bool isA23()
    {
        // Ace sorts last, so A-2-3 appears as Two, Three, Ace.
        return cards[0].Value == CardValue.Two && cards[1].Value == CardValue.Three && cards[2].Value == CardValue.Ace;
    }
}
