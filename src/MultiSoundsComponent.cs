using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fixed pool of AudioSources; each Play picks the first free source, and when all are busy the
/// request is dropped.
/// </summary>
public class MultiSoundsComponent : MonoBehaviour {
	
	public AudioSource[] m_sounds = null;
	public AudioControlComponent m_clip = null;
	
	Dictionary<string, AudioClip> m_dicClips;
	
	public struct QueueSound {
		public int sndNum;
	};
	
	Queue<QueueSound> m_queueSound = null;
	
	/////////////////////////////////////////////////////
	
	Transform[] arSoundTrs;
	bool[] changedParent;
	Transform originParent;
	
	void Awake() {
		originParent = transform;
		
		if (m_sounds != null && m_sounds.Length > 0) {
			arSoundTrs = new Transform[m_sounds.Length];
			changedParent = new bool[m_sounds.Length];
			
			for (int i = 0; i < m_sounds.Length; i++) {
				arSoundTrs[i] = m_sounds[i].transform;
				changedParent[i] = false;
			}
		}
	}
	
	// Use this for initialization
	void Start() {
		// Keyed by clip name; a second clip with the same name is ignored, so Play(string) only
		// reaches the first one.
		m_dicClips = new Dictionary<string, AudioClip>();
		for (int i = 0; i < m_clip.m_audios.Length; i++) {
			AudioClip clip = m_clip.m_audios[i].audioClip;
			if (clip != null) {
				if (m_dicClips.ContainsKey(clip.name) == false) {
					m_dicClips.Add(clip.name, clip);
				}
			}
		}
		
		m_queueSound = new Queue<QueueSound>();
	}
	
	int fadeoutNum = 0;
	bool[] fadeout;
	/// <summary>
	/// Must run before Update, PlaySoundCheckFade or FadeoutSound, which index this array without a
	/// null check.
	/// </summary>
	public void InitiateFadeout() {
		fadeout = new bool[m_sounds.Length];
	}
	
	// Update is called once per frame
	void Update() {
		// Queued requests are played here, at most once per distinct number per frame, because
		// SetSoundQueue rejects duplicates.
		while (m_queueSound.Count > 0) {
			QueueSound sound = m_queueSound.Dequeue();
			Play(sound.sndNum);
		}
		
		if (0 < fadeoutNum) {
			for (int i = 0; i < fadeout.Length; i++) {
				if (fadeout[i]) {
					// Drops volume by 2 per second, so a source at volume 1 goes silent in about
					// 0.5 s.
					float volume = m_sounds[i].volume - (Time.deltaTime * 2.0f);
					volume = Mathf.Max(0, volume);
					
					m_sounds[i].volume = volume;
					
					// The count is lowered only when a fade reaches zero, so Update stops scanning
					// once every fade has finished.
					if (volume < float.Epsilon) {
						m_sounds[i].Stop();
						fadeout[i] = false;
						fadeoutNum--;
					}
				}
			}
		}
	}
	
	void OnDestroy() {
		if (m_dicClips != null) {
			m_dicClips.Clear();
			m_dicClips = null;
		}
		
		if (m_queueSound != null) {
			m_queueSound.Clear();
			m_queueSound = null;
		}
		
		m_sounds = null;
		m_clip = null;
		originParent = null;
		
		if (arSoundTrs != null) {
			for (int i = 0; i < arSoundTrs.Length; i++) {
				arSoundTrs[i] = null;
			}
			arSoundTrs = null;
		}
	}
	
	public void SetSoundQueue(int sndNum) {
		QueueSound sound = new QueueSound();
		sound.sndNum = sndNum;
		
		// Struct equality compares sndNum, so a number already waiting in the queue is not added
		// again.
		if (m_queueSound.Contains(sound) == false) {
			m_queueSound.Enqueue(sound);
		}
	}
	
	public float PlayTime(int sndNum) {
		return m_sounds[sndNum].time;
	}
	
	public float PlayLength(int sndNum) {
		return m_sounds[sndNum].clip.length;
	}
		
	public bool isPlaying(int sndNum) {
		return m_sounds[sndNum].isPlaying;
	}
	
