using UnityEngine;

/// <summary>
/// Opens the exit popup from the pause button or Escape, but only while a race runs and the heroine
/// has not finished.
/// </summary>
public class PauseButton : ObserverComponent 
{
	public ExitPopup exitPopup;					// PopUp of game exit.

	private bool heroineGoal;

	// Event.

	/// <summary>
	/// Regist observer.
	/// </summary>
	protected override void RegistToObserver()
	{
		// Regist observer of "OnHeroineGoalIn" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnHeroineGoalIn, PlayMng.Event.HeroineGoal);
		PlayMng.Instance.RegistObserver(this, OnRetired, PlayMng.Event.RetireHeroine);
	}

	/// <summary>
	/// Deregist observer.
	/// </summary>
	protected override void DeregistFromObserver()
	{
		if (PlayMng.Instance != null)
		{
			// Deregist observer of "OnHeroineGoalIn" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineGoal);
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.RetireHeroine);
		}
	}

	/// <summary>
	/// Heroine Goal event handler.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnHeroineGoalIn(object result)
	{
		heroineGoal = true;
		gameObject.SetActive(false);
	}

	void OnRetired(object result)
	{
		// A retire counts as finished, so pause input is blocked; the popup opens with false.
		heroineGoal = true;
		exitPopup.Open(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	void OnClick()
	{
		if (heroineGoal || PlayMng.Instance.startedGame == false || PlayMng.Instance.isPause == true)
			return;

		exitPopup.Open(true);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		if ( Input.GetKeyUp( KeyCode.Escape ) && heroineGoal == false && PlayMng.Instance.startedGame == true )
		{
			// Escape opens the popup with true while unpaused and with false while paused.
			if ( PlayMng.Instance.isPause == false )
			{
				exitPopup.Open( true );
			}
			else
			{
				exitPopup.Open( false );
			}
		}
	}
}
