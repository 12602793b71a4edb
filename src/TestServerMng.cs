using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TestServerMng : SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>
{
	public NetworkBuddy.Networking network;
	public RandomReplayDown randNetwork;

	public bool useServer = false;

	public string replayUrlroot = "http://203.0.113.250:80/Replay/";
	public string uploadUrl = "http://203.0.113.250:80/Replay/upload.php";

	// 외부
	public string replayUrlrootPublic = "http://replays.example:10000/upload.php";

	public delegate void RepCallback(byte[] data, object param);
	public delegate void RandRepCallback(List<byte[]> result, object param);

	/// <summary>
	/// Uploads go to the public endpoint, while downloads use replayUrlroot.
	/// </summary>
	public void UploadReplay(byte[] data, string file, string folder)
	{
		StartCoroutine(_UploadReplay(data, file, folder));
	}
	IEnumerator _UploadReplay(byte[] data, string file, string folder)
	{
		yield return StartCoroutine(network.replayUpload(replayUrlrootPublic, data, file, folder + "/"));
	}

	public void DownloadReplay(string fileName, string folder, RepCallback callback, object param=null)
	{
		StartCoroutine(_DownloadReplay(fileName, folder, callback, param));
	}

	IEnumerator _DownloadReplay(string fileName, string folder, RepCallback callback, object param)
	{
		yield return StartCoroutine(network.replayDownload(replayUrlroot + folder + "/" + fileName));

		byte[] data = network.GetReplayData();
		// The callback is still called on failure, with null or empty data, so callers must check
		// it.
		if (data == null || data.Length <= 0)
		{
			Debug.LogWarning("Failed to download replay file");
		}
		if (callback != null)
			callback(data, param);
	}

	public void RandomDownloadReplay(string folder, RandRepCallback callback, object param=null)
	{
		StartCoroutine(_RandomDownloadReplay(folder, callback, param));
	}

	IEnumerator _RandomDownloadReplay(string folder, RandRepCallback callback, object param)
	{
		// Requests three random replays from the folder.
		yield return StartCoroutine(randNetwork.randomReplayDownload(randNetwork.randUrl, folder, 3));

		if (callback != null) 
			callback(randNetwork.GetRandomReplays(), param);
	}

}