	public void Play(string name, bool bLoop = false) {
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			
			if (sound.isPlaying == false) {
				sound.clip = m_dicClips[name];
				sound.loop = bLoop;
				sound.Play();
				break;
			}
		}
	}
	
	public void Play(int clipNum) {
		AudioControlComponent.AudioClipInfo info = m_clip.m_audios[clipNum];
		
		// With a zero interval there is no throttling; otherwise a repeat inside intervalTime
		// seconds (on fixedTime) is skipped, and the timestamp moves only when playback is
		// accepted.
		if (info.intervalTime > float.Epsilon) {
			if (Time.fixedTime - info.prevPlayedTime < info.intervalTime) {
				return;
			}
			info.prevPlayedTime = Time.fixedTime;
		}
		
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			if (sound.gameObject.activeSelf == false) {
				sound.gameObject.SetActive(true);
			}
			if (sound.clip == null || sound.isPlaying == false) {
				// A source left attached to an owner by the follow overload is moved back under
				// this object before it is reused.
				if (changedParent[i]) {
					arSoundTrs[i].parent = originParent;
					changedParent[i] = false;
				}
				
				sound.clip = info.audioClip;
				sound.loop = info.loop;
				sound.volume = info.volume;
				sound.Play();
				break;
			}
		}
	}
	
	public void Play(int clipNum, float volumeRate) {
		AudioControlComponent.AudioClipInfo info = m_clip.m_audios[clipNum];
		
		if (info.intervalTime > float.Epsilon) {
			if (Time.fixedTime - info.prevPlayedTime < info.intervalTime) {
				return;
			}
			info.prevPlayedTime = Time.fixedTime;
		}
		
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			if (sound.gameObject.activeSelf == false) {
				sound.gameObject.SetActive(true);
			}
			if (sound.clip == null || sound.isPlaying == false) {
				if (changedParent[i]) {
					arSoundTrs[i].parent = originParent;
					changedParent[i] = false;
				}
				
				sound.clip = info.audioClip;
				sound.loop = info.loop;
				sound.volume = info.volume * volumeRate;
				sound.Play();
				break;
			}
		}
	}
	
	// for owner
	public void Play(int clipNum, Transform owner, float volumeRate) {
		AudioControlComponent.AudioClipInfo info = m_clip.m_audios[clipNum];
		
		if (info.intervalTime > float.Epsilon) {
			if (Time.fixedTime - info.prevPlayedTime < info.intervalTime) {
				return;
			}
			info.prevPlayedTime = Time.fixedTime;
		}
		
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			if (sound.gameObject.activeSelf == false) {
				sound.gameObject.SetActive(true);
			}
			if (sound.clip == null || sound.isPlaying == false) {
				// The source is reparented to follow owner and stays there until a later Play
				// overload reuses it.
				BuddyUtil.SetParent(owner, arSoundTrs[i], true);
				changedParent[i] = true;
				
				sound.clip = info.audioClip;
				sound.loop = info.loop;
				sound.volume = info.volume * volumeRate;
				sound.Play();
				break;
			}
		}
	}
	
	public void FixedPlay(int clipNum, float volumeRate) {
		// Source index and clip index are the same number here, so a fixed clip needs its own
		// matching source slot.
		AudioSource sound = m_sounds[clipNum];
		AudioControlComponent.AudioClipInfo info = m_clip.m_audios[clipNum];
		
		sound.clip = info.audioClip;
		sound.loop = info.loop;
		sound.volume = info.volume * volumeRate;
		if (sound.isPlaying == false) {
			sound.Play();
		}
	}
	
	public void SetFixedVolume(int clipNum, float volumeRate) {
		AudioSource sound = m_sounds[clipNum];
		AudioControlComponent.AudioClipInfo info = m_clip.m_audios[clipNum];
		sound.volume = info.volume * volumeRate;
	}
	
	public void FixedStop(int clipNum) {
		m_sounds[clipNum].Stop();
		m_sounds[clipNum].clip = null;
		m_sounds[clipNum].loop = false;
	}
	
	int curIdx = -1;
	/// <summary>
	/// Looping clips rotate round-robin through every source regardless of busy state, taking over
	/// whatever that slot was playing.
	/// </summary>
	public void PlaySoundCheckFade(int clipNum) {
		if (m_clip.m_audios[clipNum].loop == false) {
			Play(clipNum);
			return;
		}
		
		AudioControlComponent.AudioClipInfo info = m_clip.m_audios[clipNum];
		
		if (info.intervalTime > float.Epsilon) {
			if (Time.fixedTime - info.prevPlayedTime < info.intervalTime) {
				return;
			}
			info.prevPlayedTime = Time.fixedTime;
		}
		
		curIdx++;
		if (m_sounds.Length <= curIdx) {
			curIdx = 0;
		}
		
		// Cancels a pending fade on the reused slot so the new loop is not faded out.
		if (fadeout[curIdx]) {
			fadeout[curIdx] = false;
			fadeoutNum--;
		}
		
		AudioSource sound = m_sounds[curIdx];
		if (sound.gameObject.activeSelf == false) {
			sound.gameObject.SetActive(true);
		}
		if (changedParent[curIdx]) {
			arSoundTrs[curIdx].parent = originParent;
			changedParent[curIdx] = false;
		}
		sound.clip = info.audioClip;
		sound.loop = info.loop;
		sound.volume = info.volume;
		sound.Play();
	}
	
	public void FadeoutSound(int clipNum) {
		if (m_clip.m_audios[clipNum].loop == false) {
			return;
		}
		
		// Fades only the most recently started loop slot; clipNum just confirms the clip loops.
		if (fadeout[curIdx]) {
			return;
		}
		
		fadeout[curIdx] = true;
		fadeoutNum++;
	}
	
	public void Play(int clipNum, Vector3 position, float volumeRate) {
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			if (sound.gameObject.activeSelf == false) {
				sound.gameObject.SetActive(true);
			}
			if (sound.clip == null || sound.isPlaying == false) {
				if (changedParent[i]) {
					arSoundTrs[i].parent = originParent;
					changedParent[i] = false;
				}
				
				arSoundTrs[i].position = position;
				
				AudioControlComponent.AudioClipInfo info = m_clip.m_audios[clipNum];
				sound.clip = info.audioClip;
				sound.loop = info.loop;
				sound.volume = info.volume * volumeRate;
				sound.Play();
				break;
			}
		}
	}
	
	public void RePlay() {
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			// Resumes only sources that Pause deactivated.
			if (!sound.gameObject.activeSelf) {
				sound.gameObject.SetActive(true);
				sound.Play();
			}
		}
	}
	
	public void StopLoop() {
		if (m_sounds == null) {
			return;
		}
		
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			if (sound.loop) {
				sound.Stop();
				sound.clip = null;
				sound.loop = false;
			}
		}
	}
	
	public void Stop(int sndNum) {
		if (m_sounds == null) {
			return;
		}
		
		m_sounds[sndNum].Stop();
		m_sounds[sndNum].clip = null;
		m_sounds[sndNum].loop = false;
	}
	
	public void StopClip(int clipNum) {
		if (m_sounds == null) {
			return;
		}
		
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			if (sound.isPlaying && sound.clip == m_clip.m_audios[clipNum].audioClip) {
				sound.Stop();
				sound.clip = null;
				sound.loop = false;
			}
		}
	}
	
	public void Stop() {
		if (m_sounds == null) {
			return;
		}
		
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			sound.Stop();
			sound.clip = null;
			sound.loop = false;
		}
	}
	
	public void Pause() {
		for (int i = 0; i < m_sounds.Length; i++) {
			AudioSource sound = m_sounds[i];
			if (sound.isPlaying) {
				sound.Pause();
				// Deactivated so RePlay can find paused sources by their inactive state.
				sound.gameObject.SetActive(false);
			}
		}
	}
	
	public void Pause(int sndNum) {
		m_sounds[sndNum].Pause();
		m_sounds[sndNum].gameObject.SetActive(false);
	}
	
	public void Set3DSoundDistance(float dist) {
		if (m_sounds != null) {
			for (int i = 0; i < m_sounds.Length; i++) {
				m_sounds[i].minDistance = 0.0f;
				m_sounds[i].maxDistance = dist;
			}
		}
	}
}
