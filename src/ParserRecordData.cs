using System;

using UnityEngine;

public class ParserRecordData : ParserBinary
{
    const int VERSION = 1;

    [Serializable]
    public struct HEAD
    {
        public int version;
    }

    public HEAD header;
    public RecordPlayerData data;

    public ParserRecordData()
    {
    }

    public override bool Import(string strName)
    {
        bool isLoad = Load(strName, false);
        if (isLoad)
        {
            header = (HEAD)formatter.Deserialize(memStream);
            data.player = (PlayerData)formatter.Deserialize(memStream);

            int count = (int)formatter.Deserialize(memStream);
            if (count > 0)
            {
                data.keys = new RecordKey[count];
                for (int i = 0; i < count; ++i)
                {
                    data.keys[i] = (RecordKey)formatter.Deserialize(memStream);
                }
            }
        }
        LoadClose();
        return isLoad;
    }

    void DataSetting()
    {
        header.version = VERSION;
    }


}
