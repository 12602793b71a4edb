namespace BuddyRunPacket.Response
{
    public class CResponseStageInfoList : CResponeCommon
    {
        public StageInfoData[]       StageInfoList;
        public FriendStageInfoData[] FriendStageInfoList;
    }

    public class CResponseGameStart : CResponeCommon
    {
        public int             MapID;
        public int             MapPlayState;
        public int[]           GetStarPosition;
        public OtherUserData[] UserList;
    }

    public class CResponseGameEnd : CResponeCommon
    {
        public int Gold;
        public int Heart;
        public int IsLastMapPlay;
        public int IsStarReward;
        public int RacingScore;
        public int RecordResultID;
        public int TotalAccountExp;
        public int WinningStreakScore;
    }

    /// <summary>
    /// MapID, MapRecordTime, OuterAccountType and OuterAccountID are lists joined with ',' (one
    /// entry per stage of the round); RoundEndTime is a time whose fraction after '.' is cut off.
    /// </summary>
    public class CResponseRoundMapInfo : CResponeCommon
    {
        public int    LeagueKey;
        public int    CharKey;
        public int    CharacterLevel;
        /// <summary>
        /// Part1 to Part3 are three separate ints, where other requests use arrays.
        /// </summary>
        public int    Part1;
        public int    Part2;
        public int    Part3;
        public int    NowFuel;
        public string FuelUpdateTime;
        public string RoundEndTime;
        /// <summary>
        /// Entry k of each of these four lists belongs to the same stage, so all four split into
        /// the same count. For example, MapID "3,7" needs two entries in each of the others.
        /// </summary>
        public string MapID;
        public string MapRecordTime;
        public string OuterAccountType;
        public string OuterAccountID;
    }

    public class CResponseStageRecord : CResponeCommon
    {
        public StageRecord[] RecordData;
    }

    public class CResponseStageRacingRecord : CResponeCommon
    {
        public CRecordData[] UserData;
    }

    public class CResponseDivisionInfo : CResponeCommon
    {
        public CUserRecord[] UserData;
    }

    public class CResponseFriendList : CResponeCommon
    {
        public FriendData[] FriendList;
    }

    public class CResponseUpdateEveryPlay : CResponeCommon
    {
        public int TotalHeart;
    }
}
