using UnityEngine;
using System;

// Binary key formats read back for replay: position, rise/fall and collision keys.
// Every key starts with the 4-byte header of EventBinaryKey: type and frame, both ushort. All
// values are little-endian; a Vector3 is 3 floats (x, y, z) and a Vector2 is 2 floats (x, y).
public struct EventBinaryPosKey
{
    public Vector3 pos;

    public EventBinaryPosKey(byte[] bytes, ref int index)
    {
        pos = ReadVector3(bytes, ref index);
    }

    /// <summary>
    /// Writes a position key: header and position, 16 bytes in all; index 0 returns 16.
    /// </summary>
    public static int GetRecordByte(int _frame, Vector3 _pos, byte[] bytes, int index)
    {
        index = WriteHeader(RECORD_TYPE.POSITION, _frame, bytes, index);
        return WriteVector3(_pos, bytes, index);
    }

    public static Vector3 ReadVector3(byte[] bytes, ref int index)
    {
        Vector3 v = new Vector3(
            BitConverter.ToSingle(bytes, index),
            BitConverter.ToSingle(bytes, index + sizeof(float)),
            BitConverter.ToSingle(bytes, index + sizeof(float) * 2));
        index += sizeof(float) * 3;
        return v;
    }

    public static Vector2 ReadVector2(byte[] bytes, ref int index)
    {
        Vector2 v = new Vector2(
            BitConverter.ToSingle(bytes, index),
            BitConverter.ToSingle(bytes, index + sizeof(float)));
        index += sizeof(float) * 2;
        return v;
    }

    /// <summary>
    /// Writes type and frame as ushorts; the frame is truncated to 16 bits like every key's.
    /// </summary>
    public static int WriteHeader(RECORD_TYPE _type, int _frame, byte[] bytes, int index)
    {
        Array.Copy(BitConverter.GetBytes((ushort)_type), 0, bytes, index, sizeof(ushort));
        Array.Copy(BitConverter.GetBytes((ushort)_frame), 0, bytes, index + sizeof(ushort), sizeof(ushort));
        return index + sizeof(ushort) * 2;
    }

    public static int WriteFloat(float _value, byte[] bytes, int index)
    {
        Array.Copy(BitConverter.GetBytes(_value), 0, bytes, index, sizeof(float));
        return index + sizeof(float);
    }

    public static int WriteVector3(Vector3 _v, byte[] bytes, int index)
    {
        index = WriteFloat(_v.x, bytes, index);
        index = WriteFloat(_v.y, bytes, index);
        return WriteFloat(_v.z, bytes, index);
    }

    public static int WriteVector2(Vector2 _v, byte[] bytes, int index)
    {
        index = WriteFloat(_v.x, bytes, index);
        return WriteFloat(_v.y, bytes, index);
    }
}

public struct EventBinaryRiseExtKey
{
    public Vector3 pos;
    public float moveSpeed;
    public float riseSpeed;

    public EventBinaryRiseExtKey(byte[] bytes, ref int index)
    {
        pos = EventBinaryPosKey.ReadVector3(bytes, ref index);
        moveSpeed = BitConverter.ToSingle(bytes, index);
        riseSpeed = BitConverter.ToSingle(bytes, index + sizeof(float));
        index += sizeof(float) * 2;
    }

    /// <summary>
    /// Writes a RISE_EXT or FALL_EXT key: header, position, moveSpeed and riseSpeed, 24 bytes in
    /// all.
    /// </summary>
    public static int GetRecordByte(RECORD_TYPE _type, int _frame, Vector3 _pos, float _moveSpeed, float _riseSpeed, byte[] bytes, int index)
    {
        index = EventBinaryPosKey.WriteHeader(_type, _frame, bytes, index);
        index = EventBinaryPosKey.WriteVector3(_pos, bytes, index);
        index = EventBinaryPosKey.WriteFloat(_moveSpeed, bytes, index);
        return EventBinaryPosKey.WriteFloat(_riseSpeed, bytes, index);
    }
}

public struct EventBinaryColKey
{
    public int obstacleId;
    public Vector3 pos;
    public float moveSpeed;
    public float riseSpeed;
    public Vector2 r;

    /// <summary>
    /// Reads obstacle id, position and both speeds; the direction r follows only when withR is
    /// set (surface and reflection impacts), otherwise r stays zero.
    /// </summary>
    public EventBinaryColKey(byte[] bytes, ref int index, bool withR)
    {
        obstacleId = BitConverter.ToInt32(bytes, index);
        index += sizeof(int);
        pos = EventBinaryPosKey.ReadVector3(bytes, ref index);
        moveSpeed = BitConverter.ToSingle(bytes, index);
        riseSpeed = BitConverter.ToSingle(bytes, index + sizeof(float));
        index += sizeof(float) * 2;
        r = withR ? EventBinaryPosKey.ReadVector2(bytes, ref index) : Vector2.zero;
    }

    /// <summary>
    /// Writes header, obstacle id (int), position and both speeds, 28 bytes, plus r (8 bytes, 36
    /// in all) when withR is set.
    /// </summary>
    public static int GetRecordByte(RECORD_TYPE _type, int _frame, int _obstacleId, Vector3 _pos, float _moveSpeed, float _riseSpeed, Vector2 _r, bool withR, byte[] bytes, int index)
    {
        index = EventBinaryPosKey.WriteHeader(_type, _frame, bytes, index);
        Array.Copy(BitConverter.GetBytes(_obstacleId), 0, bytes, index, sizeof(int));
        index += sizeof(int);
        index = EventBinaryPosKey.WriteVector3(_pos, bytes, index);
        index = EventBinaryPosKey.WriteFloat(_moveSpeed, bytes, index);
        index = EventBinaryPosKey.WriteFloat(_riseSpeed, bytes, index);
        if (withR)
        {
            index = EventBinaryPosKey.WriteVector2(_r, bytes, index);
        }
        return index;
    }
}

public struct EventBinaryMapColKey
{
    public Vector3 pos;
    public float moveSpeed;
    public float riseSpeed;
    public Vector2 r;

    public EventBinaryMapColKey(byte[] bytes, ref int index)
    {
        pos = EventBinaryPosKey.ReadVector3(bytes, ref index);
        moveSpeed = BitConverter.ToSingle(bytes, index);
        riseSpeed = BitConverter.ToSingle(bytes, index + sizeof(float));
        index += sizeof(float) * 2;
        r = EventBinaryPosKey.ReadVector2(bytes, ref index);
    }

    /// <summary>
    /// Writes an IMPACT_MAP_TOP_EXT or IMPACT_MAP_BOT_EXT key: header, position, both speeds and
    /// r, 32 bytes in all.
    /// </summary>
    public static int GetRecordByte(RECORD_TYPE _type, int _frame, Vector3 _pos, float _moveSpeed, float _riseSpeed, Vector2 _r, byte[] bytes, int index)
    {
        index = EventBinaryPosKey.WriteHeader(_type, _frame, bytes, index);
        index = EventBinaryPosKey.WriteVector3(_pos, bytes, index);
        index = EventBinaryPosKey.WriteFloat(_moveSpeed, bytes, index);
        index = EventBinaryPosKey.WriteFloat(_riseSpeed, bytes, index);
        return EventBinaryPosKey.WriteVector2(_r, bytes, index);
    }
}
