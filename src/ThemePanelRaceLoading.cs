using UnityEngine;

/// <summary>
/// レース読み込み中のテーマパネル
/// </summary>
public class ThemePanelRaceLoading : MonoBehaviour {

    //============================================
    //定数
    //============================================
    /// <summary>
    /// 参照アトラス
    /// </summary>
    private const string atlasname = "ThemePanel";

    //============================================
    //変数
    //============================================
    /// <summary>
    /// テーマパネル（スプライト）
    /// </summary>
    public UISprite sprite;
    /// <summary>
    /// テーマ選択過去経緯番号たち
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, int> tt;

    //============================================
    //関数
    //============================================
    /// <summary>
    /// 有効時コール
    /// </summary>
    void OnEnable() {
        // テーマごとのindex番号
        int i = 0;

        // テーママップファイル名
        string mapFileName = string.Empty;

        // プレファブプールから対象アトラスを取り出す
        if (PrefabsPoolMng.Instance != null) {
            // If the pool is not up yet or the atlas is missing, the sprite keeps whatever atlas
            // it had.
            sprite.atlas = PrefabsPoolMng.Instance.GetAtlas(atlasname);
        }

        //マップファイル名特定
        if (PlayerPrefs.HasKey("ToyRaceMapID")) {
            // マップIDを入れる
            int n = PlayerPrefs.GetInt("ToyRaceMapID");

            //MapDataリストと突き合わせ
            if (n-60000 < SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount()) {
                // The ID is looked up by its string form, while the bounds check uses the ID minus
                // 60000 as a row count.
                mapFileName = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(n.ToString()).m_ThemeFile;
            } else {
                // Falls back to the first map row's theme when the offset ID is not below the map
                // count.
                mapFileName = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(0).m_ThemeFile; //安全策
            }
        }

        //テーマごとのframe_に変更
        switch (mapFileName) {
            // Each case resizes the sprite to the new frame's native pixel size after swapping it.
            case "Theme001":
                DefineBuddy.DebugLog.m("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!Theme001");
                i = 0;
                sprite.spriteName = "frame_A";
                sprite.MakePixelPerfect();
                break;

            case "Theme002":
                DefineBuddy.DebugLog.m("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!Theme002");
                i = 1;
                sprite.spriteName = "frame_B";
                sprite.MakePixelPerfect();
                break;

            case "Theme003":
                DefineBuddy.DebugLog.m("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!Theme003");
                i = 2;
                sprite.spriteName = "frame_C";
                sprite.MakePixelPerfect();
                break;

            // Unknown themes, and no saved map ID (empty file name), both get frame_A.
            default:
                DefineBuddy.DebugLog.w("Warning. Not find Theme Frame file name ");
                i = 0;
                sprite.spriteName = "frame_A";
                sprite.MakePixelPerfect();
                break;
        }
    }
}
