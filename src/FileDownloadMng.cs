/*
 * Downloads an asset bundle in a coroutine, building the URL from the asset server base, a
 * platform folder and the given path, then handing the bundle to PoolManager according to the load
 * type. The cache version comes from PlayerPrefs, keyed by the URL with the server prefix
 * stripped. Failed requests are retried, and if no bundle results, the callback is invoked
 * directly with the file name and parameter.
 */
using UnityEngine;
using System.Collections;

public class FileDownloadMng : SingletonMonoBehaviour<FileDownloadMng>
{
    public enum LoadType
    {
        Single = 0,
        Multiple,
        NoDupSpriteTexture, // 중복되는 Texture2D에 대해서 Sprite 생성이 안되도록...
    }


    /// <summary>
    /// Returns immediately; the result arrives later through callback, either from PoolManager or
    /// directly on failure.
    /// </summary>
    public void DownloadAssetBundle(string path, string fileName, AssetbundleType type, LoadType loadType, PoolManager.onDownload callback, object param = null, int retryNum = 3)
    {
        StartCoroutine(_DownloadAssetBundle(path, fileName, type, loadType, callback, param, retryNum));
    }

    private IEnumerator _DownloadAssetBundle(string path, string fileName, AssetbundleType type, LoadType loadType, PoolManager.onDownload callback, object param, int retryNum)
    {
        // osType is fixed to Android here, so the Android folder is the branch taken.
        OsType osType = OsType.Android;

        string url = DefineBuddy.DefineNetwork.m_urlAssetServer + "assetbundles/";


        // android, iphone, osx, windows
        switch (osType)
        {
            case OsType.Android:
                url += "Android/";
                break;
            case OsType.iOS:
                url += "iPhone/";
                break;
            case OsType.OSX:
                url += "StandaloneOSXIntel64/";
                break;
            case OsType.Windows:
                url += "StandaloneWindows64/";
                break;
        }

        url += path;


        int ver = 0;

        // url만 추출해서 저장되어 있는 키 값에 대한 version정보를 가져온다.
        string surl = url.Replace(DefineBuddy.DefineNetwork.m_urlAssetServer, string.Empty);
        // For example, a path of ui/main gives the key assetbundles/Android/ui/main; a missing key
        // leaves version 0.
        if(PlayerPrefs.HasKey(surl))
        {
            ver = PlayerPrefs.GetInt(surl);
        }

        WWW www = null;
        while (true)
        {
            www = WWW.LoadFromCacheOrDownload(url, ver);

            yield return www;

            // Each error consumes one retry, so retryNum 3 allows up to four requests; with 0, the
            // first result stands.
            if (!string.IsNullOrEmpty(www.error) && retryNum > 0)
            {
                Debug.LogWarning(www.error);
                --retryNum;
                continue;
            }

            break;
        }

        AssetBundle ab = null;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Failed to download assetbundle: " + url);
        }
        else
        {
            ab = www.assetBundle;
        }
        // The bundle is read before Dispose, since the request object is released here.
        www.Dispose();
        www = null;


        if (ab != null)
        {
            switch(loadType)
            {
                case LoadType.Single:
                    SingletonMonoBehaviour<PoolManager>.Instance.Download(ab, fileName, type, callback, param);
                    break;
                case LoadType.Multiple:
                    SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(ab, fileName, type, callback, param);
                    break;
                case LoadType.NoDupSpriteTexture:
                    SingletonMonoBehaviour<PoolManager>.Instance.DownloadTheme(ab, fileName, type, callback, param);
                    break;
            }
        }
        else
        {
            // On failure the callback still runs, so callers see it through Load returning null.
            Debug.Log("Failed to get assetbundle from downloaded file: " + url);
            if (callback != null)
                callback(fileName, param);
        }

        yield return null;
    }
}
