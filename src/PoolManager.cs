using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Named pools of loaded assets. Each download puts what it loads into the pool of its name and
/// remembers the file it came from; Load finds an asset by name in any pool.
/// Local loading (TestServerMng.useServer false) reads Resources, which holds each bundle as a
/// folder named by its path: a single asset is at "path/name" (e.g. "PlayMng/PlayMng",
/// "MissionDatas/MissionObject_3"), and a whole bundle is the folder "path" (e.g. "Effect", "Datas"),
/// whose assets are read through Resources.Load as Load asks for them. With the server flag set,
/// callers go through FileDownloadMng, which hands the bundle to the AssetBundle overloads.
/// </summary>
public class PoolManager : SingletonMonoBehaviour<PoolManager>
{
	/// <summary>
	/// abName is the downloaded file: the path of a local load, or the file name given with a
	/// bundle. param is passed through unchanged.
	/// </summary>
	public delegate void onDownload(string abName, object param);

	// pool name -> (asset name -> asset)
	private Dictionary<string, Dictionary<string, Object>> dicPools = new Dictionary<string, Dictionary<string, Object>>();
	// downloaded file -> its bundle (null for a local folder)
	private Dictionary<string, AssetBundle> dicFiles = new Dictionary<string, AssetBundle>();
	// pool name -> local bundle folder it reads from
	private Dictionary<string, string> dicLocalFolders = new Dictionary<string, string>();

	/// <summary>
	/// Loads the asset name from the local bundle folder path into the pool name. The callback runs
	/// even when the asset is missing, so callers see the failure through Load returning null.
	/// </summary>
	public void Download(string path, string name, AssetbundleType type, onDownload callback, object param = null)
	{
		Object obj = Resources.Load(path + "/" + name);
		if (obj == null)
		{
			Debug.LogError("Failed to load resource: " + path + "/" + name);
		}
		else
		{
			AddToPool(name, name, obj);
		}

		dicFiles[path] = null;

		if (callback != null)
			StartCoroutine(CallBack(callback, path, param));
	}

	/// <summary>
	/// Makes the local bundle folder path the source of the pool name; its assets enter the pool
	/// when Load first asks for them.
	/// </summary>
	public void DownloadAll(string path, string name, AssetbundleType type, onDownload callback, object param = null)
	{
		dicLocalFolders[name] = path;

		dicFiles[path] = null;

		if (callback != null)
			StartCoroutine(CallBack(callback, path, param));
	}

	/// <summary>
	/// A local download calls back on the next frame, as a bundle load does: scenes start their
	/// downloads in Awake and their observers register in Start.
	/// </summary>
	private IEnumerator CallBack(onDownload callback, string path, object param)
	{
		yield return null;
		callback(path, param);
	}

	/// <summary>
	/// Takes the asset fileName out of the bundle into the pool fileName.
	/// </summary>
	public void Download(AssetBundle ab, string fileName, AssetbundleType type, onDownload callback, object param)
	{
		Object obj = ab.Load(fileName);
		if (obj == null)
		{
			Debug.LogError("Failed to load asset from assetbundle: " + fileName);
		}
		else
		{
			AddToPool(fileName, fileName, obj);
		}

		dicFiles[fileName] = ab;

		if (callback != null)
			callback(fileName, param);
	}

	/// <summary>
	/// Takes every asset of the bundle into the pool fileName; a later asset of the same name
	/// replaces an earlier one.
	/// </summary>
	public void DownloadAll(AssetBundle ab, string fileName, AssetbundleType type, onDownload callback, object param)
	{
		Object[] objs = ab.LoadAll();
		for (int i = 0; i < objs.Length; ++i)
		{
			AddToPool(fileName, objs[i].name, objs[i]);
		}

		dicFiles[fileName] = ab;

		if (callback != null)
			callback(fileName, param);
	}

	/// <summary>
	/// Like DownloadAll, but a Texture2D whose name a Sprite of the bundle also has is left out, so
	/// Load of that name gives the Sprite.
	/// </summary>
	public void DownloadTheme(AssetBundle ab, string fileName, AssetbundleType type, onDownload callback, object param)
	{
		Object[] objs = ab.LoadAll();

		HashSet<string> spriteNames = new HashSet<string>();
		for (int i = 0; i < objs.Length; ++i)
		{
			if (objs[i] is Sprite)
				spriteNames.Add(objs[i].name);
		}

		for (int i = 0; i < objs.Length; ++i)
		{
			if (objs[i] is Texture2D && spriteNames.Contains(objs[i].name))
				continue;

			AddToPool(fileName, objs[i].name, objs[i]);
		}

		dicFiles[fileName] = ab;

		if (callback != null)
			callback(fileName, param);
	}

	private void AddToPool(string poolName, string assetName, Object obj)
	{
		Dictionary<string, Object> pool;
		if (!dicPools.TryGetValue(poolName, out pool))
		{
			pool = new Dictionary<string, Object>();
			dicPools.Add(poolName, pool);
		}

		pool[assetName] = obj;
	}

	/// <summary>
	/// The asset of this name from any pool, else from the folder of a locally loaded bundle, or
	/// null when neither has it.
	/// </summary>
	public Object Load(string name)
	{
		foreach (Dictionary<string, Object> pool in dicPools.Values)
		{
			Object obj;
			if (pool.TryGetValue(name, out obj))
				return obj;
		}

		foreach (KeyValuePair<string, string> folder in dicLocalFolders)
		{
			Object obj = Resources.Load(folder.Value + "/" + name);
			if (obj != null)
			{
				AddToPool(folder.Key, name, obj);
				return obj;
			}
		}

		return null;
	}

	public bool ContainFile(string fileName)
	{
		return dicFiles.ContainsKey(fileName);
	}

	/// <summary>
	/// Frees the downloaded file; the assets taken from it stay in their pools until Unload.
	/// </summary>
	public void UnloadFile(string fileName)
	{
		AssetBundle ab;
		if (dicFiles.TryGetValue(fileName, out ab))
		{
			if (ab != null)
				ab.Unload(false);

			dicFiles.Remove(fileName);
		}
	}

	/// <summary>
	/// Drops every asset of the pool; an unknown pool is ignored.
	/// </summary>
	public void Unload(string poolName)
	{
		dicPools.Remove(poolName);
		dicLocalFolders.Remove(poolName);
	}
}
