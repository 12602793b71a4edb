// The game server stand-in's answers past the login (GameServer.cs says what the server is).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BuddyRunPacket.Request;
using BuddyRunPacket.Response;
using DefineBuddy;

public partial class GameServer
{
    private const string Ok = "0", Refused = "1", UsedReceipt = "518";
    private readonly List<string> redeemed = new List<string>();
    private int mailIds;

    partial void AddHandlers()
    {
        handlers.Add("BuyItem", BuyItem);
        handlers.Add("BuyCash", BuyCash);
        handlers.Add("ChangeHeart", HeartToCoin);
        handlers.Add("CharacterEquip", (a, r) => Equip(a, As<CRequestCharacterEquip>(r).CharKey, null));
        handlers.Add("ItemEquip", (a, r) => Equip(a, As<CRequestItemEquip>(r).CharKey, As<CRequestItemEquip>(r).ItemKey));
        handlers.Add("CharacterGetList", (a, r) => new CResponseCharacterList { ReturnCode = Ok, CInfo = a.Chars.Values.ToArray() });
        handlers.Add("GetInventory", (a, r) => new CResponeseInventory { ReturnCode = Ok, ItemData = a.Items.Select(i => new Inventory { ItemKey = i }).ToArray() });
        handlers.Add("ToyLevelUp", ToyLevelUp);
        handlers.Add("GetSlotInfo", (a, r) => new CResponseSlotInfo { ReturnCode = Ok, SlotItem = a.Slots.ToArray() });
        handlers.Add("ChangeSlot", ChangeSlot);
        handlers.Add("GameStart", GameStart);
        handlers.Add("GameEnd", GameEnd);
        handlers.Add("RankGetList", Ranking);
        handlers.Add("GetProfile", Profile);
        handlers.Add("StageRecord", (a, r) => new CResponseStageRecord { ReturnCode = Ok, RecordData = a.Stages.Select(s => new StageRecord { MapID = s.MapID, ResultReward = s.StarCount }).ToArray() });
        handlers.Add("GetStageRacingRecord", (a, r) => new CResponseStageRacingRecord { ReturnCode = Ok, UserData = RecordsOf(As<CRequestStageRacingRecord>(r).MapID, false).ToArray() });
        handlers.Add("GetFriendList", (a, r) => new CResponseFriendList { ReturnCode = Ok, FriendList = RecordsOf(As<CRequestFriendList>(r).MapID, true).Select(d => new FriendData { BestRapTime = d.RecordTime, OuterAccountType = d.OuterAccountType, OuterAccountID = d.OuterAccountID }).ToArray() });
        handlers.Add("GetRoundMapInfo", RoundMapInfo);
        handlers.Add("GetDivisionInfo", Division);
        handlers.Add("GetMailList", (a, r) => new CResponseMailList { ReturnCode = Ok, MailList = a.Mail.Count > 0 ? a.Mail.ToArray() : null });
        handlers.Add("GetMailItem", MailItem);
        handlers.Add("GetNotice", Notice);
        handlers.Add("FacebookReward", FacebookReward);
        handlers.Add("OuterAccount", OuterAccount);
        handlers.Add("GameCenter", (a, r) => new CResponseGameCenter { ReturnCode = Ok, UKey = long.Parse(a.UKey) });
        handlers.Add("UpdateEveryPlay", EveryPlay);
        handlers.Add("UpdateCommercialReward", AdViewReward);
    }

