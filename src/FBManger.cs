/*
 * Wraps the Facebook SDK. It initializes the SDK once, logs in with public profile permission, and
 * after login fetches the user's details and friend list. The details go into GameManager and
 * control passes to LoginScene.afterSocialLogin. The friend list is kept as a JSONObject and
 * turned into a comma-separated id string on request. Initialization also picks up an existing
 * Facebook session when the game is not yet logged in.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FBManger : MonoBehaviour
{
    public static FBManger intance;
    public JSONObject friendList;

    void Awake()
    {
        // Only the first instance registers and starts the SDK; later ones leave intance
        // unchanged.
        if (intance == null)
        {
            intance = this;
            InitFB();
        }
    }

    #region FaceBook
    public void InitFB()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    public void LoginFB()
    {
        var perms = new List<string>() { "public_profile" };
        // The result arrives in AuthCallback.
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    public void LogoutFB()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
    }
    public void ShareOnFB(string body)
    {
        FB.AppRequest(body);
    }

    public void ShareLink(Uri contentURL, string title, string description)
    {
        // The preview photo is a fixed address, and the empty callback ignores the share result.
        FB.ShareLink(
         contentURL: contentURL,
         contentTitle: title,
         contentDescription: description,
         photoURL: new Uri("http://203.0.113.10/Admin/assets/Logo.png"),
         callback: delegate (IShareResult ob) { });
    }

    public void getUserDetail()
    {
        FB.API("me?fields=id,name,picture,first_name,last_name,email", HttpMethod.GET, getUserDataCallback);
    }

    public void getFriendList()
    {
        FB.API("me/friends", HttpMethod.GET, getFriendListCallback);
    }
    #endregion FaceBook

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            // Continue with Facebook SDK
            if (FB.IsLoggedIn && !GameManager.isLogin)
            {
                // A Facebook session that is still active is picked up here when the game itself
                // is not logged in.
                getUserDetail();
                getFriendList();
            }
        }
        else
        {
            "Failed to Initialize the Facebook SDK".Log();
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            "FB : Please Wait".Log();
        }
        else
        {
            // Resume the game - we're getting focus again
            "FB : Completed".Log();
        }
    }

    void AuthCallback(ILoginResult result)
    {
        result.RawResult.Log();
        if (FB.IsLoggedIn)
        {
            getUserDetail();
            getFriendList();
        }
        else
        {
            // On cancel or failure the loading view is hidden, if it exists.
            if (GeneralFunction.intance.loadingView1 != null) GeneralFunction.intance.loadingView1.SetActive(false);
        }
    }

    void getUserDataCallback(IGraphResult result)
    {
        ("User Detail : " + result?.RawResult).Log();
        if (result != null && result.Error == null)
        {
            GameManager.SocialId = result.ResultDictionary.GetValueOrDefault<string>("id", true);
            // The large picture address is built from the social id.
            GameManager.SocialPictureUrl = "https://graph.facebook.com/" + GameManager.SocialId + "/picture?type=large";

            GameManager.isFBLogin = true;
            GameManager.MobileNumber = result.ResultDictionary.GetValueOrDefault<string>("id", true);
            GameManager.PlayerName = result.ResultDictionary.GetValueOrDefault<string>("first_name", true);
            GameManager.FirstName = result.ResultDictionary.GetValueOrDefault<string>("first_name", true);
            GameManager.LastName = result.ResultDictionary.GetValueOrDefault<string>("last_name", true);

            // Email is set only when the reply contains it.
            string email = string.Empty;
            if (result.ResultDictionary.TryGetValue("email", out email))
            {
                GameManager.Email = email;
            }
            string gender = "male";
            // TryGetValue overwrites the default, so gender changes only when the field exists;
            // any value other than male maps to female.
            if (result.ResultDictionary.TryGetValue("gender", out gender))
            {
                GameManager.PlayerGender = gender.Equals("male") ? (int)Genders.Male : (int)Genders.Female;
            }

            LoginScene.intance.afterSocialLogin();
        }
        else
        {
            // On any error the same request is sent again, with no limit on attempts.
            getUserDetail();
        }
    }

    void getFriendListCallback(IGraphResult result)
    {
        ("Friend Detail : " + result?.RawResult).Log();
        if (result != null && result.Error == null && result.Cancelled == false)
        {
            friendList = new JSONObject(result.RawResult).GetField("data");
            friendList.Log();
        }
        else
        {
            // Failure or cancel stores an empty array, so getFriendIds then returns an empty
            // string.
            friendList = new JSONObject("[]");
        }
    }

    public string getFriendIds()
    {
        if (friendList == null || friendList.list.Count == 0)
        {
            return string.Empty;
        }
        List<string> friends = new List<string>();
        friendList.list.ForEach(obj =>
        {
            friends.Add(obj.GetField("id").MyStr);
        });
        // Ids 12 and 34, for example, give 12,34.
        return string.Join(",", friends.ToArray());
    }
}
