using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BuddyRunPacket.Request;
using BuddyRunPacket.Response;

namespace DefineBuddy
{
    public static class DefineNetwork
    {
        /// <summary>
        /// The presence of this PlayerPrefs key marks the tutorial as played.
        /// </summary>
        public const string m_keyTutorialPlay = "ToyRaceFirstPlay";
        public const string m_keyLanguageToy  = "ToyRaceLanguage";
        public static CResponeLogin m_resLogin;
        public delegate void ConnectedDelegate();
        public delegate void GetResponeDelegate( CResponeCommon respone );
        public delegate void GetProfileDelegate( CResponseGetProfile profile );

        public static string m_urlServer = string.Empty;
        public static string m_urlAssetServer = string.Empty;
        public static string m_urlPatchServer = string.Empty;

        public static string m_ukey = string.Empty;
        public static string m_findUkey = string.Empty;
        public static string m_findNickName = string.Empty;
        public static string m_findGameCenterId = string.Empty;
        public static string m_skey = string.Empty;
        public static string m_userID = string.Empty;
        public static int m_selCharacterLevel = 0;          // 사용하지 않음
        /// <summary>
        /// Character keys start at 10000. The key minus 10000 gives the character index.
        /// </summary>
        public static int m_selCharacterID = 10000;         // 기본 캐릭터 번호
        public static int m_SelCharacterPart1 = 0;
        public static int m_SelCharacterPart2 = 0;
        public static int m_SelCharacterPart3 = 0;
        public static int m_selCharacterFuel = 0;           // 사용하지 않음

        public static long m_userFacebookID = 0;            // 내 facebookID 
        public static int m_userLeagueKey = 0;              // 리그정보
        public static int m_userExp = 0;                    // 토이레벨
        public static int m_userStageLaptime = 0;           // 내 라벨타임

        /// <summary>
        /// Fills myExtIP, which login sends as ClientIP. If the request fails, myExtIP stays empty.
        /// </summary>
        public static IEnumerator RequestCheckIP() 
        {
            WWW myExtIPWWW;
            myExtIPWWW = new WWW ("http://ipconfig.co.kr");
            if( myExtIPWWW == null)
                yield break;
            
            yield return myExtIPWWW;
            if (!string.IsNullOrEmpty(myExtIPWWW.error))
            {
                DebugLog.e(myExtIPWWW.error);
            }
            else
            {                             
                myExtIP = myExtIPWWW.data;
                // Skips the label: "IP Address:" is 11 characters, and +12 also skips the one
                // character after it. The text then runs up to the next "<".
                myExtIP = myExtIP.Substring(myExtIP.IndexOf("IP Address:") + 12);
                myExtIP = myExtIP.Substring(0, myExtIP.IndexOf("<")); 
            }
            myExtIPWWW.Dispose ();
            myExtIPWWW = null;
        }

        public static bool m_bEncrypt = true;
        public static bool m_bCompression = false;
        public static bool m_bRoundReward = false;
        public static bool m_bSeasonReward = false;
        public static bool m_isUsingGameCenter = false;
        public static bool m_isUsingFaceBook = false;
        public static List<int> m_listEarnIDs = new List<int>(); // 획득 상품 리스트
        public static bool m_bEquipFail = false;
        public static bool m_bBuyFail = false;
        public static bool m_bPatchMode = true;              // 기본 true
        public static bool m_bServerMode = false;             // 기본 false(로그인 체크만으로 처리 가능할것으로 판단됨.)
         
        public static ToyRaceLanguage m_Language = ToyRaceLanguage.KOREA;

        public class PlayUserInfo
        {
            public string userId;
            public byte[] replaydata;
        }


        public static List<OtherUserData> m_listPlayerInfo = new List<OtherUserData>();

        public static int m_mapID = 0;
        public static int m_mapState = 0;
        public static int[] m_arStarPos = null;
        public static string m_strRoundTime;

        public static string m_strThemeName = string.Empty;
        public static string m_strStageName = string.Empty;
        public static string m_strMapFile = string.Empty;
        public static string m_strThemeFile = string.Empty;
        public static string m_strThemeNum = string.Empty;
        public static string m_strStageNum = string.Empty;

        public static Dictionary<int, CharInfo> m_dicCharacters = new Dictionary<int, CharInfo>();
        public static List<MailData> m_listMail = new List<MailData>();

        public static string m_jsonRankUserList = null;
        public static int m_coins = 0;
        public static int m_hearts = 0;
        public static int m_responeHearts = 0;
        public static int m_responeCoins = 0;
        public static long m_idFaceBook = 0L;
        public static bool m_bFindKey = false;
        public static bool m_bInvalidNickName = false;
        public static bool m_bChangeStage = false;

        public static string myExtIP = string.Empty;

        /// <summary>
        /// The delay in seconds between retries. Each request retries up to m_nRetryCheckNum times
        /// after its first attempt.
        /// </summary>
        public static float m_fSecRetryConnection = 2.0f;
        public static int m_nRetryCheckNum = 5;
        /// <summary>
        /// True only while a request that sets it is waiting for its reply. Not every request sets
        /// it.
        /// </summary>
        public static bool m_bNetworking = false;
        public static bool m_bCheckConnecting = false;
        public static bool m_bErrorConnection = false;

        public static bool m_bMaintenance = false;
        public static string m_strMaintenance = string.Empty;

        public static int m_raceEndScore = 0;
        public static int m_WinningStreakScore = 0;
        public static int m_raceEndExp = 0;
        public static bool m_bRaceEnded = false;

        public static bool   m_bStageCleared = false;
        public static int    m_recordId = 0;
 
        public static int    m_IsLastMapPlay = 0;
        public static int    m_IsStageStarReward = 0;
        public static int    m_nStageRewardId = 0;
        public static string m_strStageStarReward = string.Empty;
        public static System.DateTime m_dateTimeAdCount;

        public static System.Text.StringBuilder sb = new System.Text.StringBuilder();

        private static string m_strLogin               = "Login/";
        private static string m_strGetRankList         = "RankGetList/";
        private static string m_strGameStart           = "GameStart/";
        private static string m_strGameEnd             = "GameEnd/";
        private static string m_strCharacterEquip      = "CharacterEquip/";
        private static string m_strItemEquip           = "ItemEquip/";
        private static string m_strGetInventory        = "GetInventory/";
        private static string m_strBuyItem             = "BuyItem/";
        private static string m_strCharacterList       = "CharacterGetList/";
        private static string m_strGameCenterAuth      = "GameCenter/";
        private static string m_strNotice              = "GetNotice/";
        private static string m_strMailList            = "GetMailList/";
        private static string m_strMailItem            = "GetMailItem/";
        private static string m_strBuyCash             = "BuyCash/";
        private static string m_strHeartToCoin         = "ChangeHeart/";
        private static string m_strOuterAccount        = "OuterAccount/";
        private static string m_strProfile             = "GetProfile/";
        private static string m_strStageRecord         = "StageRecord/";
        private static string m_strCheckSession        = "CheckSession/";
        private static string m_strFacebookReward      = "FacebookReward/";
        private static string m_strGetSlotInfo         = "GetSlotInfo/";
        private static string m_strChangeSlot          = "ChangeSlot/";
        private static string m_strGetRoundMapInfo     = "GetRoundMapInfo/";
        private static string m_strGetStageRecord      = "GetStageRacingRecord/";
        private static string m_strGetRoundRecord      = "GetDivisionInfo/";
        private static string m_strUpdateEveryPlay     = "UpdateEveryPlay/";
        private static string m_strToyLevelUp          = "ToyLevelUp/";
        private static string m_strStageInfoList       = "GetStageInfoList/";
        private static string m_strStageFriendsRecord  = "GetFriendList/";
        private static string m_strCommercialReward    = "UpdateCommercialReward/";
        private static string m_strGetServerTime       = "GetServerTime/";