    // BuyItem/: a toy for hearts (with its default parts) or a part of an owned toy for coins, at
    // the shop tables' prices; a toy or part already owned, unknown or unaffordable is refused.
    private object BuyItem(Account a, Dictionary<string, object> req)
    {
        CRequestBuyItem r = As<CRequestBuyItem>(req);
        string code = Refused;
        if (r.BuyType == (int)eBuyType.eBuyCharacter)
        {
            DT_Shop_Character_Info info = characters.GetInfo(r.ItemID.ToString(CultureInfo.InvariantCulture));
            if (info != null && !a.Chars.ContainsKey(info.m_ID) && a.Heart >= info.m_Heart)
            {
                a.Heart -= info.m_Heart;
                AddChar(a, info);
                code = Ok;
            }
        }
        else
        {
            DT_Shop_CharacterParts_Info info = parts.GetInfo(r.ItemID.ToString(CultureInfo.InvariantCulture));
            if (info != null && a.Chars.ContainsKey(r.EquipCharacterkey) && PartOf(r.EquipCharacterkey, info.m_ID) && !a.Items.Contains(info.m_ID) && a.Money >= info.m_Coin)
            {
                a.Money -= info.m_Coin;
                a.Items.Add(info.m_ID);
                code = Ok;
            }
        }
        return new CResponseBuyItem { ReturnCode = code, Gold = a.Money, Heart = a.Heart };
    }

    // A part fits a toy when its part type is one of the toy's three.
    private bool PartOf(int charKey, int partId)
    {
        DT_Shop_Character_Info c = characters.GetInfo(charKey.ToString(CultureInfo.InvariantCulture));
        DT_Shop_CharacterParts_Info p = parts.GetInfo(partId.ToString(CultureInfo.InvariantCulture));
        return c != null && p != null && (p.m_IDPartsType == c.m_IDPartType1 || p.m_IDPartsType == c.m_IDPartType2 || p.m_IDPartsType == c.m_IDPartType3);
    }

    // BuyCash/: a store receipt (and its purchase token, when the store gives one) buys the
    // product's hearts once; a receipt seen before answers 518, an empty one or an unknown product
    // is refused.
    private object BuyCash(Account a, Dictionary<string, object> req)
    {
        CRequestBuyCash r = As<CRequestBuyCash>(req);
        DT_IAP_Appstore_Info info = iap.GetInfo(r.id.ToString(CultureInfo.InvariantCulture));
        string receipt = r.Receipt + "|" + r.PurchaseToken;
        string code = Refused;
        if (redeemed.Contains(receipt))
            code = UsedReceipt;
        else if (info != null && !string.IsNullOrEmpty(r.Receipt))
        {
            redeemed.Add(receipt);
            a.Heart += info.m_ItemValue;
            code = Ok;
        }
        return new CResponseBuyCash { ReturnCode = code, TotalHeart = a.Heart };
    }

    // ChangeHeart/: a DT_HeartToCoin product turns its hearts into its coins.
    private object HeartToCoin(Account a, Dictionary<string, object> req)
    {
        DT_HeartToCoin_Info info = heartToCoin.GetInfo(As<CRequestChangeHeart>(req).ProductID.ToString(CultureInfo.InvariantCulture));
        bool ok = info != null && a.Heart >= info.m_HeartValue;
        if (ok)
        {
            a.Heart -= info.m_HeartValue;
            a.Money += info.m_CoinValue;
        }
        return new CResponseChangeHeart { ReturnCode = ok ? Ok : Refused, TotalCoin = a.Money, TotalHeart = a.Heart };
    }

    // CharacterEquip/ and ItemEquip/: an owned toy becomes the equipped one; owned parts that fit it
    // become its three parts.
    private object Equip(Account a, int charKey, int[] itemKeys)
    {
        CharInfo c;
        bool ok = a.Chars.TryGetValue(charKey, out c);
        if (ok && itemKeys == null)
            a.EquipChar = charKey;
        else if (ok)
        {
            ok = itemKeys.Length == 3 && itemKeys.All(k => a.Items.Contains(k) && PartOf(charKey, k));
            if (ok)
                c.ItemKey = (int[])itemKeys.Clone();
        }
        return new CResponeCommon { ReturnCode = ok ? Ok : Refused };
    }

    // ToyLevelUp/: an owned toy goes to its next DT_CharacterLevel row for the current row's cost.
    private object ToyLevelUp(Account a, Dictionary<string, object> req)
    {
        int key = As<CRequestToyLevelUp>(req).CharacterKey;
        int level;
        bool ok = a.CharLevels.TryGetValue(key, out level);
        DT_CharacterLevel_Info now = ok ? Level(key, level) : null;
        ok = now != null && Level(key, level + 1) != null && a.Money >= now.m_LevelUpCostValue;
        if (ok)
        {
            a.Money -= now.m_LevelUpCostValue;
            a.CharLevels[key] = level + 1;
        }
        return new CResponeCommon { ReturnCode = ok ? Ok : Refused };
    }

