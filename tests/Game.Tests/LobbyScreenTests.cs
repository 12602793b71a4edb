using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BuddyRunPacket.Response;
using DefineBuddy;
using UnityEngine;
using Xunit;

/// <summary>
/// The server-mode screens (the host's scenes League, Round and RoundRecord) against the game server
/// stand-in: the host's start on a data folder, a login by the game's request, then the scene loaded
/// by name and its scripts called as their FSMs would.
/// </summary>
[Collection("Engine")]
public class LobbyScreenTests
{
    /// <summary>
    /// Empty behaviour whose only use is to host request coroutines, since StartCoroutine needs a
    /// MonoBehaviour instance.
    /// </summary>
    public class NetRunner : MonoBehaviour
    {
    }

    static GameServer server;

    // The host's start on folder, pointed at a new server (a restart keeps the test's server).
    static void Start(string folder, bool restart = false)
    {
        Program.Start(folder);
        // A fresh start disposes the previous test's server so every test begins with no accounts.
        // A restart keeps it, so the account and its saved equipment are still there after the
        // host's start.
        if (!restart && server != null) Stop();
        if (server == null)
        {
            // Binding port 0 lets the system pick a free port. The probe is stopped again so that
            // GameServer can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new GameServer(port);
            server.Start();
        }
        DefineNetwork.m_urlServer = "http://127.0.0.1:" + server.port + "/";
        // These fields are static and outlive a scene, so the mail, slot info and ranking of an
        // earlier test are cleared here.
        DefineNetwork.m_bServerMode = true;
        DefineNetwork.m_listMail.Clear();
        DefineNetwork.m_responeSlotInfo = null;
        DefineRank.m_listCurrRanking.Clear();
    }

    /// <summary>
    /// Server mode is turned off again so that a later test in the Engine collection starts
    /// offline. The field is nulled so the next Start builds a new server.
    /// </summary>
    static void Stop()
    {
        server.Dispose();
        server = null;
        DefineNetwork.m_bServerMode = false;
    }

