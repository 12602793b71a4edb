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
	class Race
	{
		public PlayMng mng;
		public List<KeyValuePair<PlayMng.Event, object>> events = new List<KeyValuePair<PlayMng.Event, object>>();
		public List<object> Of(PlayMng.Event e) { return events.Where(p => p.Key == e).Select(p => p.Value).ToList(); }
	}

	static Race StartRace(int mapIdx)
	{
		Program.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "race-course-test"));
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
		info.missionInfo = new GameMissionInfo(row.m_StageMissionID, "mission");
		info.arStar = new bool[3];
		info.recordEventBinaryData = new EventBinaryRecorderData[]
		{
			new EventBinaryRecorderData { player = new PlayerData(1, "bot1"), characterData = TestPlayMng.ParsingCharacterLevelData(1, 1), lstKey = new List<EventBinaryKey>() },
			new EventBinaryRecorderData { player = new PlayerData(2, "bot2"), characterData = TestPlayMng.ParsingCharacterLevelData(2, 1), lstKey = new List<EventBinaryKey>() },
		};
		Assert.True(race.mng.InitiateGame(info));
		race.mng.ArrangeLane();

		var scene = new GameObject("GameScene").AddComponent<GameScene>();
		EngineHost.Frame();
		scene.LoadGameScene();
		Assert.True(EngineHost.RunUntil(() => scene.curProgress >= scene.totalProgress, 600));
		scene.StartGame();
		return race;
	}

	[Theory]
	[InlineData(0)]
	[InlineData(3)]
	public void RaceOnTheFirstThemeRunsToTheGoal(int map)
	{
		Race race = StartRace(map);
		Assert.True(EngineHost.RunUntil(() => race.mng.startedGame, 600));
		for (int i = 0; i < 60 && !race.mng.isHeroineGoalin; i++)
		{
			EngineHost.TouchBegin(100, 100);
			EngineHost.RunSeconds(0.5f);
			EngineHost.TouchEnd();
			EngineHost.RunSeconds(0.3f);
			System.Console.WriteLine("t=" + race.mng.playTime + " x=" + race.mng.heroinePlayer.GetFlightDistance() + " y=" + race.mng.heroinePlayer.trs.position.y + " rank=" + race.mng.heroinePlayer.ranking);
		}
		Assert.True(race.mng.isHeroineGoalin);
		EngineHost.RunSeconds(3f);
		foreach (var p in race.events) if (p.Key != PlayMng.Event.FixedUpdated) System.Console.WriteLine(p.Key + " " + p.Value);
		System.Console.WriteLine("mission " + race.mng.curMissionNum + "/" + race.mng.maxMissionNum + " " + race.mng.missionPersent + " " + race.mng.getMissionObject);
	}
}
