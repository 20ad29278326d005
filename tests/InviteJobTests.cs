/*
 * These tests cover invitations sent at the table and received at Home. SignInAtHome passes friend
 * ids to the sign-in through an environment variable. Invitation and Link build the JSON payload
 * and the base64 inviteData link that the client parses, while the server's Push sends the same
 * payload over the socket. Received invitations go into InviteFriendManager's list, which drives
 * its popup and Home's count.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 9 and 10: inviting friends at the table, and receiving, accepting and declining invitations.
public class InviteJobTests
{
    // A known Facebook user with those friends at Home.
    static User SignInAtHome(string friendIds)
    {
        User me;
        // The variable is read during sign-in and cleared in finally, so later sign-ins get no
        // friends.
        Environment.SetEnvironmentVariable("SIGNIN_FRIEND_IDS", friendIds);
        try
        {
            me = World.SignIn("Host");
            World.UntilHome(me);
        }
        finally
        {
            Environment.SetEnvironmentVariable("SIGNIN_FRIEND_IDS", null);
        }
        return me;
    }

    // Friends from the Facebook list that are online are listed (seated ones not selectable), invited, and the code shared.
    [Fact]
    public void AtTheTableOnlineFriendsAreListedInvitedAndTheCodeShared()
    {
        string palFb = World.NewSocialId(), seatedFb = World.NewSocialId();
        User pal, seated;
        Room room;
        lock (World.Server.Store.Lock)
        {
            pal = World.Server.Store.NewUser("Pal", palFb, 0, 1);
            seated = World.Server.Store.NewUser("Seated", seatedFb, 0, 2);
            room = World.Server.Store.NewRoom(2, 100, 0);
            // Seated occupies seat 3 of the room, so the list shows them but not as invitable.
            room.Seats[3] = new Seat { User = seated, SitIndex = 3, JoiningAmount = seated.Silver };
        }
        User me = SignInAtHome(palFb + "," + seatedFb);
        lock (World.Server.Store.Lock)
        {
            // Pal gets the host's socket, so an invite sent to pal arrives at this same client.
            // Seated's socket id matches no connection.
            pal.SocketId = me.SocketId;
            seated.SocketId = "gone";
        }
        World.Do("set HomeScene ETC_codeInput " + room.RoomId);
        World.Do("call HomeScene OnEnterTableCode");
        World.Until(() => World.Scene == "GameScene" && GameScene.intance.players.Any(p => p.isMyPlayer && p.isActive && p.playerId == me.UserId.ToString()));

        InviteFriendPopup inv = InviteFriendPopup.intance;
        World.Do("call InviteFriendPopup ShowInvitePopup");
        // Both friends are listed, each item named by its user id.
        World.Until(() => inv.content.childCount == 2 && inv.inviteBtn.activeSelf);
        InviteFriendItem[] items = inv.content.GetComponentsInChildren<InviteFriendItem>(true);
        InviteFriendItem palItem = items.Single(i => i.name == pal.UserId.ToString()), seatedItem = items.Single(i => i.name == seated.UserId.ToString());
        Assert.Equal("Pal", palItem.playerName.text);
        Assert.False(seatedItem.isInvite.interactable);
        Assert.Equal("Table Code : " + room.RoomId, inv.tableCodeText.text);

        palItem.isInvite.isOn = true;
        World.Do("tap InviteFriendPopup inviteBtn");
        // The invitation comes back carrying the room, boot 100 and the inviter's name.
        World.Until(() => InviteFriendManager.intance.invitationList.Count == 1);
        InvitationItem got = InviteFriendManager.intance.invitationList[0];
        Assert.Equal(room.RoomId, got.roomId);
        Assert.Equal(100, got.bootAmount);
        Assert.Equal("Host", got.playerName);

        // Each printed share, from its prefix to the next one.
        string[] shared = System.Text.RegularExpressions.Regex.Split(World.Printed(() =>
        {
            World.Do("call InviteFriendPopup onShareTableCode");
            World.Do("call InviteFriendPopup onShareOnWhatsAppTableCode");
            World.Do("call InviteFriendPopup onShareOnFBTableCode");
        }), "(?=Share: |Share on WhatsApp: |FB share link: )");
        foreach (string prefix in new[] { "Share: ", "Share on WhatsApp: ", "FB share link: " })
            Assert.Contains(shared, l => l.StartsWith(prefix) && l.Contains("inviteData"));
        Assert.Contains(shared, l => l.StartsWith("Share: ") && l.Contains("Table code : " + room.RoomId));
    }

    /// <summary>
    /// Builds the invitation JSON the client reads from links and pushes, with fixed gender, avatar
    /// and profile fields.
    /// </summary>
    static string Invitation(string roomId, long boot, long currency, string name, string userId)
    {
        return "{\"RoomId\":\"" + roomId + "\",\"UserId\":\"" + userId + "\",\"RoomBootAmount\":" + boot + ",\"CurrencyType\":" + currency
            + ",\"PlayerName\":\"" + name + "\",\"PlayerGender\":0,\"PlayerAvatarIndex\":1,\"ProfileType\":1,\"ProfileImage\":\"\",\"FacebookId\":\"\"}";
    }

    /// <summary>
    /// Wraps the JSON, as UTF-8 in base64, in the inviteData query of a link command.
    /// </summary>
    static string Link(string json)
    {
        return "link http://www.cardgame.example/?inviteData=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));
    }

    // A link (not our own) and a pushed invitation are listed; declining keeps the popup for the other, accepting joins its room.
    [Fact]
    public void InvitationsFromALinkAndThePushAreListedDeclinedOrAcceptedIntoTheRoom()
    {
        Room linked, pushed;
        lock (World.Server.Store.Lock)
        {
            linked = World.Server.Store.NewRoom(2, 100, 0);
            pushed = World.Server.Store.NewRoom(3, 50, 1);
        }
        User me = SignInAtHome(null);
        InviteFriendManager m = InviteFriendManager.intance;
        m.invitationList.Clear();
        World.Do(Link(Invitation(linked.RoomId, 100, 0, "Linker", "1")));
        // An invitation carrying the host's own user id is dropped, so the list still holds two
        // after half a second.
        World.Do(Link(Invitation(linked.RoomId, 100, 0, "Myself", me.UserId.ToString())));
        World.Server.Push(me.UserId.ToString(), "ONINVITEFRIEND", Invitation(pushed.RoomId, 50, 1, "Pusher", "2"));
        World.Until(() => m.invitationList.Count == 2);
        World.Run(0.5f);
        Assert.Equal(2, m.invitationList.Count);
        Assert.True(m._popup.isOpen);
        Assert.Equal("2", HomeScene.intance.invitationText.text);
        InvitationItem fromLink = m.invitationList.Single(i => i.playerName == "Linker"), fromPush = m.invitationList.Single(i => i.playerName == "Pusher");
        // Silver invitations show the blue circle before the boot, and gold ones the red.
        Assert.Contains("\U0001F535100", fromLink.playerDetail.text);
        Assert.Contains("\U0001F53450", fromPush.playerDetail.text);

        // Declining one removes it, keeps the popup open for the other and lowers Home's count to
        // 1.
        fromLink.noBtn.onClick.Invoke();
        Assert.Single(m.invitationList);
        Assert.True(m._popup.isOpen);
        Assert.Equal("1", HomeScene.intance.invitationText.text);

        GameManager.CurrencyType = 0;
        fromPush.yesBtn.onClick.Invoke();
        Assert.Empty(m.invitationList);
        World.Until(() => World.Scene == "GameScene" && pushed.SeatOf(me) != null && GameManager.RoomId == pushed.RoomId);
    }

    // Rule: accepting needs boot x 128 chips; a refused invitation is removed with a toast, no join and Home's count refreshed.
    [Fact]
    public void AcceptingNeedsAtLeast128BootsOfChipsAndARefusedInvitationIsGone()
    {
        SignInAtHome(null);
        InviteFriendManager m = InviteFriendManager.intance;
        m.invitationList.Clear();
        GameManager.goToInvitation = false;
        GameManager.CurrencyType = 0;
        // 64,000 chips is exactly 500 × 128, so boot 501 needs 64,128 and is refused, while boot
        // 500 is accepted.
        GameManager.Silver = 64000;
        World.Do(Link(Invitation("700001", 501, 0, "Rich", "1")));
        World.Until(() => m.invitationList.Count == 1);
        m.invitationList[0].yesBtn.onClick.Invoke();
        Assert.Empty(m.invitationList);
        World.Run(1);
        Assert.False(m._popup.isOpen);
        Assert.False(GameManager.goToInvitation);
        // The refused invitation is removed, the popup closes, and Home's count reads 0 with its
        // container hidden.
        Assert.Contains("sufficient chips", World.Toast());
        Assert.Equal("HomeScene", World.Scene);
        Assert.Equal("0", HomeScene.intance.invitationText.text);
        Assert.False(HomeScene.intance.invitationContainer.activeSelf);

        World.Do(Link(Invitation("700002", 500, 0, "Fair", "1")));
        World.Until(() => m.invitationList.Count == 1);
        m.invitationList[0].yesBtn.onClick.Invoke();
        // Acceptance records the pending join in goToInvitation and the room id.
        Assert.True(GameManager.goToInvitation);
        Assert.Equal("700002", GameManager.goToInvitationRoomId);
    }
}
