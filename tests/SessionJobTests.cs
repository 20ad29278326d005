/*
 * Checks how the client answers the server over the socket session. It covers LOGIN replies that
 * rejoin a room, refresh Home or show maintenance, and pushes that change chips or log out. It
 * also covers the network overlay, pause and resume, Escape, and the shared confirm dialog and
 * toast. Tests sign in through World and change the server's store only inside its lock. They then
 * trigger the client with World.Do and wait for the visible result with World.Until.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 4 and 19: socket login and routing, keeping the session.
public class SessionJobTests
{
    // LOGIN routing: a seat in a room rejoins it; at Home the reply refreshes in place, with the daily bonus only when one is given.
    [Fact]
    public void LoginRejoinsARoomOrRefreshesHomeWithTheDailyBonus()
    {
        Room room = null;
        // The callback seats the new user in seat 2 of a fresh room before the client logs in, so
        // the first LOGIN reply finds that seat and rejoins.
        User me = World.SignIn("Kiran", true, (s, u) =>
        {
            room = s.NewRoom(0, 100, 0);
            room.Seats[2] = new Seat { User = u, SitIndex = 2, JoiningAmount = u.Silver };
        });
        World.Until(() => World.Scene == "GameScene" && GameScene.intance.myPlayer.isActive);
        Assert.Equal(room.RoomId, GameManager.RoomId);

        // Server state is changed only under the store's lock. Freeing the seat sends the next
        // LOGIN to Home rather than to the room.
        lock (World.Server.Store.Lock)
        {
            room.Seats[2] = null;
            me.LastBonusDay = DateTime.Today.AddDays(-1);
        }
        World.Do("call GeneralFunction EmitLogin");
        World.UntilHome(me);

        // Moving the last bonus day back to yesterday again is what the test pairs with a login
        // that opens the daily bonus.
        lock (World.Server.Store.Lock)
            me.LastBonusDay = DateTime.Today.AddDays(-1);
        // The view is shown before the login so the test can check that a good LOGIN reply hides
        // it.
        GeneralFunction.intance.maintenanceView.SetActive(true);
        World.Do("call GeneralFunction EmitLogin");
        World.Until(() => HomeScene.intance.dailyBonus.isOpen);
        Assert.Equal("HomeScene", World.Scene);
        Assert.False(GeneralFunction.intance.maintenanceView.activeSelf);
        Assert.Contains("3000 chips and 1 Diamonds", HomeScene.intance.dailyBonusMessage.text);
        Assert.Equal(me.Silver.ToString("N0"), HomeScene.intance.profilePopupSilver.text);

        // LastBonusDay is not reset this time. The third login is expected to clear maintenance
        // without reopening the bonus.
        HomeScene.intance.dailyBonus.CloseForcefully();
        GeneralFunction.intance.maintenanceView.SetActive(true);
        World.Do("call GeneralFunction EmitLogin");
        World.Until(() => !GeneralFunction.intance.maintenanceView.activeSelf);
        Assert.False(HomeScene.intance.dailyBonus.isOpen);
    }

    // LOGIN and GETUSERDETAIL: 405 shows maintenance with the server's message; another status logs out to Login with a toast.
    [Fact]
    public void MaintenanceShowsItsMessageAndAnotherStatusLogsOut()
    {
        User me = World.SignIn("Kiran");
        World.UntilHome(me);
        try
        {
            // The finally block clears the flag even when an assertion fails, so the store is not
            // left in maintenance.
            lock (World.Server.Store.Lock) World.Server.Store.Maintenance = true;
            World.Do("call GeneralFunction EmitLogin");
            World.Until(() => GeneralFunction.intance.maintenanceView.activeSelf);
            Assert.Contains("maintenance", GeneralFunction.intance.maintenanceView.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("HomeScene", World.Scene);
            lock (World.Server.Store.Lock) { World.Server.Store.Maintenance = false; me.Silver = 777; }
            // A GETUSERDETAIL sent after maintenance ends hides the view and loads the new silver
            // of 777.
            World.Do("call GeneralFunction UpdateUserDetail");
            World.Until(() => !GeneralFunction.intance.maintenanceView.activeSelf);
            Assert.Equal(777, GameManager.Silver);
        }
        finally
        {
            lock (World.Server.Store.Lock) World.Server.Store.Maintenance = false;
        }
        // A user id the store holds no user for makes LOGIN answer with another status, which logs
        // out to Login with a toast.
        GameManager.UserId = "999999999";
        World.Do("call GeneralFunction EmitLogin");
        World.Until(() => World.Scene == "Login");
        Assert.False(GameManager.isLogin);
        Assert.Equal("User not found. Please login again.", World.Toast());
    }

    // Logging out closes the socket, so the next account's Home connects and logs in again; the first user is offline.
    [Fact]
    public void LoggingOutThenInAsAnotherUserLogsTheNewUserIn()
    {
        User first = World.SignIn("Kiran");
        World.UntilHome(first);
        World.Do("call HomeScene Logout");
        World.Until(() => World.Scene == "Login");
        string sid = World.NewSocialId();
        User second;
        lock (World.Server.Store.Lock)
            second = World.Server.Store.NewUser("Asha", sid, 0, 0);
        // Sets the social id the sign-in is expected to use, so LoginFB comes back as the second
        // user.
        Environment.SetEnvironmentVariable("SIGNIN_USER_ID", sid);
        World.Do("call FBManger LoginFB");
        World.UntilHome(second);
        Assert.Equal(second.UserId.ToString(), GameManager.UserId);
        // Logging out closed the first user's socket, so the server holds no socket id for that
        // user.
        Assert.Null(first.SocketId);
    }

    // UPDATECHIPS refreshes the chips and Home; UNAUTHORIZED resets the user and goes to Login with the server's message.
    [Fact]
    public void UpdateChipsAndUnauthorizedPushes()
    {
        User me = World.SignIn("Kiran");
        World.UntilHome(me);
        // The push reaches exactly one socket, the one this client holds.
        Assert.Equal(1, World.Server.Push(me.UserId.ToString(), "UPDATECHIPS", "{\"Gold\":12,\"Silver\":34567,\"Diamonds\":8}"));
        World.Until(() => GameManager.Silver == 34567);
        Assert.Equal(12, GameManager.Gold);
        Assert.Equal(8, GameManager.Diamonds);
        // Silver is shown with N0 grouping after a marker, so 34567 reads as 34,567.
        Assert.Equal(" 🔵 34,567", HomeScene.intance.profileSilver.text);

        World.Server.Push(me.UserId.ToString(), "UNAUTHORIZED", "{\"Message\":\"Logged in on another device\"}");
        World.Until(() => World.Scene == "Login");
        Assert.False(GameManager.isLogin);
        Assert.Equal("-1", GameManager.SocialId);
        Assert.Equal(string.Empty, GameManager.PlayerName);
        Assert.Equal("Logged in on another device", World.Toast());
    }

    // The error overlay follows the socket's error; pause and resume send UPDATESTATUS 2 and 1, a pause over 30 s logs in again.
    [Fact]
    public void NetworkOverlayAndPauseResume()
    {
        User me = World.SignIn("Kiran");
        World.UntilHome(me);
        // The flag is raised by hand. After 0.6 s of frames the overlay is up and audio is paused,
        // and clearing the flag reverses both.
        GameManager.socketError = true;
        World.Run(0.6f);
        Assert.True(GeneralFunction.intance.networkError.activeSelf);
        Assert.True(AudioListener.pause);
        GameManager.socketError = false;
        World.Run(0.6f);
        Assert.False(GeneralFunction.intance.networkError.activeSelf);
        Assert.False(AudioListener.pause);

        string status = "UPDATESTATUS {\"UserId\":\"" + me.UserId + "\",\"Status\":";
        // Printed returns only the log written while the action ran.
        string log = World.Printed(() =>
        {
            World.Do("pause");
            World.Run(5);
            World.Do("resume");
            World.Until(() => World.Log.Contains(status + "1}"));
        });
        // A 5 s pause sends status 2, and the resume sends status 1 without logging in again.
        Assert.Contains(status + "2}", log);
        Assert.DoesNotContain("LOGIN", log);

        // A 31 s pause, past the 30 s limit, shows loadingView1 and sends LOGIN instead of the
        // status 1 update.
        log = World.Printed(() =>
        {
            World.Do("pause");
            World.Run(31);
            World.Do("resume");
            Assert.True(GeneralFunction.intance.loadingView1.activeSelf);
            World.Until(() => !GeneralFunction.intance.loadingView1.activeSelf);
            World.Run(0.5f);
        });
        Assert.Contains("] LOGIN {", log);
        Assert.DoesNotContain("\"Status\":1}", log);
        Assert.Equal("HomeScene", World.Scene);
    }

    // Escape: twice within a second quits (not once, not a second apart); on Avatar the first shows a hint and the second goes back.
    [Fact]
    public void EscapeQuitsOrLeavesAvatarOnlyWhenPressedTwice()
    {
        World.Boot("Login");
        World.Run(1.1f);
        World.Do("key escape");
        Assert.Equal("Press again to exit game", World.Toast());
        // Waiting 1.1 s puts the next press more than a second after the first, so it only shows
        // the toast again. The press right after it quits.
        World.Run(1.1f);
        World.Do("key escape");
        Assert.False(Engine.QuitRequested);
        World.Do("key escape");
        Assert.True(Engine.QuitRequested);

        Engine.QuitRequested = false;
        World.Do("call FBManger LoginFB");
        World.Until(() => World.Scene == "Avatar" && AvatarScene.intance != null);
        World.Run(1.1f);
        // On Avatar the first press only shows the hint, and the second goes back to Login without
        // quitting.
        World.Do("key escape");
        Assert.Equal("Press again to go back", World.Toast());
        Assert.False(Engine.QuitRequested);
        Assert.Equal("Avatar", World.Scene);
        World.Do("key escape");
        World.Until(() => World.Scene == "Login");
        Assert.False(Engine.QuitRequested);
    }

    // Escape at the table on my own turn, my move panel up, opens the back menu and closes it again.
    [Fact]
    public void EscapeOnMyTurnAtTheTableTogglesTheBackMenu()
    {
        // This class has no per-test setup, so the test captures and releases World around the
        // table steps itself.
        World.Capture();
        try
        {
            User[] s = TableJobTests.Sit(0, 0, 2);
            TableJobTests.StartRound(s);
            World.Run(3);
            // The turn goes to me, which opens my move panel (playerUI2) before Escape is pressed.
            TableJobTests.Turn(TableJobTests.Me, s[2], 5, 100);
            Assert.True(((MyPlayerController)GameScene.intance.myPlayer).playerUI2.isOpen);
            World.Do("key escape");
            Assert.True(GameScene.intance.backMenuPopup.isOpen);
            World.Do("key escape");
            Assert.False(GameScene.intance.backMenuPopup.isOpen);
        }
        finally
        {
            World.Release();
        }
    }

    // Confirm dialog: labels, each button closes and runs only its own action, old listeners are dropped; toasts restart their fade.
    [Fact]
    public void ConfirmDialogAndToasts()
    {
        World.Boot("Login");
        GeneralFunction g = GeneralFunction.intance;
        int yes = 0, no = 0;
        // Custom labels and counting actions let the test tell apart what each button does.
        g.ShowConfirmDialoag("Leave?", () => yes++, () => no++, "Leave", "Stay");
        Assert.True(g.confirmDialog.isOpen);
        Assert.Equal(new[] { "Leave?", "Leave", "Stay" }, new[] { g.CDMessageLbl.text, g.CDYesLbl.text, g.CDNoLbl.text });
        World.Do("tap GeneralFunction CDYesBtn");
        Assert.Equal((1, 0), (yes, no));
        Assert.False(g.confirmDialog.isOpen);
        World.Run(0.5f);
        // Default labels apply when none are passed. The unchanged counts show that tapping No ran
        // neither the old yes nor the old no action.
        g.ShowConfirmDialoag("Again?", () => yes += 10);
        Assert.Equal("Yes", g.CDYesLbl.text);
        World.Do("tap GeneralFunction CDNoBtn");
        Assert.Equal((1, 0), (yes, no));
        World.Run(0.5f);
        // Half a second after closing, the dialog's object is inactive.
        Assert.False(g.confirmDialog.gameObject.activeSelf);

        // "first" is shown for 1 s, and at 0.5 s "second" is shown for 2 s. At 2 s, past the first
        // toast's end, alpha is still 1 because the second toast restarted the fade. At 3.5 s,
        // past the second toast's 2 s, alpha is 0.
        g.showToast("first", 1f);
        World.Run(0.5f);
        Assert.Equal(1f, g.toastView.alpha);
        g.showToast("second", 2f);
        World.Run(1.5f);
        Assert.Equal("second", World.Toast());
        Assert.Equal(1f, g.toastView.alpha);
        World.Run(1.5f);
        Assert.Equal(0f, g.toastView.alpha);
    }
}
