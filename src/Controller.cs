using UnityEngine;

/// <summary>
/// Drives one character's horizontal and vertical speed each physics step, with every stat read
/// through a modifier chain in arAttribute; control passes to nextController on retire.
/// </summary>
public class Controller : ObserverComponent {
	/// <summary>
	/// Values index arAttribute, so order and numbering must stay dense from 0 with Max last as the
	/// array length.
	/// </summary>
	public enum AttrType {
		Invicible = 0,
		Stun = 1,
		MaxSpeed = 2,
		Acceleration = 3,
		RiseMaxSpeed = 4,
		RiseAcceleration = 5,
		FallMaxSpeed = 6,
		FallAcceleration = 7,
		Tenacity = 8,
		UpSet = 9,
		DownSet = 10,
		CurrentMoveSpeed = 11,
		CurrentRiseSpeed = 12,
		Shield = 13,
		Shielding = 14,
		FrameSpeed = 15,
		ReverseControlTime = 16,
		Stop = 17,
		Max = 18,
	}

	protected CharacterData data;
	public Controller nextController;

	[System.NonSerialized]
	public bool playMoveUpSound;

	protected float frame;
	protected float _curMoveSpeed;
	protected float _curRiseSpeed;
	protected int _shield;
	protected int _booster;
	protected float curAngle;

	protected float calcTenacity;
	protected float calcMaxSpeed;
	protected float calcRiseMaxSpeed;
	protected float calcFallMaxSpeed;

	protected bool _stop;
	protected bool bTemp;

	/// <summary>
	/// One chain head per AttrType; the heads are placeholders created in Initiate and only their
	/// linked modifiers change values.
	/// </summary>
	public DefaultAttribute[] arAttribute = new DefaultAttribute[(int)AttrType.Max];
	protected float calcFrameSpeed = 1f;

	public Character character {
		get;
		protected set;
	}

	public CharacterData characterData {
		get { return data; }
	}

	public bool invicible {
		get { return arAttribute[(int)AttrType.Invicible].GetBoolValue(false); }
	}

	public bool stun {
		get { return arAttribute[(int)AttrType.Stun].GetBoolValue(false); }
	}

	public bool stop {
		get { return _stop; }
		protected set { _stop = value; }
	}

	public float frameSpeed {
		get { return calcFrameSpeed; }
	}

	public float maxSpeed {
		get { return calcMaxSpeed; }
		protected set { data.maxSpeed = value; }
	}

	public float origMaxSpeed {
		get { return data.maxSpeed; }
	}

	public float acceleration {
		// Unlike the max speeds, acceleration-style stats are recomputed through the chain on
		// every read rather than cached.
		get { return arAttribute[(int)AttrType.Acceleration].GetFloatValue(data.acceleration, calcTenacityRate); }
		protected set { data.acceleration = value; }
	}

	public float riseMaxSpeed {
		get { return calcRiseMaxSpeed; }
		protected set { data.riseMaxSpeed = value; }
	}

	public float riseAcceleration {
		get { return arAttribute[(int)AttrType.RiseAcceleration].GetFloatValue(data.riseAcceleration, calcTenacityRate); }
		protected set { data.riseAcceleration = value; }
	}

	public float fallMaxSpeed {
		get { return calcFallMaxSpeed; }
		protected set { data.fallMaxSpeed = value; }
	}

	public float fallAcceleration {
		get { return arAttribute[(int)AttrType.FallAcceleration].GetFloatValue(data.fallAcceleration, calcTenacityRate); }
		protected set { data.fallAcceleration = value; }
	}

	public float tenacity {
		get { return calcTenacity; }
		protected set {
			data.tenacity = value;
			PreCalcTenacities();
		}
	}

	public float upSet {
		get { return arAttribute[(int)AttrType.UpSet].GetFloatValue(data.upSet, calcTenacityRate); }
		protected set { data.upSet = value; }
	}

	public float downSet {
		get { return arAttribute[(int)AttrType.DownSet].GetFloatValue(data.downSet, calcTenacityRate); }
		protected set { data.downSet = value; }
	}

	public float curMoveSpeed {
		get { return arAttribute[(int)AttrType.CurrentMoveSpeed].GetFloatValue(_curMoveSpeed, calcTenacityRate); }
		set { _curMoveSpeed = value; }
	}

	public float curRiseSpeed {
		get { return arAttribute[(int)AttrType.CurrentRiseSpeed].GetFloatValue(_curRiseSpeed, calcTenacityRate); }
		set { _curRiseSpeed = value; }
	}

