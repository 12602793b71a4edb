using System;
using System.Collections.Generic;
using UnityEngine;
using DefineBuddy;

/// <summary>
/// Scrolls the stage map horizontally in cells of cellWidth, keeps only the theme under the screen
/// centre active, and shows an edge arrow when the player's flag is off screen.
/// </summary>
public class comStageScroller : MonoBehaviour {
	public List<comThemeStageList> listTheme = new List<comThemeStageList>();
	public int countThemeCells = 3;			// theme이 SCROLL 되는 개수
	public PlayMakerFSM	fsmOpenDialog;
	public PlayMakerFSM	fsmBlur;
	public PlayMakerFSM fsmStageInfo;
	public GameObject	goStageDialog;
	public Transform	trsMyFlag;
	public Transform	trsMyLastFlag;
	public Transform	trsLeftMyFlag;
	public Transform	trsRightMyFlag;
	public UIScrollView scrollViewMap ;

	public int		currentLeftCell;		// 현재 화면상 왼쪽 cell
	public int		currentCenterCell;		// 현재 화면상 중앙 cell
	public int		currentRightCell;		// 현재 화면상 오른쪽 cell
	float	cellWidth;				// cell 1개 크기
	Transform scrollTrs;			// 스크롤 컨텐츠에 있는 scrollView Component의 Transform

	/// <summary>
	/// Offset of both flags above the stage pad they are parented to.
	/// </summary>
	Vector3 myFlagLocalPos = new Vector3(0, 0.35f, 0);
	Vector3 myFlagScrollPos = Vector3.zero;
	Vector3 myFlagSearchPos = Vector3.zero;
	Vector3 currScrollPos = Vector3.zero;

	bool	bSearchingFlag = false;
	float	deltaScrolling = 0;
	float	speedScale = 3;

	int lastPlayIndex = 0;

	void Start () {
		// Fixed cell width in scroll units; all cell, theme and limit maths below depends on it.
		cellWidth = 1920;
		scrollTrs = scrollViewMap.transform;

		// Stage ids are stored as 60000 plus a zero-based stage index, so 60003 gives index 3.
		if (PlayerPrefs.HasKey("ToyRaceMapID"))
		{
			lastPlayIndex = PlayerPrefs.GetInt("ToyRaceMapID") - 60000;
		}
		else
		{
			// With nothing saved, the last-played stage is the newest unlocked one, and that
			// choice is saved at once.
			lastPlayIndex = DefineNetwork.m_listStageRecordData.Count - 1;
			PlayerPrefs.SetInt("ToyRaceMapID", lastPlayIndex + 60000);
		}

		for (int i = 0; i < listTheme.Count; i++)
		{
			InitStage(i);
		}
	}
	
	void Update () {
		CheckCell();
		CheckingMyFlagInView();

		// 발판 자동 스크롤
		UpdateSearchingFlag();
	}

	/// <summary>
	/// Starts a lerp from the current scroll position to the player's flag, clamped to the map.
	/// </summary>
	void SearchFlag()
	{
		bSearchingFlag = true; 
		currScrollPos = scrollTrs.localPosition;
		myFlagSearchPos = myFlagScrollPos;

		// 리미트 처리
		float limit = -(cellWidth * listTheme.Count * countThemeCells - cellWidth);
		if (myFlagSearchPos.x > 0)
			myFlagSearchPos = Vector3.zero;
		else if (myFlagSearchPos.x < limit)
			myFlagSearchPos.Set(limit, 0, 0);
	}

	void UpdateSearchingFlag()
	{
		if (!bSearchingFlag)
			return;

		// With speedScale 3 the lerp finishes in about a third of a second.
		deltaScrolling += Time.deltaTime * speedScale;    
    
		if (deltaScrolling >= 1) 
			deltaScrolling = 1; 
      
		// On the last step it snaps exactly to the target and stops, so Update no longer moves the
		// scroll.
		if (deltaScrolling >= 1)
		{
			scrollTrs.localPosition = myFlagSearchPos;
			deltaScrolling = 0; 
			bSearchingFlag = false; 
		}
		else
		{
			scrollTrs.localPosition = Vector3.Lerp(currScrollPos, myFlagSearchPos, deltaScrolling); 
		}
	}

