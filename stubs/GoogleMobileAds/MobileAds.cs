// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): initialisation is printed; no ad service.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("MobileAds initialised: " + appId);
        }
    }
}
