using System.Collections.Generic;
using System.Collections;

using DefineBuddy;

/// <summary>
/// Loads every game data table once in Awake and gives typed access to each by index or by string
/// id.
/// </summary>
public class DataTableManager : SingletonMonoBehaviour<DataTableManager>
{
    /**
     * DataTable Manager of All.
     */
    CDataManagerNavigator dataTableNavi = CDataManagerNavigator.Instance;


    /**
     * Game Tables
     * - CDT_Shop_Character
     * - CDT_Shop_CharacterParts
     * 
     * - CDT_Ranking_Level
     * - CDT_MapData
     * - CDT_GameTip
     * - CDT_IAP_Appstore
     * 
     * - CDT_Racing_Result
     * 
     * - CDT_UIText
     * - CDT_ServerPatchURL
     * - CDT_Credits
     * - CDT_News
     * - CDT_Shop_Sorting
     * - CDT_BotName
     * - CDT_HeartToCoin
     * - CDT_PlayerLevel
     * - CDT_Record
     * - CDT_FacebookFeed
     * - CDT_Shop_SlotItem
     * - CDT_CharacterLevel
     * - CDT_StoryDialog
     * - CDT_Reward_Etc
     * - CDT_MissionList
     * - CDT_Reward_ThreeStar  
     */
    CDT_Shop_CharacterManager		dataTableCharacters;
    CDT_Shop_CharacterPartsManager	dataTableParts;
    CDT_Ranking_LevelManager		dataTableLeagueLevel;
    CDT_MapDataManager				dataTableMapDatas;
    CDT_GameTipManager				dataTableGametipTexts;
    CDT_IAP_AppstoreManager			dataTableIAP;
    CDT_BotNameManager              dataTableBotNames;
    CDT_Racing_ResultManager        dataTableRaceResult;
	CDT_UITextManager				dataTableUITexts;
	CDT_ServerPatchURLManager		dataTableServerAddress;
	CDT_CreditsManager				dataTableCredits;
	CDT_NewsManager					dataTableNews;
	CDT_Shop_SortingManager			dataTableSort;
	CDT_HeartToCoinManager			dataTableHeartToCoin;
	CDT_PlayerLevelManager			dataTablePlayerLevel;
	CDT_RecordManager				dataTableRecord;
	CDT_FacebookFeedManager			dataTableFacebookFeed;
	CDT_Shop_SlotItemManager		dataTableSlotItem;
	CDT_CharacterLevelManager		dataTableCharacterLevel;
	CDT_StoryDialogManager			dataTableStoryDialog;
	CDT_Reward_EtcManager			dataTableRewardEtc;
	CDT_MissionListManager			dataTableMission;
	CDT_Reward_ThreeStarManager		dataTableRewardStar;

    protected override void Awake()
	{
		base.Awake();
        // Must run before any GetManager call, since the managers are read from the loaded data.
        dataTableNavi.Load();
		dataTableCharacters = dataTableNavi.GetManager<CDT_Shop_CharacterManager>();
		dataTableParts = dataTableNavi.GetManager<CDT_Shop_CharacterPartsManager>();
		dataTableLeagueLevel = dataTableNavi.GetManager<CDT_Ranking_LevelManager>();
		dataTableMapDatas = dataTableNavi.GetManager<CDT_MapDataManager>();
		dataTableGametipTexts = dataTableNavi.GetManager<CDT_GameTipManager>();
		dataTableIAP = dataTableNavi.GetManager<CDT_IAP_AppstoreManager>();
        dataTableBotNames = dataTableNavi.GetManager<CDT_BotNameManager>();
        dataTableRaceResult = dataTableNavi.GetManager<CDT_Racing_ResultManager>();
		dataTableUITexts = dataTableNavi.GetManager<CDT_UITextManager>();
		dataTableServerAddress = dataTableNavi.GetManager<CDT_ServerPatchURLManager>();
		dataTableCredits = dataTableNavi.GetManager<CDT_CreditsManager>();
		dataTableNews = dataTableNavi.GetManager<CDT_NewsManager>();
		dataTableSort = dataTableNavi.GetManager<CDT_Shop_SortingManager>();
		dataTableHeartToCoin = dataTableNavi.GetManager<CDT_HeartToCoinManager>();
		dataTablePlayerLevel = dataTableNavi.GetManager<CDT_PlayerLevelManager>();
		dataTableRecord = dataTableNavi.GetManager<CDT_RecordManager>();
		dataTableFacebookFeed = dataTableNavi.GetManager<CDT_FacebookFeedManager>();
		dataTableSlotItem = dataTableNavi.GetManager<CDT_Shop_SlotItemManager>();
		dataTableCharacterLevel = dataTableNavi.GetManager<CDT_CharacterLevelManager>();
		dataTableStoryDialog = dataTableNavi.GetManager<CDT_StoryDialogManager>();
		dataTableRewardEtc = dataTableNavi.GetManager<CDT_Reward_EtcManager>();
		dataTableMission = dataTableNavi.GetManager<CDT_MissionListManager>();
		dataTableRewardStar = dataTableNavi.GetManager<CDT_Reward_ThreeStarManager>();
		// The character and rank imports run after every table is fetched, so they can read the
		// loaded tables.
		DefineCharacter.ImportDataTable();
		DefineRank.ImportDataTable();
	}

