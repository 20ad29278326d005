// Stand-in for Unity Analytics (UnityEngine.Analytics): events and user data are printed.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum Gender { Male, Female }

    /// <summary>
    /// These calls only print; Unity's versions send the data and return an AnalyticsResult.
    /// </summary>
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            Debug.Log("Analytics event: " + customEventName);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            List<string> pairs = new List<string>();
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> p in eventData) pairs.Add(p.Key + "=" + p.Value);
            }
            Debug.Log("Analytics event: " + customEventName + " {" + string.Join(", ", pairs) + "}");
        }

        public static void SetUserId(string userId)
        {
            Debug.Log("Analytics user id: " + userId);
        }

        public static void SetUserGender(Gender gender)
        {
            Debug.Log("Analytics user gender: " + gender);
        }
    }
}
