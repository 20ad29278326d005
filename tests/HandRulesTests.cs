/*
 * Checks the hand-ranking rules by building three-card lists and handing them to SimpleGame,
 * WildCardGame, LowestWildCardGame or Game999, then asserting on the result each game computes.
 * Most tests compare the integer result.point of two hands, so a higher number must mean a better
 * hand. Others check result.handType, or the cards list, which holds the values the game picked
 * for wild cards.
 */
using System.Collections.Generic;
using Xunit;

// The local hand table's rules (job 17), through the classes as GamePlayManger.onResultPress builds them.
public class HandRulesTests
{
    static Card C(CardType t, CardValue v) { return new Card(t, v); }

    static List<Card> Hand(params Card[] cards) { return new List<Card>(cards); }

    /// <summary>
    /// Builds a SimpleGame for the given cards and returns only its numeric score, so the tests
    /// below rank hands by comparing plain integers.
    /// </summary>
    static int Simple(params Card[] cards) { return new SimpleGame(Hand(cards)).result.point; }

    [Fact]
    public void SimpleGameRanksHandTypesInOrder()
    {
        // Each hand is a weak or typical example of its type, for example a trail of twos set
        // against an ace-high pure sequence. The chained assertion below therefore shows that the
        // type decides the order before card height does.
        int trail = Simple(C(CardType.Club, CardValue.Two), C(CardType.Heart, CardValue.Two), C(CardType.Spade, CardValue.Two));
        int pure = Simple(C(CardType.Heart, CardValue.Queen), C(CardType.Heart, CardValue.King), C(CardType.Heart, CardValue.Ace));
        int sequence = Simple(C(CardType.Club, CardValue.Queen), C(CardType.Heart, CardValue.King), C(CardType.Heart, CardValue.Ace));
        int color = Simple(C(CardType.Spade, CardValue.Two), C(CardType.Spade, CardValue.Nine), C(CardType.Spade, CardValue.Ace));
        int pair = Simple(C(CardType.Club, CardValue.Ace), C(CardType.Heart, CardValue.Ace), C(CardType.Spade, CardValue.King));
        int high = Simple(C(CardType.Club, CardValue.Jack), C(CardType.Heart, CardValue.King), C(CardType.Spade, CardValue.Ace));

        Assert.True(trail > pure && pure > sequence && sequence > color && color > pair && pair > high);
        // The result also names the hand's type, and three twos must be reported as a trail.
        Assert.Equal(HandType.Trail, new SimpleGame(Hand(C(CardType.Club, CardValue.Two), C(CardType.Heart, CardValue.Two), C(CardType.Spade, CardValue.Two))).result.handType);
    }

    [Fact]
    public void AceTwoThreeIsTheTopRunAndPairsRankByThePairFirst()
    {
        // A-2-3 must score above A-K-Q, so the ace counts low in this run, yet the run still ranks
        // above the ace-high one.
        int a23 = Simple(C(CardType.Club, CardValue.Ace), C(CardType.Heart, CardValue.Two), C(CardType.Spade, CardValue.Three));
        int akq = Simple(C(CardType.Club, CardValue.Ace), C(CardType.Heart, CardValue.King), C(CardType.Spade, CardValue.Queen));
        Assert.True(a23 > akq);

        // A pair of threes with a two kicker must beat a pair of twos with an ace kicker, so the
        // pair's value is compared before the odd card.
        int lowPairHighKicker = Simple(C(CardType.Club, CardValue.Two), C(CardType.Heart, CardValue.Two), C(CardType.Spade, CardValue.Ace));
        int highPairLowKicker = Simple(C(CardType.Club, CardValue.Three), C(CardType.Heart, CardValue.Three), C(CardType.Spade, CardValue.Two));
        Assert.True(highPairLowKicker > lowPairHighKicker);
    }

    [Fact]
    public void NoTiebreakReachesTheNextHandType()
    {
        // The best high-card hand (A, K, 5) must still lose to the lowest pair (2, 2, 3). The
        // tiebreak part of a score must therefore never reach the range of the next hand type.
        int aceHigh = Simple(C(CardType.Spade, CardValue.Ace), C(CardType.Diamond, CardValue.King), C(CardType.Club, CardValue.Five));
        int lowPair = Simple(C(CardType.Heart, CardValue.Two), C(CardType.Club, CardValue.Two), C(CardType.Diamond, CardValue.Three));
        Assert.True(aceHigh < lowPair);

        // In the same way, the top plain sequence (A-2-3) must lose to the lowest pure sequence
        // (5-6-7).
        int a23 = Simple(C(CardType.Heart, CardValue.Ace), C(CardType.Diamond, CardValue.Two), C(CardType.Club, CardValue.Three));
        int lowPure = Simple(C(CardType.Heart, CardValue.Five), C(CardType.Heart, CardValue.Six), C(CardType.Heart, CardValue.Seven));
        Assert.True(a23 < lowPure);
    }

