using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DefineBuddy;
using Prime31;

/// <summary>
/// Main-menu controller: shows coins, hearts and profile photo, loads stage progress from the
/// server or local save, reports milestone achievements and spawns the selected character with its
/// three parts.
/// </summary>
public class comGetMyInfo : MonoBehaviour {

	#region Parameters
	public PlayMakerFSM fsmStarter;
	public comGetCharacter mngCharacter;

	public PlayMakerFSM fsmBlur;
	public PlayMakerFSM fsmOpenDialog;
	public PlayMakerFSM fsmStarRewardDialog;


	public UILabel[] labelCoin;
	public UILabel[] labelHeart;

	public Transform trsRootMyCharacter;

	public GameObject[] emptyPhotoProfile;
	public UITexture[] PhotoProfile;

	public class MyInfoData
	{
		public int coins;
		public int hearts;
		public int selectCharacter;
		public int selectParts1;
		public int selectParts2;
		public int selectParts3;
		public int currentStage;
		public List<CStageData> listStage;
	}

	//owner data
	MyInfoData saveData;

	CharacterSource charSource;
	string characterId;
	int parts1;
	int parts2;
	int parts3;

	bool bGetPicture = false;
	bool bCheckAchievement = false;

	bool bStageInfoSuccess = false;
	#endregion

	/// <summary>
	/// Waits for the cloud load, capped at about 3 seconds (11 polls of 0.3s), then for a profile
	/// picture, before loading stage data and entering the menu FSM.
	/// </summary>
	IEnumerator Start () {

		int waitCount = 0;


		//데이터를 업데이트 받을때 까지 기다린다 3초 이상이면 무조건 진행
		InitPhoto();
		// On timeout the state is forced to Skip, so other code polling loadedComplete also stops
		// waiting.
		while(GoogleplayGameServiceCloudMng.loadedComplete == GoogleplayGameServiceCloudMng.StateLoadCloud.Idle)
		{
			yield return new WaitForSeconds(0.3f);
			waitCount++;
			if(waitCount > 10) // 3초가 넘었어. 그냥 진행
			{
				GoogleplayGameServiceCloudMng.loadedComplete = GoogleplayGameServiceCloudMng.StateLoadCloud.Skip;
				break;
			}
		}
		// bGetPicture is set only by InitPhoto without a Facebook ID or by callGetPicture; if the
		// picture callback never fires, this loop never ends.
		while(!bGetPicture) {
			yield return new WaitForSeconds(0.3f);
		}

		if(DefineNetwork.m_bServerMode)
		{
			yield return StartCoroutine(DefineNetwork.RequestStageInfoList(ConnectedStageInfoList, CancelledStageInfoList));
		}
		else
		{
			//Race가 끝나서 왔는지..
			if(DefineNetwork.m_bRaceEnded && DefineNetwork.isTutorialPlayed())
			{
				// After a finished race the current globals are written over the saved copy, so
				// the race results persist locally.
				saveData = new MyInfoData();
				SaveLocal();
				mngCharacter.SaveLocal();
			}
			else
			{
				LoadLocal();
				mngCharacter.LoadLoacal();
			}

			yield return StartCoroutine(WaitHeroineCharacter());
		}

		// The first-play flag is set and PlayMng is created here, kept across scene loads.
		if(!DefineNetwork.isTutorialPlayed()) {
			PlayerPrefs.SetInt("ToyRaceFirstPlay", 1);
			
			GameObject playMng = PoolManager.Instance.Load("PlayMng") as GameObject;
			playMng = Instantiate(playMng) as GameObject;
			playMng.name = "PlayMng";
			if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
				DontDestroyOnLoad(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.gameObject);
			}
		}

