using UnityEngine;
using System.Collections;
using DefineBuddy;

/// <summary>
/// Test start-up: optionally logs in first, then always fires the FSM's init event.
/// </summary>
public class TempTestInit : MonoBehaviour {
	public string version = "1.7.0";
	public PlayMakerFSM fsm;
	public string id;
	public bool bLogin;

	// Use this for initialization
	IEnumerator Start () {
		DefineNetwork.m_bPatchMode = false;

		if(bLogin)
		{
			DefineNetwork.m_urlServer = "http://192.168.0.250:19000/";
			PlayerPrefs.SetString("ToyRaceVersions", version);
			// The init event waits until the login request coroutine finishes.
			yield return StartCoroutine(DefineBuddy.DefineNetwork.RequestLoginMessage(id, string.Empty));
		}

		
		fsm.SendEvent("Event_Init");
	}
}
