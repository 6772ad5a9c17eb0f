// Stand-in for the sign-in and leaderboard service (VoxelBusters Native Plugins game services): the local player signs in at once, reported scores are kept per leaderboard id, the leaderboard UI logs them; all cleared on each UnityEngine.Engine.Restarted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.CoreLibrary
{
    internal static class CoreLibraryPlaceholder { }
}

namespace VoxelBusters.NativePlugins.Demo
{
    internal static class DemoPlaceholder { }
}

namespace VoxelBusters.NativePlugins
{
    public enum eLeaderboardTimeScope { ALL_TIME }

    public static class NPBinding
    {
        public static GameServices GameServices { get; private set; } = new GameServices();

        static NPBinding()
        {
            Engine.Restarted += () => GameServices = new GameServices();
        }
    }

    public class GameServices
    {
        private readonly Dictionary<string, List<long>> _scores = new Dictionary<string, List<long>>();

        public LocalUser LocalUser { get; } = new LocalUser();

        public void ReportScoreWithGlobalID(string leaderboardGID, long score, Action<bool, string> onCompletion)
        {
            if (!LocalUser.IsAuthenticated)
            {
                Debug.Log("[GameServices] score not reported, not signed in: " + leaderboardGID);
                if (onCompletion != null) onCompletion(false, "not signed in");
                return;
            }
            if (!_scores.ContainsKey(leaderboardGID))
                _scores[leaderboardGID] = new List<long>();
            _scores[leaderboardGID].Add(score);
            Debug.Log("[GameServices] score reported to " + leaderboardGID + ": " + score);
            if (onCompletion != null) onCompletion(true, null);
        }

        public void ShowLeaderboardUIWithGlobalID(string leaderboardGID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            if (!LocalUser.IsAuthenticated)
            {
                Debug.Log("[GameServices] leaderboard not shown, not signed in: " + leaderboardGID);
                if (onCompletion != null) onCompletion("not signed in");
                return;
            }
            List<long> scores;
            _scores.TryGetValue(leaderboardGID, out scores);
            Debug.Log("[GameServices] leaderboard " + leaderboardGID + ": " + (scores == null ? "no scores" : string.Join(", ", scores)));
            if (onCompletion != null) onCompletion(null);
        }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Sign-in succeeds at once and calls back synchronously here, with no platform account or
        /// dialog; in the real service, authentication goes through the platform and reports later.
        /// </summary>
        public void Authenticate(Action<bool, string> onCompletion)
        {
            IsAuthenticated = true;
            Debug.Log("[GameServices] signed in as the local player");
            if (onCompletion != null) onCompletion(true, null);
        }
    }
}