        public static List<CStageData> m_listStageRecordData = new List<CStageData>();

        public static long m_SessionUID = 0;
        // for slot data
        public static int m_slotEquipCount = 0;
        /// <summary>
        /// Holds up to three equipped slot items, packed from index 0. Race start sends
        /// m_arrSlotIDs as it is.
        /// </summary>
        public static int[] m_arrSlotIDs = new int[3];
        public static int[] m_arrSlotCounts = new int[3];
        public static int m_returnCodeCash = 0;

        public static bool m_bOuterLoginResult = false;

        private static void OuterLoginSuccess(string uid, string token)
        {
            m_bOuterLoginResult = true;
        }

        private static void OuterLoginError(string error)
        {
            m_bOuterLoginResult = true;
        }

        private static void OuterLoginCancle()
        {
            m_bOuterLoginResult = true;
        }

        // 로그인
        public static IEnumerator RequestLoginMessage(string _id, string _pw )
        {
            CRequestLogin requestLogin = new CRequestLogin();
            // The saved UKey is decrypted with the device's unique identifier as the key. If
            // decryption yields nothing, the stored key is removed and the player is logged out,
            // then login goes on without a UKey.
            if (PlayerPrefs.HasKey("ToyRaceMyKey"))
            {
                requestLogin.UKey = AESENC.AES.AESDecrypt128 ( PlayerPrefs.GetString ( "ToyRaceMyKey"), SystemInfo.deviceUniqueIdentifier );
                if (string.IsNullOrEmpty(requestLogin.UKey))
                {
                    PlayerPrefs.DeleteKey("ToyRaceMyKey");
                    GameSceneMng.Instance.Logout(false);
                }
            }
            requestLogin.SKey = string.Empty;
            // The login call sends "IOS" or "AOS". Other endpoints in this class send "Ios"/"Aos"
            // or "eIos"/"eAos". Platforms that are neither Android nor iPhone, such as the editor,
            // send the iOS form.
            string os = "IOS";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "AOS";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "IOS";
            }
            requestLogin.DeviceOS = os;
            requestLogin.Version = string.Empty;

            requestLogin.NickName = _id;
            requestLogin.ClientIP = myExtIP;
            requestLogin.PushToken = "Nothing";
            requestLogin.DeviceModel = SystemInfo.deviceModel;
            requestLogin.DeviceOSVersion = SystemInfo.operatingSystem;
            requestLogin.OSLanguage = Application.systemLanguage.ToString();
            requestLogin.MarketInfo = "null";
            requestLogin.Rooting = "0";

            string vers = string.Empty;
            // A stored version string takes priority over the patch manager's bundle version. If
            // neither exists, an empty version is sent.
            if (PlayerPrefs.HasKey("ToyRaceVersions"))  // TOYRace
                vers = PlayerPrefs.GetString("ToyRaceVersions");  // TOYRace
            else if (PatchManager.Instance != null)
                vers = PatchManager.Instance.m_szBundleVersion;
            requestLogin.Version = vers;	//TOYRace
                    
            // The Facebook login only runs when an earlier login stored that this account uses
            // Facebook.
            if (PlayerPrefs.HasKey("ToyRaceUsingFaceBook"))
            {
                SNSMng.Instance.Initiate(null);
                SNSMng.Instance.Login(SNSMng.SNS.Facebook, OuterLoginSuccess, OuterLoginError, OuterLoginCancle);

                // Polls every 0.3 seconds until one of the three outer-login callbacks sets the
                // flag. Success, error and cancel all end the wait.
                while (m_bOuterLoginResult == false)
                {
                    yield return new WaitForSeconds(0.3f);
                }

                // The Facebook account fields are filled only when SNSMng reports it initiated.
                // Otherwise they are sent as NONE with empty strings.
                if (SNSMng.Instance.initiated == true)
                {
                    requestLogin.OuterAccountType = (int)OuterAccountType.Facebook;
                    requestLogin.OuterAccountID = string.IsNullOrEmpty(SNSMng.Instance.userId) ? string.Empty : SNSMng.Instance.userId;
                    requestLogin.AccessToken = string.IsNullOrEmpty(SNSMng.Instance.accessToken) ? string.Empty : SNSMng.Instance.accessToken;
                }
                else
                {
                    requestLogin.OuterAccountType = (int)OuterAccountType.NONE;
                    requestLogin.OuterAccountID = string.Empty;
                    requestLogin.AccessToken = string.Empty;
                }
            }

            string json = Prime31.Json.encode(requestLogin);
            if (m_bEncrypt)
            {
                // The login body is encrypted with the restored key. From line 377 onward, later
                // requests use the key set from the new UKey.
                HttpEncryptor.RestoreKey();
                json = HttpEncryptor.DataEncoding(json);
            }

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);
            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            // Each failed attempt waits m_fSecRetryConnection seconds (2 by default) and resends
            // the same bytes. With m_nRetryCheckNum at 5 this allows up to 6 attempts, and then
            // m_bErrorConnection is set.
            L_RETRY:

