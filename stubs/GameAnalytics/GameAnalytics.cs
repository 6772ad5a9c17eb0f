// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): progression events are logged.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    /// <summary>Static event API: each event goes to the log.</summary>
    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) => Log(status + " " + progression01);

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score) =>
            Log(status + " " + progression01 + " score " + score);

        private static void Log(string text) => Debug.Log("GameAnalytics: progression " + text);
    }
}
