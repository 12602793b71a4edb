using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Facade over the social providers (SNSInterface: FacebookMng, GooglePlusMng) on the same object.
/// It keeps the signed-in account, and stores the profile pictures that the providers download, so
/// each picture is asked for once and every waiting widget gets it when it arrives.
/// </summary>
public class SNSMng : SingletonMonoBehaviour<SNSMng>
{
    #region Definition
    public enum SNS
    {
        Facebook,
        GooglePlus,
    }

    class PictureRequest
    {
        public UITexture source;
        public SNSInterface.GetPictureDelegate callback;
        public Material mat;
        public SNSInterface.GetMaterialDelegate callbackMaterial;
    }
    #endregion

    #region Fields
    public bool initiated { get; private set; }
    public string userId { get; private set; }
    public string accessToken { get; private set; }

    Dictionary<SNS, SNSInterface> m_dicSNS = new Dictionary<SNS, SNSInterface>();
    Dictionary<string, Texture2D> m_dicPicture = new Dictionary<string, Texture2D>();
    Dictionary<string, List<PictureRequest>> m_dicWaitPicture = new Dictionary<string, List<PictureRequest>>();

    SNSInterface.InitDelegate initCallback;
    SNSInterface.LoginDelegate loginCallback;
    #endregion

    #region MonoBehaviour methods
    protected override void Awake()
    {
        base.Awake();

        // Kept across scenes; GameSceneMng.Logout destroys it.
        DontDestroyOnLoad(gameObject);

        // The providers live on this object.
        m_dicSNS.Add(SNS.Facebook, gameObject.AddComponent<FacebookMng>());
        m_dicSNS.Add(SNS.GooglePlus, gameObject.AddComponent<GooglePlusMng>());
    }
    #endregion

    #region Initiate, login and feed
    /// <summary>
    /// Initiates every provider; initiated is set by the first provider that reports it is ready,
    /// and the callback is called once.
    /// </summary>
    public void Initiate(SNSInterface.InitDelegate callback)
    {
        initCallback = callback;

        foreach (SNSInterface sns in m_dicSNS.Values)
        {
            sns.Initiate(OnInitiated);
        }
    }

    void OnInitiated()
    {
        initiated = true;

        if (initCallback != null)
        {
            SNSInterface.InitDelegate callback = initCallback;
            initCallback = null;
            callback();
        }
    }

    /// <summary>
    /// Signs in through the provider. On success the account is kept in userId and accessToken
    /// before the callback; an error or a cancel goes straight to the caller's callback.
    /// </summary>
    public void Login(SNS sns,
                      SNSInterface.LoginDelegate callback,
                      SNSInterface.ErrorDelegate errorCallback = null,
                      SNSInterface.InitDelegate cancelCallback = null)
    {
        loginCallback = callback;

        m_dicSNS[sns].Login(OnLogin, errorCallback, cancelCallback);
    }

    void OnLogin(string _userId, string _accessToken)
    {
        userId = _userId;
        accessToken = _accessToken;

        if (loginCallback != null)
        {
            loginCallback(userId, accessToken);
        }
    }

    /// <summary>
    /// Posts a link on the Facebook wall.
    /// </summary>
    public void Feed(SNSInterface.FeedDelegate callFeed,
                     SNSInterface.FeedDelegate callFeedCancelled,
                     SNSInterface.ErrorDelegate callError,
                     string linkName,
                     string linkDescription,
                     string picture,
                     string link)
    {
        m_dicSNS[SNS.Facebook].Feed(callFeed, callFeedCancelled, callError,
                                    linkName: linkName,
                                    picture: picture,
                                    link: link,
                                    linkDescription: linkDescription);
    }
    #endregion

    #region Profile picture
    /// <summary>
    /// Answers at once with a stored picture; otherwise the request waits for the download, which is
    /// started only by the first request for that id.
    /// </summary>
    public void GetProfilePicture(SNS sns, SNSInterface.PictureSize size, string id, UITexture source, SNSInterface.GetPictureDelegate callback)
    {
        if (m_dicPicture.ContainsKey(id))
        {
            callback(m_dicPicture[id], source);
            return;
        }

        PictureRequest request = new PictureRequest();
        request.source = source;
        request.callback = callback;
        WaitPicture(sns, size, id, request);
    }

    public void GetProfilePicture(SNS sns, SNSInterface.PictureSize size, string id, Material mat, SNSInterface.GetMaterialDelegate callback)
    {
        if (m_dicPicture.ContainsKey(id))
        {
            callback(m_dicPicture[id], mat);
            return;
        }

        PictureRequest request = new PictureRequest();
        request.mat = mat;
        request.callbackMaterial = callback;
        WaitPicture(sns, size, id, request);
    }

    void WaitPicture(SNS sns, SNSInterface.PictureSize size, string id, PictureRequest request)
    {
        if (m_dicWaitPicture.ContainsKey(id))
        {
            m_dicWaitPicture[id].Add(request);
            return;
        }

        m_dicWaitPicture.Add(id, new List<PictureRequest>());
        m_dicWaitPicture[id].Add(request);

        m_dicSNS[sns].GetProfilePicture(size, id);
    }

    /// <summary>
    /// Called by the providers with the downloaded picture (null when the download failed, which is
    /// not stored, so a later request tries again). Every request waiting for the id is answered.
    /// </summary>
    public void StoreProfilePicture(string id, Texture2D picture)
    {
        if (picture != null)
        {
            m_dicPicture[id] = picture;
        }

        AnswerWaitPicture(id, picture);
    }

    /// <summary>
    /// The waiting requests get no picture, so each widget keeps its default one.
    /// </summary>
    public void FailedDownloadProfilePicture(string id)
    {
        Debug.LogWarning("Failed to download profile picture: " + id);

        AnswerWaitPicture(id, null);
    }

    void AnswerWaitPicture(string id, Texture2D picture)
    {
        if (!m_dicWaitPicture.ContainsKey(id))
        {
            return;
        }

        List<PictureRequest> listRequest = m_dicWaitPicture[id];
        m_dicWaitPicture.Remove(id);

        foreach (PictureRequest request in listRequest)
        {
            if (request.callback != null)
            {
                request.callback(picture, request.source);
            }
            else if (request.callbackMaterial != null)
            {
                request.callbackMaterial(picture, request.mat);
            }
        }
    }

    /// <summary>
    /// Frees the stored pictures (before a race); they are downloaded again when next asked for.
    /// </summary>
    public void ReleaseAllProfilePictures()
    {
        foreach (Texture2D picture in m_dicPicture.Values)
        {
            Destroy(picture);
        }
        m_dicPicture.Clear();
    }
    #endregion
}
