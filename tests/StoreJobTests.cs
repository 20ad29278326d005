/*
 * Checks the in-app store, diamond conversion, the invite code and the rewarded video from Home.
 * Each test signs in a fresh user through ToHome and acts on the client by clicking rows or
 * through World.Do. It then compares GameManager and the labels with the user's server totals,
 * which Chips reads under the store lock. One test sets UnityPurchasing.DeliverPurchases for a
 * single purchase and clears it in a finally block.
 */
using System.Collections.Generic;
using ChartboostSDK;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Jobs 12, 13 and 14: the in-app store and diamond conversion, the invite code and sharing, the rewarded video.
public class StoreJobTests
{
    private static User ToHome() { return World.SignInAtHome("Store Tester"); }

    /// <summary>
    /// Reads silver, or diamonds when asked, under the store's lock so the read does not overlap a
    /// server change.
    /// </summary>
    private static long Chips(User u, bool diamonds = false) { lock (World.Server.Store.Lock) return diamonds ? u.Diamonds : u.Silver; }

    /// <summary>
    /// Clicks the first button inside row i of a store list.
    /// </summary>
    private static void Click(Transform content, int i) { content.GetChild(i).GetComponentInChildren<Button>().onClick.Invoke(); }

    [Fact]
    public void StoreListsProductsBuyFailsUnpaidOrRefusedAndPurchaseServiceCredits()
    {
        User u = ToHome();
        InAppPurchaseManager iap = InAppPurchaseManager.intance;
        // The product lists fill in after Home loads. The wait is for two silver rows, after which
        // gold and diamonds are expected to have one row each.
        World.Until(() => iap.buySilverContent.childCount == 2);
        Assert.Equal(1, iap.buyGoldContent.childCount);
        Assert.Equal(1, iap.buyDiamondContent.childCount);
        TextMeshProUGUI[] first = iap.buySilverContent.GetChild(0).GetComponentsInChildren<TextMeshProUGUI>();
        // Amounts use Indian digit grouping, so 100000 shows as 1,00,000.
        Assert.Equal("1,00,000 Chips", first[0].text);
        Assert.Equal("₹ 99", first[1].text);
        World.Do("call HomeScene OnBuyBtn");
        Assert.True(iap.inAppPopup.isOpen && iap.buyChipToggle.isOn);
        World.Run(0.2f);

        long silver = Chips(u);
        List<string> logs = new List<string>();
        // Collects Unity log messages so the failure event for the purchase can be found.
        Application.logMessageReceived += (m, s, t) => logs.Add(m);
        Click(iap.buySilverContent, 0);
        Assert.True(GeneralFunction.intance.loadingView2.activeSelf);
        World.Until(() => !GeneralFunction.intance.loadingView2.activeSelf);
        Assert.Contains("Event Log : PurchaseFail_chips_100k", logs);

        // With purchases delivered, the server refuses the purchase: the cheat toast shows,
        // loading hides and silver is unchanged. The finally block turns delivery off even if the
        // wait fails.
        UnityPurchasing.DeliverPurchases = true;
        try
        {
            Click(iap.buySilverContent, 0);
            World.Until(() => World.Toast() == "You are trying to cheat, better luck next time.");
        }
        finally { UnityPurchasing.DeliverPurchases = false; }
        Assert.False(GeneralFunction.intance.loadingView2.activeSelf);
        Assert.Equal(silver, Chips(u));

        // Calls the purchase service directly with product chips_100k and transaction T1, which
        // credits 100000 and refreshes the Home label.
        World.Do("call WebSeviceData InAppPurchaseWebservice chips_100k T1");
        World.Until(() => GameManager.Silver == silver + 100000);
        Assert.Equal("Purchase successful: 1,00,000 Chips", World.Toast());
        Assert.Equal(" 🔵 " + (silver + 100000).ToString("N0"), HomeScene.intance.profileSilver.text);
    }

