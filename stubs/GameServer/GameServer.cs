// Stand-in for the game's HTTP server, which can't be had here: a plain HttpListener on 127.0.0.1
// that answers the posts of DefineBuddy.DefineNetwork (Login/, CheckSession/, GetStageInfoList/,
// GameStart/, GameEnd/, BuyItem/, ...) at the paths the game posts to, with the game's own packet
// classes as JSON, encrypted as HttpEncryptor does (the default key for the login, the account's
// UKey key after it; a plain JSON body is answered plainly). It keeps the players' accounts, coins,
// hearts, toys, parts, slots, stage records, replays and mail in memory for its run and answers from
// them and the game's data tables (src/Resources/xmlData). It also serves the outside addresses the
// code names, reached through the host's --server-map: the check-IP page, and the replay upload,
// download and random-list endpoints (TestServerMng, NetworkBuddy.Networking, RandomReplayDown), and
// the asset bundles under the patch address (.../assetbundles/...: the shipped StreamingAssets folders).
//
//   dotnet run --project stubs/GameServer -- [--port N] [--maintenance TEXT] [--notice ID]
//     --port N            default: the port of DT_ServerPatchURL row 0 (the login's patch-mode server)
//     --maintenance TEXT  every login answers 100 (maintenance) with TEXT
//     --notice ID         the notice GetNotice/ names (each player's last seen one comes with it)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using BuddyRunPacket.Request;
using BuddyRunPacket.Response;
using DefineBuddy;

public partial class GameServer : IDisposable
{
    private const string Time = "yyyy-MM-dd HH:mm:ss";

    /// <summary>One player's state on the server.</summary>
    private class Account
    {
        public string UKey, NickName, SKey = string.Empty;
        public long SessionUID;
        public int Money, Heart, Exp, EquipChar, OuterAccountType;
        public string OuterAccountID = "0";
        public Dictionary<int, CharInfo> Chars = new Dictionary<int, CharInfo>();
        public Dictionary<int, int> CharLevels = new Dictionary<int, int>();
        public List<int> Items = new List<int>();
        public List<SlotInfo> Slots = new List<SlotInfo>();
        public List<StageInfoData> Stages = new List<StageInfoData>();
        public Dictionary<int, int> StageRewards = new Dictionary<int, int>();
        public Dictionary<int, CRecordData> Records = new Dictionary<int, CRecordData>();
        public Dictionary<int, byte[]> Replays = new Dictionary<int, byte[]>();
        public Dictionary<int, int> StarFlags = new Dictionary<int, int>();
        public int[] Grades = new int[5];
        public int Score, Streak, RecordGrade;
        public DateTime NextAdTime = DateTime.MinValue;
        public List<MailData> Mail = new List<MailData>();
        public string ReadNotice;
    }

    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    private readonly Random random = new Random();
    private readonly Dictionary<string, Func<Account, Dictionary<string, object>, object>> handlers;
    public readonly int port;
    public string maintenance, notice;