	protected override IEnumerator Start()
	{
		return base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}


	public int GetMissionCount()
	{	// 미션 개수
		return dataTableMission.GetInfoSize();
	}

	public DT_MissionList_Info GetMissionInfo(int _indx)
	{	// 미션 정보
		return dataTableMission.GetInfoByIndex(_indx);
	}

	public DT_MissionList_Info GetMissionInfo(string _id)
	{	// 미션 정보
		return dataTableMission.GetInfo(_id);
	}

    /**
     * Star Reward
     */
	public int GetRewardStarCount()
	{	// 스테이지 별3개 획득 보상 개수
		return dataTableRewardStar.GetInfoSize();
	}

	public DT_Reward_ThreeStar_Info GetRewardStarInfo(int _indx)
	{	// 스테이지 별3개 획득 보상 정보
		return dataTableRewardStar.GetInfoByIndex(_indx);
	}

	public DT_Reward_ThreeStar_Info GetRewardStarInfo(string _id)
	{	// 스테이지 별3개 획득 보상 정보
		return dataTableRewardStar.GetInfo(_id);
	}

    /**
     * Etc Reward List
     */
	public int GetRewardEtcCount()
	{	// 기타 보상 개수
		return dataTableRewardEtc.GetInfoSize();
	}

	public DT_Reward_Etc_Info GetRewardEtcInfo(int _indx)
	{	// 기타 보상 정보
		return dataTableRewardEtc.GetInfoByIndex(_indx);
	}

	public DT_Reward_Etc_Info GetRewardEtcInfo(string _id)
	{	// 기타 보상 정보
		return dataTableRewardEtc.GetInfo(_id);
	}

    /** 
     * Story Mode
     */
    public int GetStoryDialogCount()
    {	// 스토리 다이어로그 개수
        return dataTableStoryDialog.GetInfoSize();
    }

    public DT_StoryDialog_Info GetStoryDialogInfo(int _indx)
    {	// 스토리 다이어로그 정보
        return dataTableStoryDialog.GetInfoByIndex(_indx);
    }

    public DT_StoryDialog_Info GetStoryDialogInfo(string _id)
    {	// 스토리 다이어로그 정보
        return dataTableStoryDialog.GetInfo(_id);
    }

	public int GetCharacterLevelCount()
	{	// 캐릭터 레벨 개수
		return dataTableCharacterLevel.GetInfoSize();
	}

	public DT_CharacterLevel_Info GetCharacterLevelInfo(int _indx)
	{	// 캐릭터 레벨 정보
		return dataTableCharacterLevel.GetInfoByIndex(_indx);
	}

	public DT_CharacterLevel_Info GetCharacterLevelInfo(string _id)
	{	// 캐릭터 레벨 정보
		return dataTableCharacterLevel.GetInfo(_id);
	}

	public int GetSlotItemCount()
	{	// 상점 슬롯 아이템 개수
		return dataTableSlotItem.GetInfoSize();
	}

	public DT_Shop_SlotItem_Info GetSlotItemInfo(int _indx)
	{	// 상점 슬롯 아이템 정보
		return dataTableSlotItem.GetInfoByIndex(_indx);
	}

	public DT_Shop_SlotItem_Info GetSlotItemInfo(string _id)
	{	// 상점 슬롯 아이템 정보
		return dataTableSlotItem.GetInfo(_id);
	}

	public int GetFacebookFeedCount()
	{	// 페이스북 FEED 개수
		return dataTableFacebookFeed.GetInfoSize();
	}

