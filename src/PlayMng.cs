using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs a race: builds the racers from a StartGameInfo, loads the theme and the map through the
/// pool, counts the start down, then each fixed step moves every racer, ranks them by flight
/// distance, takes them in at the goal and retires those still running when the retire countdown
/// ends. Observers hear of each step through the events below.
/// Slot 0 is the heroine and the replays follow from 1; players is sorted by
/// flight distance once the race has started, nonSortPlayers keeps the creation order.
/// </summary>
public class PlayMng : SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>
{
	public enum Event
	{
		HeroineGoal,
		RetireHeroine,
		GameStart,
		Goal,
		StartReady,
		ReleasedGame,
		OccurredEvent,
		RetireCount,
		HeroineRankingChanged,
		FixedUpdated,
		ReadyCounter,
		ItemCollided,
		HeroineUsedItem,
		HeroineUsedBooster,
		HeroineStayEnvChangedTime,
		HeroineSoundSetting,
		HeroineCollision,
		GotCoin,
		LoadedTheme,
		LoadedMap,
		GoalInSetting,
		ErrorMessage,
		EndHeroineGoalProc,
		EndGame,
		ApplicationReactive,
	}

	const string MAP_POOL_NAME = "Map";

	/// <summary>
	/// The settings of the race being started, kept across the scene change.
	/// </summary>
	public static StartGameInfo initGameInfo;

	// Ready countdown and retire countdown, in seconds.
	public float readyTime = 3f;
	public int retireTime = 10;

	public float cameraDistance = 10f;
	public float camFollowDistance = 100f;
	public float camFollowSpeed = 10f;
	public float cameraEndGoalInDistance = 0f;

	// Length of the start run before x = 0, and the slow-down above the top speed.
	public float aiDistance = 30f;
	public float decreaseSpeed = 10f;
	public float springAICurveDegree = 45f;

	/// <summary>
	/// Priority of each AniType; must be a permutation of 0..AniType.Size-1.
	/// </summary>
	public int[] animationOrder;
	public bool tempShowOtherItem;
	public int cullingType;

	[System.NonSerialized]
	public float springAICurveRadian;
	[System.NonSerialized]
	public int[] orderedAnimation;

	[System.NonSerialized]
	public Character[] players;
	[System.NonSerialized]
	public Character[] nonSortPlayers;
	[System.NonSerialized]
	public int playerNum;
	[System.NonSerialized]
	public Character heroinePlayer;
	[System.NonSerialized]
	public CharacterSource heroineCharacter;
	[System.NonSerialized]
	public StartGameInfo gameInfo;

	protected List<Character> lstGoalInPlayer = new List<Character>();
	protected StartAIController[] arAIController;
	protected List<StartAIController> lstAIController;
	protected Character[] arFoundCharacters;
	protected float[] arFlightDist;

	[System.NonSerialized]
	public float playTime;
	protected float curReadyTime;
	protected float accumReadyTime;
	protected int goalinCnt;
	protected bool startedRetire;
	protected float curRetireTime;
	protected int nCurRetireTime;
	protected bool overFollowDist;

	[System.NonSerialized]
	public bool startedGame;
	[System.NonSerialized]
	public bool ready;
	protected bool startReady;
	protected bool endGame;
	[System.NonSerialized]
	public bool giveupGame;
	[System.NonSerialized]
	public bool isEndGame;
	[System.NonSerialized]
	public bool isPause;
	[System.NonSerialized]
	public bool isHeroineGoalin;
	protected bool initiatedMap;
	protected bool initiatedMission;

	[System.NonSerialized]
	public int heroineMoveUpSoundIdx = -1;

	[System.NonSerialized]
	public MissionObject getMissionObject;
	[System.NonSerialized]
	public string missionText = string.Empty;
	[System.NonSerialized]
	public float missionPersent;
	[System.NonSerialized]
	public int maxMissionNum;
	[System.NonSerialized]
	public int curMissionNum;
	[System.NonSerialized]
	public bool isVisibleMissionProgress;
	[System.NonSerialized]
	public bool missionProcessComplete;
	[System.NonSerialized]
	public bool alreadyClearedMission;
	[System.NonSerialized]
	public int alreadyClearedStar;

	/// <summary>
	/// IsHeroine(null) is false, so callers may pass a missing character.
	/// </summary>
	public bool IsHeroine(Character character)
	{
		return character != null && heroinePlayer != null && object.ReferenceEquals(character, heroinePlayer);
	}

	#region Initiate

