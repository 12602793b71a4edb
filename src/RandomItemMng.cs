/*
 * Keeps pools of pre-built item and obstacle objects for a race and picks random items by race
 * rank from percentage tables. Initiate must run after MapMng has its item-rate sets. It turns
 * each rank's percentages into a 100-entry lookup row, builds four inactive copies of every item
 * and special item, and has each SpawnObj build its slot pool. GetRandomItemIndex draws an index
 * and GetRandomItem hands out the next pooled copy for it. SpawnObject and SpawnObjectsByPositions
 * take slots from a SpawnObj, and collisions route back through OnSpawnObjectCollision to free
 * them. EndGame drops every pool and destroys the source objects.
 */
using UnityEngine;
using DefineUtils;

public class RandomItemMng : SingletonSubjectMonoBehaviour<RandomItemMng, RandomItemMng.Event> {
	public enum Event {
		LoadedItemSources
	}
	
	public const string FILENAME = "RandomItemMng";

	[System.Serializable]
	public class SpawnObj {
		public GameObject obj;
		public int slotNum = 0;
		public bool checkEnable;
		public int alertIndex;
		public bool alertMinimapLeft;
		public bool alertMinimapRight;

		[System.NonSerialized]
		public GameObject[] arObj = null;
		[System.NonSerialized]
		public ObstacleObject[] arObstacle = null;
		[System.NonSerialized]
		public bool[] arEnabled = null;
		[System.NonSerialized]
		public int[] arId;
		[System.NonSerialized]
		public int curIdx;

		public string objName;

		public SpawnObj(int slot) {
			this.slotNum = slot;
		}

