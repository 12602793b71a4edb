using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DefineBuddy;
using System;
using System.Linq;

/// <summary>
/// Scene script for the race start screen: fetches opponents, builds the racer list from replays
/// and bots, shows opponent cards, then drives loading of the game scene.
/// </summary>
public class SetupStart : MonoBehaviour 
{
	public SetupRank m_setupRank;
	public UILabel m_labelTheme;
	public UILabel m_labelMap;
	public UILabel m_labelThemeNum;
	public UILabel m_labelMapNum;
	public UILabel m_labelTip;

	public RankCardState myRankCard;
	public RankCardState upperRankCard;
	public RankCardState lowerRankCard1;
	public RankCardState lowerRankCard2;
	public RankCardState[] arOtherCards;

	public GameObject[] arDestroyObjects;

	// Loading Progress Bar
	public UISprite m_sprLoadingGauge;
	private int m_loadingGauge;
	private int m_loadingGaugeMax;
	private bool bStartLoaded = false;
	private bool bStartGame = false;
	public bool bTransform = true;



	void Awake()
	{

	}

	void Start () 
	{
		if(myRankCard != null)
			myRankCard.gameObject.SetActive(false);

		if(upperRankCard != null)
			upperRankCard.gameObject.SetActive(false);

		if(lowerRankCard1 != null)
			lowerRankCard1.gameObject.SetActive(false);

		if(lowerRankCard2 != null)
			lowerRankCard2.gameObject.SetActive(false);

		if( m_sprLoadingGauge != null )
		{
			m_sprLoadingGauge.gameObject.SetActive(true);
			m_loadingGaugeMax = m_sprLoadingGauge.width;
			m_sprLoadingGauge.width = 0;
		}

		if(bTransform == true)
		{
			// Parks the panel one 1920-unit screen width to the right and hides it until it is
			// shown.
			this.transform.localPosition = Vector3.right*(1920.0f);
			gameObject.SetActive(false);
		}
	}

	// Load Scene //
	IEnumerator LoadScene()
	{
		// start loaded so other actions are can't call again
		bStartLoaded = true;

		// Waits only once, so GameScene.instance must exist within half a second or the next line
		// will fail.
		if(GameScene.instance == null )
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		GameScene.instance.LoadGameScene();
	}
	/// <summary>
	/// Once bStartGame is set, this starts loading a single time, maps progress to a 0–100 gauge
	/// width, and tears down the start scene when loading completes.
	/// </summary>
	void Update()
	{
		// Loading Gague

		if( bStartGame == true )
		{
			if( bStartLoaded == false )
			{
				StartCoroutine(LoadScene());
			}
		
			if( GameScene.instance != null )
			{
				// Progress 0.0f ~ 100.0f
				m_loadingGauge = (int)((GameScene.instance.curProgress / GameScene.instance.totalProgress) * 100.0f);				
				
				// For example, with a 400-pixel bar and 37 percent progress, the gauge width is
				// 148.
				m_sprLoadingGauge.width = (int)(m_loadingGaugeMax * m_loadingGauge / 100f);
		
				if ( GameScene.instance.curProgress >= GameScene.instance.totalProgress)
				{
					bStartGame = false;
					GameScene.instance.StartGame();
		
					// scene scripting hard delete
					foreach (RankCardState card in arOtherCards)
					{
						if (card.m_charSource != null)
						{
							// Switches to AlwaysAnimate before the destroy so that animation
							// culling is no longer tied to these card characters.
							card.m_charSource.aniObj.cullingType = AnimationCullingType.AlwaysAnimate;
							DestroyImmediate(card.m_charSource.gameObject);
						}
					}
					// Destroys the parent that RaceStart marked DontDestroyOnLoad. This runs only
					// after StartGame.
					DestroyImmediate(this.transform.parent.gameObject);
				}
			}
		}
	}



