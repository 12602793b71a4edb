using UnityEngine;

/// <summary>
/// Shows the stage mission icon and its progress counters, either one counter or two for a
/// two-condition mission.
/// </summary>
public class 
MissionIconSprite : ObserverComponent
{
	public bool isTutorial = false;						/**< Tutorial 여부 */

	public UISprite missionSprite;
	public GameObject root;
	public UILabel missionLabel;
	public UILabel missionLabel_1;							/**< Multiple mission label */
	public UILabel missionLabel_2;	

	bool twoMission = false;
	private bool isCleared = false;

	private MissionObject[] arMo;						/**< Mission Object array */
	private int prevCurMissionNum;						/**< Previous mission number */
	private int prevCurMissionNum_1;					/**< Two mission 1 condition number */
	private int prevCurMissionNum_2;					/**< Two mission 2 condition number */
	private UILabel label1;
	private UILabel label2;

	protected override void Start()
	{
		base.Start();

		if ( isTutorial )
			return;

		
		// A stage already cleared always shows its counters as full.
		isCleared = DefineBuddy.DefineNetwork.isClearedStage( DefineBuddy.DefineNetwork.m_mapID );

		DT_MapData_Info mapData = SingletonMonoBehaviour< DataTableManager >.Instance.GetMapData( DefineBuddy.DefineNetwork.m_mapID.ToString() );
		int missionId = mapData.m_StageMissionID;
		DT_MissionList_Info missionInfo = SingletonMonoBehaviour< DataTableManager >.Instance.GetMissionInfo( missionId.ToString() );

		if( missionSprite != null )
			missionSprite.spriteName = missionInfo.m_MissionIconFileName;

		// Check two mission.
		string text = PlayMng.Instance.missionText;
		// A line break in the mission text is what marks a two-condition mission.
		twoMission = text.Contains( "\n" );

		if ( twoMission == false )
		{
			missionLabel_1.gameObject.SetActive( false );
			missionLabel_2.gameObject.SetActive( false );

			missionLabel.gameObject.SetActive( PlayMng.Instance.isVisibleMissionProgress && isTutorial == false );

			prevCurMissionNum = PlayMng.Instance.curMissionNum;

			if ( PlayMng.Instance.isVisibleMissionProgress && isTutorial == false )
			{
				if ( isCleared )
				{
					missionLabel.text = "(" + PlayMng.Instance.maxMissionNum + "/" + PlayMng.Instance.maxMissionNum + ")";
				}
				else
				{
					missionLabel.text = "(" + PlayMng.Instance.curMissionNum + "/" + PlayMng.Instance.maxMissionNum + ")";
				}
			}
		}
		else if ( twoMission == true )
		{
			missionLabel.gameObject.SetActive( false );
			missionLabel_1.gameObject.SetActive( false );
			missionLabel_2.gameObject.SetActive( false );

			// Get mission object.
			MultipleMissionObject mmo = PlayMng.Instance.getMissionObject as MultipleMissionObject;
			if ( mmo == null )
				throw new UnityException( "MultipleMissionObject is null." );

			// Get mission object array.
			arMo = mmo.getMissionObjs;
			if ( arMo == null )
				throw new UnityException( "Mission object array is null." );

			// Check mission count.
			if ( arMo.Length != 2 )
				throw new UnityException( "Not two mission." );

			// Set label pointer.
			if ( arMo[ 0 ].visibleProgress == false || arMo[ 1 ].visibleProgress == false )
			{
				// When only one condition shows its progress, it takes the single main label and
				// the other label reference stays null.
				if ( arMo[ 0 ].visibleProgress == true )
					label1 = missionLabel;
				else if ( arMo[ 1 ].visibleProgress == true )
					label2 = missionLabel;
			}
			else
			{
				// Both conditions visible: each gets its own label.
				label1 = missionLabel_1;
				label2 = missionLabel_2;
			}

			// Set label visible status.
			if ( label1 != null ) label1.gameObject.SetActive( arMo[ 0 ].visibleProgress );
			if ( label2 != null ) label2.gameObject.SetActive( arMo[ 1 ].visibleProgress );

			prevCurMissionNum_1 = arMo[ 0 ].curNum;
			prevCurMissionNum_2 = arMo[ 1 ].curNum;

			{
				if ( label1 != null )
				{
					if ( isCleared || arMo[ 0 ].complete)
					{
						label1.text = "(" + arMo[ 0 ].maxNum + " / " + arMo[ 0 ].maxNum + ")";
					}
					else
					{
						label1.text = "(" + arMo[ 0 ].curNum + " / " + arMo[ 0 ].maxNum + ")";
					}

				}

				if ( label2 != null )
				{
					if ( isCleared || arMo[ 1 ].complete )
					{
						label2.text = "(" + arMo[ 1 ].maxNum + " / " + arMo[ 1 ].maxNum + ")";
					}
					else
					{
						label2.text = "(" + arMo[ 1 ].curNum + " / " + arMo[ 1 ].maxNum + ")";
					}
				}
			}
		}
	}

	/// <summary>
	/// Regist observer.
	/// </summary>
	protected override void RegistToObserver()
	{
		// Regist observer of "Heroine Goal" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.HeroineGoal);
		// Retiring hides the icon just as finishing does.
		PlayMng.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.RetireHeroine);
	}

	/// <summary>
	/// Deregist observer.
	/// </summary>
	protected override void DeregistFromObserver()
	{
		if (PlayMng.Instance != null)
		{
			// Deregist observer of "Heroine Goal" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.RetireHeroine);
		}
	}

	/// <summary>
	/// Heroine Goal event handler.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnHeroineGoalIn(object result)
	{
		root.SetActive(false);
	}

	void Update()
	{
		if ( isTutorial )
			return;

		// isCleared is read only once in Start, so clearing the stage mid-race does not change
		// this value.
		bool cleared = isCleared;

		if ( twoMission == false )
		{
			if ( PlayMng.Instance.isVisibleMissionProgress == false )
				return;

			// Update mission number.

			if ( cleared )
			{
				missionLabel.text = "(" + PlayMng.Instance.maxMissionNum + "/" + PlayMng.Instance.maxMissionNum + ")";

				return;
			}

			// The text is rebuilt only when the count changes, to avoid building a new string
			// every frame.
			if ( prevCurMissionNum == PlayMng.Instance.curMissionNum )
				return;

			missionLabel.text = "(" + PlayMng.Instance.curMissionNum + "/" + PlayMng.Instance.maxMissionNum + ")";

			prevCurMissionNum = PlayMng.Instance.curMissionNum;
		}
		else
		{
			// Update mission number.
			if ( arMo[ 0 ].visibleProgress )
			{
				if ( cleared || arMo[ 0 ].complete )
				{
					label1.text = "(" + arMo[ 0 ].maxNum + " / " + arMo[ 0 ].maxNum + ")";

				}
				else
				{
					if ( prevCurMissionNum_1 != arMo[ 0 ].curNum )
					{
						label1.text = "(" + arMo[ 0 ].curNum + " / " + arMo[ 0 ].maxNum + ")";

						prevCurMissionNum_1 = arMo[ 0 ].curNum;
					}
				}
			}

			if ( arMo[ 1 ].visibleProgress )
			{
				if ( cleared || arMo[ 1 ].complete )
				{
							label2.text = "(" + arMo[ 1 ].maxNum + " / " + arMo[ 1 ].maxNum + ")";
				}
				else
				{
					if ( prevCurMissionNum_2 != arMo[ 1 ].curNum )
					{
						label2.text = "(" + arMo[ 1 ].curNum + " / " + arMo[ 1 ].maxNum + ")";

						prevCurMissionNum_2 = arMo[ 1 ].curNum;
					}
				}
			}
		}
	}

	private void OnDestroy()
	{
		arMo = null;
	}

}