		// The character must be loaded after local or server data has set the selected ID and
		// parts.
		SelectCharacterLoad();
		if(DefineNetwork.m_bStageCleared)
			fsmStarter.SendEvent("Event_ClearedIn");
		else
			fsmStarter.SendEvent("Event_In");


		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Runs every frame from Update until it has reported once while signed in and after server
	/// stage data arrived; the local path never sets bStageInfoSuccess.
	/// </summary>
	void AchievementProcessor()
	{
		if(bCheckAchievement)
			return;

		if(Social.localUser.authenticated && bStageInfoSuccess)
		{
			// Index n-1 is stage n, and state 2 means cleared. Example: 99 records with index 98
			// cleared reports the 99th-stage milestone.
			if(99 <= DefineNetwork.m_listStageRecordData.Count && DefineNetwork.m_listStageRecordData[98].state == 2)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_CHAMPION", 100, CallAchievement);
			}
			if(79 <= DefineNetwork.m_listStageRecordData.Count && DefineNetwork.m_listStageRecordData[78].state == 2)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_HERO", 100, CallAchievement);
			}
			if(59 <= DefineNetwork.m_listStageRecordData.Count && DefineNetwork.m_listStageRecordData[58].state == 2)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_NOBLE", 100, CallAchievement);
			}
			if(39 <= DefineNetwork.m_listStageRecordData.Count && DefineNetwork.m_listStageRecordData[38].state == 2)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_RIVAL", 100, CallAchievement);
			}
			if(19 <= DefineNetwork.m_listStageRecordData.Count && DefineNetwork.m_listStageRecordData[18].state == 2) //첫번째 업적
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_BEGINNER", 100, CallAchievement);
			}

			bCheckAchievement = true;
		}
	}

	void CallAchievement(bool result)
	{
	}

	/// <summary>
	/// Labels are refreshed every frame so coin and heart changes made elsewhere show at once.
	/// </summary>
	void Update () {
		for(int i = 0; i < labelCoin.Length; i++) {
			labelCoin[i].text = DefineNetwork.m_coins.ToString();
		}
		for(int i = 0; i < labelHeart.Length; i++) {
			labelHeart[i].text = DefineNetwork.m_hearts.ToString();
		}

		AchievementProcessor();
	}

	/// <summary>
	/// Consumes the pending star reward once by resetting the flag; without one it ends the starter
	/// FSM instead.
	/// </summary>
	void StarRewardOpenDialog()
	{
		if(DefineNetwork.m_IsStageStarReward == 1)
		{
			DefineNetwork.m_IsStageStarReward = 0;
			fsmBlur.SendEvent("Event_Blur");
			fsmOpenDialog.FsmVariables.GetFsmGameObject("Dialog").Value = fsmStarRewardDialog.gameObject;
			fsmOpenDialog.SendEvent("Event_Open");

			fsmStarRewardDialog.gameObject.SetActive(true);
			fsmStarRewardDialog.FsmVariables.GetFsmString("spriteName").Value = DefineNetwork.m_strStageStarReward;


			DT_Reward_ThreeStar_Info rewardinfo = DataTableManager.Instance.GetRewardStarInfo(DefineNetwork.m_nStageRewardId.ToString());
			if(DefineNetwork.m_Language == ToyRaceLanguage.KOREA)
				fsmStarRewardDialog.FsmVariables.GetFsmString("strRewardName").Value = rewardinfo.m_ItemNameKor;
			else
				fsmStarRewardDialog.FsmVariables.GetFsmString("strRewardName").Value = rewardinfo.m_ItemNameEng;
			
			// Reward type 1000 is shown as hearts with a count; every other type shows only the
			// name.
			if(rewardinfo.m_RewardTypeID == 1000) //하트
			{
				fsmStarRewardDialog.FsmVariables.GetFsmBool("bHearts").Value = true;
				fsmStarRewardDialog.FsmVariables.GetFsmString("heartNum").Value = rewardinfo.m_RewardValue.ToString();
			}
			else
			{
				fsmStarRewardDialog.FsmVariables.GetFsmBool("bHearts").Value = false;
			}
			fsmStarRewardDialog.SendEvent("Event_Init");
		}
		else
		{
			fsmStarter.SendEvent("Event_End");
		}
	}

	/// <summary>
	/// The server returns stages up to the current one; all but the last are marked cleared (2) and
	/// the last open (0), unless the ending flag is set and it is the final map in the table.
	/// </summary>
	void ConnectedStageInfoList(BuddyRunPacket.Response.CResponeCommon respone)
	{
		bool bEnding = false;
		if(PlayerPrefs.HasKey("ToyRaceEnding"))
		{
			bEnding = true;
		}

		// The list is rebuilt from scratch, so the response fully replaces earlier records.
		DefineNetwork.m_listStageRecordData.Clear();


		BuddyRunPacket.Response.CResponseStageInfoList stInfo = respone as BuddyRunPacket.Response.CResponseStageInfoList;
		for(int i = 0; i < stInfo.StageInfoList.Length; i++)
		{
			CStageData stData = new CStageData();
			stData.id = stInfo.StageInfoList[i].MapID;

			if(i != stInfo.StageInfoList.Length - 1) {
				stData.state = 2;
			}
			else {
				if(bEnding && (i == SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount()-1))
				{
					stData.state = 2;
				}
				else
					stData.state = 0;
			}

			stData.starCount = stInfo.StageInfoList[i].StarCount;

			stData.getReward = 0; //여기서는 판단하지 않음.
			stData.liststar.Clear();

			DefineNetwork.m_listStageRecordData.Add(stData);
		}


		DefineNetwork.m_dicStageFriendData.Clear();
		if(stInfo.FriendStageInfoList != null)
		{

			for(int i=0; i < stInfo.FriendStageInfoList.Length; i++)
			{
				// Dictionary.Add throws on a duplicate MapID, which would leave bStageInfoSuccess
				// false.
				DefineNetwork.m_dicStageFriendData.Add(stInfo.FriendStageInfoList[i].MapID, stInfo.FriendStageInfoList[i]);
			}
		}

		bStageInfoSuccess = true;
	}

	void CancelledStageInfoList()
	{
	}


	/// <summary>
	/// With a Facebook ID, every photo slot requests the picture; the first callback releases the
	/// wait in Start.
	/// </summary>
	public void InitPhoto()
	{
		if(DefineNetwork.m_userFacebookID != 0)
		{
			for(int i = 0; i < emptyPhotoProfile.Length; i++) {
				emptyPhotoProfile[i].SetActive(false);
			}

			for(int i = 0; i < PhotoProfile.Length; i++) {
				PhotoProfile[i].gameObject.SetActive(true);
				SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, DefineNetwork.m_userFacebookID.ToString(), PhotoProfile[i], callGetPicture);
			}
		}
		else
		{
			for(int i = 0; i < emptyPhotoProfile.Length; i++) {
				emptyPhotoProfile[i].SetActive(true);
			}

			for(int i = 0; i < PhotoProfile.Length; i++) {
				PhotoProfile[i].gameObject.SetActive(false);
			}

			bGetPicture = true;
		}
	}


	public void SaveLocal()
	{
		// Local saves apply only to offline mode; in server mode the server holds this data.
		if(DefineNetwork.m_bServerMode)
			return;

		saveData.coins = DefineNetwork.m_coins;
		saveData.hearts = DefineNetwork.m_hearts;

		saveData.selectCharacter = DefineNetwork.m_selCharacterID;
		saveData.selectParts1 = DefineNetwork.m_SelCharacterPart1;
		saveData.selectParts2 = DefineNetwork.m_SelCharacterPart2;
		saveData.selectParts3 = DefineNetwork.m_SelCharacterPart3;

		// The save shares the global list instance, and currentStage is just its count.
		saveData.listStage = DefineNetwork.m_listStageRecordData;

		saveData.currentStage = saveData.listStage.Count;


		string myInfoSave = Json.encode(saveData);

		CustomUtils.PlayerPrefs.SetString("SaveDataMyInfo", myInfoSave);
		CustomUtils.PlayerPrefs.Flush();
	}



	public void LoadLocal()
	{
		if(CustomUtils.PlayerPrefs.HasKey("SaveDataMyInfo"))
		{
			string myInfoSave = CustomUtils.PlayerPrefs.GetString("SaveDataMyInfo");

			var dict = Json.decode(myInfoSave) as Dictionary<string, object>; // serialize to Dictionary
			saveData = Json.decodeObject<MyInfoData>(dict); // deserialize to the real class you're using



			DefineNetwork.m_coins = saveData.coins;
			DefineNetwork.m_hearts = saveData.hearts;
			DefineNetwork.m_selCharacterID = saveData.selectCharacter;
			// Character IDs start at 10000, so ID minus 10000 is the character index; for example
			// 10002 is index 2.
			DefineCharacter.m_selCharacterIndex = DefineNetwork.m_selCharacterID - 10000;
			DefineNetwork.m_SelCharacterPart1 = saveData.selectParts1;
			DefineNetwork.m_SelCharacterPart2 = saveData.selectParts2;
			DefineNetwork.m_SelCharacterPart3 = saveData.selectParts3;

			DefineNetwork.m_listStageRecordData = saveData.listStage;
		}
		else
		{
			//초기화 하고 새로 한다.
			saveData = new MyInfoData();

			// New save: hearts get 1000 added, character 0 with its default parts is selected, and
			// one open stage 60000 is added.
			DefineNetwork.m_coins = DefineNetwork.m_coins;
			DefineNetwork.m_hearts += 1000;

			DefineNetwork.m_selCharacterID = 10000;
			DefineCharacter.m_selCharacterIndex = DefineNetwork.m_selCharacterID - 10000;
			DefineNetwork.m_SelCharacterPart1 = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(0).m_DefaultPartsID1;
			DefineNetwork.m_SelCharacterPart2 = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(0).m_DefaultPartsID2;
			DefineNetwork.m_SelCharacterPart3 = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(0).m_DefaultPartsID3;

			CStageData stData = new CStageData();
			stData.id = 60000;
			stData.state = 0;
			stData.starCount = 0;

			stData.getReward = 0; //여기서는 판단하지 않음.
			stData.liststar.Clear();
			DefineNetwork.m_listStageRecordData.Add(stData); //1,2,3...

			// Written at once so the next launch takes the HasKey branch.
			SaveLocal();
		}
	}

	public void SelectCharacterLoad()
	{
		characterId = DefineNetwork.m_selCharacterID.ToString();
		parts1 = DefineNetwork.m_SelCharacterPart1;
		parts2 = DefineNetwork.m_SelCharacterPart2;
		parts3 = DefineNetwork.m_SelCharacterPart3;

		// Menu preview is scaled to 0.9, lowered by 20 and drawn at UI depth 2500.
		LoadCharacter(0.9f, 20, 2500);
	}

	public void LoadCharacter(float scale = 1, float downPos = 10, int depth = 100)
	{
		// Does nothing if the character's resources are not registered yet.
		if (SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(characterId) == false)
		{
			return;
		}
		
		// reload if need
		if (charSource != null && charSource.characterId.ToString() == characterId)
			return;
		
		if (trsRootMyCharacter.childCount > 0)
		{
			// clear out the last children
			for (int i = 0; i < trsRootMyCharacter.childCount; i--, i++)
			{
				DestroyImmediate(trsRootMyCharacter.GetChild(i).gameObject);
			}
		}
		
		CharacterSourceMng.CharacterResourceInfo lastInfo = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[characterId];
		
		charSource = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(characterId);
		
		GameObject go = charSource.gameObject;
		go.transform.parent = trsRootMyCharacter;
		go.transform.localScale = Vector3.one * scale;
		go.transform.localPosition = Vector3.zero + Vector3.down * downPos;
		
		charSource.SetUIDepth(depth);
		charSource.SetUILayer(this.gameObject.layer);

		int checkId = Convert.ToInt32(characterId);
		int nIndex = checkId - 10000;
		
		// Parts types 0 to 2 of this character get parts1 to parts3 in that order.
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[0].name, parts1, -1);
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[1].name, parts2, -1);
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[nIndex].listPartsTypes[2].name, parts3, -1);

		charSource.SetAnimationCullingType(AnimationCullingType.BasedOnRenderers);
		charSource.StopAnimation();
		charSource.PlayAnimation(AniType.MoveUp_UI.ToString());
	}

	/// <summary>
	/// Sets the ready flag even if assigning the texture throws, so Start is not blocked.
	/// </summary>
	void callGetPicture(Texture2D picture, UITexture tex)
	{
		try
		{
			tex.mainTexture = picture;
		}
		catch(Exception e)
		{
			Debug.LogError(e.ToString());
		}
		bGetPicture = true;
	}

	/// <summary>
	/// Saves the language; changing it from a previously saved value triggers a logout.
	/// </summary>
	void SetLanguage(int l)
	{
		bool bChanged = false;
		if(PlayerPrefs.HasKey("ToyRaceLanguage"))
		{
			int prevlang = PlayerPrefs.GetInt("ToyRaceLanguage");
			if(prevlang != l)
				bChanged = true;
		}

		DefineNetwork.m_Language = (ToyRaceLanguage)l;

		PlayerPrefs.SetInt("ToyRaceLanguage", (int)DefineNetwork.m_Language);

		if(bChanged)
		{
			SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event>.Instance.Logout(false);
		}
	}

	void ShowAchievement()
	{
		// When not signed in, this starts sign-in instead of showing the UI.
		if(Social.localUser.authenticated) 
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			if(GooglePlayServiceMng.Instance != null) {
				GooglePlayServiceMng.Instance.Init();
			}
		}
	}

	void GoogleAdsShow()
	{
		GoogleAdsMng.Instance.AdShow();
	}

	void GoogleAdsHide()
	{
		GoogleAdsMng.Instance.AdHide();
	}

	void GoogleAdOnlyHide(bool flag)
	{
		GoogleAdsMng.Instance.bOnlyHide = flag;
	}

	IEnumerator WaitHeroineCharacter()
	{
		if(SingletonMonoBehaviour<CharacterSourceMng>.Instance != null) {
			int charIdx = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CharacterIdToIndex(DefineNetwork.m_selCharacterID);
			if(charIdx >= 0) {
				SingletonMonoBehaviour<CharacterSourceMng>.Instance.DownloadCharacterUIImage(charIdx);
				// Polls every 0.1s with no timeout until the selected character's UI image is
				// loaded.
				while(!SingletonMonoBehaviour<CharacterSourceMng>.Instance.IsUIImageLoaded(charIdx)) {
					yield return new WaitForSeconds(0.1f);
				}
			}
		}
	}
}
