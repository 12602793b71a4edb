using System;
using System.IO;
using DefineBuddy;
using DefineUtils;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, which they need because each one resets and
/// drives the shared EngineHost.
/// </summary>
[Collection("Engine")]
public class PlayMakerActionTests
{
    // An IntIncreasing action counting the FSM variable "coin" from 0 to 100 over the given time.
    static IntIncreasing RunCounter(PlayMakerFSM fsm, float time)
    {
        IntIncreasing action = new IntIncreasing();
        action.start = 0;
        action.end = 100;
        action.time = time;
        action.finishEvent = new FsmEvent("COUNT_DONE");
        // The action writes into the FSM's own "coin" variable, so the tests read progress through
        // the FSM, not the action.
        action.current = fsm.FsmVariables.GetFsmInt("coin");
        fsm.RunAction(action);
        return action;
    }

    [Fact]
    public void IntIncreasingCountsOverTimeThenFiresFinishEvent()
    {
        EngineHost.Reset();
        PlayMakerFSM fsm = new GameObject("Counter").AddComponent<PlayMakerFSM>();
        RunCounter(fsm, 1f);

        EngineHost.RunSeconds(0.5f);
        // Half of the 1 s run gives about 50 of 100; the range allows for where the last frame
        // lands.
        Assert.InRange(fsm.FsmVariables.GetFsmInt("coin").Value, 45, 55);
        // The finish event must not be sent while the count is still running.
        Assert.Empty(fsm.EventsSent);

        // 0.5 + 0.6 = 1.1 s, past the 1 s duration, so the count has ended at its end value.
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(100, fsm.FsmVariables.GetFsmInt("coin").Value);
        Assert.Equal("COUNT_DONE", fsm.Fsm.LastEvent.Name);
        Assert.Contains("COUNT_DONE", fsm.EventsSent);
    }

    [Fact]
    public void IntIncreasingWithZeroTimeNeverCountsOrFires()
    {
        EngineHost.Reset();
        PlayMakerFSM fsm = new GameObject("Counter").AddComponent<PlayMakerFSM>();
        // A preset of 7 shows whether the action ever wrote its start value of 0.
        fsm.FsmVariables.GetFsmInt("coin").Value = 7;
        // A zero time is expected to do nothing at all, not to jump straight to the end and fire.
        RunCounter(fsm, 0f);

        EngineHost.RunSeconds(0.5f);
        Assert.Equal(7, fsm.FsmVariables.GetFsmInt("coin").Value);
        Assert.Empty(fsm.EventsSent);
    }

    [Fact]
    public void FixedDeltaTimeStoresTheFixedStepNotTheFramesTime()
    {
        EngineHost.Reset();
        PlayMakerFSM fsm = new GameObject("Clock").AddComponent<PlayMakerFSM>();
        fsm.RunAction(new FixedDeltaTime { store = fsm.FsmVariables.GetFsmFloat("fdt") });
        // Two frames give the action time to store a value.
        EngineHost.RunFrames(2);

        // 0.02 s is Unity's default fixed timestep; a frame's own delta would differ from it.
        Assert.Equal(0.02f, fsm.FsmVariables.GetFsmFloat("fdt").Value);
    }

    [Fact]
    public void PopupListTextGivesTheChosenItemsIndexOrMinusOne()
    {
        EngineHost.Reset();
        PlayMakerFSM fsm = new GameObject("Options").AddComponent<PlayMakerFSM>();
        UIPopupList list = new GameObject("Language").AddComponent<UIPopupList>();
        list.items.AddRange(new[] { "KOREA", "ENGLISH" });
        GetUIPopupListText action = new GetUIPopupListText();
        action.gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = list.gameObject };
        action.text = fsm.FsmVariables.GetFsmString("lang");
        action.idx = fsm.FsmVariables.GetFsmInt("idx");

        // The index is the item's position in items, so "ENGLISH" is 1.
        list.value = "ENGLISH";
        fsm.RunAction(action);
        Assert.Equal(1, action.idx.Value);
        Assert.Equal("ENGLISH", action.text.Value);

