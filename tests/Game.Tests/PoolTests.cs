using UnityEngine;
using Xunit;

// PoolManager (downloads by name, Load, pools) and CharacterSourceMng (ids, copies, parts),
// through the game's own callers where they can run.
[Collection("Engine")]
public class PoolTests
{
	static void Managers()
	{
		EngineHost.Reset();
		new GameObject("TestServerMng").AddComponent<TestServerMng>();
		new GameObject("PoolManager").AddComponent<PoolManager>();
	}

	static GameObject MissionPrefab(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<MissionObject>();
		return go;
	}

	[Fact]
	public void MissionDownloadedByNameIsLoadedAndDroppedWithItsPool()
	{
		Managers();
		EngineHost.RegisterPrefab("MissionDatas/MissionObject_7", () => MissionPrefab("MissionObject_7"));

		MultipleMissionObject multi = new GameObject("MissionObject_1").AddComponent<MultipleMissionObject>();
		multi.missionIds = new int[] { 7 };

		// The callback runs on the next frame, loads the prefab and initiates the copy.
		Assert.False(multi.Initiate());
		Assert.False(multi.initiated);
		EngineHost.Frame();
		Assert.True(multi.initiated);
		Assert.Equal("MissionObject_7", multi.getMissionObjs[0].name);
		Assert.Same(Resources.Load("MissionDatas/MissionObject_7"), PoolManager.Instance.Load("MissionObject_7"));
		Assert.True(PoolManager.Instance.ContainFile("MissionDatas"));

		// Release unloads each mission's pool by its object name.
		multi.Release();
		Assert.Null(PoolManager.Instance.Load("MissionObject_7"));

		// A missing asset still calls back; the mission then stays uninitiated.
		MultipleMissionObject broken = new GameObject("MissionObject_2").AddComponent<MultipleMissionObject>();
		broken.missionIds = new int[] { 8 };
		broken.Initiate();
		EngineHost.Frame();
		Assert.False(broken.initiated);
	}

	[Fact]
	public void DownloadAllReadsTheFolderUntilThePoolIsUnloaded()
	{
		Managers();
		string got = null;
		PoolManager.Instance.DownloadAll("xmlData", "Tables", AssetbundleType.Data, (ab, p) => got = ab + p, "!");
		EngineHost.Frame();

		Assert.Equal("xmlData!", got);
		TextAsset table = PoolManager.Instance.Load("DT_BotName") as TextAsset;
		Assert.Contains("<Data>", table.text);
		Assert.Same(table, PoolManager.Instance.Load("DT_BotName"));

		// The file goes on its own; the pool keeps its assets until it is unloaded.
		PoolManager.Instance.UnloadFile("xmlData");
		Assert.False(PoolManager.Instance.ContainFile("xmlData"));
		Assert.Same(table, PoolManager.Instance.Load("DT_BotName"));
		PoolManager.Instance.Unload("Tables");
		Assert.Null(PoolManager.Instance.Load("DT_BotName"));

		// A bundle that can't be had calls back too, after its retries, with nothing in the pool.
		got = null;
		DefineBuddy.DefineNetwork.m_urlAssetServer = System.IO.Path.GetTempPath() + "no-server-" + System.Guid.NewGuid() + "/";
		new GameObject("FileDownloadMng").AddComponent<FileDownloadMng>().DownloadAssetBundle("Datas/Tables.assetbundle", "Tables", AssetbundleType.Data, FileDownloadMng.LoadType.Multiple, (ab, p) => got = ab + p, "!");
		Assert.True(EngineHost.RunUntil(() => got != null, 20));
		Assert.Equal("Tables!", got);
		Assert.Null(PoolManager.Instance.Load("DT_BotName"));
	}

	static PartsSlot Slot(int id, string name, int partsId, string objName, int otherId, string otherObj)
	{
		PartsSlot slot = new PartsSlot(id, name);
		PartsData basic = new PartsData(partsId, objName, true);
		basic.pares = new PartsPare[] { new PartsPare("Body", name + "Dummy", objName, "") };
		PartsData other = new PartsData(otherId, otherObj, false);
		other.pares = new PartsPare[] { new PartsPare("Body", name + "Dummy", otherObj, "") };
		slot.arParts = new PartsData[] { basic, other };
		return slot;
	}

