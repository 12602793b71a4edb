using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Google+ back-end. Initiate, Login, Feed, GetFriendList and InviteFriends only store callbacks.
/// The private On... handlers deliver the results and take their payloads as strings.
/// </summary>
public class GooglePlusMng : SNSInterface {
    /// <summary>
    /// {0} is the person ID and {1} the API key. fields=image limits the response to the image
    /// object.
    /// </summary>
    private const string PROFILE_URL_FORMAT = "https://www.googleapis.com/plus/v1/people/{0}?fields=image&key={1}";
    
    public string clientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";

    public string iOS_apiKey = "YOUR_API_KEY";

    public int silentLoginTimeout = 5;
    
    public string apiKey {
        get { return string.Empty; }
    }

    // ------------------------------------
    // Initiate
    // ------------------------------------
    public override void Initiate(InitDelegate callback) {
        initCallback = callback;
    }//end: Initiate ()
    private void OnInitiatedGooglePlus() {
        if (initCallback != null) {
            initCallback();
        }
    }//end: OnInitiatedGooglePlus ()

    // ------------------------------------
    // Login
    // ------------------------------------
    public override void Login(LoginDelegate _callback,
                               ErrorDelegate _errorCallback = null,
                               InitDelegate _cancelCallback = null) {
        loginCallback = _callback;
        errorCallback = _errorCallback;
        cancelCallback = _cancelCallback;
    }//end: Login ()
    
    /// <summary>
    /// user_id is read from the top level. authentication is a string with JSON embedded after a
    /// prefix, which is unescaped and parsed a second time to read accessToken.
    /// </summary>
    private void OnLoginGooglePlus(string result) {
        JsonObjectCollection obj = BuddyRunJson.Parse(result) as JsonObjectCollection;
        userId = (string)obj.GetObject("user_id").GetValue();
        
        string scopes = (string)obj.GetObject("authentication").GetValue();
        // Text before the first '{' is discarded. Without a '{' errorCallback fires, and userId
        // has already been overwritten while accessToken keeps its old value.
        int index = scopes.IndexOf('{');
        if (index < 0) {
            if (errorCallback != null) {
                errorCallback("Failed to parse authentication");
            }
            return;
        }
        
        scopes = scopes.Substring(index);
        scopes = scopes.Replace("\\/", "/");
        scopes = scopes.Replace("\\\"", "\"");
        obj = BuddyRunJson.Parse(scopes) as JsonObjectCollection;
        accessToken = (string)obj.GetObject ("accessToken").GetValue ();

        if (loginCallback != null) {
            loginCallback(userId, accessToken);
        }

        return ;
    }//end: OnLoginGooglePlus ()

    private void OnErrorLoginGooglePlus(string error) {
        if (errorCallback != null) {
            errorCallback(error);
        }
    }//end: OnErrorLoginGooglePlus ()
    
    private void OnCancelLoginGooglePlus() {
        if (cancelCallback != null) {
            cancelCallback();
        }
    }//end: OnCancelLoginGooglePlus ()

    
    // ------------------------------------
    // Logout & disconnect
    // ------------------------------------
    public override void Logout() {


    }//end: Logout ()

    // ------------------------------------
    // Feed
    // ------------------------------------
    public override void Feed(FeedDelegate callFeed,
                              FeedDelegate callFeedCancelled,
                              ErrorDelegate callError,
                              string linkName = "",
                              string picture = "",
                              string linkCaption = "",
                              string link = "",
                              string linkDescription = "") {
        feedCallback = callFeed;
        feedCancelledCallback = callFeedCancelled;
        errorCallback = callError;

    }//end: Feed ()

    private void OnSuccessGooglePlusFeed() {
        if (feedCallback != null) {
            feedCallback();
        }
    }//end: OnSuccessGooglePlusFeed ()

    private void OnFailedGooglePlusFeed() {
        if (errorCallback != null) {
            errorCallback("Failed to feed");
        }
    }//end: OnFailedGooglePlusFeed ()

