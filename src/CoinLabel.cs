using UnityEngine;

public class CoinLabel : ObserverComponent {
	
	public UILabel[] labels;
	
	private int prevCoin = 0;
	
	/// <summary>
	/// Shows the current coin total straight away, or 0 if there is no heroine yet.
	/// </summary>
	void Awake() {
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer != null) {
			prevCoin = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.coin;
			OnCoin(prevCoin);
		} else {
			OnCoin(0);
		}
	}
	
	/// <summary>
	/// The label is updated only when the count changes, and only after the game has started.
	/// </summary>
	void FixedUpdate() {
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.startedGame
			&& SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer != null
			&& prevCoin != SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.coin)
		{
			prevCoin = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.coin;
			OnCoin(prevCoin);
		}
	}
	
	void OnCoin(int coin) {
		if (labels != null) {
			for (int i = 0; i < labels.Length; i++) {
				labels[i].text = coin.ToString();
			}
		}
	}
	
	protected override void RegistToObserver() {
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnHeroineGoal, PlayMng.Event.HeroineGoal);
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnHeroineGoal, PlayMng.Event.RetireHeroine);
	}
	
	protected override void DeregistFromObserver() {
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.RetireHeroine);
		}
	}
	
	private void OnHeroineGoal(object result) {
		gameObject.SetActive(false);
	}
}
