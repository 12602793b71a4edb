using UnityEngine;
using System;
using DefineBuddy;
using BuddyRunPacket.Response;

public class GetStageList : MonoBehaviour {
	public GameObject	resStage;
	public GameObject	resPath;
	public Transform	trsRootMyCharacter;
	public UIScrollView listScrollView;
	public UIGrid		rootList;
	public UILabel		labelRoundTimeCount;
	public UISprite		sprLeague;
	public UISprite		sprFuelGaugeBackgound;
	public UISprite		sprFuelGaugeBar;
	public UILabel		labelFuel;
	public bool			bTest;
	public float		characterDwonPos;
	public SetupUIBG setupUIBG;
	
	public int stageCount = 7;
	public float waveHeight = 125.0f;
	public float characterScale = 1.0f;
	public int characterDepth = 100;

	System.Collections.Generic.List<comStageState> listStageState = new System.Collections.Generic.List<comStageState>();
	
	bool				bUpdate;
	float				curTimeDelta;
	PlayMakerFSM		fsmStarter;
	string[]			arOuterAccountType;
	string[]			arOuterAccountID;
	string[]			arStages;
	string[]			arRecordCount;
	string[]			arTime;
	CharacterSource		charSource;
	string				characterId;
	int					parts1;
	int					parts2;
	int					parts3;
	bool				bStarter;
	
