using UnityEngine;
using System;
using System.Collections.Generic;

public class Character : TimerComponent {
	public Transform trs { get; protected set; }
	protected Controller controller = null;
	protected CameraMove cameraMove = null;
	public CharacterSource source = null;
	
	public string playerName {
		get {
			return playerData.name;
		}
	}
	public PlayerData playerData = null;
	public long UKey;

	public bool isInvincible {
		get {
			return controller.invicible;
		}
	}
	
	public bool isGoalin { get; protected set; }
	public bool isRetire { get; protected set; }
	public float goalTime { get; set; }
	public int ranking { get; set; }
	public int coin { get; protected set; }
	public bool isShield {
		get {
			return controller.shielding;
		}
	}

	public bool hasShield {
		get {
			return controller.shield > 0;
		}
	}

	bool specialItem = false;
	public int laneIdx { get; set; }
	public bool isReady { get; set; }
	public Vector3 movedVector {
		get {
			return controller.movedVector;
		}
	}
	public bool isRising {
		get {
			return controller.isRising;
		}
	}
	public float curBoosterAmount { get; protected set; }
	public bool isBooster {
		get;
		set;
	}

	public bool isThief {
		get {
			return lstThief != null && lstThief.Count > 0;
		}
	}

	public bool isSpecialStatus {
		get;
		protected set;
	}

	public float stayEnvTime {
		get;
		set;
	}

	public int starNum { get; protected set; }

	public long snsId { get; protected set; }

	public bool inPipe {
		get {
			return controller.inPipe;
		}
		set {
			controller.inPipe = value;
		}
	}
	public bool isStun {
		get {
			return controller.stun;
		}
	}

	public bool changedStayEnvTime {
		get {
			bool changed = prevStayEnvTime != (int)stayEnvTime;
			prevStayEnvTime = (int)stayEnvTime;
			return changed;
		}
	}

	/// <summary>
	/// Marks a change only when the value differs, so CheckAnimation replays only on a real state
	/// change.
	/// </summary>
	protected int curAnimationFlag {
		get {
			return animationFlag;
		}
		set {
			lock (this) {
				int preAniFlag = animationFlag;
				animationFlag = value;
				if (preAniFlag != animationFlag) {
					aniFlagChanged = true;
				}
			}
		}
	}
	int animationFlag = 0;
	bool aniFlagChanged;
	/// <summary>
	/// Per-type reference counts; a type's bit is set while its count is above zero, so overlapping
	/// timed animations of one type don't clear each other.
	/// </summary>
	int[] arAnimationCounter = new int[(int)AniType.Size];
	int[] arSpecialItemIdxTable = null;

	// 아이템 획득
	Transform itemGaugeParent = null;
	int randomItemIdx = -1;
	List<CharItemThief> lstThief = null;
	List<CharItemThief> lstReturnThief = null;

	int prevStayEnvTime = 0;

	bool[] stars = new bool[3];
	
	public int[] specialItemIdxTable {
		get {
			return arSpecialItemIdxTable;
		}
	}

	public bool[] starsFlag {
		get {
			return stars;
		}
	}

	public void Initiate(PlayerData _data, CharacterSource _source, Controller _controller, CameraMove _cam, long _snsId) {
		playerData = _data;
		goalTime = -100f;
		coin = 0;
		curBoosterAmount = 0f;
		source = _source;
		snsId = _snsId;

		trs = source.rootObj.transform;
		SetController(_controller);
		cameraMove = _cam;
		if (cameraMove != null) {
			cameraMove.targetCharacter = trs;
		}

		curAnimationFlag = 0;
		aniFlagChanged = true;
		for (int i = 0; i < arAnimationCounter.Length; i++) {
			arAnimationCounter[i] = 0;
		}

		source.Initiate(this);

		if (PlayMng.Instance.tempShowOtherItem) {
			GameObject itemHoldObj = BuddyUtil.CreateGameObject("itemGaugeDummy", trs.parent, true);
			itemGaugeParent = itemHoldObj.transform;
		}
	}