	static GameObject SourcePrefab()
	{
		GameObject go = new GameObject("CharacterSource_10000");
		GameObject gauge = new GameObject("ItemGauge");
		gauge.transform.parent = go.transform;
		GameObject body = new GameObject("Body");
		body.transform.parent = go.transform;
		foreach (string dummy in new string[] { "HeadDummy", "BodyDummy", "BackDummy" })
		{
			new GameObject(dummy).transform.parent = body.transform;
		}
		// The source comes wearing its basic hat.
		new GameObject("Hat_01").transform.parent = body.transform.Find("HeadDummy");
		CharacterSource source = go.AddComponent<CharacterSource>();
		source.itemGaugeDummy = gauge.AddComponent<CharItemGaugeObject>();
		return go;
	}

	[Fact]
	public void CharacterSourceMngMapsIdsAndEquipsPartsOnCopies()
	{
		Managers();
		new GameObject("DataTableManager").AddComponent<DataTableManager>();
		EngineHost.RegisterPrefab("CharacterSources/CharacterSource_10000", SourcePrefab);
		foreach (string part in new string[] { "Hat_01", "Hat_02", "Suit_01", "Suit_02", "Bag_01", "Bag_02" })
		{
			string name = part;
			EngineHost.RegisterPrefab("CharacterSources/" + name, () => new GameObject(name));
		}

		CharacterSourceMng mng = new GameObject("CharacterSourceMng").AddComponent<CharacterSourceMng>();
		CharacterParts colette = new CharacterParts(10000);
		colette.arSlot = new PartsSlot[] {
			Slot(20000, "Head", 50000, "Hat_01", 50003, "Hat_02"),
			Slot(20001, "Body", 50001, "Suit_01", 50004, "Suit_02"),
			Slot(20002, "Back", 50002, "Bag_01", 50005, "Bag_02"),
		};
		// Walter has parts data but no source, so he is not registered.
		mng.partsDatas = new CharacterParts[] { colette, new CharacterParts(10001) };
		mng.Initiate();
		EngineHost.Frame();

		Assert.True(mng.initiated);
		Assert.Equal(0, mng.CharacterIdToIndex(10000));
		Assert.Equal(1, mng.CharacterIdToIndex(10001));
		Assert.True(mng.CharacterIdToIndex(12345) < 0);
		Assert.True(mng.dicCharacters.ContainsKey("10000"));
		Assert.False(mng.dicCharacters.ContainsKey("10001"));

		// The character card copies the source and puts its three parts on.
		CharacterCardState card = new GameObject("Card").AddComponent<CharacterCardState>();
		card.m_background = new GameObject("Background").transform;
		card.m_name = card.gameObject.AddComponent<UILabel>();
		card.m_characterId = "10000";
		card.parts1 = 50003;
		card.parts2 = 50001;
		card.parts3 = 50005;
		card.LoadCharacter(1f, 10f, 100);

		CharacterSource copy = card.m_charSource;
		Assert.Equal(0, copy.characterId);
		Assert.Equal(new int[] { 50000, 50001, 50002 }, copy.equipedParts);
		Transform body = copy.transform.Find("Body");
		Assert.Null(body.Find("HeadDummy/Hat_01"));
		Assert.NotNull(body.Find("HeadDummy/Hat_02"));
		Assert.Equal(1, body.Find("BodyDummy").childCount);
		Assert.NotNull(body.Find("BackDummy/Bag_02"));

		// Equipping by slot id on a race copy; an unknown id copies nothing.
		CharacterSource racer = mng.CopyCharacter(0);
		mng.EquipParts(racer, new int[] { 20000 }, new int[] { 50003 });
		Assert.NotNull(racer.transform.Find("Body/HeadDummy/Hat_02"));
		Assert.Null(mng.CopyCharacterWithID("10001"));

		CharacterCardState unknown = new GameObject("Unknown").AddComponent<CharacterCardState>();
		unknown.m_characterId = "99999";
		unknown.LoadCharacter(1f, 10f, 100);
		Assert.Null(unknown.m_charSource);
	}
}