	public int shield {
		get { return arAttribute[(int)AttrType.Shield].GetIntValue(_shield); }
		set { _shield = value; }
	}

	public bool shielding {
		get { return arAttribute[(int)AttrType.Shielding].GetBoolValue(false); }
	}

	public float shieldTime {
		get { return arAttribute[(int)AttrType.Shielding].GetRecursiveRemainTime(); }
	}

	public bool reverseControl {
		get { return arAttribute[(int)AttrType.ReverseControlTime].GetBoolValue(false); }
	}

	public bool isRising {
		get;
		set;
	}

	public float curFrame {
		get { return frame; }
	}

	public bool isMaxSpeed {
		get { return curMoveSpeed >= data.maxSpeed; }
	}

	public float originCurMoveSpeed {
		get { return _curMoveSpeed; }
	}

	public float originCurRiseSpeed {
		get { return _curRiseSpeed; }
	}

	public bool inPipe {
		get;
		set;
	}

	public Vector3 movedVector {
		get;
		protected set;
	}

	public float calcTenacityRate {
		get;
		protected set;
	}

	/// <summary>
	/// Must run before any stat is read: the chain heads and the cached tenacity values are built
	/// here, and PreCalcTenacities dereferences data.
	/// </summary>
	public virtual void Initiate(Character _char, CharacterData _data, float startSpeed) {
		character = _char;
		data = _data;
		isRising = false;

		for(int i = 0; i < (int)AttrType.Max; i++) {
			arAttribute[i] = new DefaultAttribute();
		}

		PreCalcTenacities();
		_curMoveSpeed = startSpeed;
	}

	/// <summary>
	/// Tenacity is read with rate 1 so it never scales itself; the rest scale by the derived rate.
	/// Tenacity 20 gives rate (100-20)/100 = 0.8, so a tenacity-aware modifier lasts or acts at
	/// 80%.
	/// </summary>
	protected virtual void PreCalcTenacities() {
		calcTenacity = arAttribute[(int)AttrType.Tenacity].GetFloatValue(data.tenacity, 1f);
		// Tenacity above 100 makes the rate negative and 100 makes it zero.
		calcTenacityRate = (100f - calcTenacity) / 100f;
		calcFrameSpeed = arAttribute[(int)AttrType.FrameSpeed].GetFloatValue(1f, calcTenacityRate);
		calcMaxSpeed = arAttribute[(int)AttrType.MaxSpeed].GetFloatValue(data.maxSpeed, calcTenacityRate);
		calcRiseMaxSpeed = arAttribute[(int)AttrType.RiseMaxSpeed].GetFloatValue(data.riseMaxSpeed, calcTenacityRate);
		calcFallMaxSpeed = arAttribute[(int)AttrType.FallMaxSpeed].GetFloatValue(data.fallMaxSpeed, calcTenacityRate);
	}

	public void Rise() {
		if(stop) {
			stop = false;
			character.ClearAnimation(AniType.Standing);
		}
		isRising = true;
		character.SwitchRiseAni();
	}

	public void Fall() {
		isRising = false;
		character.SwitchRiseAni();
	}

	public void FirstFall() {
	}

	protected virtual void OnPress(bool press) {
		if(inPipe) {
			return;
		}

		if(press) {
			Rise();
		}
		else {
			Fall();
		}
	}

	public virtual void Retire(PlayerData playerData) {
		NextController();
	}

	public virtual void ForcedFixedUpdate() {
		frame += calcFrameSpeed;
	}

	/// <summary>
	/// Also refreshes the cached tenacity values, so it should run before UpdateAttrs in a step;
	/// otherwise the other stats tick with the previous rate.
	/// </summary>
	public void UpdateStunAttr() {
		PreCalcTenacities();
		arAttribute[(int)AttrType.Stun].Update(calcTenacityRate);
		arAttribute[(int)AttrType.FrameSpeed].Update(calcTenacityRate);
		// Shield time ignores tenacity, and a rate of 0 also makes any tenacity-aware shield
		// modifier expire on its first tick.
		arAttribute[(int)AttrType.Shielding].Update(0f);
		arAttribute[(int)AttrType.ReverseControlTime].Update(calcTenacityRate);
	}

