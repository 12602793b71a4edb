using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Prime31;

public class comRaceStarter : MonoBehaviour {

	public class BotReplaySet {
		public int random;
		public List<string> list = new List<string>();
	}
	public class BotLogicState {
		public int racer;
		public List<BotReplaySet> botset = new List<BotReplaySet>();
		
	}
	public class BotLogicData {
		public BotLogicState First;
		public BotLogicState Second;
		public BotLogicState Complete;
		
	}

	[System.Serializable]
	public class RacerSetInfo {
		public GameObject go;
		public List<comCellRacerState> listRacerState;
	}
	private BotLogicData botLogicData;
	private List<RacerInfo> listRacerInfo = new List<RacerInfo>();
	private List<EventBinaryRecorderData> listRecord = new List<EventBinaryRecorderData>();
	public List<RacerSetInfo> listSetRacer;

	public struct RacerInfo{
		public long facebookId;
		public string ukey;
		public string nick;
		public byte[] replay;
		public BuddyRunPacket.Response.OtherUserData data;
	}

	public GameObject[] arDestoryObject;
	public GameObject[] arDontDestroyObject;
	
	public UISprite m_sprLoadingGaugaeBackground;
	public UISprite m_sprLoadingGauge;
	public comCellRacerState myRaceState;
	public UILabel labelStageMission;
	/// <summary>
	/// Map IDs are offset by 60000; subtracting it gives the index into the stage record list, e.g.
	/// map 60003 gives index 3.
	/// </summary>
	int	m_nStageId = 0;
	int	m_nStageIndx = 0;
	/// <summary>
	/// Set by RaceLoad once the lobby objects are handed over; from then on Update drives scene
	/// loading and the gauge.
	/// </summary>
	bool bStarted = false;
	/// <summary>
	/// Guards LoadScene so it is started once, even though Update keeps running while the scene
	/// loads.
	/// </summary>
	bool bStartLoaded = false;
	int m_loadingGauge = 0;

	// Use this for initialization
	void Start () {
		m_sprLoadingGauge.width = 0;
		labelStageMission.text = GetMissionDescription();
	}
	
	// Update is called once per frame
	void Update () {
		UpdateLoadingGauage();
	}

	void UpdateLoadingGauage(){
		if(bStarted){
			if(!bStartLoaded){
				StartCoroutine(LoadScene());
			}
			if(GameScene.instance != null){
				// Progress as a whole percentage, e.g. 30 of 120 steps gives 25.
				m_loadingGauge = (int)(GameScene.instance.curProgress/GameScene.instance.totalProgress*100f);
				// Scales the background width by the percentage, e.g. a 400-wide background at 25
				// gives 100.
				int result = (int)(m_sprLoadingGaugaeBackground.width * m_loadingGauge / 100f);
				// Widths of 10 or less are not applied, so the gauge stays at its last width until
				// it passes that size.
				if(result>10)
					m_sprLoadingGauge.width = result;

				if(  GameScene.instance.curProgress >= GameScene.instance.totalProgress )
				{
					// Cleared before StartGame so the completion branch, and its destroys, run
					// only once.
					bStarted = false;
					GameScene.instance.StartGame();

					// The objects kept alive across the scene change are removed only after the
					// game has started.
					for(int i=0;i<arDontDestroyObject.Length;i++){
						DestroyImmediate(arDontDestroyObject[i]);
					}
				}
			}
		}
	}
	
	IEnumerator LoadScene()
	{
		bStartLoaded = true;
		// The game scene singleton exists only after ChangeScene has run, so this polls for it.
		while(GameScene.instance == null)
		{
			yield return new WaitForSeconds(0.5f);
		}
		GameScene.instance.LoadGameScene();
	}
	
