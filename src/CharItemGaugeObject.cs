using UnityEngine;
using System;
using System.Collections.Generic;

public class CharItemGaugeObject : MonoBehaviour {
	List<CharItemThief> lstThief = new List<CharItemThief>();
	
	public Character owner { get; set; }
	public ItemObject item { get; protected set; }

	/// <summary>
	/// Returns false when the first waiting thief took the item; the gauge is then left empty, the
	/// target's StoleItem took that thief off the list and the others keep waiting.
	/// </summary>
	public bool SetItem(ItemObject _item, int itemId) {
		item = _item;
		if (item != null && IsHasThief()) {
			lstThief[0].StealItem(item, itemId);
			item = null;
			return false;
		}
		else { 
			return true;
		}
	}

	/// <summary>
	/// Sets the item without the thief check, used when a stolen item is handed back to its owner.
	/// </summary>
	public void ForceSetItem(ItemObject _item) {
		item = _item;
	}

	public void AddThief(CharItemThief thief) {
		if (lstThief.Contains(thief)) {
			Debug.LogWarning("Already added thief: " + thief.owner.name);
			return;
		}
		lstThief.Add(thief);

		// A thief arriving while an item is held takes it at once, so the item never sits in a
		// gauge with a thief waiting.
		if (item != null) {
			thief.StealItem(item, item.baseItemId);
			item = null;
		}
	}

	public void RemoveThief(CharItemThief thief) {
		if (!lstThief.Contains(thief)) {
			Debug.LogError("Item thief system error!! Not contains");
			return;
		}
		lstThief.Remove(thief);
	}

	public bool IsHasThief() {
		return lstThief.Count > 0;
	}

	void OnDestroy() {
		owner = null;
		item = null;
		if (lstThief != null) {
			lstThief.Clear();
			lstThief = null;
		}
	}
}
