using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using DefineBuddy;

public class SetupLogin : MonoBehaviour
{
    public PlayMakerFSM m_fsm;

    public string m_url;
    public string m_urlPatchServer;
    public string m_id;
    public string m_password;

    public UILabel m_labelUrl;
    public UILabel m_labelPatchUrl;

    public UIInput m_inputNickName;

    public UILabel m_labelInputNick;

    public FacebookConnector m_fbConnector;
    public PatchManager m_mngPatch;

    public UISprite m_sprTitle;

    bool bLogging;

    void Awake()
    {
        Application.targetFrameRate = 60;

        AndroidJavaClass jClass = new AndroidJavaClass("com.dramerio.android.HoiUnity");
        jClass.CallStatic("SetGCMAppId", "YOUR_GCM_SENDER_ID");
        jClass.CallStatic("Initialize");

        m_url = PlayerPrefs.GetString("ServerUrl");
        if (string.IsNullOrEmpty(m_url))
        {
            m_url = "http://game-server.example/";
        }

        m_urlPatchServer = PlayerPrefs.GetString("PatchServerUrl");
        if (string.IsNullOrEmpty(m_urlPatchServer))
        {
            m_urlPatchServer = "http://patch-storage.example/";

            // Only the patch address default is written back; the game server default is not
            // stored until SetServerUrl runs.
            PlayerPrefs.SetString("PatchServerUrl", m_urlPatchServer);
        }
        // The language must be set before the title sprite and later requests read it.
        InitLanguage();
        DefineNetwork.m_urlServer = m_url;
        m_labelUrl.text = m_url;
        DefineNetwork.m_urlPatchServer = m_urlPatchServer;
        DefineNetwork.m_urlAssetServer = m_urlPatchServer;
        m_labelPatchUrl.text = m_urlPatchServer;
    }

    void InitLanguage()
    {
        // A saved choice wins over the device language; on first launch Korean devices get KOREA
        // and all others ENGLISH, and that choice is stored.
        if (PlayerPrefs.HasKey("ToyRaceLanguage"))
        {
            int lang = PlayerPrefs.GetInt("ToyRaceLanguage");
            DefineNetwork.m_Language = (ToyRaceLanguage)lang;
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                DefineNetwork.m_Language = ToyRaceLanguage.KOREA;
            }
            else
            {
                DefineNetwork.m_Language = ToyRaceLanguage.ENGLISH;
            }
            PlayerPrefs.SetInt("ToyRaceLanguage", (int)DefineNetwork.m_Language);
        }

