using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Common base for SNS back-ends. As a MonoBehaviour it lets subclasses run coroutines. Identity
/// and state are public to read but only subclasses set them.
/// </summary>
public abstract class SNSInterface : MonoBehaviour {
    public delegate void ErrorDelegate(string error);
    public delegate void FeedDelegate();
    public delegate void GetFriendsDelegate(List<string> lstFriend);
    public delegate void GetMaterialDelegate(Texture2D picture, Material mat);
    public delegate void GetPictureDelegate(Texture2D picture, UITexture source);
    public delegate void InitDelegate();
    public delegate void LoginDelegate(string userId, string accessToken);
    
    /// <summary>
    /// Values are pixel edge lengths. FacebookMng uses them as texture width and height, and
    /// GooglePlusMng writes them into the image URL's size parameter.
    /// </summary>
    public enum PictureSize {
        Small = 50,
        Normal = 95,
        Large = 140,
    }
    
    public bool initiated { get; protected set;}
    public bool loggedIn { get; protected set;}
    public string userId { get; protected set;}
    public string accessToken { get; protected set;}
    
    /// <summary>
    /// Each field holds one pending callback, overwritten by the next request. errorCallback is
    /// shared by login and feed, so a Feed call replaces the login error handler.
    /// </summary>
    protected InitDelegate initCallback;
    protected LoginDelegate loginCallback;
    protected ErrorDelegate errorCallback;
    protected FeedDelegate feedCallback;
    protected FeedDelegate feedCancelledCallback;
    /// <summary>
    /// Cancel reuses InitDelegate because it takes no arguments.
    /// </summary>
    protected InitDelegate cancelCallback;
    protected GetFriendsDelegate getFriendsCallback;
    protected ErrorDelegate getFriendsErrorCallback;

    protected GetFriendsDelegate inviteCallback;
    protected ErrorDelegate inviteErrorCallback;

    public abstract void Initiate(InitDelegate callback);
    public abstract void Login(LoginDelegate _callback,
                               ErrorDelegate _errorCallback = null,
                               InitDelegate _cancelCallback = null);
    public abstract void Logout();
    public abstract void Feed(FeedDelegate callFeed,
                              FeedDelegate callFeedCancelled,
                              ErrorDelegate callError,
                              string linkName = "",
                              string picture = "",
                              string linkCaption = "",
                              string link = "",
                              string linkDescription = "");
    public abstract void GetProfilePicture(PictureSize size, string id);
    public abstract void GetFriendList(bool installedFriend,
                                       int friendNum,
                                       bool random,
                                       GetFriendsDelegate callback,
                                       ErrorDelegate errorCallback);
    public abstract void InviteFriends (string appLinkUrl,
                                       string previewImgUrl,
                                       GetFriendsDelegate callback,
                                       ErrorDelegate errorInviteCallback);
}
