using UnityEngine;

/// <summary>
/// Moves the map's camera group (targetCamera) with the followed character: always horizontally,
/// keeping the camera distance ahead of it, and vertically only between the start and the end of
/// the vertical follow. The backgrounds scroll with each move.
/// </summary>
public class CameraMove : MonoBehaviour {
	public Transform targetCamera;
	public float distance = 0f;

	[HideInInspector]
	public Transform targetCharacter;
	[HideInInspector]
	public bool verticalEnable = false;
	[HideInInspector]
	public bool startVerticalFollow = false;
	[HideInInspector]
	public bool endVerticalFollow = false;
	[HideInInspector]
	public float startVerticalFollowSpeed = 0f;
	/// <summary>
	/// Highest camera y; the camera stays between 0 and this.
	/// </summary>
	[HideInInspector]
	public float maxVerticalMove = 0f;

	public Vector3 targetPos { get; protected set; }

	// Set once the camera has caught up with the character's height after the follow started.
	bool reachedVertical = false;

	void Awake() {
		if (targetCamera != null) {
			targetPos = targetCamera.position;
		}
	}

	/// <summary>
	/// Once the follow starts, the camera closes in on the character's height at
	/// startVerticalFollowSpeed units a second; after it has reached it, it keeps to it. After the
	/// end of the follow the height stays where it is.
	/// </summary>
	void FixedUpdate() {
		if (targetCamera == null || targetCharacter == null) {
			return;
		}

		Vector3 pos = targetCamera.position;
		Vector3 charPos = targetCharacter.position;
		pos.x = charPos.x + distance;

		if (verticalEnable && startVerticalFollow && !endVerticalFollow) {
			float y = Mathf.Min(Mathf.Max(charPos.y, 0f), maxVerticalMove);
			if (reachedVertical) {
				pos.y = y;
			}
			else {
				float step = startVerticalFollowSpeed * Time.fixedDeltaTime;
				if (Mathf.Abs(y - pos.y) <= step) {
					pos.y = y;
					reachedVertical = true;
				}
				else {
					pos.y += y > pos.y ? step : -step;
				}
			}
		}

		targetPos = pos;
		targetCamera.position = pos;

		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.OnUpdatedMapCamera(pos);
	}

	/// <summary>
	/// At the end of the heroine's goal-in the camera keeps to her at the given distance instead.
	/// </summary>
	public void EndHeroineGoalIn(float endDistance) {
		distance = endDistance;
	}

	void OnDestroy() {
		targetCamera = null;
		targetCharacter = null;
	}
}