	/// <summary>
	/// Builds the heroine (slot 0) and one racer per replay (slots from 1); the heroine character is
	/// heroineCharacter when it was set beforehand, otherwise a copy of the heroine's character id.
	/// </summary>
	public virtual bool InitiateGame(StartGameInfo game)
	{
		gameInfo = game;

		initiatedMap = false;
		initiatedMission = false;
		startedGame = false;

		ready = false;

		curReadyTime = readyTime;
		accumReadyTime = 0f;
		startReady = false;

		playTime = 0.0f;

		endGame = false;
		giveupGame = false;
		isEndGame = false;
		isPause = false;
		isHeroineGoalin = false;
		overFollowDist = false;
		goalinCnt = 0;
		startedRetire = false;
		curRetireTime = 0f;
		nCurRetireTime = 0;
		lstGoalInPlayer.Clear();
		heroineMoveUpSoundIdx = -1;

		getMissionObject = null;
		missionText = game.missionInfo != null ? game.missionInfo.missionText : string.Empty;
		missionPersent = 0f;
		maxMissionNum = 0;
		curMissionNum = 0;
		isVisibleMissionProgress = false;
		missionProcessComplete = false;
		alreadyClearedMission = false;
		alreadyClearedStar = 0;
		if( game.arStar != null )
		{
			for( int i = 0; i < game.arStar.Length; ++i )
				alreadyClearedStar += game.arStar[i] ? 1 : 0;
		}

		springAICurveRadian = springAICurveDegree * Mathf.Deg2Rad;
		if( animationOrder != null )
		{
			orderedAnimation = new int[animationOrder.Length];
			for( int i = 0; i < animationOrder.Length; ++i )
			{
				orderedAnimation[animationOrder[i]] = i;
			}
		}

		lstAIController = new List<StartAIController>();

		List<Character> lstPlayers = new List<Character>();

		CharacterSource heroine = heroineCharacter;
		if( heroine == null )
			heroine = CharacterSourceMng.Instance.CopyCharacter( game.heroineData.characterId );
		if( heroine == null )
			return false;
		if( game.heroineCharData != null )
			heroine.data = game.heroineCharData;
		heroine.rootObj.SetActive( true );
		heroine.CollectSpriteRenderer();
		heroine.SetAnimationCullingType( (AnimationCullingType)cullingType );
		heroineCharacter = heroine;

		Character heroinePlayerObj = CreateHeroine( game.heroineData, heroine, 0, ( game.facebookIds != null && game.facebookIds.Length > 0 ) ? game.facebookIds[0] : 0 );
		if( heroinePlayerObj == null )
			return false;
		if( game.arStar != null )
			heroinePlayerObj.SetStar( game.arStar );
		// Lanes follow the creation order here already, since subclasses may skip ArrangeLane.
		heroinePlayerObj.laneIdx = lstPlayers.Count;
		lstPlayers.Add( heroinePlayerObj );

		int replayNum = game.recordEventBinaryData != null ? game.recordEventBinaryData.Length : 0;
		for( int i = 0; i < replayNum; ++i )
		{
			EventBinaryRecorderData eventBinaryRecordData = game.recordEventBinaryData[i];
			if( eventBinaryRecordData == null )
				continue;

			// The character stored in the replay is replaced by a fresh copy of its characterId.
			CharacterSource character = CharacterSourceMng.Instance.CopyCharacter( eventBinaryRecordData.player.characterId );
			if( character == null )
				return false;

			if( eventBinaryRecordData.arSlot != null && eventBinaryRecordData.arSlot.Length > 0 )
			{
				CharacterSourceMng.Instance.EquipPartsUI( character, eventBinaryRecordData.arSlot, eventBinaryRecordData.arParts, -1 );
			}

			character.CollectSpriteRenderer();
			character.SetAnimationCullingType( (AnimationCullingType)cullingType );

			long ukey = ( game.otherPlayerUKey != null && i < game.otherPlayerUKey.Length ) ? game.otherPlayerUKey[i] : 0;
			long snsId = ( game.facebookIds != null && i + 1 < game.facebookIds.Length ) ? game.facebookIds[i + 1] : 0;
			Character player = CreateRecordedPlayer( eventBinaryRecordData, character, i + 1, ukey, snsId );
			if( player == null )
				return false;
			player.laneIdx = lstPlayers.Count;
			lstPlayers.Add( player );
		}

		players = new Character[lstPlayers.Count];
		lstPlayers.CopyTo( players );
		nonSortPlayers = new Character[lstPlayers.Count];
		lstPlayers.CopyTo( nonSortPlayers );
		playerNum = players.Length;
		arFlightDist = new float[playerNum];
		arFoundCharacters = new Character[playerNum];

		arAIController = null;
		if( lstAIController.Count > 0 )
		{
			arAIController = new StartAIController[lstAIController.Count];
			lstAIController.CopyTo( arAIController );
			lstAIController.Clear();
		}
		lstAIController = null;

		return true;
	}

	/// <summary>
	/// The heroine starts under a StartHeroineController that gives way to the HeroineController
	/// at x = 0; at the goal (or on retire) the GoalInController takes over.
	/// </summary>
	protected virtual Character CreateHeroine( PlayerData data, CharacterSource character, int playerIdx, long snsId )
	{
		CharacterData CD = character.data;

		GameObject objRoot = BuddyUtil.CreateGameObject( "Root_Player" + ( playerIdx + 1 ), transform, true );
		character.rootObj.transform.parent = objRoot.transform;
		character.rootObj.transform.position = new Vector3( 0f, 0f, 0f );
		character.rootObj.transform.localScale = Vector3.one;
		character.rootObj.AddComponent<AudioListener>();

		Character player = character.gameObject.AddComponent<Character>();

		StartHeroineController startController = character.gameObject.AddComponent<StartHeroineController>();
		startController.isHeroine = true;
		startController.Initiate( player, CD, startController.firstSpeed );
		lstAIController.Add( startController );

		HeroineController heroineController = character.gameObject.AddComponent<HeroineController>();
		// The controller stays disabled until the start run hands over to it.
		heroineController.enabled = false;
		heroineController.Initiate( player, CD, 0.0f );
		startController.nextController = heroineController;
		heroinePlayer = player;

		player.Initiate( data, character, startController, null, snsId );

		GoalInController goalInController = character.gameObject.AddComponent<GoalInController>();
		goalInController.Initiate( player, CD, CD.maxSpeed );
		heroineController.nextController = goalInController;
		goalInController.isHeroine = true;

		return player;
	}

