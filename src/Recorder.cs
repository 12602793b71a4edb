using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;

//캐릭터의 행동 녹화를 위한 베이스 컴포넌트
public abstract class Recorder
{
    private const int VERSION = 1;

    [Serializable]
    public struct KEY
    {
        public int frame;
        public int type;
        public float x;
        public float y;

        public KEY(AllRecordKey key)
        {
            frame = (int)key.frame;
            type = (int)key.type;
            x = key.x;
            y = key.y;
        }
    }

    [Serializable]
    public struct HEAD
    {
        public int version;
    }

    //녹화 헤더 외의 타입은 역직렬화하지 않음
    private sealed class HeaderBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(HEAD).FullName)
            {
                return typeof(HEAD);
            }

            throw new SerializationException("Unexpected type in record data: " + typeName);
        }
    }

    protected HEAD header;

    public int playerIdx; //0 : Player, 1~ : Others

    protected FileStream fileStream; //파일쓰기 스트림
    protected MemoryStream memStream; //읽기 스트림
    protected BinaryWriter writer; //파일쓰기 스트림
    protected BinaryReader reader; //읽기 스트림
    protected BinaryFormatter formatter; //파일내기 포맷변환 스트림
    protected Controller controller; //녹화할 controller

    /// <summary>
    /// Replay loops stop at the first key that is not yet due, so keys must be added in ascending
    /// frame order.
    /// </summary>
    public List<RecordKey> lstRecordKey = new List<RecordKey>(); //sort 되어 있어야 합니다 - frame 기준

    #region "Base Event"

    public List<RecordKey> GetRecordKeyList()
    {
        return lstRecordKey;
    }

    //Start
    public virtual void Initiate(Controller _ctrl, int _idx, PlayerData playerData)
    {
        controller = _ctrl;
        playerIdx = _idx;
    }

    public virtual byte[] GetBytes()
    {
        return null;
    }

    protected virtual void Record(RecordKey key)
    {
        lstRecordKey.Add(key);
    }

    //매 프레임 실행
    public abstract void ForcedFixedUpdate();

    public virtual void OnCollisionEvent(int obstacleId, ObstacleObject.ForcedCollisionType colType, object data = null) { }

    public virtual void OnMapCollisionEvent(bool top, Vector2 r) { }

    public virtual void OnBoosterGaugeEvent() { }

    public abstract void OnArrivedGoal(PlayerData playerData);

    public virtual void Destroy()
    {
        controller = null;
        if (lstRecordKey != null)
        {
            lstRecordKey.Clear();
            lstRecordKey = null;
        }
    }
    #endregion

    #region "Base File Operation"

    //import
    public virtual bool Import(string strName)
    {
        bool bResult = Load(strName);
        if(bResult)
        {
            _Import();
        }
        CloseStream();

        return bResult;
    }

    public virtual bool Import(byte[] data)
    {
        bool bResult = LoadFromByte(data);
        if (bResult)
        {
            _Import();
        }
        CloseStream();

        return bResult;
    }

    public virtual bool Import(byte[] data, int size)
    {
        return false;
    }

    /// <summary>
    /// Reads only the header; subclasses override this to read their own payload.
    /// </summary>
    protected virtual void _Import()
    {
        header = (HEAD)formatter.Deserialize(memStream);
    }

    //export
    public virtual void Export(string strName)
    {
        // The version must be set before serializing.
        DataSetting();

        // The path is relative to the working directory, and ".bytes" is appended in Save so
        // Resources.Load can read the file as a TextAsset.
        string strResultName = "Assets/Resources/" + strName;
        if (Save(strResultName))
        {
            formatter.Serialize(fileStream, header);
        }

        CloseStream();
    }

    #endregion

    #region "Protected Function"

    protected void DataSetting()
    {
        header.version = VERSION;
    }

    /// <summary>
    /// The writer is closed after fileStream has already been disposed, and the reader after
    /// memStream is released. Each reference is nulled so the method can be called again.
    /// </summary>
    protected void CloseStream()
    {
        if (fileStream != null)
        {
            fileStream.Dispose();
            fileStream = null;
        }

        if (writer != null)
        {
            writer.Close();
            writer = null;
        }

        if (formatter != null)
        {
            formatter = null;
        }

        if (reader != null)
        {
            reader.Close();
            reader = null;
        }

        if (memStream != null)
        {
            memStream.Dispose();
            memStream = null;
        }
    }

    protected bool Save(string strName)
    {
        fileStream = new FileStream(strName + ".bytes", FileMode.Create);

        if(fileStream != null)
        {
            writer = new BinaryWriter(fileStream);
            formatter = new BinaryFormatter();

            return true;
        }

        return false;
    }

    protected bool Load(string strName)
    {
        // strName is a Resources path without an extension.
        TextAsset asset = (TextAsset)Resources.Load(strName);

        if(asset != null)
        {
            memStream = new MemoryStream(asset.bytes);
            formatter = new BinaryFormatter();
            formatter.Binder = new HeaderBinder();

            return true;
        }

        return false;
    }

    protected bool LoadFromByte(byte[] data)
    {
        if (data != null)
        {
            memStream = new MemoryStream(data);
            formatter = new BinaryFormatter();
            formatter.Binder = new HeaderBinder();

            return true;
        }
        return false;
    }
    #endregion
}
