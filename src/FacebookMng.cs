using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Facebook back-end over the FB SDK. Login, Feed and GetFriendList store their callbacks in shared
/// fields, and each new call replaces them, so only the latest caller is notified.
/// </summary>
public class FacebookMng : SNSInterface {
    private const int FRIEND_PER_PAGE = 25;                     // Set friend list something scrollable... 
    private const float WAIT_INITIATE_TIMEOUT = 10f;            // for Android

    public string permissions = "public_profile,email,user_friends";

    /// <summary>
    /// FB.Init runs only once. A second call just logs, and the new callback is never stored or
    /// invoked.
    /// </summary>
    public override void Initiate(InitDelegate callback) {
        if (initiated) {
            Debug.LogWarning("Already initiated facebook");
            return;
        }

        initCallback = callback;
        FB.Init(OnInitComplete, null, null);
    }

    public override void Login(LoginDelegate _callback,
                               ErrorDelegate _errorCallback = null,
                               InitDelegate _cancelCallback = null) {
        // This only warns. The flow below still runs and the stored callbacks are still replaced.
        if (loggedIn) {
            Debug.LogWarning("Already logged in facebook");
        }

        loginCallback = _callback;
        errorCallback = _errorCallback;
        cancelCallback = _cancelCallback;

        // An SDK that is initialised and already holds a session reports success at once, without
        // showing the login dialog.
        if (FB.IsInitialized) {
            if (FB.IsLoggedIn) {
                loggedIn = true;
                userId = FB.UserId;
                accessToken = FB.AccessToken;
                loginCallback(userId, accessToken);
            } else {
                FB.Login(permissions, AndroidLoginCallback);
            }
        } else {
            // If does not call FB.Init() in OnInitCallback(), wait until initiated android plugin
            StartCoroutine(WaitForAndroidFacebookPlugin(WAIT_INITIATE_TIMEOUT));
        }
    }
    /// <summary>
    /// Polls every 0.1 s. With the 10 s timeout that is roughly 100 checks. On timeout only an
    /// error is logged, so the caller gets neither success, error nor cancel.
    /// </summary>
    IEnumerator WaitForAndroidFacebookPlugin(float timeout) {
        float waitTime = 0f;
        while (!FB.IsInitialized) {
            yield return new WaitForSeconds(0.1f);
            waitTime += 0.1f;

            if (waitTime >= timeout) {
                // time out
                Debug.LogError("Failed to login. Not yet initiated Android facebook plugin.");
                yield break;
            }
        }

        // This repeats the branch in Login, now that initialisation has finished.
        if (FB.IsLoggedIn) {
            loggedIn = true;
            userId = FB.UserId;
            accessToken = FB.AccessToken;
            loginCallback(userId, accessToken);
        } else {
            FB.Login(permissions, AndroidLoginCallback);
        }
    }//end: WaitForAndroidFacebookPlugin ()

    /// <summary>
    /// Cached identity is cleared to empty strings, not null, before the SDK logout.
    /// </summary>
    public override void Logout() {
		loggedIn = false;
		userId = string.Empty;
		accessToken = string.Empty;
        FB.Logout();
    }
    
    // ------------------------------------------------------------------------
    // Callbacks
    // ------------------------------------------------------------------------
    void OnInitComplete() {
        // loggedIn mirrors the session state the SDK reports after init, so it can be true before
        // Login is ever called.
        initiated = true;
        loggedIn = FB.IsLoggedIn;

        if (initCallback != null) {
            initCallback();
        }
    }
    
    /// <summary>
    /// Both login paths end here. An error result goes only to errorCallback. Otherwise
    /// FB.IsLoggedIn alone decides between cancel and success.
    /// </summary>
    void AndroidLoginCallback (FBResult result) {
		loggedIn = FB.IsLoggedIn;
        // A null result counts as no error and falls through to the session check.
        if (result != null && result.Error != null) {
            if (errorCallback != null) {
                errorCallback("Failed to facebook login: " + result.Error);
            }
            return;
        }

        if (!FB.IsLoggedIn) {
            if (cancelCallback != null) {
                cancelCallback();
            }
        } else {
            if (loginCallback != null) {
                loginCallback(FB.UserId, FB.AccessToken);
            }
        }
    }//end: AndroidLoginCallback ()

    /// <summary>
    /// Cancel is told apart from success by the substring "cancelled" in result.Text. A null result
    /// is treated as cancelled.
    /// </summary>
    void AndroidFeedCallBack(FBResult result) {
        if (result != null && result.Error != null) {
            if (errorCallback != null) {
                errorCallback("Failed to feed: " + result.Error);
            }
        } else if (result != null) {
            // It seems result is NOT null when click cancel button
            string resultText = result.Text;
            // The match is case-sensitive on the raw response text.
            if (resultText.Contains("cancelled")) {
                if (feedCancelledCallback != null) {
                    feedCancelledCallback();
                }
            } else {
                feedCallback();
            }
        } else {
            // NEVER call here. It seemed Android Facebook plugin always set value of result
            if (feedCancelledCallback != null) {
                feedCancelledCallback();
            }
        }
    }
    