        if (DefineNetwork.m_Language == ToyRaceLanguage.KOREA)
        {
            m_sprTitle.spriteName = "title_kor";
        }
        else
        {
            m_sprTitle.spriteName = "title_eng";
        }
    }

    IEnumerator CleanData()
    {
        // The cleanup waits until character sources are initialised, so it never deletes files
        // that are still being read at startup.
        yield return StartCoroutine(WaitForLogin());

        Caching.CleanCache();

        PlayerPrefs.DeleteAll();

        string strFolderPath = Application.persistentDataPath + "/";

        if (Directory.Exists(strFolderPath))
        {
            // The whole persistent data folder is removed recursively, together with all
            // PlayerPrefs and the asset bundle cache.
            Directory.Delete(strFolderPath, true);
        }
    }

    IEnumerator RePatch()
    {
        yield return StartCoroutine(WaitForLogin());

        // Reloading scene 0 restarts the game from its first scene once character sources are
        // ready.
        Application.LoadLevel(0);
    }

    void SetID(string id)
    {
    }

    void SetPW(string pw)
    {
    }

    void SetServerUrl(string url)
    {
        m_url = url;
        DefineNetwork.m_urlServer = m_url;

        PlayerPrefs.SetString("ServerUrl", DefineNetwork.m_urlServer);
    }

    void SetPatchServerUrl(string url)
    {
        m_urlPatchServer = url;
        DefineNetwork.m_urlPatchServer = m_urlPatchServer;
        DefineNetwork.m_urlAssetServer = m_urlPatchServer;

        PlayerPrefs.SetString("PatchServerUrl", DefineNetwork.m_urlPatchServer);
    }

    public void OnSubmit()
    {
        if (string.IsNullOrEmpty(m_inputNickName.value))
        {
            m_labelInputNick.color = Color.red;
            return;
        }

        // Nicknames of 4 to 12 characters pass; "abc" (3) or a 13-character name clears the field
        // and turns the label red.
        if (m_inputNickName.value.Length > 3 && m_inputNickName.value.Length < 13)
        {
            m_id = m_inputNickName.value;
            m_fsm.SendEvent("Event_Setup");
        }
        else
        {
            m_inputNickName.value = string.Empty;
            m_labelInputNick.color = Color.red;
            return;
        }
    }

    public IEnumerator Login()
    {
        // A second call while a login is running yields one frame and ends, so repeated taps never
        // start a parallel login; the flag is cleared again at both exits below.
        if (bLogging)
        {
            yield return null;
            yield break;
        }

        if (DefineNetwork.m_bPatchMode)
        {
            // In patch mode the first server table entry replaces both addresses and is written to
            // PlayerPrefs, so it also wins on the next launch.
            SetServerUrl(DataTableManager.Instance.GetServerAddressInfo(0).m_ServerURL);
            SetPatchServerUrl(DataTableManager.Instance.GetServerAddressInfo(0).m_PatchURL);
        }

        FlurryMng.Instance.FlurryLogEvent("StartLogin");

        GoogleAnalyticsMng.Instance.LogEvent("Auth", "StartLogin", "StartLogin", 5);

        bLogging = true;

        // Offline mode skips the IP check and the login request and goes straight to the main menu
        // or tutorial, using the nickname as the stored key.
        if (DefineNetwork.m_bServerMode == false)
        {
            if (TestServerMng.Instance.useServer == false)
            {
                PoolManager.Instance.Download("PlayMng", "PlayMng", AssetbundleType.DataPrefab, OnDownloadPlayMng);
            }
            else
            {
                FileDownloadMng.Instance.DownloadAssetBundle("Datas/PlayMng.assetbundle", "PlayMng", AssetbundleType.DataPrefab, FileDownloadMng.LoadType.Single, OnDownloadPlayMng);
            }

            PlayerPrefs.SetString("ToyRaceMyKey", m_id);

            yield return StartCoroutine(RequestLocalizePriceInApp.Instance.CallRequestLocalizePrice());

            if (DefineNetwork.isTutorialPlayed())
            {
                // Only when the tutorial has been played does OnDownloadPlayMng create PlayMng, so
                // this wait runs only then; otherwise it would loop forever.
                while (PlayMng.Instance == null)
                {
                    yield return new WaitForSeconds(0.2f);
                }
            }

            // PlayMng is kept alive across the scene change that follows; without this the loaded
            // manager would be destroyed with this scene.
            if (PlayMng.Instance != null)
            {
                DontDestroyOnLoad(PlayMng.Instance.gameObject);
            }

            DefineNetwork.LoadLevelMainOrTutorial();

            bLogging = false;

            yield return null;
            yield break;
        }

        yield return StartCoroutine(RequestLocalizePriceInApp.Instance.CallRequestLocalizePrice());
        yield return StartCoroutine(DefineNetwork.RequestCheckIP());
        yield return StartCoroutine(DefineNetwork.RequestLoginMessage(m_id, m_password));

        // A non-empty ukey after RequestLoginMessage is the only sign of success; analytics
        // sessions start only after it, and the user ID is set before the session starts.
        if (string.IsNullOrEmpty(DefineNetwork.m_ukey) == false)
        {
            FlurryMng.Instance.FlurryLogEvent("EndLogin");

            GoogleAnalyticsMng.Instance.LogEvent("Auth", "EndLogin", "EndLogin", 5);

            GoogleAnalyticsMng.Instance.SetID(DefineNetwork.m_userID);

            FlurryMng.Instance.StartSession(true);

            GoogleAnalyticsMng.Instance.StartSession();

            if (TestServerMng.Instance.useServer == false)
            {
                PoolManager.Instance.Download("PlayMng", "PlayMng", AssetbundleType.DataPrefab, OnDownloadPlayMng);
            }
            else
            {
                FileDownloadMng.Instance.DownloadAssetBundle("Datas/PlayMng.assetbundle", "PlayMng", AssetbundleType.DataPrefab, FileDownloadMng.LoadType.Single, OnDownloadPlayMng);
            }

            yield return StartCoroutine(WaitHeroineCharacter());

            if (DefineNetwork.isTutorialPlayed())
            {
                while (PlayMng.Instance == null)
                {
                    yield return new WaitForSeconds(0.2f);
                }
            }

            if (PlayMng.Instance != null)
            {
                DontDestroyOnLoad(PlayMng.Instance.gameObject);
            }

            // The social sign-in starts only after PlayMng is in place and the heroine image has
            // loaded.
            m_fbConnector.AuthFacebook();
        }
        else
        {
            FlurryMng.Instance.FlurryLogEvent("FailedLogin");

            GoogleAnalyticsMng.Instance.LogEvent("Auth", "FailedLogin", "FailedLogin", 5);
        }

        bLogging = false;

        yield return null;
    }

    void OnDownloadPlayMng(string abName, object param)
    {
        if (DefineNetwork.isTutorialPlayed())
        {
            GameObject goPlayMng = PoolManager.Instance.Load("PlayMng") as GameObject;
            if (goPlayMng == null)
            {
                return;
            }

            goPlayMng = Instantiate(goPlayMng) as GameObject;
            goPlayMng.name = "PlayMng";
        }
    }

    IEnumerator WaitForLogin()
    {
        // If no CharacterSourceMng exists, this returns at once instead of waiting.
        if (CharacterSourceMng.Instance != null)
        {
            while (CharacterSourceMng.Instance.initiated == false)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    IEnumerator WaitHeroineCharacter()
    {
        if (CharacterSourceMng.Instance != null)
        {
            int charIdx = CharacterSourceMng.Instance.CharacterIdToIndex(DefineNetwork.m_selCharacterID);
            // A negative index means the selected character is unknown, so no image is requested
            // or waited for.
            if (charIdx >= 0)
            {
                CharacterSourceMng.Instance.DownloadCharacterUIImage(charIdx);

                while (CharacterSourceMng.Instance.IsUIImageLoaded(charIdx) == false)
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }

    void SetSeverMode(bool bmode)
    {
        DefineNetwork.m_bServerMode = bmode;
    }

    void SetPatchMode(bool bmode)
    {
        m_mngPatch.m_bPatchMode = bmode;
    }
}
