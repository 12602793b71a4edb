using UnityEngine;

/// <summary>
/// 캐릭터 머리 로켓 소스
/// </summary>
public class CharacterRocket : MonoBehaviour {
	public UVAnimator[] uvAnimators;
	public ParticleSystem[] particles;
	
	protected CharacterRocketDummy dummy;
	protected bool prevPlay = true;
	
	protected virtual void Awake () {
		FindDummy();
	}
	
	protected void FindDummy () { //상위 부모에서 dummy 검색
		Transform trs = transform;
		// The search climbs ancestors until a CharacterRocketDummy is found or the root is
		// reached; the object itself is not checked.
		while (dummy == null && (trs = trs.parent) != null) {
			dummy = trs.GetComponent<CharacterRocketDummy>();
		}
	}
	
	protected virtual void FixedUpdate () {
		//체크
		if (dummy == null) {
			// The search is retried every tick, because the rocket may be parented under a
			// character after Awake.
			FindDummy();
		}
		if (dummy != null) {
			CheckPlay();
		}
	}
	
	protected virtual void CheckPlay () {
		// The rocket plays while rising or when forced, and never during a booster.
		bool play = (dummy.character.isRising || dummy.playRocket) && !dummy.character.isBooster;
		// Animators and particles are touched only when the play state changes. prevPlay starts
		// true, so the first call that finds no play turns everything off.
		if (prevPlay != play) { 
			prevPlay = play;
			if (uvAnimators != null) {
				for (int i = 0; i < uvAnimators.Length; ++i) {
					uvAnimators[i].Pause(!play);
				}
			}
			if (particles != null) {
				for (int i = 0; i < particles.Length; ++i) {
					particles[i].enableEmission = play;
				}
			}
		}
	}
}
