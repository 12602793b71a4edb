using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Records the heroine's run as binary event keys (see EventBinaryKey) and reads such records back
/// for replay by EventBinaryRecordedController. Bytes, all little-endian:
/// int characterId, string name (BinaryWriter: 7-bit length, then UTF-8), int slot count and the
/// slots, int parts count and the parts, CharacterData as 10 floats (maxSpeed, acceleration,
/// riseMaxSpeed, riseAcceleration, fallMaxSpeed, fallAcceleration, tenacity, upSet, downSet,
/// boosterChargeAmount), float boosterSpeed, then the keys in ascending frame order up to the end.
/// </summary>
public class EventBinaryRecorder : Recorder
{
    /// <summary>
    /// After a collision, position and speeds are written for up to this many following steps, so
    /// the bounce is replayed as recorded.
    /// </summary>
    const int PADDING_FRAME = 3;
    /// <summary>
    /// Room kept free for the keys of one step: the largest key (a surface or reflection impact,
    /// 36 bytes) twice.
    /// </summary>
    const int STEP_KEY_BYTE = 72;

    public EventBinaryRecorderData recordData;

    byte[] keyBytes = new byte[4096];
    int keyLength;

    bool prevRise = false;
    int paddingRecordFrame;
    bool arrivedGoal;

    Transform characterTrs;

    public override void Initiate(Controller _ctrl, int _idx, PlayerData playerData)
    {
        base.Initiate(_ctrl, _idx, playerData);

        // Positions are those of the character root, which the controller moves and replay sets.
        characterTrs = controller.character.trs;
        recordData = new EventBinaryRecorderData();
        recordData.player = playerData;
        keyLength = 0;
    }

    //매 프레임 실행
    public override void ForcedFixedUpdate()
    {
        if (arrivedGoal) return;

        int frame = (int)controller.curFrame;

        // A rise or fall stores position and both speeds, so replay is put back in step at every
        // press and release; it ends any pending padding.
        if (prevRise != controller.isRising)
        {
            prevRise = controller.isRising;
            ReserveKeyBytes();
            keyLength = EventBinaryRiseExtKey.GetRecordByte(prevRise ? RECORD_TYPE.RISE_EXT : RECORD_TYPE.FALL_EXT,
                frame, characterTrs.position, controller.curMoveSpeed, controller.curRiseSpeed, keyBytes, keyLength);
            paddingRecordFrame = 0;
        }
        else if (paddingRecordFrame > 0)
        {
            ReserveKeyBytes();
            keyLength = EventBinaryPosKey.GetRecordByte(frame, characterTrs.position, keyBytes, keyLength);
            keyLength = EventBinaryStatKey.GetRecordByte(frame, controller.curMoveSpeed, controller.curRiseSpeed, keyBytes, keyLength);
            paddingRecordFrame--;
        }
    }

    public override void OnCollisionEvent(int obstacleId, ObstacleObject.ForcedCollisionType colType, object data = null)
    {
        if (arrivedGoal) return;

        RECORD_TYPE type;
        bool withR = false;

        switch (colType)
        {
            //산성비 밟음
            case ObstacleObject.ForcedCollisionType.TriggerEnter:
                type = RECORD_TYPE.ENTERED_ENV_EXT;
                break;
            //산성비 벗어남
            case ObstacleObject.ForcedCollisionType.TriggerExit:
                type = RECORD_TYPE.LEFT_ENV_EXT;
                break;
            // Surface and reflection impacts pass their new direction as a boxed Vector2.
            case ObstacleObject.ForcedCollisionType.Collision_Surface:
                type = RECORD_TYPE.IMPACT_SURF_EXT;
                withR = true;
                break;
            case ObstacleObject.ForcedCollisionType.Collision_Reflection:
                type = RECORD_TYPE.IMPACT_REFL_EXT;
                withR = true;
                break;
            case ObstacleObject.ForcedCollisionType.Collision_ForceMoveVector:
                type = RECORD_TYPE.IMPACT_FORCED_MOVE_VECTOR;
                break;
            default:
                type = RECORD_TYPE.IMPACT_EXT;
                break;
        }

        ReserveKeyBytes();
        keyLength = EventBinaryColKey.GetRecordByte(type, (int)controller.curFrame, obstacleId, characterTrs.position,
            controller.curMoveSpeed, controller.curRiseSpeed, withR ? (Vector2)data : Vector2.zero, withR, keyBytes, keyLength);

        paddingRecordFrame = PADDING_FRAME;
    }

