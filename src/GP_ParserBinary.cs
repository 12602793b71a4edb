using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Base for binary parsers. Save opens the writer side and Load opens the reader side, and each
/// side has its own close method.
/// </summary>
public abstract class GP_ParserBinary : GP_Parser
{
	protected FileStream fileStream = null;                       //FileStreamを格納.
	protected MemoryStream memStream = null;                       //MemoryStreamを格納.
	
	protected BinaryWriter        writer = null;                      //BinaryWriterを格納.
	protected BinaryReader        reader = null;                      //BinaryReaderを格納.
	
	protected BinaryFormatter    formatter = null;                    //BinaryFormatterを格納.
	
	/// <summary>
	/// LoadClose also disposes fileStream, which Save shares, so this releases the read handles and
	/// the write handles.
	/// </summary>
	public override void Destroy()
	{
		LoadClose();
		if( writer != null )	{ writer.Close()            ; writer                      = null; }
	}
	
	/// <summary>
	/// Creates or overwrites strName plus ".bytes". With flag set no BinaryFormatter is made, so
	/// only the BinaryWriter is available.
	/// </summary>
	public bool Save( string strName, bool flag = false )
	{
		fileStream    = new FileStream( strName + ".bytes"       ,FileMode.Create       );   /* Streamを生成　*/
		if( fileStream    != null )
		{
			
			writer    = new BinaryWriter( fileStream );
			if( !flag )
			{
				formatter = new    BinaryFormatter();
			}
			return    true;
		}
		
		return    false;
	}
	
	public void SaveClose()
	{
		if( fileStream    != null )	{ fileStream.Dispose()  ; fileStream    = null; }
		if( writer        != null )	{ writer.Close()        ;   writer        = null; }
		if( formatter     != null )	{ formatter        = null; }
		
	}
	
    /// <summary>
    /// With flag set, reads a .bytes file from disk through a BinaryReader. Otherwise it loads a
    /// TextAsset into memStream plus a BinaryFormatter, and no reader is created. Returns false
    /// when the file or asset is missing.
    /// </summary>
    public bool Load( string strName, bool flag = false )
    {
		if( flag )
		{
			// Android4.4(galaxyXperia)において、外部ストレージに対して書き込んだものを読み込むと、
			// stream.Seekを呼んだ時にArguments out of rangeが発生する
			// しかも、書き込んだ初期時。つまりマニフェストからデータが無い時だけ発生する現象なので
			// 何故起こっているかわからないが、何だか処理がねちゃったので、内部ストレージから読むことにする
			string strPath = Application.dataPath + "/../../Documents/" + strName + ".bytes";
			if(File.Exists(strPath))
			{
				fileStream	= new FileStream(strPath, FileMode.Open);
				if( fileStream != null )
				{
					reader = new BinaryReader(fileStream);
					return true;
				}
			}
		}
		else
		{
	        TextAsset               asset;
            // In play mode the asset source depends on the test server setting. Outside play mode
            // it always comes from Resources.
            if (Application.isPlaying)
            {
                if (!TestServerMng.Instance.useServer)
                {
                    asset = (TextAsset)Resources.Load(strName);
                }
                else
                {
                    asset = PoolManager.Instance.Load(strName) as TextAsset;
                }
            }
            else
            {
                asset = (TextAsset)Resources.Load(strName);
            }
	        if( asset != null )
	        {
				memStream		= new MemoryStream(asset.bytes);
				formatter = new BinaryFormatter();
	        	return true;
	        }
		}
		
		return false;
    }
    
	/// <summary>
	/// Each field is set to null after closing, so repeated calls do nothing.
	/// </summary>
	public void LoadClose()
	{
		if( fileStream    != null )	{ fileStream.Dispose()  ; fileStream    = null; }
		if( reader        != null )	{ reader.Close()        ;   reader        = null; }
		if( memStream     != null )	{ memStream.Close()     ;   memStream     = null; }
		if( formatter     != null )	{ formatter        = null; }
	}
}
