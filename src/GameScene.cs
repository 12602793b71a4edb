using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives scene loading: progress advances by fixed weights as each asset chain completes, then
/// fades the screen and starts play.
/// </summary>
public class GameScene : ObserverComponent
{
	[System.Serializable]
	public class PrecalcDynFontSize
	{
		public int size;
		public FontStyle fontStyle;
	}
	protected enum Fade
	{
		None,
		Fadein,
		Fadeout
	}

	public static GameScene instance;

	public Camera cameraUI;
	public UISprite fadeoutSprite;
	public GameObject[] arActiveObject;
	public GameObject[] arDeactiveObject;
	public UITexture everyPlayPreviewTexture;

	protected float delayTime 	= 0.2f;

	/// <summary>
	/// Progress weights, not percentages; their sum in Awake is the total that WaitForLoadGame
	/// waits for.
	/// </summary>
	public static float THEME_PROGRESS_MOUNT 		= 10.0f;
	public static float MAP_PROGRESS_MOUNT			= 5.0f;
	public static float ITEM_PROGRESS_MOUNT			= 2.0f;
	public static float EFFECT_PROGRESS_MOUNT		= 2.0f;
	public static float MINIMAP_PROGRESS_MOUNT		= 1.0f;
	public static float SOUNDMNG_PROGRESS_MOUNT		= 1.0f;
	public static float SOUND_EFFECT_PROGRESS_MOUNT	= 2.0f;
	public static float SOUND_CHAR_PROGRESS_MOUNT	= 2.0f;
	public static float SOUND_ITEM_PROGRESS_MOUNT	= 1.0f;
	public static float SOUND_GAME_PROGRESS_MOUNT	= 2.0f;
	public static float SOUND_ENV_PROGRESS_MOUNT	= 1.0f;
	public static float CHAR_IMG_PROGRESS_MOUNT		= 2.0f;
	public static float DELAY_PROGRESS_MOUNT		= 0.01f;

	public float totalProgress { get; protected set; }

	protected float _curProgress = 0.0f;

	/// <summary>
	/// The lock guards assignment only; "+=" reads and writes in two steps, so concurrent adds
	/// could still lose an update.
	/// </summary>
	public virtual float curProgress { get { return _curProgress; } set { lock(this) { _curProgress = value; } } }


	protected float fadeoutTime = 0.0f;
	protected float curFadeoutTime = 0.0f;

	protected Fade fade = Fade.None;


	protected virtual void Awake ()
	{
		// Base total is 30.01; character images are added later in LoadCharacterImages once the
		// roster is known. The SoundMng weight covers all six sound weights even though one
		// callback adds them.
		totalProgress = THEME_PROGRESS_MOUNT + MAP_PROGRESS_MOUNT + ITEM_PROGRESS_MOUNT + EFFECT_PROGRESS_MOUNT + MINIMAP_PROGRESS_MOUNT + SOUNDMNG_PROGRESS_MOUNT + SOUND_EFFECT_PROGRESS_MOUNT + SOUND_CHAR_PROGRESS_MOUNT + SOUND_ITEM_PROGRESS_MOUNT + SOUND_GAME_PROGRESS_MOUNT + SOUND_ENV_PROGRESS_MOUNT + DELAY_PROGRESS_MOUNT;
		curProgress = 0.0f;

		instance = this;
	}

	/// <summary>
	/// Load order is a chain: theme, then map via OnDownloadedTheme, then the four managers via
	/// OnDownloadedMap. Character images load in parallel.
	/// </summary>
	public virtual void LoadGameScene()
	{
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.LoadTheme();

		StartCoroutine(LoadCharacterImages());

		StartCoroutine(WaitForLoadGame());
	}