    [Fact]
    public void WildCardsMakeTheBestHand()
    {
        // Fours are wild in every hand below.
        var wild = new List<CardValue> { CardValue.Four };

        // With 5, 6 and a wild four in mixed suits, the expected sequence must contain a seven.
        // The wild card is counted as the seven that completes 5-6-7, and the cards list shows
        // that value.
        var one = new WildCardGame(Hand(C(CardType.Club, CardValue.Five), C(CardType.Spade, CardValue.Six), C(CardType.Heart, CardValue.Four)), wild);
        Assert.Equal(HandType.Sequence, one.result.handType);
        Assert.Contains(one.cards, c => c.Value == CardValue.Seven);

        // The wild four fills the gap between the heart eight and ten, making a pure sequence.
        // That hand must outscore the plain run 9-10-J.
        var middle = new WildCardGame(Hand(C(CardType.Club, CardValue.Four), C(CardType.Heart, CardValue.Eight), C(CardType.Heart, CardValue.Ten)), wild);
        Assert.Equal(HandType.PureSequence, middle.result.handType);
        Assert.True(middle.result.point > Simple(C(CardType.Club, CardValue.Nine), C(CardType.Heart, CardValue.Ten), C(CardType.Spade, CardValue.Jack)));

        // A natural pair of nines plus one wild card becomes a trail.
        var onePair = new WildCardGame(Hand(C(CardType.Club, CardValue.Nine), C(CardType.Spade, CardValue.Nine), C(CardType.Heart, CardValue.Four)), wild);
        Assert.Equal(HandType.Trail, onePair.result.handType);

        // With two wild fours and a jack, both wild cards copy the jack, so every card in the
        // result reads as a jack.
        var two = new WildCardGame(Hand(C(CardType.Club, CardValue.Four), C(CardType.Spade, CardValue.Jack), C(CardType.Heart, CardValue.Four)), wild);
        Assert.Equal(HandType.Trail, two.result.handType);
        Assert.All(two.cards, c => Assert.Equal(CardValue.Jack, c.Value));

        // When all three cards are wild, the best trail is three aces, and the cards list still
        // holds exactly three cards.
        var three = new WildCardGame(Hand(C(CardType.Club, CardValue.Four), C(CardType.Spade, CardValue.Four), C(CardType.Heart, CardValue.Four)), wild);
        Assert.All(three.cards, c => Assert.Equal(CardValue.Ace, c.Value));
        Assert.Equal(3, three.cards.Count);
    }

    [Fact]
    public void LowestCardIsWild()
    {
        // In this game the lowest card, here the two, is wild, so it joins the two kings as a
        // third king.
        var game = new LowestWildCardGame(Hand(C(CardType.Club, CardValue.Two), C(CardType.Spade, CardValue.King), C(CardType.Heart, CardValue.King)));
        Assert.Equal(HandType.Trail, game.result.handType);

        // With the three of clubs and the five and jack of spades, the three is the wild card and
        // becomes the ace of spades. Three spades that form no run make a color.
        var color = new LowestWildCardGame(Hand(C(CardType.Club, CardValue.Three), C(CardType.Spade, CardValue.Five), C(CardType.Spade, CardValue.Jack)));
        Assert.Equal(HandType.Color, color.result.handType);
        Assert.Contains(color.cards, c => c.Value == CardValue.Ace && c.Type == CardType.Spade);
    }

    [Fact]
    public void Game999ReadsTheDigitsLargestFirstAndCountsTensAsZero()
    {
        // Three nines give the highest possible score, 999.
        Assert.Equal(999, new Game999(Hand(C(CardType.Club, CardValue.Nine), C(CardType.Spade, CardValue.Nine), C(CardType.Heart, CardValue.Nine))).result.point);
        // K, 8 and 2 are read as digits from the largest down. The expected 820 shows the king
        // counting as zero: 8, 2, 0.
        Assert.Equal(820, new Game999(Hand(C(CardType.Club, CardValue.King), C(CardType.Spade, CardValue.Eight), C(CardType.Heart, CardValue.Two))).result.point);
    }
}
