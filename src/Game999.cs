/*
 * Scores a hand as a number built from three digits, always with hand type HighCard, then puts
 * cards back in dealt order.
 */
using System.Collections.Generic;
using UnityEngine;

public class Game999 : SimpleGame
{
    public Game999(List<Card> c)
    {
        baseCard = new List<Card>(c);
        cards = c;
        sortCard();
        List<int> points = new List<int>();

        foreach (var item in cards)
        {
            if (item.Point > 9)
                points.Add(0);
            else
                points.Add(item.Point);
        }

        points.Sort();

        result = new HandDetail();
        result.handType = HandType.HighCard;
        // Values above nine count as zero; e.g. Nine, Three, Queen become 9, 3, 0, sort to 0, 3, 9
        // and give 0 + 30 + 900 = 930.
        result.point = points[0] + (points[1] * 10) + (points[2] * 100);
        result.description = result.point.ToString();

        cards = baseCard;
    }
}
