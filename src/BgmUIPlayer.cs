/*
 * Keeps a single UI background-music object alive across scene loads. On its first Start it plays
 * or stops the UI music according to ToyRaceUtil.m_bBgmPlay, read after InitBgmPlay, and it
 * forwards application pause to ToyRaceUtil.
 */
using UnityEngine;

using DefineBuddy;
using DefineUtils;

public class BgmUIPlayer : MonoBehaviour 
{
	public static BgmUIPlayer Instance = null;
	
	public MultiSoundsComponent multiSound;
	
	void Start ()
	{
		if(Instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		
		if(Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			
			ToyRaceUtil.InitBgmPlay();
			
			if(ToyRaceUtil.m_bBgmPlay)
				ToyRaceUtil.UIBgmPlay();
			else
				ToyRaceUtil.UIBgmStop();
		}
	}
	
	void Update()
	{
		// Clearing Instance before destroying lets the next BgmUIPlayer that starts become the
		// kept one, instead of being destroyed as a duplicate.
		if(Application.loadedLevelName == "Game" || Application.loadedLevelName == "TutorialGame")
    	{
    		Instance = null;
    		DestroyImmediate(gameObject);
    	}
	}
	
	void OnApplicationPause(bool pause) 
	{
		ToyRaceUtil.OnApplicationPause(pause);
	}
}