    private DT_CharacterLevel_Info Level(int charKey, int level)
    {
        for (int i = 0; i < charLevels.GetInfoSize(); i++)
        {
            DT_CharacterLevel_Info info = charLevels.GetInfoByIndex(i);
            if (info.m_CharacterID == charKey && info.m_Level == level)
                return info;
        }
        return null;
    }

    // The player level of an exp total (DT_PlayerLevel) and its slot count.
    private DT_PlayerLevel_Info PlayerLevel(int exp)
    {
        DT_PlayerLevel_Info level = playerLevels.GetInfoByIndex(0);
        for (int i = 0; i < playerLevels.GetInfoSize(); i++)
            if (exp >= playerLevels.GetInfoByIndex(i).m_MinExp)
                level = playerLevels.GetInfoByIndex(i);
        return level;
    }

    // ChangeSlot/: takes items off, then puts owned items with a count left on while the player
    // level has free slots.
    private object ChangeSlot(Account a, Dictionary<string, object> req)
    {
        CRequestChangeSlot r = As<CRequestChangeSlot>(req);
        bool ok = true;
        foreach (int id in r.TakeOffItemID ?? new int[0])
            foreach (SlotInfo s in a.Slots.Where(s => s.ItemID == id))
                s.IsEquip = 0;
        foreach (int id in r.TakeOnItemID ?? new int[0])
        {
            SlotInfo s = a.Slots.Find(x => x.ItemID == id && x.ItemCount > 0);
            bool free = a.Slots.Count(x => x.IsEquip != 0) < PlayerLevel(a.Exp).m_SlotCount;
            ok &= s != null && (s.IsEquip != 0 || free);
            if (s != null && free)
                s.IsEquip = 1;
        }
        return new CResponseChangeSlot { ReturnCode = ok ? Ok : Refused, SlotItem = a.Slots.ToArray() };
    }

    private StageInfoData Stage(Account a, int mapId)
    {
        return a.Stages.Find(s => s.MapID == mapId);
    }

    // GameStart/: an open stage (map 0: the server chooses, the player's last open stage); the racers
    // are the other players who finished it with a replay, best times first (up to three), each with
    // that replay. Each equipped slot item sent is used up once.
    private object GameStart(Account a, Dictionary<string, object> req)
    {
        CRequestGameStart r = As<CRequestGameStart>(req);
        if (r.MapID == 0 && a.Stages.Count > 0)
            r.MapID = a.Stages[a.Stages.Count - 1].MapID;
        StageInfoData stage = Stage(a, r.MapID);
        if (stage == null)
            return new CResponseGameStart { ReturnCode = Refused, MapID = r.MapID, GetStarPosition = new int[0], UserList = new OtherUserData[0] };
        foreach (int id in r.SloItemID ?? new int[0])
            foreach (SlotInfo s in a.Slots.Where(s => s.ItemID == id && s.IsEquip != 0))
                s.IsEquip = --s.ItemCount > 0 ? 1 : 0;
        List<OtherUserData> users = new List<OtherUserData>();
        foreach (Account other in accounts.Values.Where(o => o != a && o.Replays.ContainsKey(r.MapID)).OrderBy(o => o.Records[r.MapID].RecordTime).Take(3))
        {
            byte[] replay = other.Replays[r.MapID];
            users.Add(new OtherUserData { UKey = long.Parse(other.UKey), NickName = other.NickName, Exp = other.Exp, SameCategory = League(other) == League(a) ? 1 : 0,
                Score = other.Score, OuterAccountType = other.OuterAccountType, OuterAccountID = other.OuterAccountID, ReplayData = replay, ReplaySize = replay.Length });
        }
        int[] stars = new int[3];
        int starBits;
        a.StarFlags.TryGetValue(r.MapID, out starBits);
        for (int i = 0; i < stars.Length; i++)
            stars[i] = (starBits >> i) & 1;
        bool cleared = stage != a.Stages[a.Stages.Count - 1];
        return new CResponseGameStart { ReturnCode = Ok, MapID = r.MapID, MapPlayState = cleared ? 2 : 0, GetStarPosition = stars, UserList = users.ToArray() };
    }

