// Stand-in for the Facebook SDK (Facebook.Unity): sign-in succeeds as the environment's user; sharing and app requests are printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) Engine.Post(() => onInitComplete());
        }

        public static void ActivateApp()
        {
            Debug.Log("FB: app activated");
        }

        /// <summary>
        /// The SDK shows a login dialog the user can cancel; here sign-in always succeeds at once,
        /// with a token built from SignInUser.Id and every requested permission listed as granted.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = new AccessToken("TEST_TOKEN_" + SignInUser.Id);
            JSONObject raw = new JSONObject();
            raw.AddField("user_id", SignInUser.Id);
            raw.AddField("access_token", AccessToken.CurrentAccessToken.TokenString);
            raw.AddField("granted_permissions", string.Join(",", permissions ?? new string[0]));
            Answer(new Result(raw), callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// The SDK sends the query to the Graph API; here only queries starting with me/friends or
        /// me are answered, from SignInUser with an empty picture URL, and others give an error
        /// result.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            JSONObject raw = new JSONObject();
            if (query.StartsWith("me/friends"))
            {
                JSONObject data = new JSONObject("[]");
                foreach (string id in SignInUser.FriendIds)
                {
                    JSONObject friend = new JSONObject();
                    friend.AddField("id", id);
                    data.list.Add(friend);
                }
                raw.AddField("data", data);
            }
            else if (query.StartsWith("me"))
            {
                raw.AddField("id", SignInUser.Id);
                raw.AddField("name", SignInUser.FirstName + " " + SignInUser.LastName);
                raw.AddField("first_name", SignInUser.FirstName);
                raw.AddField("last_name", SignInUser.LastName);
                if (SignInUser.Email.Length > 0) raw.AddField("email", SignInUser.Email);
                JSONObject picture = new JSONObject();
                JSONObject pictureData = new JSONObject();
                pictureData.AddField("url", string.Empty);
                picture.AddField("data", pictureData);
                raw.AddField("picture", picture);
            }
            else
            {
                raw.AddField("error", "no graph service for " + query);
            }
            Answer(new Result(raw), callback);
        }

        public static void AppRequest(string message, FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.Log("FB app request: " + message);
            JSONObject raw = new JSONObject();
            raw.AddField("request", "0");
            Answer(new Result(raw), callback);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("FB share link: " + contentURL + " | " + contentTitle + " | " + contentDescription);
            JSONObject raw = new JSONObject();
            raw.AddField("postId", "0");
            Answer(new Result(raw), callback);
        }

        static void Answer<T>(Result result, FacebookDelegate<T> callback) where T : class, IResult
        {
            if (callback != null) Engine.Post(() => callback(result as T));
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        internal AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }
    }
}
