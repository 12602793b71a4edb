using UnityEngine;
using System.Collections.Generic;
using DefineBuddy;
using BuddyRunPacket;
using BuddyRunPacket.Response;

public class comGetRoundRecord : MonoBehaviour
{
    public GameObject goRoundDialog = null;
    public GameObject resCellRoundRank = null;
    public UIGrid rootRoundRankList;
    public UIScrollView scrollViewRoundRank;

    public UILabel labelThemeNum = null;
    public UILabel labelThemeName = null;
    public UILabel labelRoundCounter = null;
    public UISprite sprRoundLeague = null;
    public UILabel labelRoundLeague = null;
    public UILabel labelYourRank = null;
    public UILabel labelYourRankTh = null;

    // cache
    PlayMakerFSM fsmBlur = null;
    PlayMakerFSM fsmDialog = null;

    List<RoundRankerList> listRoundRanker = new List<RoundRankerList>();
    Dictionary<long, RoundRankerList> dicRoundRanker = new Dictionary<long, RoundRankerList>();
    
    /// <summary>
    /// Looks up the blur and dialog FSMs by name among this object and its parents. If a name is
    /// missing, that field stays null.
    /// </summary>
    void SearchPlayMakerFSM()
    {
        PlayMakerFSM [] arFsm = GetComponentsInParent<PlayMakerFSM>();
        for (int i = 0; i < arFsm.Length; i++)
        {
            if (arFsm[i].FsmName.Equals("FSM_Blur"))
                fsmBlur = arFsm[i];
            if (arFsm[i].FsmName.Equals("FSM_Dialog"))
                fsmDialog = arFsm[i];
        }
    }
	// Use this for initialization
	void Start ()
    {
	    // The FSM handles must be found before Request or Connected run, because both send events
	    // through them.
	    SearchPlayMakerFSM();
	}

    void Update()
    {
        // Copies the shared round-time string every frame, so the countdown stays current while
        // the dialog is open.
        UpdateRoundTime();
    }

    void UpdateRoundTime()
    {
        labelRoundCounter.text = DefineNetwork.m_strRoundTime;
    }

    public void Request()
    {
        // Blurs the background first. Cancelled un-blurs it again if the request fails.
        fsmBlur.SendEvent("Event_Blur");
        StartCoroutine(DefineNetwork.RequestGetRoundRecord(new DefineNetwork.GetResponeDelegate(Connected), new DefineNetwork.ConnectedDelegate(Cancelled)));
    }

    /// <summary>
    /// Builds the ranking table from the response and then opens the dialog. Any exception along
    /// the way is logged and the dialog is closed instead of opened.
    /// </summary>
    public void Connected(CResponeCommon respone)
    {
        Debug.Log("Connected network request of RoundRecord");
        try
        {
            goRoundDialog.SetActive(true);
            // Header labels are filled before the ranking is built, so they are already set even
            // if the ranking step throws.
            InitRoundInfo();
            CResponseDivisionInfo divisonInfo = respone as CResponseDivisionInfo;
            // The list and dictionary are not cleared here. DestroyRoundRecord must run before the
            // next response, or the dictionary Add throws on the repeated user keys.
            SortRoundRank(divisonInfo);
            // The player's own key is held as a string and converted to the long used as the
            // dictionary key.
            SetYourRankAcivate(System.Convert.ToInt64(DefineNetwork.m_ukey));
            CreateRoundRank();
            fsmDialog.FsmVariables.GetFsmGameObject("Dialog").Value = goRoundDialog;
            fsmDialog.SendEvent("Event_Open");
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            fsmDialog.FsmVariables.GetFsmGameObject("Dialog").Value = goRoundDialog;
            fsmDialog.SendEvent("Event_Close");
        }
    }

    public void Cancelled()
    {
        Debug.LogWarning("Cancelled network request of RoundRecord");
        fsmBlur.SendEvent("Event_UnBlur");
    }

    public void RepositionRoundRecordScrollView()
    {
        // Removes any running spring animation first, so it cannot pull the panel away from the
        // reset position.
        DestroyImmediate(scrollViewRoundRank.gameObject.GetComponent<SpringPanel>());
        scrollViewRoundRank.transform.localPosition = Vector3.zero;
        // Resetting both the transform and the clip offset returns the scroll view to its top.
        scrollViewRoundRank.panel.clipOffset = Vector2.zero;
    }
    
    public void DestroyRoundRecord()
    {
        listRoundRanker.Clear();
        dicRoundRanker.Clear();
        RepositionRoundRecordScrollView();
    
        // The decrement and increment cancel out, so i stays 0. Child 0 is removed on each pass
        // until no children are left.
        for (int i = 0; i < rootRoundRankList.transform.childCount; i--, i++)
        {
            Transform childcell = rootRoundRankList.transform.GetChild(i);
            rootRoundRankList.RemoveChild(childcell);
            DestroyImmediate(childcell.gameObject);
        }
    }

    /// <summary>
    /// One table row. rank is the 1-based place after sorting.
    /// </summary>
    public struct RoundRankerList
    {
        public int point;
        public int rank;
        public CUserRecord userData;
    }

