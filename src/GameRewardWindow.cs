using UnityEngine;
using UnityEngine.Advertisements;

using DefineBuddy;
using BuddyRunPacket.Response;


/// <summary>
/// Result screen. PlayMaker FSMs call its handlers in a chain: mission, then stars, then coins,
/// then retry, then OK. The tutorial skips the star and retry steps. A watched rewarded video
/// doubles the coins.
/// </summary>
public class GameRewardWindow : ObserverComponent {
	
	//=====================================================================================
	// Variables
	//=====================================================================================
	
	public PlayMakerFSM fsm;
	
	public GameObject oneMissionGroup;
	public UILabel missionLabel;
	public UILabel missionProgressLabel;
	
	public GameObject twoMissionGroup;
	public UILabel missionLabel_2_1;
	public UILabel missionProgressLabel_2_1;
	public UILabel missionLabel_2_2;
	public UILabel missionProgressLabel_2_2;

	public UISprite missionSprite;
	public UISprite starRewardSprite;
	
	public PlayMakerFSM missionFsm;
	public PlayMakerFSM starFsm;
	public PlayMakerFSM coinFsm;
	public PlayMakerFSM retryFsm;
	public PlayMakerFSM okFsm;
	public bool isTutorial;	
	public Color starFailedSpriteColor = Color.gray;
	public UICamera camUIDialog;
	public UIButton adButton;
	public GameObject disabledAdBtn;
	public GameObject doubleCoinEffect;

    public GameObject heartNumObj;
    public UILabel heartNumLabel;

	private bool alreadyClearedMission;
	private bool endedCoin;
	
	private bool twoMission {
		get;
		set;
	}
	
	
	
	//=====================================================================================
	// Method
	//=====================================================================================
	
	//-------------------------------------------------------------------------------------
	//
	// Event handler
	//
	//-------------------------------------------------------------------------------------
	
