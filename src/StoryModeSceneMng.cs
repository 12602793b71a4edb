using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives one story stage: loads its entry from the info json, downloads the scene pack, replays
/// and cut scenes in that order, then starts the race.
/// </summary>
public class StoryModeSceneMng : GameScene
{
	public const string INFO_FILE_NAME = "StoryModeInfo";

	/// <summary>
	/// Progress weights: the scene pack counts 1, each cut scene counts 2, and Awake adds 1 more up
	/// front, so a stage with two cut scenes totals 1 + 1 + 4 = 6 before base adds its own.
	/// </summary>
	public const float STORYSCENE_PROGRESS_MOUNT = 1.0f;
	public const float CUTSCENE_PROGRESS_MOUNT = 2.0f;

	/// <summary>
	/// Set before this scene loads; together they build the stage key, e.g. theme 2 scene 5 gives
	/// "Story2_5".
	/// </summary>
	public static int themeIdx = 0;
	public static int sceneIdx = 0;

	//--------------------------------------------------------------------------------------
	public bool testMode = false;
	public bool bonusStage = false;
	//--------------------------------------------------------------------------------------
	public GameObject meTag = null;
	public GameObject pauseButton = null;
	public GameObject coinLabel = null;
	public GameObject boosterGauge = null;
	public GameObject rankingLabel = null;
	public GameObject timeLabel = null;
	public GameObject readyTimer = null;
	public GameObject retireTimer = null;
	public GameObject hideMapCamera = null;
	public GameObject resultWindow = null;
	//--------------------------------------------------------------------------------------
	public CutSceneViewer cutSceneViewer = null;
	public StoryModeAlertLabelObj alertLabelObj = null;
	public StoryModeResultWindow storyResultWnd = null;
	//--------------------------------------------------------------------------------------
	private JsonArrayCollection infoJsonObj = null;
	private JsonObjectCollection sceneObj = null;

	private List<int> lstCutScene = null;
	//--------------------------------------------------------------------------------------
	private bool downloadedReplays = false;
	private List<string> lstSelectedReplay = null;
	//--------------------------------------------------------------------------------------
	private StartGameInfo gameInfo = null;

	public enum UIType
	{
		MeTag,
		PauseButton,
		CoinLabel,
		BoosterGauge,
		RankingLabel,
		TimeLabel,
		ReadyTimer,
		RetireTimer,
		HideMapCamera,
		Minimap
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////

	public static StoryModeSceneMng GetInstance()
	{
		return instance as StoryModeSceneMng;
	}

	protected override void Awake ()
	{
		Debug.Log("StoryModeSceneMng.Awake()");

		base.Awake();

		DefineBuddy.DefineNetwork.m_bPatchMode = false;

		// Reserves the unit that OnDownloadedStoryScene later pays back with
		// STORYSCENE_PROGRESS_MOUNT.
		++totalProgress;
		
		TextAsset infoJson = null;
		// The json is loaded in test mode too, since LoadGame reads the stage entry from it.
		infoJson = PoolManager.Instance.Load(INFO_FILE_NAME) as TextAsset;

		if (infoJson == null)
		{
			Debug.LogError("Failed to load json from PoolManager: "+INFO_FILE_NAME);
			return;
		}
		
		infoJsonObj = BuddyRunJson.Parse(infoJson.text) as JsonArrayCollection;
		if (infoJsonObj == null)
		{
			Debug.LogError("Failed to parse json: "+(infoJson.text != null ? infoJson.text : "null"));
			return;
		}

		JsonObject jo;
		// The return value of Find is ignored; a missing key shows up as a null sceneObj and stops
		// here.
		infoJsonObj.Find("Story"+themeIdx+"_"+sceneIdx, out jo);

		sceneObj = jo as JsonObjectCollection;
		if (sceneObj == null)
		{
			Debug.LogError("Failed to get scene json object.");
			return;
		}
		
		lstCutScene = new List<int>();
		JsonArrayCollection cutSceneObj = sceneObj.GetObject("CUTSCENES") as JsonArrayCollection;
		if (cutSceneObj != null)
		{
			for (int i = 0 ; i < cutSceneObj.GetCount(); ++i)
			{
				// Json numbers arrive as double, so they are cast twice to reach int; a fractional
				// value is truncated.
				int number = (int)(double)cutSceneObj.GetObject(i).GetValue();
				
				// Duplicate cut scene numbers are dropped so each pack is downloaded and counted
				// toward progress only once.
				if (!lstCutScene.Contains(number))
				{
					lstCutScene.Add(number);
				}
			}
		}

		// Must run after the list is deduplicated, since each OnDownloadedCutScene adds the same
		// amount back.
		totalProgress += lstCutScene.Count * CUTSCENE_PROGRESS_MOUNT;
		
		if (testMode)
		{
			LoadGame();
		}
		else
		{
			LoadStoryScene();
		}
	}

