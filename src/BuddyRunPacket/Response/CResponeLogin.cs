namespace BuddyRunPacket.Response
{
    /// <summary>
    /// Login/ reply. The account keys and totals (Ukey, Skey, NickName, Money, Heart, Exp,
    /// IsUsingGameCenter, FacebookID) are read from the raw JSON by the caller.
    /// </summary>
    public class CResponeLogin : CResponeCommon
    {
        public string   ServerStateString;
        public int      OuterAccountType;
        public string   OuterAccountID;
        public string   LastUpdateCommercialTime;
        public CharInfo EquipChar;
    }

    public class CResponseGameCenter : CResponeCommon
    {
        public long UKey;
    }

    public class CResponseOuterAccount : CResponeCommon
    {
        public string NickName;
        public long   UKey;
    }

    public class CResponseCheckSession : CResponeCommon
    {
        public long SessionUID;
    }

    public class CResponseGetProfile : CResponeCommon
    {
        public string NickName;
        public int    Exp;
        public long   FacebookID;
        public int[]  CharcterKey;
        public int    Record_1st;
        public int    Record_2nd;
        public int    Record_3rd;
        public int    Record_4th;
        public int    Record_Retired;
    }

    public class CResponseNotice : CResponeCommon
    {
        public string NoticeUID;
        public string ReadNoticeUID;
    }

    public class CResponseServerTime : CResponeCommon
    {
        public string ServerTime;
    }
}
