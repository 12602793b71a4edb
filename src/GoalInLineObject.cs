using UnityEngine;

/// <summary>
/// Finish-line effects for one race: shows the finish line at the mission distance on start, swaps
/// to the crossed-line and paper animations on the first goal, then shows the goal-line animation
/// after a delay.
/// </summary>
public class GoalInLineObject : ObserverComponent
{
	public GameObject finishLineObj;					// Goal with finish line object.
	public GameObject curLineObj;						// Goal with current line object.
	public GameObject paperObj;							// Paper object in Goal with current line.	

	public float goalLineDelayTime = 1f;				// Goal line show animation delay value.
	public GameObject goalLineShowObj;					// Goal line show animation object.	
	

	private bool goal;
	private float curDelayTime;
	private bool waitingForShowGoalLine;

	/// <summary>
	/// Register observer.
	/// </summary>
	protected override void RegistToObserver()
	{
		// Regist observer of "Game Start" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnGameStart, PlayMng.Event.GameStart);

		// Regist observer of "Goal" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnGoal, PlayMng.Event.Goal);

		// Regist observer of "Reset" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnEndGame, PlayMng.Event.ReleasedGame);
	}

	/// <summary>
	/// Deregist observer.
	/// </summary>
	protected override void DeregistFromObserver()
	{
		if (PlayMng.Instance != null)
		{
			// Deregist observer of "Game Start" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.GameStart);

			// Deregist observer of "Goal" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.Goal);

			// Deregist observer of "Reset" event of PlayMng.
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.ReleasedGame);
		}
	}


	/// <summary>
	/// Game Start event handler.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnGameStart(object result)
	{
		// Cleared here so a new race accepts its first Goal event again.
		goal = false;

		// Move to mission distance.
		Vector3 pos = transform.position;
		// The line sits at the map's mission distance on x; y and z keep the placed values.
		pos.x = MapMng.Instance.mapDistance;
		transform.position = pos;

		//  Goal with finish line object activation.
		finishLineObj.SetActive(true);

		// Goal with current line off.
		if (curLineObj.animation != null)
		{
			curLineObj.animation.Stop();
		}

		// Paper object off.
		if (paperObj.animation != null)
		{
			paperObj.animation.Stop();
		}

		// Goal line show animation off.
		goalLineShowObj.SetActive(false);
		if (goalLineShowObj.animation != null)
		{
			goalLineShowObj.animation.Stop();
		}
	}

	/// <summary>
	/// Goal event handler.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnGoal(object result)
	{
		// Goal fires once per finishing character, so only the first one plays the effects; later
		// ones are ignored until GameStart or ReleasedGame clears the flag.
		if (goal)
		{
			return;
		}
		else
		{
			goal = true;
		}

		// Goal with current line on.
		curLineObj.SetActive(true);

		// Goal with finish line off.
		finishLineObj.SetActive(false);

		// Goal with current line animation play.
		curLineObj.animation.Play();

		// Paper on.
		paperObj.SetActive(true);

		// Paper animation play.
		paperObj.animation.Play();

		// Prepare to show the goal line.
		waitingForShowGoalLine = true;
		// Restarting the delay from zero means the show animation runs goalLineDelayTime seconds
		// after the first goal, e.g. 1 second with the default value.
		curDelayTime = 0f;
	}

	/// <summary>
	/// Ends the game.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnEndGame(object result)
	{
		// Flag off.
		goal = false;

		// Goal with current line off.
		if (curLineObj.animation != null)
		{
			curLineObj.animation.Stop();
		}

		// Paper off.
		if (paperObj.animation != null)
		{
			paperObj.animation.Stop();
		}

		finishLineObj.SetActive(false);
		curLineObj.SetActive(false);
		paperObj.SetActive(false);
		goalLineShowObj.SetActive(false);
		// Cancels a pending delayed show so the goal line cannot appear after the game is
		// released.
		waitingForShowGoalLine = false;
	}

	/// <summary>
	/// This function is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		if (waitingForShowGoalLine)									// Goal line show animation delay.
		{
			curDelayTime += Time.deltaTime;
			// A delay of zero or less shows the line on the first frame after the goal.
			if (curDelayTime >= goalLineDelayTime)
			{
				waitingForShowGoalLine = false;

				goalLineShowObj.SetActive(true);					// Goal line show animation object display.
				if (goalLineShowObj.animation != null)
				{
					goalLineShowObj.animation.Play();				// Goal line show animation object animation play.
				}
			}
		}
	}
}
