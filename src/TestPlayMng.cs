using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Test race manager: builds a StartGameInfo from inspector fields and recorded replays, then
/// starts the race itself instead of waiting for a lobby.
/// </summary>
public class TestPlayMng : PlayMng
{
	public const string MAP_TABLE_FILE_PATH = "Assets/ProjectN1/Resources/xmlData/DT_MapData.xml";

	//플레이어 정보
	public int playCharacterId;
	public string playerName = "Tester01";

	public int[] arSlot;
	public int[] arParts;

	//기록 정보
	public string recordFileName;

	//다운로드 리플레이
	public string[] replayFiles;
	public string[] replayNames;

	//첫번째 플레이어 간단한 프리뷰 보여주기
	public bool showObsPreview;

	public int missionId;

	public bool showRecordLabel;
	private float showRecordSecond = 3f;

	bool notHeroine;
	[System.NonSerialized]
	Character[] origPlayers;

	[HideInInspector]
	public bool[] selRandomItems;

	/// <summary>
	/// Returns the stats row matching charId and level from DT_CharacterLevel, or null when the
	/// file, the Data node or a matching row is missing.
	/// </summary>
	public static CharacterData ParsingCharacterLevelData( int charId, int level )
	{
		string filePath = "xmlData/DT_CharacterLevel";
		
		TextAsset xmlAsset = Resources.Load(filePath, typeof(TextAsset) ) as TextAsset;
		if( xmlAsset == null || string.IsNullOrEmpty( xmlAsset.text ) )
		{
			Debug.LogError("Failed to load character level data xml file: " + filePath);
			return null;
		}
		
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(xmlAsset.text);
		
		XmlNode dataNode = null;
		for(int i=0; i<xmlDoc.ChildNodes.Count; i++ )
		{
			XmlNode childNode = xmlDoc.ChildNodes[i];
			// Only top-level children are searched, so the Data element must be the document root.
			if( string.Compare( childNode.Name, "Data" ) == 0 )
			{
				dataNode = childNode;
				break;
			}
		}
		
		if( dataNode == null )
		{
			Debug.LogError("Failed to get Data node in xml.");
			return null;
		}
		
		// The table stores character ids offset by 10000, so id 3 is looked up as 10003.
		charId += 10000;
		
		for(int i=0; i<dataNode.ChildNodes.Count; i++ )
		{
			XmlNode levelNode = dataNode.ChildNodes[i];
			// A row without characterid or level has a null attribute here and throws instead of
			// being skipped.
			XmlAttribute attr = levelNode.Attributes["characterid"];
			int nValue;
			if( int.TryParse( attr.Value, out nValue ) == false || nValue != charId )
				continue;
			attr = levelNode.Attributes["level"];
			if( int.TryParse( attr.Value, out nValue ) == false || nValue != level )
				continue;
			
			CharacterData CD = new CharacterData();
			
			// A stat that fails to parse is left at 0 rather than rejecting the row.
			float.TryParse( levelNode.Attributes["maxspeed"].Value, out CD.maxSpeed );
			float.TryParse( levelNode.Attributes["acceleration"].Value, out CD.acceleration );
			float.TryParse( levelNode.Attributes["risemaxspeed"].Value, out CD.riseMaxSpeed );
			float.TryParse( levelNode.Attributes["riseacceleration"].Value, out CD.riseAcceleration );
			float.TryParse( levelNode.Attributes["fallmaxspeed"].Value, out CD.fallMaxSpeed );
			float.TryParse( levelNode.Attributes["fallacceleration"].Value, out CD.fallAcceleration );
			float.TryParse( levelNode.Attributes["tenacity"].Value, out CD.tenacity );
			float.TryParse( levelNode.Attributes["upset"].Value, out CD.upSet );
			float.TryParse( levelNode.Attributes["downset"].Value, out CD.downSet );
			float.TryParse( levelNode.Attributes["boostercharge"].Value, out CD.boosterChargeAmount );
			
			return CD;
		}
		
		return null;
	}


