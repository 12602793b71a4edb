/*
 * Shows race progress on a minimap. Each player's icon slides along a horizontal bar by flight
 * distance over the map distance, icons are re-layered by distance, and edge markers warn about
 * tracked objects outside the player camera's view. Initiate must run first: it sizes the bar from
 * the camera and screen, copies the players from PlayMng, builds pools of alert markers and picks
 * one of three look routines into lookFunc. Until then Update does nothing; after that, each frame
 * it slides the icon group in, sorts the icons, times out attack highlights and calls lookFunc.
 * Alert and RegistToLookAlert add LookObjects to a shared list that the look routine walks and
 * prunes, and an alert count starts a warning sound at the first counted marker and stops it at
 * zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MinimapMng : SingletonMonoBehaviour<MinimapMng> {
	public const string FILENAME = "MinimapMng";

	/// <summary>
	/// SortPlayers swaps two icons only when one leads by more than this many distance units, so
	/// icons within 10 of each other keep their current layer order.
	/// </summary>
	private const float LERP_DISTANCE = 10f;
	/// <summary>
	/// Count of tick marks spaced evenly between the bar ends; with 3, they split the bar into 4
	/// equal parts.
	/// </summary>
	private const int NIDDLE_NUM = 3;
	/// <summary>
	/// The icon group starts this far below its resting y and rises to it over SHOW_TIME seconds.
	/// </summary>
	private const float SHOW_MOVE_LEN = 10f;
	private const float SHOW_TIME = 0.5f;

	public Sprite[] characterSprite;
	public GameObject[] alertSources;
	public Transform playerGroup;
	public MinimapPlayer[] minimapPlayers;
	public Transform bar_LeftEnd;
	public Transform bar_RightEnd;
	public Transform bar_bar;
	/// <summary>
	/// Must hold at least NIDDLE_NUM transforms, because Initiate indexes each of them.
	/// </summary>
	public Transform[] niddles = new Transform[NIDDLE_NUM];
	public float yPosition = 3f;
	public int maxAlertNum = 30;
	public float maxAlertXPadding = 5f;
	public float alertDistance = 50f;
	/// <summary>
	/// Selects the look routine in Initiate; when false, RegistToLookAlert returns null and Alert
	/// shows its marker at once.
	/// </summary>
	public bool tempUseDistance = true;
	public float alertYGap = 3f;
	/// <summary>
	/// Multiplied by the camera aspect and the bar's share of the screen width to give the bar's x
	/// scale.
	/// </summary>
	public float bottomBarVertMaxSize = 392f;
	public Transform rankDummy;

	public bool initiated { get; protected set; }

	/// <summary>
	/// Flight distance at which an icon reaches the right end of its track.
	/// </summary>
	private float mapDistance;
	private float startPosition;
	private float startXPosition;
	/// <summary>
	/// Span of the icon track; startXPosition is its left end, centred on zero.
	/// </summary>
	private float minimapWidth;
	private float mapScreenWidth;
	/// <summary>
	/// Width used to pin alert markers to the left and right edges; it is rescaled when the
	/// viewport is letterboxed.
	/// </summary>
	private float minimapScreenWidth;
	/// <summary>
	/// Ratio of this camera's orthographic size to the map camera's, used to bring map y values
	/// into minimap space.
	/// </summary>
	private float alertYScale;
	private Character[] players;
	private float[] curTime;
	private float[] attackTime;
	private bool[] attacked;
	/// <summary>
	/// One row per alert source, each a pool of maxAlertNum markers whose slot 0 is the source
	/// object itself.
	/// </summary>
	private Transform[][] alertObjs;
	private List<LookObject> lstLookObjs;
	/// <summary>
	/// Collects entries during enumeration, because a List's enumerator throws if the list is
	/// changed mid-walk.
	/// </summary>
	private List<LookObject> lstRemoveLookObj;
	/// <summary>
	/// One ring index shared by every source's row; it wraps to 0 after maxAlertNum - 1.
	/// </summary>
	private int curAlertIdx;
	/// <summary>
	/// Number of LookObjects whose alerting flag is set.
	/// </summary>
	private int alertCount;
	private int minimapPlayerSpriteCnt;
	private int playerNum;
	/// <summary>
	/// Reordered by SortPlayers for layering, while minimapPlayers stays indexed like players.
	/// </summary>
	private MinimapPlayer[] copiedMinimapPlayers;
	private LookFunc lookFunc;
	private Transform mapCameraTrs;
	private float ortho;
	/// <summary>
	/// Resting world y of the icon group, the bottom edge of this camera's view.
	/// </summary>
	private float fixedShowPos;
	/// <summary>
	/// Latched once the heroine's flight distance first becomes non-negative, which starts the
	/// slide-in.
	/// </summary>
	private bool inMap;
	private bool showMinimap = false;
	private float curShowTime = 0f;

	public void Initiate() {
		mapDistance = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.mapDistance;
		startPosition = 0f;

		// Visible world width; for example, ortho 5 at 16:9 gives 17.78.
		ortho = camera.orthographicSize;
		minimapScreenWidth = mapScreenWidth = ortho * 2f * camera.aspect;
		// On a 1920-pixel screen pad is 288 and halfBarPad 344, so with a full-width viewport
		// barXPad is about 0.179 and the icon track is about 11.41 wide, starting at -5.71.
		int pad = ((int)(Screen.width / 2f * 0.30f));
		int halfBarPad = pad + 56;
		float barXPad = halfBarPad / (float)camera.pixelWidth;
		minimapWidth = mapScreenWidth - (mapScreenWidth * barXPad * 2);
		startXPosition = -minimapWidth / 2f;
		// The bar ends use pad alone: 288/1920 is 0.15, so the bar spans 12.44 and its left end
		// sits at -6.22, 56 pixels further out than the icon track on each side.
		barXPad = pad / (float)camera.pixelWidth;
		float xMaxSize = (mapScreenWidth - (mapScreenWidth * barXPad * 2));
		float xPosition = -xMaxSize / 2f;

		// With a 0.7 width share and 16:9 aspect, scale.x is 392 * 1.778 * 0.7 - 6, about 482.
		float xSizeVert = xMaxSize / minimapScreenWidth;
		float barVertScale = bottomBarVertMaxSize * camera.aspect;
		var scale = bar_bar.localScale;
		scale.x = ((barVertScale * xSizeVert) - 6f);
		bar_bar.localScale = scale;
		var pos = bar_LeftEnd.localPosition;
		pos.x = xPosition;
		bar_LeftEnd.localPosition = pos;
		bar_bar.gameObject.SetActive(true);
		bar_LeftEnd.gameObject.SetActive(true);

		// The same position is mirrored to place the right end at +6.22.
		pos.x *= -1;
		bar_RightEnd.localPosition = pos;
		bar_RightEnd.gameObject.SetActive(true);

		// Ticks divide the span between the ends into NIDDLE_NUM + 1 parts; a 12.44 span puts them
		// at -3.11, 0 and 3.11.
		float niddlePad = (pos.x * 2) / (NIDDLE_NUM + 1);
		for (int i = 0; i < NIDDLE_NUM; i++) {
			var niddlePos = niddles[i].localPosition;
			niddlePos.x = -(pos.x) + (niddlePad * (i + 1));
			niddles[i].localPosition = niddlePos;
			niddles[i].gameObject.SetActive(true);
		}

		alertYScale = ortho / SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.ortho;
		mapScreenWidth /= alertYScale;

		// The arrays are sized by PlayMng.playerNum, and Array.Copy copies the first playerNum
		// references.
		players = new Character[SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum];
		curTime = new float[SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum];
		attacked = new bool[SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum];
		attackTime = new float[SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum];
		Array.Copy(SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.players, players, SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.playerNum);
		// The renderer count of entry 0 is the layer step, so each icon's renderers get their own
		// band of sortingOrder values.
		minimapPlayerSpriteCnt = minimapPlayers[0].arSpriteRenderer.Length;
		playerNum = players.Length;
		if (minimapPlayers.Length < playerNum) {
			Debug.LogError("Need more minimap player source. minimap player: " + minimapPlayers.Length + ", players: " + playerNum);
		}

		copiedMinimapPlayers = new MinimapPlayer[playerNum];
		Array.Copy(minimapPlayers, copiedMinimapPlayers, playerNum);

		// The screen's bottom-centre point gives the resting y; the group is first placed
		// SHOW_MOVE_LEN below it.
		var showPos = new Vector3(Screen.width / 2f, 0f, 0f);
		showPos = camera.ScreenToWorldPoint(showPos);
		fixedShowPos = showPos.y;
		showPos.y -= SHOW_MOVE_LEN;
		showPos.z = 0f;
		playerGroup.position = showPos;

		for (int i = 0; i < playerNum; i++) {
			Sprite playerSprite = null;
			// The icon is the first sprite whose name equals the character name under
			// string.Compare's case-sensitive, culture-aware comparison.
			for (int j = 0; j < characterSprite.Length; j++) {
				if (string.Compare(characterSprite[j].name, players[i].source.characterName) == 0) {
					playerSprite = characterSprite[j];
					break;
				}
			}

			// A player with no matching sprite is skipped, so its root is not activated here.
			if (playerSprite == null) {
				Debug.LogError("Failed to get character minimap icon sprite: " + players[i].source.characterName);
				continue;
			}

			minimapPlayers[i].iconRenderer.sprite = playerSprite;
			// Initial bands run downward by index; four entries with three renderers each get 12,
			// 9, 6 and 3.
			minimapPlayers[i].SetOrder((minimapPlayers.Length - i) * minimapPlayerSpriteCnt);
			minimapPlayers[i].rootTrs.gameObject.SetActive(true);
			if (players[i].isGoalin == false) {
				UpdatePlayerPos(i);
			}
		}

		Transform thisTrs = transform;
		// Slots 1 to maxAlertNum - 1 are new children of this object made from the source.
		if (alertSources != null && alertSources.Length > 0) {
			alertObjs = new Transform[alertSources.Length][];
			for (int i = 0; i < alertSources.Length; i++) {
				alertObjs[i] = new Transform [maxAlertNum];
				alertObjs[i][0] = alertSources[i].transform;
				for (int j = 1; j < maxAlertNum; j++) {
					alertObjs[i][j] = BuddyUtil.CreateGameObject ("alert", thisTrs, false, alertSources [i], -1, null, false).transform;
				}
			}
		}
		thisTrs = null;

		lstLookObjs = new List<LookObject>();
		lstRemoveLookObj = new List<LookObject>();

		initiated = true;

		if (tempUseDistance == false) {
			lookFunc = new LookFunc(LookProcess);
		} else {
			if (SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.verticalEnable == false) {
				lookFunc = new LookFunc(UseDistanceLookProcess);
			} else {
				mapCameraTrs = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.groupCamera.transform;
				lookFunc = new LookFunc(UseDistanceVertMapLookProcess);
			}
		}

		// At 4:3 or narrower, the viewport becomes a centred band with a 3:2 ratio. At 1024x768
		// the factor is 1.125, the band's height is 0.889 starting at 0.056, and the edge width
		// grows by 1.125 to match.
		if (Screen.width / (float)Screen.height <= (4f / 3f + Single.Epsilon)) {
			float minimapScreenHeight = Screen.height / (Screen.width * 2f / 3f);
			float camViewHeight = 1f / minimapScreenHeight;
			float camViewY = (1f - camViewHeight) / 2f;
			camera.rect = new Rect(0f, camViewY, 1f, camViewHeight);
			minimapScreenWidth *= minimapScreenHeight;
		}
	}

	/// <summary>
	/// Clears initiated so Update stops, then drops references. Each block checks for null first,
	/// so a second call, as OnDestroy makes after an earlier EndGame, skips them.
	/// </summary>
	public void EndGame() {
		initiated = false;
		if (copiedMinimapPlayers != null) {
			for (int i = 0; i < playerNum; i++) {
				copiedMinimapPlayers[i] = null;
			}

			copiedMinimapPlayers = null;
		}

		if (players != null) {
			for (int i = 0; i < playerNum; i++) {
				players[i] = null;
			}

			players = null;
		}

		if (alertObjs != null) {
			for (int i = 0; i < alertObjs.Length; i++) {
				alertObjs[i] = null;
			}

			alertObjs = null;
		}

		if (lstLookObjs != null) {
			lstLookObjs.Clear();
			lstLookObjs = null;
		}

		if (lstRemoveLookObj != null) {
			lstRemoveLookObj.Clear();
			lstRemoveLookObj = null;
		}

		mapCameraTrs = null;
	}

	/// <summary>
	/// Finds the player by reference and restarts its highlight timer; Update hides goAttack after
	/// time seconds.
	/// </summary>
	public void AttackedPlayer(Character character, float time = 1f) {
		int i = 0;
		for (; i < playerNum; i++) {
			if (object.ReferenceEquals(character, players[i])) {
				break;
			}
		}

		curTime[i] = 0f;
		attacked[i] = true;
		attackTime[i] = time;
		minimapPlayers[i].goAttack.SetActive(true);
	}

	/// <summary>
	/// Parks a pooled marker far off-screen and hidden; the distance look routines show it once the
	/// object comes within range. The returned handle goes to RemoveAlert.
	/// </summary>
	public LookObject RegistToLookAlert(GameObject go, int alertIndex, bool alertLeft, bool alertRight, bool autoRemove) {
		if (tempUseDistance == false) {
			return null;
		}

		if (alertObjs == null || alertIndex < 0 || alertIndex >= alertObjs.Length) {
			Debug.LogError("Overflow alert index: " + alertIndex + ", alertObjs: " + (alertObjs != null ? alertObjs.Length.ToString() : "null"));
			return null;
		}

		Transform alertObj = alertObjs[alertIndex][curAlertIdx];
		LookObject lookObj = new LookObject(go, alertIndex, curAlertIdx, alertLeft, alertRight, autoRemove);
		lstLookObjs.Add(lookObj);
		curAlertIdx++;
		if (curAlertIdx >= maxAlertNum) {
			curAlertIdx = 0;
		}
		alertObj.localPosition = new Vector3(-10000f, 0f, 0f);
		alertObj.gameObject.SetActive(false);

		return lookObj;
	}

	/// <summary>
	/// Returns null once the heroine has reached the goal. Outside distance mode the marker plays
	/// at once, parked off-screen until LookProcess pins it to an edge.
	/// </summary>
	public LookObject Alert(GameObject go, int alertIndex, bool alertLeft, bool alertRight, bool autoRemove) {
		if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.isHeroineGoalin) {
			return null;
		}

		if (tempUseDistance) {
			return RegistToLookAlert(go, alertIndex, alertLeft, alertRight, autoRemove);
		}

		if (alertObjs == null || alertIndex < 0 || alertIndex >= alertObjs.Length) {
			Debug.LogError("Overflow alert index: " + alertIndex + ", alertObjs: " + (alertObjs != null ? alertObjs.Length.ToString() : "null"));
			return null;
		}

		Transform alertObj = alertObjs[alertIndex][curAlertIdx];
		LookObject lookObj = new LookObject(go, alertIndex, curAlertIdx, alertLeft, alertRight, autoRemove);
		lstLookObjs.Add(lookObj);
		curAlertIdx++;
		if (curAlertIdx >= maxAlertNum) {
			curAlertIdx = 0;
		}
		alertObj.localPosition = new Vector3(-10000f, 0f, 0f);
		alertObj.gameObject.SetActive(true);
		alertObj.animation.Play();

		return lookObj;
	}

	/// <summary>
	/// Only flags the entry; the next look pass hides its marker, drops it from the list and, in
	/// the distance routines, lowers the count.
	/// </summary>
	public void RemoveAlert(LookObject lookObj) {
		lookObj.reservedToRemove = true;
	}

	void Update() {
		if (initiated == false) {
			return;
		}

		if (inMap == false) {
			if (SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer != null &&
				SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.heroinePlayer.GetFlightDistance() >= 0f) {
				inMap = true;
				showMinimap = true;
			}
		}

		// Halfway through, at 0.25 s, lerp is 0.5 and the group sits 5 units below its resting y.
		if (showMinimap) {
			curShowTime += Time.deltaTime;
			if (curShowTime >= SHOW_TIME) {
				showMinimap = false;
				curShowTime = SHOW_TIME;
			}

			float lerp = curShowTime / SHOW_TIME;
			float yPos = fixedShowPos - (SHOW_MOVE_LEN * (1f - lerp));
			Vector3 curPos = playerGroup.position;
			curPos.y = yPos;
			playerGroup.transform.position = curPos;
		}

		SortPlayers();

		// Counts down each attack highlight and hides it once its duration has passed.
		for (int i = 0; i < attacked.Length; i++) {
			if (attacked[i]) {
				curTime[i] += Time.deltaTime;
				if (curTime[i] >= attackTime[i]) {
					attacked[i] = false;
					attackTime[i] = 0f;
					minimapPlayers[i].goAttack.SetActive(false);
				}
			}
		}

		lookFunc();
	}

	/// <summary>
	/// Pins markers to the left or right edge at the object's scaled y while it is outside the
	/// camera view on an enabled side. Otherwise the marker stays put unless autoRemove hides it
	/// and drops the entry.
	/// </summary>
	void LookProcess() {
		if (lstLookObjs.Count == 0) {
			return;
		}

		List<LookObject>.Enumerator itor = lstLookObjs.GetEnumerator();
		float viewMin = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCameraViewLeft;
		float viewMax = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCameraViewRight;
		while (itor.MoveNext()) {
			LookObject lookObj = itor.Current;

			if (lookObj.reservedToRemove) {
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
				lstRemoveLookObj.Add(lookObj);
			} else if (lookObj.lookObj.activeSelf == false) {
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
				lstRemoveLookObj.Add(lookObj);
			} else {
				Transform alertObj = alertObjs[lookObj.alertIdx][lookObj.arrayIdx];
				if (lookObj.lookObjTrs.position.x < viewMin && lookObj.alertLeft) {
					// With an edge width of 17.78 and padding 5, the left edge x is 5 - 8.89 =
					// -3.89.
					alertObj.localPosition = new Vector3(maxAlertXPadding - minimapScreenWidth / 2f, lookObj.lookObjTrs.position.y * alertYScale, 0f);
				} else if (lookObj.lookObjTrs.position.x > viewMax && lookObj.alertRight) {
					alertObj.localPosition = new Vector3(-maxAlertXPadding + minimapScreenWidth / 2f, lookObj.lookObjTrs.position.y * alertYScale, 0f);
				} else if (lookObj.autoRemove) {
					alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
					alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
					lstRemoveLookObj.Add(lookObj);
				}
			}
		}

		if (lstRemoveLookObj.Count > 0) {
			for (int i = 0; i < lstRemoveLookObj.Count; i++) {
				lstLookObjs.Remove(lstRemoveLookObj[i]);
			}
			lstRemoveLookObj.Clear();
		}
	}

	/// <summary>
	/// Widens the view by alertDistance on each side; a view of [100, 120] with 50 gives [50, 170].
	/// Objects outside that range keep their entry but have their marker hidden and uncounted, so
	/// they can reappear later.
	/// </summary>
	void UseDistanceLookProcess() {
		if (lstLookObjs.Count == 0) {
			return;
		}

		float viewMin = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCameraViewLeft;
		float viewMax = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCameraViewRight;
		float distMin = viewMin - alertDistance;
		float distMax = viewMax + alertDistance;

		List<LookObject>.Enumerator itor = lstLookObjs.GetEnumerator();
		while (itor.MoveNext()) {
			LookObject lookObj = itor.Current;

			// Every path that hides a marker for good also releases its count, so the sound can
			// stop.
			if (lookObj.reservedToRemove) {
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
				lstRemoveLookObj.Add(lookObj);

				CheckDecreaseAlertCount(lookObj);
			} else if (lookObj.lookObj.activeSelf == false) {
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
				lstRemoveLookObj.Add(lookObj);

				CheckDecreaseAlertCount(lookObj);
			} else {
				Transform alertObj = alertObjs[lookObj.alertIdx][lookObj.arrayIdx];
				if (lookObj.lookObjTrs.position.x < distMin || lookObj.lookObjTrs.position.x > distMax) {
					alertObj.animation.Stop();
					alertObj.gameObject.SetActive(false);

					CheckDecreaseAlertCount(lookObj);

					continue;
				} else {
					// Activation is keyed on the marker being hidden, and alerting keeps the count to
					// one rise per entry until the later decrease.
					if (alertObj.gameObject.activeSelf == false) {
						alertObj.gameObject.SetActive(true);
						alertObj.animation.Play();
						if (lookObj.alerting == false) {
							lookObj.alerting = true;
							IncreaseAlertCount();
						}
					}
				}

				if (lookObj.lookObjTrs.position.x < viewMin && lookObj.alertLeft) {
					alertObj.localPosition = new Vector3(maxAlertXPadding - minimapScreenWidth / 2f, lookObj.lookObjTrs.position.y * alertYScale, 0f);
				} else if (lookObj.lookObjTrs.position.x > viewMax && lookObj.alertRight) {
					alertObj.localPosition = new Vector3(-maxAlertXPadding + minimapScreenWidth / 2f, lookObj.lookObjTrs.position.y * alertYScale, 0f);
				} else if (lookObj.autoRemove) {
					alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
					alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
					lstRemoveLookObj.Add(lookObj);

					CheckDecreaseAlertCount(lookObj);
				}
			}
		}

		if (lstRemoveLookObj.Count > 0) {
			for (int i = 0; i < lstRemoveLookObj.Count; i++) {
				lstLookObjs.Remove(lstRemoveLookObj[i]);
			}
			lstRemoveLookObj.Clear();
		}
	}

	/// <summary>
	/// Works like UseDistanceLookProcess but also follows the map camera's vertical position.
	/// </summary>
	void UseDistanceVertMapLookProcess() {
		if (lstLookObjs.Count == 0) {
			return;
		}

		float viewMin = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCameraViewLeft;
		float viewMax = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.playerCameraViewRight;
		float distMin = viewMin - alertDistance;
		float distMax = viewMax + alertDistance;

		List<LookObject>.Enumerator itor = lstLookObjs.GetEnumerator();
		while (itor.MoveNext()) {
			LookObject lookObj = itor.Current;

			if (lookObj.reservedToRemove) {
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
				lstRemoveLookObj.Add(lookObj);

				CheckDecreaseAlertCount(lookObj);
			} else if (lookObj.lookObj.activeSelf == false) {
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
				alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
				lstRemoveLookObj.Add(lookObj);

				CheckDecreaseAlertCount(lookObj);
			} else {
				Transform alertObj = alertObjs[lookObj.alertIdx][lookObj.arrayIdx];
				if (lookObj.lookObjTrs.position.x < distMin || lookObj.lookObjTrs.position.x > distMax) {
					alertObj.animation.Stop();
					alertObj.gameObject.SetActive(false);

					CheckDecreaseAlertCount(lookObj);

					continue;
				} else {
					if (alertObj.gameObject.activeSelf == false) {
						alertObj.gameObject.SetActive(true);
						alertObj.animation.Play();
						if (lookObj.alerting == false) {
							lookObj.alerting = true;
							IncreaseAlertCount();
						}
					}
				}

				Vector3 alertPos = alertObj.localPosition;
				float cameraY = mapCameraTrs.position.y;
				// Y is taken relative to the map camera and clamped within alertYGap of the top
				// and bottom; ortho 5 with gap 3 gives [-2, 2].
				alertPos.y = (lookObj.lookObjTrs.position.y - cameraY) * alertYScale;
				alertPos.y = Mathf.Min(ortho - alertYGap, Mathf.Max(-ortho + alertYGap, alertPos.y));
				if (lookObj.lookObjTrs.position.x < viewMin && lookObj.alertLeft) {
					alertPos.x = maxAlertXPadding - minimapScreenWidth / 2f;
				} else if (lookObj.lookObjTrs.position.x > viewMax && lookObj.alertRight) {
					alertPos.x = -maxAlertXPadding + minimapScreenWidth / 2f;
				} else if (lookObj.autoRemove) {
					alertObjs[lookObj.alertIdx][lookObj.arrayIdx].animation.Stop();
					alertObjs[lookObj.alertIdx][lookObj.arrayIdx].gameObject.SetActive(false);
					lstRemoveLookObj.Add(lookObj);

					CheckDecreaseAlertCount(lookObj);
					// Skips the position write for a marker that was just removed.
					continue;
				}

				alertObj.localPosition = alertPos;
			}
		}

		if (lstRemoveLookObj.Count > 0) {
			for (int i = 0; i < lstRemoveLookObj.Count; i++) {
				lstLookObjs.Remove(lstRemoveLookObj[i]);
			}
			lstRemoveLookObj.Clear();
		}
	}

	/// <summary>
	/// Together with the alerting flag, this keeps each LookObject's share of alertCount at 0 or 1.
	/// </summary>
	void CheckDecreaseAlertCount(LookObject lookObj) {
		if (lookObj.alerting) {
			lookObj.alerting = false;
			DecreaseAlertCount();
		}
	}

	/// <summary>
	/// The sound starts on the 0-to-1 step and DecreaseAlertCount stops it on the 1-to-0 step.
	/// </summary>
	void IncreaseAlertCount() {
		alertCount++;
		if (alertCount == 1) {
			SoundMng.Instance.PlayGameSound(SoundMng.GamePlaySound.MinimapAlertMissile);
		}
	}

	void DecreaseAlertCount() {
		alertCount--;
		if (alertCount == 0) {
			SoundMng.Instance.StopGameSound(SoundMng.GamePlaySound.MinimapAlertMissile);
		}
	}

	void UpdatePlayerPos(int idx) {
		// A negative distance counts as 0 and the ratio is clamped to [0, 1]; at 250 of 1000, x is
		// -5.71 + 11.41 * 0.25, about -2.86.
		minimapPlayers[idx].flightDist = Mathf.Max(0f, players[idx].GetFlightDistance());
		float lerp = minimapPlayers[idx].flightDist / mapDistance;
		lerp = Mathf.Clamp01(lerp);

		Vector3 pos = minimapPlayers[idx].rootTrs.localPosition;
		pos.x = startXPosition + minimapWidth * lerp;
		minimapPlayers[idx].rootTrs.localPosition = pos;
	}

	/// <summary>
	/// Positions every icon, then exchange-sorts the entries from index 1 onward by distance. A
	/// lead of 5 does not swap two icons but a lead of 15 does. Entry 0 is neither swapped nor
	/// re-layered here.
	/// </summary>
	void SortPlayers() {
		for (int i = 0; i < playerNum; i++) {
			UpdatePlayerPos(i);
		}

		for (int i = 1; i < playerNum - 1; i++) {
			for (int j = i + 1; j < playerNum; j++) {
				if (copiedMinimapPlayers[i].flightDist < copiedMinimapPlayers[j].flightDist - LERP_DISTANCE) {
					MinimapPlayer temp = copiedMinimapPlayers[i];
					copiedMinimapPlayers[i] = copiedMinimapPlayers[j];
					copiedMinimapPlayers[j] = temp;
				}
			}
		}

		for (int i = 1; i < playerNum; i++) {
			copiedMinimapPlayers[i].SetOrder((playerNum - i) * minimapPlayerSpriteCnt);
		}
	}


	/// <summary>
	/// Runs the base teardown, then releases this manager's references.
	/// </summary>
	protected override void OnDestroy() {
		base.OnDestroy();

		EndGame();
	}

	/// <summary>
	/// Inspector-set parts of one player's icon.
	/// </summary>
	[Serializable]
	public class MinimapPlayer {
		public Transform rootTrs;
		public SpriteRenderer iconRenderer;
		public GameObject goAttack;
		public SpriteRenderer[] arSpriteRenderer;
		/// <summary>
		/// Recomputed every frame, so it is kept out of serialized data.
		/// </summary>
		[NonSerialized] public float flightDist;

		private int prevOrder = 0;

		/// <summary>
		/// Shifts each renderer by the change in band, keeping their relative order: renderers at
		/// 0, 1 and 2 set to 9 become 9, 10 and 11, and then set to 6 become 6, 7 and 8.
		/// </summary>
		public void SetOrder(int order) {
			if (order == prevOrder) {
				return;
			}

			for (int i = 0; i < arSpriteRenderer.Length; i++) {
				SpriteRenderer sprite = arSpriteRenderer[i];
				sprite.sortingOrder += -prevOrder + order;
			}

			prevOrder = order;
		}
	}

	/// <summary>
	/// One tracked object, its marker's row (alertIdx) and pool slot (arrayIdx), and whether it
	/// currently counts toward alertCount.
	/// </summary>
	public class LookObject {
		public GameObject lookObj;
		public Transform lookObjTrs;
		public int alertIdx;
		public int arrayIdx;
		public bool alertLeft;
		public bool alertRight;
		public bool autoRemove;
		public bool reservedToRemove;
		public bool alerting;

		public LookObject(GameObject go, int idx, int arIdx, bool left, bool right, bool auto) {
			lookObj = go;
			lookObjTrs = lookObj.transform;
			alertIdx = idx;
			arrayIdx = arIdx;
			alertLeft = left;
			alertRight = right;
			autoRemove = auto;
			alerting = false;
		}
	}

	/// <summary>
	/// Shared signature of the three look routines chosen in Initiate.
	/// </summary>
	delegate void LookFunc();
}