	/// <summary>
	/// The four downloads may complete in any order; each callback adds its own weight, so progress
	/// only reaches the total when all succeed.
	/// </summary>
	protected virtual void LoadGameManagers()
	{
		if(SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer == false)
		{
			SingletonMonoBehaviour<PoolManager>.Instance.Download("EffectMng",	"EffectMng",	AssetbundleType.DataPrefab, OnDownloadedEffectMng);
			SingletonMonoBehaviour<PoolManager>.Instance.Download("RandomItemMng",	"RandomItemMng",AssetbundleType.DataPrefab, OnDownloadedRandomItemMng);
			SingletonMonoBehaviour<PoolManager>.Instance.Download("MinimapMng",		"MinimapMng",	AssetbundleType.DataPrefab, OnDownloadedMinimapMng);
			SingletonMonoBehaviour<PoolManager>.Instance.Download("SoundMng",		"SoundMng",		AssetbundleType.DataPrefab, OnDownloadedSoundMng);
		}
		else
		{
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Datas/EffectMng.assetbundle",		"EffectMng",		AssetbundleType.DataPrefab, FileDownloadMng.LoadType.Single, OnDownloadedEffectMng);
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Datas/RandomItemMng.assetbundle",	"RandomItemMng",	AssetbundleType.DataPrefab, FileDownloadMng.LoadType.Single, OnDownloadedRandomItemMng);
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Datas/MinimapMng.assetbundle",	"MinimapMng",		AssetbundleType.DataPrefab, FileDownloadMng.LoadType.Single, OnDownloadedMinimapMng);
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Datas/SoundMng.assetbundle",		"SoundMng",			AssetbundleType.DataPrefab, FileDownloadMng.LoadType.Single, OnDownloadedSoundMng);
		}

		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.InitiateRecorder();
	}

	private void OnDownloadedEffectMng(string abName, object param)
	{
		Object obj	= SingletonMonoBehaviour<PoolManager>.Instance.Load("EffectMng");

		// On failure the weight is never added, so WaitForLoadGame keeps waiting.
		if(obj == null)
		{
			Debug.LogError("Failed to download EffectMng");

			return;
		}

		GameObject go	= Instantiate(obj) as GameObject;
		go.name			= obj.name;

		SingletonMonoBehaviour<EffectMng>.Instance.Initiate();

		curProgress		+= EFFECT_PROGRESS_MOUNT;
	}

	private void OnDownloadedRandomItemMng(string abName, object param)
	{
		Object obj	= SingletonMonoBehaviour<PoolManager>.Instance.Load("RandomItemMng");

		if(obj == null)
		{
			Debug.LogError("Failed to download RandomItemMng");

			return;
		}

		GameObject go	= Instantiate(obj) as GameObject;
		go.name			= obj.name;

		SingletonSubjectMonoBehaviour<RandomItemMng, RandomItemMng.Event>.Instance.Initiate();

		curProgress		+= ITEM_PROGRESS_MOUNT;
	}

	private void OnDownloadedMinimapMng(string abName, object param)
	{
		Object obj	= SingletonMonoBehaviour<PoolManager>.Instance.Load("MinimapMng");

		if(obj == null)
		{
			Debug.LogError("Failed to download MinimapMng");

			return;
		}

		GameObject go	= Instantiate(obj) as GameObject;
		go.name			= obj.name;

		curProgress		+= MINIMAP_PROGRESS_MOUNT;
	}

	private void OnDownloadedSoundMng(string abName, object param)
	{
		Object obj	= SingletonMonoBehaviour<PoolManager>.Instance.Load("SoundMng");

		if(obj == null)
		{
			Debug.LogError("Failed to download SoundMng");

			return;
		}

		GameObject go	= Instantiate(obj) as GameObject;
		go.name			= obj.name;

		SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.DownloadSounds();

		curProgress		+= SOUNDMNG_PROGRESS_MOUNT;
		curProgress		+= SOUND_EFFECT_PROGRESS_MOUNT;
		curProgress		+= SOUND_CHAR_PROGRESS_MOUNT;
		curProgress		+= SOUND_ITEM_PROGRESS_MOUNT;
		curProgress		+= SOUND_GAME_PROGRESS_MOUNT;
		curProgress		+= SOUND_ENV_PROGRESS_MOUNT;
	}

	/// <summary>
	/// Distinct character ids, kept until OnReleasedGame so the same images can be unloaded.
	/// </summary>
	List<int> lstCharacterId = new List<int>();

