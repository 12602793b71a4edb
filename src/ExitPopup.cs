using UnityEngine;

/// <summary>
/// Pause popup that shows the stage mission, its progress, the star reward and the stars earned so
/// far; opening it pauses play and closing it resumes.
/// </summary>
public class ExitPopup : ObserverComponent {

	//=====================================================================================
	// Variables
	//=====================================================================================

	public GameObject root;
	public GameObject oneMissionGroup;
	public UILabel missionLabel;
	public UILabel progressLabel;
	public GameObject twoMissionGroup;
	public UILabel missionLabel_2_1;
	public UILabel progressLabel_2_1;
	public UILabel missionLabel_2_2;
	public UILabel progressLabel_2_2;
	public GameObject completeObject;
	public GameObject failedObject;
	public UISprite missionSprite;
	public UISprite starRewardSprite;
	public GameObject[] stars = new GameObject[3];
	public GameObject heartNumObj;
	public UILabel heartNumLabel;
	public bool isTutorial;

	/// <summary>
	/// Set only by the caller's own code paths; while it stays false every Open runs Initiate,
	/// which rebuilds the static mission and reward display.
	/// </summary>
	private bool initiated;

	private bool open;
	
	/// <summary>
	/// True when the mission text holds a line break; Setting reads it, so Initiate must have set
	/// it before the first Setting call.
	/// </summary>
	private bool twoMission {
		get;
		set;
	}




	//=====================================================================================
	// Function
	//=====================================================================================

	//-------------------------------------------------------------------------------------
	//
	// Event handler
	//
	//-------------------------------------------------------------------------------------
	
