/*
 * Sits on a target character's item gauge, takes its item, carries it upward, then descends onto
 * the owner's gauge and restarts the item for the owner. Initiate parents it under the target
 * gauge and registers it there; StealItem puts the item under the thief and starts the StartDelay,
 * Up, DownDelay, Down sequence that FixedUpdate advances. If no item arrives within waitItemTime,
 * it unregisters, returns to the owner and deactivates. The descent waits for AllowDown, so
 * DownDelay and Down stall until it is called.
 */
using UnityEngine;

public class CharItemThief : MonoBehaviour {
	enum Status {
		WaitItem,
		StartDelay,
		Up,
		DownDelay,
		Down,
		End
	}

	public Character owner { get; protected set; }
	public Character target { get; protected set; }
	public ItemObject item { get; protected set; }
	public int baseItemId { get; protected set; }

	public float waitItemTime = 5f;
	public float downDelayTime;
	public float startUpPos = 5f;
	public float upDelayTime = 0.2f;
	public float upTime = 0.5f;
	public float upDistance = 20f;
	public float downStartDistance = 20f;
	public float downTime = 0.5f;

	public PlayMakerFSM fsm;

	Transform trs;
	/// <summary>
	/// End means idle, and FixedUpdate does nothing in this state.
	/// </summary>
	Status status = Status.End;
	float curTime;
	bool allowDown;

	public void StealItem(ItemObject _item, int itemId) {
		item = _item;
		baseItemId = itemId;
		item.StopItem();
		// The target may hand back a different item object, and the returned one is the one that
		// gets carried.
		item = target.StoleItem(item, this);
		// The thief starts startUpPos above the gauge and the item is offset by -startUpPos, so
		// the item stays at the gauge origin; with the default of 5, the thief sits at y 5 and the
		// item at local y -5.
		trs.localPosition = new Vector3(0, startUpPos, 0);
		item.trs.parent = trs;
		item.trs.localPosition = new Vector3(0, -startUpPos, 0);
		status = Status.StartDelay;
		curTime = 0;

		// The owner is notified at the moment of the theft, while the carry sequence is still
		// running.
		ReturnToOwner();
	}

	/// <summary>
	/// Registers with the target's gauge once placed on it, so a thief spawned while the target
	/// holds an item steals it during AddThief from its start height.
	/// </summary>
	public void Initiate(Character _owner, Character _target) {
		if (trs == null) {
			trs = transform;
		}
		status = Status.WaitItem;
		allowDown = false;
		owner = _owner;
		target = _target;
		trs.parent = target.source.itemGaugeDummyTrs;
		trs.localPosition = Vector3.zero;
		target.source.itemGaugeDummy.AddThief(this);
		gameObject.SetActive(true);
		curTime = 0;
		fsm.SendEvent("SPAWN");
	}

	public void AllowDown() {
		allowDown = true;
	}

	void ReturnToOwner() {
		owner.ReturnedThief(this);
	}

	void FixedUpdate () {
		switch (status) {
		case Status.WaitItem:
			curTime += Time.fixedDeltaTime;
			if (curTime >= waitItemTime) {
				curTime = 0;
				status = Status.End;
				target.source.itemGaugeDummy.RemoveThief(this);
				ReturnToOwner();
				gameObject.SetActive(false);
				owner = null;
				target = null;
				item = null;
			}
			break;
		case Status.StartDelay:
			curTime += Time.fixedDeltaTime;
			if (curTime >= upDelayTime) {
				// Subtracting rather than zeroing keeps the leftover time, and a zero upTime skips
				// Up and goes straight to DownDelay.
				curTime -= upDelayTime;
				if (upTime > float.Epsilon) {
					status = Status.Up;
				}
				else {
					status = Status.DownDelay;
				}
			}
			break;
		case Status.Up:
			curTime += Time.fixedDeltaTime;
			if (curTime >= upTime) {
				curTime -= upTime;
				// Every child, including the carried item, is hidden at the top before the thief
				// moves to the owner.
				for (int i = 0; i < trs.childCount; i++) {
					trs.GetChild(i).gameObject.SetActive(false);
				}
				status = Status.DownDelay;
			}
			else {
				Vector3 childPos = trs.localPosition;
				// Spreads upDistance evenly over upTime; with the defaults of 20 over 0.5 s, a
				// 0.02 s step rises 0.8.
				childPos.y += (upDistance * Time.fixedDeltaTime / upTime);
				trs.localPosition = childPos;
			}
			break;
		case Status.DownDelay:
			if (allowDown) {
				curTime += Time.fixedDeltaTime;
				if (curTime >= downDelayTime) {
					curTime -= downDelayTime;
					status = Status.Down;
					DownSetting();
				}
			}
			break;
		case Status.Down:
			if (allowDown) {
				curTime += Time.fixedDeltaTime;
				if (curTime >= downTime) {
					curTime = 0;
					status = Status.End;
					// The item restarts for the owner under the item id stored by StealItem.
					item.StartItem(owner, baseItemId);
					gameObject.SetActive(false);
					owner = null;
					item = null;
				}
				else {
					Vector3 childPos = trs.localPosition;
					childPos.y -= (downStartDistance * Time.fixedDeltaTime / downTime);
					trs.localPosition = childPos;
				}
			}
			break;
		}
	}

	void DownSetting() {
		trs.parent = owner.source.itemGaugeDummyTrs;
		// Restarts downStartDistance above the start height, and Down removes that distance over
		// downTime; with the defaults it goes from 25 to about 5, so the item ends near the gauge
		// origin.
		trs.localPosition = new Vector3(0, downStartDistance + startUpPos, 0);
		for (int i = 0; i < trs.childCount; i++) {
			trs.GetChild(i).gameObject.SetActive(true);
		}
	}

	void OnDestroy() {
		trs = null;
		owner = null;
		target = null;
		item = null;
	}
}