	IEnumerator RaceLoad()
	{
		// 인게임 캐릭터의 기본정보
		StartGameInfo game = new StartGameInfo();
		game.heroineData = new PlayerData(DefineBuddy.DefineCharacter.m_selCharacterIndex, DefineBuddy.DefineNetwork.m_userID);
		
		//인게임 캐릭터 리플레이 기록
		game.recordEventBinaryData = new EventBinaryRecorderData[listRecord.Count];
		for (int i = 0; i < listRecord.Count; i++)
		{	
			game.recordEventBinaryData[i] = listRecord[i];
		}

		// 레이서 들의 정보
		game.otherPlayerUKey = new long[3];
		for(int i = 0 ; i < listRacerInfo.Count-1 ; i++ ){
			// Bot entries carry ukey "0", so they come out as 0 here.
			game.otherPlayerUKey[i] = Convert.ToInt64(listRacerInfo[i+1].ukey);
		}

		
		// 테마
		game.theme = DefineBuddy.DefineNetwork.m_strThemeFile;
		game.mapId = DefineBuddy.DefineNetwork.m_mapID;
		game.mapfile = DefineBuddy.DefineNetwork.m_strMapFile;
		
		// 인게임 캐릭터 장착 parts 정보
		
		game.equipedHeroineParts = new int[3];
		game.equipedHeroineParts[0] = DefineBuddy.DefineNetwork.m_SelCharacterPart1;
		game.equipedHeroineParts[1] = DefineBuddy.DefineNetwork.m_SelCharacterPart2;
		game.equipedHeroineParts[2] = DefineBuddy.DefineNetwork.m_SelCharacterPart3;
		
		int missionId = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(DefineBuddy.DefineNetwork.m_mapID -60000).m_StageMissionID;
		string missionText = GetMissionDescription();
		game.missionInfo = new GameMissionInfo(missionId, missionText);
		
		// 레이서 들의 페이스북 아이디

		game.facebookIds = new long[listRacerInfo.Count];
		for(int i = 0 ; i < listRacerInfo.Count ; i++){
			game.facebookIds[i] = listRacerInfo[i].facebookId;
		}
		
		game.arStar = new bool[3];
		// arStar has three slots, so a stage with more than three star entries would overflow it.
		for(int i = 0; i<DefineBuddy.DefineNetwork.m_listStageRecordData[m_nStageIndx].liststar.Count;i++){
			game.arStar[i] = DefineBuddy.DefineNetwork.m_listStageRecordData[m_nStageIndx].liststar[i] == 1 ? true : false;
		}

		DT_CharacterLevel_Info chLevInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacterLevelInfo(0);
		
		// Controller 생성 및 초기화
		
		PlayMng.initGameInfo = game;
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.InitiateGame(PlayMng.initGameInfo);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.ArrangeLane();
		// These objects are detached from their parent first, because DontDestroyOnLoad applies to
		// root objects only.
		for(int i=0;i<arDontDestroyObject.Length;i++){
			arDontDestroyObject[i].transform.parent = null;
			DontDestroyOnLoad(arDontDestroyObject[i]);
		}
		for(int i=0;i<arDestoryObject.Length;i++){
			DestroyImmediate(arDestoryObject[i]);
		}
		yield return new WaitForSeconds(2.0f);
		SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event>.Instance.ChangeScene(SCENESTATE.GAME , false);

		// Setting this last hands control to UpdateLoadingGauage only after the scene change has
		// been requested.
		bStarted = true;
	}

	void SetupRacerInfo(){

		RacerInfo myInfo;
		myInfo.ukey = DefineBuddy.DefineNetwork.m_ukey;
		myInfo.facebookId = DefineBuddy.DefineNetwork.m_userFacebookID;
		myInfo.data = null;
		myInfo.replay = null;
		myInfo.nick = DefineBuddy.DefineNetwork.m_userID;
		listRacerInfo.Add(myInfo);
		// The stage's record state picks the bot logic: 0 First, 1 Second, 2 Complete. Any other
		// value adds no opponents.
		int ckState = DefineBuddy.DefineNetwork.m_listStageRecordData[m_nStageIndx].state;
		switch(ckState){
		case 0: LoadPlayData(botLogicData.First); break;
		case 1: LoadPlayData(botLogicData.Second); break;
		case 2: LoadPlayData(botLogicData.Complete); break;
		}
	}