	/// <summary>
	/// A replay racer taps its way through the start run towards the first recorded position, then
	/// the EventBinaryRecordedController replays the keys; the GoalInController ends the run.
	/// </summary>
	protected virtual Character CreateRecordedPlayer( EventBinaryRecorderData recordData, CharacterSource character, int playerIdx, long ukey, long snsId )
	{
		CharacterData CD = recordData.characterData != null ? recordData.characterData : character.data;
		character.data = CD;

		GameObject objRoot = BuddyUtil.CreateGameObject( "Root_Player" + ( playerIdx + 1 ), transform, true );
		character.rootObj.transform.parent = objRoot.transform;
		character.rootObj.transform.position = new Vector3( 0f, 0f, 0f );
		character.rootObj.transform.localScale = Vector3.one;

		Character player = character.gameObject.AddComponent<Character>();
		player.UKey = ukey;

		StartHeroineController startController = character.gameObject.AddComponent<StartHeroineController>();
		startController.isHeroine = false;
		startController.turnControl = RECORD_TYPE.RISE;
		startController.firstPos = new Vector2( 0f, 0f );
		// turnPos is where the next press or release after firstPos was recorded; without one it
		// equals firstPos, which makes the start run tap straight towards firstPos.
		int firstKey = -1;
		if( recordData.lstKey != null )
		{
			for( int i = 0; i < recordData.lstKey.Count; ++i )
			{
				EventBinaryKey key = recordData.lstKey[i];
				if( key.key is EventBinaryRiseExtKey )
				{
					startController.firstPos = ( (EventBinaryRiseExtKey)key.key ).pos;
					startController.turnControl = key.recordType == RECORD_TYPE.RISE_EXT ? RECORD_TYPE.RISE : RECORD_TYPE.FALL;
					firstKey = i;
					break;
				}
				if( key.key is EventBinaryPosKey )
				{
					startController.firstPos = ( (EventBinaryPosKey)key.key ).pos;
					firstKey = i;
					break;
				}
			}
		}
		startController.turnPos = startController.firstPos;
		for( int i = firstKey + 1; firstKey >= 0 && i < recordData.lstKey.Count; ++i )
		{
			EventBinaryKey key = recordData.lstKey[i];
			if( key.key is EventBinaryRiseExtKey )
			{
				startController.turnPos = ( (EventBinaryRiseExtKey)key.key ).pos;
				break;
			}
		}
		startController.Initiate( player, CD, startController.firstSpeed );
		lstAIController.Add( startController );

		EventBinaryRecordedController recordController = character.gameObject.AddComponent<EventBinaryRecordedController>();
		recordController.Initiate( player, CD, 0.0f );
		recordController.ImportRecordedData( recordData );
		startController.nextController = recordController;

		player.Initiate( recordData.player, character, startController, null, snsId );
		player.name = "_recorded_obj_" + playerIdx;

		GoalInController goalInController = character.gameObject.AddComponent<GoalInController>();
		goalInController.Initiate( player, CD, CD.maxSpeed );
		recordController.nextController = goalInController;
		goalInController.isHeroine = false;

		return player;
	}

	/// <summary>
	/// Each racer gets the lane of its slot and is put at the start of the start run, aiDistance
	/// before x = 0. Runs before the race starts, while players is still in creation order, so
	/// the creation order, the player count and the distances are taken from players here: a
	/// subclass whose own InitiateGame sets only players (TestPlayMng with replays only) gets them
	/// too.
	/// </summary>
	public virtual void ArrangeLane()
	{
		if( players == null )
			return;

		nonSortPlayers = new Character[players.Length];
		System.Array.Copy( players, nonSortPlayers, players.Length );
		playerNum = players.Length;
		arFlightDist = new float[playerNum];

		for( int i = 0; i < nonSortPlayers.Length; ++i )
		{
			nonSortPlayers[i].laneIdx = i;
			nonSortPlayers[i].SetPosition( new Vector3( -aiDistance, 0f, 0f ) );
		}
	}

	/// <summary>
	/// Equips the start info's parts on the heroine (part i in the character's slot i) and each
	/// replay's parts on its racer, once the character images are loaded.
	/// </summary>
	public void EqiupCharacterParts()
	{
		if( gameInfo == null || nonSortPlayers == null )
			return;

		if( heroineCharacter != null && gameInfo.equipedHeroineParts != null && gameInfo.equipedHeroineParts.Length > 0 )
		{
			PartsSlot[] arPartsSlot = CharacterSourceMng.Instance.partsDatas[heroineCharacter.characterId].arSlot;
			int[] arSlot = new int[gameInfo.equipedHeroineParts.Length];
			for( int i = 0; i < arSlot.Length; ++i )
				arSlot[i] = arPartsSlot[i].id;
			CharacterSourceMng.Instance.EquipParts( heroineCharacter, arSlot, gameInfo.equipedHeroineParts );
			heroineCharacter.equipedParts = gameInfo.equipedHeroineParts;
		}

		if( gameInfo.recordEventBinaryData != null )
		{
			for( int i = 0, p = heroinePlayer != null ? 1 : 0; i < gameInfo.recordEventBinaryData.Length; ++i )
			{
				EventBinaryRecorderData data = gameInfo.recordEventBinaryData[i];
				if( data == null )
					continue;
				if( p < nonSortPlayers.Length && data.arSlot != null && data.arSlot.Length > 0 )
					CharacterSourceMng.Instance.EquipParts( nonSortPlayers[p].source, data.arSlot, data.arParts );
				++p;
			}
		}
	}

