// Stand-in for Google Play Games' PlayGamesPlatform (namespace GooglePlayGames): sign-in fails unless a test signs in.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// Test hooks: <c>PlayGamesPlatform.TestSignIn(id, name)</c> makes every later Authenticate succeed as that
    /// player; <c>TestSavedGames</c> holds the cloud saves by name (seed or read them); <c>TestReset()</c> clears
    /// everything.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform sInstance;
        private static string armedId;
        private static string armedName;

        /// <summary>Test hook: the cloud saves' bytes by save name.</summary>
        public static readonly Dictionary<string, byte[]> TestSavedGames = new Dictionary<string, byte[]>();

        /// <summary>Test hook: achievements reported (id, progress).</summary>
        public static readonly List<KeyValuePair<string, double>> ReportedProgress = new List<KeyValuePair<string, double>>();

        /// <summary>Test hook: how many times each native UI was asked for.</summary>
        public static int AchievementsUIShown;
        public static int LeaderboardUIShown;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        private readonly ISavedGameClient savedGameClient = new SavedGameClientStandIn();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                }
                return sInstance;
            }
        }

        internal static bool IsSignedIn { get; private set; }
        internal static string AccountId { get { return armedId; } }
        internal static string AccountName { get { return armedName; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (sInstance == null)
            {
                sInstance = new PlayGamesPlatform(configuration);
            }
        }

        /// <summary>Makes this platform UnityEngine.Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGameClient; }
        }

        public void ShowAchievementsUI()
        {
            AchievementsUIShown++;
        }

        public void ShowLeaderboardUI()
        {
            LeaderboardUIShown++;
        }

        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            if (IsSignedIn)
            {
                ReportedProgress.Add(new KeyValuePair<string, double>(id, progress));
            }
            if (callback != null)
            {
                callback(IsSignedIn);
            }
        }

        internal static bool TryAuthenticate()
        {
            IsSignedIn = armedId != null;
            return IsSignedIn;
        }

        /// <summary>Test hook: every later Authenticate succeeds as this player.</summary>
        public static void TestSignIn(string id, string name)
        {
            armedId = id ?? string.Empty;
            armedName = name ?? string.Empty;
        }

        /// <summary>Test hook: signs out and forgets the instance, the saves and the recordings.</summary>
        public static void TestReset()
        {
            armedId = null;
            armedName = null;
            IsSignedIn = false;
            sInstance = null;
            TestSavedGames.Clear();
            ReportedProgress.Clear();
            AchievementsUIShown = 0;
            LeaderboardUIShown = 0;
        }
    }
}