	void CopyNFadeInCard(RankCardState fromState, RankCardState toState)
	{
		fromState.ToInstantiate(toState, 2);
		toState.m_userLevel.text = fromState.m_userLevel.text;
		toState.gameObject.SetActive(true);
		toState.m_fsm.SendEvent("Event_Start");
	}
	
	/// <summary>
	/// nRacer becomes both the rank label and m_nRank. When data is null, or the player has no
	/// category or exp, a random level inside the current league's band is shown.
	/// </summary>
	void CreateNFadeInCard(RankCardState state, RankState data, CharacterSource source, int dummyPoint, int nRacer)
	{
		state.m_ranking.text = nRacer.ToString();

		state.m_nRank = nRacer; // SORT Purpose!
		state.m_userLevel.text = DefineRank.GetExpToLevel(data != null ? data.exp : 0).ToString();

		if (data != null && data.facebookId != 0)
		{
			SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(
				SNSMng.SNS.Facebook,
				SNSInterface.PictureSize.Normal,
				data.facebookId.ToString(), 
				state.m_texPhoto,
				m_setupRank.CallbackFacebookPhoto );
		}

		if (data == null || data.SameCategory == 0 || data.exp == 0)
		{
			// For example, 60 levels over 6 leagues gives a range of 10. At league 2 the level is
			// drawn from 11 to 20, because Range excludes its upper bound.
			int levelRange = SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelCount() / DefineRank.m_dicLeagueLevel.Count;
			int maxLevel = DefineRank.m_levelLeague * levelRange + 1;
			int minLevel = maxLevel - levelRange;
			state.m_userLevel.text = UnityEngine.Random.Range(minLevel, maxLevel).ToString();
		}

		if (data == null)
		{
			// 그외 유저
			state.m_point.text = dummyPoint.ToString();
			int idxName = UnityEngine.Random.Range(0, SingletonMonoBehaviour<DataTableManager>.Instance.GetBotNamesCount());
			state.m_userName.text = SingletonMonoBehaviour<DataTableManager>.Instance.GetBotName(idxName).m_BotName.ToUpper();
		}
		else
		{
			state.m_userName.text = data.name;
			state.m_point.text = data.point.ToString();
		}

		if (state.m_charSource == null)
		{
			state.LoadCharacter(source.gameObject);
		}

		state.gameObject.SetActive(true);
		state.m_fsm.SendEvent("Event_Start");
	}

