using UnityEngine;

/// <summary>
/// Loads the sound groups and routes play and stop requests, gated by the test flags and the user's
/// sound settings.
/// </summary>
public class SoundMng : SingletonSubjectMonoBehaviour<SoundMng, SoundMng.Event> {
    public enum Event {
    }

	/// <summary>
	/// Must equal the number of sound groups loaded in DownloadSounds, or initiated is set too
	/// early or never set.
	/// </summary>
	public const int SOUND_NUM = 6;
	public const string BGMNAME = "bgm";
	public const string FILENAME = "SoundMng";

	public const string SOUNDNAME_EFFECT = "Effect";
	public const string SOUNDNAME_CHARACTER = "Character";
	public const string SOUNDNAME_ITEM = "Item";
	public const string SOUNDNAME_GAMEPLAY = "GamePlay";
	public const string SOUNDNAME_ENV = "Environment";
	public const string SOUNDNAME_ROCKET = "Rocket";

	public enum GamePlaySound {
		Ready = 0,
		Countdown,
		Go,
		MinimapAlertMissile,
		MinimapHit,
		AlertRetire,
		RetireCountdown,
		Retired,
		FinishGoalIn,
	}

	public MultiSoundsComponent bgmSound;
	public MultiSoundsComponent effectSound;
	public MultiSoundsComponent characterSound;
	public MultiSoundsComponent itemSound;
	public MultiSoundsComponent gamePlaySound;
	public MultiSoundsComponent envSound;
	public MultiSoundsComponent rocketSound;

	public int selectBgm;

	public float otherPlayerItemVolumeRate = 0.5f;

	public bool testBgmOn = true;
	public bool testSoundOn = true;

	private int downloadCnt = 0;
	private bool playingBgm = false;
	private int playingBgmIdx = -1;

	public bool initiated {
		get;
		protected set;
	}

	public bool bgmEnabled {
		get;
		set;
	}

