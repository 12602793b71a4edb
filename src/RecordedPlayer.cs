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
	}
	
	protected override void UpdateFrame ()
	{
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