	protected override void RegistToObserver() {
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnEndGoal, PlayMng.Event.EndHeroineGoalProc);
	}
	
	protected override void DeregistFromObserver() {
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.EndHeroineGoalProc);
		}
	}
	
	private void OnEndGoal(object result) {

		if(isTutorial) {
			if(SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance != null) {
				SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogScene("result");
			}

			missionFsm.FsmVariables.GetFsmBool("complete").Value = false;
			fsm.SendEvent("START_RESULT");
			missionFsm.SendEvent("INITIATE");
			okFsm.SendEvent("INITIATE");
		}
		else {
			alreadyClearedMission = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.alreadyClearedMission;


			// FlurryLog
			int mapNumber = DefineNetwork.m_mapID;
			// Turns the map id into a one-based stage number for analytics. For example, id 60000
			// becomes stage 1 and 60004 becomes stage 5.
			mapNumber = mapNumber - 60000 + 1;

			// A first-time clear is logged only when the mission was not cleared before and
			// progress is at 100%.
			if(!alreadyClearedMission && (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.missionPersent >= 1.0f)) {
				SingletonMonoBehaviour<FlurryMng>.Instance.FlurryLogEvent("Stage Clear "+mapNumber); 
				SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent("In Game", "Stage Clear"+mapNumber, "Stage Clear"+mapNumber, 5);
			}

			string missionText = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.missionText;
			twoMission = missionText.Contains("\n");
			
			
			
			
			
			if(twoMission == true) {
				twoMissionGroup.SetActive(true);
				oneMissionGroup.SetActive(false);
				
				string [] splitedMission = missionText.Split(new string[] { "\n" }, System.StringSplitOptions.None);
				if(splitedMission.Length != 2) {
					throw new UnityException("Invalid mission text: " + missionText);
				}
				
				if(missionLabel_2_1 != null) {
					missionLabel_2_1.text = splitedMission[0];
				}
				
				if(missionLabel_2_2 != null) {
					missionLabel_2_2.text = splitedMission[1];
				}

				if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isVisibleMissionProgress) {
					MultipleMissionObject multiple = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.getMissionObject as MultipleMissionObject;
					if(multiple == null) {
						throw new UnityException("MultipleMissionObject is null.");
					}
					
					MissionObject[] missionObjs = multiple.getMissionObjs;
					
					if(missionObjs == null) {
						throw new UnityException("Mission object array is null.");
					}
					
					if(missionObjs.Length != 2) {
						throw new UnityException("Not two mission.");
					}
					
					if(missionProgressLabel_2_1 != null) {
						missionProgressLabel_2_1.gameObject.SetActive(missionObjs[0].visibleProgress);
					}
					
					if(missionProgressLabel_2_2 != null) {
						missionProgressLabel_2_2.gameObject.SetActive(missionObjs[1].visibleProgress);
					}
					
					if(missionObjs[0].visibleProgress == true) {
						if(alreadyClearedMission == true) {
							missionProgressLabel_2_1.text = missionObjs[0].maxNum + " / " + missionObjs[0].maxNum;
						}
						else {
							missionProgressLabel_2_1.text = missionObjs[0].curNum + " / " + missionObjs[0].maxNum;
						}
					}
					
					if(missionObjs[1].visibleProgress == true) {
						if(alreadyClearedMission == true) {
							missionProgressLabel_2_2.text = missionObjs[1].maxNum + " / " + missionObjs[1].maxNum;
						}
						else {
							missionProgressLabel_2_2.text = missionObjs[1].curNum + " / " + missionObjs[1].maxNum;
						}
					}
				}
				else {
					// Unlike the null-checked labels above, these two labels must be assigned.
					missionProgressLabel_2_1.gameObject.SetActive(false);
					missionProgressLabel_2_2.gameObject.SetActive(false);
				}
			}
			else {
				oneMissionGroup.SetActive(true);
				twoMissionGroup.SetActive(false);
				
				missionLabel.text = missionText;
				missionProgressLabel.gameObject.SetActive(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isVisibleMissionProgress);

				if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isVisibleMissionProgress) {
					if(alreadyClearedMission == true) {
						missionProgressLabel.text = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.maxMissionNum + " / " + SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.maxMissionNum;
					}
					else {
						missionProgressLabel.text = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.curMissionNum + " / " + SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.maxMissionNum;
					}
				}
			}
			
			
			DT_MapData_Info mapinfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(DefineNetwork.m_mapID.ToString()); 

            int missionIndex = mapinfo.m_StageMissionID;
            DT_MissionList_Info missionInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetMissionInfo(missionIndex.ToString());
			
			if(missionSprite != null) {
				missionSprite.spriteName = missionInfo.m_MissionIconFileName;
			}
			
			
            int rewardStarIndex = mapinfo.m_StageRewardID;
            DT_Reward_ThreeStar_Info rewardStarInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetRewardStarInfo(rewardStarIndex.ToString());

            if (rewardStarInfo.m_RewardTypeID == 1000)
            {
                int num = rewardStarInfo.m_RewardValue;
                heartNumLabel.text = num.ToString();
                heartNumObj.SetActive(true);
            }
            else
            {
                heartNumObj.SetActive(false);
            }

            if (starRewardSprite != null) {
				int rewardStarIndex2 = mapinfo.m_StageRewardID;
				DT_Reward_ThreeStar_Info rewardStarInfo2 = SingletonMonoBehaviour<DataTableManager>.Instance.GetRewardStarInfo(rewardStarIndex2.ToString());
				
				starRewardSprite.spriteName = rewardStarInfo2.m_ImageFileName;

				// The star reward icon is shown at full color only after all three stars were
				// earned on an earlier play; otherwise it uses the failed tint.
				starRewardSprite.color = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.alreadyClearedStar >= 3 ? Color.white : starFailedSpriteColor;
			}
			
			
			

			// The all-star event is logged only when this run brings the stage to three stars for
			// the first time.
			if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.alreadyClearedStar < 3 && 
			   SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.starNum >= 3) {

				SingletonMonoBehaviour<FlurryMng>.Instance.FlurryLogEvent("All Star"+mapNumber); 
				SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogEvent("In Game", "All Star"+mapNumber, "All Star"+mapNumber, 5);
			}

			// The FSM values must be set before the INITIATE events below, so each FSM starts from
			// the stored mission state and star count.
			missionFsm.FsmVariables.GetFsmBool("complete").Value = alreadyClearedMission;
			starFsm.FsmVariables.GetFsmInt("startStar").Value = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.alreadyClearedStar;


			if(SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance != null) {
				SingletonMonoBehaviour<GoogleAnalyticsMng>.Instance.LogScene("result");
			}

			fsm.SendEvent("START_RESULT");
			missionFsm.SendEvent("INITIATE");
			starFsm.SendEvent("INITIATE");
			retryFsm.SendEvent("INITIATE");
			okFsm.SendEvent("INITIATE");
		}

	}

	private void OnEndShow() {
		if(isTutorial) {
			missionFsm.FsmVariables.GetFsmBool("complete").Value = true;
			missionFsm.SendEvent("START_RESULT");
			return;
		}

		// A mission that was already cleared plays its own animation instead of the pass/fail
		// result.
		if(alreadyClearedMission == true) {
			missionFsm.SendEvent("ALREADY_CLEARED");
			return;
		}
		
		// The mission counts as complete only if the heroine did not retire and progress reached
		// 100%.
		missionFsm.FsmVariables.GetFsmBool("complete").Value = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.isRetire == false && SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.missionPersent >= 1.0f;
		missionFsm.SendEvent("START_RESULT");
	}

	private void OnMissionEnd() {
		if(isTutorial) {
			coinFsm.FsmVariables.GetFsmInt("coin").Value = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.coin;
			coinFsm.SendEvent("START_RESULT");
			return;
		}
		
		starFsm.FsmVariables.GetFsmInt("gotStar").Value = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.starNum;
		starFsm.SendEvent("START_RESULT");
	}
	
	
	private void OnStarEnd() {
		coinFsm.FsmVariables.GetFsmInt("coin").Value = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.coin;
		coinFsm.SendEvent("START_RESULT");
	}
	
	
	private void OnCoinEnd() {
		// Marks that the coin count-up has ended, so a later ad reward does not start the retry
		// step a second time.
		endedCoin = true;

		if(isTutorial) {
			okFsm.gameObject.SetActive(true);
			okFsm.SendEvent("START_RESULT");
			return;
		}

        retryFsm.gameObject.SetActive(true);
		retryFsm.SendEvent("START_RESULT");
	}
	
	
	private void OnRetryEnd() {
		okFsm.gameObject.SetActive(true);
		okFsm.SendEvent("START_RESULT");
	}
	
	private void ShowAd() {
		// Does nothing if no ad is ready. Touch input stays locked until the video callback, or
		// the reward request, ends.
		if(Advertisement.IsReady()) {
			LockTouchEvent();
			
			Advertisement.Show("rewardedVideoZone", new ShowOptions {
				resultCallback = result => {
					switch(result)
					{
					case ShowResult.Failed:
						UnlockTouchEvent();
						break;
					case ShowResult.Skipped:
						UnlockTouchEvent();
						break;
					case ShowResult.Finished:
						UnlockTouchEvent();
						
						// In server mode the server grants the reward and returns the total.
						// Offline, the run's coins are added once more, doubling them.
						if(DefineBuddy.DefineNetwork.m_bServerMode == true) {
							StartCoroutine(DefineBuddy.DefineNetwork.RequestAdViewReward(ConnectedWatch, FailedWatch, SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.coin));
						}
						else {
							DefineBuddy.DefineNetwork.m_coins += SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.coin;
							ConnectedWatch(null);
						}
						
						break;
					}
				}
			});
		}
	}
	
	/// <summary>
	/// Reply can be null (offline path); the server total is applied only when the reply has the
	/// commercial reward type.
	/// </summary>
	private void ConnectedWatch(BuddyRunPacket.Response.CResponeCommon respone) {
		CResonseCommercialReward watchAdMovie = respone as BuddyRunPacket.Response.CResonseCommercialReward;
		if(watchAdMovie != null)
			DefineNetwork.m_coins = watchAdMovie.TotalMoney;

		
		// Disables the ad button so the reward can be taken only once, then counts coins up to
		// twice the run's amount.
		adButton.isEnabled = false;
		disabledAdBtn.SetActive(true);
		doubleCoinEffect.SetActive(true);
		coinFsm.FsmVariables.GetFsmInt("targetCoin").Value = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.coin * 2;
		coinFsm.SendEvent("INCREASE");

		// If the video finished before the coin animation ended, the chain moves on here so the
		// retry and OK buttons still appear.
		if(!endedCoin) {
			OnCoinEnd();
		}

		UnlockTouchEvent();
	}
	
	private void FailedWatch() {
		UnlockTouchEvent();
	}
	
	private void LockTouchEvent() {
		// While an ad runs, the dialog camera only takes events from the Default layer, which
		// blocks the result buttons on the GameResult layer.
		camUIDialog.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	}
	
	private void UnlockTouchEvent() {
		camUIDialog.eventReceiverMask = 1 << LayerMask.NameToLayer("GameResult");
	}
}