    static string Folder()
    {
        // A new folder on every call keeps one test's saves from loading in another. Tests that
        // restart reuse the same string.
        return Path.Combine(Path.GetTempPath(), "lobby-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>
    /// Fails the test if the request hasn't finished within 300 frames.
    /// </summary>
    static void Run(IEnumerator request)
    {
        bool done = false;
        new GameObject("net").AddComponent<NetRunner>().StartCoroutine(Then(request, () => done = true));
        Assert.True(EngineHost.RunUntil(() => done, 300));
    }

    /// <summary>
    /// Yielding a nested IEnumerator waits for the whole request to finish, so done is only flagged
    /// after it.
    /// </summary>
    static IEnumerator Then(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    // A new device logs in with the nickname; one with a stored key (nick null) as that account.
    static void Login(string nick)
    {
        // Without the stored key the login creates a new account for the nickname. With nick null
        // the key is kept and the server logs in the earlier account.
        if (nick != null) PlayerPrefs.DeleteKey("ToyRaceMyKey");
        // Cleared first so the assertion below proves this login set the key.
        DefineNetwork.m_ukey = string.Empty;
        Run(DefineNetwork.RequestLoginMessage(nick, "pw"));
        Assert.NotEqual(string.Empty, DefineNetwork.m_ukey);
    }

    // Races on stage 60000 finished first with two stars and a replay, as the race's end reports them.
    static void Races(int count)
    {
        // The race end works on this list, so it holds only stage 60000.
        DefineNetwork.m_listStageRecordData.Clear();
        DefineNetwork.m_listStageRecordData.Add(new CStageData { id = 60000 });
        for (int i = 0; i < count; i++)
        {
            Run(DefineNetwork.RequestRaceStartMessage("60000"));
            Run(DefineNetwork.RequestRaceEndMessage(0, 60000, 10, new byte[] { 1, 2 }, 1, new[] { 1, 1, 0 }, 30f, 30f, null, 3000));
        }
    }

    /// <summary>
    /// Returns the first object with the name that also carries T. Throws when none does.
    /// </summary>
    static T Find<T>(string name) where T : Component
    {
        foreach (GameObject go in EngineHost.AllObjects())
        {
            if (go.name == name && go.GetComponent<T>() != null) return go.GetComponent<T>();
        }
        throw new ArgumentException("no " + name);
    }

    /// <summary>
    /// Reflection reaches the private methods that the scene's FSMs call. The overload is picked by
    /// each argument's runtime type, so an int argument matches an int parameter. A null argument
    /// can't be passed, because GetType is called on it.
    /// </summary>
    static object Call(object target, string method, params object[] args)
    {
        object result = target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
            null, Array.ConvertAll(args, a => a.GetType()), null).Invoke(target, args);
        // A method that returns IEnumerator is started as a coroutine on the target, so the target
        // must then be a MonoBehaviour.
        if (result is IEnumerator) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
        return result;
    }

    // The league lobby loaded and its ranking in (SetupRank.Start sends Event_Start at its end).
    static SetupRank League()
    {
        EngineHost.LoadLevel("League");
        SetupRank rank = Find<SetupRank>("RankList");
        Assert.True(EngineHost.RunUntil(() => rank.m_fsmCam.EventsSent.Contains("Event_Start"), 300));
        return rank;
    }

    [Fact]
    public void League_RankingShowsThePlayersThatRacedByScore()
    {
        Start(Folder());
        Login("racer");
        Races(1);
        Login("slowpoke");

        SetupRank rank = League();

        // Only racer has raced, so racer leads. Slowpoke is the player logged in last and is
        // second.
        Assert.Equal(new[] { "racer", "slowpoke" }, rank.m_listRankCards.ConvertAll(c => c.state.m_userName.text).ToArray());
        Assert.Equal("30", rank.m_listRankCards[0].state.m_point.text);
        // m_userRanking is 1-based; the card index further down is m_userRanking - 1.
        Assert.Equal(2, rank.m_userRanking);
        Assert.Equal("BRONZE", rank.m_labelLeague.text);

        // The racer's profile (the card's FSM hands its user key over).
        Call(rank, "SetUserKey", rank.m_listRankCards[0].state.m_fsm.FsmVariables.GetFsmString("userKey").Value);
        Call(rank, "OpenProfile", Vector3.zero);
        Assert.True(EngineHost.RunUntil(() => rank.m_fsmCam.EventsSent.Contains("Event_ViewDialogProfile"), 300));
        Assert.Equal("racer", rank.m_fsmDialogProfile.FsmVariables.GetFsmString("profile_nickname").Value);
        Assert.Equal("1", rank.m_fsmDialogProfile.FsmVariables.GetFsmString("profile_record1st").Value.Trim());
        Stop();
    }

    [Fact]
    public void League_LevelUpMailsGiveHeartsAndSlotItemsThatStayEquippedAfterARestart()
    {
        string folder = Folder();
        Start(folder);
        Login("mailer");
        // Ten races give enough experience for both level-ups, so two reward mails are waiting.
        Races(10);
        PlayerPrefs.SetInt("ToyRaceTutorialFingerStart", 1);
        SetupRank rank = League();
        // Taken once the lobby has loaded, so the +2 counted below comes from the mail alone.
        int hearts = DefineNetwork.m_hearts;

        // Level 2 brings hearts, level 3 a slot: each mail's dialog, then the FSM reads it.
        Call(rank, "ActiveUIControl");
        Assert.True(EngineHost.RunUntil(() => rank.m_fsmCam.EventsSent.Contains("Event_ViewDialogLevelReward"), 300));
        Call(rank, "ReadMail");
        // Two mails were waiting; reading the first leaves one.
        Assert.True(EngineHost.RunUntil(() => DefineNetwork.m_listMail.Count == 1, 300));
        Assert.Equal(hearts + 2, DefineNetwork.m_hearts);
        Assert.True(rank.m_fsmEffectHeart.gameObject.activeSelf);
        rank.EnableStarted();
        EngineHost.Frame();
        Assert.Equal(2, rank.m_fsmCam.FsmVariables.GetFsmInt("toType").Value);
        Call(rank, "ReadMail");
        Assert.True(EngineHost.RunUntil(() => DefineNetwork.m_listMail.Count == 0, 300));

        // The lobby is loaded again so that the slot granted by the second mail shows.
        rank = League();
        SetupSlotItem slots = Find<SetupSlotItem>("SlotItem");
        slots.gameObject.SetActive(true);
        EngineHost.Frame();
        // The first shop slot is the rocket, as the slot's sprite name below checks.
        StateSlotItem rocket = slots.m_listSlotShop[0];
        Assert.True(rocket.arButton[(int)StateSlotItem.SlotItemState.Equip].activeSelf);
        rocket.OnEquip();
        Assert.True(EngineHost.RunUntil(() => rocket.arButton[(int)StateSlotItem.SlotItemState.UnEquip].activeSelf, 300));
        Assert.Equal("icon_slot_rocket", rank.m_arSlots[0].item.spriteName);

        // The same folder and the same server, with the stored key, so the equipped slot has to
        // come back from the server.
        Start(folder, true);
        Login(null);
        rank = League();
        Assert.True(rank.m_arSlots[0].item.gameObject.activeSelf);
        Assert.Equal("icon_slot_rocket", rank.m_arSlots[0].item.spriteName);
        Stop();
    }

    [Fact]
    public void Round_ListsStagesRecordsAndTheDivisionAndShowsTheEmptyStates()
    {
        Start(Folder());
        Login("rounder");
        Races(1);
        EngineHost.LoadLevel("Round");
        EngineHost.Frame();

        GetStageList stages = Find<GetStageList>("StageList");
        Call(stages, "Init");
        // The one race opened a second stage, so the list has two entries. Without a race it has
        // one.
        Assert.True(EngineHost.RunUntil(() => stages.rootList.GetChildList().Count == 2, 300));
        Assert.Equal("5 / 5", stages.labelFuel.text);

        comGetCharacterList toys = Find<comGetCharacterList>("CharacterList");
        Assert.True(EngineHost.RunUntil(() => toys.fsmCharacterList[0].fsm.FsmVariables.GetFsmBool("bHave").Value, 300));
        Call(toys, "SetCharacterInfo", 10000);
        Assert.Contains("Event_Have", toys.fsmDialogToyInfo.EventsSent);

        comGetStageRecord records = Find<comGetStageRecord>("StageRecord");
        records.Request(60000);
        Assert.True(EngineHost.RunUntil(() => records.labelLeadName.text == "rounder", 300));
        Assert.True(records.goRootLead.activeSelf);
        records.DestroyStageRecord();
        // Stage 60001 has no records, so the lead row hides.
        records.Request(60001);
        Assert.True(EngineHost.RunUntil(() => !records.goRootLead.activeSelf, 300));

        comGetRoundRecord division = Find<comGetRoundRecord>("RoundRecord");
        division.Request();
        // Only this player is on the server, so the division has one row and the player ranks
        // first.
        Assert.True(EngineHost.RunUntil(() => division.rootRoundRankList.transform.childCount == 1, 300));
        Assert.Equal("1", division.labelYourRank.text);

        comGetMailList mail = Find<comGetMailList>("MailList");
        mail.Request();
        // RoundLobby carries several FSMs. FSM_Blur's Event_UnBlur marks the mail answer as
        // handled, which here is empty.
        PlayMakerFSM blur = Array.Find(Find<PlayMakerFSM>("RoundLobby").GetComponents<PlayMakerFSM>(), f => f.FsmName == "FSM_Blur");
        Assert.True(EngineHost.RunUntil(() => blur.EventsSent.Contains("Event_UnBlur"), 300));
        Assert.Equal(0, mail.rootCell.transform.childCount);

        // A stage list that can't be had logs out.
        Stop();
        Call(stages, "Init");
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 0, 3000));
    }

