// Stand-in for the Facebook Unity SDK 6.x (FB, FBResult, HttpMethod, the Facebook delegates).
// Init succeeds and calls back. Nobody can sign in unless the host names a user (signInUser, its
// --facebook-user option): Login then signs in as that user at once; else Login, like Feed and API
// always, answers at once through its callback with an FBResult that carries an Error.
using System.Collections.Generic;

namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate(FBResult result);
}

public enum HttpMethod
{
    GET,
    POST,
    DELETE
}

public class FBResult
{
    public string Error { get; private set; }
    public string Text { get; private set; }

    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    /// <summary>The user a Login signs in as (a host setting); null: nobody can sign in.</summary>
    public static string signInUser;
    private static bool loggedIn;
    public static bool IsLoggedIn { get { return loggedIn; } }
    public static string UserId { get { return loggedIn ? signInUser : ""; } }
    public static string AccessToken { get { return loggedIn ? "token-" + signInUser : ""; } }

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        if (onInitComplete != null)
            onInitComplete();
    }

    public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
    {
        loggedIn = signInUser != null;
        if (loggedIn && callback != null)
            callback(new FBResult("{\"is_logged_in\":true}"));
        else if (callback != null)
            callback(new FBResult("{\"is_logged_in\":false}", "Not logged in: Facebook sign-in was cancelled (not available here)"));
    }

    public static void Logout() { loggedIn = false; }

    public static void Feed(
        string toId = "",
        string link = "",
        string linkName = "",
        string linkCaption = "",
        string linkDescription = "",
        string picture = "",
        string mediaSource = "",
        string actionName = "",
        string actionLink = "",
        string reference = "",
        Dictionary<string, string[]> properties = null,
        Facebook.FacebookDelegate callback = null)
    {
        if (callback != null)
            callback(new FBResult("", "Not logged in: feed not posted (Facebook is not available here)"));
    }

    public static void API(string query, HttpMethod method, Facebook.FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        if (callback != null)
            callback(new FBResult("", "Not logged in: Graph API request refused (Facebook is not available here)"));
    }
}
