using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the parts data of every character (partsDatas, one entry per character in table order,
/// set on the prefab) and the character sources. The sources (prefabs named PREFIX + id) and the
/// part objects (named by PartsPare.objName) come with the "CharacterSources" bundle into the pool
/// POOL_NAME. Copies are made from the pooled sources, and parts are put on them by slot.
/// A character's index is its place in partsDatas; CharacterSource.characterId holds that index.
/// </summary>
public class CharacterSourceMng : SingletonMonoBehaviour<CharacterSourceMng>
{
	/// <summary>
	/// A character whose source was found: its index and the pooled source's name.
	/// </summary>
	public class CharacterResourceInfo
	{
		public int index;
		public string sourceName;

		public CharacterResourceInfo(int _index, string _sourceName)
		{
			index = _index;
			sourceName = _sourceName;
		}
	}

	public const string PREFIX = "CharacterSource_";
	public const string POOL_NAME = "CharacterSourceMng";
	public const string PATH_SOURCES = "CharacterSources";

	public CharacterParts[] partsDatas;

	/// <summary>
	/// Keyed by the character id as a string, e.g. "10003"; only characters whose source loaded.
	/// </summary>
	public Dictionary<string, CharacterResourceInfo> dicCharacters = new Dictionary<string, CharacterResourceInfo>();

	public bool initiated = false;

	protected override IEnumerator Start()
	{
		yield return base.Start();
		Initiate();
	}

	/// <summary>
	/// Loads the character sources, then registers every character of the data table that has
	/// parts data and a source. initiated turns true when that is done (at once with local loading).
	/// Start calls it; scenes that need the sources again call it once more.
	/// </summary>
	public void Initiate()
	{
		initiated = false;

		if (SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == false)
		{
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(PATH_SOURCES, POOL_NAME, AssetbundleType.Character, null);
			OnDownloadedSources(PATH_SOURCES, null);
		}
		else
		{
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Characters/" + PATH_SOURCES + ".assetbundle", POOL_NAME, AssetbundleType.Character, FileDownloadMng.LoadType.Multiple, OnDownloadedSources);
		}
	}

	private void OnDownloadedSources(string abName, object param)
	{
		dicCharacters.Clear();

		int count = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterCount();
		for (int i = 0; i < count; ++i)
		{
			int id = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterID(i);
			int index = CharacterIdToIndex(id);
			if (index < 0)
			{
				Debug.LogError("Failed to find parts data of character: " + id);
				continue;
			}

			GameObject source = SingletonMonoBehaviour<PoolManager>.Instance.Load(PREFIX + id) as GameObject;
			if (source == null)
			{
				Debug.LogError("Failed to load character source: " + PREFIX + id);
				continue;
			}

			// Slot and parts lookups, and the part dummies found on the original.
			partsDatas[index].Initiate(source.transform);

			dicCharacters.Add(id.ToString(), new CharacterResourceInfo(index, PREFIX + id));
		}

		initiated = true;
	}

	/// <summary>
	/// Character ids start at 10000; the index is the place of the id in partsDatas, or -1 for an
	/// unknown id.
	/// </summary>
	public int CharacterIdToIndex(int id)
	{
		if (partsDatas != null)
		{
			for (int i = 0; i < partsDatas.Length; ++i)
			{
				if (partsDatas[i].characterId == id)
					return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// A new copy of the character at this index, or null when it is not registered.
	/// </summary>
	public CharacterSource CopyCharacter(int index)
	{
		foreach (CharacterResourceInfo info in dicCharacters.Values)
		{
			if (info.index == index)
				return _CopyCharacter(info);
		}

		Debug.LogError("Failed to find character of index: " + index);
		return null;
	}

	public CharacterSource CopyCharacterWithID(string id)
	{
		CharacterResourceInfo info;
		if (dicCharacters.TryGetValue(id, out info) == false)
		{
			Debug.LogError("Failed to find character: " + id);
			return null;
		}

		return _CopyCharacter(info);
	}

	/// <summary>
	/// The copy starts with the default part of every slot in equipedParts, in slot order.
	/// </summary>
	private CharacterSource _CopyCharacter(CharacterResourceInfo info)
	{
		GameObject res = SingletonMonoBehaviour<PoolManager>.Instance.Load(info.sourceName) as GameObject;
		if (res == null)
		{
			Debug.LogError("Failed to load character source: " + info.sourceName);
			return null;
		}

		GameObject go = Instantiate(res) as GameObject;
		go.name = res.name;

		CharacterSource source = go.GetComponent<CharacterSource>();
		source.characterId = info.index;

		PartsSlot[] arSlot = partsDatas[info.index].arSlot;
		source.equipedParts = new int[arSlot != null ? arSlot.Length : 0];
		for (int i = 0; i < source.equipedParts.Length; ++i)
		{
			if (arSlot[i].arParts == null)
				continue;

			for (int j = 0; j < arSlot[i].arParts.Length; ++j)
			{
				if (arSlot[i].arParts[j].defaultParts)
				{
					source.equipedParts[i] = arSlot[i].arParts[j].id;
					break;
				}
			}
		}

		return source;
	}

	/// <summary>
	/// Puts on the race character parts[i] in the slot with id slots[i].
	/// </summary>
	public void EquipParts(CharacterSource character, int[] slots, int[] parts)
	{
		CharacterParts partsData = partsDatas[character.characterId];
		for (int i = 0; i < slots.Length; ++i)
		{
			PartsSlot slot;
			if (partsData.dicSlotId.TryGetValue(slots[i], out slot) == false)
			{
				Debug.LogError("Failed to find parts slot: " + slots[i]);
				continue;
			}

			EquipPartsWithID(character, slot.name, parts[i]);
		}
	}

	/// <summary>
	/// EquipParts for a character shown in the UI; a layer of 0 or more is then set on its UI
	/// objects, -1 keeps theirs.
	/// </summary>
	public void EquipPartsUI(CharacterSource character, int[] slots, int[] parts, int layer)
	{
		EquipParts(character, slots, parts);

		if (layer >= 0)
			character.SetUILayer(layer);
	}

	public void EquipPartsUIWithID(CharacterSource character, string slotName, int partsId, int layer = -1)
	{
		EquipPartsWithID(character, slotName, partsId);

		if (layer >= 0)
			character.SetUILayer(layer);
	}

	private void EquipPartsWithID(CharacterSource character, string slotName, int partsId)
	{
		PartsData parts;
		if (partsDatas[character.characterId].dicParts.TryGetValue(partsId, out parts) == false)
		{
			Debug.LogError("Failed to find parts: " + partsId + ", character: " + character.characterId);
			return;
		}

		_EquipParts(character, slotName, parts);
	}

	/// <summary>
	/// Takes off whatever part of the slot the character wears, then puts a copy of each of
	/// the part's objects (pooled by objName) under its dummy and loads its sprites, shifted by the
	/// character's UI depth.
	/// </summary>
	protected virtual void _EquipParts(CharacterSource character, string slotName, PartsData parts)
	{
		PartsSlot slot;
		if (partsDatas[character.characterId].dicSlot.TryGetValue(slotName, out slot) == false)
		{
			Debug.LogError("Failed to find parts slot: " + slotName);
			return;
		}

		// Take off the slot's current part.
		for (int i = 0; i < slot.arParts.Length; ++i)
		{
			if (slot.arParts[i].pares == null)
				continue;

			for (int j = 0; j < slot.arParts[i].pares.Length; ++j)
			{
				Transform dummy = GetDummy(character, slot.arParts[i].pares[j]);
				if (dummy == null)
					continue;

				for (int k = dummy.childCount - 1; k >= 0; --k)
				{
					if (dummy.GetChild(k).name == slot.arParts[i].pares[j].objName)
						DestroyImmediate(dummy.GetChild(k).gameObject);
				}
			}
		}

		if (parts.pares == null)
			return;

		// Put on the new part.
		for (int i = 0; i < parts.pares.Length; ++i)
		{
			Transform dummy = GetDummy(character, parts.pares[i]);
			if (dummy == null)
				continue;

			GameObject res = SingletonMonoBehaviour<PoolManager>.Instance.Load(parts.pares[i].objName) as GameObject;
			if (res == null)
			{
				Debug.LogError("Failed to load parts object: " + parts.pares[i].objName);
				continue;
			}

			GameObject go = Instantiate(res) as GameObject;
			go.name = res.name;
			go.transform.parent = dummy;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			CharacterPartsObject partsObj = go.GetComponent<CharacterPartsObject>();
			if (partsObj != null)
				partsObj.SpriteSetting(character.prevUIDepth);
		}
	}

	/// <summary>
	/// The dummy a part object hangs under, found by the indices PartsPare.Initiate set on the
	/// original; null when they were not found.
	/// </summary>
	private Transform GetDummy(CharacterSource character, PartsPare pare)
	{
		if (pare.parentIdx < 0 || pare.dummyIdx < 0)
			return null;

		return character.transform.GetChild(pare.parentIdx).GetChild(pare.dummyIdx);
	}

	/// <summary>
	/// Loads the character's part images bundle number imageIdx; callback gets the bundle name.
	/// </summary>
	public void DownloadCharacterImage(int index, int imageIdx, PoolManager.onDownload callback)
	{
		string abName = partsDatas[index].arImageAssetbundle[imageIdx];

		if (SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == false)
		{
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(abName, abName, AssetbundleType.Character, callback);
		}
		else
		{
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Characters/" + abName + ".assetbundle", abName, AssetbundleType.Character, FileDownloadMng.LoadType.Multiple, callback);
		}
	}

	public void UnloadCharacterImage(int index, int imageIdx)
	{
		string abName = partsDatas[index].arImageAssetbundle[imageIdx];

		SingletonMonoBehaviour<PoolManager>.Instance.UnloadFile(abName);
		SingletonMonoBehaviour<PoolManager>.Instance.Unload(abName);
	}

	/// <summary>
	/// Loads the character's UI images bundle; IsUIImageLoaded turns true when it has arrived.
	/// </summary>
	public void DownloadCharacterUIImage(int index)
	{
		string abName = partsDatas[index].uiImageAssetbundle;

		if (SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == false)
		{
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(abName, abName, AssetbundleType.Character, OnDownloadedUIImage, index);
		}
		else
		{
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Characters/" + abName + ".assetbundle", abName, AssetbundleType.Character, FileDownloadMng.LoadType.Multiple, OnDownloadedUIImage, index);
		}
	}

	private void OnDownloadedUIImage(string abName, object param)
	{
		partsDatas[(int)param].loadedUIImage = true;
	}

	public bool IsUIImageLoaded(int index)
	{
		return partsDatas[index].loadedUIImage;
	}
}