	/// <summary>
	/// Adds logic.racer - 1 opponents after the local player. Fixed replays come first, then real
	/// players, then random picks from the -1 pool.
	/// </summary>
	void LoadPlayData(BotLogicState logic){
		List<string> loadReplays = new List<string>();
		List<string> replayList = new List<string>();
		List<int> botNameList = new List<int>();
		RandomBotNameList(ref botNameList);
		for(int i = 0; i < logic.botset.Count; i++)
		{
			// random 0 adds every listed replay, skipping duplicates.
			if(logic.botset[i].random == 0){
				for(int j =0;j<logic.botset[i].list.Count;j++){
					if(!loadReplays.Contains(logic.botset[i].list[j])){
						loadReplays.Add(logic.botset[i].list[j]);
					}
				}
			}else if(logic.botset[i].random == -1){
				for(int j =0;j<logic.botset[i].list.Count;j++){
					if(!loadReplays.Contains(logic.botset[i].list[j])){
						replayList.Add(logic.botset[i].list[j]);
					}
				}
			}else{
				// A positive value picks that many replays at random, without repeats. Picks are
				// removed from the shared list, so the logic data is consumed by each call.
				for(int j =0;j<logic.botset[i].random;j++){
					int indx = UnityEngine.Random.Range(0, logic.botset[i].list.Count);
					if(!loadReplays.Contains(logic.botset[i].list[indx])){
						loadReplays.Add(logic.botset[i].list[indx]);
					}
					// When the list is empty, Range(0, 0) returns 0 and RemoveAt throws.
					logic.botset[i].list.RemoveAt(indx);
				}
			}
		}
		
		for(int i= 0;i<logic.racer-1;i++){
			RacerInfo info;
			info.ukey = "0";
			info.facebookId = 0; 
			info.replay = null;
			info.data = null;
			info.nick = string.Empty;

			if(loadReplays.Count > i){
				TextAsset binaryReplay = PrefabsPoolMng.Instance.GetBotReplay(loadReplays[i]);
				info.replay = binaryReplay.bytes;
				info.nick = SingletonMonoBehaviour<DataTableManager>.Instance.GetBotName(botNameList[i]).m_BotName;
			}else{
				// Real players fill the slots left after fixed replays, e.g. with 1 replay, slot 2
				// takes player 1.
				int indx = i - loadReplays.Count;;
				if(DefineBuddy.DefineNetwork.m_listPlayerInfo.Count > indx){
					info.ukey = DefineBuddy.DefineNetwork.m_listPlayerInfo[indx].UKey.ToString();
					info.facebookId = Convert.ToInt64(DefineBuddy.DefineNetwork.m_listPlayerInfo[indx].OuterAccountID);
					info.data = DefineBuddy.DefineNetwork.m_listPlayerInfo[indx];
				}else if(replayList.Count > 0)
				{
					int indx2 = UnityEngine.Random.Range(0, replayList.Count);
			
					TextAsset binaryReplay = PrefabsPoolMng.Instance.GetBotReplay(replayList[indx2]);
					info.replay = binaryReplay.bytes;
					info.nick = SingletonMonoBehaviour<DataTableManager>.Instance.GetBotName(botNameList[i]).m_BotName;
					replayList.RemoveAt(indx2);
				}
			}
			listRacerInfo.Add(info);
		}
		loadReplays.Clear();
		loadReplays = null;
		replayList.Clear();
		replayList = null;
		botNameList.Clear();
		botNameList =null;

	}