    // GameEnd/: the race's coins; a grade's score (30 for the first place down to 0 for the last)
    // and exp (10 a place above the last, at least 5); the stars got join the stage's, and three
    // stars give the stage's DT_Reward_ThreeStar reward once; a cleared current stage opens the
    // next, and a race on it gives the round's DT_Record grade of the player's league. The best time
    // keeps its replay. A level up mails the player a slot unlock or hearts.
    private object GameEnd(Account a, Dictionary<string, object> req)
    {
        CRequestGameEnd r = As<CRequestGameEnd>(req);
        StageInfoData stage = Stage(a, r.MapID);
        if (stage == null)
            return new CResponseGameEnd { ReturnCode = Refused, Gold = a.Money, Heart = a.Heart, TotalAccountExp = a.Exp };
        int grade = Math.Max(0, Math.Min(r.Grade, 3));
        Console.WriteLine("  place " + (grade + 1) + ", stage " + r.MapID + (r.StagePurpose == 1 ? " cleared" : "") + ", " + r.ReplayDataSize + " replay bytes");
        a.Money += Math.Max(0, r.Gold);
        int score = 10 * (3 - grade);
        a.Streak = grade == 0 ? a.Streak + 1 : 0;
        int streakScore = a.Streak > 1 ? 5 * (a.Streak - 1) : 0;
        a.Score += score + streakScore;
        int oldLevel = PlayerLevel(a.Exp).m_PlayerLevel;
        a.Exp += Math.Max(5, 10 * (3 - grade));
        a.Grades[r.ReplayDataSize == 0 && grade == 3 ? 4 : grade]++;

        int starBits;
        a.StarFlags.TryGetValue(r.MapID, out starBits);
        for (int i = 0; r.StarReward != null && i < r.StarReward.Length && i < 3; i++)
            if (r.StarReward[i] != 0)
                starBits |= 1 << i;
        a.StarFlags[r.MapID] = starBits;
        stage.StarCount = (starBits & 1) + ((starBits >> 1) & 1) + ((starBits >> 2) & 1);
        int starReward = 0;
        if (stage.StarCount == 3 && !a.StageRewards.ContainsKey(r.MapID))
        {
            DT_Reward_ThreeStar_Info reward = rewardStar.GetInfo(maps.GetInfo(r.MapID.ToString(CultureInfo.InvariantCulture)).m_StageRewardID.ToString(CultureInfo.InvariantCulture));
            a.StageRewards[r.MapID] = starReward = 1;
            if (reward.m_RewardTypeID == 1000)
                a.Heart += reward.m_RewardValue;
            else if (reward.m_RewardTypeID / 10000 == 1 && !a.Chars.ContainsKey(reward.m_RewardTypeID))
                AddChar(a, characters.GetInfo(reward.m_RewardTypeID.ToString(CultureInfo.InvariantCulture)));
            else if (!a.Items.Contains(reward.m_RewardTypeID))
                a.Items.Add(reward.m_RewardTypeID);
        }

        bool last = stage == a.Stages[a.Stages.Count - 1];
        int index = a.Stages.IndexOf(stage);
        DT_MapData_Info next = maps.GetInfoByIndex(maps.GetInfoSize() > index + 1 ? index + 1 : -1);
        if (last && r.StagePurpose == 1 && next != null)
            a.Stages.Add(new StageInfoData { MapID = next.m_ID });

        CRecordData best;
        if (r.ReplayDataSize > 0 && r.RapTime > 0 && (!a.Records.TryGetValue(r.MapID, out best) || r.RapTime < best.RecordTime))
        {
            a.Records[r.MapID] = new CRecordData { UKey = long.Parse(a.UKey), NickName = a.NickName, Exp = a.Exp, RecordTime = r.RapTime, UpdateDate = Now(), EveryPlayURL = string.Empty,
                OuterAccountType = a.OuterAccountType, OuterAccountID = a.OuterAccountID };
            a.Replays[r.MapID] = r.ReplayData;
        }

