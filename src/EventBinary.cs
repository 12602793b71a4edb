using UnityEngine;
using System;

//재생을 위해 파일 로딩 시 읽어들이는 바이너리 포맷 구조 정의
public struct EventBinaryStatKey
{
    public float moveSpeed;
    public float riseSpeed;

    /// <summary>
    /// Reads two consecutive floats starting at index and advances index past both, so the caller
    /// can keep parsing the next key from the same buffer.
    /// </summary>
    public EventBinaryStatKey(byte[] bytes, ref int index)
    {
        moveSpeed = BitConverter.ToSingle(bytes, index);
        riseSpeed = BitConverter.ToSingle(bytes, index + sizeof(float));
        index += sizeof(float) * 2;
    }

    /// <summary>
    /// Writes a moving key as type (ushort), frame (ushort), moveSpeed and riseSpeed (floats): 12
    /// bytes in all. Returns the index just past the written bytes; the caller must size the buffer
    /// for it.
    /// </summary>
    public static int GetRecordByte(int _frame, float _moveSpeed, float _riseSpeed, byte[] bytes, int index)
    {
        Array.Copy(
            BitConverter.GetBytes((ushort)RECORD_TYPE.RECORD_MOVING),
            0,
            bytes,
            index,
            sizeof(ushort));

        // Frame is truncated to 16 bits, so frames above 65535 wrap around.
        Array.Copy(
            BitConverter.GetBytes((ushort)_frame),
            0,
            bytes,
            index + sizeof(ushort),
            sizeof(ushort));

        Array.Copy(
            BitConverter.GetBytes(_moveSpeed),
            0,
            bytes,
            index + sizeof(ushort) * 2,
            sizeof(float));

        Array.Copy(
            BitConverter.GetBytes(_riseSpeed),
            0,
            bytes,
            index + sizeof(ushort) * 2 + sizeof(float),
            sizeof(float));

        // For example, index 0 returns 12 (2 + 2 + 4 + 4).
        return index + sizeof(float) * 2 + sizeof(ushort) * 2;
    }
}

public struct EventBinaryBoosterGaugeKey
{
    /// <summary>
    /// Writes only the 4-byte header (type and frame); a booster key carries no payload.
    /// </summary>
    public static int GetRecordByte(int _frame, byte[] bytes, int index)
    {
        Array.Copy(
            BitConverter.GetBytes((ushort)RECORD_TYPE.BOOSTER_GAUGE),
            0,
            bytes,
            index,
            sizeof(ushort));

        Array.Copy(
            BitConverter.GetBytes((ushort)_frame),
            0,
            bytes,
            index + sizeof(ushort),
            sizeof(ushort));

        return index + sizeof(ushort) * 2;
    }
}

public struct EventBinaryGoalInKey
{
    public float goalTime;

    public EventBinaryGoalInKey(byte[] bytes, ref int index)
    {
        goalTime = BitConverter.ToSingle(bytes, index);
        index += sizeof(float);
    }

    /// <summary>
    /// Writes type, frame and goal time, 8 bytes in all; index 10 returns 18.
    /// </summary>
    public static int GetRecordByte(int _frame, float _time, byte[] bytes, int index)
    {
        Array.Copy(
            BitConverter.GetBytes((ushort)RECORD_TYPE.GOAL),
            0,
            bytes,
            index,
            sizeof(ushort));

        Array.Copy(
                BitConverter.GetBytes((ushort)_frame),
                0,
                bytes,
                index + sizeof(ushort),
                sizeof(ushort));

        Array.Copy(
                BitConverter.GetBytes((float)_time),
                0,
                bytes,
                index + sizeof(ushort) + sizeof(ushort),
                sizeof(float));

        return index + sizeof(ushort) * 2 + sizeof(float);
    }
}

public class EventBinaryKey
{
    public RECORD_TYPE recordType;
    public int frame;
    public object key;

    /// <summary>
    /// Reads the shared 4-byte header (type, then frame as ushort) and then the payload that
    /// matches the type. Unknown types leave key null and consume only the header, so any payload
    /// that follows them is misread as the next key.
    /// </summary>
    public EventBinaryKey(byte[] bytes, ref int index)
    {
        recordType = (RECORD_TYPE)BitConverter.ToUInt16(bytes, index);
        frame = BitConverter.ToUInt16(bytes, index + 2);
        index += sizeof(ushort) * 2;

        switch (recordType)
        {
            case RECORD_TYPE.POSITION:
                key = new EventBinaryPosKey(bytes, ref index);
                break;
            case RECORD_TYPE.RECORD_MOVING:
                key = new EventBinaryStatKey(bytes, ref index);
                break;
            case RECORD_TYPE.RISE_EXT:
            case RECORD_TYPE.FALL_EXT:
                key = new EventBinaryRiseExtKey(bytes, ref index);
                break;
            case RECORD_TYPE.IMPACT_EXT:
            case RECORD_TYPE.ENTERED_ENV_EXT:
            case RECORD_TYPE.LEFT_ENV_EXT:
            case RECORD_TYPE.IMPACT_FORCED_MOVE_VECTOR:
                key = new EventBinaryColKey(bytes, ref index, false);
                break;
            case RECORD_TYPE.IMPACT_SURF_EXT:
            case RECORD_TYPE.IMPACT_REFL_EXT:
                // The bool argument is passed as true only for surface and reflection impacts.
                key = new EventBinaryColKey(bytes, ref index, true);
                break;
            case RECORD_TYPE.IMPACT_MAP_TOP_EXT:
            case RECORD_TYPE.IMPACT_MAP_BOT_EXT:
                key = new EventBinaryMapColKey(bytes, ref index);
                break;
            case RECORD_TYPE.GOAL:
                key = new EventBinaryGoalInKey(bytes, ref index);
                break;
            default:
                key = null;
                break;
        }
    }
}

public class EventBinaryRecorderData
{
    public PlayerData player;
    public int[] arSlot;
    public int[] arParts;
    public System.Collections.Generic.List<EventBinaryKey> lstKey;
    public CharacterData characterData;
    public float boosterSpeed;
    public CharacterSource character;
}