    // ------------------------------------------------------------------------
    // Get profile picture
    // ------------------------------------------------------------------------
    public override void GetProfilePicture(PictureSize size, string id) {
        // Null or empty IDs are dropped with a warning. SNSMng gets neither a picture nor a
        // failure notice for them.
        if (string.IsNullOrEmpty(id)) {
            // Never reach this clause so far...
            Debug.LogWarning("Invalid facebook user ID: " + id);
            return;
        }
        
        // The numeric PictureSize value becomes the texture edge, e.g. Normal gives a 95x95
        // texture.
        StartCoroutine(DownloadProfilePicture(id, (int)size));
    }

    // ------------------------------------------------------------------------
    // Feed
    // ------------------------------------------------------------------------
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

        FB.Feed(link: link,
                linkName: linkName,
                linkCaption: linkCaption,
                linkDescription: linkDescription,
                picture: picture,
                callback: AndroidFeedCallBack);
    }
    
    // ------------------------------------------------------------------------
    // Utility
    // ------------------------------------------------------------------------
    private IEnumerator DownloadProfilePicture(string facebookUserId, int setSize) {
        // This always asks for type=large. The size only sets the starting texture dimensions,
        // which LoadImageIntoTexture replaces with the downloaded image's.
        WWW url = new WWW("https://graph.facebook.com/" + facebookUserId + "/picture?type=large");
        yield return url;
        
        // On failure SNSMng is told through FailedDownloadProfilePicture instead of receiving a
        // texture.
        if (!string.IsNullOrEmpty(url.error)) {
            Debug.LogWarning("error: " + (url.error != null ? url.error : "null"));
            
            // use default profile picture later.
            SingletonMonoBehaviour<SNSMng>.Instance.FailedDownloadProfilePicture (facebookUserId);
            url.Dispose();
            yield break;
        }
        
        Texture2D tex = new Texture2D(setSize, setSize, TextureFormat.ARGB32, false);
        url.LoadImageIntoTexture(tex);
        url.Dispose();
        
        SingletonMonoBehaviour<SNSMng>.Instance.StoreProfilePicture(facebookUserId, tex);
        url.Dispose();
    }//end: DownloadProfilePicture ()
    
    // ------------------------------------------------------------------------
    // Friend list
    // ------------------------------------------------------------------------
    public override void GetFriendList (bool installedFriend,
                                       int friendNum,
                                       bool random,
                                       GetFriendsDelegate callback,
                                       ErrorDelegate errorCallback) {
        getFriendsCallback = callback;
        getFriendsErrorCallback = errorCallback;

        Dictionary<string, string> query = new Dictionary<string, string>();
        // Only the id field is requested for each friend.
        query.Add("fields", "id");
        // installedFriend selects /me/friends, otherwise /me/taggable_friends.
        FB.API(installedFriend ? "/me/friends" : "/me/taggable_friends", HttpMethod.GET, OnAndroidFBGetFriends, query);
    }
    /// <summary>
    /// A null result, an API error or unparsable JSON is reported through getFriendsErrorCallback.
    /// An empty Text with no error produces no callback.
    /// </summary>
    private void OnAndroidFBGetFriends(FBResult result) {
        if (result == null) {
            if (getFriendsErrorCallback != null) {
                getFriendsErrorCallback("Failed to get friends.");
            }
            return ;
        }
        
        if (!string.IsNullOrEmpty(result.Error)) {
            if (getFriendsErrorCallback != null) {
                getFriendsErrorCallback("Failed to get friends: " + result.Error);
            }
        } else if (!string.IsNullOrEmpty(result.Text)) {
            if (getFriendsCallback != null) {
                JsonObjectCollection jObj = BuddyRunJson.Parse(result.Text) as JsonObjectCollection;
                if (jObj == null) {
                    if (getFriendsErrorCallback != null) {
                        getFriendsErrorCallback("Failed to parse result text: " + result.Text);
                    }
                    return ;
                }
                // Friend entries are expected as an array under "data". A missing or non-array
                // value is reported as an error.
                JsonArrayCollection jArr = jObj.GetObject("data") as JsonArrayCollection;
                if (jArr == null) {
                    if (getFriendsErrorCallback != null) {
                        getFriendsErrorCallback("Failed to find \"data\" json object: " + result.Text);
                    }
                    return;
                }
            }
        }
    }
    
    // ------------------------------------------------------------------------------
    // Invite friends
    // ------------------------------------------------------------------------------
    public override void InviteFriends (string appLinkUrl,
                                       string previewImgUrl,
                                       GetFriendsDelegate callback,
                                       ErrorDelegate errorInviteCallback) {
    }
}
