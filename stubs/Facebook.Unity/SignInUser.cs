// Stand-in for the sign-in providers' user: the signed-in user taken from environment variables (shared by the Facebook and Google stand-ins).
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    static class SignInUser
    {
        public static string Id { get { return Env("SIGNIN_USER_ID", "1000000000000001"); } }
        public static string FirstName { get { return Env("SIGNIN_FIRST_NAME", "Test"); } }
        public static string LastName { get { return Env("SIGNIN_LAST_NAME", "Player"); } }
        public static string Email { get { return Env("SIGNIN_EMAIL", string.Empty); } }
        public static string PictureUrl { get { return Env("SIGNIN_PICTURE_URL", string.Empty); } }

        public static List<string> FriendIds
        {
            get
            {
                List<string> ids = new List<string>();
                foreach (string id in Env("SIGNIN_FRIEND_IDS", string.Empty).Split(','))
                {
                    if (id.Trim().Length > 0) ids.Add(id.Trim());
                }
                return ids;
            }
        }

        static string Env(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
