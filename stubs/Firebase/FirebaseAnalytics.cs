// Stand-in for Firebase Analytics: events are printed.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Debug.Log("Firebase event: " + name);
        }

        public static void SetUserId(string id)
        {
            Debug.Log("Firebase user id: " + id);
        }
    }
}
