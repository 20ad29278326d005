/*
 * Handles Google sign-in for the login screen. The first instance builds a configuration that asks
 * for an ID token; LoginGoogle applies it with profile data and starts sign-in. The result handler
 * either logs the failure or cancellation and hides the shared loading view, or copies the account
 * details into GameManager and calls LoginScene.afterSocialLogin. GeneralFunction.ResetUserData
 * calls LogoutGoogle and OnDisconnect when a Google session ends.
 */
using UnityEngine;
using System.Collections;
using Google;
using System;
using System.Threading.Tasks;
using Firebase.Extensions;

public class GoogleManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance only; later instances do not replace it and are not destroyed.
    /// </summary>
    public static GoogleManager intance;

	private const string webClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";

    private GoogleSignInConfiguration configuration;

    // Use this for initialization
    void Awake()
    {
        if (intance == null)
        {
            intance = this;
            configuration = new GoogleSignInConfiguration { WebClientId = webClientId, RequestIdToken = true };
        }
    }

    public void LoginGoogle()
    {
        // GoogleSignIn.Configuration is static, so the flags set next change the shared object
        // assigned here.
        GoogleSignIn.Configuration = configuration;
        GoogleSignIn.Configuration.UseGameSignIn = false;
        GoogleSignIn.Configuration.RequestIdToken = true;
        GoogleSignIn.Configuration.RequestProfile = true;

        "Calling LoginGoogle".Log();
        // The handler touches UI objects, so it runs on Unity's main thread.
        GoogleSignIn.DefaultInstance.SignIn().ContinueWithOnMainThread(OnAuthenticationFinished);
    }

    public void LogoutGoogle()
    {
        "Calling LogoutGoogle".Log();
        GoogleSignIn.DefaultInstance.SignOut();
    }
    public void OnDisconnect()
    {
        GoogleSignIn.DefaultInstance.Disconnect();
    }

    /// <summary>
    /// For a fault, only the first inner exception is read, as a SignInException.
    /// </summary>
    internal void OnAuthenticationFinished(Task<GoogleSignInUser> task)
    {
        if (task.IsFaulted)
        {
            using (System.Collections.Generic.IEnumerator<Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    GoogleSignIn.SignInException error = (GoogleSignIn.SignInException)enumerator.Current;
                    ("Got Error: " + error.Status + " " + error.Message).Log();
                }
                else
                {
                    ("Got Unexpected Exception?!?" + task.Exception).Log();
                }
                GeneralFunction.intance.loadingView1.SetActive(false);
            }
        }
        else if (task.IsCanceled)
        {
            "Cancelled".Log();
            GeneralFunction.intance.showToast("Cancelled");
            if (GeneralFunction.intance.loadingView1 != null)
                GeneralFunction.intance.loadingView1.SetActive(false);
        }
        else
        {
            // The prefix marks the id as Google's. Clearing isFBLogin sends ResetUserData down the
            // Google sign-out path.
            GameManager.SocialId = "GOOGLE_" + task.Result.UserId;
            GameManager.isFBLogin = false;
            // A missing picture becomes an empty string.
            GameManager.SocialPictureUrl = task.Result.ImageUrl != null ? task.Result.ImageUrl.ToString() : string.Empty;
            GameManager.MobileNumber = task.Result.UserId.Substring(0, 10);
            GameManager.PlayerName = task.Result.DisplayName;
            GameManager.FirstName = task.Result.GivenName;
            GameManager.LastName = task.Result.FamilyName;
            GameManager.Email = task.Result.Email;
            LoginScene.intance.afterSocialLogin();
        }
    }
  
}