	private void LoadGame()
	{
		Debug.Log("StoryModeSceneMng.LoadGame()");

		gameInfo = new StartGameInfo();

		// Always three opponent slots, whatever the replay count.
		gameInfo.otherPlayerUKey = new long[3];

		gameInfo.theme = string.Format ("Theme{0:D3}",themeIdx);
		gameInfo.mapId = DefineBuddy.DefineNetwork.m_mapID;
		gameInfo.mapfile = (string)sceneObj.GetObject("MAPFILENAME").GetValue();
		
		// Bonus stages race with the player's own selected character and parts; story stages use
		// the heroine and parts fixed in the json.
		if (bonusStage)
		{
			gameInfo.heroineData = new PlayerData(DefineBuddy.DefineCharacter.m_selCharacterIndex, DefineBuddy.DefineNetwork.m_userID);

			gameInfo.equipedHeroineParts = new int[3];
			gameInfo.equipedHeroineParts[0] = DefineBuddy.DefineNetwork.m_SelCharacterPart1;
			gameInfo.equipedHeroineParts[1] = DefineBuddy.DefineNetwork.m_SelCharacterPart2;
			gameInfo.equipedHeroineParts[2] = DefineBuddy.DefineNetwork.m_SelCharacterPart3;
		}
		else
		{
			int heroineId = (int)(double)sceneObj.GetObject("HEROINEID").GetValue();
			gameInfo.heroineData = new PlayerData(heroineId, DefineBuddy.DefineNetwork.m_userID);

			JsonArrayCollection heroinePartsObj = sceneObj.GetObject("HEROINEPARTS") as JsonArrayCollection;
			// Parts are set only when exactly three are listed; otherwise equipedHeroineParts is
			// left unset.
			if (heroinePartsObj != null && heroinePartsObj.GetCount() == 3)
			{
				gameInfo.equipedHeroineParts = new int[3];
				gameInfo.equipedHeroineParts[0] =(int)(double)heroinePartsObj.GetObject(0).GetValue();
				gameInfo.equipedHeroineParts[1] =(int)(double)heroinePartsObj.GetObject(1).GetValue();
				gameInfo.equipedHeroineParts[2] =(int)(double)heroinePartsObj.GetObject(2).GetValue();
			}
		}

		StoryModeMng.bonusStage = bonusStage;
		//--------------------------------------------------------------------------------------
		downloadedReplays = false;
		JsonArrayCollection replaysObj = sceneObj.GetObject("ETCREPLAYS") as JsonArrayCollection;
		LoadReplays(replaysObj);
	}

	private void LoadReplays( JsonArrayCollection replayObj )
	{
		Debug.Log("StoryModeSceneMng.LoadReplays(). replayObj: "+(replayObj != null ? replayObj.GetCount().ToString() : "nil")+", bonusStage: "+bonusStage);

		// No replay list, or an empty one outside a bonus stage, goes straight to the game scene
		// with no replay download.
		if (replayObj == null || (replayObj.GetCount() == 0 && !bonusStage))
		{
			LoadGameScene();
		}
		else
		{
			//-----------------------------------------------------------------
			//보너스 스테이지라면 전체 리플레이 개수가 3개보다 많을 때 3개까지 랜덤으로 뽑는다.
			List<string> lstReplay = new List<string>();
			for (int i = 0 ; i < replayObj.GetCount(); ++i)
			{
				lstReplay.Add ((string)replayObj.GetObject(i).GetValue());
			}

			if (bonusStage && lstReplay.Count > 3)
			{
				// Removes random entries until three remain, e.g. five listed replays leave three
				// chosen at random.
				while (lstReplay.Count > 3)
				{
					lstReplay.RemoveAt(Random.Range(0,lstReplay.Count));
				}
				
				lstSelectedReplay = lstReplay;
			}
			else
			{
				lstSelectedReplay = lstReplay;
			}
			//-----------------------------------------------------------------
			//팩 다운로드
			string abName = "Story"+themeIdx+"_"+sceneIdx+"_Replays";
			if (testMode)
			{
				GameObject modeSpecificSceneGO = GameObject.Find( "StoryModeScene" );
				StoryModeScene modeSpecificScene = modeSpecificSceneGO.GetComponent<StoryModeScene> ();
				
				ReplaysSetting( new List<TextAsset>(modeSpecificScene.replays) );

				LoadGameScene();
			}
			else
			{
				if (!TestServerMng.Instance.useServer)
				{
					PoolManager.Instance.DownloadAll( abName, abName, AssetbundleType.Replay, OnDownloadedStoryReplays );
				}
				else
				{
					FileDownloadMng.Instance.DownloadAssetBundle( "Replays/"+abName+".assetbundle", abName, AssetbundleType.Replay, FileDownloadMng.LoadType.Multiple, OnDownloadedStoryReplays );
				}
			}
		}
	}
	
