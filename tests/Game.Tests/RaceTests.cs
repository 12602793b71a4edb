using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A short race run by PlayMng's own InitiateGame, countdown and fixed step, on objects built the way
// the game's prefabs hold them: a heroine and two replay racers with different top speeds, a map with
// MapMng and CameraMove loaded through the pool.
[Collection("Engine")]
public class RaceTests
{
	static CharacterData Stats(float maxSpeed)
	{
		return new CharacterData { maxSpeed = maxSpeed, acceleration = 200f, riseMaxSpeed = 10f, riseAcceleration = 20f, fallMaxSpeed = 10f, fallAcceleration = 20f, upSet = 1f, downSet = 1f };
	}

	// A character source prefab: root with CharacterSource, rotate dummy, item gauge and booster.
	static GameObject CharacterPrefab(string name, float maxSpeed)
	{
		return EngineHost.BuildPrefab(() =>
		{
			var go = new GameObject(name);
			var rotate = new GameObject("rotate");
			rotate.transform.parent = go.transform;
			var gauge = new GameObject("itemGauge");
			gauge.transform.parent = go.transform;
			var booster = new GameObject("booster");
			booster.transform.parent = go.transform;
			var src = go.AddComponent<CharacterSource>();
			src.rootObj = go;
			src.rotateDummy = rotate.transform;
			src.itemGaugeDummy = gauge.AddComponent<CharItemGaugeObject>();
			src.boosterObject = booster.AddComponent<BoosterObject>();
			src.data = Stats(maxSpeed);
			return go;
		});
	}

	static GameObject MapPrefab(float mapDistance)
	{
		return EngineHost.BuildPrefab(() =>
		{
			var go = new GameObject("Map");
			var group = new GameObject(MapMng.GROUP_NAME_CAM);
			group.transform.parent = go.transform;
			var cam = new GameObject(MapMng.CAM_NAME_PLAYER);
			cam.transform.parent = group.transform;
			cam.AddComponent<Camera>().orthographicSize = 27f;
			var map = go.AddComponent<MapMng>();
			map.mapDistance = mapDistance;
			map.groupCamera = group;
			map.curveTop = new AnimationCurve(new Keyframe(-1000f, 30f), new Keyframe(1000f, 30f));
			map.curveBottom = new AnimationCurve(new Keyframe(-1000f, -30f), new Keyframe(1000f, -30f));
			go.AddComponent<CameraMove>().targetCamera = group.transform;
			return go;
		});
	}

	internal class Race
	{
		public PlayMng mng;
		public List<KeyValuePair<PlayMng.Event, object>> events = new List<KeyValuePair<PlayMng.Event, object>>();
		public Character heroine, fast, slow;

		public List<object> Of(PlayMng.Event e) { return events.Where(p => p.Key == e).Select(p => p.Value).ToList(); }
	}