    public readonly CDT_Shop_CharacterManager characters = new CDT_Shop_CharacterManager();
    public readonly CDT_Shop_CharacterPartsManager parts = new CDT_Shop_CharacterPartsManager();
    public readonly CDT_MapDataManager maps = new CDT_MapDataManager();
    public readonly CDT_HeartToCoinManager heartToCoin = new CDT_HeartToCoinManager();
    public readonly CDT_IAP_AppstoreManager iap = new CDT_IAP_AppstoreManager();
    public readonly CDT_Reward_EtcManager rewardEtc = new CDT_Reward_EtcManager();
    public readonly CDT_Reward_ThreeStarManager rewardStar = new CDT_Reward_ThreeStarManager();
    public readonly CDT_Shop_SlotItemManager slotItems = new CDT_Shop_SlotItemManager();
    public readonly CDT_CharacterLevelManager charLevels = new CDT_CharacterLevelManager();
    public readonly CDT_PlayerLevelManager playerLevels = new CDT_PlayerLevelManager();
    public readonly CDT_FacebookFeedManager feeds = new CDT_FacebookFeedManager();
    public readonly CDT_ServerPatchURLManager serverUrls = new CDT_ServerPatchURLManager();
    public readonly CDT_Ranking_LevelManager leagues = new CDT_Ranking_LevelManager();
    public readonly CDT_RecordManager records = new CDT_RecordManager();

    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        int port = 0;
        string maintenance = null, notice = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--maintenance") maintenance = args[i + 1];
            else if (args[i] == "--notice") notice = args[i + 1];
        }
        using (GameServer server = new GameServer(port))
        {
            server.maintenance = maintenance;
            server.notice = notice;
            server.Start();
            Console.WriteLine("Game server on http://127.0.0.1:" + server.port + "/ (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }

    /// <summary>A server on 127.0.0.1:port; port 0 takes the port of DT_ServerPatchURL row 0.</summary>
    public GameServer(int port)
    {
        foreach (object table in new object[] { characters, parts, maps, heartToCoin, iap, rewardEtc, rewardStar, slotItems, charLevels, playerLevels, feeds, serverUrls, leagues, records })
            table.GetType().GetMethod("Load").Invoke(table, null);
        this.port = port != 0 ? port : new Uri(serverUrls.GetInfoByIndex(0).m_ServerURL).Port;
        listener.Prefixes.Add("http://127.0.0.1:" + this.port + "/");
        handlers = new Dictionary<string, Func<Account, Dictionary<string, object>, object>>
        {
            { "CheckSession", CheckSession }, { "GetStageInfoList", StageInfoList }, { "GetServerTime", ServerTime },
        };
        AddHandlers();
    }

    partial void AddHandlers();

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.GetContext();
            }
            catch (Exception)
            {
                return;     // stopped
            }
            ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
        }
    }

    private void Answer(HttpListenerContext ctx)
    {
        int status = 200;
        byte[] reply;
        try
        {
            lock (accounts)
                reply = Route(ctx.Request, ref status);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("! " + ctx.Request.Url.AbsolutePath + ": " + e);
            status = 500;
            reply = Encoding.UTF8.GetBytes(e.Message);
        }
        ctx.Response.StatusCode = status;
        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
        ctx.Response.Close();
    }

    private byte[] Route(HttpListenerRequest request, ref int status)
    {
        string path = request.Url.AbsolutePath.Trim('/');
        byte[] body;
        using (MemoryStream ms = new MemoryStream())
        {
            request.InputStream.CopyTo(ms);
            body = ms.ToArray();
        }
        byte[] other = Outside(path, request, body);
        if (other != null)
        {
            Console.WriteLine("> " + request.HttpMethod + " /" + path);
            return other;
        }

        string text = Encoding.UTF8.GetString(body);
        string key = null;
        Dictionary<string, object> req = Decode(text, ref key);
        Func<Account, Dictionary<string, object>, object> handler;
        Account account = null;
        if (req == null || (path != "Login" && !handlers.TryGetValue(path, out handler)))
        {
            status = req == null ? 400 : 404;
            return Encoding.UTF8.GetBytes("unknown request");
        }
        if (path != "Login")
        {
            // The body is under the account's key; its UKey names the same account.
            accounts.TryGetValue(Convert.ToString(req.ContainsKey("UKey") ? req["UKey"] : null, CultureInfo.InvariantCulture) ?? "", out account);
            if (account == null || (key != string.Empty && key != HttpEncryptor.KeyOf(account.UKey)))
                return Encode(new CResponeCommon { ReturnCode = "2" }, key);
        }
        Console.WriteLine("> " + path + (account != null ? " " + account.NickName : ""));
        object result = path == "Login" ? Login(req) : handlers[path](account, req);
        return Encode(result, key);
    }

    /// <summary>
    /// The request as a dictionary: plain JSON (key "") or text that decrypts under the default key
    /// or an account's key (the key found); null when none.
    /// </summary>
    private Dictionary<string, object> Decode(string text, ref string key)
    {
        if (text.StartsWith("{"))
        {
            key = string.Empty;
            return Prime31.Json.decode(text) as Dictionary<string, object>;
        }
        List<string> keys = new List<string> { HttpEncryptor.KeyOf(null) };
        foreach (string ukey in accounts.Keys)
            keys.Add(HttpEncryptor.KeyOf(ukey));
        foreach (string k in keys)
        {
            Dictionary<string, object> dict = Prime31.Json.decode(AESENC.AES.AESDecrypt128(text, k)) as Dictionary<string, object>;
            if (dict != null)
            {
                key = k;
                return dict;
            }
        }
        return null;
    }

    private static byte[] Encode(object reply, string key)
    {
        string json = Prime31.Json.encode(reply);
        return Encoding.UTF8.GetBytes(key == string.Empty ? json : AESENC.AES.AESEncrypt128(json, key));
    }

    private static T As<T>(Dictionary<string, object> req)
    {
        return Prime31.Json.decodeObject<T>(req);
    }

    private static string Now()
    {
        return DateTime.UtcNow.ToString(Time, CultureInfo.InvariantCulture);
    }

    // Login/: the stored UKey's account, else a new player by nickname (4 to 12 letters or digits,
    // not taken: else 31). A maintenance text answers 100.
    private object Login(Dictionary<string, object> req)
    {
        CRequestLogin login = As<CRequestLogin>(req);
        Dictionary<string, object> reply = new Dictionary<string, object>();
        if (maintenance != null)
        {
            reply["ReturnCode"] = "100";
            reply["ServerStateString"] = maintenance;
            return reply;
        }
        Account account;
        if (login.UKey == null || !accounts.TryGetValue(login.UKey, out account))
        {
            string nick = login.NickName ?? string.Empty;
            bool taken = false;
            foreach (Account other in accounts.Values)
                taken |= string.Equals(other.NickName, nick, StringComparison.OrdinalIgnoreCase);
            if (taken || nick.Length < 4 || nick.Length > 12 || !IsLettersAndDigits(nick))
            {
                reply["ReturnCode"] = "31";
                return reply;
            }
            account = NewAccount(nick);
        }
        account.SKey = Guid.NewGuid().ToString("N");
        CharInfo equip = account.Chars[account.EquipChar];
        reply["ReturnCode"] = "0";
        reply["Ukey"] = account.UKey;
        reply["Skey"] = account.SKey;
        reply["NickName"] = account.NickName;
        reply["Money"] = account.Money;
        reply["Heart"] = account.Heart;
        reply["Exp"] = account.Exp;
        reply["IsUsingGameCenter"] = false;
        reply["FacebookID"] = account.OuterAccountType == (int)OuterAccountType.Facebook ? long.Parse(account.OuterAccountID) : 0L;
        reply["OuterAccountType"] = account.OuterAccountType;
        reply["OuterAccountID"] = account.OuterAccountID;
        reply["LastUpdateCommercialTime"] = account.NextAdTime.ToString(Time, CultureInfo.InvariantCulture);
        reply["EquipChar"] = equip;
        return reply;
    }

    private static bool IsLettersAndDigits(string s)
    {
        foreach (char c in s)
            if (!char.IsLetterOrDigit(c))
                return false;
        return true;
    }

    // A new player starts as the offline game does: 1000 hearts, the first toy of the shop table
    // with its default parts, and the first stage open.
    private Account NewAccount(string nick)
    {
        Account account = new Account { NickName = nick, Heart = 1000 };
        do
            account.UKey = random.Next(1000000, 9999999).ToString(CultureInfo.InvariantCulture);
        while (accounts.ContainsKey(account.UKey));
        AddChar(account, characters.GetInfoByIndex(0));
        account.EquipChar = characters.GetInfoByIndex(0).m_ID;
        account.Stages.Add(new StageInfoData { MapID = maps.GetInfoByIndex(0).m_ID });
        accounts.Add(account.UKey, account);
        return account;
    }

    private static void AddChar(Account account, DT_Shop_Character_Info info)
    {
        CharInfo c = new CharInfo { CharKey = info.m_ID, ItemKey = new int[] { info.m_DefaultPartsID1, info.m_DefaultPartsID2, info.m_DefaultPartsID3 } };
        account.Chars[c.CharKey] = c;
        account.Items.Add(c.CharKey);
        account.CharLevels[c.CharKey] = 1;
        foreach (int part in c.ItemKey)
            if (!account.Items.Contains(part))
                account.Items.Add(part);
    }

    // CheckSession/: ReqType 0 starts a new session; 1 keeps it while the id matches (else 0).
    private object CheckSession(Account account, Dictionary<string, object> req)
    {
        CRequestCheckSession r = As<CRequestCheckSession>(req);
        if (r.ReqType == 0)
            account.SessionUID = ((long)random.Next() << 20) | (uint)random.Next(1 << 20);
        bool same = r.ReqType == 0 || r.SessionUID == account.SessionUID;
        return new CResponseCheckSession { ReturnCode = same ? "0" : "3", SessionUID = same ? account.SessionUID : 0 };
    }

    // GetStageInfoList/: the open stages in order (the last is the current one) with their stars,
    // and for each map the last other player linked to an outer account whose current stage it is.
    private object StageInfoList(Account account, Dictionary<string, object> req)
    {
        List<FriendStageInfoData> friends = new List<FriendStageInfoData>();
        Dictionary<int, FriendStageInfoData> byMap = new Dictionary<int, FriendStageInfoData>();
        foreach (Account other in accounts.Values)
        {
            if (other == account || other.OuterAccountType == 0)
                continue;
            int map = other.Stages[other.Stages.Count - 1].MapID;
            FriendStageInfoData f;
            if (!byMap.TryGetValue(map, out f))
                friends.Add(byMap[map] = f = new FriendStageInfoData { MapID = map });
            f.LastOuterAccountType = other.OuterAccountType;
            f.LastOuterAccountID = other.OuterAccountID;
        }
        return new CResponseStageInfoList { ReturnCode = "0", StageInfoList = account.Stages.ToArray(), FriendStageInfoList = friends.ToArray() };
    }

    private object ServerTime(Account account, Dictionary<string, object> req)
    {
        return new CResponseServerTime { ReturnCode = "0", ServerTime = Now() };
    }

    /// <summary>
    /// The outside addresses: the check-IP page, replay upload (form folder + file), replay
    /// download (Replay/FOLDER/FILE) and the random list (form folder + rndCnt); null for others.
    /// </summary>
    private byte[] Outside(string path, HttpListenerRequest request, byte[] body)
    {
        if (path == "" && request.HttpMethod == "GET")
            return Encoding.UTF8.GetBytes("<html><body>IP Address: " + request.RemoteEndPoint.Address + "</body></html>");
        // An asset bundle under the patch address: the shipped bundle folder, zipped as the engine
        // stand-in reads a downloaded one.
        int bundle = path.IndexOf("assetbundles/", StringComparison.Ordinal);
        string bundleFolder = bundle < 0 ? null : Path.Combine(AppContext.BaseDirectory, "StreamingAssets", path.Substring(bundle));
        if (bundleFolder != null && request.HttpMethod == "GET" && Directory.Exists(bundleFolder))
        {
            using (MemoryStream zipped = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(zipped, ZipArchiveMode.Create))
                    foreach (string file in Directory.GetFiles(bundleFolder))
                        zip.CreateEntryFromFile(file, Path.GetFileName(file));
                return zipped.ToArray();
            }
        }
        // A missing replay falls through to the unknown request answer (400).
        if (path.StartsWith("Replay/") && request.HttpMethod == "GET")
        {
            byte[] file;
            return files.TryGetValue(path.Substring("Replay/".Length), out file) ? file : null;
        }
        if (!path.EndsWith("upload.php") && !path.EndsWith("random.php"))
            return null;
        Dictionary<string, byte[]> form = Form(request.ContentType ?? "", body);
        string folder = form.ContainsKey("folder") ? Encoding.UTF8.GetString(form["folder"]).Trim('/') : "";
        if (path.EndsWith("upload.php"))
        {
            files[folder + "/" + Encoding.UTF8.GetString(form["file.name"])] = form["file"];
            return Encoding.UTF8.GetBytes("ok");
        }
        // random.php: up to rndCnt stored replays of the folder, by name under Replay/, in random order.
        List<string> names = new List<string>();
        foreach (string name in files.Keys)
            if (name.StartsWith(folder + "/"))
                names.Insert(random.Next(names.Count + 1), name);
        int count = form.ContainsKey("rndCnt") ? int.Parse(Encoding.UTF8.GetString(form["rndCnt"])) : 1;
        List<object> list = new List<object>();
        for (int i = 0; i < names.Count && i < count; i++)
            list.Add(new Dictionary<string, object> { { "name", names[i] } });
        return Encoding.UTF8.GetBytes(Prime31.Json.encode(new Dictionary<string, object> { { "files", list } }));
    }

    /// <summary>
    /// A WWWForm body: url-encoded fields, or multipart parts (a file part's name also gives
    /// "NAME.name", its file name).
    /// </summary>
    private static Dictionary<string, byte[]> Form(string contentType, byte[] body)
    {
        Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
        Encoding raw = Encoding.Latin1;
        int b = contentType.IndexOf("boundary=", StringComparison.Ordinal);
        if (b < 0)
        {
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                form[Uri.UnescapeDataString(pair.Split('=')[0])] = Encoding.UTF8.GetBytes(Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1)));
            return form;
        }
        string boundary = "--" + contentType.Substring(b + "boundary=".Length).Trim('"');
        foreach (string part in raw.GetString(body).Split(boundary))
        {
            int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (head < 0)
                continue;
            string headers = part.Substring(0, head);
            string name = Between(headers, "name=\"");
            string content = part.Substring(head + 4, part.Length - head - 4 - 2);
            form[name] = raw.GetBytes(content);
            if (headers.Contains("filename=\""))
                form[name + ".name"] = Encoding.UTF8.GetBytes(Between(headers, "filename=\""));
        }
        return form;
    }

    private static string Between(string text, string start)
    {
        int i = text.IndexOf(start, StringComparison.Ordinal) + start.Length;
        return text.Substring(i, text.IndexOf('"', i) - i);
    }
}
