/*
 * Follows a first sign-in into the HowToPlay demo table, pages through its tutorial to Home, then
 * reopens it from Home and skips out. Both exits lead to HomeScene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The demo table and the tutorial pages.
public class HowToPlayJobTests
{
    [Fact]
    public void FirstLoginOpensTheDemoTableWhosePagesLeadHome()
    {
        // This sign-in goes to HowToPlay rather than Home.
        User me = World.SignIn("Learner", false);
        World.Until(() => World.Scene == "HowToPlay" && HowToPlay.intance != null);
        World.Run(0.5f);

        HowToPlay h = HowToPlay.intance;
        Assert.True(GameManager.isShowHowToPlay);
        Assert.True(h.myPlayer.isActive);
        Assert.Equal(me.UserId.ToString(), h.myPlayer.playerId);
        Assert.Equal(me.Silver, GameManager.Silver);
        // Only seats 0 and 2 of the five are occupied at the demo table.
        Assert.Equal(new[] { true, false, true, false, false }, h.players.ConvertAll(p => p.isActive).ToArray());

        TutorialManager t = Engine.FindAll<TutorialManager>().First();
        Assert.Equal("Welcome", t.titleUI.text);
        Assert.True(t.nextBtn.activeSelf && t.skipBtn.activeSelf && !t.rightBtn.activeSelf);
        GameObject see = ((MyPlayerController)h.myPlayer).seeBtn.gameObject;
        // Three taps reach the See page, which animates the player's See button; the next page
        // returns it to normal scale.
        for (int i = 0; i < 3; i++) World.Do("tap TutorialManager nextBtn");
        Assert.Equal("See", t.titleUI.text);
        World.Run(0.2f);
        Assert.NotEqual(Vector3.one, see.transform.localScale);
        World.Do("tap TutorialManager nextBtn");
        World.Run(0.5f);
        Assert.Equal(Vector3.one, see.transform.localScale);
        while (t.nextBtn.activeSelf) World.Do("tap TutorialManager nextBtn");
        Assert.Equal(t.pages.Count - 1, t.currentPageIndex);
        Assert.Equal("Ready", t.titleUI.text);
        Assert.True(t.rightBtn.activeSelf && !t.skipBtn.activeSelf);
        World.Do("tap TutorialManager rightBtn");
        World.Until(() => World.Scene == "HomeScene");

        World.Do("call HomeScene OpenHowToPlay");
        World.Until(() => World.Scene == "HowToPlay");
        World.Do("tap TutorialManager skipBtn");
        World.Until(() => World.Scene == "HomeScene");
    }
}
