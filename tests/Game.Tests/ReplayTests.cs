/*
 * Records a racer's run with the binary, JSON and per-step recorders, reads the result back and
 * replays it on a ghost racer. Each test steps the controller first and the recorder after it, one
 * fixed step per loop pass, so every key holds that step's values. MakeRacer builds the recording
 * racer and the ghost the same way, so playback can be compared step by step against the
 * positions, speeds and flags that were recorded. The last test only checks that
 * EventRecorder.Import accepts a BinaryFormatter-serialized Recorder.HEAD and lets a serialization
 * error through for any other type.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// Races record the heroine's run and replay other players' runs as ghosts.
[Collection("Engine")]
public class ReplayTests
{
    /// <summary>
    /// Every stat has a distinct value so that each field can be told apart after import; downSet
    /// 1.5 and boosterChargeAmount 25 are checked later, and 25 is also the gauge amount the ghost
    /// expects after the gauge key.
    /// </summary>
    static CharacterData MakeData()
    {
        CharacterData data = new CharacterData();
        data.maxSpeed = 10f;
        data.acceleration = 2f;
        data.riseMaxSpeed = 5f;
        data.riseAcceleration = 3f;
        data.fallMaxSpeed = 6f;
        data.fallAcceleration = 4f;
        data.tenacity = 20f;
        data.upSet = 2f;
        data.downSet = 1.5f;
        data.boosterChargeAmount = 25f;
        return data;
    }

    // A racer as PlayMng builds one: source, character and controller on the character root.
    static Character MakeRacer<T>(string name, CharacterData data, out T controller) where T : Controller
    {
        GameObject go = new GameObject(name);
        // On an inactive object, Unity defers the Awake of added components until activation, so
        // CharacterSource wakes with its root, rotate dummy, gauge and data already set.
        go.SetActive(false);
        CharacterSource source = go.AddComponent<CharacterSource>();
        source.rootObj = go;
        source.rotateDummy = go.transform;
        source.itemGaugeDummy = new GameObject("gauge").AddComponent<CharItemGaugeObject>();
        source.data = data;
        go.SetActive(true);

        Character character = go.AddComponent<Character>();
        controller = go.AddComponent<T>();
        // The controller is initiated with the character before the character is initiated with
        // it; PlayerData id 3 is what the imported record reports as characterId.
        controller.Initiate(character, data, 0f);
        character.Initiate(new PlayerData(3, name), source, controller, null, 0);
        return character;
    }

    [Fact]
    public void EventBinaryRunReplaysPositionsCollisionsAndGoal()
    {
        EngineHost.Reset();
        PlayMng playMng = new GameObject("PlayMng").AddComponent<PlayMng>();
        // An identity order over every AniType value.
        playMng.animationOrder = new int[(int)AniType.Size];
        for (int i = 0; i < playMng.animationOrder.Length; i++)
            playMng.animationOrder[i] = i;
        MapMng map = new GameObject("MapMng").AddComponent<MapMng>();
        ObstacleObject obstacle = new GameObject("obstacle").AddComponent<ObstacleObject>();
        // The obstacle sits at index 0, the id the step-4 collision records and the ghost's replay
        // uses to mark lastCollidedCharacter.
        map.arObstacle = new ObstacleObject[] { obstacle };
        // Character 0 has three part slots, with ids apart from their positions.
        CharacterParts parts = new CharacterParts(10000);
        // Slot ids 11 to 13 differ from positions 0 to 2, so the import shows whether ids or
        // positions were written.
        parts.arSlot = new PartsSlot[] { new PartsSlot(11, "a"), new PartsSlot(12, "b"), new PartsSlot(13, "c") };
        new GameObject("CharacterSourceMng").AddComponent<CharacterSourceMng>().partsDatas = new CharacterParts[] { parts };

        // Record: the recorder's own event calls, one step per frame, as HeroineController and the
        // obstacles make them.
        Controller rec;
        Character heroine = MakeRacer("heroine", MakeData(), out rec);
        heroine.source.characterId = 0;
        heroine.source.equipedParts = new int[] { 101, 102, 103 };
        EventBinaryRecorder recorder = new EventBinaryRecorder();
        recorder.Initiate(rec, 0, heroine.playerData);

        var pos = new Dictionary<int, Vector3>();
        // Controller step, then the new position and speeds, then the recorder step: the recorder
        // reads what this step left behind.
        for (int step = 1; step <= 12; step++)
        {
            rec.ForcedFixedUpdate();
            pos[step] = new Vector3(step * 0.5f, 3f - step * 0.25f, 0.1f);
            heroine.trs.position = pos[step];
            rec.curMoveSpeed = 10f + step;
            rec.curRiseSpeed = -step;
            // Rising from step 2 to step 5 gives one rise key and one fall key at step 6.
            if (step == 2) rec.isRising = true;
            if (step == 6) rec.isRising = false;
            recorder.ForcedFixedUpdate();

            // Events are raised after the recorder's step, so they take that step's frame number.
            if (step == 4) recorder.OnCollisionEvent(0, ObstacleObject.ForcedCollisionType.Collision_Surface, new Vector2(0.6f, 0.8f));
            if (step == 8) recorder.OnMapCollisionEvent(false, new Vector2(1f, 0f));
            if (step == 9) recorder.OnBoosterGaugeEvent();
        }
        // PlayMng sets the goal time before it calls Goal.
        heroine.goalTime = 12.34f;
        // The goal key is written at frame 12, the last step, and carries goalTime 12.34.
        recorder.OnArrivedGoal(heroine.playerData);
        byte[] bytes = recorder.GetBytes();

        // Header 88 bytes (id, name "heroine", 3 slots, 3 parts, 10 stats, booster speed), then
        // rise 24, surface impact 36, 4 x (position 16 + moving 12), fall 24, map 32, gauge 4,
        // goal 8.
        Assert.Equal(88 + 240, bytes.Length);

        EventBinaryRecorder imported = new EventBinaryRecorder();
        // Reading exactly the written length yields a record whose last key is the goal.
        Assert.True(imported.Import(bytes, bytes.Length));
        EventBinaryRecorderData data = imported.recordData;
        Assert.Equal("heroine", data.player.name);
        Assert.Equal(3, data.player.characterId);
        // Slots are stored by id, as EquipParts looks them up.
        Assert.Equal(new int[] { 11, 12, 13 }, data.arSlot);
        Assert.Equal(new int[] { 101, 102, 103 }, data.arParts);
        Assert.Equal(1.5f, data.characterData.downSet);
        Assert.Equal(25f, data.characterData.boosterChargeAmount);
        EventBinaryKey goal = data.lstKey[data.lstKey.Count - 1];
        Assert.Equal(RECORD_TYPE.GOAL, goal.recordType);
        Assert.Equal(12, goal.frame);
        Assert.Equal(12.34f, ((EventBinaryGoalInKey)goal.key).goalTime);

        // Play back on a ghost built from the record's own stats, as PlayMng does.
        EventBinaryRecordedController ghostCtrl;
        Character ghost = MakeRacer("ghost", data.characterData, out ghostCtrl);
        ghostCtrl.ImportRecordedData(data);
        // Steps whose key restores the move and rise speeds; between them the ghost stays at the
        // position of the last keyed step, and step 1 has no key to hold.
        var keyed = new HashSet<int> { 2, 4, 5, 6, 8, 9, 10, 11 };
        int last = 0;
        for (int step = 1; step <= 12; step++)
        {
            ghostCtrl.ForcedFixedUpdate();
            if (keyed.Contains(step))
            {
                last = step;
                Assert.Equal(10f + step, ghostCtrl.curMoveSpeed);
                Assert.Equal(-step, ghostCtrl.curRiseSpeed);
            }
            if (last > 0) Assert.Equal(pos[last], ghost.trs.position);
            // Rising holds from the rise key at step 2 until the fall key at step 6.
            Assert.Equal(step >= 2 && step < 6, ghostCtrl.isRising);
            // The replayed impact marks the ghost on obstacle 0 from step 4 onwards.
            Assert.Equal(step >= 4 ? ghost : null, obstacle.lastCollidedCharacter);
            // The gauge key charges the ghost's booster gauge at full speed.
            Assert.Equal(step >= 9 ? 25f : 0f, ghost.curBoosterAmount);
        }

        // A missing replay (the server sends size 0) or a cut-off one imports nothing.
        Assert.False(imported.Import(null, 0));
        // A length of 20 bytes stops inside the header, so Import fails and the earlier record
        // object is kept.
        Assert.False(imported.Import(bytes, 20));
        Assert.Same(data, imported.recordData);
        // Without a length the whole array is read and a new record object replaces the old one.
        Assert.True(imported.Import(bytes));
        Assert.NotSame(data, imported.recordData);
    }

    [Fact]
    public void JsonEventRunRoundTripsThroughQuickLZ()
    {
        EngineHost.Reset();
        // Numbers are written and read back under the invariant culture.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        GameObject go = new GameObject("runner");
        Controller ctrl = go.AddComponent<Controller>();
        ctrl.Initiate(null, MakeData(), 0f);
        // This speed becomes the record's startSpeed; startX comes from the first step's x of 0.5.
        ctrl.curMoveSpeed = 4.5f;
        JsonEventRecorder recorder = new JsonEventRecorder();
        recorder.Initiate(ctrl, 0, new PlayerData(5, "json"));

        // Crosses into the second 1000-frame block, where x is stored from the block's base x.
        for (int step = 1; step <= 1006; step++)
        {
            ctrl.ForcedFixedUpdate();
            // Step 1003 alone lifts y to 2.25, the height the impact key stores together with x =
            // 1003 * 0.5 = 501.5.
            go.transform.position = new Vector3(step * 0.5f, step == 1003 ? 2.25f : 1f, 0f);
            if (step == 3) ctrl.isRising = true;
            if (step == 1002) ctrl.isRising = false;
            recorder.ForcedFixedUpdate();
            if (step == 1003) recorder.OnCollisionEvent(7, ObstacleObject.ForcedCollisionType.Collision);
        }
        recorder.OnArrivedGoal(new PlayerData(5, "json"));

        // A recording file under Resources imports by name.
        string file = "json-run-" + System.Guid.NewGuid() + ".bytes";
        // The file goes under Application.dataPath/Resources and is imported by its bare name with
        // the extension, then deleted.
        string path = Path.Combine(Application.dataPath, "Resources", file);
        File.WriteAllBytes(path, recorder.GetBytes());
        JsonEventRecorder imported = new JsonEventRecorder();
        Assert.True(imported.Import(file));
        File.Delete(path);
        JsonEventRecorderData data = imported.recordData;
        Assert.Equal(5, data.player.characterId);
        Assert.Equal("json", data.player.name);
        Assert.Equal(4.5f, data.startSpeed);
        Assert.Equal(0.5f, data.startX);
        // Six keys: rise at 3, fall at 1002, the impact at 1003 and one position each for steps
        // 1004 to 1006.
        Assert.Equal(6, data.lstKey.Count);
        Assert.Equal(RECORD_TYPE.RISE, data.lstKey[0].recordType);
        Assert.Equal(3, data.lstKey[0].frame);
        Assert.Equal(RECORD_TYPE.FALL, data.lstKey[1].recordType);
        Assert.Equal(1002, data.lstKey[1].frame);
        JsonEventKey impact = data.lstKey[2];
        Assert.Equal(RECORD_TYPE.IMPACT, impact.recordType);
        Assert.Equal(new[] { 1003f, 7f, 501.5f, 2.25f }, new[] { impact.frame, impact.obstacleId, impact.x, impact.y });
        // The bounce after the hit: one position per step, from the hit on.
        for (int i = 3; i < 6; i++)
        {
            JsonEventKey key = data.lstKey[i];
            Assert.Equal(RECORD_TYPE.POSITION, key.recordType);
            // For i = 3 the key is frame 1004 at x 502 and y 1.
            Assert.Equal(new[] { 1001f + i, (1001 + i) * 0.5f, 1f }, new[] { key.frame, key.x, key.y });
        }
    }

    // A run keyed by position each step replays there and stops where the runner stood.
    [Fact]
    public void AllRecordedRunStopsWhereTheRunnerStood()
    {
        EngineHost.Reset();
        PlayMng playMng = new GameObject("PlayMng").AddComponent<PlayMng>();
        playMng.animationOrder = new int[(int)AniType.Size];
        Controller rec;
        Character runner = MakeRacer("runner", MakeData(), out rec);
        // This recorder keeps a key every step; the runner stops at x = 4 from step 4 on.
        AllRecorder recorder = new AllRecorder();
        recorder.Initiate(rec, 0, runner.playerData);
        for (int step = 1; step <= 8; step++)
        {
            rec.ForcedFixedUpdate();
            runner.trs.position = new Vector3(Mathf.Min(step, 4), 0f, 0f);
            recorder.ForcedFixedUpdate();
        }

        AllRecordedController ghostCtrl;
        Character ghost = MakeRacer("ghost", MakeData(), out ghostCtrl);
        // Playback takes the recorder's key list directly, without serialization.
        ghostCtrl.ImportRecordedData(new RecordPlayerData { keys = recorder.lstRecordKey.ToArray() });
        for (int step = 1; step <= 8; step++)
        {
            ghostCtrl.ForcedFixedUpdate();
            // Each step reproduces its recorded x, including the four still steps at the end.
            Assert.Equal(Mathf.Min(step, 4), ghost.trs.position.x);
        }
    }

    [Fact]
    public void RecorderReadsOnlyItsBinaryFormatterHeader()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream head = new MemoryStream();
        // A header alone, version 1, is enough for Import to succeed.
        formatter.Serialize(head, new Recorder.HEAD { version = 1 });
        Assert.True(new EventRecorder().Import(head.ToArray()));

        MemoryStream other = new MemoryStream();
        formatter.Serialize(other, new PlayerData(1, "x"));
        // A stream of another serialized type makes Import throw instead of returning false.
        Assert.Throws<SerializationException>(() => new EventRecorder().Import(other.ToArray()));
    }
}
