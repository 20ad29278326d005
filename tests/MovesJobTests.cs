/*
 * Drives my own moves at a seeded table and checks what reaches the server and what the table then
 * shows. Each test seats two others with TableJobTests.Sit, starts a round with StartRound and
 * hands me the turn with Turn. It then taps a button through Move, which waits for the log to gain
 * a new line for the event and returns that line's JSON. The constructor captures the shared World
 * and Dispose releases it, so every test runs between the two.
 */
using System;
using System.Linq;
using TMPro;
using Xunit;
using T = TableJobTests;

// My moves at the table (MyPlayerController), their amounts and limits, and answering a side show.
public class MovesJobTests : IDisposable
{
    public MovesJobTests() { World.Capture(); }

    public void Dispose() { World.Release(); }

    static MyPlayerController Me { get { return (MyPlayerController)GameScene.intance.myPlayer; } }

    static string Chaal { get { return Me.chalBtn.GetComponentInChildren<TextMeshProUGUI>().text; } }

    /// <summary>Taps my button and waits until the server has the move; returns what it got.</summary>
    static System.Text.Json.Nodes.JsonNode Move(string button, string evt = "PLAYERSTATUSUPDATE")
    {
        // Counts the event lines already logged so that the wait below stops only on a new line,
        // not on one left by an earlier move.
        int before = T.Count("] " + evt + " {");
        Assert.StartsWith("tapped", World.Do("tap MyPlayerController " + button));
        World.Until(() => T.Count("] " + evt + " {") > before);
        return T.Sent(evt);
    }

    static void AssertMove(System.Text.Json.Nodes.JsonNode sent, int status, long amount)
    {
        Assert.Equal(status, (int)sent["Status"]);
        Assert.Equal(amount, (long)sent["LastAmount"]);
    }

    [Fact]
    public void MovesBlindSeeRaiseShowAndPackReachTheServer()
    {
        User[] s = T.Sit(0, 0, 2);
        T.StartRound(s);
        T.Turn(T.Me, s[0], 5, 100);
        Assert.Equal("Blind 100", Chaal);
        AssertMove(Move("chalBtn"), 5, 100);
        Assert.Equal(1, (int)T.Sent("PLAYERSTATUSUPDATE")["BlindCount"]);
        // Chips start at 100000 in StartRound, and the boot of 100 plus my blind of 100 leave
        // 99800.
        Assert.Equal(99800, Me.playerChips);
        // Three seated players pay a boot of 100 each (300), the turn push adds s[0]'s blind of
        // 100 (400), and my blind adds 100 more (500).
        Assert.Equal(500, GameManager.RoomPotAmount);
        Assert.True(Me.playerUI1.isOpen && !Me.playerUI2.isOpen);

        T.Turn(T.Me, s[2], 3, 200);
        AssertMove(Move("seeBtn"), 4, 200);
        Assert.True(Me.isCardSeen && !Me.seeBtn.gameObject.activeSelf);
        string shown = World.Do("call MyPlayerController showMyCardUI");
        Assert.Equal(3, shown.Split('\n').Count(l => l.Contains("/myCard") && l.Contains("[card] ")));
        // Seeing costs nothing, so chips stay at 99800, and the seen chaal then matches s[2]'s
        // 200.
        Assert.Equal(99800, Me.playerChips);
        Assert.Equal("Chaal 200", Chaal);
        AssertMove(Move("raiseBtn"), 3, 400);
        // A raise doubles the 200 chaal to 400, taking chips from 99800 to 99400.
        Assert.Equal(99400, Me.playerChips);

        T.Push("ONPLAYERSTATUSUPDATE", "{'PlayerUserId':'" + s[2].UserId + "','PlayerStatus':2,'PlayerLastAmount':0}");
        T.Turn(T.Me, s[0], 3, 400);
        Assert.True(Me.showBtn.gameObject.activeSelf && !Me.sideShowBtn.gameObject.activeSelf);
        AssertMove(Move("showBtn"), 6, 400);
        // Show is paid at the 400 stake (99400 − 400 = 99000), and the pack that follows costs
        // nothing.
        Assert.Equal(99000, Me.playerChips);
        T.Turn(T.Me, s[0], 3, 400);
        AssertMove(Move("packBtn"), 2, 0);
        Assert.Equal(99000, Me.playerChips);

        // After four blinds the next turn sees the cards once; later turns send no more SEECARD.
        T.StartRound(s);
        for (int i = 0; i < 4; i++)
        {
            T.Turn(T.Me, s[0], 5, 100);
            Move("chalBtn");
        }
        // Counts every logged PLAYERSTATUSUPDATE with status 4, the status the see move sends,
        // across the whole log.
        Func<int> seeCards = () => World.Log.Split('\n').Count(l => l.Contains("] PLAYERSTATUSUPDATE {") && l.Contains("\"Status\":4,"));
        int seen = seeCards();
        T.Turn(T.Me, s[0], 5, 100);
        World.Until(() => seeCards() > seen);
        T.Turn(T.Me, s[0], 5, 100);
        // Half a second gives a second automatic see time to be sent before the count is checked.
        World.Run(0.5f);
        Assert.Equal(seen + 1, seeCards());
    }