    public override void OnMapCollisionEvent(bool top, Vector2 r)
    {
        if (arrivedGoal) return;

        ReserveKeyBytes();
        keyLength = EventBinaryMapColKey.GetRecordByte(top ? RECORD_TYPE.IMPACT_MAP_TOP_EXT : RECORD_TYPE.IMPACT_MAP_BOT_EXT,
            (int)controller.curFrame, characterTrs.position, controller.curMoveSpeed, controller.curRiseSpeed, r, keyBytes, keyLength);

        paddingRecordFrame = PADDING_FRAME;
    }

    public override void OnBoosterGaugeEvent()
    {
        if (arrivedGoal) return;

        ReserveKeyBytes();
        keyLength = EventBinaryBoosterGaugeKey.GetRecordByte((int)controller.curFrame, keyBytes, keyLength);
    }

    /// <summary>
    /// Closes the record: the goal key, with the goal time PlayMng gave the character, and the
    /// header values as they stand at the goal (parts and booster abilities are applied by then).
    /// Later events are not recorded.
    /// </summary>
    public override void OnArrivedGoal(PlayerData playerData)
    {
        if (arrivedGoal) return;

        ReserveKeyBytes();
        keyLength = EventBinaryGoalInKey.GetRecordByte((int)controller.curFrame, controller.character.goalTime, keyBytes, keyLength);

        recordData.player = playerData;

        // equipedParts maps slot index to parts, so slot i holds equipedParts[i]; the record keeps
        // the id of slot i, which EquipParts looks slots up by.
        CharacterSource source = controller.character.source;
        int[] parts = source.equipedParts;
        int partsNum = parts != null ? parts.Length : 0;
        recordData.arSlot = new int[partsNum];
        recordData.arParts = new int[partsNum];
        for (int i = 0; i < partsNum; i++)
        {
            recordData.arSlot[i] = CharacterSourceMng.Instance.partsDatas[source.characterId].arSlot[i].id;
            recordData.arParts[i] = parts[i];
        }

        // A copy, so stat changes after the goal do not reach the record.
        CharacterData data = controller.characterData;
        CharacterData copy = new CharacterData();
        copy.maxSpeed = data.maxSpeed;
        copy.acceleration = data.acceleration;
        copy.riseMaxSpeed = data.riseMaxSpeed;
        copy.riseAcceleration = data.riseAcceleration;
        copy.fallMaxSpeed = data.fallMaxSpeed;
        copy.fallAcceleration = data.fallAcceleration;
        copy.tenacity = data.tenacity;
        copy.upSet = data.upSet;
        copy.downSet = data.downSet;
        copy.boosterChargeAmount = data.boosterChargeAmount;
        recordData.characterData = copy;

        // The booster's frame speed; 0 when the character has no booster.
        AttrData boosterAttr = source.boosterObject != null ? source.boosterObject.GetBoosterAttr() : null;
        recordData.boosterSpeed = boosterAttr != null ? boosterAttr.fValue : 0f;

        arrivedGoal = true;
    }

