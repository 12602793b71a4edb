/*
 * Posts a folder and a count to a server, reads back a JSON list of replay file names, then
 * downloads each named replay in turn through the Networking component. Both public lists are
 * cleared at the start of each run and filled in step, so entry i of the names matches entry i of
 * the replay data. If the request fails or the reply is not the expected JSON, both lists stay
 * empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NetworkBuddy;

public class RandomReplayDown : MonoBehaviour
{
	public Networking networkingCom = null;

	public bool bTest = false;
	private string m_jsonReplays = System.String.Empty;
	public string randUrl = "http://localhost/~devuser/random.php";
	
	public List<string> lstFileName = new List<string>();
	public List<byte[]> lstReplay = new List<byte[]>();
	
	public List<byte[]> GetRandomReplays()
	{
		return lstReplay;
	}

	/// <summary>
	/// Run this as a coroutine and wait for it to finish before calling GetRandomReplays, because
	/// the lists fill while it runs.
	/// </summary>
	public IEnumerator randomReplayDownload(string url, string folderName, int randCount)
	{
		lstFileName.Clear();
		lstReplay.Clear();
		
		WWWForm postForm = new WWWForm();
		postForm.AddField("folder", folderName);
		postForm.AddField("rndCnt", randCount);
		
		WWW wwwRandom = new WWW(url, postForm);
		yield return wwwRandom;
		
		if(string.IsNullOrEmpty(wwwRandom.error) == false)
		{
			wwwRandom.Dispose(); wwwRandom = null;
			yield return null;
			yield break;	
		}
		
		m_jsonReplays = wwwRandom.text;
		
		object _objJson = Prime31.Json.decode( wwwRandom.text );
		Dictionary<string, object> _dictJson = _objJson as Dictionary<string, object>;
		
		if(_dictJson == null)
		{
			wwwRandom.Dispose(); wwwRandom = null;
			yield return null;
			yield break;	
		}

		object _objFiles = _dictJson["files"];
		if(_objFiles == null)
		{
			wwwRandom.Dispose(); wwwRandom = null;
			yield return null;
			yield break;
		}
		
		List<object> _listFiles = _objFiles as List<object>;
		if(_listFiles == null)
		{
			wwwRandom.Dispose(); wwwRandom = null;
			yield return null;
			yield break;	
		}		
		foreach( object _objFile in _listFiles )
		{
			Dictionary<string, object> _dictFile = _objFile as Dictionary<string, object>;
			string _name = _dictFile["name"] as string;
			
			if(string.IsNullOrEmpty(_name))
				continue;
			
			string _path = networkingCom.downUrl + _name;
			
			lstFileName.Add(_path);
			// Waiting here means GetReplayData is read only after this file's download ends, which
			// keeps the two lists aligned.
			yield return StartCoroutine(networkingCom.replayDownload(_path));
			
			lstReplay.Add(networkingCom.GetReplayData());
		}
		
		wwwRandom.Dispose(); wwwRandom = null;
		yield return null;
	}

	IEnumerator Start()
	{
		if(bTest)
		{
			yield return StartCoroutine(randomReplayDownload(randUrl, "0", 3));
		}
	}
}