	// Replay "fast" has top speed 40 and "slow" 10; goal at x = 100, start run from x = -10.
	internal static Race StartRace(int retireTime, float heroineSpeed)
	{
		EngineHost.Reset();
		var race = new Race();

		new GameObject("TestServerMng").AddComponent<TestServerMng>();
		new GameObject("PoolManager").AddComponent<PoolManager>();
		var sound = new GameObject("SoundMng").AddComponent<SoundMng>();
		sound.testSoundOn = false;
		sound.testBgmOn = false;
		// Only the sound groups the race sets up; they are kept inactive since nothing plays.
		GameObject groups = new GameObject("groups");
		groups.SetActive(false);
		sound.itemSound = groups.AddComponent<MultiSoundsComponent>();
		sound.itemSound.m_sounds = new AudioSource[0];
		sound.rocketSound = groups.AddComponent<MultiSoundsComponent>();
		sound.rocketSound.m_sounds = new AudioSource[0];

		// Replay characters come from CharacterSourceMng, their sources from the pool.
		var sources = new GameObject("CharacterSourceMng").AddComponent<CharacterSourceMng>();
		sources.partsDatas = new CharacterParts[] { new CharacterParts(10000), new CharacterParts(10001), new CharacterParts(10002) };
		EngineHost.RegisterPrefab("CharacterSources/CharacterSource_10001", () => CharacterPrefab("CharacterSource_10001", 0f));
		EngineHost.RegisterPrefab("CharacterSources/CharacterSource_10002", () => CharacterPrefab("CharacterSource_10002", 0f));
		PoolManager.Instance.Download("CharacterSources", "CharacterSource_10001", AssetbundleType.Character, null);
		PoolManager.Instance.Download("CharacterSources", "CharacterSource_10002", AssetbundleType.Character, null);
		sources.dicCharacters.Add("10001", new CharacterSourceMng.CharacterResourceInfo(1, "CharacterSource_10001"));
		sources.dicCharacters.Add("10002", new CharacterSourceMng.CharacterResourceInfo(2, "CharacterSource_10002"));
		EngineHost.RegisterPrefab("Maps/test/Map", () => MapPrefab(100f));

		GameObject mngPrefab = EngineHost.BuildPrefab(() =>
		{
			var go = new GameObject("PlayMng");
			var m = go.AddComponent<PlayMng>();
			m.readyTime = 1f;
			m.retireTime = retireTime;
			m.aiDistance = 10f;
			m.camFollowDistance = 1000f;
			m.animationOrder = Enumerable.Range(0, (int)AniType.Size).ToArray();
			return go;
		});
		race.mng = (Object.Instantiate(mngPrefab) as GameObject).GetComponent<PlayMng>();

		var rec = new GameObject("recorder").AddComponent<ObserverComponent>();
		foreach (PlayMng.Event e in System.Enum.GetValues(typeof(PlayMng.Event)))
		{
			PlayMng.Event ev = e;
			race.mng.RegistObserver(rec, r => race.events.Add(new KeyValuePair<PlayMng.Event, object>(ev, r)), ev);
		}
		EngineHost.Frame();

		// The heroine's character is handed over ready-made, as the selection scene does.
		race.mng.heroineCharacter = (Object.Instantiate(CharacterPrefab("CharacterSource_10000", heroineSpeed)) as GameObject).GetComponent<CharacterSource>();
		var info = new StartGameInfo();
		info.theme = "test";
		info.mapfile = "test";
		info.heroineData = new PlayerData(0, "heroine");
		info.recordEventBinaryData = new EventBinaryRecorderData[]
		{
			new EventBinaryRecorderData { player = new PlayerData(1, "fast"), characterData = Stats(40f), lstKey = new List<EventBinaryKey>() },
			new EventBinaryRecorderData { player = new PlayerData(2, "slow"), characterData = Stats(10f), lstKey = new List<EventBinaryKey>() },
		};

		Assert.True(race.mng.InitiateGame(info));
		race.mng.ArrangeLane();
		race.mng.LoadMap();
		EngineHost.Frame();
		race.mng.InitiateRecorder();
		race.mng.StartGame();

		race.heroine = race.mng.nonSortPlayers[0];
		race.fast = race.mng.nonSortPlayers[1];
		race.slow = race.mng.nonSortPlayers[2];
		return race;
	}