    [Fact]
    public void StoreConvertsDiamondsOnlyWhenTheyCoverTheOption()
    {
        User u = ToHome();
        InAppPurchaseManager iap = InAppPurchaseManager.intance;
        long silver = Chips(u);
        Assert.Equal(3, iap.convertDiamondContent.childCount);
        World.Do("call HomeScene OnBuyBtn");
        // Row 2 asks 100 diamonds for 130,000 chips. The user holds 50, so convert shows the low
        // diamonds toast, keeps the popup open and leaves diamonds at 50.
        Click(iap.convertDiamondContent, 2);
        Assert.True(iap.convertDiamondPopup.isOpen);
        Assert.Equal("100", iap.CD_diamonds.text);
        Assert.Equal("130,000", iap.CD_chips.text);
        World.Do("tap InAppPurchaseManager CD_convert");
        Assert.Equal("You have low Diamonds", World.Toast());
        Assert.True(iap.convertDiamondPopup.isOpen);
        Assert.Equal(50, Chips(u, true));

        // Row 1 costs exactly the 50 diamonds held, so diamonds fall to 0 and silver rises by
        // 60000.
        Click(iap.convertDiamondContent, 1);
        World.Do("tap InAppPurchaseManager CD_convert");
        World.Until(() => GameManager.Diamonds == 0);
        Assert.Equal(silver + 60000, GameManager.Silver);
        Assert.Equal(0, Chips(u, true));
        Assert.Equal("Converted 50 diamonds to 60000 chips.", World.Toast());
        Assert.Equal("0 Diamonds", HomeScene.intance.profilePopupDiamonds.text);
    }

    [Fact]
    public void StoreInviteCodeSharedThenFriendsCodeRewardsBoth()
    {
        User u = ToHome();
        User inviter;
        // A second user whose invite code the test enters.
        lock (World.Server.Store.Lock)
            inviter = World.Server.Store.NewUser("Inviter", string.Empty, 0, 1);
        ShareDialoagManager sd = ShareDialoagManager.intance;
        Assert.Equal(u.InviteCode, sd.SD_InviteCode.text);
        Assert.True(sd.SD_EnterCodeBtn.activeSelf);
        List<string> logs = new List<string>();
        Application.logMessageReceived += (m, s, t) => logs.Add(m);
        foreach (string share in new[] { "OnFacebookShare", "OnWhatsAppShare", "OnShare" })
            World.Do("call ShareDialoagManager " + share);
        // Each of the three share calls logs one line that names Share and this user's invite
        // code.
        Assert.Equal(3, logs.FindAll(l => l.Contains("Share") && l.Contains(u.InviteCode)).Count);

        World.Do("call ShareDialoagManager OnInviteCodeSubmit");
        Assert.Equal("Please enter code to submit", World.Toast());
        long silver = Chips(u), inviterSilver = Chips(inviter);
        World.Do("tap ShareDialoagManager SD_EnterCodeBtn");
        Assert.True(sd.ECD_Dialog.isOpen);
        World.Do("set ShareDialoagManager ECD_InviteCode " + inviter.InviteCode);
        World.Do("call ShareDialoagManager OnInviteCodeSubmit");
        World.Until(() => GameManager.isInvited);
        // The inviter's code gives this user 80000 and the inviter 400000, and it hides the
        // enter-code button.
        Assert.Equal(silver + 80000, GameManager.Silver);
        Assert.Equal(inviterSilver + 400000, Chips(inviter));
        Assert.Equal("You got 80000 chips", World.Toast());
        Assert.False(sd.SD_EnterCodeBtn.activeSelf);
        Assert.Equal(" 🔵 " + (silver + 80000).ToString("N0"), HomeScene.intance.profileSilver.text);
    }

    [Fact]
    public void StoreRewardedVideoKeepsTheDailyLimitAndRewardsThroughTheApi()
    {
        User u = ToHome();
        // Waits until a rewarded video is loaded.
        World.Until(() => Chartboost.hasRewardedVideo(CBLocation.Default));
        long silver = Chips(u), diamonds = Chips(u, true);
        // At the limit, asking shows the limit toast and leaves the loaded video in place.
        GameManager.RewardAdCount = GameManager.RewardAdLimit;
        World.Do("call HomeScene ShowRewardAds");
        Assert.Equal("You reached maximum watch limit, Try next day!", World.Toast());
        Assert.True(Chartboost.hasRewardedVideo(CBLocation.Default));

        // One short of the limit, the first call plays the video, and the second, made right
        // after, finds none available.
        GameManager.RewardAdCount = GameManager.RewardAdLimit - 1;
        World.Do("call HomeScene ShowRewardAds");
        World.Do("call HomeScene ShowRewardAds");
        Assert.Equal("Reward Ad not Available!", World.Toast());
        World.Until(() => GameManager.Silver == silver + 5000);
        Assert.Equal("You got 5000 chips and 1 diamonds", World.Toast());
        Assert.Equal(diamonds + 1, GameManager.Diamonds);
        // After a second the server's silver matches the client's reward. The count, now at the
        // limit, refuses a third video.
        World.Run(1);
        Assert.Equal(silver + 5000, Chips(u));
        World.Do("call HomeScene ShowRewardAds");
        Assert.Equal("You reached maximum watch limit, Try next day!", World.Toast());
    }
}