	protected override void RegistToObserver() {
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnAppReactive, PlayMng.Event.ApplicationReactive);
	}
	
	protected override void DeregistFromObserver() {
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.ApplicationReactive);
		}
	}

	/// <summary>
	/// Opens the popup when the app comes back to the foreground, unless it is already open or the
	/// heroine has reached the goal, so the finish sequence is not paused.
	/// </summary>
	private void OnAppReactive(object result) {
		if(open == true) {
			return;
		}

		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isHeroineGoalin) {
			return;
		}
		
		Open(true);
	}



	//-------------------------------------------------------------------------------------
	//
	// For exit popup
	//
	//-------------------------------------------------------------------------------------
	
	public void Open(bool _open) {
		// The flag is stored before Initiate/Setting run so that a later app-reactivate event sees
		// the popup as open and does nothing.
		open = _open;

		if(open) {
            if(initiated == false) {
			    Initiate();
            }
            else {
                Setting();
            }
		}

		root.SetActive(open);
		
		// Pause is toggled only when it differs from the wanted state, so opening an already
		// paused game or closing an unpaused one does not call Pause again.
		if(open == true && SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isPause == false) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.Pause(true);
		}
		else if(open == false && SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isPause == true) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.Pause(false);
		}
	}

	
	/// <summary>
	/// Loads the mission and star reward data for the current map from the data tables, then fills
	/// in progress through Setting. In tutorial mode no table lookup is done.
	/// </summary>
	private void Initiate() {

        if(isTutorial) {
			Setting();
			return;
		}

        DT_MapData_Info stageMap = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(DefineBuddy.DefineNetwork.m_mapID.ToString());
		int missionIndex = stageMap.m_StageMissionID;
		DT_MissionList_Info missionInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetMissionInfo(missionIndex.ToString());
		int starRewardID = stageMap.m_StageRewardID;
		
		DT_Reward_ThreeStar_Info starReward = SingletonMonoBehaviour<DataTableManager>.Instance.GetRewardStarInfo(starRewardID.ToString());
		// Reward type 1000 shows its reward value as a heart count; any other type hides the heart
		// counter.
		if(starReward.m_RewardTypeID == 1000) {
			int num = starReward.m_RewardValue;
			heartNumLabel.text = num.ToString();
			heartNumObj.SetActive(true);
		}
		else {
			heartNumObj.SetActive(false);
		}

		string missionText = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.missionText;
		
		// One line of mission text means one mission; a single line break means two missions,
		// shown in the two-mission group.
		twoMission = missionText.Contains("\n");



		
		if(twoMission == true) {
			twoMissionGroup.SetActive(true);
			oneMissionGroup.SetActive(false);

			string [] splitedMission = missionText.Split(new string[] { "\n" }, System.StringSplitOptions.None);
			// More than one line break throws, because only two mission slots exist.
			if(splitedMission.Length != 2) {
				throw new UnityException("Invalid mission text: " + missionText);
			}

			if(missionLabel_2_1 != null) {
				missionLabel_2_1.text = splitedMission[0];
			}

			if(missionLabel_2_2 != null) {
				missionLabel_2_2.text = splitedMission[1];
			}
		}
		else {
			oneMissionGroup.SetActive(true);
			twoMissionGroup.SetActive(false);

			if(missionLabel != null) {
				missionLabel.text = missionText;
			}
			
			if(progressLabel != null) {
				progressLabel.gameObject.SetActive(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isVisibleMissionProgress && !isTutorial);
			}
		}






		if(missionSprite != null) {
			missionSprite.spriteName = missionInfo.m_MissionIconFileName;
		}
		
		if(starRewardSprite != null) {
			// Looks up the same star reward row as above a second time, only to get its image
			// name.
			int rewardStarIndex = stageMap.m_StageRewardID;
			DT_Reward_ThreeStar_Info rewardStarInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetRewardStarInfo(rewardStarIndex.ToString());
			
			starRewardSprite.spriteName = rewardStarInfo.m_ImageFileName;
		}

		Setting();
	}
	
	/// <summary>
	/// Refreshes progress, the complete/failed marker and stars on each open, because these change
	/// during play.
	/// </summary>
	private void Setting() {

		if(isTutorial) {
			completeObject.SetActive(false);
			failedObject.SetActive(true);
		}
		else {
			// A stage that is already cleared shows full progress (max / max), whatever the
			// current count is.
			bool clearMap = DefineBuddy.DefineNetwork.isClearedStage(DefineBuddy.DefineNetwork.m_mapID);

			if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isVisibleMissionProgress == true) {
				if(twoMission == true) {
					MultipleMissionObject multiple = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.getMissionObject as MultipleMissionObject;
					if(multiple == null) {
						throw new UnityException("MultipleMissionObject is null.");
					}

					MissionObject[] missionObjs = multiple.getMissionObjs;

					if(missionObjs == null) {
						throw new UnityException("Mission object array is null.");
					}

					// The two-mission layout needs exactly two mission objects, matching the two
					// lines of mission text.
					if(missionObjs.Length != 2) {
						throw new UnityException("Not two mission.");
					}

					if(progressLabel_2_1 != null) {
						progressLabel_2_1.gameObject.SetActive(missionObjs[0].visibleProgress);
					}
					
					if(progressLabel_2_2 != null) {
						progressLabel_2_2.gameObject.SetActive(missionObjs[1].visibleProgress);
					}

					if(missionObjs[0].visibleProgress == true) {
						if(clearMap == true) {
							progressLabel_2_1.text = missionObjs[0].maxNum + " / " + missionObjs[0].maxNum;
						}
						else {
							progressLabel_2_1.text = missionObjs[0].curNum + " / " + missionObjs[0].maxNum;
						}
					}

					if(missionObjs[1].visibleProgress == true) {
						if(clearMap == true) {
							progressLabel_2_2.text = missionObjs[1].maxNum + " / " + missionObjs[1].maxNum;
						}
						else {
							progressLabel_2_2.text = missionObjs[1].curNum + " / " + missionObjs[1].maxNum;
						}
					}
				}
				else {
					if(clearMap == true) {
						progressLabel.text = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.maxMissionNum + " / " + SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.maxMissionNum;
					}
					else {
						progressLabel.text = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.curMissionNum + " / " + SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.maxMissionNum;
					}
				}
			}
			else {
				if(twoMission == true) {
					if(progressLabel_2_1 != null) {
						progressLabel_2_1.gameObject.SetActive(false);
					}

					if(progressLabel_2_2 != null) {
						progressLabel_2_2.gameObject.SetActive(false);
					}
				}
			}

			
			

			// Complete when the stage was cleared before or mission progress has reached 100%
			// (missionPersent >= 1).
			bool missionClear = clearMap || SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.missionPersent >= 1f;
			completeObject.SetActive(missionClear);
			failedObject.SetActive(!missionClear);
		}

		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer != null && isTutorial == false) {
			// Turns on one star object per star earned. stars has three entries, so starNum must
			// stay between 0 and 3; stars already on are never turned off here.
			for(int i = 0 ; i < SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.starNum; ++i) {
				stars[i].SetActive(true);
			}
		}
	}
}
