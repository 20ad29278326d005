// Stand-in for the Chartboost SDK: rewarded videos cache at once and play to completion when shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;

        CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public enum CBImpressionError { NoAdFound = 1 }

    public static class Chartboost
    {
        /// <summary>
        /// The reward handed to didCompleteRewardedVideo is always 1 here, whereas the Chartboost
        /// SDK reports the reward amount set for the location in its dashboard.
        /// </summary>
        const int Reward = 1;

        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;

        static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();

        public static void cacheRewardedVideo(CBLocation location)
        {
            Engine.Post(() =>
            {
                cached.Add(location);
                if (didCacheRewardedVideo != null) didCacheRewardedVideo(location);
            });
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return cached.Contains(location);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!cached.Remove(location))
            {
                if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
                return;
            }
            Debug.Log("Chartboost: rewarded video shown at " + location);
            Engine.Post(() =>
            {
                if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, Reward);
                if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
            });
        }
    }
}
