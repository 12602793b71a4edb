using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

///<summary>
/// プレハブ専用プール * 
///</summary>
public class PrefabsPoolMng : MonoBehaviour {
    public static PrefabsPoolMng Instance = null;
    private const string m_pathUIAtlases = "Datas/UIAtlases.assetbundle";
    private const string m_pathBotReplays = "Datas/BotReplays.assetbundle";
    public List<UIAtlas> listAtlases;
    private Dictionary<string, UIAtlas> dicAtlases = new Dictionary<string, UIAtlas>();
    private Dictionary<string, TextAsset> dicBotReplays = new Dictionary<string, TextAsset>();
    /// <summary>
    /// Keyed by league replay category name, then by map number; each list holds that pair's
    /// replays.
    /// </summary>
    private Dictionary<string, Dictionary<short, List<TextAsset>>> dicBotReplayTypes = new Dictionary<string, Dictionary<short, List<TextAsset>>>(); // 分類済みリプレイデータ
    public bool bLoaded;
    /// <summary>
    /// アセットバンドルをダウンロードして辞書に登録
    /// </summary>
    private IEnumerator _DownloadAssetBundle<T>(string path, Dictionary<string, T> dic, int retryNum = 3) where T : UnityEngine.Object {
        bool useServer = true;
        OsType osType = OsType.Android;
        string url = DefineBuddy.DefineNetwork.m_urlAssetServer + "assetbundles/";
        // Without the server flag the bundle comes from StreamingAssets, the bundled fallback.
        if (!SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer) {
            url = Application.streamingAssetsPath + "/assetbundles/";
        } else if (SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == useServer) {
            url = DefineBuddy.DefineNetwork.m_urlAssetServer + "assetbundles/"; // テスト
        }

        // osType is fixed to Android, so the Android folder is always used.
        switch (osType) {
            case OsType.Android: url += "Android/"; break;
            case OsType.iOS: url += "iPhone/"; break;
            case OsType.OSX: url += "StandaloneOSXIntel64/"; break;
            case OsType.Windows: url += "StandaloneWindows64/"; break;
        }
        url += path;
        int ver = 0;
        // The cache version is stored per path relative to the server root, so local and server
        // paths of the same bundle share one key.
        string surl = string.IsNullOrEmpty(DefineBuddy.DefineNetwork.m_urlAssetServer) ? url : url.Replace(DefineBuddy.DefineNetwork.m_urlAssetServer, string.Empty);
        if (PlayerPrefs.HasKey(surl)) {
            ver = PlayerPrefs.GetInt(surl);
        }
        while (true) {
            // With the same version number a cached copy is reused instead of downloading again.
            WWW www = WWW.LoadFromCacheOrDownload(url, ver);
            yield return www;
            // Each error uses up one retry; once retryNum reaches zero the loop falls through with
            // no bundle.
            if (!string.IsNullOrEmpty(www.error) && retryNum > 0) {
                Debug.LogWarning(www.error);
                --retryNum;
                continue;
            }
            AssetBundle ab = null;
            // An error here means the last attempt also failed.
            if (string.IsNullOrEmpty(www.error)) {
                ab = www.assetBundle;
            } else {
                Debug.Log("Failed to download assetbundle: " + url);
            }
            www.Dispose();
            www = null;

            if (ab != null) {
                UnityEngine.Object[] objs = ab.LoadAll(typeof(T));
                foreach (UnityEngine.Object obj in objs) {
                    T typedObj = obj as T;
                    if (typedObj != null) {
                        // Add throws on a duplicate asset name, which stops the coroutine and
                        // leaves the dictionary partly filled.
                        dic.Add(typedObj.name, typedObj);
                    }
                }
            } else {
                Debug.Log("Failed to get assetbundle from downloaded file: " + url);
            }
            if (ab != null) {
                // Unload(false) frees the bundle but keeps the loaded assets alive in the
                // dictionary.
                ab.Unload(false);
            }
            ab = null;
            break;
        }
        yield return null;
    }
    public UIAtlas GetAtlas(string name) {
        UIAtlas atlas;
        if (dicAtlases.TryGetValue(name, out atlas)) {
            return atlas;
        }
        return null;
    }
    public TextAsset GetBotReplay(string name) {
        TextAsset replay;
        if (dicBotReplays.TryGetValue(name, out replay)) {
            return replay;
        }
        return null;
    }
    /// <summary>
    /// リプレイデータを(マップ番号指定で)抽出
    /// </summary>
    /// <param name="league">扱うリーグ</param>
    /// <param name="mapNum">扱うマップ番号</param>
    /// <param name="indx">リプレイindex番号</param>
    /// <returns>リプレイデータを取得</returns>
    public TextAsset GetBotReplay(string league, short mapNum, int indx) {
        Dictionary<short, List<TextAsset>> mapRepI;
        List<TextAsset> I;
        if (dicBotReplayTypes.TryGetValue(league, out mapRepI) && mapRepI.TryGetValue(mapNum, out I)) {
            // Throws when indx is outside the list; null comes back only for an unknown league or
            // map.
            return I[indx];
        }
        return null;
    }
    /// <summary>
    /// リプレイデータリストを(マップ番号指定で)抽出
    /// </summary>
    /// <param name="league">扱うリーグ</param>
    /// <param name="mapNum">扱うマップ番号</param>
    /// <returns>リプレイデータリストを取得</returns>
    public List<TextAsset> GetBotReplayList(string league, short mapNum) {
        Dictionary<short, List<TextAsset>> mapRepI;
        List<TextAsset> I;
        if (dicBotReplayTypes.TryGetValue(league, out mapRepI) && mapRepI.TryGetValue(mapNum, out I)) {
            // Returns the live list, so callers changing it change the pool.
            return I;
        }
        return null;
    }
    /// <summary>
    /// BOTReplayのカテゴリ分け用の格納器を初期化
    /// </summary>
    private void InitBotReplayTypes() {
        try {
            dicBotReplayTypes.Clear();
            // Builds one map table per league, each with an empty list per map row.
            for (int k = 0; k < SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevelCount(); ++k) {
                Dictionary<short, List<TextAsset>> container = new Dictionary<short, List<TextAsset>>(); // リプレイ格納器初期化
                for (int i = 0; i < SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount(); ++i) { // マップの数分
                    List<TextAsset> tmpAsset = new List<TextAsset>();
                    // Map rows sharing a map key keep only the first empty list.
                    if (!container.ContainsKey(SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(i).m_MapFile)) {
                        container.Add(SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(i).m_MapFile, tmpAsset);
                    }
                }
                // この中にリーグ名が入ります！
                dicBotReplayTypes.Add(SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(k).m_ReplayCategoryName, container);
            }
        } catch (Exception) {
            // Any failure leaves the league tables built so far and skips the rest.
            Debug.LogError("Bot Replay failed additve type from league levels.");
        }
    }
    /// <summary>
    /// カテゴリ分け
    /// </summary>
    private void BotReplayTypeSort() {
        for (int i = 0; i < dicBotReplays.Count; ++i) {
            string tmpName = dicBotReplays.ElementAt(i).Key;
            // Names are read as "league_map_...", for example "Gold_3_x" goes to league Gold, map
            // 3.
            string[] divName = tmpName.Split('_');

            Dictionary<short, List<TextAsset>> mapRep;
            if (dicBotReplayTypes.TryGetValue(divName[0], out mapRep)) {
                List<TextAsset> resourceReplay;
                // A name with no underscore or a non-numeric second part throws here and stops the
                // sort.
                short mapNum = Convert.ToInt16(divName[1]);
                if (mapRep.TryGetValue(mapNum, out resourceReplay)) {
                    resourceReplay.Add(dicBotReplays.ElementAt(i).Value);
                }
            }
        }
    }