    [Fact]
    public void Round_ToyLevelUpTakesItsPriceShowsTheNewLevelAndTheNextCanBeAsked()
    {
        Start(Folder());
        Login("leveller");
        Run(DefineNetwork.RequestHeartToCoinMessage(80001));
        // The exchange only reports the new coin count, so it is copied into m_coins and kept as
        // the base for the price checks.
        int coins = DefineNetwork.m_coins = DefineNetwork.m_responeCoins;
        EngineHost.LoadLevel("Round");
        EngineHost.Frame();
        comGetCharacterList toys = Find<comGetCharacterList>("CharacterList");
        Assert.True(EngineHost.RunUntil(() => toys.fsmCharacterList[0].fsm.FsmVariables.GetFsmBool("bHave").Value, 300));
        Call(toys, "SetCharacterInfo", 10000);
        Call(toys, "ActivateToyLevelUp", 280000);

        Call(toys, "RequestToyLevelUp");
        // Level 2 costs 500 coins.
        Assert.True(EngineHost.RunUntil(() => DefineNetwork.m_coins == coins - 500, 300));
        Assert.EndsWith("IS NOW LEVEL 2", toys.fsmDialogToyLevelup.FsmVariables.GetFsmString("level").Value);
        Assert.Equal((coins - 500).ToString(), toys.fsmDialogToyShop.FsmVariables.GetFsmString("coins").Value);

        // The next level's price, asked for with touch unlocked; the server agrees on the level.
        Assert.Equal(1 << LayerMask.NameToLayer("UI_Dialog"), toys.camUIDialog.eventReceiverMask.value);
        Call(toys, "RequestToyLevelUp");
        // Level 3 costs 1000 more, 1500 in all.
        Assert.True(EngineHost.RunUntil(() => DefineNetwork.m_coins == coins - 1500, 300));
        // The stage list reloads the player's data, so a selected level of 3 shows that the server
        // counted both level-ups.
        Call(Find<GetStageList>("StageList"), "Init");
        Assert.True(EngineHost.RunUntil(() => DefineNetwork.m_selCharacterLevel == 3, 300));
        Stop();
    }

