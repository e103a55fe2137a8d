// Stand-in for the Unity engine: UnityEngine.Social and UnityEngine.SocialPlatforms (Game Center /
// Play Games front). No platform is signed in on this machine: localUser.authenticated is false,
// Authenticate answers false on a later frame, scores are not reported, the UIs do not open.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also declares LoadFriends, which this stub leaves out.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    /// <summary>
    /// Unity's ISocialPlatform also declares loading and creating members, such as LoadScores,
    /// LoadAchievements and CreateLeaderboard, and Social forwards them. This stub declares only
    /// these six members.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
    }

    internal sealed class StandInLocalUser : ILocalUser
    {
        public string userName => "";
        public string id => "0";
        public bool isFriend => false;
        public UserState state => UserState.Offline;
        public Texture2D image => null;
        public IUserProfile[] friends => new IUserProfile[0];
        public bool authenticated => false;
        public bool underage => false;
        public void Authenticate(Action<bool> callback) { if (callback != null) StandInDispatch.Post(() => callback(false)); }
        public void Authenticate(Action<bool, string> callback) { if (callback != null) StandInDispatch.Post(() => callback(false, "No social platform on this machine")); }
    }

    internal sealed class StandInPlatform : ISocialPlatform
    {
        internal static readonly StandInPlatform Instance = new StandInPlatform();
        public ILocalUser localUser { get; } = new StandInLocalUser();
        public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) StandInDispatch.Post(() => callback(false)); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) StandInDispatch.Post(() => callback(false)); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
        public void Authenticate(ILocalUser user, Action<bool> callback) => user.Authenticate(callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = StandInPlatform.Instance;
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