	protected override IEnumerator Start()
	{
		Application.targetFrameRate = 60;

		yield return base.Start();

		StartGameInfo game = new StartGameInfo();

		game.mapId = MapMng.Instance.mapId;

		//주인공 파라메타
		game.heroineData = new PlayerData( playCharacterId, playerName );

		EventBinaryRecorder parser = new EventBinaryRecorder();
		List<EventBinaryRecorderData> lstData = new List<EventBinaryRecorderData>();
		// Replays that fail to import are skipped, so the replay count can be lower than the
		// number of files.
		if( replayFiles != null )
		{
			for( int i = 0; i < replayFiles.Length; ++i )
			{
				string file = replayFiles[i];
				if( string.IsNullOrEmpty( file ) )
					continue;
				if( parser.Import( file ) )
				{
					// replayNames is indexed alongside replayFiles; a missing or empty name
					// falls back to "replay_" + i.
					parser.recordData.player.name = ( replayNames == null || i >= replayNames.Length || string.IsNullOrEmpty( replayNames[i] ) ) ? "replay_" + i : replayNames[i];
					// recordData is added by reference; this relies on Import filling a fresh
					// object per file, or all entries would share one.
					lstData.Add( parser.recordData );
				}   
			}
		}
		parser = null;
		if( lstData.Count != 0 )
		{
			game.recordEventBinaryData = new EventBinaryRecorderData[lstData.Count];
			lstData.CopyTo( game.recordEventBinaryData );
		}

		CharacterSourceMng.Instance.Initiate();
		// With four or more replays no heroine is created, and every racer is a replay.
		if( lstData.Count < 4 )
		{
			PlayMng.Instance.heroineCharacter = CharacterSourceMng.Instance.CopyCharacter(playCharacterId);
			// Parts are equipped only when slots and parts are non-empty and pair up one to one.
			if( arSlot != null && arParts != null && arSlot.Length > 0 && arSlot.Length == arParts.Length )
			{
				CharacterSourceMng.Instance.EquipParts( PlayMng.Instance.heroineCharacter, arSlot, arParts );
				PlayMng.Instance.heroineCharacter.equipedParts = arParts;
				game.equipedHeroineParts = arParts;
			}
		}

		//미션
		Debug.Log( "missionId: " + missionId );
		game.missionInfo = ( missionId > 0 ) ? new GameMissionInfo( missionId, "Test Mission: " + missionId ) : null;

		game.facebookIds = new long[4];
		game.arStar = new bool[3];

		InitiateGame( game );

		ArrangeLane();

		InitiateRecorder();

		EqiupCharacterParts();

		// Item odds are rewritten only when some but not all items are ticked; all or none keeps
		// the map's own rates.
		if (selRandomItems != null)
		{
			bool allcheck = true;
			for(int i=0; i<selRandomItems.Length; i++)
				allcheck &= selRandomItems[i];
			if (!allcheck)
			{
				allcheck = true;
				for(int i=0; i<selRandomItems.Length; i++)
					allcheck &= !selRandomItems[i];
			}

			if (!allcheck && MapMng.Instance.arItemRate != null)
			{
				int selNum = 0;
				for(int i=0; i<selRandomItems.Length; i++)
					selNum += selRandomItems[i] ? 1 : 0;

				// Each selected item gets 100/selNum and the last one takes the remainder so the
				// total is exactly 100, e.g. 3 items give 33, 33, 34.
				int percent = 100/selNum;

				List<int> lstSel = new List<int>();
				for(int i=0; i<selRandomItems.Length; i++)
				{
					if (selRandomItems[i])
						lstSel.Add(i);
				}

				// All four rank tables are cleared first so unselected items get a rate of 0.
				for(int i=0; i<MapMng.Instance.arItemRate.Length; i++)
				{
					for(int j=0; j<MapMng.Instance.arItemRate[i].arRank1.Length; j++)
						MapMng.Instance.arItemRate[i].arRank1[j] = 0;
					for(int j=0; j<MapMng.Instance.arItemRate[i].arRank2.Length; j++)
						MapMng.Instance.arItemRate[i].arRank2[j] = 0;
					for(int j=0; j<MapMng.Instance.arItemRate[i].arRank3.Length; j++)
						MapMng.Instance.arItemRate[i].arRank3[j] = 0;
					for(int j=0; j<MapMng.Instance.arItemRate[i].arRank4.Length; j++)
						MapMng.Instance.arItemRate[i].arRank4[j] = 0;
				}

				for(int i=0; i<MapMng.Instance.arItemRate.Length; i++)
				{
					int remain = 100;
					for(int j=0; j<lstSel.Count; j++)
					{
						if (j == lstSel.Count-1)
						{
							// Every rank table must be at least as long as selRandomItems, or the
							// index overflows.
							MapMng.Instance.arItemRate[i].arRank1[lstSel[j]] = remain;
							MapMng.Instance.arItemRate[i].arRank2[lstSel[j]] = remain;
							MapMng.Instance.arItemRate[i].arRank3[lstSel[j]] = remain;
							MapMng.Instance.arItemRate[i].arRank4[lstSel[j]] = remain;
						}
						else
						{
							MapMng.Instance.arItemRate[i].arRank1[lstSel[j]] = percent;
							MapMng.Instance.arItemRate[i].arRank2[lstSel[j]] = percent;
							MapMng.Instance.arItemRate[i].arRank3[lstSel[j]] = percent;
							MapMng.Instance.arItemRate[i].arRank4[lstSel[j]] = percent;
							remain -= percent;
						}
					}
				}
			}
		}

		RandomItemMng.Instance.Initiate();

		if( MinimapMng.Instance != null )
			MinimapMng.Instance.Initiate();

		EffectMng.Instance.Initiate();

		SoundMng.Instance.PlayBgm(SoundMng.Instance.selectBgm);

		StartCoroutine( WaitStartGame() );
	}