	/// <summary>
	/// Builds the race: requests the map, collects up to three opponent replays, fills any gaps
	/// with bot replays, sorts by point, starts PlayMng, then shows the cards. A mapID of 0 from
	/// the server aborts the start.
	/// </summary>
	public IEnumerator RaceStart()
	{
		// MY CARD
		int _userindx = m_setupRank.m_userRanking - 1;
		RankCardState myCard = m_setupRank.m_listRankCards[_userindx].state;
		CopyNFadeInCard(myCard, myRankCard);

		string selMap = m_setupRank.m_labelMapID.text;
		yield return StartCoroutine(DefineNetwork.RequestRaceStartMessage(selMap, null, null));
		// A mapID of 0 means the race start failed, so nothing is loaded.
		if (DefineNetwork.m_mapID == 0)
		{
			bStartGame = false;
			yield break;
		}

		m_labelTheme.gameObject.SetActive(true);
		m_labelMap.gameObject.SetActive(true);
		m_labelThemeNum.gameObject.SetActive(true);
		m_labelMapNum.gameObject.SetActive(true);
		m_labelTheme.text = DefineNetwork.m_strThemeName;
		m_labelMap.text = DefineNetwork.m_strStageName;
		m_labelThemeNum.text = DefineNetwork.m_strThemeNum;
		m_labelMapNum.text = DefineNetwork.m_strStageNum;

		StartGameInfo game = new StartGameInfo();

		string playerName = myCard.m_userName.text;

		game.heroineData = new PlayerData(DefineCharacter.m_selCharacterIndex, playerName);
		// The label value "0" means the server-chosen map. Any other value is used directly as the
		// map file and id.
		if (selMap == "0")
		{
			game.theme = DefineNetwork.m_strThemeFile;
			game.mapId = DefineNetwork.m_mapID;
			game.mapfile = DefineNetwork.m_strMapFile;
		}
		else // for debug
		{
			game.theme = m_setupRank.m_labelTheme.text;
			game.mapfile = selMap;
			int.TryParse(selMap, out game.mapId);
		}

		// Load Racer State
		List<RankState> lstRacerState = new List<RankState>();

		bool bUpper = false;
		bool bBotUpper = false;
		int nearBotIndx = 0;

		if (DefineRank.m_listNearBot.Count > 0)
		{
			// Compares the nearest bot to this player's score, which decides whether a bot or a
			// player takes the upper slot.
			if (DefineRank.m_listNearBot[0].point > m_setupRank.m_listRankCards[_userindx].data.point)
				// if the fastest bot was faster than me, then change position(index) of Near by Bot and upper bot
				bBotUpper = true;
		}

		// Fill out the list by players nearby me. 
		int importedCnt = 0;
		// Holds three slots. Later lines write one slot per racer, so lstRacerState must never
		// exceed three entries.
		game.recordEventBinaryData = new EventBinaryRecorderData[3];
		for (int i = 0; i < DefineNetwork.m_listPlayerInfo.Count; ++i)
		{

			EventBinaryRecorder parser = new EventBinaryRecorder();
			BuddyRunPacket.Response.OtherUserData user = DefineNetwork.m_listPlayerInfo[i];

			// Players whose replay fails to import are skipped and do not count toward
			// importedCnt.
			if (parser.Import
				(DefineNetwork.m_listPlayerInfo[i].ReplayData, DefineNetwork.m_listPlayerInfo[i].ReplaySize))
			{
				SetupRank.RankCardInfo _card;
				if (m_setupRank.m_dicRankCards.TryGetValue(user.UKey, out _card))
				{
					_card.data.SameCategory = user.SameCategory;
					_card.data.point = user.Score;
					_card.data.facebookId = Convert.ToInt64(user.OuterAccountID);
					_card.data.exp = user.Exp;

					if (user.SameCategory == 1)
					{
						if (_card.data.point > m_setupRank.m_listRankCards[_userindx].data.point)
							// if this player was faster than me, then change position(index) of this players.
							bUpper = true;
					}
					else
					{
						_card.data.SameCategory = 1;
					}

					lstRacerState.Add(_card.data);
				}
				else if (user.SameCategory == 1)
				{
					RankState data = new RankState();
					data.name = parser.recordData.player.name;
					data.facebookId = Convert.ToInt64(user.OuterAccountID);
					data.point = user.Score;
					data.exp = user.Exp;
					data.SameCategory = 1;
					lstRacerState.Add(data);
				}
				else
				{
					RankState data = new RankState();
					data.name = parser.recordData.player.name;
					data.facebookId = Convert.ToInt64(user.OuterAccountID);
					data.point = user.Score;
					data.exp = user.Exp;
					data.SameCategory = 1;
					lstRacerState.Add(data);
				}

				lstRacerState[lstRacerState.Count - 1].racerRecord = parser.recordData;
				++importedCnt;
			}

		}

		// If both a faster player and a faster bot exist, the bot is dropped so that only one
		// racer sits above this player.
		if (bUpper && bBotUpper) 
			DefineRank.m_listNearBot.RemoveAt(0);

		// 네임드는 현재 등수에서 실제 봇데이터로 보여질 준비를 함
		for (int i = 0; i < lstRacerState.Count; ++i)
		{
			// 이 4명중 2명 이상이 네임드인 상황을 막으려고 한다
			if (i == 0 && !bBotUpper && lstRacerState.Count == 3 )  // 네임드가 뽑혔는데 
				i = 1;

			if (lstRacerState[i].SameCategory == 0)
			{
				if (nearBotIndx < DefineRank.m_listNearBot.Count)
				{
					lstRacerState[i].racerRecord.player.name = DefineRank.m_listNearBot[nearBotIndx].name;
					lstRacerState[i].name = DefineRank.m_listNearBot[nearBotIndx].name;
					lstRacerState[i].point = DefineRank.m_listNearBot[nearBotIndx].point;
					lstRacerState[i].SameCategory = 1;
					DefineRank.m_listNearBot.RemoveAt(nearBotIndx);
				}
			}
		}

		// Tops the racer list up to three using bot replays named "<mapfile>_<0..2>". The shuffle
		// makes each bot use a distinct replay.
		if (importedCnt < 3)
		{
			// Import Bot Record
			int botCount = 3 - importedCnt;

			DebugLog.m("Bot Count : " + botCount);
			System.Random rand = new System.Random((int)DateTime.Now.Ticks);
			int[] list = Enumerable.Range(0, 3).ToArray();
			for (int i = 0; i < 3; ++i)
			{
				// Fisher Yates Shuffle Algorithm

				// Random Position
				int idx = rand.Next(3);

				// Set Random Position index
				int old = list[i];
				list[i] = list[idx];
				list[idx] = old;
			}

			if (!bUpper && bBotUpper)
			{
				bUpper = true;
			}

			int indx = 0;
			while (indx < botCount)
			{
				int rnd = list[indx];
				// The builder is cleared right after the lookup, so strRecord already holds the
				// finished string.
				string strRecord = DefineNetwork.sb.AppendFormat("{0}_{1}", game.mapfile, rnd.ToString()).ToString();


				// bot Record 갯수는 3개 
				TextAsset asset = PrefabsPoolMng.Instance.GetBotReplay(strRecord);
				DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);

				DebugLog.m("Bot Recrod : " + strRecord);
				if (asset != null)
				{
					EventBinaryRecorder parser = new EventBinaryRecorder();
					if (parser.Import(asset.bytes, asset.bytes.Length))
					{
						DebugLog.m("Count : " + importedCnt);
						DebugLog.m("Near by Bot Names Count : " + DefineRank.m_listNearBot.Count);
						// save bot state
						if (nearBotIndx < DefineRank.m_listNearBot.Count)
						{
							DefineRank.m_listNearBot[nearBotIndx].racerRecord = parser.recordData;
							DefineRank.m_listNearBot[nearBotIndx].racerRecord.player.name = DefineRank.m_listNearBot[nearBotIndx].name;
							DefineRank.m_listNearBot[nearBotIndx].SameCategory = 1;

							// save racer state
							lstRacerState.Add(DefineRank.m_listNearBot[nearBotIndx]);

							nearBotIndx++;
						}
						else
						{
							DebugLog.w("Warning. not found near by bot name. so find bot in datatable");
							int botindx = UnityEngine.Random.Range(0, SingletonMonoBehaviour<DataTableManager>.Instance.GetBotNamesCount());
							RankState data = new RankState();
							data.racerRecord = parser.recordData;
							data.racerRecord.player.name = SingletonMonoBehaviour<DataTableManager>.Instance.GetBotName(botindx).m_BotName;
							data.name = data.racerRecord.player.name;
							data.SameCategory = 0;

							// save racer state
							lstRacerState.Add(data);
						}
						++importedCnt;
					}
					else
					{
						DebugLog.w("Failed to import record data: " + strRecord);
					}
				}
				else
				{
					DebugLog.w("Warning not record bytes");
				}
				++indx;
			}
		}

