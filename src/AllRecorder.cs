/*
 * Records a player's motion as keys: a RISE or FALL key with position whenever controller.isRising
 * flips, and otherwise one POSITION key per elapsed frame, interpolated linearly from the last
 * recorded position.
 */
using UnityEngine;

public class AllRecorder : Recorder
{
	RecordPlayerData recordData;
	bool prevRise;
	int prevFrame = 0;
	Vector2 prevPos = Vector2.zero;
	bool moved;

	public override void ForcedFixedUpdate()
	{
		var frame = controller.curFrame;

		if (prevRise != controller.isRising)
		{
			var pos = (Vector2)controller.transform.position;

			prevRise = controller.isRising;
			Record(new AllRecordKey((int)frame, controller.isRising ? RECORD_TYPE.RISE : RECORD_TYPE.FALL, pos.x, pos.y));
			prevFrame = (int)frame;
		}
		else
		{
			int curFrame = (int)frame;
			int frameDuplication;

			var curPos = (Vector2)controller.transform.position;
			Vector2 pos;

			float period = frame - prevFrame;
			// Spreads the displacement evenly over the elapsed frames; from prevFrame 10 to frame
			// 12 with a move of (2,0), step is (1,0), giving keys at 11 and 12.
			Vector2 step = (curPos - prevPos) / period;

			while (curFrame - prevFrame > 0)
			{
				frameDuplication = prevFrame + 1;

				pos = prevPos + step;
				// Unchanged positions make no key, though prevFrame still moves on; the first one after
				// a move does, so the replay stops there.
				if (pos != prevPos || moved)
				{
					Record(new AllRecordKey(frameDuplication, RECORD_TYPE.POSITION, pos.x, pos.y));
					moved = pos != prevPos;
					prevPos = pos;
				}

				prevFrame = frameDuplication;
			}
			
		}
	}

	/// <summary>
	/// Arrival at the goal records nothing.
	/// </summary>
	public override void OnArrivedGoal(PlayerData playerData)
	{
	}
}
