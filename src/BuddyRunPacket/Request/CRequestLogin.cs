namespace BuddyRunPacket.Request
{
    /// <summary>
    /// Login/ : the first request of a session. UKey holds the key saved on this device, or "0".
    /// </summary>
    public class CRequestLogin : CRequestBase
    {
        public string NickName;
        public string ClientIP;
        public string PushToken;
        public string DeviceModel;
        public string DeviceOSVersion;
        public string OSLanguage;
        public string MarketInfo;
        public string Rooting;
        public string Version;
        public int    OuterAccountType;
        public string OuterAccountID;
        public string AccessToken;
    }

    public class CRequestGameCenterAuth : CRequestBase
    {
        public string PlayerId;
        public string BundleId;
        public string Name;
        public string PublicKeyUrl;
        public string Signature;
        public string Salt;
        public ulong  Timestamp;
    }

    public class CRequestOuterAccount : CRequestBase
    {
        public int    OuterAccountType;
        public int    ReqType;
        public string OuterAccountID;
        public string AccessToken;
    }

    /// <summary>
    /// ReqType 0 starts a session and 1 checks it. Only UKey of the base keys is set.
    /// </summary>
    public class CRequestCheckSession : CRequestBase
    {
        public int  ReqType;
        public long SessionUID;
    }

    public class CRequestGetProfile : CRequestBase
    {
        public string SearchUserUKey;
    }

    public class CRequestNotcie : CRequestBase
    {
    }

    public class CRequestServerTime : CRequestBase
    {
    }
}
