/*
 * Opens binary streams for writing and reading: Save opens a file for writing, and Load opens
 * either a file in a Documents folder or a bundled resource. Each is paired with SaveClose or
 * LoadClose, which release the streams it created. Streams are kept in shared fields, so one
 * session should be closed before the next one opens. Import and Export are empty here.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class ParserBinary : Parser
{
    protected FileStream fileStream;
    protected MemoryStream memStream;
    protected BinaryWriter writer;
    protected BinaryReader reader;
    protected BinaryFormatter formatter;

    public ParserBinary()
    {
        Initialize();
    }

    public override void Destroy()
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

    /// <summary>
    /// The constructor calls this empty virtual hook, which subclasses can use to prepare their
    /// state.
    /// </summary>
    public virtual void Initialize()
    {
    }

    public override bool Import(string strName)
    {
        // Always reports failure, since nothing is imported.
        return false;
    }

    public override void Export(string strName)
    {
    }

    public override void Export(string strName, bool flag)
    {
    }

    public bool Save(string strName, bool flag = false)
    {
        // FileMode.Create overwrites an existing file, and the name gets a .bytes suffix, so
        // Save("data") writes data.bytes.
        fileStream = new FileStream(strName + ".bytes", FileMode.Create);
        if (fileStream != null)
        {
            writer = new BinaryWriter(fileStream);
            // When flag is true, only the BinaryWriter is prepared and formatter stays unset.
            if (!flag)
            {
                formatter = new BinaryFormatter();
            }
            return true;
        }
        return false;
    }
    public void SaveClose()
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
    }


    public bool Load(string strName, bool flag = false)
    {
        // When flag is set, the bytes come from an external file in a Documents folder two levels
        // above the data path and are read through a BinaryReader. Otherwise they come from a
        // Resources TextAsset and are read with a BinaryFormatter, and no reader is created.
        if (flag)
        {
            string path = Application.dataPath + "/../../Documents/" + strName + ".bytes";
            if (File.Exists(path))
            {
                fileStream = new FileStream(path, FileMode.Open);
                if (fileStream != null)
                {
                    reader = new BinaryReader(fileStream);
                    return true;
                }
            }
        }
        else
        {
            TextAsset textAsset = (TextAsset)Resources.Load(strName);
            if (textAsset != null)
            {
                this.memStream = new MemoryStream(textAsset.bytes);
                this.formatter = new BinaryFormatter();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Releases everything Load may have opened and nulls the fields, so a later Load starts fresh.
    /// </summary>
    public void LoadClose()
    {
        if (fileStream != null)
        {
            fileStream.Dispose();
            fileStream = null;
        }
        if (reader != null)
        {
            reader.Close();
            reader = null;
        }
        if (memStream != null)
        {
            memStream.Close();
            memStream = null;
        }
        if (formatter != null)
        {
            formatter = null;
        }
    }
}
