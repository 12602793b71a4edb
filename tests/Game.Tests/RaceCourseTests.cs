using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Races on the host's shipped maps: the login scene's managers, PlayMng from its prefab, the theme,
// map, managers and mission loaded by name through GameScene, and the heroine pressed and released
// by touch up to the goal.
[Collection("Engine")]
public class RaceCourseTests
{
	internal class Race
	{
		public PlayMng mng;
		public List<KeyValuePair<PlayMng.Event, object>> events = new List<KeyValuePair<PlayMng.Event, object>>();
		public List<object> Of(PlayMng.Event e) { return events.Where(p => p.Key == e).Select(p => p.Value).ToList(); }
	}

	static EventBinaryRecorderData Bot(int characterId, string name)
	{
		return new EventBinaryRecorderData { player = new PlayerData(characterId, name), characterData = TestPlayMng.ParsingCharacterLevelData(characterId, 1), lstKey = new List<EventBinaryKey>() };
	}

	internal static Race StartRace(int mapIdx, int missionId, params EventBinaryRecorderData[] replays)
	{
		Program.Start(System.IO.Directory.CreateTempSubdirectory("race").FullName);
		DefineBuddy.DefineNetwork.m_bServerMode = false;
		DefineBuddy.DefineNetwork.m_listStageRecordData = new List<DefineBuddy.CStageData>();
		for (int i = 0; i < DataTableManager.Instance.GetMapDataCount(); i++)
			DefineBuddy.DefineNetwork.m_listStageRecordData.Add(new DefineBuddy.CStageData { id = 60000 + i });
		var race = new Race();
		race.mng = (Object.Instantiate(Resources.Load("PlayMng/PlayMng")) as GameObject).GetComponent<PlayMng>();
		var rec = new GameObject("recorder").AddComponent<ObserverComponent>();
		foreach (PlayMng.Event e in System.Enum.GetValues(typeof(PlayMng.Event)))
		{
			PlayMng.Event ev = e;
			race.mng.RegistObserver(rec, r => race.events.Add(new KeyValuePair<PlayMng.Event, object>(ev, r)), ev);
		}
		EngineHost.RunFrames(2);

		DT_MapData_Info row = DataTableManager.Instance.GetMapData(mapIdx);
		var info = new StartGameInfo();
		info.theme = row.m_ThemeFile;
		info.mapfile = row.m_MapFile.ToString();
		info.mapId = row.m_ID;
		info.heroineData = new PlayerData(0, "heroine");
		info.missionInfo = new GameMissionInfo(missionId, "mission");
		info.arStar = new bool[3];
		info.recordEventBinaryData = replays;
		Assert.True(race.mng.InitiateGame(info));
		race.mng.ArrangeLane();
		// The heroine wears her default parts, the rocket among them.
		info.equipedHeroineParts = race.mng.heroineCharacter.equipedParts;

		var scene = new GameObject("GameScene").AddComponent<GameScene>();
		EngineHost.Frame();
		scene.LoadGameScene();
		Assert.True(EngineHost.RunUntil(() => scene.curProgress >= scene.totalProgress, 600));
		scene.StartGame();
		return race;
	}

	// The heroine runs to the goal on a map of each theme, steered by touch; the race's mission
	// (3: use the booster twice, charged in the booster area; 5: take three coins) is counted from
	// what she met, she used an item from a box and ran into the slowing obstacle; on the second
	// theme the pipe took her in.
	// The player keeps the heroine 4 below the middle of the course: pressed while under it.
	static void Steer(PlayMng mng)
	{
		bool pressed = false;
		for (int i = 0; i < 600 && !mng.isHeroineGoalin; i++)
		{
			Transform trs = mng.heroinePlayer.trs;
			bool below = trs.position.y < (MapMng.Instance.GetTopY(trs.position.x) + MapMng.Instance.GetBottomY(trs.position.x)) / 2f - 4f;
			if (below && !pressed)
				EngineHost.TouchBegin(100, 100);
			else if (!below && pressed)
				EngineHost.TouchEnd();
			pressed = below;
			EngineHost.RunSeconds(0.1f);
		}
		EngineHost.TouchEnd();
	}

	[Theory]
	[InlineData(0, 3)]
	[InlineData(3, 5)]
	public void HeroineRacesAShippedMapToTheGoal(int map, int mission)
	{
		Race race = StartRace(map, mission, Bot(1, "bot1"), Bot(2, "bot2"));
		Assert.True(EngineHost.RunUntil(() => race.mng.startedGame, 600));
		Assert.Equal(0, race.mng.heroineMoveUpSoundIdx);
		Steer(race.mng);
		Assert.True(race.mng.isHeroineGoalin);
		Assert.InRange(race.mng.heroinePlayer.goalTime, 15f, 40f);

		Assert.True(race.mng.getMissionObject.complete);
		Assert.True(race.mng.curMissionNum >= race.mng.maxMissionNum);
		Assert.NotEmpty(race.Of(PlayMng.Event.HeroineUsedItem));
		Assert.Contains((int)CollisionType.Obstruction, race.Of(PlayMng.Event.HeroineCollision));
		if (map == 3)
			Assert.Contains("OnCollision", GameObject.Find("Pipe").GetComponent<PlayMakerFSM>().EventsSent);
	}

