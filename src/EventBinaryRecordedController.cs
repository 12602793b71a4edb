using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Replays an event key list as a rival: runs on its own frame counter and stops at the list end or
/// on retire.
/// </summary>
public class EventBinaryRecordedController : Controller
{
	List<EventBinaryKey> lstKey;
	int keyCnt;
	bool end;
	EventBinaryKey curKey;
	int currentIdx;

	public void ImportRecordedData(EventBinaryRecorderData data)
	{
		lstKey = data.lstKey;
		// An absent or empty list ends replay at once, so curKey is never read.
		end = lstKey == null || lstKey.Count == 0;
		if (end)
			return;

		currentIdx = 0;
		keyCnt = lstKey.Count;
		curKey = lstKey[currentIdx];
	}
	
	public override void ForcedFixedUpdate()
	{
		if (end)
			return;

		if (character.isRetire)
		{
			end = true;
			return;
		}

		// Frames move by frameSpeed, so replay speed may differ from one frame per step.
		frame += frameSpeed;

		// Every key due by this frame is applied in order within one step; keys must be sorted by
		// frame.
		while (curKey.frame <= frame)
		{
			Replay(curKey);

			currentIdx += 1;
			// After the final key replay ends for good; no key is applied twice.
			if (currentIdx >= keyCnt)
			{
				end = true;
				return;
			}
			curKey = lstKey[currentIdx];
		}
	}
	
	private void Replay(EventBinaryKey key)
	{
		// The cast of key.key must match recordType; a mismatched payload throws an
		// InvalidCastException.
		switch (key.recordType)
		{
		default:
			break;

		// Plain rise and fall change only direction; the physics then carries position on.
		case RECORD_TYPE.RISE:
			Rise();
			break;

		case RECORD_TYPE.FALL:
			Fall();
			break;

		case RECORD_TYPE.RISE_EXT:
			// Extended keys also set position and both speeds, so any drift from the recorded run
			// is corrected here.
			var riseFallKey = (EventBinaryRiseExtKey)key.key;
			Rise();
			character.trs.position = riseFallKey.pos;
			curMoveSpeed = riseFallKey.moveSpeed;
			curRiseSpeed = riseFallKey.riseSpeed;
			break;

		case RECORD_TYPE.FALL_EXT:
			riseFallKey = (EventBinaryRiseExtKey)key.key;
			Fall();
			character.trs.position = riseFallKey.pos;
			curMoveSpeed = riseFallKey.moveSpeed;
			curRiseSpeed = riseFallKey.riseSpeed;
			break;

		case RECORD_TYPE.POSITION:
			var posKey = (EventBinaryPosKey)key.key;
			character.trs.position = posKey.pos;
			break;

		case RECORD_TYPE.IMPACT_EXT:
			var colKey = (EventBinaryColKey)key.key;
			// The obstacle is applied by id and collision type, then state is forced to the
			// recorded values so the replay follows the recorded result.
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ForcedApplyObstacle(
				colKey.obstacleId, ObstacleObject.ForcedCollisionType.Collision, character, null);

			character.trs.position = colKey.pos;
			curMoveSpeed = colKey.moveSpeed;
			curRiseSpeed = colKey.riseSpeed;
			break;

		case RECORD_TYPE.IMPACT_FORCED_MOVE_VECTOR:
			colKey = (EventBinaryColKey)key.key;
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ForcedApplyObstacle(
				colKey.obstacleId, ObstacleObject.ForcedCollisionType.Collision_ForceMoveVector, character, null);

			character.trs.position = colKey.pos;
			curMoveSpeed = colKey.moveSpeed;
			curRiseSpeed = colKey.riseSpeed;
			break;

		case RECORD_TYPE.ENTERED_ENV_EXT:
			colKey = (EventBinaryColKey)key.key;
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ForcedApplyObstacle(
				colKey.obstacleId, ObstacleObject.ForcedCollisionType.TriggerEnter, character, null);

			character.trs.position = colKey.pos;
			curMoveSpeed = colKey.moveSpeed;
			curRiseSpeed = colKey.riseSpeed;
			break;

		case RECORD_TYPE.LEFT_ENV_EXT:
			colKey = (EventBinaryColKey)key.key;
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ForcedApplyObstacle(
				colKey.obstacleId, ObstacleObject.ForcedCollisionType.TriggerExit, character, null);

			character.trs.position = colKey.pos;
			curMoveSpeed = colKey.moveSpeed;
			curRiseSpeed = colKey.riseSpeed;
			break;

		case RECORD_TYPE.IMPACT_SURF_EXT:
			colKey = (EventBinaryColKey)key.key;
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ForcedApplyObstacle(
				colKey.obstacleId, ObstacleObject.ForcedCollisionType.Collision_Surface, character, colKey.r);

			character.trs.position = colKey.pos;
			curMoveSpeed = colKey.moveSpeed;
			curRiseSpeed = colKey.riseSpeed;
			break;

		case RECORD_TYPE.IMPACT_REFL_EXT:
			colKey = (EventBinaryColKey)key.key;
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ForcedApplyObstacle(
				colKey.obstacleId, ObstacleObject.ForcedCollisionType.Collision_Reflection, character, colKey.r);

			character.trs.position = colKey.pos;
			curMoveSpeed = colKey.moveSpeed;
			curRiseSpeed = colKey.riseSpeed;
			break;

		case RECORD_TYPE.IMPACT_MAP_TOP_EXT:
			var mapColKey = (EventBinaryMapColKey)key.key;

			// true means the top map edge, false the bottom.
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ForcedCollision(true, character, mapColKey.r);

			character.trs.position = mapColKey.pos;
			curMoveSpeed = mapColKey.moveSpeed;
			curRiseSpeed = mapColKey.riseSpeed;
			break;

		case RECORD_TYPE.IMPACT_MAP_BOT_EXT:
			mapColKey = (EventBinaryMapColKey)key.key;

			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ForcedCollision(false, character, mapColKey.r);

			character.trs.position = mapColKey.pos;
			curMoveSpeed = mapColKey.moveSpeed;
			curRiseSpeed = mapColKey.riseSpeed;
			break;

		case RECORD_TYPE.RECORD_MOVING:
			// Only speeds are corrected; position is left as is.
			var statKey = (EventBinaryStatKey)key.key;
			curMoveSpeed = statKey.moveSpeed;
			curRiseSpeed = statKey.riseSpeed;
			break;

		case RECORD_TYPE.BOOSTER_GAUGE:
			character.EnteredBoosterGaugeArea();
			break;
		}
	}
	
	public override void Goal(PlayerData playerData)
	{
		base.Goal(playerData);
		// Hands on to the next controller, then turns this one off so replay stops.
		NextController();
		this.enabled = false;
	}
}
