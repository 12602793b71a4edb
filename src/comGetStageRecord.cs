using UnityEngine;
using System;
using System.Collections.Generic;
using BuddyRunPacket.Response;

public class comGetStageRecord : MonoBehaviour
{
    public struct StageRacingRecordRank
    {
        public int          rank;
        public CRecordData  record;
    }
    
    public PlayMakerFSM fsmDialogStage;

    public GameObject resStageRank;

    public UIGrid rootStageRank;
    public UIScrollView scrollViewStageRank;

    // Container
    public UILabel labelStageNum;
    public UILabel labelStageName;

    // Lead Record
    public UILabel labelLeadLevel;
    public UILabel labelLeadName;
    public UILabel labelLeadRecord;

    public GameObject activeLeadEveryplay;
    public GameObject deactiveLeadEverplay;
    public GameObject emptyLeadPhoto;
    public UITexture userLeadPhoto;

    public GameObject goRootLead;

    // Your ranking record
    public UILabel labelYourRank;
    public UILabel labelYourRankTh;
    public GameObject activeYourRank;
    public GameObject deactiveYourRank;

    // Play Button
    public GameObject activePlayButton;
    public GameObject lockedPlayButton;
    public GameObject deactivePlayButton;

    public UILabel[] arLabelStageFuel;

    // Record info
    private Dictionary<long, StageRacingRecordRank> dicRecord = new Dictionary<long, StageRacingRecordRank>();
    private List<StageRacingRecordRank> listRecord = new List<StageRacingRecordRank>();
    
    // Control playmakerFSM
    private PlayMakerFSM fsmBlur;
    private PlayMakerFSM fsmDialog;

    // Stage locked
    private bool bStageLocked;

    private int stageId;

    /// <summary>
    /// Finds the blur and dialog FSMs by name among this object's parents; Request and the network
    /// callbacks use them, so this must run before the first Request.
    /// </summary>
    void SearchPlayMakerFSM()
    {
        PlayMakerFSM[] fsmArray = this.GetComponentsInParent<PlayMakerFSM>();
        for(int i = 0; i < fsmArray.Length; ++i)
        {
            if (fsmArray[i].FsmName.Equals("FSM_Blur"))
            {
                fsmBlur     = fsmArray[i];
            }
            if (fsmArray[i].FsmName.Equals("FSM_Dialog"))
            {
                fsmDialog   = fsmArray[i];
            }
        }
    }

    void Start()
    {
        SearchPlayMakerFSM();
    }

	/// <summary>
	/// Read only when the play button state is set, so call this before Request.
	/// </summary>
	public void SetLocked(bool locked)
	{
		bStageLocked	= locked;
	}
	
