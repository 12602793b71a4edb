using UnityEngine;

/// <summary>
/// Runner meant to replay a RecordPlayerData; Goal needs ImportRecordedData to have run first.
/// </summary>
public class RecordedPlayer : PlayerController
{	
	public bool debug;
	RecordPlayerData record;
	int currentIdx;
			
	public void ImportRecordedData(RecordPlayerData data)
	{
		record = data;
		// The mover on this object follows the record from now on, not the player's input.
		SendMessage("DeregistFromObserver");
	}
	
	protected override void UpdateFrame ()
	{
		// Replays every key recorded by the end of the last frame (a control taken between frames
		// moves the runner from the next one); the keys are in frame order.
		while (record.keys != null && currentIdx < record.keys.Length && record.keys[currentIdx].frame <= currentFrame)
		{
			ReplayControl(((ControlRecordKey)record.keys[currentIdx]).type);
			++currentIdx;
		}

		base.UpdateFrame();
	}

	public override bool Impact(Vector2 force, string msg)
	{
		var result = base.Impact(force, msg);
		return result;
	}

	private void ReplayControl(ControlType control)
	{
		switch (control)
		{
		case ControlType.Impact:
			break;
		case ControlType.MoveUp:
		case ControlType.MoveDown:
		case ControlType.UseSkill:
			// The mover on this object (CharacterMove) takes the control as it would from InputMng.
			SendMessage(control.ToString(), null);
			break;
		default:
			break;
		}
	}
	
	public override void Goal()
	{
		base.Goal();

		// Starts at the first key not yet replayed.
		for (int i = currentIdx; i < record.keys.Length; ++i)
		{
		}
	}
}