        // A level up mails a slot unlock (1002) when the level has more slots than the first, the
        // player has none waiting and its slots are not all in use; else hearts, as many as the level.
        DT_PlayerLevel_Info level = PlayerLevel(a.Exp);
        if (level.m_PlayerLevel > oldLevel)
        {
            bool slot = level.m_SlotCount > PlayerLevel(0).m_SlotCount && level.m_SlotCount > a.Slots.Count(s => s.IsEquip != 0) && a.Mail.All(m => m.ItemKey != 1002);
            a.Mail.Add(new MailData { Index = ++mailIds, MsgType = (int)DefineNetwork.MAIL_TYPE.EMAIL_LEVELUP, ItemKey = slot ? 1002 : 1000,
                ItemCount = slot ? 1 : level.m_PlayerLevel, Description = level.m_PlayerLevel.ToString(CultureInfo.InvariantCulture) });
        }

        return new CResponseGameEnd { ReturnCode = Ok, Gold = a.Money, Heart = a.Heart, IsLastMapPlay = last ? 1 : 0, IsStarReward = starReward, RacingScore = score,
            RecordResultID = last ? RecordGrade(a) : 0, TotalAccountExp = a.Exp, WinningStreakScore = streakScore };
    }

    // The id of the DT_Record row of the player's league (220000 + its row), the first row when none.
    private int RecordGrade(Account a)
    {
        int row = 0;
        for (int i = 0; i < records.GetInfoSize(); i++)
            if (records.GetInfoByIndex(i).m_PlayerLeagueID == League(a).m_LevelKey)
                row = i;
        return a.RecordGrade = 220000 + row;
    }

    // The DT_Ranking_Level league of a score.
    private DT_Ranking_Level_Info League(Account a)
    {
        DT_Ranking_Level_Info league = leagues.GetInfoByIndex(0);
        for (int i = 0; i < leagues.GetInfoSize(); i++)
            if (a.Score >= leagues.GetInfoByIndex(i).m_MinPoint)
                league = leagues.GetInfoByIndex(i);
        return league;
    }

    private List<Account> LeagueOf(Account a)
    {
        return accounts.Values.Where(o => League(o) == League(a)).OrderByDescending(o => o.Score).ToList();
    }

    // RankGetList/: the players of the player's league by score, as the rank parser reads them.
    private object Ranking(Account a, Dictionary<string, object> req)
    {
        List<Account> league = LeagueOf(a);
        List<object> rows = new List<object>();
        foreach (Account o in league)
        {
            CharInfo c = o.Chars[o.EquipChar];
            rows.Add(new Dictionary<string, object> { { "NickName", o.NickName }, { "Score", o.Score.ToString(CultureInfo.InvariantCulture) }, { "UKey", o.UKey },
                { "CharKey", c.CharKey.ToString(CultureInfo.InvariantCulture) }, { "Part1", c.ItemKey[0].ToString(CultureInfo.InvariantCulture) },
                { "Part2", c.ItemKey[1].ToString(CultureInfo.InvariantCulture) }, { "Part3", c.ItemKey[2].ToString(CultureInfo.InvariantCulture) },
                { "Exp", o.Exp }, { "FacebookID", FacebookId(o) } });
        }
        string leagueKey = League(a).m_LevelKey.ToString(CultureInfo.InvariantCulture);
        return new Dictionary<string, object> { { "ReturnCode", Ok }, { "LeagueKey", leagueKey }, { "DivisionKey", leagueKey + "-1" },
            { "MyRankIndex", league.IndexOf(a) }, { "MailCount", a.Mail.Count }, { "RankUserList", rows } };
    }

    private static long FacebookId(Account a)
    {
        return a.OuterAccountType == (int)OuterAccountType.Facebook ? long.Parse(a.OuterAccountID) : 0L;
    }