	// A run recorded on a shipped map (obstacles met, the pipe) replays as a bot to the same goal
	// time: the replay racer repeats the presses and the obstacle hits by their ids in MapMng.
	[Fact]
	public void RecordedRunReplaysToTheSameGoalTime()
	{
		Race race = StartRace(3, 1);
		Assert.True(EngineHost.RunUntil(() => race.mng.startedGame, 600));
		Steer(race.mng);
		float goalTime = race.mng.heroinePlayer.goalTime;
		EngineHost.Frame();
		var recorder = new EventBinaryRecorder();
		Assert.True(recorder.Import(race.mng.heroinePlayer.GetComponent<HeroineController>().GetRecorderBytes()));
		Assert.Contains(RECORD_TYPE.IMPACT_EXT, recorder.recordData.lstKey.Select(k => k.recordType));

		race = StartRace(3, 1, recorder.recordData);
		Assert.True(EngineHost.RunUntil(() => race.mng.nonSortPlayers[1].isGoalin, 3000));
		Assert.Equal(goalTime, race.mng.nonSortPlayers[1].goalTime, 3);
	}

	// A thief sent to the racer ahead takes the next item it gets (a pool copy never shown before)
	// and carries it back into its owner's gauge, where the owner's gauge starts it; of three
	// waiting thieves only the first takes it, the others wait on.
	[Fact]
	public void ThiefTakesTheNextItemOfTheRacerAheadBackToItsOwner()
	{
		Race race = StartRace(0, 3, Bot(1, "bot1"));
		Assert.True(EngineHost.RunUntil(() => race.mng.startedGame, 600));
		EngineHost.RunSeconds(1f);
		Character owner = race.mng.nonSortPlayers[1], ahead = race.mng.heroinePlayer;
		Assert.Equal(new[] { ahead, owner }, race.mng.players);
		CharItemThief[] thieves = new CharItemThief[3];
		for (int i = 0; i < thieves.Length; i++)
		{
			thieves[i] = RandomItemMng.Instance.SpawnObject(-1, RaceItems.SPAWN_THIEF, owner).GetComponent<CharItemThief>();
			owner.SpawnedThief(thieves[i], ahead);
		}

		ahead.GotItem(1);
		ItemObject stolen = thieves[0].item;
		Assert.NotNull(stolen);
		Assert.Null(thieves[1].item);
		Assert.Null(thieves[2].item);
		Assert.True(ahead.source.itemGaugeDummy.IsHasThief());
		Assert.Same(stolen, owner.source.itemGaugeDummy.item);
		EngineHost.RunSeconds(1.3f);
		Assert.Same(owner, stolen.ownerCharacter);
		Assert.Same(owner.source.itemGaugeDummyTrs, stolen.trs.parent);

		// A thief sent while its target holds an item takes it at once, from its start height.
		CharItemThief late = RandomItemMng.Instance.SpawnObject(-1, RaceItems.SPAWN_THIEF, ahead).GetComponent<CharItemThief>();
		ahead.SpawnedThief(late, owner);
		Assert.Same(stolen, late.item);
		Assert.Equal(late.startUpPos, late.transform.localPosition.y);
	}

	// A crash ends a running booster: the frame speed is back to 1 at once.
	[Fact]
	public void ACrashEndsTheRunningBooster()
	{
		Race race = StartRace(0, 3, Bot(1, "bot1"));
		Assert.True(EngineHost.RunUntil(() => race.mng.startedGame, 600));
		Character heroine = race.mng.heroinePlayer;
		Controller controller = heroine.GetComponent<Controller>();
		heroine.source.boosterObject.AttachAttrsToCharacter(heroine, false);
		EngineHost.RunSeconds(0.1f);
		Assert.True(heroine.isBooster);
		Assert.Equal(1.5f, controller.frameSpeed);

		heroine.RemoveFrameSpeedByCollision();
		EngineHost.RunSeconds(0.1f);
		Assert.False(heroine.isBooster);
		Assert.Equal(1f, controller.frameSpeed);
	}

	// A racer's item odds are its rank's row of its rate set, however many sets the map has; a
	// spawn that alerts the minimap goes on without one.
	[Fact]
	public void ItemOddsTakeTheRankRowAndSpawnsAlertOnlyWithAMinimap()
	{
		Race race = StartRace(0, 3);
		Assert.True(EngineHost.RunUntil(() => race.mng.startedGame, 600));
		Character heroine = race.mng.heroinePlayer;
		MapMng.Instance.arItemRate = new[] { MapMng.Instance.arItemRate[0] };
		RandomItemMng.Instance.Initiate();
		heroine.ranking = 2;
		Assert.InRange(RandomItemMng.Instance.GetRandomItemIndex(heroine, 0), 0, RandomItemMng.Instance.items.Length - 1);
		heroine.ranking = 5;
		Assert.Equal(-1, RandomItemMng.Instance.GetRandomItemIndex(heroine, 0));

		Object.DestroyImmediate(MinimapMng.Instance.gameObject);
		RandomItemMng.Instance.spawnObjects[0].alertMinimapLeft = true;
		Assert.NotNull(RandomItemMng.Instance.SpawnObject(1, 0, heroine));
		RandomItemMng.Instance.SpawnObjectsByPositions(1, 0, heroine, null, new[] { Vector2.zero });
	}
}
