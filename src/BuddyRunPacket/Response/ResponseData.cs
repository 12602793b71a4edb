namespace BuddyRunPacket.Response
{
    /// <summary>
    /// An owned character and its three equipped parts.
    /// </summary>
    public class CharInfo
    {
        public int   CharKey;
        public int[] ItemKey = new int[3];
    }

    public class Inventory
    {
        public int ItemKey;
    }

    /// <summary>
    /// IsEquip != 0 marks an equipped slot item.
    /// </summary>
    public class SlotInfo
    {
        public int IsEquip;
        public int ItemID;
        public int ItemCount;
    }

    /// <summary>
    /// MsgType holds a DefineNetwork.MAIL_TYPE value.
    /// </summary>
    public class MailData
    {
        public long   Index;
        public int    MsgType;
        public int    ItemKey;
        public int    ItemCount;
        public string Description;
    }

    /// <summary>
    /// An opponent sent with GameStart, with the first ReplaySize bytes of ReplayData as the
    /// replay.
    /// </summary>
    public class OtherUserData
    {
        public long   UKey;
        public string NickName;
        public int    Exp;
        public int    SameCategory;
        public int    Score;
        public int    OuterAccountType;
        public string OuterAccountID;
        public byte[] ReplayData;
        public int    ReplaySize;
    }

    /// <summary>
    /// One other racer's result, sent with GameEnd.
    /// </summary>
    public class CRacingResult
    {
    }

    public class StageInfoData
    {
        public int MapID;
        public int StarCount;
    }

    public class FriendStageInfoData
    {
        public int    MapID;
        public int    LastOuterAccountType;
        public string LastOuterAccountID;
    }

    public class StageRecord
    {
        public int MapID;
        public int ResultReward;
    }

    /// <summary>
    /// A racer's best record on one stage. RecordTime is a packed laptime.
    /// </summary>
    public class CRecordData
    {
        public long   UKey;
        public string NickName;
        public int    Exp;
        public int    RecordTime;
        public string UpdateDate;
        public string EveryPlayURL;
        public int    OuterAccountType;
        public string OuterAccountID;
    }

    /// <summary>
    /// A racer of the division. IsPromotion is 1 for promotion, -1 for demotion, 0 for neither.
    /// </summary>
    public class CUserRecord
    {
        public long   UKey;
        public string NickName;
        public int    Exp;
        public int    FirstGradeCount;
        public int    LastGradeCount;
        public int    IsPromotion;
        public int    OuterAccountType;
        public string OuterAccountID;
    }

    public class FriendData
    {
        public int    BestRapTime;
        public int    OuterAccountType;
        public string OuterAccountID;
    }
}
