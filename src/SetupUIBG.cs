using UnityEngine;

using DefineBuddy;

public class SetupUIBG : MonoBehaviour 
{
	public UISprite sprite;
	public string[] strAtlasTheme;
	
	/// <summary>
	/// Chooses the background atlas and sprite from the stage's theme file. No stage, or any theme
	/// name not listed below, falls back to the theme A background and logs a warning.
	/// </summary>
	public void SetupBackgroundMain(string stageID = null)
	{
		int iIdxTheme = 0;
		string strThemeFile = string.Empty;
		if (stageID != null)
			strThemeFile = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(stageID).m_ThemeFile;
		switch(strThemeFile)
		{
		case "Theme001":
			DebugLog.m("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!Theme001");
			sprite.atlas = PrefabsPoolMng.Instance.GetAtlas("main_bgA");
			sprite.spriteName = "bg_themeA";
			iIdxTheme = 0;
			break;
		case "Theme002":
			DebugLog.m("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!Theme002");
			sprite.atlas = PrefabsPoolMng.Instance.GetAtlas("main_bgB");
			sprite.spriteName = "bg_themeB";
			iIdxTheme = 1;
			break;
		case "Theme003":
			DebugLog.m("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!Theme003");
			sprite.atlas = PrefabsPoolMng.Instance.GetAtlas("main_bgC");
			sprite.spriteName = "bg_themeC";
			iIdxTheme = 2;
			break;
		default:
			DebugLog.w("Warning. Not find Theme file name ");
			sprite.atlas = PrefabsPoolMng.Instance.GetAtlas("main_bgA");
			sprite.spriteName = "bg_themeA";
			iIdxTheme = 0;
			break;
		}		
	}
}