            m_bNetworking = true;
            WWW wwwLogin = new WWW(m_urlServer + m_strLogin, postBytes, headers);
            yield return wwwLogin;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwLogin.error) && (cntRetry<m_nRetryCheckNum) )
            {
                cntRetry++;
                wwwLogin.Dispose();
                wwwLogin = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwLogin.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
            }
            else
            {

                m_bCheckConnecting = false;
                string decodeData = wwwLogin.text;
                if (m_bEncrypt)
                {
                    decodeData = HttpEncryptor.Decoding(decodeData);
                }

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var responeLogin = Prime31.Json.decodeObject<CResponeLogin>(dicJson);

                if (responeLogin == null)
                {
                    m_bErrorConnection = true;
                }
                else
                {
                    // "31" flags an invalid nickname, "100" flags server maintenance along with
                    // its message, and any other non-"0" code is treated as a connection error.
                    string returnCode = dicJson["ReturnCode"] as string;

                    if ( returnCode == "31" )
                    {
                        m_bInvalidNickName = true;
                    }
                    else if ( returnCode == "100" )
                    {
                        m_bMaintenance = true;
                        m_strMaintenance = responeLogin.ServerStateString;
                    }
                    else if ( returnCode != "0" )
                    {
                        m_bErrorConnection = true;
                    }
                    else
                    {
                        m_ukey = dicJson["Ukey"] as string;


                        // The new UKey is stored encrypted with the device identifier, so the next
                        // login on this device can send it. If encryption returns nothing, the old
                        // stored value is kept.
                        string aesEncryptKey = AESENC.AES.AESEncrypt128( m_ukey, SystemInfo.deviceUniqueIdentifier);
                        if (string.IsNullOrEmpty(aesEncryptKey) == false)
                        {
                            PlayerPrefs.SetString("ToyRaceMyKey", aesEncryptKey);
                        }


                        m_skey = dicJson["Skey"] as string;
                        m_userID = dicJson["NickName"] as string;
                        m_coins = System.Convert.ToInt32(dicJson["Money"]);
                        m_hearts = System.Convert.ToInt32(dicJson["Heart"]);
                        if (responeLogin.OuterAccountType == (int)OuterAccountType.Facebook)
                        {
                            m_userFacebookID = System.Convert.ToInt64(responeLogin.OuterAccountID);
                        }
                        m_userExp = m_raceEndExp = System.Convert.ToInt32(dicJson["Exp"]);
                        m_selCharacterID = responeLogin.EquipChar.CharKey;
                        // The character index is the character key minus 10000. The default key
                        // 10000 gives index 0.
                        DefineCharacter.m_selCharacterIndex = m_selCharacterID - 10000;
                        // EquipChar.ItemKey must hold at least three entries.
                        m_SelCharacterPart1 = responeLogin.EquipChar.ItemKey[0];
                        m_SelCharacterPart2 = responeLogin.EquipChar.ItemKey[1];
                        m_SelCharacterPart3 = responeLogin.EquipChar.ItemKey[2];

                        // 게임센터
                        m_isUsingGameCenter = System.Convert.ToBoolean(dicJson["IsUsingGameCenter"]);
                        // The Game Center flag is mirrored into PlayerPrefs so it survives
                        // restarts. It is removed when the server says the flag is off.
                        if (m_isUsingGameCenter == true)
                            PlayerPrefs.SetInt("ToyRaceUsingGameCenter", 1);
                        else if (PlayerPrefs.HasKey("ToyRaceUsingGameCenter"))
                            PlayerPrefs.DeleteKey("ToyRaceUsingGameCenter");

                        // 페이스북 정보 
                        m_idFaceBook = System.Convert.ToInt64(dicJson["FacebookID"]);
                        // A non-zero Facebook ID stores "ToyRaceUsingFaceBook". That key makes the
                        // next login run the Facebook step at line 241.
                        if (m_idFaceBook != 0)
                            PlayerPrefs.SetInt("ToyRaceUsingFaceBook", 1);
                        else if (PlayerPrefs.HasKey("ToyRaceUsingFaceBook"))
                            PlayerPrefs.DeleteKey("ToyRaceUsingFaceBook");


                        // DateTime.Parse throws if LastUpdateCommercialTime is null or not in a
                        // parsable format.
                        m_dateTimeAdCount = System.DateTime.Parse( responeLogin.LastUpdateCommercialTime );

                        // Switches encryption to the key set from this account's UKey. Every later
                        // request depends on this having run.
                        if (m_bEncrypt)
                            HttpEncryptor.SetKey(m_ukey);
                    }
                }
            }

            wwwLogin.Dispose();
            wwwLogin = null;
            yield return null;
        }

        // 랭킹 목록 받아오기
        public static IEnumerator RequestRankingMessage()
        {
            CRequestRankGetList requestRanking = new CRequestRankGetList();
            requestRanking.UKey = m_ukey;
            requestRanking.SKey = m_skey;
            string os = "Ios";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "Aos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "Ios";
            }
            requestRanking.DeviceOS = os;

            string json = Prime31.Json.encode(requestRanking);
            DebugLog.m(json);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);
            byte[] postBytes = new System.Text.UTF8Encoding().GetBytes(json);
            

            Hashtable headers = new Hashtable();
            if (m_bCompression)
            {
                headers.Add("Accept-Encoding", "gzip");
            }
            int cntRetry = 0;