	void CheckingMyFlagInView()
	{
		// Arrows are left unchanged while auto-scrolling so they do not flicker.
		if (bSearchingFlag)
			return;

		// The visible band is one cell wide, plus a 125-unit margin on each side.
		float right = scrollTrs.localPosition.x + cellWidth * 0.5f + 125.0f;
		float left = scrollTrs.localPosition.x - cellWidth * 0.5f - 125.0f;
		if (myFlagScrollPos.x < right && myFlagScrollPos.x > left)
		{
			if(trsLeftMyFlag.gameObject.activeSelf)
			{
				trsLeftMyFlag.gameObject.SetActive(false);
			}
			if(trsRightMyFlag.gameObject.activeSelf)
			{
				trsRightMyFlag.gameObject.SetActive(false);
			}
		}
		else 
		{
			// A flag position lower than the band shows the right arrow, and a higher one the left
			// arrow, because scroll x is the negative of map x.
			if (myFlagScrollPos.x < left)
			{
				if(!trsRightMyFlag.gameObject.activeSelf)
				{
					trsRightMyFlag.gameObject.SetActive(true);
				}
				if(trsLeftMyFlag.gameObject.activeSelf)
				{
					trsLeftMyFlag.gameObject.SetActive(false);
				}
			}

			if (myFlagScrollPos.x > right)
			{
				if(trsRightMyFlag.gameObject.activeSelf)
				{
					trsRightMyFlag.gameObject.SetActive(false);
				}
				if(!trsLeftMyFlag.gameObject.activeSelf)
				{
					trsLeftMyFlag.gameObject.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Wires each stage pad's FSM to the shared dialogs, places the flags, and sets friend photos,
	/// stars and the locked or unlocked state for one theme; a theme index out of range does
	/// nothing.
	/// </summary>
	void InitStage(int theme)
	{
		if (theme < listTheme.Count)
		{
			comThemeStageList stageTheme = listTheme[theme];
            for (int i = 0; i < stageTheme.listStageState.Count; i++)
			{
                // nStartStageNum is one-based, so stageNum is a zero-based index into the stage
                // record list.
                int stageNum = stageTheme.nStartStageNum - 1 + i;

                stageTheme.listStageState[i].fsm.FsmVariables.GetFsmGameObject("goBlur").Value = this.fsmBlur.gameObject;
                stageTheme.listStageState[i].fsm.FsmVariables.GetFsmGameObject("goOpenDialog").Value = this.fsmOpenDialog.gameObject;
                stageTheme.listStageState[i].fsm.FsmVariables.GetFsmGameObject("goGetStageInfo").Value = this.fsmStageInfo.gameObject;
				stageTheme.listStageState[i].fsm.FsmVariables.GetFsmGameObject("goStageDialog").Value = this.goStageDialog;
                stageTheme.listStageState[i].fsm.FsmVariables.GetFsmInt("stageId").Value = 60000 + stageNum;

                // The newest unlocked stage is the last entry in the stage record list.
                if (DefineNetwork.m_listStageRecordData.Count - 1 == stageNum)
				{	// 마이 발판
					trsMyFlag.parent = stageTheme.listStageState[i].transform.parent;
					trsMyFlag.localPosition = myFlagLocalPos;
					// Turning it off and on again restarts its components after the reparent.
					trsMyFlag.gameObject.SetActive(false);
					trsMyFlag.gameObject.SetActive(true);
					Vector3 pos = new Vector3(stageTheme.listStagePosition[i].x, 0, 0);
					Vector3 pos2 = new Vector3(stageTheme.trsBezierRoot.localPosition.x, 0, 0);
					// Scroll position that centres this pad: the pad's curve x is scaled by 540
					// and added to the offsets of the curve root, the theme and its parent, then
					// negated.
					myFlagScrollPos = -(pos * 540 + pos2 + stageTheme.transform.localPosition + stageTheme.transform.parent.localPosition);

					CheckLastMapCleared(trsMyFlag.gameObject);
				}
				
				if (lastPlayIndex == stageNum)
				{	// 마지막 플레이 발판
					trsMyLastFlag.parent = stageTheme.listStageState[i].transform.parent;
					trsMyLastFlag.localPosition = myFlagLocalPos;
					Vector3 pos = new Vector3(stageTheme.listStagePosition[i].x, 0, 0);
					Vector3 pos2 = new Vector3(stageTheme.trsBezierRoot.localPosition.x, 0, 0);
					// Opens the map centred on the last-played stage, clamped to the same limits
					// SearchFlag uses.
					scrollTrs.localPosition = -(pos * 540 + pos2 + stageTheme.transform.localPosition + stageTheme.transform.parent.localPosition);

					// 리미트 처리
					float limit = -(cellWidth * listTheme.Count * countThemeCells - cellWidth);
					if (scrollTrs.localPosition.x > 0)
						scrollTrs.localPosition = Vector3.zero;
					else if (scrollTrs.localPosition.x < limit)
						scrollTrs.localPosition = new Vector3(limit, 0, 0);
					
					// Must run after the scroll position is set, because it picks the active theme
					// from that position.
					CheckCurrentThemeStage();
				}

                // Hidden by default; shown only when the friend data has an entry for this stage
                // id.
                stageTheme.listStageState[i].goFriends.SetActive(false);
                BuddyRunPacket.Response.FriendStageInfoData friendStageInfoData;
                if (DefineNetwork.m_dicStageFriendData.Count > 0 &&
                    DefineNetwork.m_dicStageFriendData.TryGetValue(60000 + stageNum, out friendStageInfoData))
                {

				stageTheme.listStageState[i].goFriends.SetActive(true);
                    stageTheme.listStageState[i].texFriendPhoto.gameObject.SetActive(true);
                    // Only account type 1 asks Facebook for a photo; for other types the photo
                    // object is still shown, without a new texture.
                    if (friendStageInfoData.LastOuterAccountType == 1)
                    {
					SNSMng.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, friendStageInfoData.LastOuterAccountID, 
						stageTheme.listStageState[i].texFriendPhoto, callGetPicture);
				}
                }


                // Stages up to the record count are unlocked and show their saved stars.
                if (stageNum < DefineNetwork.m_listStageRecordData.Count)
				{	// 활성화
					stageTheme.listStageState[i].goActive.SetActive(true);
					stageTheme.listStageState[i].goDeactive.SetActive(false);
                    stageTheme.listStageState[i].InitStar(DefineNetwork.m_listStageRecordData[stageNum].starCount);
				}
				else
				{	// 비할성화
					stageTheme.listStageState[i].goActive.SetActive(false);
					stageTheme.listStageState[i].goDeactive.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// A pending stage-clear flag is used once: it is reset here and passed to the flag's FSM as
	/// bOpenStage.
	/// </summary>
	void CheckLastMapCleared(GameObject obj)
	{
		if(DefineNetwork.m_bStageCleared)
        { 
			DefineNetwork.m_bStageCleared =false;
			PlayMakerFSM fsm = obj.GetComponent<PlayMakerFSM>();
			if(fsm != null)
			{
				fsm.FsmVariables.GetFsmBool("bOpenStage").Value = true;
			}
		}
	}

	void CheckCurrentThemeStage()
	{
		// Cells are numbered from 1; adding half a cell rounds to the nearest cell, so x = -2880
		// gives cell 2.
		currentCenterCell = (int)((-scrollTrs.localPosition.x + cellWidth / 2) / cellWidth) + 1;
		// Theme index, from zero, of the centre cell; cells 1 to 3 belong to theme 0.
		int theme = (currentCenterCell - 1) / countThemeCells;

		for(int i =0 ; i<listTheme.Count ; i++)
		{
			DisableThemeStage(i);
		}
		
		ActivateThemeStage(theme);
	}

	/// <summary>
	/// Runs every frame to work out the left, centre and right cells from the scroll x and turn
	/// theme objects on or off near the edges.
	/// </summary>
	void CheckCell()
	{
		currentCenterCell = (int)((-scrollTrs.localPosition.x + cellWidth / 2) / cellWidth) + 1;
		currentLeftCell = (int)(-scrollTrs.localPosition.x / cellWidth) + 1;
		currentRightCell = (int)((-scrollTrs.localPosition.x + cellWidth) / cellWidth) + 1;

		CenterCellChecking(currentCenterCell);
		LeftCellChecking(currentLeftCell);
		RightCellChecking(currentRightCell);

		int theme = ((currentCenterCell - 1) / countThemeCells);
		ActivateThemeStage(theme);
	}

	void CenterCellChecking(int cell)
	{
		// This uses a literal 3, not countThemeCells, so the cases line up with theme edges only
		// while countThemeCells stays 3.
		int area = cell % 3;
		int currentTheme = (cell - 1) / countThemeCells + 1; 
		int prevTheme = (cell - 1) / countThemeCells - 1;

		switch (area)
		{
		case 0:
			UnloadThemeStage(prevTheme);
			LoadThemeStage(currentTheme);
			break;

		case 1:
			UnloadThemeStage(currentTheme);
			LoadThemeStage(prevTheme);
			break;

		case 2:
			break;
		}
	}
	
	void LeftCellChecking(int cell)
	{
		int area = cell % 3;
		int currentTheme = (cell - 1) / countThemeCells + 1; 
		int prevTheme = (cell - 1) / countThemeCells - 1;
		
		switch (area)
		{
		// The left edge is on the last cell of a theme, so the next theme is switched on ahead of
		// time.
		case 0:
			ActivateThemeStage(currentTheme);
			break;
			
		// The left edge is on the first cell of a theme, so the theme two back is switched off.
		case 1:
			DisableThemeStage(prevTheme);
			break;
			
		case 2:
			break;
		}
	}
	
	void RightCellChecking(int cell)
	{
		int area = cell % 3;
		int currentTheme = (cell - 1) / countThemeCells + 1; 
		int prevTheme = (cell - 1) / countThemeCells - 1;
		
		switch (area)
		{
		case 0:
			DisableThemeStage(currentTheme);
			break;
			
		case 1:
			ActivateThemeStage(prevTheme);
			break;
			
		case 2:
			break;
		}
	}

	void LoadThemeStage(int theme)
	{
	}

	void UnloadThemeStage(int theme)
	{
	}

	void ActivateThemeStage(int theme)
	{
		// Out-of-range theme indexes, including the negative ones from the edge maths, are
		// ignored.
		if (theme >= 0 && theme < listTheme.Count && !listTheme[theme].gameObject.activeSelf)
			listTheme[theme].gameObject.SetActive(true);
	}

	void DisableThemeStage(int theme)
	{
		if (theme >= 0 && theme < listTheme.Count && listTheme[theme].gameObject.activeSelf)
			listTheme[theme].gameObject.SetActive(false);
	}

	void callGetPicture(Texture2D picture, UITexture tex)
	{
		// Errors from the picture callback are logged so they do not go up into the SNS code.
		try
		{
			tex.mainTexture = picture;
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
	}
}
