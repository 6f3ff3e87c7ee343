// Stand-in for the analytics service GameAnalyticsSDK: sends nothing, prints that it started.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("[Analytics] GameAnalytics started");
        }
    }
}