	/// <summary>
	/// Picks three distinct bot name indices; the bot name table must hold at least three entries.
	/// </summary>
	void RandomBotNameList(ref List<int> rndList){
		List<int> botNameList = new List<int>();
		for(int j = 0; j< SingletonMonoBehaviour<DataTableManager>.Instance.GetBotNamesCount(); j++)
		{
			botNameList.Add(j);
		}
		for(int j = 0; j< 3; j++)
		{
			int randIndx = UnityEngine.Random.Range(0, botNameList.Count);
			rndList.Add(botNameList[randIndx]);
			botNameList.RemoveAt(randIndx);
		}
		botNameList.Clear();
		botNameList = null;
	}

	void CreateRacerInfo(){
		SetupRacerInfo();
		// Racer set N-1 is the layout for N racers; only that one is shown.
		listSetRacer[listRacerInfo.Count-1].go.SetActive(true);
		for(int i = 0 ; i < listRacerInfo.Count ; i++){

			if(i == 0){
				MyRacerInfo();

			}else{
				OtherRacerInfo(i, listRacerInfo[i]);
			}

		}
		
		StartCoroutine(CharacterLoading());

	}

	IEnumerator CharacterLoading(){

		List<int> lstCharIdx = new List<int>();

		// IDs of 10000 and above are converted to an index; smaller values are treated as an index
		// already.
		int charIdx = DefineBuddy.DefineNetwork.m_selCharacterID >= 10000 ? SingletonMonoBehaviour<CharacterSourceMng>.Instance.CharacterIdToIndex(DefineBuddy.DefineNetwork.m_selCharacterID) : DefineBuddy.DefineNetwork.m_selCharacterID;

		if(!SingletonMonoBehaviour<CharacterSourceMng>.Instance.IsUIImageLoaded(charIdx)){
			SingletonMonoBehaviour<CharacterSourceMng>.Instance.DownloadCharacterUIImage(charIdx);
		}
		lstCharIdx.Add(charIdx);

		for(int i = 0 ; i < listRecord.Count ; i++ ){

			charIdx = listRecord[i].player.characterId;
			if (!lstCharIdx.Contains(charIdx))
			{
				if(!SingletonMonoBehaviour<CharacterSourceMng>.Instance.IsUIImageLoaded(charIdx)){
					SingletonMonoBehaviour<CharacterSourceMng>.Instance.DownloadCharacterUIImage(charIdx);
				}
				lstCharIdx.Add(charIdx);
			}
		}
		// Waits until every needed portrait has loaded before building any character.
		for(int i = 0 ; i < lstCharIdx.Count ; i++ ){
			while(!SingletonMonoBehaviour<CharacterSourceMng>.Instance.IsUIImageLoaded(lstCharIdx[i]))
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		comCellRacerState state = listSetRacer[listRacerInfo.Count-1].listRacerState[0];
		
		LoadCharacter(state.rootCharacter.transform, DefineBuddy.DefineNetwork.m_selCharacterID.ToString() ,DefineBuddy.DefineNetwork.m_SelCharacterPart1,DefineBuddy.DefineNetwork.m_SelCharacterPart2,DefineBuddy.DefineNetwork.m_SelCharacterPart3,1,40,1000);
		
		for(int i = 0 ; i < listRecord.Count ; i++ ){
			// listRecord is filled in racer order, so record i belongs to cell i+1. Racers without
			// a valid replay shift this mapping.
			state = listSetRacer[listRacerInfo.Count-1].listRacerState[i+1];
			EventBinaryRecorderData recordData  = listRecord[i];
			// Recorded characters store a base index, and the table key is that index plus 10000.
			string strChId = (recordData.player.characterId+10000).ToString();
			LoadCharacter(state.rootCharacter.transform, strChId ,recordData.arParts[0],recordData.arParts[1],recordData.arParts[2],1,40,1000);
		}
	}

	void LoadBotLogicData(){
		string jsonLogic = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(m_nStageId.ToString()).m_ReplayLogic;
		var dict = Json.decode(jsonLogic) as Dictionary<string,object>;
		botLogicData = Json.decodeObject<BotLogicData>(dict);
	}

	IEnumerator RaceStart(){
		
		m_nStageId = DefineBuddy.DefineNetwork.m_mapID;
		m_nStageIndx = m_nStageId - 60000;
		
		// All racer layouts are hidden; CreateRacerInfo shows only the one that matches the racer
		// count.
		for(int i = 0; i < listSetRacer.Count ; i ++ ){
			listSetRacer[i].go.SetActive(false);
		}
		LoadBotLogicData();

		// Bot replays come from PrefabsPoolMng, so its loading must finish before racers are set
		// up.
		while(!PrefabsPoolMng.Instance.bLoaded){
			yield return new WaitForSeconds(0.3f);
		}

		if(DefineBuddy.DefineNetwork.m_bServerMode)
		{
			StartCoroutine(DefineBuddy.DefineNetwork.RequestRaceStartMessage(m_nStageId.ToString(),ConnectedRaceStart,CancelledRaceStart));
		}else{
			
			DT_MapData_Info mapInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(m_nStageId.ToString());
			
			if(mapInfo != null)
			{
				DefineBuddy.DefineNetwork.m_strThemeName = mapInfo.m_ThemeName;
				DefineBuddy.DefineNetwork.m_strStageName = mapInfo.m_StageName;
				DefineBuddy.DefineNetwork.m_strMapFile = mapInfo.m_MapFile.ToString();
				DefineBuddy.DefineNetwork.m_strThemeFile = mapInfo.m_ThemeFile;
				DefineBuddy.DefineNetwork.m_strThemeNum = mapInfo.m_ThemeNumber;
				DefineBuddy.DefineNetwork.m_strStageNum = mapInfo.m_StageNumber;
			}
			// Offline mode fills the stage fields from the local map table, then continues the
			// same way as a server success.
			ConnectedRaceStart(null);
		}	
		
		yield return null;
	}

	private void ConnectedRaceStart(BuddyRunPacket.Response.CResponeCommon respone ){
		Debug.Log("Success Race Start for network.");

		PlayerPrefs.SetInt("ToyRaceMapID",m_nStageId);
		CreateRacerInfo();
		
		StartCoroutine(RaceLoad());
	}
	private void CancelledRaceStart(){
		Debug.LogWarning("Failed Race Start for network");
	}
	public void MyRacerInfo(){
		comCellRacerState state = listSetRacer[listRacerInfo.Count-1].listRacerState[0];
		state.labelNick.text = DefineBuddy.DefineNetwork.m_userID;
		if(DefineBuddy.DefineNetwork.m_userFacebookID != 0){
			SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook,SNSInterface.PictureSize.Large,DefineBuddy.DefineNetwork.m_userFacebookID.ToString(),state.userPhoto.renderer.material,callGetPicture);
			state.emptyPhoto.SetActive(false);
			state.userPhoto.SetActive(true);
		}else{
			state.emptyPhoto.SetActive(true);
			state.userPhoto.SetActive(false);
		}
	}
	public void OtherRacerInfo(int indx, RacerInfo racer){
		comCellRacerState state = listSetRacer[listRacerInfo.Count-1].listRacerState[indx];
		state.labelLoading.gameObject.SetActive(false);

		if(racer.data == null)
		{
			state.emptyPhoto.SetActive(true);
			state.userPhoto.SetActive(false);
			LoadUserReplay(state, racer.replay,racer.nick);
			return;
		}

		// Account type 0 shows the placeholder, 4 keeps the cell as it is, and any other type
		// loads a Facebook picture.
		switch(racer.data.OuterAccountType){
		case 0:							// None
			state.emptyPhoto.SetActive(true);
			state.userPhoto.SetActive(false);
			break;
		case 4:							// Bot
			break;
		default:
			SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook,SNSInterface.PictureSize.Large, racer.data.OuterAccountID,state.userPhoto.renderer.material,callGetPicture);
			state.emptyPhoto.SetActive(false);
			state.userPhoto.SetActive(true);
			break;
		}

