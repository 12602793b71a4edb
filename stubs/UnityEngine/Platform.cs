// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): the platform services. Inert: the Android
// bridge does nothing and returns defaults, there are no crash reports, the social user is never signed in
// (ReportProgress calls back false), and a rewarded video is shown as no video at all that counts as
// watched (Show answers Finished at once). UnityEngine.Networking only needs to exist.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject() { }
        public AndroidJavaObject(string className, params object[] args) { }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public void CallStatic(string methodName, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public sealed class CrashReport
    {
        private static readonly CrashReport[] s_Empty = new CrashReport[0];

        public readonly DateTime time;
        public readonly string text;

        public static CrashReport[] reports { get { return s_Empty; } }

        public static void RemoveAll() { }
    }

    public static class Social
    {
        private static readonly SocialPlatforms.ILocalUser s_LocalUser = new SocialPlatforms.LocalUser();

        public static SocialPlatforms.ILocalUser localUser { get { return s_LocalUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public static void ShowAchievementsUI() { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    internal sealed class LocalUser : ILocalUser
    {
        public bool authenticated { get { return false; } }
    }
}

namespace UnityEngine.Networking
{
    // src/ only has `using UnityEngine.Networking;`; a namespace needs a type to exist.
    public sealed class UnityWebRequest
    {
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed = 0,
        Skipped = 1,
        Finished = 2
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady() { return true; }

        public static void Show(string zoneId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