	private void ReplaysSetting( List<TextAsset> lstReplay )
	{
		Debug.Log("StoryModeSceneMng.ReplaysSetting(). lstReplay: "+lstReplay.Count);

		// Sized by loaded assets, not by matches; slots past nidx stay null when a name matches no
		// selection or Import fails.
		gameInfo.recordEventBinaryData = new EventBinaryRecorderData[lstReplay.Count];
		EventBinaryRecorder recorder = new EventBinaryRecorder();
		int nidx = 0;
		for (int i = 0 ; i < lstReplay.Count; ++i)
		{
			for (int j = 0 ; j < lstSelectedReplay.Count; ++j)
			{
				// Names are compared ordinally and case sensitively; the break keeps one asset
				// from filling two slots.
				if (string.Compare(lstReplay[i].name, lstSelectedReplay[j]) == 0)
				{
					byte[] replayData = lstReplay[i].bytes;
					if (recorder.Import(replayData, replayData.Length))
					{
						gameInfo.recordEventBinaryData[nidx++] = recorder.recordData;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Polls every 0.1 s until both managers exist, since their order of creation is not fixed
	/// here.
	/// </summary>
	private IEnumerator WaitForPlayMng()
	{
		while (PlayMng.Instance == null || CharacterSourceMng.Instance == null)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		CharacterSourceMng.Instance.Initiate();
		EffectMng.Instance.Initiate();
		RandomItemMng.Instance.Initiate();
		
		// In test mode the scene object is already in the hierarchy, so it is found and
		// initialised here instead of coming from a download.
		if (StoryModeMng.GetInstance().storyScene == null)
		{
			GameObject storyMode = GameObject.Find( "StoryModeScene" );
			StoryModeScene storyScene = storyMode.GetComponent<StoryModeScene>();
			
			storyScene.Initiate();
			
			StoryModeMng.GetInstance().storyScene = storyScene;
		}
		
		PlayMng.Instance.InitiateGame(gameInfo);
		PlayMng.Instance.ArrangeLane();
		
		// Must follow InitiateGame and ArrangeLane so the race starts with lanes set.
		instance.StartGame();
	}

	private void OnDownloadedStoryReplays( string abName, object param )
	{
		Debug.Log("StoryModeSceneMng.OnDownloadedStoryReplays()");
		
		downloadedReplays = true;
		
		List<TextAsset> lstReplay = new List<TextAsset>();
		for (int i = 0; i < lstSelectedReplay.Count; ++i)
		{							
			// A replay that fails to load is skipped and logged, so fewer opponents may be set up.
			TextAsset replay = PoolManager.Instance.Load( lstSelectedReplay[i] ) as TextAsset;
			if (replay == null)
			{
				Debug.LogError("Failed to load replay asset from PoolManager.");
				continue;
			}
			
			lstReplay.Add ( replay );
		}

		ReplaysSetting(lstReplay);

		LoadGameScene();
	}
	
	public override void LoadGameScene ()
	{
		Debug.Log("StoryModeSceneMng.LoadGameScene()");

		if (testMode)
		{
			cutSceneViewer.Initiate(lstCutScene);

			StartCoroutine(WaitForPlayMng());
		}
		else
		{
			// Game info must be passed before base.LoadGameScene, which starts the scene load.
			PlayMng.Instance.InitiateGame(gameInfo);
			
			base.LoadGameScene();
		
			// Cut scenes download one at a time in list order; OnDownloadedCutScene chains the
			// next index.
			if (lstCutScene.Count != 0)
			{
				LoadCutScene(0);
			}
		}
	}
	
	private void LoadCutScene(int idx)
	{
		// Named by the cut scene number stored at this position in lstCutScene.
		string abName = "CutScene_"+lstCutScene[idx];
		
		if (!TestServerMng.Instance.useServer)
		{
			PoolManager.Instance.Download(abName, abName, AssetbundleType.CutScene, OnDownloadedCutScene, idx);
		}
		else
		{
			FileDownloadMng.Instance.DownloadAssetBundle("CutScenes/"+abName+".assetbundle", abName, AssetbundleType.CutScene, FileDownloadMng.LoadType.Single, OnDownloadedCutScene, idx);
		}
	}
	
	private void OnDownloadedCutScene(string abName, object param)
	{
		curProgress += CUTSCENE_PROGRESS_MOUNT;

		// param carries the index given to LoadCutScene; the viewer is initialised only once the
		// last pack has arrived.
		int nextIdx = (int)param + 1;
		if (nextIdx < lstCutScene.Count)
		{
			LoadCutScene(nextIdx);
		}
		else
		{
			cutSceneViewer.Initiate(lstCutScene);
		}
	}
	
	private void LoadStoryScene()
	{
		Debug.Log("StoryModeSceneMng.LoadStoryScene()");

		string abName = "Story"+themeIdx+"_"+sceneIdx;
		if (!TestServerMng.Instance.useServer)
		{
			PoolManager.Instance.Download(abName, "StoryModeScene", AssetbundleType.StoryModeScene, OnDownloadedStoryScene);
		}
		else
		{
			FileDownloadMng.Instance.DownloadAssetBundle("StoryMode/"+abName+".assetbundle", "StoryModeScene", AssetbundleType.StoryModeScene, FileDownloadMng.LoadType.Single, OnDownloadedStoryScene);
		}
	}
	
	private void OnDownloadedStoryScene(string abName, object param)
	{
		UnityEngine.Object loadedObj = PoolManager.Instance.Load("StoryModeScene");
		if (loadedObj == null)
		{
			Debug.LogError("Failed to download StoryModeScene: "+abName);
			return;
		}
		
		// Naming the instance after the asset drops the "(Clone)" suffix so lookups by name still
		// find it.
		GameObject go = Object.Instantiate( loadedObj ) as GameObject;
		go.name = loadedObj.name;
		
		StoryModeScene script = go.GetComponent<StoryModeScene>();
		
		script.Initiate();
		
		StoryModeMng.GetInstance().storyScene = script;

		// Added only after Initiate, so loading is not shown complete before the scene is usable.
		curProgress += STORYSCENE_PROGRESS_MOUNT;

		LoadGame();
	}

	public override void StartGame()
	{
		base.StartGame ();
	}

	public override void ActiveUI()
	{
		if (bonusStage)
		{
			SetActivationUI(UIType.MeTag, true);
			SetActivationUI(UIType.PauseButton, true);
			SetActivationUI(UIType.CoinLabel, true);
			SetActivationUI(UIType.BoosterGauge, true);
			SetActivationUI(UIType.RankingLabel, true);
			SetActivationUI(UIType.TimeLabel, true);
			SetActivationUI(UIType.ReadyTimer, true);
			SetActivationUI(UIType.RetireTimer, true);
			SetActivationUI(UIType.HideMapCamera, false);
		}
		else
		{
			// Story stages hide only these and the result window; the remaining UI keeps its
			// current state.
			SetActivationUI(UIType.RetireTimer, false);
			SetActivationUI(UIType.Minimap, false);

			resultWindow.SetActive(false);
		}
	}

	public void SetActivationUI(UIType uiType, bool active)
	{
		switch (uiType)
		{
		case UIType.MeTag:		meTag.SetActive(active);		break;
		case UIType.PauseButton:		pauseButton.SetActive(active);		break;
		case UIType.CoinLabel:		coinLabel.SetActive(active);		break;
		case UIType.BoosterGauge:		boosterGauge.SetActive(active);		break;
		case UIType.RankingLabel:		rankingLabel.SetActive(active);		break;
		case UIType.TimeLabel:		timeLabel.SetActive(active);		break;
		case UIType.ReadyTimer:		readyTimer.SetActive(active);		break;
		case UIType.RetireTimer:		retireTimer.SetActive(active);		break;
		case UIType.HideMapCamera:		hideMapCamera.SetActive(active);		break;
		// The minimap is reached through its manager rather than a serialized field.
		case UIType.Minimap:		MinimapMng.Instance.gameObject.SetActive(active);		break;
		}
	}

	public void ShowCutScene(uint cutScene)
	{
		cutSceneViewer.ShowCutScene (cutScene);
	}

	public void HideCutScene()
	{
		cutSceneViewer.HideCutScene ();
	}

	public void OnClickCutScene()
	{
		StoryModeMng.GetInstance().storyScene.SendFsmEvent ("EVT_ClickCutScene");
	}

	public void ShowToggleColorAlertLabel(string text, Color col1, Color col2, float time)
	{
		alertLabelObj.ToggleEffect (text, col1, col2, time);
	}
	
	public void HideAlertLabel()
	{
		alertLabelObj.Hide ();
	}
	
	public void OpenResultWindow(Vector3 pos, int exp, int coin, string mission, bool retry)
	{
		storyResultWnd.Open (pos, exp, coin, mission, retry);
	}

	public void CloseResultWindow()
	{
		storyResultWnd.Close ();
	}

	public void OnClickStoryResultWnd()
	{
		StoryModeMng.GetInstance().storyScene.SendFsmEvent ("EVT_ClickStoryResultWnd");
	}

	protected override void Update ()
	{
		base.Update();
	}
}