	IEnumerator LoadCharacterImages()
	{
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.players != null)
		{
			// Duplicate characters across players are collected once so their images are fetched
			// and counted once.
			for(int i=0; i<SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.players.Length; ++i)
			{
				if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.players[i] != null &&
				   lstCharacterId.Contains(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.players[i].source.characterId) == false)
				{
					lstCharacterId.Add(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.players[i].source.characterId);
				}
				
			}
		}

		int charNum = lstCharacterId.Count;

		int charImgNum = 0;

		for (int i = 0; i < charNum; ++i)
		{
			CharacterParts partsData				= SingletonMonoBehaviour<CharacterSourceMng>.Instance.partsDatas[lstCharacterId[i]];
			if (partsData.arImageAssetbundle != null)
			{
				charImgNum += partsData.arImageAssetbundle.Length;
			}
		}

		// Added before any image completes, so curProgress cannot catch up to the total early.
		// Example: 2 characters with 3 bundles each add 12.
		totalProgress += charImgNum * CHAR_IMG_PROGRESS_MOUNT;

		for (int i = 0; i < charNum; ++i)
		{
			CharacterParts partsData				= SingletonMonoBehaviour<CharacterSourceMng>.Instance.partsDatas[lstCharacterId[i]];

			int imgNum				= partsData.arImageAssetbundle != null ? partsData.arImageAssetbundle.Length : 0;
			for(int j=0; j<imgNum; ++j)
			{
				// Images are fetched one at a time; the flag is cleared by
				// OnDownloadedCharacterImage, which may run synchronously from the cache branch.
				while(downloadingCharImg == true)
				{
					yield return new WaitForSeconds(0.05f);
				}
				downloadingCharImg	= true;

				if(SingletonMonoBehaviour<PoolManager>.Instance.ContainFile(partsData.arImageAssetbundle[j]))
				{
					OnDownloadedCharacterImage(partsData.arImageAssetbundle[j], null);
				}
				else
				{
					SingletonMonoBehaviour<CharacterSourceMng>.Instance.DownloadCharacterImage(lstCharacterId[i], j, OnDownloadedCharacterImage);
				}
			}
		}

		// Waits for the last image before equipping parts.
		while(downloadingCharImg == true)
		{
			yield return new WaitForSeconds(0.05f);
		}

		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.EqiupCharacterParts();
	}

	bool downloadingCharImg = false;
	private void OnDownloadedCharacterImage(string abName, object param)
	{
		// A failed download still reaches here only if the callback is called; otherwise the loop
		// above waits forever.
		downloadingCharImg	= false;

		curProgress	+= CHAR_IMG_PROGRESS_MOUNT;
	}


	#region observer

	protected override void RegistToObserver()
	{
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnDownloadedTheme, PlayMng.Event.LoadedTheme);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnDownloadedMap, PlayMng.Event.LoadedMap);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnStartReady, PlayMng.Event.StartReady);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnEndGame, PlayMng.Event.EndGame);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnReleasedGame, PlayMng.Event.ReleasedGame);
	}

	protected override void DeregistFromObserver()
	{
		if(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null)
		{
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.LoadedTheme);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.LoadedMap);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.StartReady);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.EndGame);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.ReleasedGame);
		}
	}

	void OnDownloadedTheme(object result)
	{
		curProgress += THEME_PROGRESS_MOUNT;

		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.LoadMap();
	}

	void OnDownloadedMap(object result)
	{
		curProgress += MAP_PROGRESS_MOUNT;

		LoadGameManagers();
	}


	/// <summary>
	/// Fade in starts fully black at alpha 1; fade out starts clear at 0. Nothing happens without a
	/// sprite.
	/// </summary>
	public void FadeScene(bool fadeIn, float time)
	{
		if(fadeoutSprite != null)
		{
			fade = fadeIn ? Fade.Fadein : Fade.Fadeout;

			curFadeoutTime	= 0.0f;
			fadeoutTime		= time;

			fadeoutSprite.alpha	= fadeIn ? 1.0f : 0.0f;
			fadeoutSprite.gameObject.SetActive(true);
		}
	}

	protected virtual void OnStartReady(object result)
	{
		FadeScene(true, 1.0f);
	}
	
	protected virtual void OnEndGame(object result)
	{
		// The EndGame payload must be a boxed float; any other type throws on the cast.
		FadeScene(false, (float)result);
	}

	protected virtual void OnReleasedGame(object result)
	{
		// Asset bundle files are unloaded before the pooled objects, with sounds released in
		// between.
		SingletonMonoBehaviour<PoolManager>	.Instance.UnloadFile("EffectMng"	);
		SingletonMonoBehaviour<PoolManager>	.Instance.UnloadFile("RandomItemMng");
		SingletonMonoBehaviour<PoolManager>	.Instance.UnloadFile("MinimapMng"	);
		SingletonMonoBehaviour<PoolManager>	.Instance.UnloadFile("SoundMng"		);
		
		SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.UnloadSounds();
		
		SingletonMonoBehaviour<PoolManager>	.Instance.Unload("EffectMng"	);
		SingletonMonoBehaviour<PoolManager>	.Instance.Unload("RandomItemMng");
		SingletonMonoBehaviour<PoolManager>	.Instance.Unload("MinimapMng"	);
		SingletonMonoBehaviour<PoolManager>	.Instance.Unload("SoundMng"		);

		if(lstCharacterId != null && lstCharacterId.Count > 0)
		{
			int		charNum			= lstCharacterId.Count;
			for(int i = 0; i < charNum; i ++)
			{
				CharacterParts partsData				= SingletonMonoBehaviour<CharacterSourceMng>.Instance.partsDatas[lstCharacterId[i]];
				int imgNum				= partsData.arImageAssetbundle != null ? partsData.arImageAssetbundle.Length : 0;
				for(int j=0; j<imgNum; ++j)
				{
					// Images not in the pool are only logged; the rest are released per index.
					if(SingletonMonoBehaviour<PoolManager>.Instance.ContainFile(partsData.arImageAssetbundle[j]) == false)
					{
						Debug.LogError("Failed to unload character image file: " + partsData.arImageAssetbundle[j]);
					}
					else
					{
						SingletonMonoBehaviour<CharacterSourceMng>.Instance.UnloadCharacterImage(lstCharacterId[i], j);
					}
				}
			}
			
			lstCharacterId.Clear();
		}
	}

	IEnumerator WaitForLoadGame()
	{
		// Waits until everything except the delay weight is within 0.1 of done, allowing float
		// rounding in the summed weights.
		while (totalProgress - DELAY_PROGRESS_MOUNT - curProgress > 0.1f)
		{
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(delayTime);

		// Adds 0.02, pushing curProgress past totalProgress so a strict comparison against the
		// total succeeds.
		curProgress		+= DELAY_PROGRESS_MOUNT + 0.01f;
	}

	#endregion

	public virtual void StartGame()
	{
		SingletonMonoBehaviour<SNSMng>.Instance	.ReleaseAllProfilePictures();

		if(cameraUI != null)
		{
			// Despite the comparison, this is true for any aspect at or below 4:3, i.e. taller
			// screens.
			if(float.Epsilon >= (float)Screen.width / (float)Screen.height - (4.0f / 3.0f))
			{
				// Example at 768x1024: height = 1024/512 = 2, ratio 0.5, y 0.25, giving a centred
				// band of half the screen height.
				float height		= (float)Screen.height / ((float)Screen.width * 2.0f / 3.0f);

				float ratio			= 1.0f / height;
				float y				= (1.0f - ratio) / 2.0f;

				cameraUI.rect		= new Rect(0, y, 1, ratio);
				
			}
		}

		SingletonMonoBehaviour<MinimapMng>.Instance.Initiate();

		SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.BgmSetting();

		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.StartGame();

		SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.PlayBgm(SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event>.Instance.selectBgm);

		ActiveUI();
	}

	public virtual void ActiveUI()
	{
		if(arActiveObject != null)
		{
			for(int i=0; i<arActiveObject.Length; ++i)
			{
				// Null entries in the arrays throw; every slot must be assigned.
				arActiveObject[i].SetActive(true);
			}
		}

		if(arDeactiveObject != null)
		{
			for(int i=0; i<arDeactiveObject.Length; ++i)
			{
				arDeactiveObject[i].SetActive(false);
			}
		}
	}

	protected virtual void Update()
	{
		switch (fade)
		{
			case Fade.Fadein:
				curFadeoutTime	+= Time.deltaTime;

				// The time is clamped so alpha lands exactly on 0 or 1. A fade time of 0 divides 0
				// by 0 and gives NaN alpha.
				if(curFadeoutTime >= fadeoutTime)
				{
					curFadeoutTime	= fadeoutTime;

					fade			= Fade.None;

					// Only fade in hides the sprite; after fade out it stays opaque to cover the
					// screen.
					fadeoutSprite.gameObject.SetActive(false);
				}
				
				fadeoutSprite.alpha	= 1.0f - (curFadeoutTime / fadeoutTime);
				break;
			case Fade.Fadeout:
				curFadeoutTime	+= Time.deltaTime;

				if(curFadeoutTime >= fadeoutTime)
				{
					curFadeoutTime	= fadeoutTime;
					
					fade			= Fade.None;
				}
				
				fadeoutSprite.alpha	= curFadeoutTime / fadeoutTime;
				break;
		}
	}
}