	protected override void InitiateMission()
	{
		if( gameInfo.missionInfo == null || gameInfo.missionInfo.missionObjectId < 0 )
			return;

	}

	/// <summary>
	/// Fewer than four replays follows the normal heroine setup; four or more builds a race made
	/// only of replay players.
	/// </summary>
	public override bool InitiateGame( StartGameInfo game )
	{
		if( game.recordEventBinaryData == null || game.recordEventBinaryData.Length < 4 )
			return base.InitiateGame( game );

		notHeroine = true;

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


		//precalc, per start game
		springAICurveRadian = springAICurveDegree * Mathf.Deg2Rad;
		if( animationOrder != null )
		{
			orderedAnimation = new int[animationOrder.Length];
			for( int i = 0; i < animationOrder.Length; ++i )
			{
				// Inverts the order table: orderedAnimation[k] is the position of k in
				// animationOrder, so animationOrder must be a permutation of 0..n-1.
				orderedAnimation[animationOrder[i]] = i;
			}
		}

		lstAIController = new List<StartAIController>();

		List<Character> lstPlayers = new List<Character>();

		int GameSlotCount = ( game.recordEventBinaryData != null ? game.recordEventBinaryData.Length : 0 ) + 1;

		// One slot per replay, with the extra +1 being the heroine slot that is not filled here.
		for( int p = GameSlotCount - 1, i = 0; i < p; ++i )
		{
			EventBinaryRecorderData eventBinaryRecordData = game.recordEventBinaryData[i];
			if( eventBinaryRecordData == null )
				continue;

			CharacterSource character = game.recordEventBinaryData[i].character;

			// The character stored in the replay is replaced by a fresh copy of its characterId.
			character = CharacterSourceMng.Instance.CopyCharacter( eventBinaryRecordData.player.characterId );
			if( character == null )
				return false;

			if( eventBinaryRecordData.arSlot != null && eventBinaryRecordData.arSlot.Length > 0 )
			{
				CharacterSourceMng.Instance.EquipPartsUI( character, eventBinaryRecordData.arSlot, eventBinaryRecordData.arParts, -1 );
			}

			character.CollectSpriteRenderer();
			character.aniObj.cullingType = AnimationCullingType.AlwaysAnimate;

			// Replay players take indices starting at 1, so index 0 stays free for the heroine.
			Character player = CreateRecordedPlayer( eventBinaryRecordData, character, i + 1, ( game.otherPlayerUKey != null ? game.otherPlayerUKey[i] : 0 ), 0 );
			lstPlayers.Add( player );
		}

		if( lstPlayers.Count > 0 )
		{
			players = new Character[lstPlayers.Count];
			lstPlayers.CopyTo( players );

			if( lstPlayers.Count > 0 )
			{
				arFoundCharacters = new Character[lstPlayers.Count];
			}
		}

		if( lstAIController.Count > 0 )
		{
			arAIController = new StartAIController[lstAIController.Count];
			lstAIController.CopyTo( arAIController );
			lstAIController.Clear();
			lstAIController = null;
		}

		ArrangeLane();


		{
			// Keeps the creation order so the number keys and labels always point at the same
			// replay, even if players is reordered later.
			origPlayers = new Character[players.Length];
			System.Array.Copy( players, origPlayers, players.Length );
		}

		return true;
	}