	/// <summary>
	/// Each racer's booster is prepared and the heroine's run is recorded as player 0.
	/// </summary>
	public virtual void InitiateRecorder()
	{
		if( players == null )
			return;

		for( int i = 0; i < players.Length; ++i )
		{
			players[i].source.boosterObject.Initiate();
		}

		if( heroinePlayer != null )
		{
			HeroineController heroineController = heroinePlayer.GetComponent<HeroineController>();
			if( heroineController != null )
				heroineController.SetRecordIdx( 0 );
		}
	}

	#endregion

	#region Load

	public void LoadTheme()
	{
		if( SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == false )
		{
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll( "Themes/" + gameInfo.theme, gameInfo.theme, AssetbundleType.Data, OnDownloadedTheme );
		}
		else
		{
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle( "Themes/" + gameInfo.theme + ".assetbundle", gameInfo.theme, AssetbundleType.Data, FileDownloadMng.LoadType.NoDupSpriteTexture, OnDownloadedTheme );
		}
	}

	void OnDownloadedTheme( string abName, object param )
	{
		ResponseToObserver( Event.LoadedTheme, null );
	}

	public void LoadMap()
	{
		if( SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == false )
		{
			SingletonMonoBehaviour<PoolManager>.Instance.Download( "Maps/" + gameInfo.mapfile, MAP_POOL_NAME, AssetbundleType.DataPrefab, OnDownloadedMap );
		}
		else
		{
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle( "Maps/" + gameInfo.mapfile + ".assetbundle", MAP_POOL_NAME, AssetbundleType.DataPrefab, FileDownloadMng.LoadType.Single, OnDownloadedMap );
		}
	}

	/// <summary>
	/// The map is built from the pooled prefab, its collected stars are turned off and its images
	/// set from the theme; the mission is started before LoadedMap goes out.
	/// </summary>
	void OnDownloadedMap( string abName, object param )
	{
		GameObject obj = SingletonMonoBehaviour<PoolManager>.Instance.Load( MAP_POOL_NAME ) as GameObject;
		if( obj == null )
		{
			Debug.LogError( "Failed to load map: " + gameInfo.mapfile );
			ResponseToObserver( Event.ErrorMessage, "Failed to load map: " + gameInfo.mapfile );
			return;
		}

		GameObject map = Instantiate( obj ) as GameObject;
		map.name = obj.name;

		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.StarSetting( gameInfo.arStar );
		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ImageSetting();
		initiatedMap = true;

		InitiateMission();

		ResponseToObserver( Event.LoadedMap, null );
	}

	/// <summary>
	/// Loads "MissionObject_&lt;id&gt;" from the mission data; a missing mission or an id below 0
	/// means a race without one.
	/// </summary>
	protected virtual void InitiateMission()
	{
		if( gameInfo.missionInfo == null || gameInfo.missionInfo.missionObjectId < 0 )
			return;

		alreadyClearedMission = DefineBuddy.DefineNetwork.isClearedStage( gameInfo.mapId );

		string objName = MissionObject.PREFIX + gameInfo.missionInfo.missionObjectId;
		if( SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == false )
		{
			SingletonMonoBehaviour<PoolManager>.Instance.Download( "MissionDatas", objName, AssetbundleType.DataPrefab, OnDownloadedMission, objName );
		}
		else
		{
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle( "Datas/MissionDatas.assetbundle", objName, AssetbundleType.DataPrefab, FileDownloadMng.LoadType.Single, OnDownloadedMission, objName );
		}
	}

	void OnDownloadedMission( string abName, object param )
	{
		string objName = (string)param;
		GameObject obj = SingletonMonoBehaviour<PoolManager>.Instance.Load( objName ) as GameObject;
		if( obj == null )
		{
			Debug.LogError( "Failed to load mission object: " + objName );
			return;
		}

		obj = Instantiate( obj ) as GameObject;
		obj.name = objName;
		BuddyUtil.SetParent( transform, obj.transform, false );

		getMissionObject = obj.GetComponent<MissionObject>();
		if( getMissionObject == null )
		{
			Debug.LogError( "Failed to get mission object component from: " + objName );
			return;
		}
		getMissionObject.Initiate();
		initiatedMission = true;

		UpdateMission();
	}

	/// <summary>
	/// Copies the mission's progress into the fields the HUD and the result windows read.
	/// </summary>
	protected void UpdateMission()
	{
		// A mission made of others (MultipleMissionObject) is read once all of its parts have loaded.
		if( getMissionObject == null || !getMissionObject.initiated )
			return;

		maxMissionNum = getMissionObject.maxNum;
		curMissionNum = getMissionObject.curNum;
		isVisibleMissionProgress = getMissionObject.visibleProgress;
		missionPersent = getMissionObject.GetCompletePercent();
		missionProcessComplete = getMissionObject.didGoalProc;
	}

