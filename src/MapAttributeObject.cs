using UnityEngine;

/// <summary>
/// The effect of touching the map's top or bottom edge (MapMng.topAttrObj and bottomAttrObj): its
/// attribute groups are applied and the character bounces off the edge, losing speed the way it
/// does off an obstacle.
/// </summary>
public class MapAttributeObject : AttributeObject {
	public float minimumMovingLength = 20.0f;
	public float decreaseMovingLengthRate = 0.5f;

	/// <summary>
	/// range is the x span of the character's collision points. The edge over that span is the
	/// surface the moved vector is mirrored on; the bounce is recorded so that a replay repeats it
	/// through ForcedCollision.
	/// </summary>
	public void OnCollision(Character character, Vector2 range, bool top) {
		MapMng map = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance;
		// A span under 1 unit, such as a single point, measures the slope over 1 unit.
		float width = Mathf.Max(range.y - range.x, 1f);
		float left = top ? map.GetTopY(range.x) : map.GetBottomY(range.x);
		float right = top ? map.GetTopY(range.x + width) : map.GetBottomY(range.x + width);
		Vector2 tangent = new Vector2(width, right - left).normalized;
		// The normal points away from the edge into the track: down from the top, up from the
		// bottom.
		Vector2 normal = top ? new Vector2(tangent.y, -tangent.x) : new Vector2(-tangent.y, tangent.x);

		Vector2 mv = (Vector2)character.movedVector;
		float dot = Vector2.Dot(mv, normal);
		// Only a move into the edge is mirrored; for example mv (10,-10) off a flat bottom gives
		// (10,10), normalized to (0.707, 0.707).
		Vector2 r = dot < 0f ? (mv + (normal * -dot * 2f)).normalized : mv.normalized;

		ForcedCollision(character, r);
		character.OnMapCollisionEvent(top, r);
	}

	/// <summary>
	/// Applies the edge's effect with a known moving direction r, as OnCollision does and as a
	/// replay does from its recorded key.
	/// </summary>
	public void ForcedCollision(Character character, Vector2 r) {
		AttachAttrsToCharacter(character, false);
		if (removeBooster) {
			character.RemoveFrameSpeedByCollision();
		}
		if (soundIndex >= 0) {
			SoundMng.Instance.PlayEffectSound(soundIndex, character.trs,
				PlayMng.Instance.IsHeroine(character) ? 1.0f : SoundMng.Instance.otherPlayerItemVolumeRate);
		}

		character.SetMovingVector(r, minimumMovingLength, decreaseMovingLengthRate, true);
	}
}
