using System.Collections.Generic;
using UnityEngine;

public class ObstaclePreviewObject : MonoBehaviour
{
#region Private Const Field
	
	private const float ALERT_DIST = 200.0f;
	private const float BOX_WIDTH = 40.0f;

#endregion

#region Private Field

	private bool ready = false;
	private float vScale = 1.0f;

	private float rightDist;
	private int obsIdx;
	private List<OBS> lstObs = new List<OBS>();
	private List<int> lstRmv = new List<int>();
	private float left;
	private Camera mapCamera;

#endregion

#region Public Type

	public class OBS
	{
		public string name;
		public string parName;
		public int idx;
		public float x;
		public float y;
		public float height;
	}

#endregion

#region MonoBehaviour Event

	private void Start()
	{
		rightDist = 
			SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.cameraDistance +
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCameraViewWidth / 2.0f;

		ready = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer != null &&
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arSortObstacle != null &&
			SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arSortObstacle.Length > 0;

		left = Screen.width - BOX_WIDTH;
		
		mapCamera = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCamera;

		if(SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.verticalEnable == true)
		{
			Vector3 p1 = new Vector3(0, 1, 0);
			Vector3 p2 = new Vector3(0, 0, 0);

			p1 = mapCamera.WorldToScreenPoint(p1);
			p2 = mapCamera.WorldToScreenPoint(p2);

			vScale = Mathf.Abs(p1.y - p2.y);
		}
	}

	private void Update()
	{
		if(ready == false) return;

		float flightDist = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.GetHeroineFlightDistance();
		float right = flightDist + rightDist;

		// Scans from the first obstacle not yet previewed; obsIdx only moves forward, so each
		// obstacle is added at most once, assuming arSortObstacle is ordered by x.
		for(int i = obsIdx; i < SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arSortObstacle.Length; i++)
		{
			GameObject go = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arSortObstacle[i];
			// Only obstacles beyond the right edge of the view and within ALERT_DIST of it get a
			// warning; those already on screen are skipped.
			if(go.transform.position.x > right)
			{
				if(go.transform.position.x < right + ALERT_DIST)
				{
					// The index passed is obsIdx, which with sorted obstacles equals the array
					// position i.
					OBS obs = FindObstacle(go, obsIdx);
					if(obs != null)
					{
						obs.name = go.name;
						obs.parName = go.transform.parent.name;
						lstObs.Add(obs);
					}
					obsIdx = i + 1;
				}
			}
			else
			{
				obsIdx = i + 1;
			}
		}

		// Once every obstacle has been counted the scan is switched off for the rest of the race.
		if(obsIdx >= SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arSortObstacle.Length)
		{
			ready = false;
		}
	}

	/// <summary>
	/// Returns the first solid (non-trigger) 2D collider on go or, depth first, on its children;
	/// null if none is found.
	/// </summary>
	private OBS FindObstacle(GameObject go, int idx)
	{
		Collider2D collider = go.GetComponent<Collider2D>();
		if(collider != null)
		{
			if(collider.isTrigger == false)
			{
				OBS obs = new OBS();
				obs.idx = idx;
				
				Vector2 center = Vector2.zero;
				float height = 0.0f;

				// Only circle, box and polygon colliders are sized; any other type logs an error
				// and falls through with a zero center and height.
				switch(collider.GetType().ToString())
				{
					case "UnityEngine.CircleCollider2D":
						center = (collider as CircleCollider2D).center + (Vector2)go.transform.position;
						height = (collider as CircleCollider2D).radius * 2;
						break;
					case "UnityEngine.BoxCollider2D":
						center = (collider as BoxCollider2D).center + (Vector2)go.transform.position;
						height = (collider as BoxCollider2D).size.y;
						break;
					case "UnityEngine.PolygonCollider2D":
						float minX = float.MaxValue;
						float maxX = float.MinValue;
						float minY = float.MaxValue;
						float maxY = float.MinValue;
						for(int i = 0; i < (collider as PolygonCollider2D).points.Length; i++)
						{
							Vector2 p = (collider as PolygonCollider2D).points[i];
							minX = Mathf.Min(minX, p.x);
							maxX = Mathf.Max(maxX, p.x);
							minY = Mathf.Min(minY, p.y);
							maxY = Mathf.Max(maxY, p.y);
						}
						// Polygon points are local, so the middle of their bounding box is offset
						// by the object's position.
						center = new Vector2((maxX + minX) / 2, (maxY + minY) / 2) + (Vector2)go.transform.position;
						height = (maxY - minY);
						break;
					default:
						Debug.LogError("Invalid collider for preview: " + collider.GetType());
						break;
				}

				// Only the vertical extent goes to screen space; x stays in world units so it can
				// be compared with flight distance.
				Vector2 top = new Vector2(0, center.y + height / 2);
				Vector2 bot = new Vector2(0, center.y - height / 2);

				top = mapCamera.WorldToScreenPoint(top);
				bot = mapCamera.WorldToScreenPoint(bot);
				
				// Flips screen y, whose origin is bottom-left, into GUI y, whose origin is
				// top-left.
				top.y = mapCamera.pixelHeight - top.y;
				bot.y = mapCamera.pixelHeight - bot.y;

				obs.x = center.x;
				obs.y = (bot.y + top.y) / 2;
				// Scales screen height by lossyScale.y; the collider sizes above are unscaled
				// local values.
				obs.height = (bot.y - top.y) * go.transform.lossyScale.y;

				return obs;
			}
		}

		for(int i = 0; i < go.transform.childCount; i++)
		{
			OBS obs = FindObstacle(go.transform.GetChild(i).gameObject, idx);
			if(obs != null)
			{
				return obs;
			}
		}

		return null;
	}

	private void OnGUI()
	{
		if(lstObs.Count == 0) return;

		float flightDist = SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.GetHeroineFlightDistance();
		float right = flightDist + rightDist;
		float vOffset = 0.0f;

		if(SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.verticalEnable == true)
		{
			vOffset = mapCamera.transform.position.y * vScale;
		}

		for(int i = 0; i < lstObs.Count; i++)
		{
			OBS obs = lstObs[i];

			// Obstacles that have passed the right edge are gathered here and removed after the
			// loop so the indices stay valid.
			if(obs.x < right)
			{
				lstRmv.Add(i);
				continue;
			}

			float dist = obs.x - right;
			// Fades in as the obstacle nears: at dist 150 alpha is (200-150)/200 = 0.25, and at
			// dist 0 it is 1.
			float alpha = (ALERT_DIST - dist) / ALERT_DIST;
			GUI.color = new Color(1, 0, 0, alpha);
			GUI.Box(new Rect(left, obs.y - obs.height / 2 + vOffset, BOX_WIDTH, obs.height), string.Format("{0:F1}", dist));
		}

		if(lstRmv.Count > 0)
		{
			// Removes back to front so earlier removals do not shift indices still to be removed.
			for(int i = lstRmv.Count - 1; i >= 0; i--)
			{
				lstObs.RemoveAt(lstRmv[i]);
			}
			lstRmv.Clear();
		}
	}

#endregion
}