		LoadUserReplay(state, racer.data.ReplayData,racer.nick);

	}

	public comCellRacerState CreateCellRacer(){
		comCellRacerState state = null;

		return state;
	}


	void callGetPicture(Texture2D picture, Material mat)
	{
		try{
			mat.SetTexture("_MainTex",picture);
		}catch(Exception err)
		{
			UnityEngine.Debug.LogError(err.ToString());
		}
	}


	void LoadCharacter(Transform root,string characterId, int p1,int p2, int p3,float scale = 1.0f, float downPos = 40.0f, int depth = 1000){

		if(!SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(characterId) )
			return;

		if(root.childCount>0)
		{
			// i-- and i++ cancel out, so child 0 is destroyed each time until none are left.
			for(int i = 0; i < root.childCount ; i-- ,i++)
			{
				DestroyImmediate(root.GetChild(i).gameObject);
			}
		}

		// 인물 로딩
		CharacterSourceMng.CharacterResourceInfo info = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[characterId];
		CharacterSource cha = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(characterId);
		GameObject obj = cha.gameObject;
		obj.transform.parent = root;
		obj.transform.localScale = Vector3.one * scale;
		obj.transform.localPosition = Vector3.zero + Vector3.down*downPos;
		cha.SetUIDepth(depth);
		// SetUILayer takes the UI layer's index, not a mask.
		cha.SetUILayer(LayerMask.NameToLayer("UI"));

		int charIdx = Convert.ToInt32(characterId);
		// Character keys are offset by 10000, so a key below that gives a negative table index.
		int baseIdx = charIdx - 10000;
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(cha,DefineBuddy.DefineCharacter.m_listCharacter[baseIdx].listPartsTypes[0].name, p1);
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(cha,DefineBuddy.DefineCharacter.m_listCharacter[baseIdx].listPartsTypes[1].name, p2);
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(cha,DefineBuddy.DefineCharacter.m_listCharacter[baseIdx].listPartsTypes[2].name, p3);
		
		cha.uiRootDummy.gameObject.SetActive(true);
		cha.PlayAnimation(AniType.MoveUp_UI.ToString());
	}


	void LoadUserReplay(comCellRacerState state, byte[] data,string nick){

		if(data != null)
		{
			EventBinaryRecorder binary = new EventBinaryRecorder();
			if(binary.Import(data,data.Length))
			{
				// A nickname from the bot table overrides the name stored in the replay.
				if(!string.IsNullOrEmpty(nick))
				{
					binary.recordData.player.name = nick;
				}
				state.labelNick.text = binary.recordData.player.name;

				// Only replays that import successfully are recorded, so listRecord can be shorter
				// than the opponent list.
				listRecord.Add(binary.recordData);
			}
		}
	}

	private string GetMissionDescription(){
		int stageMissionID = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(DefineBuddy.DefineNetwork.m_mapID -60000).m_StageMissionID;
		string description = string.Empty;
		// Only Korean and English are handled; any other language returns an empty description and
		// leaves the label as it is.
		switch(DefineBuddy.DefineNetwork.m_Language)
		{
		case DefineBuddy.ToyRaceLanguage.KOREA:
			// Escaped "\n" sequences from the table are turned into real line breaks.
			description = SingletonMonoBehaviour<DataTableManager>.Instance.GetMissionInfo(stageMissionID.ToString()).m_MissionDescription.Replace("\\n","\n");
			labelStageMission.text = description;
			break;
		case DefineBuddy.ToyRaceLanguage.ENGLISH:
			description = SingletonMonoBehaviour<DataTableManager>.Instance.GetMissionInfo(stageMissionID.ToString()).m_MissionDescription_ENG.Replace("\\n","\n");
			labelStageMission.text = description;
			break;
		}
		return description;
	}
}