	public DT_FacebookFeed_Info GetFacebookFeedInfo(int _indx)
	{	// 페이스북 FEED 정보
		return dataTableFacebookFeed.GetInfoByIndex(_indx);
	}

	public DT_FacebookFeed_Info GetFacebookFeedInfo(string _id)
	{	// 페이스북 FEED 정보
		return dataTableFacebookFeed.GetInfo(_id);
	}

	public int GetRecordCount()
	{	// 스테이지별 기록 보상 개수
		return dataTableRecord.GetInfoSize();
	}

	public DT_Record_Info GetRecordInfo(int _indx)
	{	// 스테이지별 기록 보상 정보
		return dataTableRecord.GetInfoByIndex(_indx);
	}

	public DT_Record_Info GetRecordInfo(string _id)
	{	// 스테이지별 기록 보상 정보
		return dataTableRecord.GetInfo(_id);
	}
	
	public int GetPlayerLevelCount()
	{	// 플레이어 레벨 개수
		return dataTablePlayerLevel.GetInfoSize();
	}

	public DT_PlayerLevel_Info GetPlayerLevelInfo(int _indx)
	{	// 플레이어 레벨 정보
		return dataTablePlayerLevel.GetInfoByIndex(_indx);
	}

	public DT_PlayerLevel_Info GetPlayerLevelInfo(string _id)
	{	// 플레이어 레벨 정보
		return dataTablePlayerLevel.GetInfo(_id);
	}

	public int GetHeartToCoinCount()
	{	// 하트자동충전 소비 코인 개수
		return dataTableHeartToCoin.GetInfoSize();
	}

	public DT_HeartToCoin_Info GetHeartToCoinInfo(int _indx)
	{	// 하트자동충전 소비 코인 정보
		return dataTableHeartToCoin.GetInfoByIndex(_indx);
	}

	public DT_HeartToCoin_Info GetHeartToCoinInfo(string _id)
	{	// 하트자동충전 소비 코인 정보
		return dataTableHeartToCoin.GetInfo(_id);
	}

	public int GetSortCount()
	{	// 상점 아이템 정렬 개수
		return dataTableSort.GetInfoSize();
	}

	public DT_Shop_Sorting_Info GetSortInfo(int _indx)
	{	// 상점 아이템 정렬 정보
		return dataTableSort.GetInfoByIndex(_indx);
	}

	public DT_Shop_Sorting_Info GetSortInfo(string _id)
	{	// 상점 아이템 정렬 정보
		return dataTableSort.GetInfo(_id);
	}

	public int GetNewsCount()
	{	// 뉴스 개수
		return dataTableNews.GetInfoSize();
	}

	public DT_News_Info GetNewsInfo(int _indx)
	{	// 뉴스 정보
		return dataTableNews.GetInfoByIndex(_indx);
	}

	public DT_News_Info GetNewsInfo(string _id)
	{	// 뉴스 정보
		return dataTableNews.GetInfo(_id);
	}

	public int GetCreditsCount()
	{	// 크레딧 개수
		return dataTableCredits.GetInfoSize();
	}

	public DT_Credits_Info GetCreditsInfo(int _indx)
	{	// 크레딧 정보
		return dataTableCredits.GetInfoByIndex(_indx);
	}

	public DT_Credits_Info GetCreditsInfo(string _id)
	{	// 크레딧 정보
		return dataTableCredits.GetInfo(_id);
	}

	public int GetServerAddressCount()
	{	// 버전별 서버 주소 개수
		return dataTableServerAddress.GetInfoSize();
	}

	public DT_ServerPatchURL_Info GetServerAddressInfo(int _indx)
	{	// 버전별 서버 주소 정보
		return dataTableServerAddress.GetInfoByIndex(_indx);
	}

	public DT_ServerPatchURL_Info GetServerAddressInfo(string _id)
	{	// 버전별 서버 주소 정보
		return dataTableServerAddress.GetInfo(_id);
	}

    public int GetGameTipCount()
    {	// 게임 팁 개수
        return dataTableGametipTexts.GetInfoSize();
    }

    public DT_GameTip_Info GetGameTipInfo(int _indx)
    {	// 게임 팁 정보
        return dataTableGametipTexts.GetInfoByIndex(_indx);
    }

    public DT_GameTip_Info GetGameTipInfo(string _id)
    {	// 게임 팁 정보
        return dataTableGametipTexts.GetInfo(_id);
    }

