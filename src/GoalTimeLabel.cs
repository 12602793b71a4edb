using UnityEngine;

/// <summary>
/// Lists finishers in goal order with their times, one block per character.
/// </summary>
public class GoalTimeLabel : ObserverComponent 
{
	private int goalCount;		// Goal counter.
	private string[] arName = new string[4];
	/// <summary>
	/// Four slots, so a fifth Goal event in one race would index past the end of the arrays.
	/// </summary>
	private float[] arTime = new float[4];

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Goal time save array initiate.
		for (int i = 0; i < arTime.Length; ++i)
		{
			arTime[i] = 0;
			arName[i] = string.Empty;
		}
	}

	protected override void RegistToObserver()
	{
		PlayMng.Instance.RegistObserver(this, OnGoal, PlayMng.Event.Goal);
	}

	protected override void DeregistFromObserver()
	{
		if (PlayMng.Instance != null)
		{
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.Goal);
		}
	}

	void OnGoal(object result)
	{
		Character target = result as Character;
		Goal(target);
	}

	public void Goal(Character character)
	{
		// goalCount is never reset here, so this instance holds at most four goals in its
		// lifetime.
		arTime[goalCount] = character.goalTime;
		arName[goalCount++] = character.playerName;

		UpdateLabel();
	}

	void UpdateLabel()
	{
		UILabel label = gameObject.GetComponent<UILabel>();
		string text = string.Empty;
		for (int i = 0; i < arTime.Length; ++i)
		{
			float time = arTime[i];
			// A zero time marks the first empty slot and ends the list, so a finisher with a time
			// of zero would hide everyone after it.
			if (time <= float.Epsilon)
				break;
			else
			{
				int minute = (int)(time / 60);
				int seconds = (int)(time % 60);
				// The third field is hundredths of a second, e.g. 75.43 gives "01:15:43".
				int millisecond = (int)((time * 100) % 100);
				text += string.Format("{0}\n{1:D2}:{2:D2}:{3:D2}\n\n", arName[i], minute, seconds, millisecond);
			}
		}
		label.text = text;
		label.enabled = true;
	}
}
