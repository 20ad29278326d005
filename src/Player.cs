/*
 * Represents one seat: dealt cards stack on cardPos[1] until OpenCard spreads the first three over
 * their slots face up. After scoring, calculatePoint shows the result and, wherever the scored
 * card differs from the dealt one, starts an endless flip between the two.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    public string playerName;
    public List<Transform> cardPos;
    public GameObject winParticle;
    public SimpleGame game;
    public TextMeshProUGUI lblName, lblHandType;
    public List<CardObject> cards;
    public HandDetail result;

    void Start()
    {
        lblName.text = playerName;
        cards = new List<CardObject>();
    }

    public void AddCard(CardObject c)
    {
        // Every dealt card sits in the middle slot until opened.
        c.transform.parent = cardPos[1];
        cards.Add(c);
    }

    public void OpenCard()
    {
        for (int i = 0; i < 3; i++)
        {
            cards[i].transform.parent = cardPos[i];
            LeanTween.moveLocal(cards[i].gameObject, Vector3.zero, 0.1f);
            LeanTween.rotateLocal(cards[i].gameObject, Vector3.zero, 0.1f);
            cards[i].isOpen = true;
        }
    }

    public List<Card> getCradList()
    {
        List<Card> cardList = new List<Card>();
        for (int i = 0; i < 3; i++)
        {
            cardList.Add(cards[i].card);
        }
        return cardList;
    }

    public void calculatePoint(bool showPoint = false)
    {
        result = game.result;
        if (showPoint)
            lblHandType.text = result.point.ToString();
        else
            lblHandType.text = result.handType.ToString();
        for (int i = 0; i < 3; i++)
        {
            // game.cards is back in dealt order, so a mismatch marks a card swapped in by wild
            // scoring; cards are compared by suit and value.
            if (game.cards[i].Type != cards[i].card.Type || game.cards[i].Value != cards[i].card.Value)
                cardAnim(i, game.cards[i], cards[i].card);
        }
    }

    void cardAnim(int index, Card a, Card b)
    {
        // Each call shows whichever of a and b is not shown now.
        cards[index].card = cards[index].card.Equals(a) ? b : a;
        cards[index].UpdateGUI();
        // Grows to full width, waits 2 s, shrinks to zero, then calls itself to show the other
        // card.
        LeanTween.scaleX(cards[index].gameObject, 1, 0.2f).setOnComplete(delegate ()
        {
            LeanTween.scaleX(cards[index].gameObject, 0f, 0.2f).setOnComplete(() =>
            {
                cardAnim(index, a, b);
            }).setDelay(2f);
        });
    }
}
