using UnityEngine;

public class BoosterGauge : ObserverComponent {

	public UISprite spriteGauge;
	public GameObject[] arDeactive;
	
	private bool ready = false;
	private Character heroinePlayer;
	private bool play = false;
	
	private float boosterRate;
	private bool gaugeAnimation;
	public float gaugeSpeed = 1.0f;
	
	protected override void RegistToObserver() {
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnStartedGame, PlayMng.Event.GameStart);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.HeroineGoal);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.RetireHeroine);
	}
	
	protected override void DeregistFromObserver() {
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.GameStart);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.RetireHeroine);
		}
	}
	
	void OnStartedGame(object result) {
		heroinePlayer = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer;
		
		if (heroinePlayer != null) {
			ready = true;
		}
	}
	
	/// <summary>
	/// Shared by goal and retire; the gauge hides itself and stops updating.
	/// </summary>
	void OnHeroineGoalIn(object result) {
		ready = false;
		heroinePlayer = null;
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update() {
		if (ready) {
			// Starts or stops the animation only on a boost state change, so it is not restarted
			// every frame.
			if (heroinePlayer.isBooster && play == false) {
				play = true;
				animation.Play();
			} else if (heroinePlayer.isBooster == false && play) {
				play = false;
				animation.Stop();
				if (arDeactive != null) {
					for (int i = 0; i < arDeactive.Length; i++) {
						arDeactive[i].SetActive(false);
					}
				}
			}
			
			// The amount is scaled to a 0–1 fill; for example, 49.95 gives 0.5.
			float rate = heroinePlayer.curBoosterAmount / 99.9f;
			if (rate != boosterRate) {
				boosterRate = rate;
				gaugeAnimation = true;
			}
			
			if (gaugeAnimation) {
				float y = spriteGauge.fillAmount;
				// Moves toward the target at gaugeSpeed per second and snaps to it when it would
				// overshoot.
				if (boosterRate > y) {
					y += Time.deltaTime * gaugeSpeed;
					if (boosterRate <= y) {
						y = boosterRate;
						gaugeAnimation = false;
					}
				} else if (boosterRate < y) {
					y -= Time.deltaTime * gaugeSpeed;
					if (boosterRate >= y) {
						y = boosterRate;
						gaugeAnimation = false;
					}
				}
				spriteGauge.fillAmount = y;
			}
		}
	}
	
	void OnDestroy() {
		heroinePlayer = null;
	}
}
