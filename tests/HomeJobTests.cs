/*
 * These tests drive the Home scene, the leaderboard and the sound settings end to end through
 * World. World signs a user in against an in-process server, sends text commands such as "call",
 * "set" and "tap" to scene objects, and steps frames until a condition holds. Most tests start
 * from ToHome, and their assertions read both the UI labels and the server's Store under its lock.
 * GameManager fields are static and shared between tests, so the currency and the base URL are put
 * back after tests change them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 5, 11 and 16: the Home scene, the leaderboard and the sound settings, with their rules.
public class HomeJobTests
{
    const string NoChips = "You don't have sufficient chips. Please buy chips.";

    /// <summary>
    /// Signs in and lands on Home with the given silver and gender. The shown chips then include
    /// the 1000-chip daily bonus, so 200000 appears as 201,000 and the default 100000 as 101,000.
    /// </summary>
    private static User ToHome(long silver = 100000, long gender = 1) { return World.SignInAtHome("Home Tester", silver, gender); }

    [Fact]
    public void HomeShowsProfileAndDailyBonusThenSimplePlayJoinsTable()
    {
        User u = ToHome(200000);
        HomeScene h = HomeScene.intance;
        Assert.Equal("Home Tester", h.profileName.text);
        Assert.Equal(" 🔵 201,000", h.profileSilver.text);
        Assert.Equal("50 Diamonds", h.profilePopupDiamonds.text);
        Assert.Equal("Today", h.bonusItems[0].GetComponentsInChildren<TextMeshProUGUI>()[0].text);
        Assert.StartsWith("Congrats! you earned daily reward of 1000 chips and 0 Diamonds", h.dailyBonusMessage.text);
        // Simple play with 201,000 chips joins a room of type 0 whose boot is 100, both on the
        // client and in the server's room record.
        World.Do("call HomeScene OnSimpleGameClick");
        World.Until(() => World.Scene == "GameScene");
        Assert.Equal(0, GameManager.RoomType);
        Assert.Equal(100, GameManager.RoomBootAmount);
        lock (World.Server.Store.Lock)
            Assert.Equal(100, World.Server.Store.Rooms[GameManager.RoomId].BootAmount);
    }

    [Fact]
    public void HomePlayableBootIsTheLargestBootTheChipsOver1024Reach()
    {
        // Rule: the playable boot is the largest listed boot b with chips ≥ b × 1024, counting the
        // chips of the current CurrencyType; an empty list gives 2.
        GameManager.CurrencyType = 0;
        GameManager.bootAmountList = new List<long>();
        Assert.Equal(2, GameManager.playbleBootAmount);
        GameManager.bootAmountList = new List<long> { 10, 50, 100, 500 };
        // 50 × 1024 − 1 = 51,199 chips is one short of boot 50, so the pick drops to 10; 51,200
        // reaches 50.
        GameManager.Silver = 50 * 1024 - 1;
        Assert.Equal(10, GameManager.playbleBootAmount);
        GameManager.Silver = 50 * 1024;
        Assert.Equal(50, GameManager.playbleBootAmount);
        GameManager.Silver = 1000000000;
        Assert.Equal(500, GameManager.playbleBootAmount);
        // CurrencyType 1 reads Gold instead: 102,400 gold reaches boot 100 but not 500.
        GameManager.CurrencyType = 1;
        GameManager.Gold = 100 * 1024;
        Assert.Equal(100, GameManager.playbleBootAmount);
        // GameManager is static, so the currency goes back to silver for the tests that follow.
        GameManager.CurrencyType = 0;
    }

    [Fact]
    public void HomeChipChecksRefuseTablesBelowBootTimes128AndKittyIsForGirls()
    {
        // With zero chips and gender 0 the kitty buttons are visible, and every way to a table
        // must refuse.
        ToHome(0, 0);
        HomeScene h = HomeScene.intance;
        Assert.True(h.kittySimplePlayBtn.activeSelf && h.kittyVariationPlayBtn.activeSelf);
        foreach (string play in new[] { "OnSimpleGameClick", "OnVariationGameClick", "OnKittySimpleGameClick", "OnKittyVariationGameClick" })
        {
            // The toast is reset before each call so that an earlier refusal can't satisfy the
            // next assertion.
            GeneralFunction.intance.showToast("-");
            World.Do("call HomeScene " + play);
            Assert.Equal(NoChips, World.Toast());
            // The refusal comes before any loading view is shown.
            Assert.False(GeneralFunction.intance.loadingView1.activeSelf);
        }
        World.Do("call HomeScene OnPrivateGameClick");
        GeneralFunction.intance.showToast("-");
        // A private table is refused too, but the create dialog stays open.
        World.Do("tap CreateTableDialoag createTableBtn");
        Assert.Equal(NoChips, World.Toast());
        Assert.True(CreateTableDialoag.intance.createTablePopup.isOpen);
        // Gender 1 hides both kitty buttons once UpdateGUI refreshes the screen.
        GameManager.PlayerGender = 1;
        h.UpdateGUI();
        Assert.False(h.kittySimplePlayBtn.activeSelf || h.kittyVariationPlayBtn.activeSelf);
        // 1,280 chips is exactly boot 10 × 128: the custom table (variation) is allowed.
        GameManager.Silver = 1280;
        World.Do("call HomeScene OnCustomGameClick");
        World.Do("set CreateTableDialoag CTVariationToggle true");
        World.Do("tap CreateTableDialoag createTableBtn");
        World.Until(() => World.Scene == "GameScene");
        // A custom table with the variation toggle on has RoomType 1, while the private dialog's
        // variation table in the next test is type 3.
        Assert.Equal(1, GameManager.RoomType);
        Assert.Equal(10, GameManager.RoomBootAmount);
    }

    [Fact]
    public void HomePrivateTableDialogShowsBootLabelsAndCreatesVariationTable()
    {
        ToHome(200000);
        World.Do("call HomeScene OnPrivateGameClick");
        CreateTableDialoag ct = CreateTableDialoag.intance;
        Assert.True(ct.createTablePopup.isOpen);
        Assert.Equal("You have  🔵 201,000 chips.", ct.ChipsLbl.text);
        // The slider's ends are boot 10 at the minimum and 10,000 at the maximum.
        Assert.Equal(" 🔵 10", ct.MinLbl.text);
        Assert.Equal(" 🔵 10,000", ct.MaxLbl.text);
        World.Do("set CreateTableDialoag slider 2");
        // Slider step 2 is boot 100, so the pot limit is 100 × 1024 = 102,400 and the maximum bet
        // is 100 × 128 = 12,800.
        Assert.Equal("Boot amount :  🔵 100\nPot limit :  🔵 102,400", ct.LeftLbl.text);
        Assert.Equal("Number of Blinds : 4\nMaximum bet value :  🔵 12,800", ct.RightLbl.text);
        World.Do("set CreateTableDialoag CTVariationToggle true");
        World.Do("tap CreateTableDialoag createTableBtn");
        World.Until(() => World.Scene == "GameScene");
        Assert.Equal(3, GameManager.RoomType);
        lock (World.Server.Store.Lock)
            Assert.Equal(100, World.Server.Store.Rooms[GameManager.RoomId].BootAmount);
    }

    [Fact]
    public void HomeTableCodeRefusesEmptyAndJoinsThatTable()
    {
        User u = ToHome();
        Room room;
        lock (World.Server.Store.Lock)
            room = World.Server.Store.NewRoom(0, 10, 0);
        // A blank code is refused with a toast, and Home stays.
        World.Do("set HomeScene ETC_codeInput  ");
        World.Do("call HomeScene OnEnterTableCode");
        Assert.Equal("Enter valid Table Code ", World.Toast());
        Assert.Equal("HomeScene", World.Scene);
        World.Do("set HomeScene ETC_codeInput " + room.RoomId);
        World.Do("call HomeScene OnEnterTableCode");
        World.Until(() => World.Scene == "GameScene");
        Assert.Equal(room.RoomId, GameManager.RoomId);
        // The join counts only once the server seats this user, which can happen after the scene
        // has changed.
        World.Until(() => { lock (World.Server.Store.Lock) return room.SeatOf(u) != null; });
    }

    [Fact]
    public void HomeTenTapsSendLogThenLanguageRateAndLogout()
    {
        User u = ToHome();
        Assert.True(File.Exists(GameManager.logFilePath));
        // Nine calls only count down: the toast reads 1, and the log is neither sent nor restarted
        // yet.
        for (int i = 1; i <= 9; i++)
            World.Do("call HomeScene SendLogFile");
        Assert.Equal("1", World.Toast());
        Assert.DoesNotContain("New File Create", File.ReadAllText(GameManager.logFilePath));
        // The tenth call sends the log. The file then restarts with a header, and a copy named
        // with the user id and the name with underscores appears in SentLogs.
        World.Do("call HomeScene SendLogFile");
        Assert.Equal("Log File sending ...", World.Toast());
        World.Until(() => File.ReadAllText(GameManager.logFilePath).StartsWith("New File Create After Log Send"));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "SentLogs"), u.UserId + "_Home_Tester_*"));

        // The language toggles act as a group: turning index 1 on selects language 1 and turns
        // index 0 off, and lookups then translate the English text.
        World.Do("set HomeScene settingLanguageToggles.1 true");
        Assert.Equal(1, LocalizationManager.intance.currentLanguageIndex);
        Assert.False(HomeScene.intance.settingLanguageToggles[0].isOn);
        Assert.NotEqual(NoChips, LocalizationManager.intance.getStringWithFont(NoChips));

        // Rate Now opens the store URL, and World.Printed captures what the call prints.
        Assert.Contains("OpenURL " + GameManager.storeURL, World.Printed(() => World.Do("call HomeScene OnRateNow")));

        // Logout returns to Login and clears both the login flag and the player name.
        World.Do("call HomeScene Logout");
        World.Until(() => World.Scene == "Login");
        Assert.False(GameManager.isLogin);
        Assert.Equal(string.Empty, GameManager.PlayerName);
    }

    [Fact]
    public void LeaderboardShowsSilverAndGoldWithDenseRanksAndStatus()
    {
        // Amounts near 10^16 check that the ranks and labels handle values far beyond int.
        User me = ToHome(7000000000000000);
        lock (World.Server.Store.Lock)
        {
            // Tie gets exactly the host's silver after the 1000 bonus (7,000,000,000,001,000), so
            // both share rank 1 and Next, which is lower, gets rank 2: the ranks are dense.
            World.Server.Store.NewUser("Tie", string.Empty, 0, 1).Silver = 7000000000001000;
            World.Server.Store.NewUser("Next", string.Empty, 0, 1).Silver = 6000000000000000;
            me.Gold = 9000000000000000;
        }
        World.Do("call LeaderboardManger ShowLeaderBoard");
        LeaderboardManger lb = LeaderboardManger.intance;
        World.Until(() => !lb.loadingView.activeSelf && lb.silverContent.childCount > 0);
        // A successful load clears the update flag, which decides below whether reopening fetches
        // again.
        Assert.False(GameManager.needLeaderboardUpdate);
        LeaderboardItem[] s = Rows(lb.silverContent), g = Rows(lb.goldContent);
        Assert.Equal(new[] { "Home Tester", "Tie", "Next" }, s.Take(3).Select(r => r.PlayerName.text));
        Assert.Equal(new[] { "1", "1", "2" }, s.Take(3).Select(r => r.PlayerRank.text));
        Assert.Equal(" 🔵 7,000,000,000,001,000", s[0].PlayerChip.text);
        Assert.Equal(Color.green, s[0].PlayerStatus.color);
        Assert.Equal(" 🔴 9,000,000,000,000,000", g[0].PlayerChip.text);
        // In each list, an equal chip label keeps the previous rank and any change adds exactly
        // one.
        foreach (LeaderboardItem[] list in new[] { s, g })
            for (int i = 1; i < list.Length; i++)
                Assert.Equal(int.Parse(list[i - 1].PlayerRank.text) + (list[i].PlayerChip.text == list[i - 1].PlayerChip.text ? 0 : 1), int.Parse(list[i].PlayerRank.text));
        // Without needLeaderboardUpdate the popup reopens with the rows it holds.
        int n = lb.silverContent.childCount;
        lb.popup.CloseForcefully();
        // The gold toggle is left on before reopening, yet the popup returns on silver with the
        // same row count, because no refetch happens.
        World.Do("tap LeaderboardManger goldToggle");
        World.Do("call LeaderboardManger ShowLeaderBoard");
        World.Run(0.3f);
        Assert.True(lb.popup.isOpen && lb.silverToggle.isOn);
        Assert.Equal(n, lb.silverContent.childCount);
    }

    /// <summary>
    /// Reads the LeaderboardItem of each child of a content transform, in display order.
    /// </summary>
    private static LeaderboardItem[] Rows(Transform t)
    {
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<LeaderboardItem>()).ToArray();
    }

    [Fact]
    public void LeaderboardWithoutNetworkRetriesAndNon200ShowsOnlyMe()
    {
        ToHome();
        string api = WebSeviceData.baseURL;
        LeaderboardManger lb = LeaderboardManger.intance;
        try
        {
            // Port 1 on loopback has no listener, so the request fails as no network. This gives a
            // toast and no rows, and the update flag stays set.
            WebSeviceData.baseURL = "http://127.0.0.1:1/api/";
            World.Do("call LeaderboardManger ShowLeaderBoard");
            World.Until(() => World.Toast() == "Opps! No Network.");
            Assert.True(GameManager.needLeaderboardUpdate);
            Assert.Equal(0, lb.silverContent.childCount);
            // A path the server doesn't serve gives a non-200 answer. The list then holds only the
            // player's own row, at rank 1 with 101,000 chips, and gold stays empty.
            WebSeviceData.baseURL = api + "Missing";
            World.Do("call LeaderboardManger ShowLeaderBoard");
            World.Until(() => !lb.loadingView.activeSelf && lb.silverContent.childCount == 1);
        }
        finally { WebSeviceData.baseURL = api; }
        LeaderboardItem me = Rows(lb.silverContent)[0];
        Assert.Equal("1", me.PlayerRank.text);
        Assert.Equal("Home Tester", me.PlayerName.text);
        Assert.Equal(" 🔵 101,000", me.PlayerChip.text);
        Assert.Equal(0, lb.goldContent.childCount);
    }

    [Fact]
    public void SoundTogglesAreSavedAndAppliedOnNextStart()
    {
        ToHome();
        SoundSetting s = SoundSetting.intance;
        AudioSource music = HomeScene.intance.bgMusic;
        // One tap on each toggle turns that setting off and mutes the Home music.
        foreach (string t in new[] { "vibrationToggle", "ttsToggle", "backgroundMusicToggle", "effectSoundToggle", "playerTurnSoundToggle" })
            World.Do("tap SoundSetting " + t);
        Assert.False(GameManager.isVibrationOn || GameManager.isTTCEnable || GameManager.isBGSound || GameManager.isEffectSound || GameManager.isPlayerTurnSound);
        Assert.Same(s.offSprite, s.vibrationToggle.GetComponentInChildren<Image>().sprite);
        Assert.True(music.mute);
        // Tapping music back on unmutes it, and disable-all then mutes it again.
        World.Do("tap SoundSetting backgroundMusicToggle");
        Assert.False(music.mute);
        World.Do("tap SoundSetting disableAllToggle");
        Assert.True(GameManager.isDisableAllSound && music.mute);

        // Same data folder: the saved settings come back on the toggles at the next start.
        Engine.Reset();
        Host.Boot();
        Engine.LoadScene("Login");
        World.Run(0.1f);
        s = SoundSetting.intance;
        // The restored state has disable-all and music on and the rest off, and while disable-all
        // is on the toggles are not interactable.
        Assert.True(s.disableAllToggle.isOn && s.backgroundMusicToggle.isOn);
        Assert.False(s.vibrationToggle.isOn || s.ttsToggle.isOn || s.effectSoundToggle.isOn || s.playerTurnSoundToggle.isOn);
        Assert.False(s.vibrationToggle.interactable || s.backgroundMusicToggle.interactable);
    }

    [Fact]
    public void SoundDisableAllSilencesEverythingAndKeepsEachSetting()
    {
        // Boots at Login without signing in, where SoundSetting is already present.
        World.Boot("Login");
        World.Run(0.1f);
        GameManager.lastAppPauseTime = -10;
        SoundSetting s = SoundSetting.intance;
        AudioClip clip = new AudioClip { name = "chip" };
        // Runs every sound output once; the printed lines show which ones reached the device.
        Action all = () => { s.Vibrate(); s.playEffectSound(clip); s.playPlayerTurnSound(clip); s.TTS("Hello"); };
        string on = World.Printed(all);
        Assert.Contains("[Handheld] Vibrate", on);
        // The split count minus one counts occurrences: one for the effect sound and one for the
        // player-turn sound.
        Assert.Equal(2, on.Split("[sound] chip").Length - 1);
        Assert.Contains("Speak: Hello", on);

        World.Do("tap SoundSetting disableAllToggle");
        // Disable-all locks the individual toggles, so tapping one reports that instead of
        // changing it.
        Assert.Equal("vibrationToggle is not interactable", World.Do("tap SoundSetting vibrationToggle").Trim());
        Assert.False(s.ttsToggle.interactable || s.effectSoundToggle.interactable || s.playerTurnSoundToggle.interactable);
        string off = World.Printed(all);
        Assert.DoesNotContain("Vibrate", off);
        Assert.DoesNotContain("[sound]", off);
        Assert.DoesNotContain("Speak", off);
        // The outputs are silenced, but each setting keeps its true value, so turning disable-all
        // off brings them back.
        Assert.True(GameManager.isVibrationOn && GameManager.isEffectSound && GameManager.isTTCEnable);

        World.Do("tap SoundSetting disableAllToggle");
        Assert.True(s.vibrationToggle.interactable);
        Assert.Contains("[Handheld] Vibrate", World.Printed(all));
    }
}
