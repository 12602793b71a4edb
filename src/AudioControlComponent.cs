using UnityEngine;

/// <summary>
/// 오디오 컨트롤 컴포넌트.
///
/// </summary>
public class AudioControlComponent : MonoBehaviour {
	
	/// <summary>
	/// Per-clip playback settings, indexed by the clip number that MultiSoundsComponent's Play
	/// overloads take.
	/// </summary>
	[System.Serializable]
	public class AudioClipInfo {
		public float volume = 1.0f;
		[System.NonSerialized]
		public float prevPlayedTime;
		public float intervalTime;
		public AudioClip audioClip;
		public bool loop;
		
		[HideInInspector]
		public string clipName = string.Empty;
	}
	
	public bool deleteWhenDestroy = false;
	public AudioClipInfo[] m_audios = null;
	
	void OnDestroy() {
		if (deleteWhenDestroy) {
			if (m_audios != null) {
				for (int i = 0; i < m_audios.Length; i++) {
					AudioClip clip = m_audios[i].audioClip;
					// Destroys the clip asset itself, so any other component still referencing it
					// loses it.
					DestroyImmediate(clip, true);
				}
			}
		}
	}
	
}