	public void UpdateAttrs() {
		arAttribute[(int)AttrType.Invicible].Update(calcTenacityRate);
		arAttribute[(int)AttrType.MaxSpeed].Update(calcTenacityRate);
		arAttribute[(int)AttrType.Acceleration].Update(calcTenacityRate);
		arAttribute[(int)AttrType.RiseMaxSpeed].Update(calcTenacityRate);
		arAttribute[(int)AttrType.RiseAcceleration].Update(calcTenacityRate);
		arAttribute[(int)AttrType.FallMaxSpeed].Update(calcTenacityRate);
		arAttribute[(int)AttrType.FallAcceleration].Update(calcTenacityRate);
		// Passing 0 makes a tenacity-aware modifier on tenacity expire on the next tick.
		arAttribute[(int)AttrType.Tenacity].Update(0f);
		arAttribute[(int)AttrType.UpSet].Update(calcTenacityRate);
		arAttribute[(int)AttrType.DownSet].Update(calcTenacityRate);
		arAttribute[(int)AttrType.CurrentMoveSpeed].Update(calcTenacityRate);
		arAttribute[(int)AttrType.CurrentRiseSpeed].Update(calcTenacityRate);
	}

	public virtual void MoveProcess(Transform targetTrs, bool isGoalin) {
		if(inPipe) {
			return;
		}

		if(!isGoalin) {
			if(!stop) {
				// Below the cap the character accelerates; above it, for example after a boost, it
				// slows by the play manager's decreaseSpeed; both clamp to the cap so they never
				// overshoot.
				if(_curMoveSpeed < calcMaxSpeed) {
					_curMoveSpeed += acceleration * Time.fixedDeltaTime * calcFrameSpeed;
					if(_curMoveSpeed > calcMaxSpeed) {
						_curMoveSpeed = calcMaxSpeed;
					}
				}
				else if(_curMoveSpeed > calcMaxSpeed) {
					_curMoveSpeed -= SingletonSubjectMonoBehaviour<PlayMng, PlayMng.Event>.Instance.decreaseSpeed * Time.fixedDeltaTime * calcFrameSpeed;
					if(_curMoveSpeed < calcMaxSpeed) {
						_curMoveSpeed = calcMaxSpeed;
					}
				}

				// bTemp marks the last rise/fall direction, so the upSet or downSet divisor
				// applies once per switch, not every step. With rise speed -6 and upSet 2,
				// pressing starts from -3.
				if(isRising) {
					if(!bTemp) {
						bTemp = true;
						// A zero upSet or downSet makes this divide by zero.
						_curRiseSpeed /= upSet;
					}
					_curRiseSpeed += riseAcceleration * Time.fixedDeltaTime * calcFrameSpeed;
					if(_curRiseSpeed > calcRiseMaxSpeed) {
						_curRiseSpeed = calcRiseMaxSpeed;
					}
				}
				else {
					if(bTemp) {
						bTemp = false;
						_curRiseSpeed /= downSet;
					}
					_curRiseSpeed -= fallAcceleration * Time.fixedDeltaTime * calcFrameSpeed;
					if(_curRiseSpeed < -calcFallMaxSpeed) {
						_curRiseSpeed = -calcFallMaxSpeed;
					}
				}
			}
		}
		else {
			// After the goal the stored speeds decay by 10% each step; the setters write the
			// modified value back as the new base.
			curMoveSpeed *= 0.9f;
			curRiseSpeed *= 0.9f;
		}

		// Position uses the modified speeds, while the integration above runs on the raw base
		// speeds.
		movedVector = new Vector3(curMoveSpeed, curRiseSpeed);
		targetTrs.position += movedVector * Time.fixedDeltaTime * calcFrameSpeed;
	}

	public void SetPosition(Transform targetTrs, Vector3 pos) {
		targetTrs.position = pos;
	}

	public virtual void CheckMapCollision() {
		SingletonSubjectMonoBehaviour<MapMng, MapMng.Event>.Instance.CheckCollision(character, character.trs);
	}

	public virtual void Goal(PlayerData playerData) {
	}

	public virtual void OnCollisionEvent(int obstacleId, ObstacleObject.ForcedCollisionType colType, object data = null) {
	}

	public virtual void OnMapCollisionEvent(bool top, Vector2 r) {
	}

	public virtual void OnBoosterGaugeEvent() {
	}

	/// <summary>
	/// Only modifiers marked removeWhenCollision leave the chain; the others remain.
	/// </summary>
	public bool RemoveAttrByCollision(AttrType attrType) {
		bool removed = arAttribute[(int)attrType].RemoveByCollision(null);
		return removed;
	}