    public int GetIAPCount()
    {	// 인앱구매 상품 개수
        return dataTableIAP.GetInfoSize();
    }

    public DT_IAP_Appstore_Info GetIAPInfo(int _indx)
    {	// 인앱구매 상품 정보
        return dataTableIAP.GetInfoByIndex(_indx);
    }

    public DT_IAP_Appstore_Info GetIAPInfo(string _id)
    {	// 인앱구매 상품 정보
        return dataTableIAP.GetInfo(_id);
    }

	public int GetUITextsCount()
	{	// 2D UI 표준어 개수
		return dataTableUITexts.GetInfoSize();
	}

	public DT_UIText_Info GetUITextInfo(int _indx)
	{	// 2D UI 표준어 정보
		return dataTableUITexts.GetInfoByIndex(_indx);
	}

	public DT_UIText_Info GetUITextInfo(string _id)
	{	// 2D UI 표준어 정보
		return dataTableUITexts.GetInfo(_id);
	}

	public int GetRaceResultCount()
	{	// 경주 결과별 멘트 개수
		return dataTableRaceResult.GetInfoSize();
	}

	public DT_Racing_Result_Info GetRaceResultInfo(int _indx)
	{	// 경주 결과별 멘트 정보
		return dataTableRaceResult.GetInfoByIndex(_indx);
	}

	public DT_Racing_Result_Info GetRaceResultInfo(string _id)
	{	// 경주 결과별 멘트 정보
		return dataTableRaceResult.GetInfo(_id);
	}

    public int GetBotNamesCount()
    {	// 봇 이름 개수
        return dataTableBotNames.GetInfoSize();
    }

    public DT_BotName_Info GetBotName(int _indx)
    {	// 봇 이름 정보
        return dataTableBotNames.GetInfoByIndex(_indx);
    }

    public DT_BotName_Info GetBotName(string _id)
    {	// 봇 이름 정보
        return dataTableBotNames.GetInfo(_id);
    }

    public int GetMapDataCount()
    {	// map 정보 셋팅
        return dataTableMapDatas.GetInfoSize();
    }

    public DT_MapData_Info GetMapData(int _indx)
    {	// map 정보 셋팅
        return dataTableMapDatas.GetInfoByIndex(_indx);
    }

    public DT_MapData_Info GetMapData(string _id)
    {	// map 정보 셋팅
        return dataTableMapDatas.GetInfo(_id);
    }

    public int GetLeagueLevelCount()
    {	// 캐릭터 정보 셋팅
        return dataTableLeagueLevel.GetInfoSize();
    }

    public DT_Ranking_Level_Info GetLeagueLevels(int _indx)
    {	// 캐릭터 정보 셋팅
        return dataTableLeagueLevel.GetInfoByIndex(_indx);
    }

    public DT_Ranking_Level_Info GetLeagueLevels(string _id)
    {	// 캐릭터 정보 셋팅
        return dataTableLeagueLevel.GetInfo(_id);
    }

    /// <summary>
    /// Each field getter fetches the row again; an index out of range fails in the table manager.
    /// </summary>
    public int GetLeagueLevelKey(int _indx)
    {	// 캐릭터 정보 셋팅
        return GetLeagueLevels(_indx).m_LevelKey;
    }

    public string GetLeagueLevelName(int _indx)
    {	// 캐릭터 정보 셋팅
        return GetLeagueLevels(_indx).m_LevelName;
    }

    public int GetPartsCount()
    {	// 상점 아이템 정보 셋팅
        return dataTableParts.GetInfoSize();
    }

    public DT_Shop_CharacterParts_Info GetParts(int _indx)
    {	// 상점 아이템 정보 셋팅
        return dataTableParts.GetInfoByIndex(_indx);
    }

    public DT_Shop_CharacterParts_Info GetParts(string _id)
    {	// 상점 아이템 정보 셋팅
        return dataTableParts.GetInfo(_id);
    }

    public int GetPartsID(int _indx)
    {	// 상점 아이템 정보 셋팅
        return GetParts(_indx).m_ID;
    }

    public int GetPartsTypeID(int _indx)
    {	// 상점 아이템 정보 셋팅
        return GetParts(_indx).m_IDPartsType;
    }

    public string GetPartsName(int _indx)
    {	// 상점 아이템 정보 셋팅
        return GetParts(_indx).m_Name;
    }

