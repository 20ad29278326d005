/*
 * Drives the game table by pushing server events to the signed-in client and checking seats,
 * turns, the timer, the pot and chips. Sit builds a room with the given seats taken and joins it,
 * and StartRound and Turn build ONUPDATEGAMESTATUS and ONTURNCHANGE pushes. Push waits until the
 * client logs that it handled the event, and Count and Sent read the shared World log. The helpers
 * are static and keep the signed-in user in Me, so other test classes reuse them after calling
 * Sit.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The game table driven by the server's pushes; its seat, turn, timer and pot rules.
public class TableJobTests : IDisposable
{
    public TableJobTests() { World.Capture(); }

    public void Dispose() { World.Release(); }

    static string Log { get { return World.Log; } }

    /// <summary>
    /// Set by Sit and read by the other helpers, so it holds the right user only after Sit has run
    /// in the current test.
    /// </summary>
    internal static User Me;

    /// <summary>Signs in a new user at Home, seats players named after their seat in a new room of boot 100, and joins it.</summary>
    internal static User[] Sit(long roomType, params int[] others)
    {
        // Indexed by seat number (0–4). Seats nobody takes stay null, and Sit fills in my seat
        // once the server has placed me.
        User[] seats = new User[5];
        Room room = null;
        Me = World.SignIn("Me", true, (st, me) =>
        {
            room = st.NewRoom(roomType, 100, 0);
            foreach (int s in others)
            {
                // Each other player is named P plus the seat number, which later checks rely on,
                // as in "P0 says : hello".
                seats[s] = st.NewUser("P" + s, string.Empty, s % 2, s);
                seats[s].SocketId = "away";
                room.Seats[s] = new Seat { User = seats[s], SitIndex = s, JoiningAmount = seats[s].Silver };
            }
        });
        World.UntilHome(Me);
        GameManager.RoomId = room.RoomId;
        GeneralFunction.intance.LoadSceneWithLoadingScreen("GameScene");
        // Waits until the new scene's own player is this user, not just until the scene name
        // changes.
        World.Until(() => World.Scene == "GameScene" && GameScene.intance.myPlayer.playerId == Me.UserId.ToString());
        seats[GameScene.intance.myPlayer.sitIndex] = Me;
        return seats;
    }

    /// <summary>Pushes the event (single quotes for double) to me and runs frames until the table has handled it.</summary>
    internal static void Push(string evt, string json)
    {
        // Counts "Server " lines before pushing and waits for a new one. Another 0.1 s of frames
        // then lets the handler finish before the log is checked for exceptions.
        int before = Count("Server ");
        // Single quotes become double quotes so payloads can be written inline, and the push must
        // reach exactly one socket.
        Assert.Equal(1, World.Server.Push(Me.UserId.ToString(), evt, json.Replace('\'', '"')));
        World.Until(() => Count("Server ") > before);
        World.Run(0.1f);
        Assert.DoesNotContain("[Exception]", Log);
    }

    /// <summary>
    /// Counts overlapping occurrences too, because each search restarts one character further on;
    /// "aa" in "aaa" counts 2.
    /// </summary>
    internal static int Count(string s) { string l = Log; int n = 0; for (int i = l.IndexOf(s); i >= 0; i = l.IndexOf(s, i + 1)) n++; return n; }

    /// <summary>The last payload the server got for that event.</summary>
    internal static JsonNode Sent(string evt)
    {
        // Takes the last matching line and parses from its first '{', so earlier sends of the same
        // event are ignored.
        string line = Log.Split('\n').Last(l => l.Contains("] " + evt + " {"));
        return JsonNode.Parse(line.Substring(line.IndexOf('{')));
    }

    /// <summary>
    /// Single throws unless exactly one player holds this user's id.
    /// </summary>
    internal static PlayerController P(User u) { return GameScene.intance.players.Single(p => p.playerId == u.UserId.ToString()); }

    [Fact]
    public void TableJoinPlaysARoundAndGoesToLobby()
    {
        User[] s = Sit(0, 0, 1, 2);
        GameScene g = GameScene.intance;
        Assert.Equal(3, g.myPlayer.sitIndex);
        // With me at seat 3, players is ordered 1,2,3,4,0, putting my seat at index 2 with the
        // rest following in seat order and wrapping round.
        Assert.Equal(new long[] { 1, 2, 3, 4, 0 }, g.players.Select(p => p.sitIndex));
        Assert.Equal(new[] { true, true, true, false, true }, g.players.Select(p => p.isActive));
        Assert.Same(g.players[4], P(s[0]));
        Assert.Equal("New round starting soon...", g.messageText.text);
        Assert.True(g.switchTableBtn.activeSelf);

        Push("ONUPDATEGAMESTATUS", "{'GameStatus':2,'UserData':[" + string.Join(",", new[] { 0, 1, 2, 3 }.Select(i => "{'SitIndex':" + i + ",'PlayerChips':100000,'RoundTotal':0,'RoundWin':0,'JoiningAmount':100000,'SocketId':''}"))
            + "],'DealUserId':'" + s[0].UserId + "','DealSitIndex':0,'VariationType':0,'Joker':{'Type':1,'Value':2},'PlayerStatus':1,'BootAmount':100,'PlayerCards':" + Cards(14, 3, 9) + "}");
        // Four players each pay a boot of 100, so the pot reads 400 and my 100000 becomes 99900.
        Assert.Equal("400", g.messageText.text);
        Assert.Equal(99900, g.myPlayer.playerChips);
        Assert.True(GameManager.isDealing);
        World.Run(3);
        Assert.All(g.players.Where(p => p.isActive), p => Assert.All(p._model.cards3d, c => Assert.True(c.gameObject.activeSelf)));
        // My cards 14, 3 and 9 show as Three, Nine and Ace.
        Assert.Equal(new[] { CardValue.Three, CardValue.Nine, CardValue.Ace }, g.myCards.Select(c => c.card.Value));

        Push("ONTURNCHANGE", "{'CurrentPlayerSitIndex':3,'CurrentPlayerId':'" + Me.UserId + "','LastPlayerId':'" + s[2].UserId + "','LastPlayerStatus':5,'LastPlayerAmount':100}");
        MyPlayerController me = (MyPlayerController)g.myPlayer;
        // The turn push charges s[2]'s last blind of 100, taking the pot from 400 to 500.
        Assert.Equal("500", g.messageText.text);
        Assert.Equal("Blind " + GameManager.CurrentCoinSprite + "100", P(s[2]).messageLbl.text);
        Assert.True(me.playerUI2.isOpen && me.seeBtn.gameObject.activeSelf && !GameManager.isDealing);
        Assert.Equal("Blind 100", me.chalBtn.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        World.Run(2);
        // Two seconds into my turn, the timer fill has dropped from full to between 0.9 and 0.99.
        Assert.InRange(g.timerFill.fillAmount, 0.9f, 0.99f);

        Push("ONPLAYERSTATUSUPDATE", "{'PlayerUserId':'" + s[1].UserId + "','PlayerStatus':2,'PlayerLastAmount':0}");
        Assert.True(P(s[1]).isPacked);
        Assert.Equal("Packed", P(s[1]).messageLbl.text);
        Push("ONCHATMESSAGERECEIVE", "{'UserId':'" + s[0].UserId + "','Message':'hello'}");
        Assert.EndsWith("P0 says : hello", ChatManager.intance.chatLogText.text);
        Push("ONSHOWCARDS", "{'Users':[{'UserId':'" + s[0].UserId + "','Result':{'baseCard':" + Cards(5, 6, 7) + "}}]}");
        Assert.True(P(s[0]).card2dContainer.activeSelf);
        Assert.Equal(CardValue.Seven, P(s[0]).cards2d[2].card.Value);

        Push("ONSHOWRESULT", "{'Users':[{'UserId':'" + Me.UserId + "','WinAmount':600,'Result':{'cards':" + Cards(14, 3, 9) + "}},{'UserId':'" + s[0].UserId + "','WinAmount':0,'Result':{'cards':" + Cards(5, 6, 7) + "}}]}");
        Assert.Equal("Me won this round", g.messageText.text);
        // A WinAmount of 600 on top of 99900 gives 100500.
        Assert.Equal(100500, me.playerChips);
        Assert.Equal(CardValue.Ace, g.winnerCards[2].card.Value);
        Assert.Equal(1, GameManager.RoomGameStatus);
        Assert.Contains("Speak: Me has won this round.", Log);

        Push("GOTOLOBBY", "{'Message':'Table closed'}");
        World.Until(() => World.Scene == "HomeScene");
        // After GOTOLOBBY the server no longer holds me in a room.
        lock (World.Server.Store.Lock)
            Assert.Null(World.Server.Store.RoomOf(Me));
    }

    internal static string Cards(params int[] values)
    {
        // Card i gets Type i+1, so the three cards have types 1, 2 and 3 and the given values.
        return "[" + string.Join(",", values.Select((v, i) => "{'Type':" + (i + 1) + ",'Value':" + v + "}")) + "]";
    }

    /// <summary>A round starts with every seated player in it, boot 100, dealt by the player at the lowest seat.</summary>
    internal static void StartRound(User[] s, long variation = 0)
    {
        // The first non-null entry deals, and since the array is indexed by seat, that is the
        // lowest occupied seat.
        User dealer = s.First(u => u != null);
        // UserData lists only the occupied seats, each with 100000 chips, and the joker is type 3
        // with value 12.
        Push("ONUPDATEGAMESTATUS", "{'GameStatus':2,'UserData':[" + string.Join(",", Enumerable.Range(0, 5).Where(i => s[i] != null).Select(i => "{'SitIndex':" + i + ",'PlayerChips':100000,'RoundTotal':0,'RoundWin':0,'JoiningAmount':100000,'SocketId':''}"))
            + "],'DealUserId':'" + dealer.UserId + "','DealSitIndex':" + Array.IndexOf(s, dealer) + ",'VariationType':" + variation + ",'Joker':{'Type':3,'Value':12},'PlayerStatus':1,'BootAmount':100,'PlayerCards':" + Cards(14, 3, 9) + "}");
    }

    internal static void Turn(User to, User last, int lastStatus, long lastAmount)
    {
        Push("ONTURNCHANGE", "{'CurrentPlayerSitIndex':" + P(to).sitIndex + ",'CurrentPlayerId':'" + to.UserId + "','LastPlayerId':'" + last.UserId + "','LastPlayerStatus':" + lastStatus + ",'LastPlayerAmount':" + lastAmount + "}");
    }

    [Fact]
    public void TableRejoinMidRoundRestoresStatusesTurnTimerAndVariationChoice()
    {
        User[] s = Sit(0, 0, 2);
        string roomId = GameManager.RoomId;
        // Replaces the room's state on the server, reloads GameScene, and waits for a new
        // GameScene instance whose own player is me.
        Func<string, GameScene> rejoin = json =>
        {
            GameScene old = GameScene.intance;
            World.Server.SetRoom(roomId, json.Replace('\'', '"'));
            GeneralFunction.intance.LoadSceneWithLoadingScreen("GameScene");
            World.Until(() => GameScene.intance != old && GameScene.intance.myPlayer.playerId == Me.UserId.ToString());
            return GameScene.intance;
        };
        // The room is mid-round: seat 0 has packed, seat 1 (me) has seen for 200 and holds cards,
        // and seat 2 is blind at 100. The turn is at seat 1 with Timer 10, and the pot is 700.
        GameScene g = rejoin("{'GameStatus':2,'PotAmount':700,'CurrentPlayerSitIndex':1,'Timer':10,'DealSitIndex':2,'UserData':[{'SitIndex':0,'PlayerStatus':2},"
            + "{'SitIndex':1,'PlayerStatus':3,'PlayerLastAmount':200,'Cards':" + Cards(14, 3, 9) + "},{'SitIndex':2,'PlayerStatus':5,'PlayerLastAmount':100}]}");
        World.Run(0.3f);
        MyPlayerController me = (MyPlayerController)g.myPlayer;
        Assert.True(P(s[0]).isPacked);
        Assert.Equal("Blind " + GameManager.CurrentCoinSprite + "100", P(s[2]).messageLbl.text);
        Assert.True(me.isCardSeen && me.playerUI2.isOpen && !me.seeBtn.gameObject.activeSelf);
        Assert.Equal("Chaal 200", me.chalBtn.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("700", g.messageText.text);
        // With Timer 10 the fill is (38 − 10) / 38 ≈ 0.737, checked to three places.
        Assert.Equal(28f / 38, g.timerFill.fillAmount, 3);
        // DealSitIndex 2 places the deal coin at s[2]'s coin position.
        Assert.Equal(P(s[2]).dealCoinPosition.position, g.dealCoin.transform.position);

        // Status 3 with Timer 5 and the dealer at seat 0 opens the watch popup, which shows 15 and
        // names the player choosing.
        rejoin("{'GameStatus':3,'Timer':5,'DealSitIndex':0,'CurrentPlayerSitIndex':0}");
        World.Run(0.1f);
        Assert.True(VariationPopupManager.intance.variationPopup.isOpen);
        Assert.Equal("15", VariationPopupManager.intance.otherTimerText.text);
        Assert.Equal("P0 is selecting variation.", VariationPopupManager.intance.playerDetailText.text);
    }

    [Fact]
    public void TableNeighboursWrapAndTheBackButtonWaitsForMyTurn()
    {
        User[] s = Sit(0, 1, 2, 4);
        GameScene g = GameScene.intance;
        Assert.Equal(new long[] { 3, 4, 0, 1, 2 }, g.players.Select(p => p.sitIndex));
        StartRound(s);
        PlayerController me = g.myPlayer, p1 = P(s[1]), p2 = P(s[2]), p4 = P(s[4]);
        // Neighbours wrap round the seat numbers and skip empty seat 3. Before me is seat 4, after
        // seat 4 is me, and before seat 4 is seat 2.
        Assert.Same(p4, g.PrePlayingPlayer(me));
        Assert.Same(me, g.NextPlayingPlayer(p4));
        Assert.Same(p2, g.PrePlayingPlayer(p4));
        p1.SetPlayerStatus(2);
        // Once seat 1 has packed, the next playing player after me skips it and is seat 2.
        Assert.Same(p2, g.NextPlayingPlayer(me));
        Assert.Same(me, g.PrePlayingPlayer(p2));
        Assert.Same(p1, g.NextPlayingPlayer(p1));

        Turn(s[0], s[4], 1, 0);
        World.Do("call GameScene OnBackBtn");
        Assert.False(g.backMenuPopup.isOpen);
        Assert.Contains("Toast : Please wait for you turn end!", Log);
        Turn(s[2], s[0], 5, 100);
        World.Do("call GameScene OnBackBtn");
        Assert.True(g.backMenuPopup.isOpen);
        Turn(s[0], s[2], 5, 100);
        Assert.False(g.backMenuPopup.isOpen);
        me.SetPlayerStatus(2);
        World.Do("call GameScene OnBackBtn");
        Assert.True(g.backMenuPopup.isOpen);
    }

    [Fact]
    public void TableTimerTapsTheNextPlayerThriceAndThinksAtSeventyPercent()
    {
        User[] s = Sit(0, 0, 2);
        StartRound(s);
        Turn(s[2], s[0], 5, 100);
        Func<bool> thinking = () => (bool)typeof(GameScene).GetField("isThinkAnimationPlay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameScene.intance);
        Func<int> taps = () => Count("[sound] tapOnTableSound");
        // The turn is at s[2]; times are counted from then. Thinking starts between 11 and 12 s.
        // Table taps come between 18 and 20 s, between 20 and 27 s and between 27 and 30 s, and no
        // fourth tap comes by 42 s.
        World.Run(11);
        Assert.False(thinking());
        World.Run(1);
        Assert.True(thinking());
        World.Run(6);
        Assert.Equal(0, taps());
        World.Run(2);
        Assert.Equal(1, taps());
        World.Run(7);
        Assert.Equal(2, taps());
        World.Run(3);
        Assert.Equal(3, taps());
        World.Run(12);
        Assert.Equal(3, taps());
        Assert.Equal(0, Count("[sound] clockTickSound"));
    }

    [Fact]
    public void TablePotIsChargedOnlyByBetsAndFullPotIsCelebrated()
    {
        User[] s = Sit(0, 0, 2);
        GameScene g = GameScene.intance;
        StartRound(s);
        PlayerController p = P(s[0]), me = g.myPlayer;
        foreach (int st in Enumerable.Range(0, 16))
        {
            p.playerChips = 1000;
            GameManager.RoomPotAmount = 500;
            GameManager.RoomTips = 0;
            p.SetPlayerStatus(st, 100, true);
            // Statuses 1, 3, 5, 6, 7 and 15 charge the player 100, 13 gives 100 back, and the rest
            // charge nothing. Status 15 goes to RoomTips rather than the pot, and 13 takes its 100
            // from the pot, so 500 becomes 400.
            long charged = new[] { 1, 3, 5, 6, 7, 15 }.Contains(st) ? 100 : st == 13 ? -100 : 0;
            Assert.Equal(1000 - charged, p.playerChips);
            Assert.Equal(500 + (st == 15 ? 0 : charged), GameManager.RoomPotAmount);
            Assert.Equal(st == 15 ? 100 : 0, GameManager.RoomTips);
        }
        // My own status update with the same arguments leaves the pot at 500.
        me.SetPlayerStatus(3, 100, true);
        Assert.Equal(500, GameManager.RoomPotAmount);

        string result = "{'Users':[{'UserId':'" + s[0].UserId + "','WinAmount':700,'Result':{'cards':" + Cards(2, 3, 4) + "}},{'UserId':'" + Me.UserId + "','WinAmount':0,'Result':{'cards':" + Cards(5, 6, 8) + "}}]}";
        // A pot of 102399 ends the round normally. A pot of 102400 is celebrated as full: the
        // congratulation, fullPotSound and a pot reset to 0.
        GameManager.RoomPotAmount = 102399;
        Push("ONSHOWRESULT", result);
        Assert.Contains("Speak: P0 has won this round.", Log);
        GameManager.RoomPotAmount = 102400;
        Push("ONSHOWRESULT", result);
        Assert.Contains("Speak: congratulations P0", Log);
        Assert.Contains("[sound] fullPotSound", Log);
        Assert.Equal(0, GameManager.RoomPotAmount);
    }

    [Fact]
    public void TablePlayersComeAndGoDealerTipsPrivateMessageAndSwitchTable()
    {
        User[] s = Sit(0, 0, 4);
        GameScene g = GameScene.intance;
        User pal, next;
        lock (World.Server.Store.Lock)
        {
            next = World.Server.Store.NewUser("Next", string.Empty, 0, 1);
            pal = World.Server.Store.NewUser("Pal", string.Empty, 0, 2);
            pal.SocketId = Me.SocketId;
        }
        // Pal joins at seat 3, which lands at players[4] in the ordering around my seat.
        Push("ONPLAYERJOIN", World.Server.Store.SeatJson(new Room(), new Seat { User = pal, SitIndex = 3, JoiningAmount = 100000 }).ToJsonString());
        Assert.Same(g.players[4], P(pal));

        // DealerId 1 shows "Dealer 2", and the 500 price comes off s[0]'s 100000.
        Push("ONCHANGEDEALER", "{'DealerId':1,'UserId':'" + s[0].UserId + "','DealerPrice':500}");
        Assert.Equal("Dealer 2", DealerManager.intance.dealerNameText.text);
        Assert.Equal(99500, P(s[0]).playerChips);
        // A tip of 50 (status 15) takes s[0] to 99450 and shows on the dealer.
        Push("ONPLAYERSTATUSUPDATE", "{'PlayerUserId':'" + s[0].UserId + "','PlayerStatus':15,'PlayerLastAmount':50}");
        Assert.Equal(99450, P(s[0]).playerChips);
        Assert.Equal("Tips : " + GameManager.CurrentCoinSprite + " 50", DealerManager.intance.dealerTipsText.text);

        g.ShowPorfilePopup(P(s[0]));
        // s[0]'s loss is the 500 dealer price plus the 50 tip, 550.
        Assert.Equal("Loss : " + GameManager.CurrentCoinSprite + " 550", g.PP_playerWinAmount.text);
        g.ShowPorfilePopup(g.myPlayer);
        Assert.False(g.PP_MessageBtn.activeSelf);
        g.ShowPorfilePopup(P(pal));
        Assert.StartsWith("tapped", World.Do("tap GameScene PP_MessageBtn"));
        World.Do("set GameScene PP_privateMessageInput hello pal");
        Assert.StartsWith("tapped", World.Do("tap GameScene PP_sendMessageBtn"));
        World.Until(() => ChatManager.intance.chatLogText.text.EndsWith("Me says : hello pal"));
        Assert.Equal(pal.UserId.ToString(), Sent("SENDCHATMESSAGE")["ReceiverId"].ToString());

        // Makes s[4] the dealer so the coin shows. When s[4] leaves, players[0] goes inactive and
        // the coin is hidden.
        Push("ONUPDATEGAMESTATUS", "{'GameStatus':3,'DealUserId':'" + s[4].UserId + "','DealSitIndex':4}");
        Assert.True(g.dealCoin.activeSelf);
        Push("ONPLAYERLEAVE", "{'UserId':'" + s[4].UserId + "'}");
        Assert.False(g.players[0].isActive);
        Assert.False(g.dealCoin.activeSelf);
        // The next player in that seat has one chip stack, not the leaver's too.
        Push("ONPLAYERJOIN", World.Server.Store.SeatJson(new Room(), new Seat { User = next, SitIndex = 4, JoiningAmount = 100000 }).ToJsonString());
        Assert.Same(g.players[0], P(next));
        Assert.Equal(1, g.players[0].chipContainer.childCount);

        string old = GameManager.RoomId;
        World.Do("call GameScene OnSwitchTable");
        World.Until(() => World.Scene == "HomeScene");
        // Switching passes through Home to a different room, and the wait allows 30 s. The server
        // must then hold me in the room the client shows.
        World.Until(() => World.Scene == "GameScene" && GameManager.RoomId != old && GameScene.intance.myPlayer.playerId == Me.UserId.ToString(), 30);
        lock (World.Server.Store.Lock)
            Assert.Equal(GameManager.RoomId, World.Server.Store.RoomOf(Me).RoomId);
    }
}

// The dealer picks the variation within the timer; the others see who is choosing.
public class VariationJobTests : IDisposable
{
    public VariationJobTests() { World.Capture(); }

    public void Dispose() { World.Release(); }

    [Fact]
    public void VariationDealerChoosesInTimeOthersWatchAndTheRoundShowsIt()
    {
        User[] s = TableJobTests.Sit(1, 0);
        GameScene g = GameScene.intance;
        VariationPopupManager v = VariationPopupManager.intance;
        TableJobTests.Push("ONUPDATEGAMESTATUS", "{'GameStatus':3,'DealUserId':'" + TableJobTests.Me.UserId + "','DealSitIndex':1}");
        Assert.True(v.variationSelectionPopup.isOpen);
        Assert.False(v.variationPopup.isOpen);
        // Five seconds in, timerText reads 15.
        World.Run(5);
        Assert.Equal("15", v.timerText.text);
        World.Do("call VariationPopupManager OnSelectVariation 2");
        World.Until(() => World.Log.Contains("] SELECTVARIATION {"));
        Assert.Equal(2, (int)TableJobTests.Sent("SELECTVARIATION")["VariationType"]);
        World.Run(0.5f);
        Assert.False(v.variationSelectionPopup.isOpen);

        // Once another player deals, the watch popup opens and names P0. It is still open at 18 s
        // and closed by 20 s.
        TableJobTests.Push("ONUPDATEGAMESTATUS", "{'GameStatus':3,'DealUserId':'" + s[0].UserId + "','DealSitIndex':0}");
        TableJobTests.Push("ONUPDATEGAMESTATUS", "{'GameStatus':3,'DealUserId':'" + s[0].UserId + "','DealSitIndex':0}");
        Assert.True(v.variationPopup.isOpen);
        Assert.Equal("P0 is selecting variation.", v.playerDetailText.text);
        World.Run(18);
        Assert.True(v.variationPopup.isOpen);
        World.Run(2);
        Assert.False(v.variationPopup.isOpen);

        // Variation 2 shows JOKER, and the joker card takes StartRound's value 12, which reads as
        // a Queen.
        TableJobTests.StartRound(s, 2);
        Assert.Equal("JOKER", g.variationText.text);
        Assert.True(g.variationText.gameObject.activeSelf && g.jokerObject.gameObject.activeSelf);
        Assert.Equal(CardValue.Queen, g.jokerObject.card.Value);
    }
}
