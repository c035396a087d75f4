// Stands in for Google Play Games (sign-in and leaderboards service): a local player signs in at once;
// reported scores are kept, the best per leaderboard.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
            {
                Instance = new PlayGamesPlatform();
            }
            Social.Active = Instance;
            Debug.Log("GPG: activated");
            return Instance;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            // Keeps the highest score per board in memory, makes no server call and always reports
            // success.
            if (!Scores.TryGetValue(board, out long best) || score > best)
            {
                Scores[board] = score;
            }
            Debug.Log("GPG: score " + score + " reported to " + board);
            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Logs the kept scores; no leaderboard screen opens.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            foreach (KeyValuePair<string, long> score in Scores)
            {
                Debug.Log("GPG: leaderboard " + score.Key + ": " + score.Value);
            }
        }

        [RuntimeInitializeOnLoadMethod]
        private static void ResetState()
        {
            Scores.Clear();
            Instance = null;
            DebugLogEnabled = false;
            OurUtils.PlatformUtils.Supported = true;
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public string userName { get; private set; }

        /// <summary>
        /// Always succeeds at once with a fixed name, while a real sign-in can fail.
        /// </summary>
        public void Authenticate(Action<bool, string> callback)
        {
            authenticated = true;
            userName = "Local Player";
            Debug.Log("GPG: signed in as " + userName);
            if (callback != null)
            {
                callback(true, null);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
}

namespace GooglePlayGames.OurUtils
{
    public static class PlatformUtils
    {
        public static bool Supported { get; set; } = true;
    }
}