L_RETRY:
            WWW wwwRequest = new WWW(m_urlServer + m_strGetRankList, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
            }
            else
            {

                m_bCheckConnecting = false;
                DebugLog.m(wwwRequest.text);
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                m_jsonRankUserList = decodeData;
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }


        //토이레벨, 챔피언십 랭킹, 스테이지 기록
        public static IEnumerator RequestStageInfoList( GetResponeDelegate connected, ConnectedDelegate cancelled)
        {
            CRequestStageInfoList request = new CRequestStageInfoList();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

        L_RETRY:

            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strStageInfoList, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
                cancelled();
            }
            else
            {

                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);


                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseStageInfoList>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 스테이지 시작
        public static IEnumerator RequestRaceStartMessage( string _stageID, GetResponeDelegate connected = null, ConnectedDelegate cancelled = null )
        {
            // The map fields are cleared first, so after a failed start none of them still
            // describe the previous stage.
            m_mapID = 0;
            m_strThemeName = string.Empty;
            m_strStageName = string.Empty;
            m_strMapFile = string.Empty;
            m_strThemeFile = string.Empty;

            CRequestGameStart requestGameStart = new CRequestGameStart();
            requestGameStart.UKey = m_ukey;
            requestGameStart.SKey = m_skey;
            string os = "Ios";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "Aos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "Ios";
            }
            requestGameStart.DeviceOS = os;
            requestGameStart.NickName = m_userID;
            requestGameStart.MapID = System.Convert.ToInt32 ( _stageID );
            requestGameStart.PlayerCharacterID = m_selCharacterID;
            requestGameStart.SloItemID = m_arrSlotIDs;

            string json = Prime31.Json.encode(requestGameStart);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            if (m_bCompression)
            {
                headers.Add("Accept-Encoding", "gzip");
            }
            int cntRetry = 0;

            // 스테이지 시작 보내기
            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strGameStart, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            // Race start makes a single attempt with no retry loop. Any error sets
            // m_bErrorConnection and calls neither callback.
            if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
            }
            else
            {

                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var responeGameStart = Prime31.Json.decodeObject<CResponseGameStart>(dicJson);
                // The opponent list is cleared on every parsed reply, even when the response is
                // null.
                m_listPlayerInfo.Clear();

                if (responeGameStart != null)
                {
                    DT_MapData_Info mapInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(responeGameStart.MapID.ToString());
                    // If the map ID has no data table entry, the m_* map fields stay cleared, but
                    // the stage record is still updated below.
                    if (mapInfo != null)
                    {
                        m_mapID = responeGameStart.MapID;
                        m_mapState = responeGameStart.MapPlayState;
                        m_arStarPos = responeGameStart.GetStarPosition;

                        m_strThemeName = mapInfo.m_ThemeName;
                        m_strStageName = mapInfo.m_StageName;
                        m_strMapFile = mapInfo.m_MapFile.ToString();
                        m_strThemeFile = mapInfo.m_ThemeFile;
                        m_strThemeNum = mapInfo.m_ThemeNumber;
                        m_strStageNum = mapInfo.m_StageNumber;
                    }

                    int nIndex = 0;
                    foreach (OtherUserData _user in responeGameStart.UserList)
                    {
                        if (_user != null)
                        {
                            DebugLog.m(nIndex + ".");
                            DebugLog.m(nIndex + ". User Key : " + _user.UKey);
                            DebugLog.m(nIndex + ". User ID : " + _user.NickName);
                            DebugLog.m(nIndex + ". Catagory ID : " + _user.SameCategory);
                            DebugLog.m(nIndex + ". Score : " + _user.Score);
                            DebugLog.m(nIndex + ". Exp : " + _user.Exp);

                            m_listPlayerInfo.Add(_user);
                        }

                        nIndex++;
                    }

                    // Stage IDs start at 60000, and the stage record list is indexed by the offset
                    // from that base. For example, map 60003 maps to index 3. The list must
                    // already hold that index, or the indexer throws.
                    int nMapIndex = responeGameStart.MapID - 60000;

                    m_listStageRecordData[nMapIndex].state = responeGameStart.MapPlayState;
                    m_listStageRecordData[nMapIndex].liststar.Clear();

                    // The stored star positions are replaced with the ones the server sent for
                    // this start.
                    for (int i = 0; i < responeGameStart.GetStarPosition.Length; i++)
                        m_listStageRecordData[nMapIndex].liststar.Add(responeGameStart.GetStarPosition[i]);

                    if ( connected != null )
                        connected(responeGameStart);
                }
                else
                {
                    if ( cancelled != null )
                        cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 스테이지 종료
        public static IEnumerator RequestRaceEndMessage( int _grade, int _mapId, int _gold, byte[] _replay, int cleared, int[] getStar, float NotEffectItemRacingTime, float EffectItemRacingTime, CRacingResult[] otherResults = null, int rapTime = 0, GetResponeDelegate connected = null, ConnectedDelegate cancelled = null)
        {
            m_raceEndScore = 0;
            m_WinningStreakScore = 0;
            m_raceEndExp = 0;
            m_bRaceEnded = false;

            // The cleared flag is only taken from this race when it was run on the newest stage in
            // the record list.
            if ( m_listStageRecordData.Count > 0 && m_listStageRecordData[m_listStageRecordData.Count-1].id == _mapId )
            {
                m_bStageCleared = System.Convert.ToBoolean(cleared);
            }

            // When m_bServerMode is false the result is applied locally: stars, stage state, the
            // next stage and the three-star reward are all computed here, and nothing is sent to
            // the server.
            if ( m_bServerMode == false )
            {
                // A map ID of 0 means no stage. Only the coins are added in that case.
                if (_mapId != 0)
                {

                    int nMapIndex = _mapId - 60000;

                    // GetMapData is called here with the offset index, not the full map ID. For
                    // example, map 60002 looks up index 2.
                    m_nStageRewardId = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(nMapIndex).m_StageRewardID;
                    DT_Reward_ThreeStar_Info info = SingletonMonoBehaviour<DataTableManager>.Instance.GetRewardStarInfo(m_nStageRewardId.ToString());

                    m_listStageRecordData[nMapIndex].liststar.Clear();
                    m_listStageRecordData[nMapIndex].starCount = 0;
                    // Every entry of getStar is kept as it is. Only non-zero entries count toward
                    // starCount, so {1,0,1} gives 2 stars.
                    for (int i = 0; i < getStar.Length; i++)
                    {
                        if ( getStar[i] != 0 )
                        {
                            m_listStageRecordData[nMapIndex].starCount++;
                        }
                        m_listStageRecordData[nMapIndex].liststar.Add(getStar[i]);
                    }
                    // State 2 marks a cleared stage and is never lowered here. Any other state
                    // becomes 1 once the stage has been raced.
                    if ( m_listStageRecordData[nMapIndex].state!=2 )
                    {
                        m_listStageRecordData[nMapIndex].state = 1;
                    }

                    // Clearing the last stage in the list marks it 2 and appends the next stage
                    // (ID + 1) with state 0. This is how the next stage becomes available.
                    if ( cleared == 1 && nMapIndex == m_listStageRecordData.Count-1 )
                    {
                        m_listStageRecordData[nMapIndex].state = 2;
                        CStageData sData = new CStageData();
                        sData.id = _mapId + 1;
                        sData.state = 0;
                        sData.starCount = 0;
                        sData.liststar.Clear();
                        m_listStageRecordData.Add(sData);
                    }

                    // Reward type 1000 adds hearts. Setting getReward to 1 stops the same
                    // three-star reward from being granted again, and it also stops the character
                    // and item branches below in the same call.
                    if ( m_listStageRecordData[nMapIndex].starCount==3 && m_listStageRecordData[nMapIndex].getReward == 0 && info.m_RewardTypeID == 1000 )
                    {
                        m_listStageRecordData[nMapIndex].getReward = m_IsStageStarReward = 1;
                        m_hearts += info.m_RewardValue;
                    }

                    // Reward types 10000 to 19999 (integer division by 10000 gives 1) unlock a
                    // character together with its three default parts.
                    if ( m_listStageRecordData[nMapIndex].starCount==3 && m_listStageRecordData[nMapIndex].getReward == 0 && info.m_RewardTypeID/10000 == 1 )
                    {
                        DT_Shop_Character_Info _data = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(info.m_RewardTypeID.ToString());
                        CharInfo chInfo = new CharInfo();
                        chInfo.CharKey = info.m_RewardTypeID;
                        chInfo.ItemKey[0] = _data.m_DefaultPartsID1;
                        chInfo.ItemKey[1] = _data.m_DefaultPartsID2;
                        chInfo.ItemKey[2] = _data.m_DefaultPartsID3;
                        // Dictionary.Add throws if this character key is already in
                        // m_dicCharacters.
                        m_dicCharacters.Add(chInfo.CharKey, chInfo);

                        // The character key and each default part key are all recorded as earned
                        // items.
                        m_listEarnIDs.Add(chInfo.CharKey);
                        for ( int i=0; i<chInfo.ItemKey.Length; i++ )
                            m_listEarnIDs.Add(chInfo.ItemKey[i]);

                        m_listStageRecordData[nMapIndex].getReward = m_IsStageStarReward = 1;
                        m_strStageStarReward = info.m_ImageFileName;
                    }

                    // Reward types 50000 to 99999 (integer division by 50000 gives 1) record one
                    // earned item.
                    if ( m_listStageRecordData[nMapIndex].starCount==3 && m_listStageRecordData[nMapIndex].getReward == 0 && info.m_RewardTypeID/50000 == 1 )
                    {
                        m_listEarnIDs.Add(info.m_RewardTypeID);
                        m_listStageRecordData[nMapIndex].getReward = m_IsStageStarReward = 1;
                        m_strStageStarReward = info.m_ImageFileName;
                    }
                }

                // In local mode the race gold is added to the current coins. In server mode the
                // coins are replaced by the server's total instead.
                m_coins += _gold;
                m_bRaceEnded = true;
            }
            else
            {
                CRequestGameEnd requestGameEnd = new CRequestGameEnd();
                requestGameEnd.UKey = m_ukey;
                requestGameEnd.SKey = m_skey;
                string os = "eIos";
                if (Application.platform == RuntimePlatform.Android)
                {
                    os = "eAos";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    os = "eIos";
                }
                requestGameEnd.DeviceOS = os;
                requestGameEnd.NickName = m_userID;
                requestGameEnd.Grade = _grade;
                requestGameEnd.MapID = _mapId;
                requestGameEnd.Gold = _gold;
                // A null replay is sent as size 0 with no data. Otherwise the bytes are copied
                // into a new array, so later changes by the caller do not alter the request.
                if (_replay == null)
                {
                    requestGameEnd.ReplayDataSize = 0;
                    requestGameEnd.ReplayData = null;
                }
                else
                {
                    requestGameEnd.ReplayDataSize = _replay.Length;
                    requestGameEnd.ReplayData = new byte[_replay.Length];
                    System.Array.Copy(_replay, requestGameEnd.ReplayData, _replay.Length);
                }

                requestGameEnd.UserRecord = otherResults;
                requestGameEnd.RapTime = rapTime;
                requestGameEnd.StagePurpose = cleared;
                requestGameEnd.StarReward = getStar;
                // Both racing times are sent in the packed minutes/seconds/hundredths form.
                requestGameEnd.NotEffectItemRacingTime = GetStageLaptimeFloatToInt(NotEffectItemRacingTime);
                requestGameEnd.EffectItemRacingTime = GetStageLaptimeFloatToInt(EffectItemRacingTime);

                requestGameEnd.CharacterKey = m_selCharacterID;

                string json = Prime31.Json.encode(requestGameEnd);
                if (m_bEncrypt)
                    json = HttpEncryptor.DataEncoding(json);

                byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

                Hashtable headers = new Hashtable();
                int cntRetry = 0;

        L_RETRY:
                m_bNetworking = true;
                WWW wwwRequest = new WWW(m_urlServer + m_strGameEnd, postBytes, headers);
                yield return wwwRequest;
                m_bNetworking = false;

                if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
                {
                    DebugLog.w(wwwRequest.error);
                    cntRetry++;
                    wwwRequest.Dispose();
                    wwwRequest = null;

                    m_bCheckConnecting = true;
                    yield return new WaitForSeconds(m_fSecRetryConnection);

                    goto L_RETRY;
                }
                else if (!string.IsNullOrEmpty(wwwRequest.error))
                {
                    DebugLog.e("Error. can not connect server");
                    m_bCheckConnecting = false;
                    m_bErrorConnection = true;

                    if ( cancelled!=null )
                        cancelled();
                }
                else
                {

                    m_bCheckConnecting = false;
                    string decodeData = wwwRequest.text;
                    if (m_bEncrypt)
                        decodeData = HttpEncryptor.Decoding(decodeData);

                    var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                    var responeGameEnd = Prime31.Json.decodeObject<CResponseGameEnd>(dicJson);

                    if (responeGameEnd != null)
                    {
                        // The server totals replace the local coin and heart counts and are also
                        // kept as the response values.
                        m_coins = m_responeCoins = responeGameEnd.Gold;
                        m_hearts = m_responeHearts = responeGameEnd.Heart;
                        m_IsStageStarReward = responeGameEnd.IsStarReward;

                        // The reward image is only looked up when the server reports a star
                        // reward. It uses the same offset index as the local path.
                        if (m_IsStageStarReward == 1)
                        {
                            int nMapIndex = _mapId - 60000;
                            m_nStageRewardId = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(nMapIndex).m_StageRewardID;
                            DT_Reward_ThreeStar_Info info = SingletonMonoBehaviour<DataTableManager>.Instance.GetRewardStarInfo(m_nStageRewardId.ToString());
                            m_strStageStarReward = info.m_ImageFileName;
                        }

                        m_raceEndScore = responeGameEnd.RacingScore;
                        m_WinningStreakScore = responeGameEnd.WinningStreakScore;
                        m_raceEndExp = responeGameEnd.TotalAccountExp;
                        m_IsLastMapPlay = responeGameEnd.IsLastMapPlay;
                        // The record ID is only updated when this was the last map played.
                        // Otherwise it keeps its previous value.
                        if (m_IsLastMapPlay == 1)
                        {
                            m_recordId = responeGameEnd.RecordResultID;
                        }

                        sb.AppendFormat("total coins : {0}", m_responeCoins);
                        sb.Remove(0, sb.Length);
                        sb.AppendFormat("total hearts : {0}", m_responeHearts);
                        sb.Remove(0, sb.Length);
                        sb.AppendFormat("LastPlay : {0}", m_IsLastMapPlay);
                        sb.Remove(0, sb.Length);
                        sb.AppendFormat("Record ID : {0}", m_recordId);
                        sb.Remove(0, sb.Length);

                        m_bRaceEnded = true;

                        int mapCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetMapDataCount();
                        // Clearing the final map stores the map count under "ToyRaceEnding".
                        if (SingletonMonoBehaviour<DataTableManager>.Instance.GetMapData(mapCount - 1).m_ID == _mapId && cleared == 1){  
                            PlayerPrefs.SetInt("ToyRaceEnding", mapCount);	//TOYRace
                        }
                        if (PlayerPrefs.HasKey("ToyRaceEnding"))	//TOYRace
                        {
                            int endCount = PlayerPrefs.GetInt("ToyRaceEnding");	//TOYRace
                            // If the stored count is below the current map count, the key is
                            // removed. This means more maps now exist than when the ending was
                            // stored.
                            if(endCount < mapCount){
                                PlayerPrefs.DeleteKey("ToyRaceEnding");	//TOYRace
                            }
                        }

                        if (connected != null)
                            connected(responeGameEnd);
                    }
                    else
                    {
                        if (cancelled != null)
                            cancelled();
                    }
                }

                wwwRequest.Dispose();
                wwwRequest = null;
            }

            yield return null;
        }

        // 아이템 구입
        public static IEnumerator RequestBuyItemMessage( eBuyType buyType, int itemId, ePayType payTpye, int charKey, GetResponeDelegate connected = null, ConnectedDelegate cancelled = null )
        {
            CRequestBuyItem requestBuyItem = new CRequestBuyItem();
            requestBuyItem.UKey = m_ukey;
            requestBuyItem.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            requestBuyItem.DeviceOS = os;
            requestBuyItem.BuyType = (int)buyType;
            requestBuyItem.ItemID = itemId;
            requestBuyItem.PayType = (int)payTpye;
            requestBuyItem.EquipCharacterkey = charKey;

            string json = Prime31.Json.encode(requestBuyItem);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

L_RETRY:
            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strBuyItem, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
                // m_bBuyFail is set both when retries run out and when the response cannot be
                // parsed.
                m_bBuyFail = true;
            }
            else
            {

                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var responeBuyItem = Prime31.Json.decodeObject<CResponseBuyItem>(dicJson);

                if (responeBuyItem != null)
                {
                    m_coins = responeBuyItem.Gold;
                    m_hearts = responeBuyItem.Heart;

                    m_bBuyFail = false;

                    if (connected != null)
                        connected(responeBuyItem);
                }
                else
                {
                    m_bBuyFail = true;

                    if (cancelled != null)
                        cancelled();
                }
            }
            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 캐릭터 장착
        public static IEnumerator RequestEquipCharacterMessage( int character_key, GetResponeDelegate connected = null, ConnectedDelegate cancelled = null )
        {
            CRequestCharacterEquip requestEquip = new CRequestCharacterEquip();   // 캐릭터 장착
            requestEquip.UKey = m_ukey;
            requestEquip.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            requestEquip.DeviceOS = os;
            requestEquip.CharKey = character_key;

            string json = Prime31.Json.encode(requestEquip);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

    L_RETRY:
            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strCharacterEquip, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

               goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                if ( cancelled!= null )
                    cancelled();
            }
            else
            {

                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var responeLogin = Prime31.Json.decodeObject<CResponseCharacterEquip>(dicJson);

                if (responeLogin != null)
                {
                    m_bEquipFail = false;

                    if (connected !=null )
                        connected(responeLogin);
                }
                else 
                {
                    m_bEquipFail = true;

                    if (cancelled != null )
                        cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }


        // 파츠 장착
        public static IEnumerator RequestEquipPartsMessage( int character_key, int[] parts_keys, GetResponeDelegate connected = null, ConnectedDelegate cancelled = null )
        {
            CRequestItemEquip requestEquip = new CRequestItemEquip();   // 파츠 장착
            requestEquip.UKey = m_ukey;
            requestEquip.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            requestEquip.DeviceOS = os;
            requestEquip.CharKey = character_key;
            requestEquip.ItemKey = parts_keys;

            string json = Prime31.Json.encode(requestEquip);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

    L_RETRY:
            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strItemEquip, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
            }
            else
            {

                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var responeLogin = Prime31.Json.decodeObject<CResponseItemEquip>(dicJson);

                if (responeLogin != null)
                {
                    // Parts equip also requires ReturnCode "0". Any other code is a failure and
                    // calls cancelled.
                    if (responeLogin.ReturnCode == "0")
                    {
                        m_bEquipFail = false;
                        if (connected != null)
                            connected(responeLogin);
                    }
                    else
                    {
                        m_bEquipFail = true;
                        if (cancelled != null)
                            cancelled();
                    }
                }
                else
                {
                    m_bEquipFail = true;
                    if (cancelled != null)
                        cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 획득한 캐릭터 및 파츠 정보 가져오기
        public static IEnumerator RequestGetCharacterList(GetResponeDelegate connected = null, ConnectedDelegate cancelled = null)
        {
            CRequestCharacterList requestCharacterList = new CRequestCharacterList();
            requestCharacterList.UKey = m_ukey;
            requestCharacterList.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            requestCharacterList.DeviceOS = os;

            string json = Prime31.Json.encode(requestCharacterList);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            if (m_bCompression)
            {
                headers.Add("Accept-Encoding", "gzip");
            }
            int cntRetry = 0;

    L_RETRY:
            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strCharacterList, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                if (cancelled != null)
                    cancelled();
            }
            else
            {

                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var responeCharacterList = Prime31.Json.decodeObject<CResponseCharacterList>(dicJson);

                // The owned characters are cleared before the null check. A response that cannot
                // be parsed therefore leaves the dictionary empty.
                m_dicCharacters.Clear();   

                if (responeCharacterList != null)
                {
                    if (responeCharacterList.CInfo != null)
                    {
                        foreach (CharInfo info in responeCharacterList.CInfo)
                        {
                            if (info != null)
                            {
                                // Add throws if the server list repeats a character key.
                                m_dicCharacters.Add(info.CharKey, info);
                            }
                        }
                    }

                    if (connected != null)
                        connected(responeCharacterList);
                }
                else
                {
                    if (cancelled != null)
                        cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 인벤토리 정보 가져오기
        public static IEnumerator RequestGetInventoryMessage(GetResponeDelegate connected = null, ConnectedDelegate cancelled = null)
        {
            CRequestGetInventory requestEquip = new CRequestGetInventory();
            requestEquip.UKey = m_ukey;
            requestEquip.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            requestEquip.DeviceOS = os;

            string json = Prime31.Json.encode(requestEquip);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            if (m_bCompression)
            {
                headers.Add("Accept-Encoding", "gzip");
            }
            int cntRetry = 0;

    L_RETRY:
            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strGetInventory, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                if (cancelled != null)
                    cancelled();
            }
            else
            {

                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                Dictionary<string, object> dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                CResponeseInventory responeInven = Prime31.Json.decodeObject<CResponeseInventory>(dicJson);

                // The earned list is cleared before the null check. A response that cannot be
                // parsed leaves it empty.
                m_listEarnIDs.Clear();

                if (responeInven != null)
                {
                    if (responeInven.ItemData != null)
                    {
                        foreach (Inventory _inven in responeInven.ItemData)
                        {
                            m_listEarnIDs.Add(_inven.ItemKey);
                        }
                    }

                    if (connected != null)
                        connected(responeInven);
                }
                else
                {
                    if (cancelled != null)
                        cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 게임센터 인증 정보 전송
        public static IEnumerator RequestGameCenterAuthMessage(string playerId, string bundleId, string name, string publicKeyUrl, string signature, string salt, ulong timestamp
			, ConnectedDelegate connected, ConnectedDelegate cancled)
        {
            CRequestGameCenterAuth request = new CRequestGameCenterAuth();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            request.PlayerId = playerId;
            request.BundleId = bundleId;
            request.Name = name;
            request.PublicKeyUrl = publicKeyUrl;
            request.Signature = signature;
            request.Salt = salt;
            request.Timestamp = timestamp;

            string json = Prime31.Json.encode(request);
            DebugLog.m(json);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

    L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strGameCenterAuth, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                DebugLog.m(decodeData);
                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseGameCenter>(dicJson);

                if (respone != null)
                {

                    m_isUsingGameCenter = true;
                    PlayerPrefs.SetInt("ToyRaceUsingGameCenter", 1);

                    // A Game Center account tied to a different UKey is recorded in the m_find
                    // fields so the caller can switch to that account.
                    if (respone.UKey.ToString() != m_ukey)
                    {
                        m_findUkey = respone.UKey.ToString();
                        m_findGameCenterId = name;
                        m_bFindKey = true;
                    }

                    connected();
                }
                else
                {
                    cancled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 공지사항 요청
        public static IEnumerator RequestGetNocieMessage()
        {
            CRequestNotcie request = new CRequestNotcie();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strNotice, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseNotice>(dicJson);

                if (respone != null)
                {
                    if (respone.NoticeUID != null)
                    {
                    }
                    
                    if (respone.ReadNoticeUID != null)
                    {
                    }

                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 우편 물품 목록 요청
        public static IEnumerator RequestGetMailListMessage( GetResponeDelegate  connected = null, ConnectedDelegate cancelled = null)
        {
            CRequestMailList request = new CRequestMailList();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strMailList, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                if (cancelled != null)
                    cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseMailList>(dicJson);

                if (respone != null)
                {
                    // The mail list is replaced only when the response carries one. With no mail,
                    // cancelled is called and then connected is still called.
                    if (respone.MailList != null)
                    {
                        m_listMail.Clear();
                        for (int i = 0; i < respone.MailList.Length; i++)
                            m_listMail.Add(respone.MailList[i]);
                    }
                    else
                    {
                        // 수령할 물품이 없음.
                        if (cancelled != null)
                            cancelled();
                    }

                    if (connected != null)
                        connected(respone);
                }
                else
                {
                    if (cancelled != null)
                        cancelled();
                }
                
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 우편 받기 요청.
        public static IEnumerator RequestGetMailItemMessage( long id, int type = 0)
        {
            CRequestChangeMail request = new CRequestChangeMail();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            request.ReqType = type;
            request.MailIndex = id;

            string json = Prime31.Json.encode(request);
            DebugLog.m(json);
                        
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strMailItem, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
            }
            else
            {
                m_bCheckConnecting = false;
                DebugLog.m(wwwRequest.text);
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseChangeMail>(dicJson);

                if (respone != null)
                {
                    // Item key "1000" puts the count into the heart response and "1001" into the
                    // coin response. Other keys change neither.
                    if ( respone.ItemKey == "1000" )
                    {
                        m_responeHearts = System.Convert.ToInt32(respone.ItemCount);
                    }
                    else if (respone.ItemKey == "1001")
                    {
                        m_responeCoins = System.Convert.ToInt32(respone.ItemCount);
                    }
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 하트/코인 구매(캐시차지) 요청
        public static IEnumerator RequestBuyCashMessage( int id, string receipt, string token = null, GetResponeDelegate connected = null, ConnectedDelegate cancelled = null )
        {
            CRequestBuyCash request = new CRequestBuyCash();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            // Store type 0 is for iPhone and 1 is for Android. On other platforms the request's
            // default value is left as it is.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                request.StoreType = 0;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                request.StoreType = 1;
            }
            request.id = id;
            request.Receipt = receipt;
            request.PurchaseToken = token;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strBuyCash, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                if (cancelled != null)
                    cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseBuyCash>(dicJson);

                if (respone != null)
                {
                    m_returnCodeCash = System.Convert.ToInt32(respone.ReturnCode); 
                    // A return code of 0 takes the server's heart total. Any other code reports
                    // the current hearts unchanged.
                    if ( m_returnCodeCash == 0 )
                    {
                        // 하트만 증가 시킴
                        m_responeHearts = respone.TotalHeart;
                    }
                    else
                    {
                        m_responeHearts = m_hearts;
                    }
   			
                    if (connected != null)
                        connected(respone);
                }
                else
                {
                    if (cancelled != null)
                        cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }
        
        // 하트<->코인 교환 요청
        public static IEnumerator RequestHeartToCoinMessage( int id, GetResponeDelegate connected = null, ConnectedDelegate cancelled = null)
        {
            CRequestChangeHeart request = new CRequestChangeHeart();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                request.StoreType = 0;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                request.StoreType = 1;
            }
            request.ProductID = id;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding().GetBytes(json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

        L_RETRY:

            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strHeartToCoin, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                if (cancelled != null)
                    cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseChangeHeart>(dicJson);

                if (respone != null)
                {
                    // The coin total goes only to the response value, while the heart total
                    // replaces m_hearts directly.
                    m_responeCoins = respone.TotalCoin;
                    m_hearts = respone.TotalHeart;

                    if (connected != null)
                        connected(respone);
                }
                else
                {
                    if (cancelled != null)
                        cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }


        // 외부계정 연동 요청
        public static IEnumerator RequestOuterAccountMessage( string ukey, string skey, int accountType, string accountID, string accestoken, ConnectedDelegate connected, ConnectedDelegate cancled, int reqType = 0 )
        {
            CRequestOuterAccount request = new CRequestOuterAccount();
            request.UKey = ukey;
            request.SKey = skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            request.OuterAccountType = accountType;
            request.OuterAccountID = accountID;
            request.AccessToken = accestoken;
            request.ReqType = reqType;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strOuterAccount, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                DebugLog.m(decodeData);
                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseOuterAccount>(dicJson);

                if (respone != null)
                {
                    m_isUsingFaceBook = true;
                    m_findUkey = respone.UKey.ToString();
                    m_findNickName = respone.NickName;
                    m_bFindKey = true;

                    connected();
                }
                else
                {
                    cancled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }
        public static IEnumerator RequestProfileMessage(string userKey, GetProfileDelegate connected, ConnectedDelegate cancled)
        {
            CRequestGetProfile request = new CRequestGetProfile();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            request.SearchUserUKey = userKey;

            string json = Prime31.Json.encode(request);
            DebugLog.m(json);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

    L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strProfile, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                DebugLog.m(decodeData);
                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseGetProfile>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        public delegate void GetRoundRecordDelegate( CResponseStageRecord record ); 
        public static IEnumerator RequestRoundRecordMessage(int reqType, GetRoundRecordDelegate connected, ConnectedDelegate cancled)
        {
            CRequestStageRecord request = new CRequestStageRecord();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            request.ReqType = reqType;

            string json = Prime31.Json.encode(request);
            DebugLog.m(json);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strStageRecord, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                DebugLog.m(decodeData);
                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseStageRecord>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // session
        public static IEnumerator RequestSession(bool isStartSession)
        {
            // Skips the call when there is no UKey yet. For any call other than a start, it also
            // skips when no session ID has been received.
            if (string.IsNullOrEmpty(m_ukey) == true || (isStartSession == false && m_SessionUID == 0))
            {
                DebugLog.m("Not logon yet or Invalid session: " + m_SessionUID);
                yield return null;
                yield break;
            }

            CRequestCheckSession request = new CRequestCheckSession();
            request.UKey = m_ukey;
            // ReqType 0 starts a session and 1 is used for every other call. The current session
            // ID is sent either way and replaced by the one returned.
            request.ReqType = isStartSession == true ? 0 : 1;
            request.SessionUID = m_SessionUID;

            string json = Prime31.Json.encode(request);

            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strCheckSession, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseCheckSession>(dicJson);

                if (respone != null)
                {
                    m_SessionUID = respone.SessionUID;
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
        }

        // getting mission reward.
        public static IEnumerator RequestFacebookFeedMessage( GetResponeDelegate connected, ConnectedDelegate cancelled)
        {
            CRequestFacebookReward request = new CRequestFacebookReward();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            string json = Prime31.Json.encode(request);
            DebugLog.m(json);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strFacebookReward, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                DebugLog.m(decodeData);
                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseFacebookReward>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 슬롯 정보 가져오기.
        public static CResponseSlotInfo m_responeSlotInfo = null;
        public static IEnumerator RequestGetSlotInfoMessage( GetResponeDelegate connected, ConnectedDelegate cancelled)
        {
            CRequestSlotInfo request = new CRequestSlotInfo();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            string json = Prime31.Json.encode(request);
            DebugLog.m(json);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strGetSlotInfo, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                DebugLog.m(decodeData);
                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseSlotInfo>(dicJson);

                if (respone != null)
                {

                    m_responeSlotInfo = respone;
                    // Stores the whole slot response and rebuilds the packed slot arrays before
                    // the callback runs.
                    SetSlotItems(respone.SlotItem);

                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // change slot equipment.
        public static IEnumerator RequestChangeSlotMessage(int[] offItemIDs, int[] onItemIDs, GetResponeDelegate connected, ConnectedDelegate cancelled)
        {
            CRequestChangeSlot request = new CRequestChangeSlot();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            request.TakeOffItemID = offItemIDs;
            request.TakeOnItemID = onItemIDs;

            string json = Prime31.Json.encode(request);
            DebugLog.m(json);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            WWW wwwRequest = new WWW(m_urlServer + m_strChangeSlot, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                DebugLog.m(decodeData);
                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseChangeSlot>(dicJson);

                if (respone != null)
                {
                    // The slot arrays are rebuilt from the server's reply before connected is
                    // called, so callers see the new equipment.
                    SetSlotItems(respone.SlotItem);
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        public static IEnumerator RequestGetListStage( GetResponeDelegate connected, ConnectedDelegate cancelled )
        {
            CRequestRoundMapInfo request = new CRequestRoundMapInfo();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:
            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strGetRoundMapInfo, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseRoundMapInfo>(dicJson);

                if (respone != null)
                {
                    m_userLeagueKey = respone.LeagueKey;
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        public static IEnumerator RequestGetStageRecord( int mapId, GetResponeDelegate connected, ConnectedDelegate cancelled )
        {
            CRequestStageRacingRecord request = new CRequestStageRacingRecord();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            request.MapID = mapId;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:
            WWW wwwRequest = new WWW(m_urlServer + m_strGetStageRecord, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseStageRacingRecord>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        public static IEnumerator RequestGetRoundRecord( GetResponeDelegate connected, ConnectedDelegate cancelled )
        {
            CRequestDivisionInfo request = new CRequestDivisionInfo();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:
            WWW wwwRequest = new WWW(m_urlServer + m_strGetRoundRecord, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseDivisionInfo>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        public static IEnumerator RequestUpdateEveryPlay(string url, int rapTime, GetResponeDelegate connected, ConnectedDelegate cancelled)
        {
            CRequestUpdateEveryPlay request = new CRequestUpdateEveryPlay();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            request.EveryPlayURL = url;
            request.RapTime = rapTime;
            // The map ID used is the one from the last successful race start.
            request.MapID = m_mapID;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:
            WWW wwwRequest = new WWW(m_urlServer + m_strUpdateEveryPlay, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseUpdateEveryPlay>(dicJson);

                if (respone != null)
                {
                    m_hearts = respone.TotalHeart;
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        public static IEnumerator RequestToyLevelUp(int charKey, GetResponeDelegate connected, ConnectedDelegate cancelled)
        {
            CRequestToyLevelUp request = new CRequestToyLevelUp();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            request.CharacterKey = charKey;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:
            WWW wwwRequest = new WWW(m_urlServer + m_strToyLevelUp, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseToyLevelUp>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }


        public static Dictionary<int, FriendStageInfoData> m_dicStageFriendData = new Dictionary<int, FriendStageInfoData>();
        public static IEnumerator RequestStageFriendsRecord(int mapId, GetResponeDelegate connected, ConnectedDelegate cancelled)
        {
            CRequestFriendList request = new CRequestFriendList();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            request.MapID = mapId;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:
            WWW wwwRequest = new WWW(m_urlServer + m_strStageFriendsRecord, postBytes, headers);
            yield return wwwRequest;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseFriendList>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 광고뷰 리워드 요청
        public static IEnumerator RequestAdViewReward( GetResponeDelegate connected, ConnectedDelegate cancelled, int coin = 0 )
        {
            CRequestCommercialReward request = new CRequestCommercialReward();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;
            request.Money = coin;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strCommercialReward, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResonseCommercialReward>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }

        // 서버 시간 정보를 가져 온다.
        public static IEnumerator RequestGetServerTime( GetResponeDelegate connected, ConnectedDelegate cancelled )
        {
            CRequestServerTime request = new CRequestServerTime();
            request.UKey = m_ukey;
            request.SKey = m_skey;
            string os = "eIos";
            if (Application.platform == RuntimePlatform.Android)
            {
                os = "eAos";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                os = "eIos";
            }
            request.DeviceOS = os;

            string json = Prime31.Json.encode(request);
            if (m_bEncrypt)
                json = HttpEncryptor.DataEncoding(json);

            byte[] postBytes = new System.Text.UTF8Encoding ().GetBytes (json);

            Hashtable headers = new Hashtable();
            int cntRetry = 0;

            L_RETRY:

            m_bNetworking = true;
            WWW wwwRequest = new WWW(m_urlServer + m_strGetServerTime, postBytes, headers);
            yield return wwwRequest;
            m_bNetworking = false;

            if (!string.IsNullOrEmpty(wwwRequest.error) && (cntRetry < m_nRetryCheckNum))
            {
                cntRetry++;
                wwwRequest.Dispose();
                wwwRequest = null;

                m_bCheckConnecting = true;
                yield return new WaitForSeconds(m_fSecRetryConnection);

                goto L_RETRY;
            }
            else if (!string.IsNullOrEmpty(wwwRequest.error))
            {
                m_bCheckConnecting = false;
                m_bErrorConnection = true;

                cancelled();
            }
            else
            {
                m_bCheckConnecting = false;
                string decodeData = wwwRequest.text;
                if (m_bEncrypt)
                    decodeData = HttpEncryptor.Decoding(decodeData);

                var dicJson = Prime31.Json.decode(decodeData) as Dictionary<string, object>;
                var respone = Prime31.Json.decodeObject<CResponseServerTime>(dicJson);

                if (respone != null)
                {
                    connected(respone);
                }
                else
                {
                    cancelled();
                }
            }

            wwwRequest.Dispose();
            wwwRequest = null;
            yield return null;
        }


        // DB로 부터 받은 인벤 스트링을 디코딩 한다.
        public static void DecodeList( string s )
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder ();

            m_listEarnIDs.Clear();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == ',' )
                {
                    m_listEarnIDs.Add(System.Convert.ToInt32(sb.ToString()));
                    sb.Remove(0, sb.Length);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the packed slot arrays from the server's slot list. Only entries with IsEquip
        /// != 0 are kept, and they are placed in order from index 0.
        /// </summary>
        private static void SetSlotItems(SlotInfo[] slots)
        {
            // The count and both arrays are reset first, so a slot that is no longer equipped does
            // not keep its old ID or count.
            m_slotEquipCount = 0;

            for ( int i=0; i<m_arrSlotIDs.Length; i++)
            {
                m_arrSlotIDs[i] = 0;
                m_arrSlotCounts[i] = 0;
            }

            for ( int i=0; i<slots.Length; i++)
            {
                if ( slots[i].IsEquip != 0 )
                {
                    // Only as many equipped items as m_arrSlotIDs has room for (3) are stored. A
                    // fourth equipped entry throws out of range, is caught, and is dropped. A null
                    // slots array throws before the loop.
                    try
                    {
                        m_arrSlotIDs[m_slotEquipCount] = slots[i].ItemID;
                        m_arrSlotCounts[m_slotEquipCount] = slots[i].ItemCount;

                        m_slotEquipCount++;
                    }
                    catch (System.Exception)
                    {
                        
                    }
                }
            }
        }

        /// <summary>
        /// Laptimes are packed as minutes*10000 + seconds*100 + hundredths. For example, 12345
        /// splits into 1 minute, 23 seconds and 45 hundredths, and is shown as "1: 23. 45".
        /// </summary>
        public static string GetStageLaptimeText(int time)
        {
            string laptime;
            int minutesAsInt = time / 10000;
            int remainderAsInt = time % 10000;
            int secondsAsInt = remainderAsInt / 100;
            // This is the same as remainderAsInt % 100, the hundredths part. For 2345 it gives
            // 2345 - 23*100 = 45.
            int tenthAsInt = remainderAsInt - (remainderAsInt / 100) * 100;

            // The shared sb is used as scratch space here. It is emptied after ToString so the
            // next caller starts from an empty builder.
            sb.AppendFormat("{0}: {1:D2}. {2:D2}", minutesAsInt, secondsAsInt, tenthAsInt);

            laptime = sb.ToString();
            sb.Remove(0, sb.Length);
            
            return laptime;
        }

        /// <summary>
        /// The input must hold three colon-separated integers. "1:23:45" gives 10000 + 2300 + 45 =
        /// 12345. With fewer than three parts the indexing throws, and a part that is not a number
        /// makes Convert throw.
        /// </summary>
        public static int GetStageLaptimeStringToInt(string strRaptime)
        {
            string[] arrRaptime = strRaptime.Split(':');
            int hour = System.Convert.ToInt32(arrRaptime [0]) * 10000;
            int min = System.Convert.ToInt32(arrRaptime [1]) * 100;
            int sec = System.Convert.ToInt32(arrRaptime [2]);
            int resultRaptime = hour + min + sec; 

            return resultRaptime;
        }

        /// <summary>
        /// Converts seconds held in a float into the packed laptime form. For example, 83.456 gives
        /// min 1, sec 23 and hsec 45, so the result is 10000 + 2300 + 45 = 12345.
        /// </summary>
        public static int GetStageLaptimeFloatToInt(float fLaptime)
        {
            int min = (int)(fLaptime / 60);
            int sec = (int)(fLaptime % 60);
            // Hundredths are cut off, not rounded. 0.456 of a second becomes 45.
            int hsec = (int)((fLaptime-(int)fLaptime) * 100);
            min *= 10000;
            sec *= 100;
            int resultRaptime = min + sec + hsec;
            return resultRaptime;
        }

        /// <summary>
        /// Map ID 0 means no stage and is never cleared. State 2 marks a cleared stage, indexed
        /// from 60000 as in the race code.
        /// </summary>
        public static bool isClearedStage(int mapid)
        {
            if (mapid == 0)
                return false;

            int nMapIndex = mapid - 60000;

            if ( m_listStageRecordData[nMapIndex].state == 2 )
                return true;

            return false;
        }


        /// <summary>
        /// The tutorial counts as played once the key exists in PlayerPrefs, whatever value it
        /// holds.
        /// </summary>
        public static bool isTutorialPlayed()
        {
            if (PlayerPrefs.HasKey(m_keyTutorialPlay))	//TOYRace
                return true;

            return false;
        }

        public static void LoadLevelMainOrTutorial()
        {
            if (isTutorialPlayed())
                Application.LoadLevel(1);
            else
                Application.LoadLevel("TutorialGame");
        }

        /// <summary>
        /// The kind of a mail (MailData.MsgType).
        /// </summary>
        public enum MAIL_TYPE
        {
            EMAIL_TOP_RANK,
            EMAIL_TOP_RANK_DAY,
            EMAIL_GAME_EVENT,
            EMAIL_TOY_BUY,
            EMAIL_LEVELUP,
        }


    }
}
