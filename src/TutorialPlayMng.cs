using UnityEngine;
using System.Collections;

/// <summary>
/// Tutorial race: only the heroine is active, with no lanes and no recording, and it starts on the
/// first screen touch.
/// </summary>
public class TutorialPlayMng : PlayMng
{
	bool startedGame = false;

	public override void StartGame()
	{
		goalinCnt = 0;
		startedRetire = false;
		isHeroineGoalin = false;

		curRetireTime = 0f;
		nCurRetireTime = 0;

		//캐릭터 세팅
		int playerCount = players != null ? players.Length : 0;
		// Players other than the heroine are hidden and dimmed to half color before the ready
		// event fires.
		for( int i = 1; i < playerCount; ++i )
		{
			players[i].gameObject.SetActive( false );

			players[i].source.MultiplyRateColor( 0.5f );
		}

		MapMng.Instance.InitiateEtc( heroinePlayer );
		MapMng.Instance.SetCameraDistance( cameraDistance );

		startReady = true;

		ResponseToObserver( PlayMng.Event.StartReady, null );

		for( int i = 0; i < playerCount; ++i )
		{
			players[i].gameObject.SetActive( true );

			players[i].InitiateSpecialItem();
			players[i].CheckAnimation();
			players[i].GetController().FirstFall();
		}

		// The map must contain a child named start_pos_dummy; without it the race is never
		// started.
		Transform start_pos_dummy = MapMng.Instance.transform.FindChild("start_pos_dummy");
		if(start_pos_dummy == null) {
			Debug.LogError("Failed to find \"start_pos_dummy\" GameObject in map.");
			return;
		}
		heroinePlayer.SetPosition(start_pos_dummy.position);
		
		// The heroine starts the tutorial standing still.
		heroinePlayer.GetController().curMoveSpeed = 0f;
		
		System.GC.Collect();

		if( FlurryMng.Instance != null )
			FlurryMng.Instance.FlurryLogEvent( "Race_StartRace" );
		if( GoogleAnalyticsMng.Instance != null )
			GoogleAnalyticsMng.Instance.LogEvent("In Game", "Race_StartRace", "Race_StartRace", 5);
		
		if (heroinePlayer != null)
		{
			RocketObject ro = heroinePlayer.GetComponentInChildren<RocketObject>();
			if (ro != null)
				heroineMoveUpSoundIdx = ro.moveupSoundIdx;
		}

		StartRace();
	}

	public override void ArrangeLane()
	{
	}

	public override void InitiateRecorder()
	{
		if( players != null )
		{
			for( int i = 0; i < players.Length; ++i )
				players[i].source.boosterObject.Initiate();
		}
	}

	protected override Character CreateHeroine( PlayerData data, CharacterSource character, int playerIdx, long snsId )
	{
		CharacterData CD = character.data;
		
		GameObject objRoot = BuddyUtil.CreateGameObject("Root_Player1", transform, true);
		character.rootObj.transform.parent = objRoot.transform;
		character.rootObj.transform.position = new Vector3(0f, 0f, 0f);
		character.rootObj.transform.localScale = Vector3.one;
		character.rootObj.AddComponent<AudioListener>();

		Character player = character.gameObject.AddComponent<Character>();

		HeroineController heroineController = character.gameObject.AddComponent<HeroineController>();
		// The controller stays disabled until the race starts.
		heroineController.enabled = false;
		heroineController.Initiate( player, CD, 0.0f );
		heroinePlayer = player;
		
		player.Initiate( data, character, heroineController, null, snsId );

		GoalInController goalInController = character.gameObject.AddComponent<GoalInController>();
		goalInController.Initiate(player, CD, CD.maxSpeed);
		// Once the race ends, control passes to the goal-in controller.
		heroineController.nextController = goalInController;
		goalInController.isHeroine = true;

		return player;
	}

	protected override IEnumerator Start()
	{
		yield return base.Start();

		StartGameInfo game = new StartGameInfo();

		game.arStar = new bool[3];
		game.facebookIds = new long[4];
		game.facebookIds[0] = DefineBuddy.DefineNetwork.m_userFacebookID;

		game.heroineData = new PlayerData( 0, DefineBuddy.DefineNetwork.m_userID );

		game.recordEventBinaryData = null;

		game.theme = "Theme001";
		game.mapId = 0;
		game.mapfile = "0";

		game.equipedHeroineParts = null;

		game.missionInfo = null;

		InitiateGame( game );
		
		ArrangeLane();
		
		// Waits for the GameScene to exist, because the scene is loaded in parallel.
		while( GameScene.instance == null )
			yield return new WaitForSeconds( 0.1f );

		GameScene.instance.LoadGameScene();
	}

	private void Update()
	{
		if( GameScene.instance != null && startedGame == false )
		{
			TutorialGameScene ts = GameScene.instance as TutorialGameScene;
			// Assumes the scene is a TutorialGameScene; any other scene type gives null here.
			if( ts.touchedScreen )
			{
				startedGame = true;
				GameScene.instance.StartGame();
			}
		}
	}

}