	#endregion

	#region Race

	/// <summary>
	/// Racers other than slot 0 are hidden and dimmed to half colour while StartReady goes out,
	/// the start AI is set up and the camera follows the heroine; StartRace then counts down.
	/// </summary>
	public virtual void StartGame()
	{
		goalinCnt = 0;
		startedRetire = false;
		isHeroineGoalin = false;
		curRetireTime = 0f;
		nCurRetireTime = 0;

		int count = players != null ? players.Length : 0;
		for( int i = 1; i < count; ++i )
		{
			players[i].gameObject.SetActive( false );
			players[i].source.MultiplyRateColor( 0.5f );
		}

		if( arAIController != null )
		{
			for( int i = 0; i < arAIController.Length; ++i )
				arAIController[i].InitiateAI( i );
		}

		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.InitiateEtc( heroinePlayer );
		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.SetCameraDistance( cameraDistance );

		startReady = true;
		ResponseToObserver( Event.StartReady, null );

		for( int i = 0; i < count; ++i )
		{
			players[i].gameObject.SetActive( true );
			players[i].InitiateSpecialItem();
			players[i].CheckAnimation();
			players[i].GetController().FirstFall();
		}

		System.GC.Collect();

		if( SingletonMonoBehaviour<FlurryMng>.Instance != null )
			SingletonMonoBehaviour<FlurryMng>.Instance.FlurryLogEvent( "Race_StartRace" );
		if( SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance != null )
			SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent( "In Game", "Race_StartRace", "Race_StartRace", 5 );

		if( heroinePlayer != null )
		{
			RocketObject rocket = heroinePlayer.GetComponentInChildren<RocketObject>();
			if( rocket != null )
				heroineMoveUpSoundIdx = rocket.moveupSoundIdx;
		}

		StartRace();
	}

	/// <summary>
	/// Starts the ready countdown: ReadyCounter goes out with 0, 1, 2 ... once per whole second of
	/// readyTime, and when it runs out the race starts with ReadyCounter one higher and GameStart.
	/// </summary>
	protected void StartRace()
	{
		StartCoroutine( "ReadyCountdown" );
	}

	IEnumerator ReadyCountdown()
	{
		SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound( SoundMng.GamePlaySound.Ready );

		// The HUD is switched on right after StartGame and its observers register in their Start,
		// so the first count goes out a frame later.
		yield return null;

		int counter = -1;
		while( curReadyTime > 0f )
		{
			if( counter != (int)accumReadyTime )
			{
				counter = (int)accumReadyTime;
				ResponseToObserver( Event.ReadyCounter, counter );
				SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound( SoundMng.GamePlaySound.Countdown );
			}

			yield return new WaitForFixedUpdate();

			if( !isPause )
			{
				curReadyTime -= Time.fixedDeltaTime;
				accumReadyTime += Time.fixedDeltaTime;
			}
		}

		ready = true;
		startedGame = true;

		ResponseToObserver( Event.ReadyCounter, counter + 1 );
		SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound( SoundMng.GamePlaySound.Go );
		ResponseToObserver( Event.GameStart, null );
	}

	/// <summary>
	/// A start-run controller has reached x = 0: its racer is ready and no longer collides with the
	/// map unless it is the heroine.
	/// </summary>
	public void EndAIController( int idx )
	{
		if( nonSortPlayers != null && idx >= 0 && idx < nonSortPlayers.Length )
			nonSortPlayers[idx].isReady = true;
	}

	/// <summary>
	/// Each fixed step: ranks the racers that finished in the last step, moves every racer, and once
	/// started counts the play time, takes in racers past the map distance, sorts and ranks the rest
	/// by flight distance, starts the vertical camera follow and runs the retire countdown.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if( isPause || players == null )
			return;

		if( lstGoalInPlayer.Count != 0 )
		{
			// Ordered by goal time, with the heroine first on a tie; equal times share a rank.
			for( int i = 0; i < lstGoalInPlayer.Count - 1; ++i )
			{
				for( int j = i + 1; j < lstGoalInPlayer.Count; ++j )
				{
					if( lstGoalInPlayer[i].goalTime > lstGoalInPlayer[j].goalTime || lstGoalInPlayer[i].goalTime == lstGoalInPlayer[j].goalTime && IsHeroine( lstGoalInPlayer[j] ) )
					{
						Character character = lstGoalInPlayer[i];
						lstGoalInPlayer[i] = lstGoalInPlayer[j];
						lstGoalInPlayer[j] = character;
					}
				}
			}

			int firstSlot = goalinCnt - lstGoalInPlayer.Count;
			int rank = firstSlot + 1;
			float time = lstGoalInPlayer[0].goalTime;
			for( int i = 0; i < lstGoalInPlayer.Count; ++i )
			{
				if( lstGoalInPlayer[i].goalTime > time )
				{
					++rank;
					time = lstGoalInPlayer[i].goalTime;
				}
				lstGoalInPlayer[i].ranking = rank;
			}

			// Events go out once the whole batch is ranked, in goal order.
			for( int i = 0; i < lstGoalInPlayer.Count; ++i )
			{
				Character player = lstGoalInPlayer[i];
				if( IsHeroine( player ) && !player.isRetire )
				{
					UploadReplay( player.playerData, player.coin, player.ranking );
					ResponseToObserver( Event.HeroineGoal, player );
				}

				GoalInController goalInController = player.GetController() as GoalInController;
				if( goalInController != null )
				{
					goalInController.goalLane = firstSlot + i;
					ResponseToObserver( Event.GoalInSetting, goalInController );
				}

				ResponseToObserver( Event.Goal, player );
			}
			lstGoalInPlayer.Clear();
		}