    // ------------------------------------------------------------------------------
    // Profile picture
    // ------------------------------------------------------------------------------
    public override void GetProfilePicture(PictureSize size, string id) {
        Debug.Log("GetProfilePicture()");
        StartCoroutine(DownloadProfilePicture(size, id));
    }
    
    
    /// <summary>
    /// Two requests: the profile JSON first, then the image at the returned url with its size
    /// rewritten. Every branch ends with StoreProfilePicture, passing null on failure, so SNSMng
    /// hears back for each id.
    /// </summary>
    private IEnumerator DownloadProfilePicture(PictureSize size, string id) {
        string url = string.Format(PROFILE_URL_FORMAT, id, apiKey);
        Debug.Log("url: " + url);
        
        WWW www = new WWW(url);
        yield return www;
        
        if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text)) {
            Debug.LogWarning("Failed to download Google+ profile picture; " + url);
            SingletonMonoBehaviour<SNSMng>.Instance.StoreProfilePicture(id, null);
        } else {
            JsonObjectCollection jsonObj = BuddyRunJson.Parse(www.text) as JsonObjectCollection;
            if (jsonObj == null) {
                Debug.LogWarning("Failed to parse json: " + www.text);
                SingletonMonoBehaviour<SNSMng>.Instance.StoreProfilePicture(id, null);
                www.Dispose();
                yield break;
            }
            
            jsonObj = jsonObj.GetObject("image") as JsonObjectCollection;
            if (jsonObj == null) {
                Debug.LogWarning("Failed to find \"image\" json object");
                SingletonMonoBehaviour<SNSMng>.Instance.StoreProfilePicture(id, null);
                www.Dispose();
                yield break;
            }
            
            JsonObject urlObj = jsonObj.GetObject("url");
            if (urlObj == null) {
                Debug.LogWarning("Failed to find \"url\" json object");
                SingletonMonoBehaviour<SNSMng>.Instance.StoreProfilePicture(id, null);
                www.Dispose();
                yield break;
            }
            
            string imgUrl = (string)urlObj.GetValue();
            // Everything after the last '=' is replaced by the PictureSize value, e.g.
            // ...photo.jpg?sz=50 with Large becomes ...photo.jpg?sz=140.
            int idx = imgUrl.LastIndexOf('=');
            if (idx < 0) {
                Debug.LogWarning("Invalid image url: " + imgUrl);
                SingletonMonoBehaviour<SNSMng>.Instance.StoreProfilePicture(id, null);
                www.Dispose();
                yield break;
            }
            // The first request is released here because the variable is reassigned to the image
            // request below.
            www.Dispose();
            
            imgUrl = imgUrl.Substring(0, idx+1) + ((int)size).ToString();
            Debug.Log("imgUrl: " + imgUrl);
            
            www = new WWW(imgUrl);
            yield return www;
            
            // This only logs. The texture, possibly null, is still stored so SNSMng learns the
            // request finished.
            if (!string.IsNullOrEmpty(www.error) || www.texture == null) {
                Debug.LogWarning("Failed to download: " + imgUrl);
            }
            
            SingletonMonoBehaviour<SNSMng>.Instance.StoreProfilePicture(id, www.texture);
            www.Dispose();
        }
    }//end: DownloadProfilePicture ()
    
    // ------------------------------------------------------------------------------
    // Friend list
    // ------------------------------------------------------------------------------
    public override void GetFriendList (bool installedFriend,
                                       int friendNum,
                                       bool random,
                                       GetFriendsDelegate callback,
                                       ErrorDelegate errorCallback) {
        getFriendsCallback = callback;
        getFriendsErrorCallback = errorCallback;

    }//end: GetFriendList ()

    /// <summary>
    /// result must be a JSON array of string values. The list keeps the array's order.
    /// </summary>
    private void OnGPGetFriendList(string result) {
        Debug.Log("Get friend list: " + result);
        
        JsonArrayCollection obj = BuddyRunJson.Parse(result) as JsonArrayCollection;
        Debug.Log("json: " + obj.ToString());
        
        List<string> lstFriend = new List<string>();
        for (int i=0; i<obj.GetCount(); ++i) {
            lstFriend.Add((string)obj.GetObject(i).GetValue());
        }
        
        if (getFriendsCallback != null) {
            getFriendsCallback(lstFriend);
        }
    }//end: OnGPGetFriendList ()
    
    private void OnErrorGPGetFriendList(string error) {
        Debug.Log("Get friend list error: " + error);
        
        if (getFriendsErrorCallback != null) {
            getFriendsErrorCallback(error);
        }
    }//end: OnErrorGPGetFriendList ()

    // ------------------------------------------------------------------------------
    // Invite friends
    // ------------------------------------------------------------------------------
    public override void InviteFriends (string appLinkUrl,
                                       string previewImgUrl,
                                       GetFriendsDelegate callback,
                                       ErrorDelegate errorInviteCallback) {

        inviteCallback = callback;
        inviteErrorCallback = errorInviteCallback;

    }//end: InviteFriends ()
    
}//end: GooglePlusMng ()