	public void SetStar(bool[] _stars) {
		if (_stars == null || stars.Length != _stars.Length) {
			Debug.LogError("Invalid star number: " + (_stars == null ? "null" : _stars.Length.ToString()));
			return;
		}
		starNum = 0;
		Array.Copy(_stars, stars, stars.Length);
		for (int i = 0; i < stars.Length; i++) {
			starNum += stars[i] ? 1 : 0;
		}
	}

	public void GotStar(int _idx) {
		// Valid indices run from 0 to 2, matching the three star slots; a repeated star is
		// rejected so starNum stays an exact count.
		if (_idx < 0 || _idx >= 3) {
			Debug.LogError("Invalid star index: " + _idx);
			return;
		}
		if (stars[_idx]) {
			Debug.LogError("Star system error!! Already got star at: " + _idx);
			return;
		}
		stars[_idx] = true;
		starNum++;
	}

	public Controller GetController() {
		return controller;
	}

	public void SetCamera(CameraMove _cam) {
		cameraMove = _cam;
		if (cameraMove != null) {
			cameraMove.targetCharacter = trs;
		}
	}

	public void SetPosition(Vector3 pos) {
		controller.SetPosition(trs, pos);
	}

	public void NextController() {
		controller.NextController();
	}

	public void InitiateSpecialItem() {
		if (source.specialItemRate != null && source.specialItemRate.Length > 0 && RandomItemMng.Instance.itemNum > 0) {
			arSpecialItemIdxTable = new int[RandomItemMng.Instance.itemNum];
			
			for (int i = 0; i < RandomItemMng.Instance.itemNum; i++) {
				arSpecialItemIdxTable[i] = -1;
			}
			for (int i = 0; i < source.specialItemRate.Length; i++) {
				// Maps each source item index to its special-rate entry; indices without one stay
				// at -1.
				arSpecialItemIdxTable[source.specialItemRate[i].srcItemIdx] = i;
			}
		}
	}

	public void SetController(Controller _controller) {
		controller = _controller;

		if (source.shieldObject != null) {
			source.shieldObject.controller = controller;
		}
		if (source.boosterObject != null) {
			source.boosterObject.controller = controller;
		}
	}

	public void SetMovingVector(Vector2 moving, float minLength, float length, bool applyTenacity) {
		controller.SetMovingVector(moving, minLength, length, applyTenacity);
	}
	public void SetMovingVector(Vector2 moving) {
		controller.SetMovingVector(moving);
	}

	protected override void RegistToObserver() {
		PlayMng.Instance.RegistObserver(this, OnGameStarted, PlayMng.Event.GameStart);
	}
	