		ResponseToObserver( Event.FixedUpdated, null );

		for( int i = 0; i < players.Length; ++i )
		{
			players[i].ForcedFixedUpdate();
			arFlightDist[i] = players[i].GetFlightDistance();
		}

		if( !startedGame )
			return;

		playTime += Time.fixedDeltaTime;

		float mapDistance = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.mapDistance;
		for( int i = 0; i < players.Length; ++i )
		{
			if( !players[i].isGoalin && arFlightDist[i] >= mapDistance )
				GoalIn( players[i] );
		}

		// players itself is re-sorted by flight distance, farthest first.
		for( int i = 0; i < players.Length - 1; ++i )
		{
			for( int j = i + 1; j < players.Length; ++j )
			{
				if( arFlightDist[i] < arFlightDist[j] )
				{
					float dist = arFlightDist[i];
					arFlightDist[i] = arFlightDist[j];
					arFlightDist[j] = dist;
					Character player = players[i];
					players[i] = players[j];
					players[j] = player;
				}
			}
		}

		// Racers still running are ranked after all finishers; equal distance shares a rank.
		int ranking = goalinCnt;
		float prevDist = float.MaxValue;
		for( int i = 0; i < players.Length; ++i )
		{
			if( !players[i].isGoalin )
			{
				if( arFlightDist[i] < prevDist )
				{
					prevDist = arFlightDist[i];
					++ranking;
				}
				if( players[i].ranking != ranking )
				{
					players[i].ranking = ranking;
					if( IsHeroine( players[i] ) )
						ResponseToObserver( Event.HeroineRankingChanged, ranking );
				}
			}
		}

		// Vertical camera follow starts once, when the heroine (or the leader without one) passes
		// camFollowDistance.
		if( !overFollowDist )
		{
			float flightDistance = heroinePlayer != null ? heroinePlayer.GetFlightDistance() : players[0].GetFlightDistance();
			if( flightDistance >= camFollowDistance )
			{
				overFollowDist = true;
				SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.StartCameraVerticalFollow( camFollowSpeed );
			}
		}

		if( startedRetire )
		{
			if( curRetireTime >= retireTime )
			{
				for( int i = 0; i < players.Length; ++i )
				{
					// Every racer still running is retired and counted as finished, so the next
					// step ranks it with the other finishers.
					if( !players[i].isGoalin )
					{
						players[i].Retire();
						++goalinCnt;
						lstGoalInPlayer.Add( players[i] );
						overFollowDist = true;
						SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.EndCameraVerticalFollow();
					}
				}
				if( !isHeroineGoalin && heroinePlayer != null )
				{
					ResponseToObserver( Event.RetireHeroine, null );
					if( SingletonMonoBehaviour<FlurryMng>.Instance != null )
						SingletonMonoBehaviour<FlurryMng>.Instance.FlurryLogEvent( "Race_Retired" );
					if( SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance != null )
						SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent( "In Game", "Race_Retired", "Race_Retired", 5 );
					SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound( SoundMng.GamePlaySound.Retired );
				}
				ResponseToObserver( Event.RetireCount, 0 );
				startedRetire = false;
			}
			else
			{
				// A fixed amount per step, which is the real time while the step is 0.02 s.
				curRetireTime += 0.0200001f;
				// The remaining whole seconds go out only when they change.
				int second = retireTime - (int)curRetireTime;
				if( second != nCurRetireTime )
				{
					nCurRetireTime = second;
					if( !isHeroineGoalin && heroinePlayer != null )
						SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound( SoundMng.GamePlaySound.RetireCountdown );
					ResponseToObserver( Event.RetireCount, nCurRetireTime );
				}
			}
		}