		/// <summary>
		/// Leaves every array null when slotNum is 0 or obj is unset. Each copy's callbackParam
		/// packs itemIdx * 1000 + slot, so item 2, slot 7 gives 2007. Decoding it needs slotNum to
		/// stay below 1000.
		/// </summary>
		public void Initiate(Transform parent, ObstacleObject.onCollision callback, int itemIdx) {
			this.curIdx = 0;
			if (this.slotNum > 0 && this.obj != null) {
				this.arObj = new GameObject[this.slotNum];
				this.arObstacle = new ObstacleObject[this.slotNum];
				this.arId = new int[this.slotNum];
				if (this.checkEnable) {
					this.arEnabled = new bool[this.slotNum];
				}
				for (uint i = 0; i < this.slotNum; i++) {
					this.arObj[i] = BuddyUtil.CreateGameObject(this.obj.name, parent, false, this.obj, -2, null, false);
					this.arObstacle[i] = this.arObj[i].GetComponent<ObstacleObject>();
					if (this.arObstacle[i] != null) {
						if (this.checkEnable) {
							this.arObstacle[i].collisionCallback = callback;
							this.arObstacle[i].callbackParam = (int)((itemIdx * 1000) + i);
						}
						this.arObstacle[i].ChangeCollisionFunction(false);
					}
					if (checkEnable) {
						this.arEnabled[i] = true;
					}
					// Copies start inactive; SpawnObjectsByPositions activates them, and
					// SpawnObject returns them still inactive.
					this.arObj[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Only grows the pool. Existing slots keep their objects and busy flags, and curIdx is
		/// unchanged. New slots are built as in Initiate, taking their parent and callback from
		/// slot 0, so Initiate must already have built at least one slot. Growing from 4 to 6 adds
		/// slots 4 and 5 with params itemIdx * 1000 + 4 and + 5.
		/// </summary>
		public void BiggerResize(int newSlotNum, int itemIdx) {
			if (newSlotNum <= this.slotNum) {
				Debug.LogWarning("Too low size. previous size: " + this.slotNum + ", new size: " + newSlotNum + ", obj: " + (this.obj != null ? this.obj.name : "null"));
				return;
			}
			int prevSlot = this.slotNum;
			this.slotNum = newSlotNum;
			System.Array.Resize(ref this.arObj, this.slotNum);
			System.Array.Resize(ref this.arId, this.slotNum);
			System.Array.Resize(ref this.arObstacle, this.slotNum);
			if (this.checkEnable) {
				System.Array.Resize(ref this.arEnabled, this.slotNum);
			}
			Transform parent = this.arObj[0].transform.parent;
			ObstacleObject.onCollision callback = this.arObstacle != null && this.arObstacle.Length > 0 ? this.arObstacle[0].collisionCallback : null;
			for (int i = prevSlot; i < this.slotNum; i++) {
				this.arObj[i] = BuddyUtil.CreateGameObject(this.obj.name, parent, false, this.obj, -2, null, false);
				this.arObstacle[i] = this.arObj[i].GetComponent<ObstacleObject>();
				if (this.arObstacle[i] != null) {
					if (this.checkEnable) {
						this.arObstacle[i].collisionCallback = callback;
						this.arObstacle[i].callbackParam = (itemIdx * 1000) + i;
					}
					this.arObstacle[i].ChangeCollisionFunction(false);
				}
				if (checkEnable) {
					this.arEnabled[i] = true;
				}
				this.arObj[i].SetActive(false);
			}
		}

		/// <summary>
		/// With checkEnable, scans forward from curIdx and wraps to find a free slot. With 4 slots,
		/// curIdx 3, and slots 3 and 0 busy but 1 free, curIdx becomes 1. If every slot is busy, it
		/// logs a warning and reuses the slot at curIdx anyway. Without checkEnable it is plain
		/// round robin. The slot is reset, owner and id are stored, and curIdx then moves one past
		/// it.
		/// </summary>
		public GameObject GetObject(Character owner, int id) {
			if (this.checkEnable) {
				bool foundSlot = false;
				for (int i = 0; i < this.slotNum; i++) {
					if (this.arEnabled[(this.curIdx + i) % slotNum]) {
						this.curIdx = (this.curIdx + i) % slotNum;
						foundSlot = true;
						break;
					}
				}
				if (!foundSlot) {
					Debug.LogWarning("All object using!! obj: " + this.obj);
				}
				this.arEnabled[this.curIdx] = false;
			}

			GameObject result = this.arObj[this.curIdx];
			if (this.arObstacle[this.curIdx] != null) {
				this.arObstacle[this.curIdx].Reset();
				this.arObstacle[this.curIdx].ownerCharacter = owner;
				this.arObstacle[this.curIdx].itemId = id;
			}

			// play particle
			if (result.particleSystem != null) {
				result.particleSystem.Play();
			}
			this.arId[this.curIdx] = id;

			this.curIdx++;
			if (this.curIdx >= this.slotNum) {
				this.curIdx = 0;
			}

			return result;
		}

		/// <summary>
		/// Picks a slot the same way as the other overload. It also places the object: through
		/// ObstacleObject.SetPosition when the copy has one, otherwise by setting the local
		/// position. It returns the chosen slot in idx so the caller can later pass it to Restore.
		/// </summary>
		public GameObject GetObject(Character owner, Vector3 pos, int id, out int idx) {
			if (this.checkEnable) {
				bool foundSlot = false;
				for (int i = 0; i < this.slotNum; i++) {
					if (this.arEnabled[(this.curIdx + i) % slotNum]) {
						this.curIdx = (this.curIdx + i) % slotNum;
						foundSlot = true;
						break;
					}
				}
				if (!foundSlot) {
					Debug.LogWarning("All object using!! obj: " + this.obj);
				}
				this.arEnabled[this.curIdx] = false;
			}
			
			GameObject result = this.arObj[this.curIdx];
			if (this.arObstacle[this.curIdx] != null) {
				this.arObstacle[this.curIdx].Reset();
				this.arObstacle[this.curIdx].SetPosition(pos);
				this.arObstacle[this.curIdx].ownerCharacter = owner;
				this.arObstacle[this.curIdx].itemId = id;
			}
			else {
				result.transform.localPosition = pos;
			}
			
			// play particle
			if (result.particleSystem != null) {
				result.particleSystem.Play();
			}
			this.arId[this.curIdx] = id;
			idx = this.curIdx;
			
			this.curIdx++;
			if (this.curIdx >= this.slotNum) {
				this.curIdx = 0;
			}
			
			return result;
		}

		/// <summary>
		/// Hides the slot's object and, under checkEnable, marks it free so the next scan can
		/// choose it.
		/// </summary>
		public void Restore(int slotIdx) {
			this.arObj[slotIdx].SetActive(false);
			if (this.checkEnable) {
				this.arEnabled[slotIdx] = true;
			}
		}
		
		/// <summary>
		/// Drops this pool's references to the copies without destroying them. slotNum, curIdx and
		/// arId are left as they are.
		/// </summary>
		public void Destroy() {
			if (this.arObj != null) {
				for (int i = 0; i < this.slotNum; i++) {
					this.arObj[i] = null;
					this.arObstacle[i] = null;
				}
				this.arObj = null;
				this.arObstacle = null;
			}
			this.arEnabled = null;
		}
	}

	/// <summary>
	/// Becomes true at the end of Initiate; BiggerResizeItem uses it to choose between recording a
	/// size and growing a live pool.
	/// </summary>
	public bool initiated {
		get;
		private set;
	}

	/// <summary>
	/// Replaced by the rate table's row length when the two differ.
	/// </summary>
	public int itemNum = ToyRaceUtil.NUM_ITEM;
	public ItemObject[] items = new ItemObject[ToyRaceUtil.NUM_ITEM];
	public ItemObject[] specialItems;
	public SpawnObj[] spawnObjects;
	/// <summary>
	/// Four pooled copies per item and special item, each with a cursor into its four copies.
	/// </summary>
	protected ItemObject[][] prepareItems = null;
	protected ItemObject[][] prepareSpecItems = null;
	protected int[] prepareItemsIdx = null;
	protected int[] prepareSpecItemsIdx = null;
	/// <summary>
	/// Indexed as [rate set][rank 0..3][item], holding the percentages copied from MapMng.
	/// </summary>
	private int[][][] itemRateDataTable;
	/// <summary>
	/// Same outer shape, but each rank row is expanded to 100 entries that each hold an item index,
	/// so one draw in 0..99 picks an item.
	/// </summary>
	private int[][][] itemRateTable;

	/// <summary>
	/// Flags per item index; GetRandomItemIndex draws again while it lands on a disabled item.
	/// </summary>
	public bool[] itemEnabled = new bool[ToyRaceUtil.NUM_ITEM] {true, true, true, true, true, true, true, true, true, true, true};

	/// <summary>
	/// Z used for positioned spawns. It drops by 0.1 per SpawnObjectsByPositions call, giving -5.0,
	/// -5.1, -5.2 and so on.
	/// </summary>
	private float spawnPositionZ = -5.0f;

	public void Initiate() {
		// make data table
		this.itemRateDataTable = new int[SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arItemRate.Length][][];
		for (int i = 0; i < SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arItemRate.Length; i++) {
			this.itemRateDataTable[i] = new int[4][];
			this.itemRateDataTable[i][0] = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arItemRate[i].arRank1;
			this.itemRateDataTable[i][1] = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arItemRate[i].arRank2;
			this.itemRateDataTable[i][2] = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arItemRate[i].arRank3;
			this.itemRateDataTable[i][3] = SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arItemRate[i].arRank4;
		}

		this.itemRateTable = new int[SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arItemRate.Length][][];
		for (int r = 0; r < SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.arItemRate.Length; r++) {
			this.itemRateTable[r] = new int[4][];
			// The length is taken from the rank 1 row, and the other three rows are read with the
			// same length.
			int len = this.itemRateDataTable[r][0].Length;
			if (this.itemNum != len) {
				Debug.LogError("Invalid item num: " + this.itemNum + ", table len: " + len + ", idx: " + r);
				this.itemNum = len;
			}
			// Each rank row's percentages must add up to 100. Rates [50, 30, 20] fill entries
			// 0..49 with 0, 50..79 with 1 and 80..99 with 2. A sum over 100 writes past the row
			// and throws. A sum under 100 leaves the trailing entries at their default 0, which is
			// item 0.
			for (int i = 0; i < 4; i++) {
				this.itemRateTable[r][i] = new int[100];
				int currentIdx = 0;
				int prevIdx = 0;
				for (int j = 0; j < len; j++) {
					for (int k = 0; k < this.itemRateDataTable[r][i][j]; k++) {
						this.itemRateTable[r][i][k + prevIdx] = currentIdx;
					}
					currentIdx++;
					prevIdx += this.itemRateDataTable[r][i][j];
				}
			}
		}

		// prepare item objects
		if (this.items != null && this.items.Length > 0) {
			this.prepareItems = new ItemObject[this.items.Length][];
			this.prepareItemsIdx = new int[this.items.Length];
			for (int i = 0; i < this.items.Length; i++) {
				this.prepareItems[i] = new ItemObject[4];
				this.prepareItemsIdx[i] = 0;
				for (int j = 0; j < 4; j++) {
					GameObject obj = BuddyUtil.CreateGameObject(this.items[i].name, this.transform, false, this.items[i].gameObject, -1, null, false);
					this.prepareItems[i][j] = obj.GetComponent<ItemObject>();
					obj.SetActive(false);
				}
			}
		}
		// prepare special item objects
		if (this.specialItems != null && this.specialItems.Length > 0) {
			this.prepareSpecItems = new ItemObject[this.specialItems.Length][];
			this.prepareSpecItemsIdx = new int[this.specialItems.Length];
			for (int i = 0; i < this.specialItems.Length; i++) {
				this.prepareSpecItems[i] = new ItemObject[4];
				this.prepareSpecItemsIdx[i] = 0;
				for (int j = 0; j < 4; j++) {
					GameObject obj = BuddyUtil.CreateGameObject(this.specialItems[i].name, this.transform, false, this.specialItems[i].gameObject, -1, null, false);
					this.prepareSpecItems[i][j] = obj.GetComponent<ItemObject>();
					obj.SetActive(false);
				}
			}
		}

		// prepare spawn objects
		if (this.spawnObjects != null && this.spawnObjects.Length > 0) {
			Transform parent = this.transform;
			for (int i = 0; i < this.spawnObjects.Length; i++) {
				SpawnObj obj = this.spawnObjects[i];
				obj.Initiate(parent, OnSpawnObjectCollision, i);
			}
		}

		this.initiated = true;
	}

	/// <summary>
	/// Undoes the packing from SpawnObj.Initiate: 2007 gives object 2 and slot 7.
	/// </summary>
	private void OnSpawnObjectCollision(ObstacleObject obstacle, object param) {
		int intParam = (int)param;
		int objectIdx = intParam / 1000;
		int slotIdx = intParam % 1000;
		RestoreSpawnObject(objectIdx, slotIdx, obstacle.gameObject);
	}

	/// <summary>
	/// Frees the slot so the pool can hand it out again.
	/// </summary>
	public void RestoreSpawnObject(int itemIdx, int slotIdx, GameObject obj) {
		this.spawnObjects[itemIdx].Restore(slotIdx);
	}

	/// <summary>
	/// The returned object is still inactive. A minimap alert fires when alertMinimapLeft or
	/// alertMinimapRight is set and MinimapMng exists.
	/// </summary>
	public GameObject SpawnObject(int id, int idx, Character owner) {
		// Logs and returns null for an index outside spawnObjects.
		if (idx < 0 || this.spawnObjects == null || idx >= this.spawnObjects.Length) {
			Debug.LogError("Overflow spawn object index: " + idx + ", len: " + (this.spawnObjects != null ? this.spawnObjects.Length.ToString() : "null"));
			return null;
		}
		
		GameObject obj = this.spawnObjects[idx].GetObject(owner, id);
		
		if (obj != null) {
			if ((this.spawnObjects[idx].alertMinimapLeft || this.spawnObjects[idx].alertMinimapRight) &&
			    SingletonMonoBehaviour<MinimapMng>.Instance != null) {
				SingletonMonoBehaviour<MinimapMng>.Instance.Alert(obj, this.spawnObjects[idx].alertIndex, 
				                                                  this.spawnObjects[idx].alertMinimapLeft,
				                                                  this.spawnObjects[idx].alertMinimapRight, true);
			}
		}
		
		return obj;
	}

	/// <summary>
	/// Takes one slot per position, places it at (x, y, spawnPositionZ), activates it and raises
	/// the optional minimap alert. The slot indices and objects go to item so it can restore them
	/// later. An empty positions array still passes empty arrays and still lowers the z.
	/// </summary>
	public void SpawnObjectsByPositions(int id, int idx, Character owner, ItemObject item, Vector2[] positions) {
		if (idx < 0 || this.spawnObjects == null || idx >= this.spawnObjects.Length) {
			Debug.LogError("Overflow spawn object index: " + idx + ", len: " + (this.spawnObjects != null ? this.spawnObjects.Length.ToString() : "null"));
			return;
		}

		if (positions == null) {
			return;
		}

		int posNum = positions.Length;
		GameObject[] objs = new GameObject[posNum];
		Vector2 pos;
		int[] indices = new int[posNum];
		for (int i = 0; i < posNum; i++) {
			pos = positions[i];
            objs[i] = this.spawnObjects[idx].GetObject(owner, new Vector3(pos.x, pos.y, spawnPositionZ), id, out indices[i]);

				if (objs[i] != null) {
					objs[i].SetActive(true);
					if ((this.spawnObjects[idx].alertMinimapLeft || this.spawnObjects[idx].alertMinimapRight) &&
					    SingletonMonoBehaviour<MinimapMng>.Instance != null) {
						SingletonMonoBehaviour<MinimapMng>.Instance.Alert(objs[i], this.spawnObjects[idx].alertIndex, 
						                                                  this.spawnObjects[idx].alertMinimapLeft,
						                                                  this.spawnObjects[idx].alertMinimapRight, true);
					}
				}
		}
		if (item != null) {
			item.SetSpawnedObjects(indices, objs, idx);
		}

		// Each later batch sits 0.1 lower on z than the one before.
		this.spawnPositionZ -= 0.1f;
	}

	/// <summary>
	/// Before Initiate this only sets slotNum, so Initiate builds that many slots, larger or
	/// smaller. Afterwards it calls BiggerResize, which only grows the pool and logs a warning for
	/// a size that is not larger.
	/// </summary>
	public void BiggerResizeItem(int idx, int itemSize) {
		if (idx < 0 || this.spawnObjects == null || idx >= this.spawnObjects.Length) {
			Debug.LogError("Overflow spawn object index: " + idx + ", len: " + (this.spawnObjects != null ? this.spawnObjects.Length.ToString() : "null"));
			return;
		}

		if (!this.initiated) {
			this.spawnObjects[idx].slotNum = itemSize;
			return;
		}
		this.spawnObjects[idx].BiggerResize(itemSize, idx);
	}

	/// <summary>
	/// charIdx selects the rate set and the 1-based ranking selects the row. Random.Range(0, 100)
	/// returns 0..99, which matches the 100 row entries. The draw repeats while the item is
	/// disabled, so the row must give a nonzero rate to at least one enabled item. Returns -1 when
	/// items is empty, the rank is out of range, or the result has no item.
	/// </summary>
	public int GetRandomItemIndex(Character character, int charIdx) {
		if (this.items != null && this.items.Length > 0) {
			int rank = character.ranking;
			// Rank is checked against the 4 rank rows of the rate set.
			if (rank <= 0 || rank > this.itemRateTable[charIdx].Length) {
				Debug.LogError("Ranking system error!! character: " + character.name + ", player: " + character.playerName + ", ranking: " + rank + ", len: " + this.itemRateTable[charIdx].Length);
				return -1;
			}
			int itemIdx;
			do {
				int[] rankTable = this.itemRateTable[charIdx][rank - 1];
				int rand = UnityEngine.Random.Range(0, 100);
				itemIdx = rankTable[rand];
			} while (!itemEnabled[itemIdx]);

			if (this.items == null || itemIdx >= this.items.Length) {
				Debug.LogError("Item system error!! itemIdx: " + itemIdx + ", len: " + (this.items == null ? "null" : this.items.Length.ToString()));
				return -1;
			}
			return itemIdx;
		}
		return -1;
	}

	/// <summary>
	/// When checkSpecItem is set and specialItemIdxTable maps itemIdx to a nonnegative entry, one
	/// roll in 0..99 against rate.percent decides the special item. A percent of 25 wins on 0..24.
	/// Otherwise the regular copy comes from the item's cursor. itemIdx must be a valid item index,
	/// not the -1 from a failed GetRandomItemIndex.
	/// </summary>
	public ItemObject GetRandomItem(Character character, int itemIdx, bool checkSpecItem, out bool isSpecItem) {
		ItemObject item = null;
		isSpecItem = false;
		if (checkSpecItem) {
			if (character.specialItemIdxTable != null && character.specialItemIdxTable[itemIdx] >= 0) {
				if (this.prepareSpecItems != null) {
					// decide special item
					SpecialItemRate rate = character.source.specialItemRate[character.specialItemIdxTable[itemIdx]];
					int rand = UnityEngine.Random.Range(0, 100);
					if (rand < rate.percent && rate.specialItemIdx >= 0 && rate.specialItemIdx < this.prepareSpecItems.Length) {
						int specIdx = prepareSpecItemsIdx[rate.specialItemIdx];
						item = prepareSpecItems[rate.specialItemIdx][specIdx];
						this.prepareSpecItemsIdx[rate.specialItemIdx]++;
						// The cursor cycles through the four copies, so each copy comes back every
						// fourth call for the same special item.
						if (this.prepareSpecItemsIdx[rate.specialItemIdx] >= 4) {
							this.prepareSpecItemsIdx[rate.specialItemIdx] = 0;
						}
						isSpecItem = true;
					}
				}
			}
		}

		if (item == null) {
			// get prepared item
			int idx = this.prepareItemsIdx[itemIdx];
			item = this.prepareItems[itemIdx][idx];
			this.prepareItemsIdx[itemIdx]++;
			// Same four-copy cycle for regular items; copies are handed out again without an
			// in-use check.
			if (this.prepareItemsIdx[itemIdx] >= 4) {
				this.prepareItemsIdx[itemIdx] = 0;
			}
		}

		return item;
	}

	/// <summary>
	/// Clears the pool references first and calls SpawnObj.Destroy while spawnObjects still exists,
	/// then destroys the source objects and nulls their arrays. The pooled copies stay children of
	/// this object's transform.
	/// </summary>
	public void EndGame() {
		// destroy prepared item objects
		if (this.prepareItems != null) {
			for (int i = 0; i < this.prepareItems.Length; i++) {
				for (int j = 0; j < this.prepareItems[i].Length; j++) {
					this.prepareItems[i][j] = null;
				}
				this.prepareItems[i] = null;
			}
			this.prepareItems = null;
		}
		// destroy prepared special item objects
		if (this.prepareSpecItems != null) {
			for (int i = 0; i < this.prepareSpecItems.Length; i++) {
				for (int j = 0; j < this.prepareSpecItems[i].Length; j++) {
					this.prepareSpecItems[i][j] = null;
				}
				this.prepareSpecItems[i] = null;
			}
			this.prepareSpecItems = null;
		}
		// destroy prepared spawn objects
		if (this.spawnObjects != null) {
			for (int i = 0; i < this.spawnObjects.Length; i++) {
				this.spawnObjects[i].Destroy();
			}
		}

		this.prepareItemsIdx = null;
		this.prepareSpecItemsIdx = null;

		this.itemRateDataTable = null;
		this.itemRateTable = null;

		if (this.items != null) {
			for (int i = 0; i < this.items.Length; i++) {
				// Passing true to DestroyImmediate also allows destroying asset objects, so
				// referenced prefab assets are removed as well.
				GameObject.DestroyImmediate(this.items[i].gameObject, true);
			}
			this.items = null;
		}
		if (this.specialItems != null) {
			for (int i = 0; i < this.specialItems.Length; i++) {
				GameObject.DestroyImmediate(this.specialItems[i].gameObject, true);
			}
			this.specialItems = null;
		}
		if (this.spawnObjects != null) {
			for (int i = 0; i < this.spawnObjects.Length; i++) {
				GameObject.DestroyImmediate(this.spawnObjects[i].obj, true);
			}
			this.spawnObjects = null;
		}
	}

	protected override void OnDestroy () {
	    base.OnDestroy();
	}
}
