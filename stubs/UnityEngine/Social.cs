// Stand-in for the Unity engine: Social and the social platform interfaces; the default platform is not signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;

        public static ISocialPlatform Active
        {
            get { return s_Active ?? (s_Active = new Local()); }
            set { s_Active = value; }
        }

        public static ILocalUser localUser => Active.localUser;
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    // The default platform: sign-in fails, reports fail, the UIs show nothing.
    public class Local : ISocialPlatform
    {
        readonly Impl.LocalUser m_User = new Impl.LocalUser();
        public ILocalUser localUser => m_User;
        public virtual void ShowAchievementsUI() { }
        public virtual void ShowLeaderboardUI() { }
        public virtual void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        /// <summary>
        /// Sign-in always fails in this stub, unlike Unity's Local platform, which marks the user
        /// authenticated and answers true.
        /// </summary>
        public virtual void Authenticate(Action<bool> callback) => callback?.Invoke(false);
        public bool authenticated { get; protected set; }
        public string id { get; protected set; } = "0";
        public string userName { get; protected set; } = "Lerpz";
    }
}

// The game names these two namespaces only in using directives.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local { }
}

namespace UnityEngine.Analytics
{
    public static class Analytics { }
}