	[Fact]
	public void RaceRunsFromCountdownToGoalAndRetire()
	{
		Race race = StartRace(2, 30f);
		Assert.Same(race.mng.heroinePlayer, race.heroine);
		Assert.Contains(PlayMng.Event.StartReady, race.events.Select(p => p.Key));
		Assert.Equal(-10f, race.slow.GetFlightDistance(), 3);

		// Countdown: ReadyCounter 0 then 1 (the start) with GameStart after one second.
		EngineHost.RunSeconds(0.5f);
		Assert.False(race.mng.startedGame);
		EngineHost.RunSeconds(0.6f);
		Assert.True(race.mng.startedGame);
		Assert.Equal(new object[] { 0, 1 }, race.Of(PlayMng.Event.ReadyCounter).ToArray());
		Assert.Single(race.Of(PlayMng.Event.GameStart));

		// Racers move, and players is sorted by flight distance with the ranks following it.
		EngineHost.RunSeconds(1.5f);
		Assert.True(race.slow.GetFlightDistance() > -10f);
		Assert.Equal(new[] { race.fast, race.heroine, race.slow }, race.mng.players);
		Assert.Equal(new[] { 1, 2, 3 }, race.mng.players.Select(p => p.ranking).ToArray());
		Assert.Equal(2, race.Of(PlayMng.Event.HeroineRankingChanged).Last());

		// The fast replay reaches x = 100 first: goal time from the play time, rank 1, goal-in handed
		// to its GoalInController; the retire countdown starts at 2.
		Assert.True(EngineHost.RunUntil(() => race.Of(PlayMng.Event.Goal).Count == 1, 300));
		Assert.True(race.fast.isGoalin);
		Assert.Equal(1, race.fast.ranking);
		Assert.InRange(race.fast.goalTime, 2.5f, race.mng.playTime);
		Assert.Same(race.fast, race.Of(PlayMng.Event.Goal)[0]);
		Assert.Same(race.fast.GetController(), race.Of(PlayMng.Event.GoalInSetting)[0]);
		Assert.Equal(2, race.Of(PlayMng.Event.RetireCount)[0]);

		// The heroine finishes second within the countdown and her result is stored.
		Assert.True(EngineHost.RunUntil(() => race.Of(PlayMng.Event.HeroineGoal).Count == 1, 300));
		Assert.Equal(2, race.heroine.ranking);
		Assert.False(race.heroine.isRetire);
		Assert.True(race.heroine.goalTime > race.fast.goalTime);
		EngineHost.Frame();
		Assert.True(DefineBuddy.DefineNetwork.m_bRaceEnded);

		// When the countdown runs out the slow replay is retired, last, at the play time.
		Assert.True(EngineHost.RunUntil(() => race.Of(PlayMng.Event.Goal).Count == 3, 300));
		Assert.True(race.slow.isRetire);
		Assert.Equal(3, race.slow.ranking);
		Assert.True(race.slow.GetFlightDistance() < 100f);
		Assert.Equal(new object[] { 2, 1, 0, 0 }, race.Of(PlayMng.Event.RetireCount).ToArray());
		Assert.Empty(race.Of(PlayMng.Event.RetireHeroine));
	}

	// "Finish in the top three" (mission 101): the heroine's second place completes it.
	[Fact]
	public void FinishingAboveTheMissionsRankCompletesIt()
	{
		Race race = StartRace(2, 30f);
		RankingMissionObject topThree = new GameObject("MissionObject_101").AddComponent<RankingMissionObject>();
		topThree.ranking = 3;
		Assert.True(EngineHost.RunUntil(() => race.Of(PlayMng.Event.HeroineGoal).Count == 1, 600));
		Assert.Equal(2, race.heroine.ranking);
		Assert.True(topThree.complete);
	}

	[Fact]
	public void HeroineStillRunningWhenCountdownEndsIsRetired()
	{
		Race race = StartRace(1, 20f);
		Assert.True(EngineHost.RunUntil(() => race.Of(PlayMng.Event.Goal).Count == 3, 600));
		// Every racer still running retires at once, at the same time, so they share the next rank.
		Assert.True(race.heroine.isRetire);
		Assert.True(race.slow.isRetire);
		Assert.Equal(new[] { 1, 2, 2 }, new[] { race.fast.ranking, race.heroine.ranking, race.slow.ranking });
		Assert.Single(race.Of(PlayMng.Event.RetireHeroine));
		Assert.Empty(race.Of(PlayMng.Event.HeroineGoal));
	}
}