    public int GetPartsCoin(int _indx)
    {	// 상점 아이템 정보 셋팅
        return GetParts(_indx).m_Coin;
    }

    public string GetPartsDescription(int _indx)
    {	// 상점 아이템 정보 셋팅
        return GetParts(_indx).m_Description;
    }

    public string GetPartsIconFileName(int _indx)
    {	// 상점 아이템 정보 셋팅
        return GetParts(_indx).m_PartsIconFileName;
    }

    public int GetCharacterCount()
    {	// 캐릭터 정보 셋팅
        return dataTableCharacters.GetInfoSize();
    }

    public DT_Shop_Character_Info GetCharacter(string _id)
    {	// 캐릭터 정보 셋팅
        return dataTableCharacters.GetInfo(_id);
    }

    public DT_Shop_Character_Info GetCharacter(int _indx)
    {	// 캐릭터 정보 셋팅
        return dataTableCharacters.GetInfoByIndex(_indx);
    }

    public int GetCharacterID(int _indx)
    {	// 캐릭터 정보 셋팅
        return GetCharacter(_indx).m_ID;
    }

    public string GetCharacterName(int _indx)
    {	// 캐릭터 정보 셋팅
        return GetCharacter(_indx).m_Name;
    }

    public string GetCharacterDescription(int _indx)
    {	// 캐릭터 정보 셋팅
        return GetCharacter(_indx).m_Description;
    }

    public int GetCharacterCoin(int _indx)
    {	// 캐릭터 정보 셋팅
        return GetCharacter(_indx).m_Coin;
    }

    public string GetCharacterDescriptionType(int _indx)
    {	// 캐릭터 정보 셋팅
        return GetCharacter(_indx).m_DescriptionType;
    }

    public string GetCharacterDescriptionType(string _id)
    {	// 캐릭터 정보 셋팅
        return GetCharacter(_id).m_DescriptionType;
    }

    public string GetCharacterDescriptionSpecial(int _indx)
    {	// 캐릭터 정보 셋팅
        return GetCharacter(_indx).m_DescriptionSpecial;
    }

    public string GetCharacterDescriptionSpecial(string _id)
    {	// 캐릭터 정보 셋팅
        return GetCharacter(_id).m_DescriptionSpecial;
    }

    /// <summary>
    /// Always returns three entries, one for each of the row's part-type columns, in column order.
    /// </summary>
    public List<PartsTypeInfo> GetCharacterPartsTypes(int _indx)
    {	// 캐릭터 정보 셋팅
        List<PartsTypeInfo> typeList = new List<PartsTypeInfo>();
        PartsTypeInfo partsTypeInfo1 = new PartsTypeInfo();
        partsTypeInfo1.id = GetCharacter(_indx).m_IDPartType1;
        partsTypeInfo1.name = GetCharacter(_indx).m_NamePartType1;

        PartsTypeInfo partsTypeInfo2 = new PartsTypeInfo();
        partsTypeInfo2.id = GetCharacter(_indx).m_IDPartType2;
        partsTypeInfo2.name = GetCharacter(_indx).m_NamePartType2;

        PartsTypeInfo partsTypeInfo3 = new PartsTypeInfo();
        partsTypeInfo3.id = GetCharacter(_indx).m_IDPartType3;
        partsTypeInfo3.name = GetCharacter(_indx).m_NamePartType3;

        typeList.Add(partsTypeInfo1);
        typeList.Add(partsTypeInfo2);
        typeList.Add(partsTypeInfo3);

        return typeList;
    }

    /// <summary>
    /// Same three entries as the index overload, returned as an array and found by id.
    /// </summary>
    public PartsTypeInfo[] GetCharacterPartsTypes(string _id)
    {	// 캐릭터 정보 셋팅
        PartsTypeInfo[] typeList = new PartsTypeInfo[3];

        typeList[0] = new PartsTypeInfo();
        typeList[0].id = GetCharacter(_id).m_IDPartType1;
        typeList[0].name = GetCharacter(_id).m_NamePartType1;
        typeList[1] = new PartsTypeInfo();
        typeList[1].id = GetCharacter(_id).m_IDPartType2;
        typeList[1].name = GetCharacter(_id).m_NamePartType2;
        typeList[2] = new PartsTypeInfo();
        typeList[2].id = GetCharacter(_id).m_IDPartType3;
        typeList[2].name = GetCharacter(_id).m_NamePartType3;
        return typeList;
    }
}