    [Fact]
    public void MovesChaalAmountFollowsThePreviousBetAndRaiseAndChipsAreLimited()
    {
        User[] s = T.Sit(0, 0, 2);
        T.StartRound(s);
        PlayerController pre = T.P(s[0]), prePre = T.P(s[2]);
        // s[0] is the player just before me and s[2] the one before that. The label follows pre's
        // last move: a blind of 150 gives "Blind 150", and a seen 200 gives "Blind 100".
        T.Turn(T.Me, s[0], 5, 150);
        Assert.Equal("Blind 150", Chaal);
        pre.SetPlayerStatus(3, 200);
        Assert.Equal("Blind 100", Chaal);
        pre.SetPlayerStatus(3, 12798);
        Assert.True(Me.raiseBtn.gameObject.activeSelf);
        pre.SetPlayerStatus(3, 12800);
        Assert.False(Me.raiseBtn.gameObject.activeSelf);

        Move("seeBtn");
        pre.SetPlayerStatus(5, 150);
        Assert.Equal("Chaal 300", Chaal);
        pre.SetPlayerStatus(1, 100);
        Assert.Equal("Chaal 200", Chaal);
        pre.SetPlayerStatus(3, 6400);
        Assert.True(Me.raiseBtn.gameObject.activeSelf);
        pre.SetPlayerStatus(3, 6500);
        Assert.False(Me.raiseBtn.gameObject.activeSelf);
        // When pre's last amount is 0, the chaal comes from prePre's 500.
        pre.SetPlayerStatus(3, 0);
        prePre.SetPlayerStatus(3, 500);
        Assert.Equal("Chaal 500", Chaal);

        pre.SetPlayerStatus(3, 300);
        // With 450 chips, a raise against 300 opens the purchase popup. With 250 chips, a chaal of
        // 300 does the same.
        Me.playerChips = 450;
        int sent = T.Count("] PLAYERSTATUSUPDATE {");
        World.Do("tap MyPlayerController raiseBtn");
        Assert.True(InAppPurchaseManager.intance.inAppPopup.isOpen);
        InAppPurchaseManager.intance.inAppPopup.CloseForcefully();
        Me.playerChips = 250;
        World.Do("tap MyPlayerController chalBtn");
        Assert.True(InAppPurchaseManager.intance.inAppPopup.isOpen);
        pre.SetPlayerStatus(3, 0);
        prePre.SetPlayerStatus(3, 0);
        // With no amount left to follow, show is refused. The count shows that nothing was sent,
        // and chips stay at 250.
        World.Do("call MyPlayerController OnShowbtn");
        World.Run(0.5f);
        Assert.Equal(sent, T.Count("] PLAYERSTATUSUPDATE {"));
        Assert.Equal(250, Me.playerChips);
        Me.playerChips = 400;
        pre.SetPlayerStatus(3, 300);
        // Once chips are 400, a chaal of 300 goes through.
        AssertMove(Move("chalBtn"), 3, 300);
    }

    [Fact]
    public void MovesSideShowIsAskedAcceptedAndDeclined()
    {
        User[] s = T.Sit(0, 0, 2);
        GameScene g = GameScene.intance;
        T.StartRound(s);
        string ask = "{'PlayerUserId':'" + s[2].UserId + "','PlayerStatus':7,'PlayerLastAmount':200}";
        // A status 7 push from s[2] asks me for a side show and opens the popup that names P2.
        T.Push("ONPLAYERSTATUSUPDATE", ask);
        Assert.True(g.sideShowPopup.isOpen);
        Assert.Equal("P2 request you for sideshow.", g.SS_detaile.text);
        // The accept reply carries status 8, the asker's id and seat, and joker value 12 from
        // StartRound.
        System.Text.Json.Nodes.JsonNode reply = Move("sideshowAccept", "SIDESHOWREPLAY");
        Assert.Equal(8, (int)reply["Status"]);
        Assert.Equal(s[2].UserId.ToString(), reply["SideShowUserId"].ToString());
        Assert.Equal(2, (int)reply["SideShowSitIndex"]);
        Assert.Equal(12, (int)reply["JokerValue"]);
        Assert.False(g.sideShowPopup.isOpen);

        // If the asker packs after asking, the open request popup closes.
        T.Push("ONPLAYERSTATUSUPDATE", ask);
        T.Push("ONPLAYERSTATUSUPDATE", "{'PlayerUserId':'" + s[2].UserId + "','PlayerStatus':2,'PlayerLastAmount':0}");
        Assert.False(g.sideShowPopup.isOpen);
        T.Push("ONPLAYERSTATUSUPDATE", ask);
        // A decline is sent as status 9 with the asker's id.
        reply = Move("sideshowDeclin", "SIDESHOWREPLAY");
        Assert.Equal(9, (int)reply["Status"]);
        Assert.Equal(s[2].UserId.ToString(), reply["SideShowUserId"].ToString());
        // The same request from s[0] opens no popup.
        T.Push("ONPLAYERSTATUSUPDATE", "{'PlayerUserId':'" + s[0].UserId + "','PlayerStatus':7,'PlayerLastAmount':200}");
        Assert.False(g.sideShowPopup.isOpen);

        T.Turn(T.Me, s[0], 3, 200);
        Assert.False(Me.sideShowBtn.gameObject.activeSelf);
        Move("seeBtn");
        Assert.True(Me.sideShowBtn.gameObject.activeSelf && !Me.showBtn.gameObject.activeSelf);
        AssertMove(Move("sideShowBtn"), 7, 200);
    }
}
