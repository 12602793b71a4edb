using UnityEngine;
using DefineBuddy;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene script for the stage record screen: lays out one row per stage, fades in each row's stars
/// with a running total, then shows the rank grade and its reward. Feed posts to Facebook and shows
/// the feed reward once the server confirms it.
/// </summary>
public class SetupRecord : MonoBehaviour
{
	public bool bTest = false;
	public GameObject objTestDataTable;
	public GameObject resStageRecord;
	public UIScrollView scrollViewStageRecord;
	public PlayMakerFSM fsmAniManager;
	public PlayMakerFSM fsmTotalStar;
	public GameObject objTotalStar;
	public UILabel labelTotalStar;
	public float waitFadeInStarTime = 0.15f;
	public Vector3 scrollviewStartPosition;
	public float waitScrollTime = 0.2f;
	public float waitScrollStartTime = 0.5f;

	private float heightStageRecord;

	public List<PlayMakerFSM> listStageRecord = new List<PlayMakerFSM>();
	private Vector3 pos = Vector3.zero;
	private int totalStar = 0;
	private int feedIndx = 0;

	BuddyRunPacket.Response.StageRecord[] arStageRecord;
	/// <summary>
	/// Keeps the server's per-stage records. AnimationStarFadeIn reads them by row index, so row i
	/// must match stage i.
	/// </summary>
	void recordConnected( BuddyRunPacket.Response.CResponseStageRecord record )
	{
		arStageRecord = record.RecordData;
	}
	void recordCancled()
	{

	}

	/// <summary>
	/// Rows are built only after the record request finishes, so row creation never runs ahead of
	/// the data. In test mode the local data table is enabled instead and given one second to load.
	/// </summary>
	IEnumerator Start()
	{
		if(bTest)
		{
			DefineNetwork.m_bPatchMode = false;
			objTestDataTable.SetActive(true);
			yield return new WaitForSeconds (1.0f);
		}
		else
		{
			yield return StartCoroutine(DefineNetwork.RequestRoundRecordMessage(0, recordConnected, recordCancled ));
		}
		objTotalStar.gameObject.SetActive(false);

		UIWidget widgetStageRecord = resStageRecord.GetComponent<UIWidget>();
		// Row height sets both the vertical spacing between rows and the scroll step used later.
		heightStageRecord = widgetStageRecord.height;

		for(int i =0;i<SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount();i++)
		{
			CreateStageRecord(i);
		}
	}

	void CreateStageRecord(int indx)
	{
		GameObject record_stage = Instantiate (resStageRecord) as GameObject;

		if (record_stage == null) 
		{
			DebugLog.e("error. not create resources");
			return;
		}

		record_stage.name = resStageRecord.name;
		record_stage.transform.parent = scrollViewStageRecord.transform;
		record_stage.transform.localScale = Vector3.one;

		// Rows stack downward from the start position. For example, with a height of 80, row 3
		// sits 240 below the start.
		pos.Set(scrollviewStartPosition.x, scrollviewStartPosition.y - (heightStageRecord * indx), scrollviewStartPosition.z);
		record_stage.transform.localPosition = pos;

		PlayMakerFSM fsm = record_stage.GetComponent<PlayMakerFSM> ();

		// The shared builder is cleared right after each use, so the next caller always starts
		// with an empty buffer.
		DefineNetwork.sb.AppendFormat("STAGE {0}", indx+1);
		fsm.FsmVariables.GetFsmString("stageNum").Value = DefineNetwork.sb.ToString();
		DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);

