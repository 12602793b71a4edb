using UnityEngine;

/// <summary>
/// A collider of a character source. Obstacles and triggers find the character through it, and
/// its shape gives the points that MapMng checks against the map's top and bottom edges.
/// </summary>
public class CharacterCollider : MonoBehaviour {
	public Character character;

	Vector2[] arPoint;

	/// <summary>
	/// The points are offsets from the character's root position, taken once here at the given
	/// scale: the four corners of a box collider, eight points round a circle collider, or the
	/// collider's own position for any other shape.
	/// </summary>
	public void Initiate(Character _character, CharacterSource source, float scale, bool isHeroine) {
		character = _character;

		Vector2 offset = transform.position - source.rootObj.transform.position;
		Collider2D coll = collider2D;
		if (coll is BoxCollider2D) {
			Vector2 center = offset + (coll as BoxCollider2D).center * scale;
			Vector2 half = (coll as BoxCollider2D).size * (scale * 0.5f);
			arPoint = new Vector2[4];
			arPoint[0] = center + new Vector2(-half.x, half.y);
			arPoint[1] = center + new Vector2(half.x, half.y);
			arPoint[2] = center + new Vector2(half.x, -half.y);
			arPoint[3] = center + new Vector2(-half.x, -half.y);
		}
		else if (coll is CircleCollider2D) {
			Vector2 center = offset + (coll as CircleCollider2D).center * scale;
			float radius = (coll as CircleCollider2D).radius * scale;
			arPoint = new Vector2[8];
			for (int i = 0; i < arPoint.Length; i++) {
				float radian = Mathf.PI * 2f * i / arPoint.Length;
				arPoint[i] = center + new Vector2(Mathf.Cos(radian), Mathf.Sin(radian)) * radius;
			}
		}
		else {
			arPoint = new Vector2[1];
			arPoint[0] = offset;
		}

		// The active collider is the one the character moves with.
		if (gameObject.activeInHierarchy) {
			source.currentCollider = this;
		}
	}

	public Vector2[] GetCollisionPoints() {
		return arPoint;
	}

	void OnDestroy() {
		character = null;
		arPoint = null;
	}
}