	public int AccumAttachedAttrNum(AttrType attrType, string attrName) {
		return arAttribute[(int)attrType].AccumAttrNum(attrName);
	}

	public void AttachAttribute(AttrType attrType, DefaultAttribute attr) {
		arAttribute[(int)attrType].Insert(attr);
	}

	public void DetachAttribute(AttrType attrType, DefaultAttribute attr) {
		// An empty chain is skipped so Remove does not warn about a modifier that was never
		// attached.
		if(arAttribute[(int)attrType].next == null) {
			return;
		}
		arAttribute[(int)attrType].Remove(attr);
	}

	/// <summary>
	/// Permanent modifiers are folded into the base data once instead of being chained. Max speeds
	/// start from the cached modified value, so active temporary modifiers get baked in as well.
	/// </summary>
	public void ImmediateSetAttribute(AttrType attrType, DefaultAttribute attr) {
		switch(attrType) {
		case AttrType.MaxSpeed:
			maxSpeed = attr.GetFloatValue(calcMaxSpeed, calcTenacityRate);
			break;
		case AttrType.Acceleration:
			acceleration = attr.GetFloatValue(acceleration, calcTenacityRate);
			break;
		case AttrType.RiseMaxSpeed:
			riseMaxSpeed = attr.GetFloatValue(calcRiseMaxSpeed, calcTenacityRate);
			break;
		case AttrType.RiseAcceleration:
			riseAcceleration = attr.GetFloatValue(riseAcceleration, calcTenacityRate);
			break;
		case AttrType.FallMaxSpeed:
			fallMaxSpeed = attr.GetFloatValue(calcFallMaxSpeed, calcTenacityRate);
			break;
		case AttrType.FallAcceleration:
			fallAcceleration = attr.GetFloatValue(fallAcceleration, calcTenacityRate);
			break;
		case AttrType.Tenacity:
			// Goes through the tenacity setter, which recomputes the cached rate and limits.
			tenacity = attr.GetFloatValue(tenacity, 1f);
			break;
		case AttrType.UpSet:
			upSet = attr.GetFloatValue(upSet, calcTenacityRate);
			break;
		case AttrType.DownSet:
			downSet = attr.GetFloatValue(downSet, calcTenacityRate);
			break;
		case AttrType.CurrentMoveSpeed:
			curMoveSpeed = attr.GetFloatValue(curMoveSpeed, calcTenacityRate);
			break;
		case AttrType.CurrentRiseSpeed:
			curRiseSpeed = attr.GetFloatValue(curRiseSpeed, calcTenacityRate);
			break;
		case AttrType.Shield:
			shield = attr.GetIntValue(shield);
			break;
		case AttrType.Stop:
			stop = attr.GetBoolValue(false);
			break;
		}
	}

	public void ForcedStop(bool isStop) {
		stop = isStop;
	}

	/// <summary>
	/// Copies the modified speeds, so effects active on the old controller become the new one's
	/// base speed.
	/// </summary>
	public virtual void CopyAttribute(Controller baseController) {
		_curMoveSpeed = baseController.curMoveSpeed;
		_curRiseSpeed = baseController.curRiseSpeed;
		isRising = baseController.isRising;
		curAngle = baseController.curAngle;
		stop = baseController.stop;
	}

	/// <summary>
	/// The new speed is at least minLength in the given direction. Moved length 10, length 0.5 and
	/// rate 0.8 give 4, which a minLength of 5 raises to 5.
	/// </summary>
	public void SetMovingVector(Vector2 moving, float minLength, float length, bool applyTenacity) {
		float len = Mathf.Max(minLength, movedVector.magnitude * length * (applyTenacity ? calcTenacityRate : 1f));
		curMoveSpeed = moving.x * len;
		curRiseSpeed = moving.y * len;
		movedVector = new Vector3(curMoveSpeed, curRiseSpeed);
	}

	public void SetMovingVector(Vector2 moving) {
		movedVector = moving;
	}

	/// <summary>
	/// Requires nextController to be set; the new controller copies this one's motion state before
	/// the character switches to it.
	/// </summary>
	public virtual void NextController() {
		nextController.enabled = true;
		nextController.playMoveUpSound = playMoveUpSound;
		nextController.CopyAttribute(this);
		character.SetController(nextController);
	}

	protected virtual void OnDestroy() {
		nextController = null;
		character = null;
		data = null;

		if(arAttribute != null) {
			for(int i = 0; i < arAttribute.Length; i++) {
				arAttribute[i] = null;
			}
			arAttribute = null;
		}
	}
}
