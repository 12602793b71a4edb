using UnityEngine;

public class BackButton : ObserverComponent {
	public ExitPopup exitPopup;
	
	protected override void RegistToObserver() {
		// Reaching the goal also runs OnClick, so the exit popup opens unless the game has already
		// ended.
		SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.HeroineGoal);
	}
	
	protected override void DeregistFromObserver() {
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance != null) {
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
		}
	}
	
	void OnHeroineGoalIn(object result) {
		OnClick();
	}
	
	/// <summary>
	/// Does nothing once the game has ended.
	/// </summary>
	void OnClick() {
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isEndGame == false) {
			exitPopup.Open(false);
		}
	}
}
