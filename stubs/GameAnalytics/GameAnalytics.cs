// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): progression events are logged and the last one kept.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    /// <summary>Static event API; LastEvent holds the last logged event text until a restart.</summary>
    public static class GameAnalytics
    {
        static GameAnalytics() { Engine.Restarted += () => LastEvent = null; }

        public static string LastEvent { get; private set; }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) => Log(status + " " + progression01);

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score) =>
            Log(status + " " + progression01 + " score " + score);

        private static void Log(string text)
        {
            LastEvent = "progression " + text;
            Debug.Log("GameAnalytics: " + LastEvent);
        }
    }
}
