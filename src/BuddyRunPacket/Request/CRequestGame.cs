using BuddyRunPacket.Response;

namespace BuddyRunPacket.Request
{
    public class CRequestGameStart : CRequestBase
    {
        public string NickName;
        public int    MapID;
        public int    PlayerCharacterID;
        public int[]  SloItemID;
    }

    /// <summary>
    /// Both racing times are packed as minutes*10000 + seconds*100 + hundredths.
    /// </summary>
    public class CRequestGameEnd : CRequestBase
    {
        public string NickName;
        public int    Grade;
        public int    MapID;
        public int    Gold;
        public int    ReplayDataSize;
        public byte[] ReplayData;
        public CRacingResult[] UserRecord;
        public int    RapTime;
        public int    StagePurpose;
        public int[]  StarReward;
        /// <summary>
        /// For example, 1 minute 23.45 seconds is sent as 1*10000 + 23*100 + 45 = 12345.
        /// </summary>
        public int    NotEffectItemRacingTime;
        public int    EffectItemRacingTime;
        public int    CharacterKey;
    }

    /// <summary>
    /// The empty requests below carry nothing beyond the fields of CRequestBase.
    /// </summary>
    public class CRequestRankGetList : CRequestBase
    {
    }

    public class CRequestStageInfoList : CRequestBase
    {
    }

    public class CRequestRoundMapInfo : CRequestBase
    {
    }

    public class CRequestDivisionInfo : CRequestBase
    {
    }

    public class CRequestStageRecord : CRequestBase
    {
        public int ReqType;
    }

    public class CRequestStageRacingRecord : CRequestBase
    {
        public int MapID;
    }

    public class CRequestFriendList : CRequestBase
    {
        public int MapID;
    }

    public class CRequestUpdateEveryPlay : CRequestBase
    {
        public string EveryPlayURL;
        public int    RapTime;
        public int    MapID;
    }
}