    private object Profile(Account a, Dictionary<string, object> req)
    {
        Account o;
        if (!accounts.TryGetValue(As<CRequestGetProfile>(req).SearchUserUKey ?? "", out o))
            return new CResponseGetProfile { ReturnCode = Refused, CharcterKey = new int[0] };
        return new CResponseGetProfile { ReturnCode = Ok, NickName = o.NickName, Exp = o.Exp, FacebookID = FacebookId(o), CharcterKey = o.Chars.Keys.ToArray(),
            Record_1st = o.Grades[0], Record_2nd = o.Grades[1], Record_3rd = o.Grades[2], Record_4th = o.Grades[3], Record_Retired = o.Grades[4] };
    }

    // The best records on a map, fastest first (only players linked to an outer account for friends).
    private IEnumerable<CRecordData> RecordsOf(int mapId, bool friends)
    {
        return accounts.Values.Where(o => o.Records.ContainsKey(mapId) && (!friends || o.OuterAccountType != 0)).Select(o => o.Records[mapId]).OrderBy(d => d.RecordTime);
    }

    // GetRoundMapInfo/: the league, the equipped toy, its fuel, the time left in the round (to the
    // UTC day's end, h:m:s.fff) and, for each open stage, the best time on it and who holds it.
    private object RoundMapInfo(Account a, Dictionary<string, object> req)
    {
        CharInfo c = a.Chars[a.EquipChar];
        List<CRecordData> best = a.Stages.Select(s => RecordsOf(s.MapID, false).FirstOrDefault()).ToList();
        return new CResponseRoundMapInfo { ReturnCode = Ok, LeagueKey = League(a).m_LevelKey, CharKey = c.CharKey, CharacterLevel = a.CharLevels[c.CharKey],
            Part1 = c.ItemKey[0], Part2 = c.ItemKey[1], Part3 = c.ItemKey[2], NowFuel = characters.GetInfo(c.CharKey.ToString(CultureInfo.InvariantCulture)).m_MaxFuel,
            FuelUpdateTime = Now(), RoundEndTime = (DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).ToString(@"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture),
            MapID = string.Join(",", a.Stages.Select(s => s.MapID)), MapRecordTime = string.Join(",", best.Select(d => d == null ? 0 : d.RecordTime)),
            OuterAccountType = string.Join(",", best.Select(d => d == null ? 0 : d.OuterAccountType)), OuterAccountID = string.Join(",", best.Select(d => d == null ? "" : d.OuterAccountID)) };
    }

    // GetDivisionInfo/: the league's players with their first and last places; the top player
    // goes up and the bottom one down when the league has more than one player.
    private object Division(Account a, Dictionary<string, object> req)
    {
        List<Account> league = LeagueOf(a);
        return new CResponseDivisionInfo { ReturnCode = Ok, UserData = league.Select((o, i) => new CUserRecord { UKey = long.Parse(o.UKey), NickName = o.NickName, Exp = o.Exp,
            FirstGradeCount = o.Grades[0], LastGradeCount = o.Grades[3] + o.Grades[4], IsPromotion = league.Count < 2 ? 0 : i == 0 ? 1 : i == league.Count - 1 ? -1 : 0,
            OuterAccountType = o.OuterAccountType, OuterAccountID = o.OuterAccountID }).ToArray() };
    }

    // GetMailItem/: takes one mail: hearts (1000) or coins (1001) answer the new total; a slot
    // unlock (1002) gives one of each slot item of DT_Shop_SlotItem.
    private object MailItem(Account a, Dictionary<string, object> req)
    {
        MailData mail = a.Mail.Find(m => m.Index == As<CRequestChangeMail>(req).MailIndex);
        if (mail == null)
            return new CResponseChangeMail { ReturnCode = Refused };
        a.Mail.Remove(mail);
        int total = mail.ItemCount;
        if (mail.ItemKey == 1000)
            total = a.Heart += mail.ItemCount;
        else if (mail.ItemKey == 1001)
            total = a.Money += mail.ItemCount;
        else if (mail.ItemKey == 1002)
            for (int i = 0; i < slotItems.GetInfoSize(); i++)
                AddSlotItem(a, slotItems.GetInfoByIndex(i).m_ID, mail.ItemCount);
        return new CResponseChangeMail { ReturnCode = Ok, ItemKey = mail.ItemKey.ToString(CultureInfo.InvariantCulture), ItemCount = total.ToString(CultureInfo.InvariantCulture) };
    }

