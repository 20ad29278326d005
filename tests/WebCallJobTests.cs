using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The web calls WebSeviceData offers to callers, against the server stand-in.
public class WebCallJobTests
{
    /// <summary>
    /// Then runs on WebSeviceData's own instance so the engine's coroutine scheduler advances it,
    /// and World.Until steps frames until the flag flips or fails after its 20-second default.
    /// </summary>
    private static void Await(IEnumerator call)
    {
        bool done = false;
        WebSeviceData.intance.StartCoroutine(Then(call, () => done = true));
        World.Until(() => done);
    }

    private static IEnumerator Then(IEnumerator call, Action after)
    {
        // Yielding the nested enumerator waits for the whole call to finish before after runs.
        yield return call;
        after();
    }

    [Fact]
    public void WebCallOtpCreateVerifyAndPasswordReset()
    {
        World.Boot("Login");
        // NewSocialId gives "20000" plus ten digits (15 characters), so Substring(7) keeps the
        // last eight digits, giving a 9-digit number starting with 8.
        string mobile = "8" + World.NewSocialId().Substring(7);
        User u;
        // The store is shared with the server's request handling, so it is only touched under its
        // lock.
        lock (World.Server.Store.Lock)
        {
            u = World.Server.Store.NewUser("Otp", string.Empty, 0, 1);
            u.Mobile = mobile;
        }
        Await(WebSeviceData.intance.createOTPWebService(0, mobile));
        Assert.Equal(200, WebSeviceData.createOTPData.StatusCode);
        string id = WebSeviceData.createOTPData.Content.GetField("OTPId").MyStr, otp;
        // The test reads the code the server stored for this OTP id so it can answer it like a
        // user would.
        lock (World.Server.Store.Lock)
            otp = World.Server.Store.Otps[id][1];
        Await(WebSeviceData.intance.verifyOTPWebService(id, otp));
        Assert.Equal(200, WebSeviceData.verifyOTPData.StatusCode);
        // A wrong code must be refused with 400 before the right code sets the password.
        Await(WebSeviceData.intance.resetPasswordWebService(id, "wrong", "secret"));
        Assert.Equal(400, WebSeviceData.verifyOTPData.StatusCode);
        Await(WebSeviceData.intance.resetPasswordWebService(id, otp, "secret"));
        Assert.Equal(200, WebSeviceData.verifyOTPData.StatusCode);
        lock (World.Server.Store.Lock)
            Assert.Equal("secret", u.Password);
        Assert.False(WebSeviceData.networkError);
    }

    [Fact]
    public void WebCallLogOutAndNetworkCheckReportTransportFailure()
    {
        World.Boot("Login");
        GameManager.socketError = false;
        // A non-null value here lets the later Null assertion show that a failed logout clears it.
        WebSeviceData.userData = new JSONObject();
        Await(WebSeviceData.intance.logOutWebService());
        Assert.False(WebSeviceData.networkError);
        Assert.NotNull(WebSeviceData.userData);
        Await(WebSeviceData.intance.checkNetworkWebServices());
        Assert.False(GameManager.socketError);
        string api = WebSeviceData.baseURL;
        try
        {
            // Nothing answers on this loopback port, so every request fails in transport.
            WebSeviceData.baseURL = "http://127.0.0.1:1/api/";
            Await(WebSeviceData.intance.logOutWebService());
            Assert.True(WebSeviceData.networkError);
            Assert.Null(WebSeviceData.userData);
            Await(WebSeviceData.intance.checkNetworkWebServices());
            Assert.True(GameManager.socketError);
        }
        finally
        {
            WebSeviceData.baseURL = api;
            GameManager.socketError = false;
        }
    }

    [Fact]
    public void WebCallImageQueueAndProfilePictureDownload()
    {
        World.Boot("Login");
        string url = World.Server.BaseUrl + "images/webcall-3x2.png";
        lock (World.Server.Store.Lock)
            World.Server.Store.Images["webcall-3x2.png"] = new Texture2D(3, 2).EncodeToPNG();
        RawImage raw = new GameObject("raw").AddComponent<RawImage>();
        Image img = new GameObject("img").AddComponent<Image>();
        WebSeviceData.intance.AddToLoadImageQueue(raw, url);
        WebSeviceData.intance.AddToLoadImageQueue(img, url);
        // The blank placeholder is set at once, before the download completes.
        Assert.Same(GeneralFunction.intance.blankSprite.texture, raw.texture);
        Assert.Same(GeneralFunction.intance.blankSprite, img.sprite);
        World.Until(() => raw.texture.width == 3 && img.sprite != GeneralFunction.intance.blankSprite);
        Assert.Equal(2, img.sprite.texture.height);

        WebSeviceData.intance.setProfileImage(raw, 1, 0, 2);
        Assert.Equal("Gender/0/2", raw.texture.name);

        GameManager.ProfileType = 2;
        GameManager.ProfileImageURL = url;
        GameManager.cameraImage = null;
        Await(WebSeviceData.intance.downloadProfilePic());
        Assert.Equal(3, GameManager.cameraImage.width);
        GameManager.ProfileImageURL = World.Server.BaseUrl + "images/missing.png";
        GameManager.cameraImage = null;
        // A missing image falls back to the blank sprite's texture.
        Await(WebSeviceData.intance.downloadProfilePic());
        Assert.Same(GeneralFunction.intance.blankSprite.texture, GameManager.cameraImage);
        GameManager.ProfileType = 1;
    }
}