    #region COMPONENT_LIFECYCLE
    void Awake() {
        dicAtlases.Clear();
        dicBotReplays.Clear();
    }
    private IEnumerator Start() {
        // The first pool to start becomes the shared instance and survives scene loads; later
        // copies destroy themselves.
        if (!Instance) {	// 検索結果がnullならシーン上にこのインスタンスは一つしかありませんのでOKです
            DefineBuddy.DebugLog.m("!!!Instance is setup");
            Instance = this; // インスタンスを設定
            DontDestroyOnLoad(gameObject);	// このゲームオブジェクトはシーン切り替え時に破棄させないようにします

            // Scene index 2 skips the atlas bundle, so GetAtlas returns null there.
            if (Application.loadedLevel != 2) {
                yield return StartCoroutine(_DownloadAssetBundle<UIAtlas>(m_pathUIAtlases, dicAtlases));
            }
            yield return StartCoroutine(_DownloadAssetBundle<TextAsset>(m_pathBotReplays, dicBotReplays));

            // Sorting needs the empty league and map tables first, and both need the replay bundle
            // downloaded.
            InitBotReplayTypes();
            BotReplayTypeSort();

            // Screens should wait for this flag before asking for atlases or replays.
            bLoaded = true;
        } else {	// 検索結果があればこのゲームオブジェクトはシーン上に既に存在している自分以外のインスタンスへの参照になります
            DefineBuddy.DebugLog.m("!!!Instance is not null");
            DestroyImmediate(gameObject); // 既にPrefabsPoolMngが存在している為自分自身を破棄します
        }
    }
    void Update() {
        // The pool is dropped on the Game scene, so a later scene needs a fresh pool that
        // downloads again.
        if (Application.loadedLevelName == "Game") {
            Instance = null;
            DestroyImmediate(gameObject);
        }
    }
    void OnDestroy() {

    }
    #endregion
}
