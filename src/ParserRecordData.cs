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

            // With count 0, data.keys is left as it was, not emptied.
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
        // Runs even when Load fails, so the stream is always released.
        LoadClose();
        return isLoad;
    }

    /// <summary>
    /// Writes what Import reads: the header, the player, the key count and the keys, to strName + ".bytes".
    /// </summary>
    public override void Export(string strName)
    {
        DataSetting();
        if (Save(strName))
        {
            formatter.Serialize(fileStream, header);
            formatter.Serialize(fileStream, data.player);
            int count = data.keys != null ? data.keys.Length : 0;
            formatter.Serialize(fileStream, count);
            for (int i = 0; i < count; ++i)
            {
                formatter.Serialize(fileStream, data.keys[i]);
            }
        }
        SaveClose();
    }

    void DataSetting()
    {
        // Every export stamps the current VERSION; Import reads the stored version into header.
        header.version = VERSION;
    }


}
