// Stand-in for Google Sign-In (Google namespace): signing in succeeds as the environment's user.
using System;
using System.Threading.Tasks;
using Facebook.Unity;
using UnityEngine;

namespace Google
{
    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestIdToken;
        public bool UseGameSignIn;
        public bool RequestProfile;
    }

    public enum GoogleSignInStatusCode { }

    public class GoogleSignInUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string GivenName { get; internal set; }
        public string FamilyName { get; internal set; }
        public string Email { get; internal set; }
        public Uri ImageUrl { get; internal set; }
    }

    public class GoogleSignIn
    {
        public class SignInException : Exception
        {
            public GoogleSignInStatusCode Status { get; }
        }

        public static GoogleSignInConfiguration Configuration { get; set; }

        static readonly GoogleSignIn instance = new GoogleSignIn();
        public static GoogleSignIn DefaultInstance { get { return instance; } }

        /// <summary>
        /// The real plugin shows the account picker and can fail or be cancelled; this stub always
        /// returns an already completed task holding a user built from SignInUser.
        /// </summary>
        public Task<GoogleSignInUser> SignIn()
        {
            GoogleSignInUser user = new GoogleSignInUser
            {
                UserId = SignInUser.Id,
                GivenName = SignInUser.FirstName,
                FamilyName = SignInUser.LastName,
                DisplayName = SignInUser.FirstName + " " + SignInUser.LastName,
                Email = SignInUser.Email,
                // An account without a profile photo has none.
                ImageUrl = SignInUser.PictureUrl.Length > 0 ? new Uri(SignInUser.PictureUrl) : null
            };
            Debug.Log("Google sign-in as " + user.UserId);
            return Task.FromResult(user);
        }

        public void SignOut()
        {
            Debug.Log("Google sign-out");
        }

        public void Disconnect()
        {
            Debug.Log("Google disconnect");
        }
    }
}
