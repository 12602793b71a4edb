/// <summary>
/// The kind of asset bundle a download asks PoolManager and FileDownloadMng for.
/// </summary>
public enum AssetbundleType {
	Character,
	CutScene,
	Data,
	DataPrefab,
	Replay,
	Sound,
	StoryModeScene,
}

/// <summary>
/// The platform folder of the asset server that bundles are taken from.
/// </summary>
public enum OsType {
	Android,
	iOS,
	OSX,
	Windows,
}
