using UnityEngine;

/// <summary>
/// Replays position keys and, between keys, extrapolates from the last two positions.
/// </summary>
public class AllRecordedController : Controller
{
	RecordPlayerData record;
	int currentIdx;

	Vector2[] prevPos = new Vector2[2] {Vector2.zero, Vector2.zero};
	float prevFrame = 1.0f;

	public void ImportRecordedData(RecordPlayerData data)
	{
		record = data;
	}
	
	public override void MoveProcess(Transform targetTrs, bool isGoalin) { }
	
	public override void ForcedFixedUpdate()
	{
		base.ForcedFixedUpdate();

		int prevIdx = currentIdx;
		// Every key due by this frame is applied in order; keys must be sorted by frame.
		while (record.keys != null && currentIdx < record.keys.Length && record.keys[currentIdx].frame <= frame)
		{
			var key = record.keys[currentIdx] as AllRecordKey;
			Replay(key.type, key.x, key.y);
			currentIdx += 1;
			prevFrame = frame;
		}

		// No key this step: move on by the last per-frame change times the frames passed, e.g.
		// from (2,0) after (1,0) with 1 frame gives (3,0).
		if (prevIdx == currentIdx)
		{
			var vector = prevPos[0] - prevPos[1];
			float duplicationFrame = frame - prevFrame;

			prevPos[1] = prevPos[0];
			prevPos[0] = prevPos[0] + vector * duplicationFrame;
			character.trs.position = prevPos[0];

			prevFrame = frame;
		}
	}
	
	private void Replay(RECORD_TYPE type, float x, float y)
	{
		// Shifting before the new point keeps prevPos as the two latest positions for
		// extrapolation.
		prevPos[1] = prevPos[0];
		prevPos[0] = new Vector2(x, y);

		switch (type)
		{
		case RECORD_TYPE.RISE:
			Rise();
			character.trs.position = prevPos[0];
			break;

		case RECORD_TYPE.FALL:
			Fall();
			character.trs.position = prevPos[0];
			break;

		case RECORD_TYPE.POSITION:
			character.trs.position = prevPos[0];
			break;
		}
	}
}