        // A value that is not in items gives -1.
        list.value = "French";
        fsm.RunAction(action);
        Assert.Equal(-1, action.idx.Value);
    }

    [Fact]
    public void SoundSwitchedOffIsSavedAndKeptAtTheNextStart()
    {
        // A fresh folder per run keeps a choice saved by an earlier run from passing the test.
        string folder = Path.Combine(Path.GetTempPath(), "sound-" + Guid.NewGuid().ToString("N"));
        EngineHost.Reset(persistentDataPath: folder);
        PlayMakerFSM fsm = new GameObject("Options").AddComponent<PlayMakerFSM>();
        fsm.RunAction(new ToyRaceUISoundMode { playMode = ToyRaceUISoundMode.SoundPlayMode.Off });
        try
        {
            // The next start: a fresh process has the sound on until the saved choice is read.
            EngineHost.Reset(persistentDataPath: folder);
            // Both are set to "on" first, so the assertions can only pass if InitEffectSound read
            // the saved Off.
            ToyRaceUtil.m_bEfSoundPlay = true;
            NGUITools.soundVolume = 1f;
            ToyRaceUtil.InitEffectSound();
            Assert.False(ToyRaceUtil.m_bEfSoundPlay);
            Assert.Equal(0f, NGUITools.soundVolume);
        }
        finally
        {
            // This runs even if an assertion fails, so the sound state changed here is put back.
            ToyRaceUtil.UIEffectSoundPlay();
        }
    }

    [Fact]
    public void CreditsListTheTablesNamesInTheChosenLanguage()
    {
        EngineHost.Reset();
        new GameObject("DataTableManager").AddComponent<DataTableManager>();
        // The language is set before the panel starts, so the names are taken in English.
        DefineNetwork.m_Language = ToyRaceLanguage.ENGLISH;
        GameObject row = new GameObject("Row");
        new GameObject("Job").transform.parent = row.transform;
        new GameObject("Name").transform.parent = row.transform;
        row.transform.GetChild(0).gameObject.AddComponent<UILabel>();
        row.transform.GetChild(1).gameObject.AddComponent<UILabel>();
        GameObject panel = new GameObject("Panel");
        // Unity delays Awake until an object is active. Keeping the panel inactive lets
        // GetCreditsList start with resList, listRoot and autoScollPanel already set.
        panel.SetActive(false);
        GetCreditsList credits = panel.AddComponent<GetCreditsList>();
        credits.resList = row;
        credits.listRoot = new GameObject("Grid").AddComponent<UIGrid>();
        panel.AddComponent<UIPanel>();
        credits.autoScollPanel = panel.AddComponent<AutoScrollingPanel>();
        panel.SetActive(true);
        EngineHost.RunFrames(1);

        Transform grid = credits.listRoot.transform;
        // One row is cloned per credits entry, with the producer first.
        Assert.Equal(3, grid.childCount);
        Assert.Equal("Producer", grid.GetChild(0).GetChild(0).GetComponent<UILabel>().text);
        Assert.Equal("Gildong Hong", grid.GetChild(0).GetChild(1).GetComponent<UILabel>().text);
        // The scroll panel must count the same three members the grid holds.
        Assert.Equal(3, credits.autoScollPanel.m_countCreditMembers);
    }

    [Fact]
    public void IosPurchaseOffThePhoneEndsUnpaidAndFreesTheShop()
    {
        EngineHost.Reset();
        new GameObject("DataTableManager").AddComponent<DataTableManager>();
        InAppPurchaseManager shop = new GameObject("InAppPurchaseManager").AddComponent<InAppPurchaseManager>();
        shop.m_uiCam = new GameObject("UICamera").AddComponent<UICamera>();
        shop.m_dialogCam = new GameObject("UIDialogCamera").AddComponent<UICamera>();
        DefineNetwork.m_hearts = 5;

        shop.StartCoroutine("BuyItem", 70000);
        EngineHost.RunSeconds(0.5f);
        // Half a second in, the purchase is pending and the UI camera takes events only on layer
        // 0.
        Assert.Equal(1, (int)shop.m_uiCam.eventReceiverMask);
        EngineHost.RunSeconds(1f);
        // By 1.5 s the purchase has ended and the mask is back to -1, every layer, so the shop
        // takes input again.
        Assert.Equal(-1, (int)shop.m_uiCam.eventReceiverMask);
        // Hearts unchanged and no stored receipt show that nothing was paid.
        Assert.Equal(5, DefineNetwork.m_hearts);
        Assert.Empty(PlayerPrefsX.GetStringArray("ToyRaceReceipts"));
    }

    [Fact]
    public void FaceCamStartedTwiceStartsOneRecordingEachTime()
    {
        EngineHost.Reset();
        EveryPlayManager everyPlay = new GameObject("EveryPlayManager").AddComponent<EveryPlayManager>();
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Console output is captured to count log lines and restored in finally, so later tests
        // still print normally.
        Console.SetOut(log);
        try
        {
            everyPlay.EveryPlayRecodingFaceCamStart();
            everyPlay.EveryPlayRecodingFaceCamStart();
        }
        finally
        {
            Console.SetOut(console);
        }
        // Splitting on the message gives one more piece than there are matches, so 2 means exactly
        // two starts.
        Assert.Equal(2, log.ToString().Split("FaceCam Started").Length - 1);
    }

    [Fact]
    public void MailLinkEscapesTheSubjectAndLeavesAnEmptyBodyEmpty()
    {
        EngineHost.Reset();
        PlayMakerFSM fsm = new GameObject("OptionDialog").AddComponent<PlayMakerFSM>();
        // The expected URL escapes the subject, with space becoming %20 and & becoming %26. The
        // empty body adds nothing after "body=".
        OpenMailApp mail = new OpenMailApp { email = "help@example.com", subject = "Hi & bye", body = new FsmString() };
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            fsm.RunAction(mail);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("OpenURL: mailto:help@example.com?subject=Hi%20%26%20bye&body=" + Environment.NewLine, log.ToString());
    }

    [Fact]
    public void FrontPlayersOfTheLastRacerAreTheRacersAheadNearestFirst()
    {
        RaceTests.Race race = RaceTests.StartRace(2, 30f);
        // After 2.6 s the slow racer is last, with both others ahead of it.
        EngineHost.RunSeconds(2.6f);
        PlayMakerFSM fsm = race.slow.gameObject.AddComponent<PlayMakerFSM>();
        FindFrontPlayers action = new FindFrontPlayers();
        action.gameObject = race.slow.gameObject;
        action.store0 = new FsmGameObject();
        action.store1 = new FsmGameObject();
        action.store2 = new FsmGameObject();

        fsm.RunAction(action);
        // store0 holds the nearest racer ahead and store1 the next one.
        Assert.Same(race.heroine.gameObject, action.store0.Value);
        Assert.Same(race.fast.gameObject, action.store1.Value);
        // Only two racers are ahead, so the third slot stays empty.
        Assert.Null(action.store2.Value);
    }

    [Fact]
    public void CharacterUILayerReachesEveryObjectUnderTheUIRoot()
    {
        EngineHost.Reset();
        GameObject go = new GameObject("CharacterSource");
        CharacterSource source = go.AddComponent<CharacterSource>();
        source.uiRootDummy = new GameObject("uiRoot").transform;
        source.uiRootDummy.parent = go.transform;
        GameObject label = new GameObject("Nick");
        label.transform.parent = source.uiRootDummy;
        SetCharacterUILayer action = new SetCharacterUILayer();
        // A default FsmOwnerDefault refers to the FSM's own object, here go.
        action.gameObject = new FsmOwnerDefault();
        action.layer = "UI";

        go.AddComponent<PlayMakerFSM>().RunAction(action);
        Assert.Equal(LayerMask.NameToLayer("UI"), label.layer);
        // Only objects under uiRootDummy change layer; the root itself stays on layer 0.
        Assert.Equal(0, go.layer);
    }

    // A race on the first shipped map, started.
    static PlayMng Race()
    {
        RaceCourseTests.Race race = RaceCourseTests.StartRace(0, 7);
        // Fails the test if the race has not started within the limit.
        Assert.True(EngineHost.RunUntil(() => race.mng.startedGame, 600));
        return race.mng;
    }

    [Fact]
    public void ItemSpawnLandsAtTheSpawnPointPlusOffsetOwnedByTheItemsOwner()
    {
        Character heroine = Race().heroinePlayer;
        ItemObject item = RandomItemMng.Instance.items[0];
        item.ownerCharacter = heroine;
        CreateItemSpawnObject action = new CreateItemSpawnObject();
        // Reset fills the defaults before the fields below override them.
        action.Reset();
        action.spawnObjectIndex = 0;
        action.itemObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = item.gameObject };
        action.spawnPoint = heroine.gameObject;
        // UseVariable false makes the action use the literal offset.
        action.position.UseVariable = false;
        action.position.Value = new Vector3(10f, 0f, 0f);
        action.storeObject = new FsmGameObject();

        item.gameObject.AddComponent<PlayMakerFSM>().RunAction(action);
        ObstacleObject mine = action.storeObject.Value.GetComponent<ObstacleObject>();
        // Spawn point x plus the 10 unit offset, compared to 3 decimals.
        Assert.Equal(heroine.trs.position.x + 10f, mine.transform.localPosition.x, 3);
        Assert.Same(heroine, mine.ownerCharacter);
        Assert.Equal(item.id, mine.itemId);
    }

    [Fact]
    public void AGrownMinePoolSpawnsIntoItsNewSlots()
    {
        Character heroine = Race().heroinePlayer;
        PlayMakerFSM fsm = heroine.gameObject.AddComponent<PlayMakerFSM>();
        fsm.RunAction(new ResizeRandomItem { itemIdx = 0, itemSize = 12 });

        // Mines keep their slots until they hit: the ninth to twelfth go into the new ones.
        var mines = new System.Collections.Generic.HashSet<GameObject>();
        for (int i = 0; i < 12; i++)
            mines.Add(RandomItemMng.Instance.SpawnObject(1, 0, heroine));
        // Twelve distinct objects mean no slot was handed out twice.
        Assert.Equal(12, mines.Count);
    }

    [Fact]
    public void MapGridPositionsLieInsideTheSelectedColumns()
    {
        Race();
        PlayMakerFSM fsm = new GameObject("Item").AddComponent<PlayMakerFSM>();
        // Clearing first keeps a selection left from earlier actions out of the result.
        fsm.RunAction(new ClearMapGridSelection());
        // Column 2 with width 1 spans x 80..120 at 40 per column.
        fsm.RunAction(new SelectMapGrid { selectionAreaLeft = 2, selectionAreaWidth = 1, minimumRate = 1f, abledProtectCaster = true, casterLeft = 3, casterRight = 3 });
        fsm.RunAction(new GenerateRandomMapGridPos { xPadding = 5f, yPadding = 3f });

        Vector2[] positions = MapMng.Instance.GetSelectedGridGenPositions();
        Assert.Equal(3, positions.Length);
        foreach (Vector2 p in positions)
            Assert.InRange(p.x, 2 * 40f + 5f, 3 * 40f - 5f);
    }

    [Fact]
    public void FsmEffectHangsOnTheRacerWithTheGraphsTime()
    {
        Character heroine = Race().heroinePlayer;
        EffectMngPlayWithFsmTime action = new EffectMngPlayWithFsmTime { gameObject = new FsmOwnerDefault(), index = 4, time = 2.5f };
        heroine.gameObject.AddComponent<PlayMakerFSM>().RunAction(action);

        PlayMakerFSM effect = null;
        // The effect's FSM is found among the racer's children as the one that received
        // PLAY_EFFECT.
        for (int i = 0; i < heroine.trs.childCount; i++)
        {
            PlayMakerFSM f = heroine.trs.GetChild(i).GetComponent<PlayMakerFSM>();
            if (f != null && f.EventsSent.Contains("PLAY_EFFECT")) effect = f;
        }
        Assert.NotNull(effect);
        Assert.Equal(2.5f, effect.FsmVariables.GetFsmFloat("fsmTime").Value);
    }
}