	/// <summary>
	/// Rebuilds the stage row from arStages, arRecordCount and arOuterAccountType, which must hold
	/// at least stageCount entries; any exception is only logged.
	/// </summary>
	void InitStageList() {
		try {
			// The i--, i++ pair keeps i at 0, so each pass removes the head entry until the list
			// is empty.
			for(int i=0; i<listStageState.Count; i--, i++) {
				// The photo material is destroyed by hand because each stage owns a material that
				// the profile picture callback writes into.
				DestroyImmediate(listStageState[i].goPhoto.renderer.material);
				rootList.RemoveChild(listStageState[i].transform);
				DestroyImmediate(listStageState[i].gameObject);
				listStageState.RemoveAt(i);
			}
			listStageState.Clear();
			
			rootList.Reposition();
			
			for(int i=0; i<stageCount; i++) {
				GameObject objStage = Instantiate(resStage) as GameObject;
				rootList.AddChild(objStage.transform);
				objStage.transform.localScale = Vector3.one;
				comStageState state = objStage.GetComponent<comStageState>();
				listStageState.Add(state);
				state.fsm.FsmVariables.GetFsmInt("mapId").Value = Convert.ToInt32(arStages[i]);
				// The first stage is always unlocked.
				if (i == 0) {
					state.goMarkerActive.SetActive(true);
					state.goMarkerAlarm.SetActive(false);
					state.goMarkerLocked.SetActive(false);
					state.fsm.FsmVariables.GetFsmBool("locked").Value = false;
					
				} else {
					// A later stage is locked while the stage before it has a record count of "0".
					if (arRecordCount[i-1].Equals("0")) {
						state.goMarkerActive.SetActive(false);
						state.goMarkerAlarm.SetActive(false);
						state.goMarkerLocked.SetActive(true);
						state.fsm.FsmVariables.GetFsmBool("locked").Value = true;
					} else {
						state.goMarkerActive.SetActive(true);
						state.goMarkerAlarm.SetActive(false);
						state.goMarkerLocked.SetActive(false);
						state.fsm.FsmVariables.GetFsmBool("locked").Value = false;
					}
				}
				// The photo is shown only when the account type is non-empty, not "0" and not "4";
				// for "4" neither marker is changed from the prefab.
				if (arOuterAccountType[i].Equals("0") || string.IsNullOrEmpty(arOuterAccountType[i])) {
					state.goEmptyPhoto.SetActive(true);
					state.goPhoto.SetActive(false);
				} else if (!arOuterAccountType[i].Equals("4")) {
					state.goEmptyPhoto.SetActive(false);
					state.goPhoto.SetActive(true);
					// The ID array may be shorter than the type array, so the request is skipped
					// when there is no ID at this index.
					if (arOuterAccountID.Length > i) {
						SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, arOuterAccountID[i], state.goPhoto.renderer.material, callGetPicture);
					}
				}
			}
		
			// Every even-indexed stage is raised by waveHeight, giving a zigzag; for example,
			// indices 0, 2 and 4 go up by 125.
			for(int i=0; i<rootList.GetChildList().Count; i++) {
				float sizeY = (i%2==0) ? waveHeight : 0.0f;
				rootList.GetChild(i).localPosition += Vector3.up*sizeY;
			}
			
			// Each path piece is placed halfway between child 1 of two neighbouring stages and
			// rotated to face the next one. The angle is negated when the next stage is lower,
			// because Vector3.Angle never returns a negative value.
			for(int i=0; i<rootList.GetChildList().Count-1; i++) {
				Vector3 v_start		= rootList.GetChild(i).GetChild(1).position;
				Vector3 v_end 		= rootList.GetChild(i+1).GetChild(1).position;
				Vector3 v_direc		= v_end - v_start;
				float angle			= Vector3.Angle(Vector3.right, v_direc.normalized);
				angle				= (Vector3.Dot(Vector3.up, v_direc.normalized) > 0.0f) ? angle : -angle;
				Vector3 v_staff		= (v_start + v_direc*0.5f);
				
				GameObject objStaff = Instantiate(resPath, Vector3.zero, Quaternion.identity) as GameObject;
				objStaff.transform.parent = rootList.GetChild(i);
				objStaff.transform.localScale = Vector3.one;
				objStaff.transform.position = v_staff;
				objStaff.transform.RotateAround(objStaff.transform.position, Vector3.forward, angle );
			}
			
			// Scrolling is only turned on for eight or more stages.
			if (stageCount < 8) {
				listScrollView.enabled = false;
			} else {
				listScrollView.enabled = true;
			}
			
		} catch (Exception e) {
			Debug.LogError(e);		
		}
	}
	
	void callGetPicture(Texture2D picture, Material mat) {
		try {
			mat.SetTexture("_MainTex", picture);
		} catch(Exception e) {
			Debug.LogError(e);
		}
	}
	
	/// <summary>
	/// Handles the round info response. Fields are split on commas, and the end time is cut at the
	/// first '.'.
	/// </summary>
	void connectedGetStageList(CResponeCommon respone) {
		Debug.Log("Success. can get list stage info from network");
		try {
			CResponseRoundMapInfo roundInfo = respone as CResponseRoundMapInfo;
			arTime					= roundInfo.RoundEndTime.Split('.');
			labelRoundTimeCount.text= arTime[0];
			arStages				= roundInfo.MapID.Split(',');
			stageCount				= arStages.Length;
			arRecordCount			= roundInfo.MapRecordTime.Split(',');
			arOuterAccountType		= roundInfo.OuterAccountType.Split(',');
			arOuterAccountID		= roundInfo.OuterAccountID.Split(',');
			
			sprLeague.spriteName	= SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(DefineNetwork.m_userLeagueKey.ToString()).m_LevelIconName;
			DefineNetwork.m_strThemeNum = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(arStages[0]).m_ThemeNumber;
			DefineNetwork.m_strThemeName = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(arStages[0]).m_ThemeName;
			setupUIBG.SetupBackgroundMain(arStages[0]);
			//캐릭터 정보 셋팅 (레벨, 캐릭터종류?, 캐릭터_피스)
			DefineNetwork.m_selCharacterID		= roundInfo.CharKey;
			DefineNetwork.m_selCharacterLevel	= roundInfo.CharacterLevel;
			// The character index is the key minus 10000. LoadCharacter uses the same offset.
			DefineCharacter.m_selCharacterIndex	= roundInfo.CharKey - 10000;
			characterId 						= roundInfo.CharKey.ToString();
			DefineNetwork.m_SelCharacterPart1	= parts1 = roundInfo.Part1;
			DefineNetwork.m_SelCharacterPart2	= parts2 = roundInfo.Part2;
			DefineNetwork.m_SelCharacterPart3	= parts3 = roundInfo.Part3;
			// Runs before the fuel is computed and after characterId and the parts are set,
			// because LoadCharacter reads them.
			LoadCharacter(characterScale, characterDwonPos, characterDepth);
			DefineNetwork.m_selCharacterFuel 	= DefineCharacter.GetCurrentFuel(roundInfo.CharKey, roundInfo.NowFuel, roundInfo.FuelUpdateTime);
			int fuelCurrMax			= DefineNetwork.m_selCharacterFuel;
			int fuelMax 			= SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(roundInfo.CharKey.ToString()).m_MaxFuel;
			DefineNetwork.sb.AppendFormat("{0} / {1}", fuelCurrMax, fuelMax);
			labelFuel.text			= DefineNetwork.sb.ToString();
			// The shared StringBuilder is cleared after each use so that the next caller starts
			// with it empty.
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
			if (fuelMax <= fuelCurrMax) {
				sprFuelGaugeBar.width=sprFuelGaugeBackgound.width;
			} else {
				// For example, 3 of 10 fuel on a 200 px background gives 30 percent, so the bar is
				// 60 px wide.
				float percent		= (float)fuelCurrMax / (float)fuelMax * 100.0f;
				int width			= (int)(((float)sprFuelGaugeBackgound.width*percent) / 100.0f);
				// A bar of 6 px or less is hidden.
				if (width > 6) {
				sprFuelGaugeBar.gameObject.SetActive(true);
				sprFuelGaugeBar.width	= width;
				} else {
					sprFuelGaugeBar.gameObject.SetActive(false);
				}
			}
			
			// Runs after the theme and character are set. Its own exceptions are logged inside it.
			InitStageList();
			
			// The starter event is sent only once, after the first successful response. This also
			// starts the countdown in Update.
			if (bStarter) {
				bStarter = false;
				fsmStarter.SendEvent("Event_In");
				bUpdate = true;
			}
		} catch (Exception e) {
			Debug.LogError(e);
		}
	}
	
	void cancelledGetStageList() {
		Debug.LogWarning("Can not get list stage info from network");
		// Failing to get the list logs the player out.
		SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event>.Instance.Logout(false);
	}
	
	void SearchFsmStarter() {
		PlayMakerFSM[] arFsms = this.GetComponentsInParent<PlayMakerFSM>();
		for(int i=0; i<arFsms.Length; i++) {
			if (arFsms[i].FsmName.Equals("FSM_Starter")) {
				fsmStarter = arFsms[i];
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		SearchFsmStarter();
		bStarter = true;
		if (bTest) {
			InitStageList();
		}
	}
	
	void Init() {
		if (!bTest)
			StartCoroutine(DefineNetwork.RequestGetListStage(connectedGetStageList, cancelledGetStageList));
	}
	
	// Update is called once per frame
	void Update () {
		try {
			if (!bUpdate)
				return;
			
			curTimeDelta		+= Time.deltaTime;
			if (curTimeDelta >= 1.0f) {
				// The remainder is kept instead of being reset, so frame time is not lost.
				curTimeDelta--;
				arTime				= labelRoundTimeCount.text.Split(':');
				int sec				= Convert.ToInt32(arTime[2])-1;
				int min				= Convert.ToInt32(arTime[1]);
				int hor				= Convert.ToInt32(arTime[0]);
				if (sec < 0) {
					sec = 59;
					min--;
					if (min < 0) {
						min = 59;
						hor--;
						if (hor < 0) {
							hor = 0;
							min = 0;
							sec = 0;
						}
					}
				}
				DefineNetwork.sb.AppendFormat("{0:D2}:{1:D2}:{2:D2}",hor,min,sec);
				labelRoundTimeCount.text= DefineNetwork.sb.ToString();
				DefineNetwork.m_strRoundTime 	= DefineNetwork.sb.ToString();
				DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
			}
		} catch(Exception e) {
			Debug.LogError(e);		
		}		
		
	}
	
	
	/// <summary>
	/// Does nothing if the character's resources are not loaded. The parts are equipped using the
	/// first three part types of the character index (key minus 10000).
	/// </summary>
	public void LoadCharacter(float scale = 1.0f, float downPos = 10.0f, int depth = 100) {
		if (!SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(characterId)) {
			return;
		}
		if (trsRootMyCharacter.childCount > 0) {
			// The i--, i++ pair keeps i at 0, and the loop repeats while childCount is above 0.
			for(int i=0; i<trsRootMyCharacter.childCount; i--, i++) {
				DestroyImmediate(trsRootMyCharacter.GetChild(i).gameObject);
			}
		}
		CharacterSourceMng.CharacterResourceInfo mgr = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[characterId];
		
		charSource					= SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(characterId);
		GameObject objChr			= charSource.gameObject;
		objChr.transform.parent		= trsRootMyCharacter;
		objChr.transform.localScale	= Vector3.one*scale;
		objChr.transform.localPosition= Vector3.zero + (Vector3.down*(downPos));

		charSource.SetUIDepth(depth);
		charSource.SetUILayer(gameObject.layer);

		int getCharacter = Convert.ToInt32(characterId);
		int num = getCharacter-10000;
			SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[num].listPartsTypes[0].name, parts1, -1);
			SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[num].listPartsTypes[1].name, parts2, -1);
			SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[num].listPartsTypes[2].name, parts3, -1);
				charSource.uiRootDummy.gameObject.SetActive(true);
	}
}