    void SortRoundRank(CResponseDivisionInfo roundInfo)
    {
        for (int i = 0; i < roundInfo.UserData.Length; i++)
        {
            RoundRankerList roundRanker;
            // This rank is only the arrival index. The loop below assigns the real places after
            // sorting.
            roundRanker.rank = i;
            // The score is firsts minus lasts. For example, 5 first places and 2 last places give
            // 3, and the score can be negative.
            roundRanker.point = roundInfo.UserData[i].FirstGradeCount - roundInfo.UserData[i].LastGradeCount;
            roundRanker.userData = roundInfo.UserData[i];
            listRoundRanker.Add(roundRanker);
        }

        // Sorts by score, highest first. List.Sort is not stable, so players with equal scores can
        // come out in any order.
        listRoundRanker.Sort((RoundRankerList st1, RoundRankerList st2) => 
        {
            if (st1.point == st2.point)
                return 0;
            else if (st1.point > st2.point)
                return -1;
            else
                return 1;
        });
        
        for (int i = 0; i < listRoundRanker.Count; i++)
        {
            RoundRankerList rank;
            // Places are numbered by sorted position, so tied scores still get different places.
            rank.rank = i + 1;
            rank.point = listRoundRanker[i].point;
            rank.userData = listRoundRanker[i].userData;

            // Dictionary.Add throws if the response holds the same UKey twice. Connected catches
            // that and closes the dialog.
            dicRoundRanker.Add(listRoundRanker[i].userData.UKey, rank);
        }
    }
    
    void SetYourRankAcivate(long key)
    {
        RoundRankerList tempRanker;
        // If the player is not in this division, the rank labels keep whatever they showed before.
        if (dicRoundRanker.TryGetValue(key, out tempRanker))
        {
            labelYourRank.text = tempRanker.rank.ToString();
            // The suffix follows the last digit; 11, 12 and 13 take TH.
            switch (tempRanker.rank % 100 / 10 == 1 ? 0 : tempRanker.rank % 10)
            {
                case 1:
                    labelYourRankTh.text = "ST";
                    break;
                case 2:
                    labelYourRankTh.text = "ND";
                    break;
                case 3:
                    labelYourRankTh.text = "RD";
                    break;
                default:
                    labelYourRankTh.text = "TH";
                    break;
            }
        }
    }

    void CreateRoundRank()
    {
        // Cells are created in sorted order, so the grid order matches the places.
        for (int i = 0; i < listRoundRanker.Count; i++)
        {
            CreateCellRoundRank(listRoundRanker[i].userData);
        }
        rootRoundRankList.Reposition();
    }

    void CreateCellRoundRank(CUserRecord userData)
    {
        // The grid parents the cell before its local transform is reset, so the reset values are
        // relative to the grid.
        GameObject goCell = Instantiate(resCellRoundRank) as GameObject;
        rootRoundRankList.AddChild(goCell.transform);
        goCell.name = resCellRoundRank.name;
        goCell.transform.localPosition = Vector3.zero;
        goCell.transform.localRotation = Quaternion.identity;
        goCell.transform.localScale = Vector3.one;

        comCellRoundRecordState state = goCell.GetComponent<comCellRoundRecordState>();



        state.labelLevel.text = DefineRank.GetExpToLevel(userData.Exp).ToString();
        state.labelName.text = userData.NickName;

        for (int i = 0; i < state.arLabelBestCount.Length; i ++)
            state.arLabelBestCount[i].text = userData.FirstGradeCount.ToString();

        for (int i = 0; i < state.arLabelLastCount.Length; i ++)
            state.arLabelLastCount[i].text = userData.LastGradeCount.ToString();

        if (userData.FirstGradeCount > 0)
        {
            state.goBestActive.SetActive(true);
            state.goBestDeactive.SetActive(false);
        }
        else
        {
            state.goBestActive.SetActive(false);
            state.goBestDeactive.SetActive(true);
        }
        
        if (userData.LastGradeCount > 0)
        {
            state.goLastActive.SetActive(true);
            state.goLastDeactive.SetActive(false);
        }
        else
        {
            state.goLastActive.SetActive(false);
            state.goLastDeactive.SetActive(true);
        }

        // 1 shows the promotion mark and -1 the demotion mark. 0 and any other value show neither.
        switch (userData.IsPromotion)
        {
            case -1:
                state.goStatusPromotion.SetActive(false);
                state.goStatusDemotion.SetActive(true);
                break;
            case 1:
                state.goStatusPromotion.SetActive(true);
                state.goStatusDemotion.SetActive(false);
                break;
            case 0:
                state.goStatusPromotion.SetActive(false);
                state.goStatusDemotion.SetActive(false);
                break;
            default:
                state.goStatusPromotion.SetActive(false);
                state.goStatusDemotion.SetActive(false);
                break;
        }

        // Type 0 shows the placeholder photo. Type 4 toggles neither the placeholder nor the
        // photo, so the cell keeps its prefab state.
        if (userData.OuterAccountType == 0)
        {
            state.goEmptyPhoto.SetActive(true);
            state.UserPhoto.gameObject.SetActive(false);
        }
        else if (userData.OuterAccountType != 4)
        {
            state.goEmptyPhoto.SetActive(false);
            state.UserPhoto.gameObject.SetActive(true);
            SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, userData.OuterAccountID, state.UserPhoto, new SNSInterface.GetPictureDelegate(callGetPicture));
        }
        
    }

    /// <summary>
    /// Callback for the picture request. An exception while assigning the texture is logged and not
    /// passed on.
    /// </summary>
    void callGetPicture(Texture2D picture, UITexture tex)
    {
        try
        {
            tex.mainTexture = picture;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// The league key is turned into a string to look up the league name and icon in the level
    /// table.
    /// </summary>
    void InitRoundInfo()
    {
        DT_Ranking_Level_Info tempInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetLeagueLevels(DefineNetwork.m_userLeagueKey.ToString());

        labelRoundLeague.text = tempInfo.m_LevelName;
        sprRoundLeague.spriteName = tempInfo.m_LevelIconName;
        labelThemeNum.text = DefineNetwork.m_strThemeNum;
        labelThemeName.text = DefineNetwork.m_strThemeName;
        labelRoundCounter.text = DefineNetwork.m_strRoundTime;
    }
}
