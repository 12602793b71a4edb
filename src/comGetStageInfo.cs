using UnityEngine;
using DefineBuddy;
using BuddyRunPacket;
using BuddyRunPacket.Response;

public class comGetStageInfo : MonoBehaviour
{
    public UILabel labelMission = null;
    public UILabel labelMission1 = null;
    public UILabel labelMission2 = null;
    public GameObject goMissionSingle = null;
    public GameObject goMissionMulti = null;
    public UISprite sprMission = null;
    public UISprite sprReward = null;

    public GameObject goHeartsNum = null;
    public UILabel labelHeartsNum = null;

    public GameObject goCompleted = null;
    public GameObject goIncomplete = null;

    public GameObject[] arDeactiveStars;
    public GameObject[] arActiveStars;
    public GameObject goDisconnected = null;
    public GameObject goConnected = null;

    public UIGrid gridFriendRoot = null;
    public GameObject resFriendRecord = null;

    public UIScrollView scrollViewFriends = null;

    void SetMissionLabel(string description)
    {
        // Splits on the two-character text backslash plus n, not on a newline. Only the first two
        // parts are shown.
        string[] arText = description.Split(new string[] {"\\n"}, System.StringSplitOptions.None);
        if (arText.Length > 1)
        {
            goMissionSingle.SetActive(false);
            goMissionMulti.SetActive(true);

            if (labelMission1 != null)
                labelMission1.text = arText[0].Replace("\\n", string.Empty);
            if (labelMission2 != null)
                labelMission2.text = arText[1].Replace("\\n", string.Empty);
        }
        else
        {
            goMissionSingle.SetActive(true);
            goMissionMulti.SetActive(false);

            if (labelMission != null)
                labelMission.text = arText[0].Replace("\\n", string.Empty);
        }
    }
    void Init(int stageId)
    {
        // Table map ids are offset by 60000 from stage ids. For example, stage 60012 reads map row
        // 12, which is also the index into the stage record list.
        int tempStageId = stageId - 60000;
        DT_MapData_Info MapData = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(tempStageId);

        // Stores the full stage id, not the offset one.
        DefineNetwork.m_mapID = stageId;

        int missionTableId = MapData.m_StageMissionID;

        DT_MissionList_Info missionInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetMissionInfo(missionTableId.ToString());

        // Only Korean and English are handled. For any other language the mission labels keep
        // their previous text.
        switch (DefineNetwork.m_Language)
        {
            case ToyRaceLanguage.KOREA:
                SetMissionLabel(missionInfo.m_MissionDescription);
                break;
            case ToyRaceLanguage.ENGLISH:
                SetMissionLabel(missionInfo.m_MissionDescription_ENG);
                break;
        }

        if (sprMission != null)
        {
            sprMission.spriteName = missionInfo.m_MissionIconFileName;
            sprMission.MakePixelPerfect();
        }

        if (sprReward != null)
        {
            int tableHearts = MapData.m_StageRewardID;
            DT_Reward_ThreeStar_Info HeartsInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetRewardStarInfo(tableHearts.ToString());

            sprReward.spriteName = HeartsInfo.m_ImageFileName;
            sprReward.MakePixelPerfect();

            // Reward type 1000 is the only type that shows a count label.
            if(HeartsInfo.m_RewardTypeID == 1000)
            {
                goHeartsNum.SetActive(true);
                labelHeartsNum.text = HeartsInfo.m_RewardValue.ToString();
            }
            else
                goHeartsNum.SetActive(false);
        }


        // The completion marks are only changed when the record list reaches this stage. State 2
        // means complete.
        if (goCompleted != null && tempStageId < DefineNetwork.m_listStageRecordData.Count)
        {
            if (DefineNetwork.m_listStageRecordData[tempStageId].state == 2) // complete
            {
                goCompleted.SetActive(true);
                goIncomplete.SetActive(false);
            }
            else
            {
                goCompleted.SetActive(false);
                goIncomplete.SetActive(true);
            }
        }

        // Lights one star per earned star. For example, starCount 2 with three slots lights slots
        // 0 and 1 and leaves slot 2 dark.
        for (int i = 0; i < arActiveStars.Length; i++)
        {
            if (tempStageId < DefineNetwork.m_listStageRecordData.Count && i < (DefineNetwork.m_listStageRecordData[tempStageId].starCount))
            {
                arActiveStars[i].SetActive(true);
                arDeactiveStars[i].SetActive(false);
            }
            else
            {
                arActiveStars[i].SetActive(false);
                arDeactiveStars[i].SetActive(true);
            }
        }
           
        // A Facebook id of 0 means no linked account, so the disconnected panel is shown and no
        // friends request is sent.
        if (DefineNetwork.m_userFacebookID != 0)
        {
            goDisconnected.SetActive(false);
            goConnected.SetActive(true);
            scrollViewFriends.transform.localPosition = Vector3.zero;
            // Friend records are only requested in server mode. Otherwise the connected panel is
            // shown with an empty list.
            if (DefineNetwork.m_bServerMode)
                StartCoroutine(DefineNetwork.RequestStageFriendsRecord(stageId, new DefineNetwork.GetResponeDelegate(ConnectedFriendsRecord), new DefineNetwork.ConnectedDelegate(CancelledFriendsRecord)));
        }
        else
        {
            goDisconnected.SetActive(true);
            goConnected.SetActive(false);
        }
        
    }