    /// <summary>
    /// Returns null until the goal is recorded, since only a finished run makes a replay.
    /// </summary>
    public override byte[] GetBytes()
    {
        if (!arrivedGoal) return null;

        memStream = new MemoryStream();
        writer = new BinaryWriter(memStream);

        writer.Write(recordData.player.characterId);
        writer.Write(recordData.player.name);

        writer.Write(recordData.arSlot.Length);
        for (int i = 0; i < recordData.arSlot.Length; i++)
            writer.Write(recordData.arSlot[i]);
        writer.Write(recordData.arParts.Length);
        for (int i = 0; i < recordData.arParts.Length; i++)
            writer.Write(recordData.arParts[i]);

        CharacterData data = recordData.characterData;
        writer.Write(data.maxSpeed);
        writer.Write(data.acceleration);
        writer.Write(data.riseMaxSpeed);
        writer.Write(data.riseAcceleration);
        writer.Write(data.fallMaxSpeed);
        writer.Write(data.fallAcceleration);
        writer.Write(data.tenacity);
        writer.Write(data.upSet);
        writer.Write(data.downSet);
        writer.Write(data.boosterChargeAmount);
        writer.Write(recordData.boosterSpeed);

        writer.Write(keyBytes, 0, keyLength);
        writer.Flush();

        byte[] bytes = memStream.ToArray();
        CloseStream();
        return bytes;
    }

    public override bool Import(string strName)
    {
        string path = Application.dataPath + "/Resources/" + strName;

        if (File.Exists(path))
        {
            return Import(File.ReadAllBytes(path));
        }

        return false;
    }

    public override bool Import(byte[] data)
    {
        if (data == null) return false;

        return Import(data, data.Length);
    }

    /// <summary>
    /// Reads the first size bytes of data in the GetBytes format into a new recordData, so records
    /// imported one after another never share an object. A missing or cut-off record returns false
    /// and leaves recordData as it was.
    /// </summary>
    public override bool Import(byte[] data, int size)
    {
        if (data == null || size <= 0) return false;

        EventBinaryRecorderData importData = new EventBinaryRecorderData();
        bool result = true;

        memStream = new MemoryStream(data, 0, size);
        reader = new BinaryReader(memStream);
        try
        {
            int characterId = reader.ReadInt32();
            importData.player = new PlayerData(characterId, reader.ReadString());

            importData.arSlot = new int[reader.ReadInt32()];
            for (int i = 0; i < importData.arSlot.Length; i++)
                importData.arSlot[i] = reader.ReadInt32();
            importData.arParts = new int[reader.ReadInt32()];
            for (int i = 0; i < importData.arParts.Length; i++)
                importData.arParts[i] = reader.ReadInt32();

            CharacterData charData = new CharacterData();
            charData.maxSpeed = reader.ReadSingle();
            charData.acceleration = reader.ReadSingle();
            charData.riseMaxSpeed = reader.ReadSingle();
            charData.riseAcceleration = reader.ReadSingle();
            charData.fallMaxSpeed = reader.ReadSingle();
            charData.fallAcceleration = reader.ReadSingle();
            charData.tenacity = reader.ReadSingle();
            charData.upSet = reader.ReadSingle();
            charData.downSet = reader.ReadSingle();
            charData.boosterChargeAmount = reader.ReadSingle();
            importData.characterData = charData;
            importData.boosterSpeed = reader.ReadSingle();

            // The keys run to the end of the record.
            int index = (int)memStream.Position;
            importData.lstKey = new List<EventBinaryKey>();
            while (index < size)
            {
                importData.lstKey.Add(new EventBinaryKey(data, ref index));
            }

            recordData = importData;
        }
        catch (EndOfStreamException)
        {
            result = false;
        }
        catch (ArgumentException)
        {
            result = false;
        }
        CloseStream();

        return result;
    }

    public override void Destroy()
    {
        base.Destroy();
        characterTrs = null;
        keyBytes = null;
    }

    void ReserveKeyBytes()
    {
        if (keyLength + STEP_KEY_BYTE > keyBytes.Length)
        {
            Array.Resize(ref keyBytes, keyBytes.Length * 2);
        }
    }
}