    [Fact]
    public void Round_StageRecordShowsTheLeadAgainAfterAStageWithNone()
    {
        Start(Folder());
        Login("leader");
        Races(1);
        EngineHost.LoadLevel("Round");
        EngineHost.Frame();

        comGetStageRecord records = Find<comGetStageRecord>("StageRecord");
        records.Request(60002);
        Assert.True(EngineHost.RunUntil(() => records.fsmDialogStage.gameObject.activeSelf && !records.goRootLead.activeSelf, 300));
        records.DestroyStageRecord();
        records.Request(60000);
        Assert.True(EngineHost.RunUntil(() => records.labelLeadName.text == "leader", 300));
        Assert.True(records.goRootLead.activeSelf);
        Stop();
    }

    [Fact]
    public void Round_PlacesTwentyOneToTwentyThreeReadStNdRd()
    {
        Start(Folder());
        Login("placer");
        EngineHost.LoadLevel("Round");
        EngineHost.Frame();
        GetStageList stages = Find<GetStageList>("StageList");
        Call(stages, "Init");
        Assert.True(EngineHost.RunUntil(() => stages.rootList.GetChildList().Count == 1, 300));

        // The player behind place - 1 others and ahead of one, by time and by firsts.
        long me = Convert.ToInt64(DefineNetwork.m_ukey);
        comGetStageRecord records = Find<comGetStageRecord>("StageRecord");
        comGetRoundRecord division = Find<comGetRoundRecord>("RoundRecord");
        foreach (string place in new[] { "21ST", "22ND", "23RD" })
        {
            // The place is the leading two digits, e.g. "21ST" gives 21.
            int n = int.Parse(place.Substring(0, 2));
            // n + 1 entries, so the player at place n has n - 1 others ahead and one behind.
            CRecordData[] times = new CRecordData[n + 1];
            CUserRecord[] firsts = new CUserRecord[n + 1];
            for (int i = 0; i <= n; i++)
            {
                // Index n - 1 is the player. Every other key is unique and differs from the
                // player's, e.g. n = 21 puts the player at index 20 of 22.
                long key = i == n - 1 ? me : me + 1 + i;
                // Times rise with the index, so index order is time order.
                times[i] = new CRecordData { UKey = key, NickName = "p" + i, RecordTime = 1000 + i };
                // Firsts fall with the index, so the division ranks in the same order.
                firsts[i] = new CUserRecord { UKey = key, NickName = "p" + i, FirstGradeCount = 100 - i };
            }
            records.DestroyStageRecord();
            records.Connected(new CResponseStageRacingRecord { UserData = times });
            division.DestroyRoundRecord();
            division.Connected(new CResponseDivisionInfo { UserData = firsts });
            // The rank and its suffix are separate labels, e.g. "21" + "ST".
            Assert.Equal(place, records.labelYourRank.text + records.labelYourRankTh.text);
            Assert.Equal(place, division.labelYourRank.text + division.labelYourRankTh.text);
        }
        Stop();
    }