    /// <summary>
    /// Exactly one of the three play buttons ends up active: locked wins over everything, then fuel
    /// below the stage cost shows the disabled button.
    /// </summary>
    void SetupPlayButtonState(int useFuel)
    {
		if(bStageLocked)
		{
    		activePlayButton.SetActive(false);
    		lockedPlayButton.SetActive(true);
    		deactivePlayButton.SetActive(false);
		}
		else
		{
    		lockedPlayButton.SetActive(false);
            if (DefineBuddy.DefineNetwork.m_selCharacterFuel < useFuel)
            {
        		activePlayButton.SetActive(false);
        		deactivePlayButton.SetActive(true);
            }
            else
            {
        		activePlayButton.SetActive(true);
        		deactivePlayButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Blurs first; the blur is lifted in Cancelled or by the dialog FSM. Records are fetched
    /// asynchronously and arrive in Connected.
    /// </summary>
    public void Request(int mapId)
    {
        fsmBlur.SendEvent("Event_Blur");
        
        DT_MapData_Info info = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(mapId.ToString());
        labelStageNum.text      = info.m_StageNumber;
        labelStageName.text     = info.m_StageName;
        
        SetupPlayButtonState(info.m_Fuel);
        for(int i = 0; i < arLabelStageFuel.Length; ++i)
        {
            arLabelStageFuel[i].text = info.m_Fuel.ToString();
        }

        this.stageId = mapId;

        StartCoroutine(
            DefineBuddy.DefineNetwork.RequestGetStageRecord(mapId, Connected, Cancelled)
        );
    }

    public void Connected(CResponeCommon respone)
    {
        Debug.Log("Connected network request of StageRecord");
        try
        {
            // The dialog object is activated before the grid repositions and rows are built under
            // it.
            fsmDialogStage.gameObject.SetActive(true);

            rootStageRank.Reposition();

            CResponseStageRacingRecord record = respone as CResponseStageRacingRecord;
            SortStageRank(record);
            CreateStageRecord();
            // Must follow SortStageRank, which fills dicRecord, and CreateStageRecord.
            SetYourRankAcivate(System.Convert.ToInt64(DefineBuddy.DefineNetwork.m_ukey));
            
            fsmDialog.FsmVariables.GetFsmGameObject("Dialog").Value = fsmDialogStage.gameObject;
            fsmDialog.SendEvent("Event_Open");

            // The stage id is handed to the dialog FSM only after it is opened, just before
            // Event_Init.
            fsmDialogStage.FsmVariables.GetFsmInt("stageID").Value = this.stageId;
            fsmDialogStage.SendEvent("Event_Init");
        }
        catch(Exception ex)
        {
            // Any failure while building the board closes the dialog instead of leaving it half
            // set up.
            Debug.LogError(ex);
            
            fsmDialog.FsmVariables.GetFsmGameObject("Dialog").Value = fsmDialogStage.gameObject;
            fsmDialog.SendEvent("Event_Close");
        }              
    }
    
    public void Cancelled()
    {
        Debug.LogWarning("Cancelled network request of StageRecord");
        // Undoes the blur sent in Request, since no dialog will open.
        fsmBlur.SendEvent("Event_UnBlur");
    }

    /// <summary>
    /// Appends to listRecord and dicRecord without clearing them; DestroyStageRecord must run
    /// between requests.
    /// </summary>
    void SortStageRank(CResponseStageRacingRecord record)
    {
        for (int i = 0; i < record.UserData.Length; i++)
        {
            StageRacingRecordRank	item;
            // Placeholder rank; the real 1-based rank is assigned after sorting.
            item.rank   = i;
            item.record	= record.UserData[i];
            listRecord.Add(item);
        }

        // 순위별 정렬
        listRecord.Sort(delegate(StageRacingRecordRank st1, StageRacingRecordRank st2)
        {
            // Equal lap times: the record with the earlier update date, so the larger elapsed
            // time, sorts first.
            if (st1.record.RecordTime == st2.record.RecordTime)
            {
                DateTime    now;

                if (DefineBuddy.DefineNetwork.m_urlServer.Equals("http://192.168.0.250:19000/") ||      // test server
                    DefineBuddy.DefineNetwork.m_urlServer.Equals("http://localhost:19000/"))            // reference server
                {
                    now     = DateTime.Now;
                }
                else
                {
                    now     = DateTime.UtcNow;
                }

                DateTime    st1River    = DateTime.Parse(st1.record.UpdateDate);
                DateTime    st2River    = DateTime.Parse(st2.record.UpdateDate);

                TimeSpan	st1Diff = now.Subtract(st1River);
                TimeSpan	st2Diff = now.Subtract(st2River);

                if (st1Diff.TotalMilliseconds == st2Diff.TotalMilliseconds)
                    return 0;
                else if (st1Diff.TotalMilliseconds > st2Diff.TotalMilliseconds)
                    return -1;
                else
                    return 1;
            }
            else if (st1.record.RecordTime < st2.record.RecordTime)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });

        for (int i = 0; i < listRecord.Count; i++)
        {
            StageRacingRecordRank item;
            // Rank is 1-based, so list index 0 becomes rank 1.
            item.rank = i + 1;
            item.record = listRecord[i].record;

            // 같은 유저의 자기 기록은 하나만 등록
            if (!dicRecord.ContainsKey(item.record.UKey))
            {
                dicRecord.Add(item.record.UKey, item);
            }
        }
    }

    public void CreateStageRecord()
    {
        try
        {
            // With no records the lead panel is hidden and no rows are created.
            if (listRecord.Count == 0)
            {
                goRootLead.SetActive(false);
                return;
            }

            goRootLead.SetActive(true);
            for (int i = 0; i < listRecord.Count; i++)
            {
                // Index 0 fills the fixed lead panel; every later record becomes an instantiated
                // grid row.
                if (i == 0)
                {
                    CreateLeadStageRecord(i, listRecord[i].record);
                }
                else
                {
                    CreateLowStageRecord(i, listRecord[i].record);
                }
            }
            rootStageRank.Reposition();
        }
        catch (Exception)
        {
            Debug.LogError("Record data is null.");
        }
    }
    
    /// <summary>
    /// Shows the player's rank with an English ordinal suffix and stores their lap time in
    /// DefineNetwork, or 0 when the player has no record on this stage.
    /// </summary>
    void SetYourRankAcivate(long key)
    {
        StageRacingRecordRank rank;
        if (dicRecord.TryGetValue(key, out rank))
        {
            // Being in last place, rank equal to the record count, shows the inactive rank panel
            // instead of the number.
            if (rank.rank == listRecord.Count)
            {
                activeYourRank.SetActive(false);
                deactiveYourRank.SetActive(true);
            }
            else
            {
                activeYourRank.SetActive(true);
                deactiveYourRank.SetActive(false);
    
                labelYourRank.text   = rank.rank.ToString();
    
                switch (rank.rank % 100 / 10 == 1 ? 0 : rank.rank % 10)
                {
                    // The suffix follows the last digit; 11, 12 and 13 take TH.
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

            DefineBuddy.DefineNetwork.m_userStageLaptime    = rank.record.RecordTime;
        }
        else
        {
            activeYourRank.SetActive(false);
            deactiveYourRank.SetActive(false);
            DefineBuddy.DefineNetwork.m_userStageLaptime    = 0;
        }
    }

    private void CreateLeadStageRecord(int idx, CRecordData data)
    {
        labelLeadLevel.text     = DefineBuddy.DefineRank.GetExpToLevel(data.Exp).ToString();
        labelLeadName.text      = data.NickName;
        labelLeadRecord.text    = DefineBuddy.DefineNetwork.GetStageLaptimeText(data.RecordTime);

        if (string.IsNullOrEmpty(data.EveryPlayURL))
        {
            activeLeadEveryplay.SetActive(false);
            deactiveLeadEverplay.SetActive(true);
        }
        else
        {
            activeLeadEveryplay.SetActive(true);
            deactiveLeadEverplay.SetActive(false);

            // The shared builder is emptied right after use so the next append starts from an
            // empty string.
            DefineBuddy.DefineNetwork.sb.AppendFormat("https://api.everyplay.com/videos/{0}", data.EveryPlayURL);
            activeLeadEveryplay.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmString("EveryPlayUrl").Value = DefineBuddy.DefineNetwork.sb.ToString();
            DefineBuddy.DefineNetwork.sb.Remove(0, DefineBuddy.DefineNetwork.sb.Length);
        }

        SetupPhoto(emptyLeadPhoto, userLeadPhoto, data);
    }

    private void CreateLowStageRecord(int idx, CRecordData data)
    {
        GameObject go = Instantiate(resStageRank) as GameObject;
        go.name = resStageRank.name;
        rootStageRank.AddChild(go.transform);

        go.transform.localPosition  = Vector3.zero;
        go.transform.localRotation  = Quaternion.identity;
        go.transform.localScale     = Vector3.one;
        
        comStageRecordState info = go.GetComponent<comStageRecordState>();
        info.labelRank.text         = (idx + 1).ToString();
        // The last-ranked row shows the warning look instead of the normal one.
        if (idx + 1 == listRecord.Count)
        {
            info.warn.SetActive(true);
            info.noraml.SetActive(false);
        }
        else
        {
            info.warn.SetActive(false);
            info.noraml.SetActive(true);
        }

        // Each row holds two parallel copies of its widgets, indexed 0 and 1, and both are filled
        // with the same data.
        for (int i = 0; i < 2; i++)
        {
            info.labelLevel[i].text = DefineBuddy.DefineRank.GetExpToLevel(data.Exp).ToString();
            info.labelName[i].text  = data.NickName;
            info.labelRecord[i].text= DefineBuddy.DefineNetwork.GetStageLaptimeText(data.RecordTime);

            if (string.IsNullOrEmpty(data.EveryPlayURL))
            {
                info.activeEverplay[i].SetActive(false);
                info.deactiveEveryplay[i].SetActive(true);
            }
            else
            {
                info.activeEverplay[i].SetActive(true);
                info.deactiveEveryplay[i].SetActive(false);

                PlayMakerFSM fsmControl = info.activeEverplay[i].GetComponent<PlayMakerFSM>();
                // Gives the row's video FSM a reference back to this dialog.
                fsmControl.FsmVariables.GetFsmGameObject("goControlStageRecord").Value  = this.gameObject;
                DefineBuddy.DefineNetwork.sb.AppendFormat("https://api.everyplay.com/videos/{0}", data.EveryPlayURL);
                fsmControl.FsmVariables.GetFsmString("EveryPlayUrl").Value              = DefineBuddy.DefineNetwork.sb.ToString();
                DefineBuddy.DefineNetwork.sb.Remove(0, DefineBuddy.DefineNetwork.sb.Length);
            }

            SetupPhoto(info.emptyPhoto[i], info.userPhoto[i], data);
        }
    }

    /// <summary>
    /// Account type 0 shows the placeholder. Type 4 changes neither object, leaving whatever state
    /// they had. Any other type loads the Facebook picture asynchronously into userPhoto.
    /// </summary>
    void SetupPhoto(GameObject emptyPhoto, UITexture userPhoto, CRecordData data)
    {
        if (data.OuterAccountType == 0)
        {
            emptyPhoto.SetActive(true);
            userPhoto.gameObject.SetActive(false);
        }
        else if(data.OuterAccountType != 4)
        {
        	emptyPhoto.SetActive(false);
        	userPhoto.gameObject.SetActive(true);
        	SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, data.OuterAccountID, userPhoto, callGetPicture);
        }
    }
    
    /// <summary>
    /// Runs when the picture arrives; errors are only logged so a failed texture never breaks the
    /// dialog.
    /// </summary>
    private void callGetPicture(Texture2D picture, UITexture tex)
    {
        try
        {
            tex.mainTexture = picture;
        }
        catch(Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    public void RepositionStageRecordScrollView()
    {
        // Removes any running spring animation first, so it cannot move the view away from the
        // reset position.
        DestroyImmediate(scrollViewStageRank.GetComponent<SpringPanel>());
        scrollViewStageRank.transform.localPosition     = Vector3.zero;
        scrollViewStageRank.panel.clipOffset            = Vector2.zero;
    }

    public void DestroyStageRecord()
    {
        dicRecord.Clear();
        listRecord.Clear();

        RepositionStageRecordScrollView();

        // The ++i, --i keeps i at 0, so the first child is removed each pass until none remain.
        for (int i = 0; i < rootStageRank.transform.childCount; ++i, --i)
        {
            Transform item  = rootStageRank.transform.GetChild(i);
            rootStageRank.RemoveChild(item);
            DestroyImmediate(item.gameObject);
        }
    }

    void PlayEveryplayWithUrl(string url)
    {
        Everyplay.PlayVideoWithURL(url);
    }
}