	/// <summary>
	/// The short delay lets the UI and the scene settle before the race starts.
	/// </summary>
	IEnumerator WaitStartGame()
	{
		yield return new WaitForSeconds( 0.2f );

		GameScene.instance.ActiveUI();
		StartGame();

		// With no heroine the camera follows the first replay, and culling is turned off so every
		// racer is drawn.
		if( notHeroine )
		{
			MapMng.Instance.SetHeroinePlayer( players[0] );
			MapMng.Instance.OffCulling();
		}

		if( showObsPreview )
			gameObject.AddComponent<ObstaclePreviewObject>();
	}

	void OnDownloadTest( string abName, object param )
	{

	}

	protected override Character CreateHeroine( PlayerData data, CharacterSource character, int playerIdx, long snsId )
	{
		return base.CreateHeroine( data, character, playerIdx, snsId );
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if( origPlayers != null )
		{
			for( int i = 0; i < origPlayers.Length; ++i )
				origPlayers[i] = null;
			origPlayers = null;
		}
	}

	void OnGUI()
	{
		if( startReady == false && startedGame == false )
			return;

		if( notHeroine )
		{
			Color txtBkg = new Color( 0.2f, 0.2f, 0.2f );
			// Draws each player's number with four offset dark copies to give an outline behind
			// the red digit.
			for( int i = 0; i < origPlayers.Length; ++i )
			{
				Vector3 pos = origPlayers[i].trs.position;
				pos = MapMng.Instance.playerCamera.WorldToScreenPoint( pos );
				// GUI y grows downward while screen-point y grows upward, so it is flipped.
				pos.y = MapMng.Instance.playerCamera.pixelHeight - pos.y;


				GUI.color = txtBkg;
				GUI.Label( new Rect( pos.x + 1.0f, pos.y + 1.0f, 20f, 20f ), ( i + 1 ).ToString() );
				GUI.Label( new Rect( pos.x + 1.0f, pos.y - 1.0f, 20f, 20f ), ( i + 1 ).ToString() );
				GUI.Label( new Rect( pos.x - 1.0f, pos.y - 1.0f, 20f, 20f ), ( i + 1 ).ToString() );
				GUI.Label( new Rect( pos.x - 1.0f, pos.y + 1.0f, 20f, 20f ), ( i + 1 ).ToString() );

				GUI.color = Color.red;
				GUI.Label( new Rect( pos.x, pos.y, 20f, 20f ), ( i + 1 ).ToString() );
			}
			GUI.color = Color.white;

			// Keys 1 to 4 switch the camera target and assume at least four original players.
			if( Input.GetKeyDown( KeyCode.Alpha1 ) )
			{
				MapMng.Instance.SetHeroinePlayer( origPlayers[0] );
			}
			else if( Input.GetKeyDown( KeyCode.Alpha2 ) )
			{
				MapMng.Instance.SetHeroinePlayer( origPlayers[1] );
			}
			else if( Input.GetKeyDown( KeyCode.Alpha3 ) )
			{
				MapMng.Instance.SetHeroinePlayer( origPlayers[2] );
			}
			else if( Input.GetKeyDown( KeyCode.Alpha4 ) )
			{
				MapMng.Instance.SetHeroinePlayer( origPlayers[3] );
			}
		}

		if( startReady && !notHeroine && showRecordLabel )
		{
			bool recordLabel = !string.IsNullOrEmpty(recordFileName);
			GUIStyle lstyle = new GUIStyle();
			lstyle.fontSize = 70;
			lstyle.normal.textColor = recordLabel ? Color.red : Color.green;
			lstyle.fontStyle = FontStyle.Italic;
			GUI.Box( new Rect(Screen.width/2 - 120, Screen.height/2 + 50, 100, 100), recordLabel ? "Record" : "No Record" ,lstyle);
			showRecordSecond -= Time.deltaTime;
		}
	}

}
