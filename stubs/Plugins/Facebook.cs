// Stand-in for the Facebook Unity SDK 6.x (FB, FBResult, HttpMethod, the Facebook delegates).
// Nobody can sign in here: Init succeeds and calls back; the user is never logged in; Login, Feed
// and API answer at once through their callback with an FBResult that carries an Error.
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
    public static bool IsLoggedIn { get { return false; } }
    public static string UserId { get { return ""; } }
    public static string AccessToken { get { return ""; } }

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        if (onInitComplete != null)
            onInitComplete();
    }

    public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
    {
        if (callback != null)
            callback(new FBResult("{\"is_logged_in\":false}", "Not logged in: Facebook sign-in was cancelled (not available here)"));
    }

    public static void Logout() { }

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