		CharacterSource heroineCharacter = myCard.m_charSource;
		// Copies the card's three parts into the character. This assumes equipedParts has at least
		// three slots.
		if (heroineCharacter.equipedParts != null && heroineCharacter.equipedParts.Length > 0)
		{
			heroineCharacter.equipedParts[0] = myCard.parts1;
			heroineCharacter.equipedParts[1] = myCard.parts2;
			heroineCharacter.equipedParts[2] = myCard.parts3;
			game.equipedHeroineParts = new int[heroineCharacter.equipedParts.Length];
			Array.Copy(heroineCharacter.equipedParts, game.equipedHeroineParts, heroineCharacter.equipedParts.Length);
		}

		// current record os dummy. just remain record for the new round.
		// so new character is my player's one.

		// Just current ranking dummy
		int rangeDummy = 0;
		for (int i = 0; i < lstRacerState.Count; i++)
		{
			int dummyPoint;
			// The first racer gets a point above this player only when no one is upper. Every
			// later racer steps 10 lower, floored at 0. Only entries with no category take these
			// points.
			if (i == 0 && !bUpper)
			{
				// upper player
				dummyPoint = DefineRank.m_myPoint + UnityEngine.Random.Range(rangeDummy, rangeDummy + 10);
			}
			else
			{
				// lower player
				dummyPoint = DefineRank.m_myPoint - UnityEngine.Random.Range(rangeDummy, rangeDummy + 10);
				if (dummyPoint < 0)
				{
					dummyPoint = 0;
				}
				rangeDummy += 10;
			}
			if (lstRacerState[i].SameCategory == 0)
			{
				lstRacerState[i].point = dummyPoint;
			}
		}