	protected override void DeregistFromObserver() {
		if (PlayMng.Instance != null) {
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.GameStart);
		}
	}

	void OnGameStarted(object result) {
		controller.FirstFall();
	}

	public virtual void GotCoin(int cnt) {
		lock (this) {
			coin += cnt;
		}
	}

	public float CalcDistanceSqr(Character other) {
		return ((Vector2)(trs.position - other.trs.position)).sqrMagnitude;
	}

	public bool EnteredBoosterGaugeArea() {
		// The gauge charges only at maximum speed; returning false tells the caller nothing was
		// applied.
		if (!controller.isMaxSpeed) {
			return false;
		}

		curBoosterAmount += source.data.boosterChargeAmount;

		// Compared against 99.9 rather than 100 so float drift in the charge sum still fires the
		// booster; the gauge then restarts from zero.
		if (curBoosterAmount > 99.9f) {
			curBoosterAmount = 0f;
			if (source.boosterObject != null) {
				source.boosterObject.AttachAttrsToCharacter(this, false);
				PlayMng.Instance.OnUseCharacterBooster(this);
			}
		}

		controller.OnBoosterGaugeEvent();
		return true;
	}

	public float GetFlightDistance() {
		return trs.position.x;
	}

	public void ImpactShield() {
		source.shieldObject.justImpactShield = true;
		PlayMng.Instance.OnItemCollidedCharacters(SuccessItemMissionObject.SUCCESS_ITEM_TYPE.SHIELD, -1, null, this);
	}

	public override void ForcedFixedUpdate() {
		if (!PlayMng.Instance.startedGame) {
			return;
		}
		
		base.ForcedFixedUpdate();
		
		controller.UpdateStunAttr();

		// While stunned, movement, attributes and map collision are skipped, but animation and
		// item display still update.
		if (controller.stun) {
			CheckAnimation();
			if (PlayMng.Instance.tempShowOtherItem && source.itemGaugeDummy.item != null) {
				source.itemGaugeDummy.item.CheckHoldInView(itemGaugeParent, source.itemGaugeDummyTrs);
			}
			return;
		}
		
		controller.ForcedFixedUpdate();

		controller.UpdateAttrs();

		// 애니메이션
		CheckAnimation();

		controller.MoveProcess(trs, isGoalin || isRetire);
		if (!isGoalin) {
			controller.CheckMapCollision();
		}

		if (PlayMng.Instance.tempShowOtherItem && source.itemGaugeDummy.item != null) {
			source.itemGaugeDummy.item.CheckHoldInView(itemGaugeParent, source.itemGaugeDummyTrs);
		}
	}

	public void SwitchRiseAni() {
		bool originRising = isRising;
		if (originRising == false) {
			arAnimationCounter[(int)AniType.MoveDown] = 0;
			// Bit positions come from animationOrder, and masking with % 32 keeps the shift within
			// an int.
			curAnimationFlag &= ~(1 << (PlayMng.Instance.animationOrder[(int)AniType.MoveDown] % 32));

			arAnimationCounter[(int)AniType.MoveUp] = 1;
			curAnimationFlag |= (1 << (PlayMng.Instance.animationOrder[(int)AniType.MoveUp] % 32));
		}
		else if (originRising == true) {
			arAnimationCounter[(int)AniType.MoveUp] = 0;
			curAnimationFlag &= ~(1 << (PlayMng.Instance.animationOrder[(int)AniType.MoveUp] % 32));
			
			arAnimationCounter[(int)AniType.MoveDown] = 1;
			curAnimationFlag |= (1 << (PlayMng.Instance.animationOrder[(int)AniType.MoveDown] % 32));
		}
	}

	public void AddAnimation(AniType aniType, float aniTime = 0, bool applyTenacityAnimation = false, bool removeWhenCollision = false) {
		if (aniTime > float.Epsilon) {
			// Tenacity shortens the time; for example tenacity 30 turns 2 seconds into 1.4, and
			// tenacity 100 or more makes the animation skipped entirely.
			float tenacityApply = applyTenacityAnimation ? (100f - controller.tenacity) / 100f : 1f;
			aniTime *= tenacityApply;
			
			if (aniTime < float.Epsilon) {
				return;
			}
			// Adding 1000 tags the timer as removable by collision; OnAnimationEnd strips it with
			// % 1000, and RemoveFrameSpeedByCollision finds it with / 1000.
			StartTimer(aniTime, gameObject, OnAnimationEnd, (int)aniType + (removeWhenCollision ? 1000 : 0));
		}

		arAnimationCounter[(int)aniType]++;
		if (arAnimationCounter[(int)aniType] == 1) {
			curAnimationFlag |= (1 << (PlayMng.Instance.animationOrder[(int)aniType] % 32));
		}
	}

	void OnAnimationEnd(object parameter) {
		AniType aniType = (AniType)((int)parameter % 1000);
		RemoveAnimation(aniType);
	}

	public void RemoveAllAnimation() {
		for (int i = 0; i < (int)AniType.Size; i++) {
			arAnimationCounter[(int)i] = 0;
			curAnimationFlag = 0;
		}
	}

	public void RemoveAnimation(AniType aniType) {
		arAnimationCounter[(int)aniType]--;

		if (arAnimationCounter[(int)aniType] <= 0) {
			arAnimationCounter[(int)aniType] = 0;
			curAnimationFlag &= ~(1 << (PlayMng.Instance.animationOrder[(int)aniType] % 32));
		}
	}

	public void ClearAnimation(AniType aniType) {
		arAnimationCounter[(int)aniType] = 0;
		curAnimationFlag &= ~(1 << (PlayMng.Instance.animationOrder[(int)aniType] % 32));
	}

	public void CheckAnimation() {
		lock(this) {
			if (aniFlagChanged) {
				// Scans from the highest bit down, so the highest-priority active animation plays;
				// with no bits set, MoveDown plays.
				int i = (int)AniType.Size - 1;
				for (; i >= 0; i--) {
					if ((curAnimationFlag & (1 << i)) != 0) {
						source.PlayAnimation(((AniType)PlayMng.Instance.orderedAnimation[i]).ToString());
						break;
					}
				}
				if (i < 0) {
					source.PlayAnimation(AniType.MoveDown.ToString());
				}
				aniFlagChanged = false;
			}
		}
	}

	public void Goal() {
		isGoalin = true;
		isSpecialStatus = false;
		
		if (PlayMng.Instance.tempShowOtherItem) {
			for (int i = 0; i < itemGaugeParent.childCount; i++) {
				ItemObject item = itemGaugeParent.GetChild(i).gameObject.GetComponent<ItemObject>();
				if (item != null) {
					item.CancelItem();
					break;
				}
			}
		}
		else {
			for (int i = 0; i < source.itemGaugeDummyTrs.childCount; i++) {
				ItemObject item = source.itemGaugeDummyTrs.GetChild(i).gameObject.GetComponent<ItemObject>();
				if (item != null) {
					item.CancelItem();
					break;
				}
			}
		}
		
		AddAnimation(AniType.GoalIn);
		controller.Goal(playerData);
		if (source.boosterObject != null) {
			source.boosterObject.OnCollision();
		}
	}

	public void Retire() {
		RemoveAllAnimation();
		AddAnimation(AniType.Stun);


		isRetire = true;
		isGoalin = true;
		isSpecialStatus = false;

		controller.Retire(playerData);

		goalTime = PlayMng.Instance.playTime;
		if (source.boosterObject != null) {
			source.boosterObject.OnCollision();
		}
	}

	public void RemoveFrameSpeedByCollision() {
		controller.RemoveAttrByCollision(Controller.AttrType.FrameSpeed);
		
		controller.RemoveAttrByCollision(Controller.AttrType.Acceleration);
		controller.RemoveAttrByCollision(Controller.AttrType.MaxSpeed);
		// Fires collision-removable animation timers at once so their counts drop, then removes
		// them, stepping the index back after RemoveAt.
		for (int i = 0; i < lstTimer.Count; i++) {
			if (((int)lstTimer[i].parameter) / 1000 != 0) {
				lstTimer[i].onTimerDelegate(lstTimer[i].parameter);
				lstTimer.RemoveAt(i);
				i--;
			}
		}
		if (source.boosterObject != null) {
			source.boosterObject.OnCollision();
		}
	}

	public void OnCollisionEvent(int obstacleId, ObstacleObject.ForcedCollisionType colType, object data = null) {
		controller.OnCollisionEvent(obstacleId, colType, data);
	}

	public void OnMapCollisionEvent(bool top, Vector2 r) {
		controller.OnMapCollisionEvent(top, r);
	}

	public void ResetRiseSpeed() {
		controller.curRiseSpeed = 0f;
	}

	public void AttachAttribute(Controller.AttrType attrType, string attrName, DefaultAttribute attr) {
		controller.AttachAttribute(attrType, attr);
	}

	public void DetachAttribute(Controller.AttrType attrType, DefaultAttribute attr) {
		controller.DetachAttribute(attrType, attr);
	}

	public void ImmediateSetAttribute(Controller.AttrType attrType, DefaultAttribute attr) {
		controller.ImmediateSetAttribute(attrType, attr);
	}

	public void GotRandomItem() {
		// No new item while one is held or while this character's own thieves are out.
		if (source.itemGaugeDummy.item != null || (lstThief != null && lstThief.Count > 0)) {
			return;
		}
		randomItemIdx = RandomItemMng.Instance.GetRandomItemIndex(this, source.characterId);
		if (randomItemIdx < 0) {
			Debug.LogWarning("Failed to get item.");
			return;
		}

		GotItem(randomItemIdx);
	}
	
	public void GotItem(int itemIdx) {
		// If a thief is waiting, the item is only prepared for display because SetItem passes it
		// straight to the thief.
		bool iCanHaveItem = !source.itemGaugeDummy.IsHasThief();
		ItemObject item = RandomItemMng.Instance.GetRandomItem(this, itemIdx, iCanHaveItem, out specialItem);
		if (source.itemGaugeDummy.SetItem(item, itemIdx)) {
			item.StartItem(this, itemIdx);
		}
		else {
			item.PrepareItem(this, source.frontOrder);			
		}
	}

	public void UsedItem(string getItemAniName, int itemIdx) {
		if (!string.IsNullOrEmpty(getItemAniName)) {
			source.StopSelfAnimation(getItemAniName);
		}
		source.itemGaugeDummy.SetItem(null, -1);
		// The front returning thief is done; the next in line gets the gauge and may descend, so
		// returns are handed over one at a time.
		if (lstReturnThief != null && lstReturnThief.Count > 0) {
			lstThief.Remove(lstReturnThief[0]);
			lstReturnThief.RemoveAt(0);

			if (lstReturnThief.Count > 0) {
				source.itemGaugeDummy.ForceSetItem(lstReturnThief[0].item);
				lstReturnThief[0].AllowDown();
			}
		}
		if (!isThief) {
			isSpecialStatus = false;
		}
		// A special item just used puts the character into the special status, which lasts until
		// its thieves are gone.
		if (specialItem) {
			specialItem = false;
			isSpecialStatus = true;
		}
		PlayMng.Instance.UsedRandomItem(this, itemIdx);
	}

	public ItemObject StoleItem(ItemObject item, CharItemThief thief) {
		if (source.itemGaugeDummy.item == null || !object.ReferenceEquals(source.itemGaugeDummy.item, item)) {
			Debug.LogWarning("Not match stole item. current: " + (source.itemGaugeDummy.item != null ? source.itemGaugeDummy.item.name : "null") + ", stole: " + (item != null ? item.name : "null"));
		}
		source.itemGaugeDummy.SetItem(null, -1);
		source.itemGaugeDummy.RemoveThief(thief);

		// A special item is rerolled as a regular one from the same index before the thief takes
		// it.
		if (specialItem) {
			if (randomItemIdx >= 0) {
				specialItem = false;
				isSpecialStatus = false;
				item.Reset();
				item = RandomItemMng.Instance.GetRandomItem(this, randomItemIdx, false, out specialItem);
			}
			else {
				Debug.LogError("RandomItem system error!! Invalid item index: " + randomItemIdx + ", char: " + name);
			}
		}

		return item;
	}

	public void SpawnedThief(CharItemThief thief, Character target) {
		if (lstThief == null) {
			lstThief = new List<CharItemThief>();
			lstReturnThief = new List<CharItemThief>();
		}
		lstThief.Add(thief);
		thief.Initiate(this, target);
	}

	public void ReturnedThief(CharItemThief thief) {
		if (lstReturnThief == null) {
			Debug.LogError("CharItemThief system error!! char: " + name + ", player: " + playerName + ", lst: " + (lstReturnThief != null ? lstReturnThief.Count.ToString() : "null"));
			return;
		}
		// A thief carrying an item queues to return; only the first one is shown in the gauge and
		// allowed to descend.
		if (!lstReturnThief.Contains(thief)) {
			if (thief.item != null) {
				lstReturnThief.Add(thief);
				if (source.itemGaugeDummy.item == null) {
					source.itemGaugeDummy.ForceSetItem(thief.item);
					thief.AllowDown();
				}
			}
			else {
				// Not stole item
				lstThief.Remove(thief);
				if (!isThief) {
					isSpecialStatus = false;
				}
			}
		}
		else {
			Debug.LogWarning("Already returned thief");
		}
	}

	void OnDestroy() {
		trs = null;
		controller = null;
		itemGaugeParent = null;
		if (lstThief != null) {
			lstThief.Clear();
			lstThief = null;
		}
		if (lstReturnThief != null) {
			lstReturnThief.Clear();
			lstReturnThief = null;
		}
	}
}
