/*
 * Runs a local demo table in Unity: the dropdown picks a variation saved in PlayerPrefs, onDeal
 * sets any wild values, builds the deck and deals three cards to each player in a coroutine, and
 * onResultPress scores every player with the class matching the variation and announces a winner
 * or a draw. onResultPress depends on every player already holding three cards, which the
 * coroutine ensures by showing the result button only after dealing and opening. ResetGame reloads
 * the scene to start over.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayManger : MonoBehaviour
{
    public Text messageLbl, wildcardsLbl;
    public Dropdown dropdown;
    public GameObject dealBtn, resultBtn, resetBtn;
    public CardObject cardPrefab;
    public Transform deckContainer;
    public List<Player> players;
    List<CardObject> deck;

    List<CardValue> wildcards;

    void Start()
    {
        // Restores the last saved variation, index 0 when none was saved, and saves each later
        // change.
        dropdown.value = PlayerPrefs.GetInt("Variation");
        dropdown.onValueChanged.AddListener((variation) =>
        {
            PlayerPrefs.SetInt("Variation", variation);
        });
    }

    void createDeck()
    {
        // Values run from min through 14, so FaceOff builds its deck from Ten upward only.
        int min = (int)CardValue.Two;
        if(dropdown.value==(int)RoomVariationName.FaceOff)
            min = (int)CardValue.Ten;

        deck = new List<CardObject>();

        // Suits use type values 1 to 4, the same range findOtherType searches.
        for (int i = 1; i < 5; i++)
        {
            for (int j = min; j < 15; j++)
            {
                CardObject c = Instantiate(cardPrefab, deckContainer);
                c.card = new Card((CardType)i, (CardValue)j);
                c.isOpen = false;

                c.name = c.Type.ToString() + "_" + c.Value.ToString();
                deck.Add(c);
                JsonUtility.ToJson(c.card).Log();
            }
        }
    }

    public void onDeal()
    {
        dealBtn.SetActive(false);
        dropdown.interactable = false;
        messageLbl.text = string.Empty;


        // Only AK47 and Joker set wild values; other variations leave wildcards unset, so no wild
        // label appears.
        if(dropdown.value==(int)RoomVariationName.AK47)
            wildcards = new List<CardValue> { CardValue.Ace, CardValue.King, CardValue.Four, CardValue.Seven };
        if(dropdown.value==(int)RoomVariationName.Joker)
        {
            wildcards = new List<CardValue>();
            // Random.Range with ints excludes 15, so one value from 2 to 14 is drawn.
            wildcards.Add((CardValue)Random.Range(2,15));
        }

        createDeck();
        setWildLbl();
        StartCoroutine(dealingCard());
    }

    void setWildLbl()
    {
        if (wildcards != null && wildcards.Count > 0)
        {
            wildcardsLbl.text = "Wild Card : \n ";
            foreach (var w in wildcards)
            {
                wildcardsLbl.text += w.ToString() + " , ";
            }
        }
    }

    IEnumerator dealingCard()
    {
        messageLbl.text = "Dealing Card to Players...";

        deck.Shuffle();
        yield return new WaitForSeconds(1f);

        messageLbl.text = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            foreach (Player player in players)
            {
                // deck[0] is taken and then removed, so each deal uses the next shuffled card;
                // each of the three rounds gives every player one card.
                player.AddCard(deck[0]);
                LeanTween.moveLocal(deck[0].gameObject, Vector3.zero, 0.2f);
                LeanTween.rotateLocal(deck[0].gameObject, Vector3.zero, 0.2f);
                deck.RemoveAt(0);
                yield return new WaitForSeconds(0.15f);
            }
        }
        yield return new WaitForSeconds(1.5f);
        openPlayerCard();
        yield return new WaitForSeconds(1.5f);
        resultBtn.SetActive(true);
    }

    void openPlayerCard()
    {
        foreach (Player player in players)
        {
            player.OpenCard();
        }
    }

    public void onResultPress()
    {
        resultBtn.SetActive(false);
        resetBtn.SetActive(true);
        foreach (Player p in players)
        {
            if (dropdown.value == (int)RoomVariationName.AK47 || dropdown.value == (int)RoomVariationName.Joker)
                p.game = new WildCardGame(p.getCradList(), wildcards);
            else if (dropdown.value == (int)RoomVariationName.LowestJoker)
                p.game = new LowestWildCardGame(p.getCradList());
            else if (dropdown.value == (int)RoomVariationName.WildCard)
                p.game = new Game999(p.getCradList());
            else
                p.game = new SimpleGame(p.getCradList());

            // With dropdown index 5 the label shows the numeric point instead of the hand type.
            p.calculatePoint(dropdown.value == 5);
        }
        // Highest point first, so players[0] holds the top score and everyone equal to it shares a
        // draw.
        players.Sort((a, b) => b.result.point.CompareTo(a.result.point));

        var winners = players.FindAll((a) => a.result.point == players[0].result.point);
        // Muflis instead matches the fifth entry of the descending order.
        if(dropdown.value==(int)RoomVariationName.Muflis)
            winners = players.FindAll((a) => a.result.point == players[4].result.point);        

        if (winners.Count == 1)
            messageLbl.text = winners[0].playerName + " is Winner";
        else
        {
            messageLbl.text = " Draw : ";
            winners.ForEach((a) => messageLbl.text += a.playerName + " , ");
        }

        winners.ForEach((a) => a.winParticle.SetActive(true));
    }

    public void ResetGame()
    {
        // Reloading the scene discards deck and hands; the variation survives through PlayerPrefs.
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }


}