		// Sorts by point in descending order, so the highest point fills replay slot 0.
		lstRacerState.Sort(delegate(RankState st1, RankState st2)
		{
			if (st1.point == st2.point)
			{
				return 0; // equal
			}
			else
			{
				if (st1.point > st2.point)
				{
					return -1; // st1 is smaller than st2
				}
				else
				{
					return 1; // st1 is greater than st2
				}
			}

		});


		for (int i = 0; i < lstRacerState.Count; ++i)
		{
			game.recordEventBinaryData[i] = lstRacerState[i].racerRecord;
		}

		// for debug ( after start by debug, load by default )
		PlayerPrefs.SetString("KeyMapID", selMap);
		PlayerPrefs.SetString("KeyTheme", m_setupRank.m_labelTheme.text);

		// Start Game
		PlayMng.initGameInfo = game;
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.InitiateGame(PlayMng.initGameInfo);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.ArrangeLane();

		Character[] players = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.players;

		// Racer Card setting
		rangeDummy = 0;
		for( int i = 1; i < players.Length; i++ )
		{
			int idx = i - 1;
			int dummyPoint;

			// Card points repeat the same dummy pattern but are drawn again. The displayed rank
			// skips 2 because 2 belongs to this player: the first opponent shows 1, and later ones
			// show i+1.
			if (idx == 0 && !bUpper)
			{
				dummyPoint = DefineRank.m_myPoint + UnityEngine.Random.Range(rangeDummy, rangeDummy + 10);
			}
			else
			{
				dummyPoint = DefineRank.m_myPoint - UnityEngine.Random.Range(rangeDummy, rangeDummy + 10);
				rangeDummy += 10;
			}
			if (idx < lstRacerState.Count)
			{
				CreateNFadeInCard(arOtherCards[idx], lstRacerState[idx], players[i].source, dummyPoint, i != 1 ? i + 1 : 1);
			}
			else
			{
				CreateNFadeInCard(arOtherCards[idx], null, players[i].source, dummyPoint, i != 1 ? i + 1 : 1);
			}
		}

		yield return new WaitForSeconds(3.0f);

		// Keeps the start panel alive through the scene change so Update can show the gauge.
		// Update destroys it once loading finishes.
		DontDestroyOnLoad(this.transform.parent.gameObject);

		foreach ( GameObject dego in arDestroyObjects)
		{
			DestroyImmediate(dego);
		}
        
		yield return new WaitForSeconds(2.0f);

		SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event>.Instance.ChangeScene( SCENESTATE.GAME, false );
		bStartGame = true;

