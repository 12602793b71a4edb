/*
 * Records a controller's run as comma-separated event keys and restores them from compressed
 * bytes. ForcedFixedUpdate runs each fixed step to capture the start state, rise and fall changes
 * and short interpolated position runs. The collision hooks add impact and map-hit keys and
 * restart that position run. Keys go into one list per 1000-frame division, storing the frame
 * within the division and x relative to the controller's whole-number x captured on entering the
 * division (0 for the first). OnArrivedGoal joins everything into totalText, GetBytes compresses
 * it with QuickLZ, and Import reverses the steps into a JsonEventRecorderData with absolute frames
 * and positions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

using System.IO;

//Controller 행동 저장 처리
public class JsonEventKey
{
    public RECORD_TYPE recordType;
    /// <summary>
    /// Frame within its 1000-frame division when built by a recording constructor, and the absolute
    /// frame when built by an import constructor.
    /// </summary>
    public int frame;
    public int obstacleId;
    /// <summary>
    /// Recording constructors store x as an offset from the division's base x, while import
    /// constructors store the absolute x.
    /// </summary>
    public float x;
    public float y;

    /// <summary>
    /// The key's comma-joined fields as written into the recording. It stays empty when buildText
    /// is false and in every import constructor.
    /// </summary>
    public string text = string.Empty;

    /// <summary>
    /// Key with only type and frame, which the recorder uses for RISE and FALL. Its text is
    /// "type,frame", with the enum written as its integer.
    /// </summary>
    public JsonEventKey(RECORD_TYPE _recordType, int _frame, bool buildText)
    {
        recordType = _recordType;
        // RecordEvent already passes frame % FRAME_DIVIDE, so the value stays within 0 to 999
        // either way; for example, frame 1203 becomes 203.
        frame = _frame % JsonEventRecorder.FRAME_DIVIDE;
        obstacleId = -1;
        x = 0;
        y = 0;

        if (buildText)
        {
            text = string.Format("{0},{1}", (int)recordType, frame);
        }
        else
        {
            text = string.Empty;
        }
    }

    public JsonEventKey(RECORD_TYPE _recordType, int _frame, float _prevX, float _x, float _y, bool buildText)
    {
        recordType = _recordType;
        frame = _frame % JsonEventRecorder.FRAME_DIVIDE;
        // Stores x as an offset from the division's base x, so base 40 and x 55.5 give 15.5, which
        // is written as 15.50.
        x = _x - _prevX;
        y = _y;
        obstacleId = -1;

        if (buildText)
        {
            // Invariant culture keeps the decimal separator a dot, so commas only ever separate
            // fields. F2 rounds to two decimals, which is all the precision Import can get back.
            text = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2:F2},{3:F2}", (int)recordType, frame, x, y);
        }
        else
        {
            text = string.Empty;
        }
    }

    /// <summary>
    /// Impact-style key that puts the obstacle id between frame and position, giving five fields.
    /// This is the shape Import expects for IMPACT, ENTERED_ENV and LEFT_ENV.
    /// </summary>
    public JsonEventKey(RECORD_TYPE _recordType, int _frame, int _obstacleId, float _prevX, float _x, float _y, bool buildText)
    {
        recordType = _recordType;
        frame = _frame % JsonEventRecorder.FRAME_DIVIDE;
        obstacleId = _obstacleId;
        x = _x - _prevX;
        y = _y;

        if (buildText)
        {
            text = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3:F2},{4:F2}", (int)recordType, frame, obstacleId, x, y);
        }
        else
        {
            text = string.Empty;
        }
    }

    /// <summary>
    /// The constructors without buildText are the ones Import uses. They keep the frame and x
    /// exactly as passed, with no modulo and no offset.
    /// </summary>
    public JsonEventKey(RECORD_TYPE _recordType, int _frame)
    {
        recordType = _recordType;
        frame = _frame;
        obstacleId = -1;
        x = 0;
        y = 0;
        text = string.Empty;
    }

    public JsonEventKey(RECORD_TYPE _recordType, int _frame, float _x, float _y)
    {
        recordType = _recordType;
        frame = _frame;
        x = _x;
        y = _y;
        obstacleId = -1;
        text = string.Empty;
    }

    public JsonEventKey(RECORD_TYPE _recordType, int _frame, int _obstacleId, float _x, float _y)
    {
        recordType = _recordType;
        frame = _frame;
        obstacleId = _obstacleId;
        x = _x;
        y = _y;
        text = string.Empty;
    }
}

/// <summary>
/// Decoded recording filled by Import: the header values plus every key in file order, with
/// absolute frames and positions.
/// </summary>
public class JsonEventRecorderData
{
    public PlayerData player;
    public bool startRise;
    public float startSpeed;
    public float startRiseSpeed;

    public float startX;
    public float startY;

    public List<JsonEventKey> lstKey;
    public CharacterSource character;
}

public class JsonEventRecorder : Recorder
{
    /// <summary>
    /// Longest recordable run, and reaching it marks the recording invalid. Divided by
    /// FRAME_DIVIDE, it sizes the per-division arrays at 30 entries.
    /// </summary>
    public const int MAX_FRAME = 30000;
    public const int FRAME_DIVIDE = 1000;
    /// <summary>
    /// Number of frames after a hit for which POSITION keys are interpolated.
    /// </summary>
    const int PADDING_FRAME = 3;

    public JsonEventRecorderData recordData;

    /// <summary>
    /// The full comma-separated recording, built by OnArrivedGoal or decoded by Import.
    /// </summary>
    public string totalText = string.Empty;

    public bool startRise;
    public float startSpeed;
    public float startRiseSpeed;

    public Vector2 startPos;

    bool prevRise = false;
    Vector2 prevPos = Vector2.zero;

    /// <summary>
    /// One key list per division, selected through divideIdx. The lists are null until Initiate
    /// allocates them.
    /// </summary>
    List<JsonEventKey>[] arListKey = new List<JsonEventKey>[MAX_FRAME / FRAME_DIVIDE];
    /// <summary>
    /// Controller x, truncated to int, captured when each division starts. Position keys in that
    /// division store x relative to it.
    /// </summary>
    int[] arFrameXPos = new int[MAX_FRAME / FRAME_DIVIDE];

    /// <summary>
    /// Padding frames still to be recorded after a collision. It is set to zero when rising
    /// changes.
    /// </summary>
    int paddingRecordFrame;
    int prevFrame;
    int nextDivideFrame;
    int divideIdx;
    /// <summary>
    /// Set once frame reaches MAX_FRAME. After that, ForcedFixedUpdate, OnCollisionEvent and
    /// OnArrivedGoal stop early, and GetBytes returns null.
    /// </summary>
    bool invalidRecordData;

    Transform controllerTrs;
    bool recordedStartPosition;

    /// <summary>
    /// Resets the text and allocates the per-division lists. It must run before any hook, because
    /// RecordEvent indexes these lists.
    /// </summary>
    public override void Initiate(Controller _ctrl, int _idx, PlayerData playerData)
    {
        base.Initiate(_ctrl, _idx, playerData);

        controllerTrs = controller.transform;
        totalText = string.Empty;

        arFrameXPos[0] = 0;
        nextDivideFrame = FRAME_DIVIDE;
        for (int i = 0; i < arListKey.Length; i++)
        {
            arListKey[i] = new List<JsonEventKey>();
        }
    }

    public override void OnCollisionEvent(int obstacleId, ObstacleObject.ForcedCollisionType colType, object data = null)
    {
        if (invalidRecordData) return;

        int frame = (int)controller.curFrame;
        Vector2 pos = controllerTrs.position;

        //프레임 기록
        RECORD_TYPE type;

        // Trigger enter and exit mark entering and leaving an area. Any other collision type
        // records an IMPACT.
        switch (colType)
        {
            //산성비 밟음
            case ObstacleObject.ForcedCollisionType.TriggerEnter:
                type = RECORD_TYPE.ENTERED_ENV;
                break;
            //산성비 벗어남
            case ObstacleObject.ForcedCollisionType.TriggerExit:
                type = RECORD_TYPE.LEFT_ENV;
                break;
            default:
                type = RECORD_TYPE.IMPACT;
                break;
        }

        RecordEvent(type, frame, obstacleId, pos);

        // Starts position padding so the bounce after the hit is captured, interpolated from the
        // hit.
        prevFrame = frame;
        prevPos = pos;
        paddingRecordFrame = PADDING_FRAME;
    }

    public override void OnMapCollisionEvent(bool top, Vector2 r)
    {
        // Map hits record a position with no obstacle id, then start the same padding run as
        // obstacle hits.
        RECORD_TYPE eventType = top ? RECORD_TYPE.IMPACT_MAP_TOP : RECORD_TYPE.IMPACT_MAP_BOT;

        int frame = (int)controller.curFrame;
        Vector2 pos = controllerTrs.position;
        RecordEvent(eventType, frame, pos);
        prevFrame = frame;
        prevPos = pos;
        paddingRecordFrame = PADDING_FRAME;
    }

    //매 프레임 실행
    public override void ForcedFixedUpdate()
    {
        if (invalidRecordData) return;

        int frame = (int)controller.curFrame;

        // At 30000 frames the recording is abandoned, since the division arrays hold only 30
        // slots.
        if (frame >= MAX_FRAME)
        {
            invalidRecordData = true;
            Debug.LogWarning("Invallid record data. over max frame");
            return;
        }
        // Moves to the next division once frame passes its start; for example, frame 1000 selects
        // index 1 and stores x 40.7 as 40. Only one division advances per call.
        if (frame >= nextDivideFrame)
        {
            divideIdx++;
            nextDivideFrame += FRAME_DIVIDE;

            arFrameXPos[divideIdx] = (int)controllerTrs.position.x;
        }

        // The first update stores the start state that OnArrivedGoal writes into the header.
        if (!recordedStartPosition)
        {
            startRise = controller.isRising;
            startSpeed = controller.curMoveSpeed;
            startRiseSpeed = controller.curRiseSpeed;
            startPos = controllerTrs.position;
            recordedStartPosition = true;
        }

        // A rise or fall change records only type and frame, and cancels any pending padding.
        // prevFrame moves to this frame, but prevPos is left as it was.
        if (prevRise != controller.isRising)
        {
            prevRise = controller.isRising;
            RecordEvent(prevRise ? RECORD_TYPE.RISE : RECORD_TYPE.FALL, frame);
            paddingRecordFrame = 0;
            prevFrame = frame;
        }
        else if (paddingRecordFrame > 0)
        {
            // Clamps frame to the remaining padding, then spreads the move since prevPos evenly
            // over the skipped frames. For a hit at frame 100 and a next update at 105, frame
            // becomes 103 and delta is a third of the move. POSITION keys then go to frames 101 to
            // 103, the last one at the current position.
            frame = Mathf.Min(frame, prevFrame + paddingRecordFrame);
            Vector2 pos = controllerTrs.position;
            Vector2 nextPos;
            float divideFrame = frame - prevFrame;
            Vector2 delta = (pos - prevPos) * (1f / divideFrame);

            while (frame - prevFrame > 0)
            {
                int nextFrame = prevFrame + 1;
                nextPos = prevPos + delta;
                RecordEvent(RECORD_TYPE.POSITION, nextFrame, nextPos);
                prevPos = nextPos;
                prevFrame++;
                paddingRecordFrame--;
            }
        }
    }

    /// <summary>
    /// Each RecordEvent overload files its key under the current divideIdx. The position overloads
    /// pass that division's base x, so the key stores an offset.
    /// </summary>
    void RecordEvent(RECORD_TYPE recordType, int frame)
    {
        arListKey[divideIdx].Add(new JsonEventKey(recordType, frame % FRAME_DIVIDE, true));
    }

    void RecordEvent(RECORD_TYPE recordType, int frame, Vector2 p)
    {
        arListKey[divideIdx].Add(new JsonEventKey(recordType, frame % FRAME_DIVIDE, arFrameXPos[divideIdx], p.x, p.y, true));
    }

    void RecordEvent(RECORD_TYPE recordType, int frame, int obstacleId, Vector2 p)
    {
        arListKey[divideIdx].Add(new JsonEventKey(recordType, frame % FRAME_DIVIDE, obstacleId, arFrameXPos[divideIdx], p.x, p.y, true));
    }

    /// <summary>
    /// Builds the recording from seven header fields, followed by each non-empty division's index,
    /// key count and base x, then that division's key fields. For example, "1,2,40," is followed by
    /// two keys. Empty divisions are skipped, which is why the index is written out.
    /// </summary>
    public override void OnArrivedGoal(PlayerData playerData)
    {
        if (invalidRecordData) return;

        totalText = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},",
            playerData.characterId, playerData.name,
            startRise ? 1 : 0,
            startSpeed, startRiseSpeed,
            startPos.x, startPos.y);
        for (int i = 0; i < arListKey.Length; i++)
        {
            List<JsonEventKey> list = arListKey[i];
            if (list.Count == 0) continue;

            totalText += string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},", i, list.Count, arFrameXPos[i]);
            for (int j = 0; j < list.Count; j++)
            {
                totalText += (list[j].text + ",");
            }
        }
        // Drops the trailing comma so that Split produces no empty last field.
        totalText = totalText.Remove(totalText.Length - 1);
    }

    /// <summary>
    /// Compresses the UTF-8 text with QuickLZ at level 3. The number list built below is used only
    /// for the log.
    /// </summary>
    public override byte[] GetBytes()
    {
        if (invalidRecordData) return null;

        byte[] temp = System.Text.Encoding.UTF8.GetBytes(totalText);
        byte[] compressed = QuickLZ.compress(temp, 3);

        string a = string.Empty;
        for (int i = 0; i < compressed.Length; i++)
        {
            a += (int)compressed[i] + ",";
        }
        Debug.Log("temp: " + a);
        return compressed;
    }

    public override bool Import(string strName)
    {
        // Resolves the name under the project's Resources folder, and the method returns false
        // when no file exists there.
        string path = Application.dataPath + "/Resources/" + strName;

        if (System.IO.File.Exists(path))
        {
            byte[] bytes = System.IO.File.ReadAllBytes(path);
            // Import(byte[]) decompresses the file's bytes.
            return Import(bytes);
        }

        return false;
    }

    /// <summary>
    /// Copies the first size bytes so that trailing buffer bytes never reach the decompressor. A
    /// size larger than data makes Array.Copy throw.
    /// </summary>
    public override bool Import(byte[] data, int size)
    {
        Debug.Log("Size : " + size);
        byte[] target = new byte[size];
        Array.Copy(data, target, size);

        return Import(target);
    }

    /// <summary>
    /// Decompresses the data, then parses the text that OnArrivedGoal wrote. recordData is replaced
    /// even when parsing fails, and any field TryParse rejects becomes 0.
    /// </summary>
    public override bool Import(byte[] data)
    {
        byte[] bytes = QuickLZ.decompress(data);
        totalText = System.Text.Encoding.UTF8.GetString(bytes);

        recordData = new JsonEventRecorderData();
        recordData.player = new PlayerData(0, string.Empty);
        recordData.lstKey = new List<JsonEventKey>();

        string[] arString = totalText.Split(',');
        // With seven or fewer fields only the empty record is kept, and the method still returns
        // true.
        if (arString != null && arString.Length > 7)
        {
            int.TryParse(arString[0], out recordData.player.characterId);
            recordData.player.name = arString[1];
            int tempBool; int.TryParse(arString[2], out tempBool);
            recordData.startRise = tempBool == 1;
            float.TryParse(arString[3], NumberStyles.Float, CultureInfo.InvariantCulture, out recordData.startSpeed);
            float.TryParse(arString[4], NumberStyles.Float, CultureInfo.InvariantCulture, out recordData.startRiseSpeed);
            float.TryParse(arString[5], NumberStyles.Float, CultureInfo.InvariantCulture, out recordData.startX);
            float.TryParse(arString[6], NumberStyles.Float, CultureInfo.InvariantCulture, out recordData.startY);

            // Fields after the header come in groups: division index, key count, base x, then that
            // many keys.
            int idx = 7;
            int baseFrame;
            int eachDivideCnt;

            int _type;
            RECORD_TYPE recordType;
            int _frame;

            int _objectId;
            float objectXPos;

            float _x, _y;
            float x, y;

            int totalCnt = arString.Length;
            while (idx < totalCnt)
            {
                //idx
                if (idx >= arString.Length) return false;
                int.TryParse(arString[idx++], out baseFrame);
                // Restores the division's starting frame; for example, index 1 gives 1000, so a
                // stored 203 becomes 1203.
                baseFrame *= FRAME_DIVIDE;

                //eachDivideCnt
                if (idx >= arString.Length) return false;
                int.TryParse(arString[idx++], out eachDivideCnt);

                //objectXPos
                if (idx >= arString.Length) return false;
                float.TryParse(arString[idx++], NumberStyles.Float, CultureInfo.InvariantCulture, out objectXPos);

                for (int i = 0; i < eachDivideCnt; i++)
                {
                    //type
                    if (idx >= arString.Length) return false;
                    int.TryParse(arString[idx++], out _type);
                    recordType = (RECORD_TYPE)_type;

                    //frame
                    if (idx >= arString.Length) return false;
                    int.TryParse(arString[idx++], out _frame);

                    // The type decides how many fields follow the frame: three for impact keys,
                    // two for position keys, and none for any other type, such as RISE and FALL.
                    switch (recordType)
                    {
                        case RECORD_TYPE.IMPACT:
                        case RECORD_TYPE.ENTERED_ENV:
                        case RECORD_TYPE.LEFT_ENV:
                            //objectid
                            if (idx >= arString.Length) return false;
                            int.TryParse(arString[idx++], out _objectId);

                            //x
                            if (idx >= arString.Length) return false;
                            float.TryParse(arString[idx++], NumberStyles.Float, CultureInfo.InvariantCulture, out _x);

                            //y
                            if (idx >= arString.Length) return false;
                            float.TryParse(arString[idx++], NumberStyles.Float, CultureInfo.InvariantCulture, out _y);

                            // Adds back the division's base x, so 40 + 15.5 gives 55.5.
                            x = objectXPos + _x;
                            y = _y;

                            recordData.lstKey.Add(new JsonEventKey(recordType, baseFrame + _frame, _objectId, x, y));
                            break;

                        case RECORD_TYPE.POSITION:
                        case RECORD_TYPE.IMPACT_MAP_TOP:
                        case RECORD_TYPE.IMPACT_MAP_BOT:
                            //x
                            if (idx >= arString.Length) return false;
                            float.TryParse(arString[idx++], NumberStyles.Float, CultureInfo.InvariantCulture, out _x);

                            //y
                            if (idx >= arString.Length) return false;
                            float.TryParse(arString[idx++], NumberStyles.Float, CultureInfo.InvariantCulture, out _y);

                            x = objectXPos + _x;
                            y = _y;
                            recordData.lstKey.Add(new JsonEventKey(recordType, baseFrame + _frame, x, y));
                            break;

                        default:
                            recordData.lstKey.Add(new JsonEventKey(recordType, baseFrame + _frame));
                            break;
                    }
                }
            }
        }

        return true;
    }

    public override void Destroy()
    {
        // Clears the cached transform after the base teardown.
        base.Destroy();
        controllerTrs = null;
    }
}