		UpdateMission();
	}

	/// <summary>
	/// The racer crossed the map distance: its goal time is the play time, it is counted as
	/// finished and ranked in the next step. The first finisher starts the retire countdown for the
	/// racers still running.
	/// </summary>
	protected void GoalIn( Character player )
	{
		player.goalTime = playTime;
		player.Goal();
		++goalinCnt;
		lstGoalInPlayer.Add( player );

		if( IsHeroine( player ) )
		{
			isHeroineGoalin = true;
			SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound( SoundMng.GamePlaySound.FinishGoalIn );
		}

		if( goalinCnt == 1 && goalinCnt < players.Length )
		{
			startedRetire = true;
			curRetireTime = 0f;
			nCurRetireTime = 0;
			if( !isHeroineGoalin && heroinePlayer != null )
				SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayGameSound( SoundMng.GamePlaySound.AlertRetire );
		}
	}

	/// <summary>
	/// The heroine's goal-in run has ended (after the race result was stored): the reward window is
	/// told, with the mission progress as it stands.
	/// </summary>
	public void OnEndGoalProcess( Character character )
	{
		if( !IsHeroine( character ) )
			return;

		UpdateMission();
		ResponseToObserver( Event.EndHeroineGoalProc, character );
	}

	public void Pause( bool pause )
	{
		isPause = pause;
	}

	void OnApplicationPause( bool pause )
	{
		if( !pause )
			ResponseToObserver( Event.ApplicationReactive, null );
	}

	/// <summary>
	/// EndGame goes out with the fade time (a float); the game is released once the fade is over.
	/// </summary>
	public void EndGame( float fadeoutTime )
	{
		endGame = true;
		isEndGame = true;
		if( isPause )
			Pause( false );

		ResponseToObserver( Event.EndGame, fadeoutTime );

		if( fadeoutTime <= 0f )
			ReleaseGame();
		else
			StartCoroutine( WaitReleaseGame( fadeoutTime ) );
	}

	/// <summary>
	/// A heroine still running is retired (which uploads the retire) before the game ends.
	/// </summary>
	public void GiveupGame( float fadeoutTime )
	{
		giveupGame = true;
		if( heroinePlayer != null && !heroinePlayer.isGoalin )
			heroinePlayer.Retire();

		EndGame( fadeoutTime );
	}

	IEnumerator WaitReleaseGame( float fadeoutTime )
	{
		yield return new WaitForSeconds( fadeoutTime );
		ReleaseGame();
	}

	/// <summary>
	/// Removes the racers and the mission, then tells ReleasedGame.
	/// </summary>
	void ReleaseGame()
	{
		StopCoroutine( "ReadyCountdown" );

		startedGame = false;
		ready = false;
		startReady = false;
		startedRetire = false;

		if( getMissionObject != null )
		{
			getMissionObject.Release();
			DestroyImmediate( getMissionObject.gameObject );
			getMissionObject = null;
		}

		if( nonSortPlayers != null )
		{
			for( int i = 0; i < nonSortPlayers.Length; ++i )
			{
				if( nonSortPlayers[i] != null )
					DestroyImmediate( nonSortPlayers[i].trs.parent != null ? nonSortPlayers[i].trs.parent.gameObject : nonSortPlayers[i].gameObject );
			}
		}
		players = null;
		nonSortPlayers = null;
		playerNum = 0;
		heroinePlayer = null;
		heroineCharacter = null;
		arAIController = null;
		arFoundCharacters = null;
		lstGoalInPlayer.Clear();

		if( gameInfo != null && !string.IsNullOrEmpty( gameInfo.theme ) )
			SingletonMonoBehaviour<PoolManager>.Instance.Unload( gameInfo.theme );

		ResponseToObserver( Event.ReleasedGame, null );
	}

	#endregion

	#region Upload

	/// <summary>
	/// Sends the heroine's finish (grade = ranking - 1, 3 being a loss) with her replay and stars;
	/// the mission counts as cleared when it is complete after its goal process.
	/// </summary>
	public virtual void UploadReplay( PlayerData playerData, int coin, int ranking, byte[] replayData = null )
	{
		if( replayData == null && heroinePlayer != null )
		{
			HeroineController heroineController = heroinePlayer.GetComponent<HeroineController>();
			if( heroineController != null )
				replayData = heroineController.GetRecorderBytes();
		}

		float raceTime = heroinePlayer != null ? heroinePlayer.goalTime : playTime;
		DefineBuddy.DefineNetwork.m_bRaceEnded = false;
		StartCoroutine( UploadRaceEnd( Mathf.Min( ranking - 1, 3 ), coin, replayData, raceTime ) );
	}

	/// <summary>
	/// Sends the heroine's retire as a loss with no replay and an uncleared mission.
	/// </summary>
	public void UploadRetire( PlayerData playerData, int coin )
	{
		if( heroinePlayer == null || !object.ReferenceEquals( playerData, heroinePlayer.playerData ) )
			return;

		DefineBuddy.DefineNetwork.m_bRaceEnded = false;
		StartCoroutine( DefineBuddy.DefineNetwork.RequestRaceEndMessage( 3, gameInfo.mapId, coin, null, 0, GetStarArray(), playTime, playTime, null, 0, null, OnFailedUploadResult ) );
	}

	IEnumerator UploadRaceEnd( int grade, int coin, byte[] replayData, float raceTime )
	{
		// Missions judged after the goal (e.g. against later finishers) must be over first.
		while( getMissionObject != null && !getMissionObject.didGoalProc )
			yield return null;

		UpdateMission();
		int cleared = missionPersent >= 1f ? 1 : 0;

		yield return StartCoroutine( DefineBuddy.DefineNetwork.RequestRaceEndMessage( grade, gameInfo.mapId, coin, replayData, cleared, GetStarArray(), raceTime, raceTime, null, DefineBuddy.DefineNetwork.GetStageLaptimeFloatToInt( raceTime ), null, OnFailedUploadResult ) );
	}

	int[] GetStarArray()
	{
		int[] stars = new int[3];
		if( heroinePlayer != null )
		{
			bool[] flags = heroinePlayer.starsFlag;
			for( int i = 0; i < stars.Length && i < flags.Length; ++i )
				stars[i] = flags[i] ? 1 : 0;
		}
		return stars;
	}

	void OnFailedUploadResult()
	{
		ResponseToObserver( Event.ErrorMessage, "Failed to send the race result." );
	}

	#endregion

	#region Finders

	/// <summary>
	/// The leading racer still running other than character, or null.
	/// </summary>
	public Character FindFirstCharacter( Character character )
	{
		if( players == null )
			return null;

		for( int i = 0; i < players.Length; ++i )
		{
			if( !object.ReferenceEquals( players[i], character ) && !players[i].isGoalin )
				return players[i];
		}
		return null;
	}

	/// <summary>
	/// The nearest racer still running ahead of character, or null when it leads.
	/// </summary>
	public Character FindFrontCharacter( Character character )
	{
		if( players == null )
			return null;

		for( int i = 0; i < players.Length; ++i )
		{
			if( object.ReferenceEquals( players[i], character ) )
			{
				for( int j = i - 1; j >= 0; --j )
				{
					if( !players[j].isGoalin )
						return players[j];
				}
				return null;
			}
		}
		return null;
	}

	/// <summary>
	/// Fills the found array with the racers still running ahead of character, nearest first, and
	/// returns their number.
	/// </summary>
	public int FindFrontCharacters( Character character )
	{
		int num = 0;
		if( players == null )
			return num;

		for( int i = 0; i < players.Length; ++i )
		{
			if( object.ReferenceEquals( players[i], character ) )
			{
				for( int j = i - 1; j >= 0; --j )
				{
					if( !players[j].isGoalin )
						arFoundCharacters[num++] = players[j];
				}
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// Fills the found array with every racer still running other than character, in ranking order,
	/// and returns their number.
	/// </summary>
	public int FindOtherPlayers( Character character )
	{
		int num = 0;
		if( players == null )
			return num;

		for( int i = 0; i < players.Length; ++i )
		{
			if( !object.ReferenceEquals( players[i], character ) && !players[i].isGoalin )
				arFoundCharacters[num++] = players[i];
		}
		return num;
	}

	public Character[] GetFoundCharacterArray()
	{
		return arFoundCharacters;
	}

	/// <summary>
	/// The racer in the given place (1 = leader) by flight distance, or null past the last.
	/// </summary>
	public Character GetPlayerByRanking( int ranking )
	{
		if( players == null || ranking < 1 || ranking > players.Length )
			return null;
		return players[ranking - 1];
	}

	public float GetHeroineFlightDistance()
	{
		return heroinePlayer != null ? heroinePlayer.GetFlightDistance() : 0f;
	}

	#endregion

	#region Racer events

	public void OnCharacterCollision( Character character, CollisionType collisionType )
	{
		if( IsHeroine( character ) )
			ResponseToObserver( Event.HeroineCollision, (int)collisionType );
	}

	/// <summary>
	/// Called on entering and on every step inside an environment; the heroine's stay time goes out
	/// as a float while its whole seconds differ from the last count.
	/// </summary>
	public void OnPlayerInEnvirionment( Character character )
	{
		character.stayEnvTime += Time.fixedDeltaTime;
		if( IsHeroine( character ) && character.changedStayEnvTime )
			ResponseToObserver( Event.HeroineStayEnvChangedTime, character.stayEnvTime );
	}

	public void OnUseCharacterBooster( Character character )
	{
		if( IsHeroine( character ) )
			ResponseToObserver( Event.HeroineUsedBooster, null );
	}

	/// <summary>
	/// Items the heroine owns report the racers they hit to the missions.
	/// </summary>
	public void OnItemCollidedCharacters( SuccessItemMissionObject.SUCCESS_ITEM_TYPE itemType, int itemId, List<Character> lstChar, Character owner )
	{
		if( IsHeroine( owner ) )
			ResponseToObserver( Event.ItemCollided, new SuccessItemMissionObject.Parameter( itemType, itemId, lstChar ) );
	}

	public void UsedRandomItem( Character character, int itemIdx )
	{
		if( IsHeroine( character ) )
			ResponseToObserver( Event.HeroineUsedItem, itemIdx );
	}

	public void PlayerGotCoin( Character character, int coin )
	{
		character.GotCoin( coin );
		if( IsHeroine( character ) )
			ResponseToObserver( Event.GotCoin, coin );
	}

	public void OccurredMissionEvent( Character character, string eventName )
	{
		if( IsHeroine( character ) )
			ResponseToObserver( Event.OccurredEvent, eventName );
	}

	public void PlayHeroineMoveUpSound()
	{
		if( heroineMoveUpSoundIdx >= 0 )
			SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayRocketSound( heroineMoveUpSoundIdx );
	}

	public void StopHeroineMoveUpSound()
	{
		if( heroineMoveUpSoundIdx >= 0 )
			SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.StopRocketSound( heroineMoveUpSoundIdx );
	}

	#endregion

	protected override void OnDestroy()
	{
		base.OnDestroy();

		players = null;
		nonSortPlayers = null;
		heroinePlayer = null;
		heroineCharacter = null;
		arAIController = null;
		arFoundCharacters = null;
		getMissionObject = null;
		if( lstGoalInPlayer != null )
			lstGoalInPlayer.Clear();
	}
}