		// Checked again after the waits, so a mapID of 0 stops the loading.
		if (DefineNetwork.m_mapID == 0)
		{
			bStartGame = false;
		}
	}

	CharacterData ParsingCharacterLevelData( int charId, int level )
	{
		string path = "Assets/ProjectN1/Resources/xmlData/DT_CharacterLevel.xml";
		TextAsset textAsset = Resources.LoadAssetAtPath(path, typeof(TextAsset)) as TextAsset;
		if ( textAsset == null || string.IsNullOrEmpty(textAsset.text))
		{
			Debug.LogError( "Failed to load character level data xml file: " + path );
			return null;
		}

		System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
		// A null resolver keeps any external references in the XML from being fetched.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(textAsset.text);
		System.Xml.XmlNode dataNode = null;
		for (int i = 0; i < xmlDoc.ChildNodes.Count; ++i)
		{
			System.Xml.XmlNode node = xmlDoc.ChildNodes[i];
			if (string.Compare(node.Name, "Data") == 0)
			{
				dataNode = node;
				break;
			}
		}

		if (dataNode == null)
		{
			Debug.LogError( "Failed to get Data node in xml." );
			return null;
		}

		for (int i = 0; i < dataNode.ChildNodes.Count; ++i)
		{
			System.Xml.XmlNode node = dataNode.ChildNodes[i];
			// Every Data child must carry characterid, level and the stat attributes, or the
			// attribute lookup returns null and .Value throws.
			System.Xml.XmlAttribute attr = node.Attributes["characterid"];
			int id;
			if (int.TryParse(attr.Value, out id))
			{
				if (id == charId)
				{
					attr = node.Attributes["level"];
					int curLevel;
					if (int.TryParse(attr.Value, out curLevel))
					{
						if (curLevel == level)
						{
							CharacterData charData = new CharacterData();
							float.TryParse(node.Attributes["maxspeed"].Value, out charData.maxSpeed);
							float.TryParse(node.Attributes["acceleration"].Value, out charData.acceleration);
							float.TryParse(node.Attributes["risemaxspeed"].Value, out charData.riseMaxSpeed);
							float.TryParse(node.Attributes["riseacceleration"].Value, out charData.riseAcceleration);
							float.TryParse(node.Attributes["fallmaxspeed"].Value, out charData.fallMaxSpeed);
							float.TryParse(node.Attributes["fallacceleration"].Value, out charData.fallAcceleration);
							float.TryParse(node.Attributes["tenacity"].Value, out charData.tenacity);
							float.TryParse(node.Attributes["upset"].Value, out charData.upSet);
							float.TryParse(node.Attributes["downset"].Value, out charData.downSet);
							float.TryParse(node.Attributes["boostercharge"].Value, out charData.boosterChargeAmount);

							return charData;
						}
					}
				}
			}
		}

		return null;
	}

	IEnumerator RaceRankUp()
	{
		yield return StartCoroutine(DefineNetwork.RequestRaceStartMessage("0", null, null));

		// Picks one of the three replay files for the map and reports a random finish, from 0 to
		// 3, with it.
		int rnd = UnityEngine.Random.Range(0, 3);
		string strRecord = "Replays/" + DefineNetwork.m_strMapFile + "_" + rnd;
    
		TextAsset asset = Resources.Load(strRecord) as TextAsset;
		if (asset != null)
		{
			// 0:1ST, 1:2ND, 2:3RD, 3:LOSE
			int[] reward = new int[3];
			yield return StartCoroutine(DefineNetwork.RequestRaceEndMessage( 
				UnityEngine.Random.Range(0, 4), 
				DefineNetwork.m_mapID,
				1000,
				asset.bytes, 
				1,
				reward,
				0f,
				0f,
				null,
				0,
				null,
				null));
		}
	}

	void RaceRankDown()
	{
		StartCoroutine(DefineNetwork.RequestRaceStartMessage("0", null, null));
	}
}
