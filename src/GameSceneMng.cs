/*
 * Keeps one persistent object that switches Unity scenes and tears down manager singletons on
 * logout. ChangeScene first tells observers the target state, frees unused assets and runs a
 * garbage collection, can unload the Map pool, and then loads the scene mapped from SCENESTATE.
 * Logout destroys the managers in order and ends with ChangeScene(SCENESTATE.PATCH).
 */
using UnityEngine;
using System;

public class GameSceneMng : SingletonSubjectMonoBehaviour<GameSceneMng, GameSceneMng.Event> {
	public enum Event
	{
		ChangeScene,
	}
	
	/// <summary>
	/// ChangeScene(SCENESTATE.GAME, true) notifies observers with GAME, frees memory, unloads the
	/// Map pool and loads Game. A state with no case still notifies observers and frees memory, but
	/// loads no scene.
	/// </summary>
	public void ChangeScene(SCENESTATE scene, bool destroy=false)
	{	
		
		ResponseToObserver(Event.ChangeScene, scene);
		
		
		Resources.UnloadUnusedAssets();
		GC.Collect();
		
		if (destroy) {PoolManager.Instance.Unload("Map");}
		
		switch(scene)
		{		
			//ログイン画面に戻る設定
			case SCENESTATE.PATCH:
				// Loads the scene at build index 0.
				Application.LoadLevel(0);
				break;
	
			case SCENESTATE.LOBBY:
				Application.LoadLevel("TempSelectScene");
				break;

			case SCENESTATE.GAME:
				Application.LoadLevel ("Game");
				
				break;

			case SCENESTATE.MAIN:
				Application.LoadLevel("MainUI_v2");
				break;
			
			case SCENESTATE.EDIT_SPEED:
				Application.LoadLevel("TempEditSpeedScene");
				break;
				
			case SCENESTATE.GAME_RECORD:
				Application.LoadLevel("RoundRecord");
				break;
				
			case SCENESTATE.STORY_MODE:
				Application.LoadLevel("StoryMode");
				break;
				
			case SCENESTATE.RACE_LOADING:
				Application.LoadLevel("RaceLoading_v2");
				break;
				
			case SCENESTATE.TUTORIAL:
				Application.LoadLevel("TutorialGame");
				break;
		}
		
	}
	
	protected override void Awake() {
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}
	
	public void Logout(bool destroyPlayMap)
	{
		// Instance is also reset to null here, so later null checks see that it is gone.
		if (PrefabsPoolMng.Instance != null) { DestroyImmediate(PrefabsPoolMng.Instance.gameObject); PrefabsPoolMng.Instance = null;}		

		// EndGame(0f) runs on PlayMng before its GameObject is destroyed on the next line.
		if (destroyPlayMap) { PlayMng.Instance.EndGame(0f); PoolManager.Instance.Unload("Map"); }
		if (PlayMng.Instance != null) {DestroyImmediate (PlayMng.Instance.gameObject);}
		PoolManager.Instance.Unload("PlayMng");
		
		DestroyImmediate(CharacterSourceMng.Instance.gameObject);
		PoolManager.Instance.Unload("CharacterSourceMng");

		PoolManager.Instance.Unload("Datas");

		// Every PoolManager.Unload call comes before this line, since the manager object is
		// destroyed here.
		DestroyImmediate(PoolManager.Instance.gameObject);
		// Destroying this object runs FlurryMng.OnDestroy, which disposes the Java handle, while
		// its static startSession flag stays set.
		DestroyImmediate(FlurryMng.Instance.gameObject);
		DestroyImmediate(GoogleAnalyticsMng.Instance.gameObject);
		DestroyImmediate(SNSMng.Instance.gameObject);
		
		if (EveryPlayManager.Instance != null)
		{
			DestroyImmediate(EveryPlayManager.Instance.gameObject);
			EveryPlayManager.Instance = null;
		}

		// The "Map" pool went above, while PoolManager was still there.
		ChangeScene(SCENESTATE.PATCH);
		
		
	}
	
	public void Destroy()
	{
		// Destroys this object, which would otherwise persist across scene loads because of
		// DontDestroyOnLoad.
		DestroyImmediate(this.gameObject);
	}
	
}