    void ConnectedFriendsRecord(CResponeCommon respone)
    {
        CResponseFriendList list = respone as CResponseFriendList;

        if (list.FriendList != null)
        {
            for (int i = 0; i < list.FriendList.Length; i++)
            {
                // Null entries are skipped, but their index is still passed on, so crown colours
                // follow the server's positions.
                if (list.FriendList[i] != null)
                {
                    CreateFriendRecord(i, list.FriendList[i]);
                }
            }
            gridFriendRoot.Reposition();
        }
    }

    void CancelledFriendsRecord()
    {

    }

    void CreateFriendRecord(int indx, FriendData data)
    {
        GameObject goFriendRecord = Instantiate(resFriendRecord) as GameObject;
        // The shared string builder is emptied right after use, so the next caller starts from an
        // empty buffer.
        DefineNetwork.sb.AppendFormat("{0}_{1}", resFriendRecord.name, indx);
        goFriendRecord.name = DefineNetwork.sb.ToString();
        DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
        gridFriendRoot.AddChild(goFriendRecord.transform);
        goFriendRecord.transform.localScale = Vector3.one;

        comFriendRecordState state = goFriendRecord.GetComponent<comFriendRecordState>();
        // Any non-zero account type requests a Facebook picture.
        if (data.OuterAccountType != 0)
        {
            state.goEmptyPhoto.SetActive(false);
            state.texPhoto.gameObject.SetActive(true);
            SingletonMonoBehaviour<SNSMng>.Instance.GetProfilePicture(SNSMng.SNS.Facebook, SNSInterface.PictureSize.Large, data.OuterAccountID, state.texPhoto, new SNSInterface.GetPictureDelegate(callGetPicture));
        }
        else
        {
            state.goEmptyPhoto.SetActive(true);
            state.texPhoto.gameObject.SetActive(false);
        }

        state.labelRecordTime.text = DefineNetwork.GetStageLaptimeText(data.BestRapTime);

        // Crowns go by list position: 0 is gold, 1 is silver and 2 is bronze. Later entries get no
        // crown.
        switch (indx)
        {
            case 0:
                state.goCrownGold.SetActive(true);
                state.goCrownSilver.SetActive(false);
                state.goCrownBronze.SetActive(false);
                break;
            case 1:
                state.goCrownGold.SetActive(false);
                state.goCrownSilver.SetActive(true);
                state.goCrownBronze.SetActive(false);
                break;
            case 2:
                state.goCrownGold.SetActive(false);
                state.goCrownSilver.SetActive(false);
                state.goCrownBronze.SetActive(true);
                break;
            default:
                state.goCrownGold.SetActive(false);
                state.goCrownSilver.SetActive(false);
                state.goCrownBronze.SetActive(false);
                break;
        }
    }



    void DestroyFriendsRecord()
    {
        // The decrement and increment cancel out, so child 0 is removed on each pass until the
        // grid is empty.
        for (int i = 0; i < gridFriendRoot.transform.childCount; i--, i++)
        {
            Transform childcell = gridFriendRoot.transform.GetChild(i);
            gridFriendRoot.RemoveChild(childcell);
            DestroyImmediate(childcell.gameObject);
        }
    }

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
}