    [Fact]
    public void RoundRecord_ShowsEachStagesStarsAndGoesBackToTheMenu()
    {
        Start(Folder());
        Login("starry");
        Races(1);
        EngineHost.LoadLevel("RoundRecord");
        SetupRecord record = Find<SetupRecord>("SetupRecord");
        // One record per map in the table, whether raced or not.
        Assert.True(EngineHost.RunUntil(() => record.listStageRecord.Count == DataTableManager.Instance.GetMapDataCount(), 300));

        Call(record, "AnimationStarFadeIn");
        Assert.True(EngineHost.RunUntil(() => record.fsmAniManager.EventsSent.Contains("Event_RecordStateAni"), 300));
        // The one race on the first stage earned two stars.
        Assert.Equal(2, record.listStageRecord[0].FsmVariables.GetFsmInt("StarNum").Value);
        Assert.Equal("2", record.labelTotalStar.text);

        Call(record, "LoadScene");
        EngineHost.Frame();
        Assert.Equal("MainUI_v2", Application.loadedLevelName);
        Stop();
    }

    [Fact]
    public void League_BoughtToyAndPartStayEquippedAfterARestart()
    {
        string folder = Folder();
        Start(folder);
        Login("buyer");
        DefineNetwork.m_coins = 0;
        // Coins are zeroed first so the balance is exactly what exchange 80000 gives.
        Run(DefineNetwork.RequestHeartToCoinMessage(80000));
        SetupRank rank = League();
        SetupCharacter character = Find<SetupCharacter>("CharacterList");
        // Card 1 is toy 10001, which the ranking card reports after the restart.
        GameObject card = character.m_listCharacterCard[1].state.gameObject;
        foreach (SetupCharacter.CardInfo c in character.m_listCharacterCard) c.state.LoadCharacter();

        Call(character, "BuyCharacter", card);
        Assert.True(EngineHost.RunUntil(() => character.m_listCharacterCard[1].state.m_earnCard.gameObject.activeSelf, 300));
        Call(character, "SelectCharacter", card);
        Call(character, "ShopButton", card.transform.Find("BtShop").gameObject);
        SetupParts head = character.m_arrSetParts[0];
        // The parts panels are activated so they set themselves up. The second waited below gives
        // them time to do so.
        foreach (SetupParts parts in character.m_arrSetParts) parts.gameObject.SetActive(true);
        EngineHost.RunSeconds(1);
        GameObject star = head.m_listParts[1].state.gameObject;
        // Equipped first as a preview, then bought; the equip mark shows only once the purchase is
        // done.
        Call(head, "EquipParts", star);
        EngineHost.RunSeconds(1);
        Call(head, "BuyParts", star);
        Assert.True(EngineHost.RunUntil(() => head.m_listParts[1].state.m_spriteEquipCard.gameObject.activeSelf, 300));
        foreach (SetupParts parts in character.m_arrSetParts) parts.gameObject.SetActive(false);
        Call(character, "FadeInCard", card);
        EngineHost.RunSeconds(2);

        Start(folder, true);
        Login(null);
        rank = League();
        // m_userRanking is 1-based.
        RankCardState mine = rank.m_listRankCards[rank.m_userRanking - 1].state;
        Assert.Equal("10001", mine.m_characterId);
        Assert.Equal(50009, mine.parts1);
        Stop();
    }

    [Fact]
    public void League_RaceStartGoesToTheRaceOnTheServersMap()
    {
        Start(Folder());
        Login("starter");
        // The login's PlayMng, kept for the race.
        UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load("PlayMng/PlayMng")));
        DefineNetwork.m_listStageRecordData.Clear();
        // The start goes to the map of the stage listed here, which is 60000.
        DefineNetwork.m_listStageRecordData.Add(new CStageData { id = 60000 });
        League();
        SetupStart start = Find<SetupStart>("SetupStart");
        start.gameObject.SetActive(true);
        start.StartCoroutine(start.RaceStart());

        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Game", 1000));
        Assert.Equal(60000, DefineNetwork.m_mapID);
        Assert.True(EngineHost.RunUntil(() => SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.startedGame, 2000));
        Stop();
    }
}