		listStageRecord.Add(fsm);
	}

	IEnumerator AnimationStarFadeIn()
	{
		// Test
		int count = 0;
		if(bTest)
		{
			count = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount();
		}
		else
		{
            // Outside test mode the loop length is the server record count, while listStageRecord
            // has one row per map in the table. The server must not return more records than there
            // are rows.
            count = arStageRecord != null ? arStageRecord.Length : 0;
		}
		// ~Test
		
		for(int i=0; i<count; i++)
		{
			// Test
			int starNum = 0;
			if(bTest)
			{
				starNum = Random.Range(1, 4);
			}
			else
			{
				starNum = arStageRecord[i].ResultReward;
			}
			// ~Test

			// fade in star
			listStageRecord[i].FsmVariables.GetFsmInt("StarNum").Value = starNum;
			listStageRecord[i].SendEvent("Event_FadeInStar");

			// total star fade in
			if(objTotalStar.gameObject.activeSelf == false)
			{
				objTotalStar.gameObject.SetActive(true);
			}

			totalStar += starNum;
			labelTotalStar.text = totalStar.ToString();
			fsmTotalStar.SendEvent("Event_Ani");


			// After every tenth row the view scrolls up by at most ten rows. For example, with 25
			// rows, the scroll after row 20 moves only 5 rows.
			if( (i+1) % 10 == 0)
			{
				yield return new WaitForSeconds(waitScrollStartTime);

				int cnt = listStageRecord.Count - (i+1) < 10 ? listStageRecord.Count - (i+1) : 10  ;
				float y = scrollViewStageRecord.transform.localPosition.y + (heightStageRecord*cnt);

				fsmAniManager.FsmVariables.GetFsmFloat("scrollPos").Value = y;
				fsmAniManager.FsmVariables.GetFsmFloat("scrollTime").Value = waitScrollTime ;
				fsmAniManager.SendEvent("Event_Scroll");


				yield return new WaitForSeconds(waitScrollTime);
			}
			else
			{
				yield return new WaitForSeconds(waitFadeInStarTime);
			}

		}

#region New Record Grade

		// Record ids start at 220000, and the offset from that base indexes the record table.
		// Lower ids are raised to the base, so the index is never negative.
		if ( DefineNetwork.m_recordId < 220000)
		{
			DefineNetwork.m_recordId = 220000;
		}
		int indx = DefineNetwork.m_recordId - 220000;
		
		if(bTest)
		{
	    	indx = Random.Range(0, SingletonMonoBehaviour<DataTableManager>.Instance.GetRecordCount());
		}

		// 이미지
		fsmAniManager.FsmVariables.GetFsmString("gradeRecord").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetRecordInfo(indx).m_RankIconFileName;
		DefineNetwork.sb.AppendFormat("{0}_off", SingletonMonoBehaviour<DataTableManager>.Instance.GetRecordInfo(indx).m_RankIconFileName);
		fsmAniManager.FsmVariables.GetFsmString("gradeRecordOff").Value = DefineNetwork.sb.ToString();
		DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);

		// 리그 레벨
		int leagueId = SingletonMonoBehaviour<DataTableManager>.Instance.GetRecordInfo(indx).m_PlayerLeagueID;
		fsmAniManager.FsmVariables.GetFsmString("leagueLevel").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(leagueId.ToString()).m_LevelIconName;

		// 보상 개수
		fsmAniManager.FsmVariables.GetFsmString("rewardValue").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetRecordInfo(indx).m_RewardValue.ToString();
		fsmAniManager.FsmVariables.GetFsmInt("typeReward").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetRecordInfo(indx).m_RewardItemID;

		fsmAniManager.SendEvent("Event_RecordStateAni");


#endregion
	}

	void LoadScene()
	{
		SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event>.Instance.ChangeScene( SCENESTATE.MAIN, true );
	}

	/// <summary>
	/// Posts only for a logged-in Facebook account, where the id is non-zero. feedIndx is stored so
	/// the reward response can label the same feed entry.
	/// </summary>
	void Feed()
	{
		if ( DefineNetwork.m_idFaceBook != 0 )
		{
			// Uses the same id-to-index offset as the grade display, but without the floor to
			// 220000.
			int idx = DefineNetwork.m_recordId - 220000;
			
			// FindName
			feedIndx = SingletonMonoBehaviour<DataTableManager>.Instance.GetRecordInfo(idx).m_RewardRank;

			// Feed
			SingletonMonoBehaviour<SNSMng>.Instance.Feed (	callbackFeedConnected, 
				callbackFeedCancelled, 
				callbackFeedError, 
				
				SingletonMonoBehaviour<DataTableManager>.Instance.GetFacebookFeedInfo(feedIndx).m_FacebookTitle,
				SingletonMonoBehaviour<DataTableManager>.Instance.GetFacebookFeedInfo(feedIndx).m_FaceBookDescription,
				SingletonMonoBehaviour<DataTableManager>.Instance.GetFacebookFeedInfo(feedIndx).m_FacebookPicture,
				SingletonMonoBehaviour<DataTableManager>.Instance.GetServerAddressInfo(0).m_AppstoreURL );
		}
	}

	void callbackFeedConnected()
	{
		DebugLog.m("success feed");
		// In case of succeeding facebook feed, send request to server
		StartCoroutine(DefineNetwork.RequestFacebookFeedMessage(responeFeedReward, responeFeedCancelled));
	}

	// Facebook feed was canceled.
	void callbackFeedCancelled()
	{
		DebugLog.m("canclled feed");
	}

	void callbackFeedError( string error )
	{
		DebugLog.e(error);
	}
	
	/////////////////////////////////////////////////////////////////////////////////
	// Response
	void responeFeedReward(BuddyRunPacket.Response.CResponeCommon respone)
	{
		DebugLog.m("Respone Feed Reward Success");
		
		// The heart total is updated only when the response has the Facebook reward type. The
		// reward animation plays either way.
		BuddyRunPacket.Response.CResponseFacebookReward result = respone as BuddyRunPacket.Response.CResponseFacebookReward;
		if( result != null )
		{
			DefineNetwork.m_hearts = result.TotalHeart;
		}

		// reward 
		DefineNetwork.sb.AppendFormat("+ {0}", SingletonMonoBehaviour<DataTableManager>.Instance.GetFacebookFeedInfo(feedIndx).m_FeedRewardValue);
		fsmAniManager.FsmVariables.GetFsmString("feedReward").Value = DefineNetwork.sb.ToString();
		DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);

		fsmAniManager.SendEvent("Event_FeedReward");
	}
	
	void responeFeedCancelled()
	{
		DebugLog.m("Respone Feed Reward Cancelled");
	}
}
