/*
 * Scores a hand where the lowest value held is wild: after the ascending sort, cards[0].Value is
 * the only wild value, then the WildCardGame steps run.
 */
using System.Collections.Generic;
using UnityEngine;

public class LowestWildCardGame : WildCardGame
{
    public LowestWildCardGame(List<Card> c)
    {
        if (c.Count != 3)
        {
            "Enter 3 Length ArrayList".Log();
            return;
        }
        baseCard = new List<Card>(c);
        cards = c;
        sortCard();
        wildValues = new List<CardValue>() { cards[0].Value };
        doBestPossible();
        sortCard();
        calculateResult();
        ArrageByBaseCard();
    }
}
