/*
 * These tests walk the sign-in flows: boot to Login, social sign-in answered by the test server,
 * sign-up on the Avatar scene, and profile edits from Home. NewUserAtAvatar boots, fixes the
 * avatar-related GameManager fields, sends a sign-in command and waits until Avatar shows an
 * avatar. It returns the new social id that the sign-in wrote to an environment variable, and
 * ServerUser then finds the stored user by that id.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 1, 2 and 3: boot, social sign-in through the API, sign-up and profile edit in AvatarScene.
public class LoginJobTests
{
    [Fact]
    public void BootOpensLoginAndNewFacebookUserGoesToSignUp()
    {
        World.Boot("Login");
        Assert.Equal("Login", World.Scene);
        // Boot records local data version 27 and puts the log at logfile.txt under the persistent
        // data path.
        Assert.Equal(27, PlayerPrefs.GetInt("DeleteAllLocalDataVerstion", 0));
        Assert.Equal(Application.persistentDataPath + "/logfile.txt", GameManager.logFilePath);
        World.Do("call FBManger LoginFB");
        World.Until(() => World.Scene == "Avatar");
        // comeFromLogin marks a sign-up, as against a profile edit opened from Home.
        Assert.True(GameManager.comeFromLogin);
    }

    static User ServerUser(string facebookId)
    {
        lock (World.Server.Store.Lock)
            return World.Server.Store.Users.Find(u => u.FacebookId == facebookId);
    }

    // A new social user signs in (with that command) and reaches Avatar; returns the social id.
    static string NewUserAtAvatar(string signIn)
    {
        World.Boot("Login");
        GameManager.isShowHowToPlay = true;
        // Fixed defaults so that the avatar assertions start from male avatar 0 with no camera
        // image.
        GameManager.PlayerGender = 1; GameManager.AvatarIndex = 0; GameManager.ProfileType = 1; GameManager.cameraImage = null;
        World.Do(signIn);
        // The sign-in is answered on the main thread, in a later frame.
        System.Threading.Thread.Sleep(300);
        Assert.Equal(string.Empty, GameManager.SocialId);
        UntilAvatarReady();
        return Environment.GetEnvironmentVariable("SIGNIN_USER_ID");
    }

    static void UntilAvatarReady()
    {
        World.Until(() => World.Scene == "Avatar" && AvatarScene.intance != null && AvatarScene.intance.maleList.Concat(AvatarScene.intance.femaleList).Any(m => m.activeSelf));
    }

    // Google sign-in of a new user, empty name refused, sign-up; then a returning logged-in user is logged in at Login's start.
    [Fact]
    public void GoogleNewUserSignsUpAndIsLoggedInAgainAtLoginStart()
    {
        string id = NewUserAtAvatar("call GoogleManager LoginGoogle");
        Assert.Equal("GOOGLE_" + id, GameManager.SocialId);
        Assert.Equal(string.Empty, GameManager.SocialPictureUrl);
        // The mobile number is the first ten characters of the social id.
        Assert.Equal(id.Substring(0, 10), GameManager.MobileNumber);
        Assert.Equal("Test Player", AvatarScene.intance.nameInput.text);

        AvatarScene.intance.nameInput.text = "   ";
        World.Do("call AvatarScene OnOkBtn");
        World.Run(1);
        Assert.Equal("Avatar", World.Scene);
        Assert.Equal("Please enter your name", World.Toast());
        // A blank name is refused on the client, so no user is created on the server.
        Assert.Null(ServerUser("GOOGLE_" + id));

        World.Do("set AvatarScene nameInput Gia");
        World.Do("call AvatarScene OnOkBtn");
        World.Until(() => World.Scene == "HomeScene");
        User u = ServerUser("GOOGLE_" + id);
        Assert.Equal("Gia", u.Name);
        Assert.Equal(u.UserId.ToString(), GameManager.UserId);
        Assert.True(GameManager.isLogin);
        Assert.False(GameManager.comeFromLogin);

        // With a bad local UserId, Login's start still reaches Home and the real id is back.
        GameManager.UserId = "-1";
        Engine.LoadScene("Login");
        World.Until(() => World.Scene == "HomeScene");
        Assert.Equal(u.UserId.ToString(), GameManager.UserId);
    }

    // Gender and avatar next/previous wrap, camera and gallery photo (cancel keeps it), sign-up uploads it; edit from Home, close goes back.
    [Fact]
    public void AvatarChoicesPhotoSignUpAndProfileEdit()
    {
        string id = NewUserAtAvatar("call FBManger LoginFB");
        AvatarScene a = AvatarScene.intance;
        Assert.True(a.maleList[0].activeSelf);
        // Previous from avatar 0 wraps to 4, and the two Next calls then go 4 → 0 → 1.
        World.Do("call AvatarScene OnPre");
        Assert.True(a.maleList[4].activeSelf);
        Assert.False(a.maleList[0].activeSelf);
        World.Do("call AvatarScene OnNext");
        World.Do("call AvatarScene OnNext");
        Assert.True(a.maleList[1].activeSelf);
        // Switching gender keeps the index and shows the image named Gender/0/1.
        World.Do("tap AvatarScene genderToggle.0");
        Assert.True(a.femaleList[1].activeSelf);
        Assert.False(a.maleList[1].activeSelf);
        Assert.Equal("Gender/0/1", a.profileImage1.texture.name);

        string png = Path.Combine(Path.GetTempPath(), "avatar-" + Guid.NewGuid().ToString("N") + ".png");
        // A 6 × 4 PNG comes back as a 4 × 4 texture.
        File.WriteAllBytes(png, new Texture2D(6, 4).EncodeToPNG());
        World.Do("photo " + png);
        World.Do("call AvatarScene OnCameraBtn");
        World.Run(0.1f);
        File.Delete(png);
        Texture photo = a.profileImage1.texture;
        Assert.Equal(4, photo.width);
        Assert.Equal(4, photo.height);
        // "photo" with no path cancels, so the gallery keeps the previous photo.
        World.Do("photo");
        World.Do("call AvatarScene OnGalleryBtn");
        World.Run(0.1f);
        Assert.Same(photo, a.profileImage2.texture);

        World.Do("set AvatarScene nameInput Noor");
        World.Do("call AvatarScene OnOkBtn");
        World.Until(() => World.Scene == "HomeScene");
        User u = ServerUser(id);
        // Sign-up stores gender 0, avatar 1 and profile type 2 along with the uploaded image.
        Assert.Equal(new long[] { 0, 1, 2 }, new[] { u.Gender, u.AvatarIndex, u.ProfileType });
        Assert.NotEqual(string.Empty, u.ProfileImage);

        World.Do("call HomeScene OnProfileEdit");
        UntilAvatarReady();
        // An edit opened from Home is not a sign-up, and Close returns there.
        Assert.False(GameManager.comeFromLogin);
        World.Do("call AvatarScene OnCloseBtn");
        World.Until(() => World.Scene == "HomeScene");
        World.Do("call HomeScene OnProfileEdit");
        UntilAvatarReady();
        Assert.Equal("Noor", AvatarScene.intance.nameInput.text);
        // Choosing an avatar sets profile type 1 and Next moves to avatar 2; the new name and
        // these values reach both the server user and GameManager.
        World.Do("call AvatarScene OnAvatarBtn");
        World.Do("call AvatarScene OnNext");
        World.Do("set AvatarScene nameInput Noor K");
        World.Do("call AvatarScene OnOkBtn");
        World.Until(() => World.Scene == "HomeScene");
        Assert.Equal("Noor K", u.Name);
        Assert.Equal(new long[] { 0, 2, 1 }, new[] { u.Gender, u.AvatarIndex, u.ProfileType });
        Assert.Equal("Noor K", GameManager.PlayerName);
        Assert.Equal(2, GameManager.AvatarIndex);
    }
}