	/// <summary>
	/// Starts six loads, each finishing in OnDownloadSound. initiated becomes true only after all
	/// six have arrived.
	/// </summary>
	public void DownloadSounds() {
		if (SingletonSubjectMonoBehaviour<TestServerMng, TestServerMng.Event>.Instance.useServer) {
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Sounds/Effect.assetbundle", 
			                                                                     SOUNDNAME_EFFECT, AssetbundleType.Sound,
			                                                                     FileDownloadMng.LoadType.Multiple, OnDownloadSound, effectSound, 3);
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Sounds/Character.assetbundle", 
			                                                                     SOUNDNAME_CHARACTER, AssetbundleType.Sound,
			                                                                     FileDownloadMng.LoadType.Multiple, OnDownloadSound, characterSound, 3);
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Sounds/Item.assetbundle", 
			                                                                     SOUNDNAME_ITEM, AssetbundleType.Sound,
			                                                                     FileDownloadMng.LoadType.Multiple, OnDownloadSound, itemSound, 3);
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Sounds/GamePlay.assetbundle", 
			                                                                     SOUNDNAME_GAMEPLAY, AssetbundleType.Sound,
			                                                                     FileDownloadMng.LoadType.Multiple, OnDownloadSound, gamePlaySound, 3);
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Sounds/Environment.assetbundle", 
			                                                                     SOUNDNAME_ENV, AssetbundleType.Sound,
			                                                                     FileDownloadMng.LoadType.Multiple, OnDownloadSound, envSound, 3);
			SingletonMonoBehaviour<FileDownloadMng>.Instance.DownloadAssetBundle("Sounds/Rocket.assetbundle", 
			                                                                     SOUNDNAME_ROCKET, AssetbundleType.Sound,
			                                                                     FileDownloadMng.LoadType.Multiple, OnDownloadSound, rocketSound, 3);
		}
		else {
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(SOUNDNAME_EFFECT, SOUNDNAME_EFFECT, AssetbundleType.Sound, OnDownloadSound, effectSound);
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(SOUNDNAME_CHARACTER, SOUNDNAME_CHARACTER, AssetbundleType.Sound, OnDownloadSound, characterSound);
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(SOUNDNAME_ITEM, SOUNDNAME_ITEM, AssetbundleType.Sound, OnDownloadSound, itemSound);
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(SOUNDNAME_GAMEPLAY, SOUNDNAME_GAMEPLAY, AssetbundleType.Sound, OnDownloadSound, gamePlaySound);
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(SOUNDNAME_ENV, SOUNDNAME_ENV, AssetbundleType.Sound, OnDownloadSound, envSound);
			SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(SOUNDNAME_ROCKET, SOUNDNAME_ROCKET, AssetbundleType.Sound, OnDownloadSound, rocketSound);
		}
	}

	public void UnloadSounds() {
		SingletonMonoBehaviour<PoolManager>.Instance.UnloadFile(SOUNDNAME_EFFECT);
		SingletonMonoBehaviour<PoolManager>.Instance.UnloadFile(SOUNDNAME_CHARACTER);
		SingletonMonoBehaviour<PoolManager>.Instance.UnloadFile(SOUNDNAME_ITEM);
		SingletonMonoBehaviour<PoolManager>.Instance.UnloadFile(SOUNDNAME_GAMEPLAY);
		SingletonMonoBehaviour<PoolManager>.Instance.UnloadFile(SOUNDNAME_ENV);
		SingletonMonoBehaviour<PoolManager>.Instance.UnloadFile(SOUNDNAME_ROCKET);
	}

	/// <summary>
	/// Fills every clip slot of the group from the pool by clip name. The counter is locked in case
	/// callbacks arrive together.
	/// </summary>
	private void OnDownloadSound(string abName, object param) {
		MultiSoundsComponent sound = param as MultiSoundsComponent;
		for (int i = 0; i < sound.m_clip.m_audios.Length; i++) {
			sound.m_clip.m_audios[i].audioClip = SingletonMonoBehaviour<PoolManager>.Instance.Load(sound.m_clip.m_audios[i].clipName) as AudioClip;
		}

		lock (this) {
			this.downloadCnt++;
			if (this.downloadCnt >= SOUND_NUM) {
				this.initiated = true;
			}
		}
	}

	/// <summary>
	/// The item sound's 3D distance is half the camera view width, so item sounds fade out near the
	/// edge of the view. For example, a width of 20 gives 10.
	/// </summary>
	public void Initiate() {
		DefineUtils.ToyRaceUtil.InitBgmPlay();
		DefineUtils.ToyRaceUtil.InitEffectSound();

		float viewWidth = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCameraViewWidth;
		// item beep sound setting
		this.itemSound.Set3DSoundDistance(viewWidth / 2.0f);
		
		// rocket beep sound setting
		this.rocketSound.InitiateFadeout();
	}

	public void BgmSetting() {
		// Exactly one BGM clip slot is expected, and the bgm asset is loaded into it.
		if (this.bgmSound == null || this.bgmSound.m_clip == null || this.bgmSound.m_clip.m_audios == null || this.bgmSound.m_clip.m_audios.Length != 1) {
			Debug.LogError("Invalid bgm clip");
			return;
		}
		this.bgmSound.m_clip.m_audios[0].audioClip = SingletonMonoBehaviour<PoolManager>.Instance.Load(BGMNAME) as AudioClip;

		// using other music -> don't play bgm
		this.bgmEnabled = !DeviceAgent.IsOtherMusicPlaying();
	}

	/// <summary>
	/// The index is remembered even when playback is blocked, so OnApplicationPause can start it
	/// later.
	/// </summary>
	public void PlayBgm(int idx) {
		this.playingBgmIdx = idx;
		if (this.testBgmOn && this.bgmEnabled && DefineUtils.ToyRaceUtil.m_bBgmPlay) {
			this.PlaySound(this.bgmSound, idx);
			this.playingBgm = true;
		}
	}

	/// <summary>
	/// The index is kept, which lets a resume restart the same track.
	/// </summary>
	public void StopBgm(int idx) {
		if (this.testBgmOn && this.playingBgm) {
			StopSound(bgmSound, idx);
			this.playingBgm = false;
		}
	}

	//---Effect Sound---
	public void PlayEffectSound(int idx) {
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.PlaySound(effectSound, idx);
		}
	}

	public void PlayEffectSound(int idx, Transform owner, float volumeRate) {
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.PlaySound(effectSound, idx, owner, volumeRate);
		}
	}

	public void PlayEffectSound(int idx, Vector3 position, float volumeRate) {
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.PlaySound(effectSound, idx, position, volumeRate);
		}
	}

	public void StopEffectSound(int idx) {
		if (this.testSoundOn) {
			this.StopSound(effectSound, idx);
		}
	}

	//---Character Sound---
	public void PlayCharacterSound(int idx) {
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.PlaySound(characterSound, idx);
		}
	}

	public void StopCharacterSound(int idx) {
		if (this.testSoundOn) {
			this.StopSound(characterSound, idx);
		}
	}
	//---Item Sound---
	public void PlayItemSound(int idx, float volumeRate) {
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.PlaySound(itemSound, idx, volumeRate);
		}
	}

	public void PlayItemSound(int idx, Transform owner, float volumeRate) {
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.PlaySound(itemSound, idx, owner, volumeRate);
		}
	}

	//---GamePlay SOUND
	public void PlayGameSound(GamePlaySound sound) {
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.PlaySound(gamePlaySound, (int)sound);
		}
	}

	public void StopGameSound(GamePlaySound sound) {
		if (this.testSoundOn) {
			this.StopSound(gamePlaySound, (int)sound);
		}
	}

	//---environment SOUND
	public void PlayEnvSound(int idx, float volumeRate) {
		// Environment sounds use fixed playback, and their volume is changed later through
		// SetEnvVolume.
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.PlayFixedSound(envSound, idx, volumeRate);
		}
	}

	public void SetEnvVolume(int idx, float volumeRate) {
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay) {
			this.envSound.SetFixedVolume(idx, volumeRate);
		}
	}

	public void StopEnvSound(int idx) {
		if (this.testSoundOn) {
			this.StopFixedSound(envSound, idx);
		}
	}
	
	//---SUPER ROCKET BEEP SOUND---
	public void PlayRocketSound(int idx) {
		// Rocket sounds play with a fade check and stop with a fade-out, prepared in Initiate.
		if (this.testSoundOn && DefineUtils.ToyRaceUtil.m_bEfSoundPlay)
		{
			this.PlaySoundCheckFade(rocketSound, idx);
		}
	}

	public void StopRocketSound(int idx) {
		if (this.testSoundOn)
		{
			this.FadeoutSound(rocketSound, idx);
		}
	}

	//---Local functions---
	private void PlaySound(MultiSoundsComponent sound, int idx) {
		sound.Play(idx);
	}

	private void PlaySound(MultiSoundsComponent sound, int idx, float volumeRate) {
		sound.Play(idx, volumeRate);
	}

	private void PlaySound(MultiSoundsComponent sound, int idx, Transform owner, float volumeRate) {
		sound.Play(idx, owner, volumeRate);
	}

	private void PlaySound(MultiSoundsComponent sound, int idx, Vector3 position, float volumeRate) {
		sound.Play(idx, position, volumeRate);
	}

	private void StopSound(MultiSoundsComponent sound, int idx) {
		sound.StopClip(idx);
	}

	private void PlayFixedSound(MultiSoundsComponent sound, int idx, float volumeRate) {
		sound.FixedPlay(idx, volumeRate);
	}

	private void StopFixedSound(MultiSoundsComponent sound, int idx) {
		sound.FixedStop(idx);
	}

	private void PlaySoundCheckFade(MultiSoundsComponent sound, int idx) {		// for fade effect
		sound.PlaySoundCheckFade(idx);						// for fade effect
	}

	private void FadeoutSound(MultiSoundsComponent sound, int idx) {
		sound.FadeoutSound(idx);
	}

	/// <summary>
	/// On resume, checks again for other music. BGM stops if other music has started, and restarts
	/// if it has ended and a track was requested before.
	/// </summary>
	private void OnApplicationPause(bool pause) {
		if (!pause) {
			this.bgmEnabled = !DeviceAgent.IsOtherMusicPlaying();
			if (!this.bgmEnabled && this.playingBgm) {
				this.StopBgm(this.playingBgmIdx);
			}
			else if (this.bgmEnabled && !this.playingBgm && this.playingBgmIdx >= 0) {
				this.PlayBgm(this.playingBgmIdx);
			}
		}
	}
}
