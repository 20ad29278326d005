/*
 * Plays hands on the local GamePlay table. DealAndScore deals with the current dropdown variant,
 * waits until every card is open, then shows the result and checks that the label names the
 * players whose win particle is on. The test checks deck sizes and winners for two variants, with
 * a reset between them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The local hand table through the GamePlay scene (the scoring rules are in HandRulesTests).
public class LocalTableJobTests
{
    /// <summary>
    /// Looked up on every access rather than kept.
    /// </summary>
    static GamePlayManger Table { get { return Engine.FindAll<GamePlayManger>().First(); } }

    // Deals with the dropdown's variant, shows the result and returns the players named winners on the label.
    static List<Player> DealAndScore()
    {
        GamePlayManger g = Table;
        World.Do("call GamePlayManger onDeal");
        Assert.False(g.dealBtn.activeSelf || g.dropdown.interactable);
        Assert.Equal("Dealing Card to Players...", g.messageLbl.text);
        World.Until(() => g.resultBtn.activeSelf);
        Assert.All(g.players, p => Assert.True(p.cards.Count == 3 && p.cards.All(c => c.isOpen)));
        World.Do("tap GamePlayManger resultBtn");
        Assert.True(g.resetBtn.activeSelf);
        List<Player> winners = g.players.FindAll(p => p.winParticle.activeSelf);
        // The draw label lists each winner followed by " , ", including the last one.
        string expected = winners.Count == 1 ? winners[0].playerName + " is Winner" : " Draw : " + string.Concat(winners.Select(p => p.playerName + " , "));
        Assert.Equal(expected, g.messageLbl.text);
        return winners;
    }

    [Fact]
    public void DealScoreAndResetByTheChosenVariant()
    {
        World.Boot("GamePlay");
        World.Do("set GamePlayManger dropdown 4");
        List<Player> winners = DealAndScore();
        List<Card> dealt = Table.players.SelectMany(p => p.cards.Select(c => c.card)).ToList();
        // Variant 4 deals 15 distinct cards, 3 to each of 5 players, all Ten or above, and leaves
        // 5 in the deck, so 20 cards in all; the highest points win.
        Assert.Equal(15, dealt.Select(c => c.Type + "" + c.Value).Distinct().Count());
        Assert.All(dealt, c => Assert.True(c.Value >= CardValue.Ten));
        Assert.Equal(5, Table.deckContainer.childCount);
        int top = Table.players.Max(p => p.result.point);
        Assert.All(winners, p => Assert.Equal(top, p.result.point));
        Assert.Equal(Table.players.Count(p => p.result.point == top), winners.Count);

        World.Do("tap GamePlayManger resetBtn");
        World.Run(0.1f);
        // Reset keeps the chosen variant and clears the label.
        Assert.Equal(4, Table.dropdown.value);
        Assert.True(Table.dealBtn.activeSelf && Table.messageLbl.text == string.Empty);
        World.Do("set GamePlayManger dropdown 6");
        winners = DealAndScore();
        // Variant 6 leaves 37 cards after 15 are dealt, so 52 in all, and here the lowest points
        // win.
        Assert.Equal(37, Table.deckContainer.childCount);
        int low = Table.players.Min(p => p.result.point);
        Assert.All(winners, p => Assert.Equal(low, p.result.point));
        Assert.Equal(Table.players.Count(p => p.result.point == low), winners.Count);
    }
}
