using UnityEngine;

/// <summary>
/// Text label for mission state; the label type selects which value it shows.
/// </summary>
public class MissionLabel : ObserverComponent
{
	public UILabel label;					/**< Label for Mission to show. */
	public MissionLabelType labelType;		/**< Label type */

	/// <summary>
	/// Text labels are set once on start; every other type turns on per-frame refresh with this
	/// flag.
	/// </summary>
	private bool startGame = false;			/**< Match start flag */

	public enum MissionLabelType
	{
		Text,								/**< Mission text */
		Percent,							/**< Fill percent */
		Star,								/**< Number of star */
		GoalProc,							/**< Success condition achieved */
		Number,								/**< Current number / maximum number */
	}

	/// <summary>
	/// Regist observer.
	/// </summary>
	protected override void RegistToObserver()
	{
		// Regist observer of "Game Start" event of PlayMng.
		PlayMng.Instance.RegistObserver(this, OnStartGame, PlayMng.Event.GameStart);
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
		}
	}

	/// <summary>
	/// Game Start event handler.
	/// </summary>
	/// <param name="result">Result.</param>
	void OnStartGame(object result)
	{
		switch (labelType)
		{
			case MissionLabelType.Text:
				label.text = "Mission: " + PlayMng.Instance.missionText; 
				break;

			case MissionLabelType.Percent:
				startGame = true;
				label.text = "Percent: " + PlayMng.Instance.missionPersent;
				break;

			case MissionLabelType.Star:
				startGame = true;
				// The star count is left unchanged while there is no heroine player.
				if (PlayMng.Instance.heroinePlayer != null)
				{
					label.text = "Star: " + PlayMng.Instance.heroinePlayer.starNum;
				}
				break;

			case MissionLabelType.GoalProc:
				startGame = true;
				break;

			case MissionLabelType.Number:
				startGame = true;
				break;
		}
	}

	/// <summary>
	/// This function is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		// Nothing refreshes before GameStart, since the other values may not be ready yet.
		if (!startGame)
		{
			return;
		}

		switch (labelType)
		{
			case MissionLabelType.Percent:
				label.text = "Percent: " + PlayMng.Instance.missionPersent; 
				break;

			case MissionLabelType.Star:
				if (PlayMng.Instance.heroinePlayer != null)
				{
					label.text = "Star: " + PlayMng.Instance.heroinePlayer.starNum;
				}
				break;

			case MissionLabelType.GoalProc:
				label.text = "GoalProc: " + (PlayMng.Instance.missionProcessComplete ? "true" : "false");
				break;

			case MissionLabelType.Number:
				label.text = "Num: " + PlayMng.Instance.curMissionNum + " / " + PlayMng.Instance.maxMissionNum;
				break;
		}
	}
}