    private void AddSlotItem(Account a, int id, int count)
    {
        SlotInfo s = a.Slots.Find(x => x.ItemID == id);
        if (s == null)
            a.Slots.Add(s = new SlotInfo { ItemID = id });
        s.ItemCount = Math.Min(s.ItemCount + count, slotItems.GetInfo(id.ToString(CultureInfo.InvariantCulture)).m_RocketGearMaxCount);
    }

    // GetNotice/: the server's notice and the one this player saw last (now marked seen).
    private object Notice(Account a, Dictionary<string, object> req)
    {
        CResponseNotice reply = new CResponseNotice { ReturnCode = Ok, NoticeUID = notice, ReadNoticeUID = a.ReadNotice };
        a.ReadNotice = reply.NoticeUID;
        return reply;
    }

    // FacebookReward/: the feed of a player linked to Facebook about the last round record gives
    // the DT_FacebookFeed reward of that record's DT_Record rank, once a record.
    private object FacebookReward(Account a, Dictionary<string, object> req)
    {
        bool ok = a.OuterAccountType == (int)OuterAccountType.Facebook && a.RecordGrade != 0;
        if (ok)
        {
            a.Heart += feeds.GetInfoByIndex(records.GetInfoByIndex(a.RecordGrade - 220000).m_RewardRank).m_FeedRewardValue;
            a.RecordGrade = 0;
        }
        return new CResponseFacebookReward { ReturnCode = ok ? Ok : Refused, TotalHeart = a.Heart };
    }

    // OuterAccount/: links the outer account to the player (ReqType 0), or finds the player it is
    // already linked to.
    private object OuterAccount(Account a, Dictionary<string, object> req)
    {
        CRequestOuterAccount r = As<CRequestOuterAccount>(req);
        Account owner = accounts.Values.FirstOrDefault(o => o.OuterAccountType == r.OuterAccountType && o.OuterAccountID == r.OuterAccountID && o.OuterAccountType != 0);
        if (owner == null && r.ReqType == 0 && !string.IsNullOrEmpty(r.OuterAccountID))
        {
            owner = a;
            a.OuterAccountType = r.OuterAccountType;
            a.OuterAccountID = r.OuterAccountID;
        }
        if (owner == null)
            return new CResponseOuterAccount { ReturnCode = Refused, NickName = a.NickName, UKey = long.Parse(a.UKey) };
        return new CResponseOuterAccount { ReturnCode = Ok, NickName = owner.NickName, UKey = long.Parse(owner.UKey) };
    }

    // UpdateEveryPlay/: the video joins the player's record on the last started map.
    private object EveryPlay(Account a, Dictionary<string, object> req)
    {
        CRequestUpdateEveryPlay r = As<CRequestUpdateEveryPlay>(req);
        CRecordData record;
        bool ok = a.Records.TryGetValue(r.MapID, out record) && !string.IsNullOrEmpty(r.EveryPlayURL);
        if (ok)
            record.EveryPlayURL = r.EveryPlayURL;
        return new CResponseUpdateEveryPlay { ReturnCode = ok ? Ok : Refused, TotalHeart = a.Heart };
    }

    // UpdateCommercialReward/: a watched ad gives the coins asked (a race's coins again) or the
    // DT_Reward_Etc ad reward, then the next ad waits five minutes.
    private object AdViewReward(Account a, Dictionary<string, object> req)
    {
        int money = As<CRequestCommercialReward>(req).Money;
        bool ok = DateTime.UtcNow >= a.NextAdTime;
        if (ok)
        {
            a.Money += money > 0 ? money : rewardEtc.GetInfo("270001").m_RewardItemValue;
            a.NextAdTime = DateTime.UtcNow.AddMinutes(5);
        }
        return new CResonseCommercialReward { ReturnCode = ok ? Ok : Refused, TotalHeart = a.Heart, TotalMoney = a.Money,
            LastUpdateCommercialTime = a.NextAdTime.ToString(Time, CultureInfo.InvariantCulture) };
    }
}
