using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Design-time description of one set of modifiers with an optional delay, animation and shield
/// blocking.
/// </summary>
[System.Serializable]
public class AttrGroup {
	public float delayTime = 0f;
	public AniType animationType = AniType.MoveDown;
	public float animationTime = 1f;
	public bool applyTenacityAnimation = false;
	public bool stopAniWhenCollision = false;
	public bool blockedShield = false;

	public AttrData[] attrs = null;
	
	[System.NonSerialized]
	public System.Collections.Generic.List<DefaultAttribute[]> lstGenAttrs;

	public AttrGroup() {
		delayTime = 0f;
		animationType = AniType.MoveDown;
		animationTime = 1f;
		applyTenacityAnimation = false;
		stopAniWhenCollision = false;

		attrs = null;
	}

	/// <summary>
	/// The copy leaves out blockedShield and lstGenAttrs, so copies are not shield-blocked and
	/// start with an empty pool.
	/// </summary>
	public AttrGroup(AttrGroup src) {
		delayTime = src.delayTime;
		animationType = src.animationType;
		animationTime = src.animationTime;

		applyTenacityAnimation = src.applyTenacityAnimation;
		stopAniWhenCollision = src.stopAniWhenCollision;

		if(src.attrs != null) {
			attrs = new AttrData[src.attrs.Length];
			for(int i = 0; i < src.attrs.Length; i++) {
				attrs[i] = new AttrData(src.attrs[i]);
			}
		}
	}
}

public struct StoredAttr {
	public AniType aniType;
	public AttrData[] attrs;
	public DefaultAttribute[] arAttribute;

	public StoredAttr(AniType _ani, AttrData[] _attrs, DefaultAttribute[] _arAttr) {
		aniType = _ani;
		attrs = _attrs;
		arAttribute = _arAttr;
	}
}

/// <summary>
/// Applies its groups to characters on contact, with delays driven by the timer component.
/// </summary>
public class AttributeObject : TimerComponent {
	[HideInInspector]
	public AttrGroup[] attrGroups;

	[HideInInspector]
	public TargetType targetType;

	[HideInInspector]
	public bool onceAttach;
	[HideInInspector]
	public bool removeBooster;

	[HideInInspector]
	public int soundIndex = -1;

	public class TimerParam {
		public Character character;
		public bool needStore;
		public AttrGroup group;

		public TimerParam(Character _char, bool _ns, AttrGroup _g) {
			character = _char;
			needStore = _ns;
			group = _g;
		}
	}

	public Character ownerCharacter {
		get;
		set;
	}
	
	protected bool executedAllAttrs = false;
	protected List<Character> attachedTarget = new List<Character>();

	/// <summary>
	/// Only three delay callbacks exist, so a delayed group at index 3 or above reuses them in
	/// turn.
	/// </summary>
	TimerComponent.onTimer[] arTimerFunc = new TimerComponent.onTimer[3];
	int waitingTimer = 0;
	int curWaitingTimer = 0;

	// Storage for attributes each animations
	Dictionary<Character, List<StoredAttr>> dicAttributes = new Dictionary<Character, List<StoredAttr>>();

	protected override void Start() {
		base.Start();
	}

	protected override void OnEnable() {
		base.OnEnable();

		arTimerFunc[0] = EndDelayGroup1;
		arTimerFunc[1] = EndDelayGroup2;
		arTimerFunc[2] = EndDelayGroup3;
	}

	public DefaultAttribute[] GenerateAttributes(Character character, AttrGroup group, bool needStore) {
		DefaultAttribute[] arAttr = null;

		AttrData[] arAttrData = group.attrs;
		if(arAttrData != null
		   && arAttrData.Length > 0) {
			// Found unuse attribute group

			if(group.lstGenAttrs != null) {
				for(int i = 0; i < group.lstGenAttrs.Count; i++) {
					bool isUsing = true;
					DefaultAttribute[] _arAttr = group.lstGenAttrs[i];
					for(int j = 0; j < _arAttr.Length; j++) {
						if(_arAttr[j].use == true) {
							isUsing = false;
							break;
						}
					}
					// Found empty attr object
					if(isUsing == true) {
						arAttr = _arAttr;

						for(int j = 0; j < arAttr.Length; j++) {
							// Reset clears next, so a reused modifier does not drag old chain
							// links back in.
							arAttr[j].Reset();
						}
						break;
					}
				}
			}
			else {
				group.lstGenAttrs = new List<DefaultAttribute[]>();
			}

			if(arAttr == null) {
				arAttr = new DefaultAttribute[arAttrData.Length];
				group.lstGenAttrs.Add(arAttr);

				for(int j = 0; j < arAttrData.Length; j++) {
					// calcType 0 is a plain pass-through; 1-5 select the arithmetic or set
					// variant. Any other value leaves the entry null.
					switch(arAttrData[j].calcType) {
					case 0:
						arAttr[j] = new DefaultAttribute();
						break;
					case 1:
						arAttr[j] = new AddAttribute();
						break;
					case 2:
						arAttr[j] = new SubAttribute();
						break;
					case 3:
						arAttr[j] = new MulAttribute();
						break;
					case 4:
						arAttr[j] = new DivAttribute();
						break;
					case 5:
						arAttr[j] = new SetAttribute();
						break;
					}
					if(arAttrData[j].calcType > 0) {
						(arAttr[j] as ExpAttribute).bValue = arAttrData[j].bValue;
						(arAttr[j] as ExpAttribute).nValue = arAttrData[j].nValue;
						(arAttr[j] as ExpAttribute).fValue = arAttrData[j].fValue;
						arAttr[j].permanence = arAttrData[j].permanence;
						arAttr[j].time = arAttrData[j].time;
						arAttr[j].prevTime = arAttrData[j].time;
						arAttr[j].applyTenacity = arAttrData[j].applyTenacity;
						arAttr[j].attrName = arAttrData[j].attrName;
						arAttr[j].removeWhenCollision = arAttrData[j].removeWhenCollision;
					}
				}
			}
		}

		// Storing records the exact instances so DetachAttrsFromCharacter can pull them back out
		// of the chains later.
		if(needStore) {
			if(dicAttributes.ContainsKey(character)) {
				dicAttributes[character].Add(new StoredAttr(group.animationType, arAttrData, arAttr));
			}
			else {
				List<StoredAttr> lst = new List<StoredAttr>();
				lst.Add(new StoredAttr(group.animationType, arAttrData, arAttr));
				dicAttributes.Add(character, lst);
			}
		}

		return arAttr;
	}

	public virtual void Reset() {
		executedAllAttrs = false;
		attachedTarget.Clear();
		waitingTimer = 0;
		curWaitingTimer = 0;

		dicAttributes.Clear();
	}

	protected virtual void OnDestroy() {
		if(attachedTarget != null) {
			attachedTarget.Clear();
			attachedTarget = null;
		}
	}

	public void RemoveAttachedCharacter(Character character) {
		// Only once-attach objects track targets, so removal is a no-op otherwise.
		if(onceAttach) {
			if(attachedTarget.Contains(character) == false) {
				Debug.LogError("Obstacle attach system error!! Not contain character in attached character storage.");
				return;
			}
			attachedTarget.Remove(character);
		}
	}

	/// <summary>
	/// Returns true when there are no groups and false for a repeat once-attach target; otherwise
	/// it is true if any group was applied or scheduled.
	/// </summary>
	public virtual bool AttachAttrsToCharacter(Character character, bool needStore) {
		if(attrGroups == null
		   || attrGroups.Length == 0) {
			return true;
		}

		if(onceAttach) {
			if(attachedTarget.Contains(character) == true) {
				return false;
			}
			attachedTarget.Add(character);
		}
		
		bool applyAttr = false;

		executedAllAttrs = false;
		// Counters reset on every attach, so overlapping attaches with delays share these
		// counters.
		waitingTimer = curWaitingTimer = 0;

		for(int i = 0; i < attrGroups.Length; i++) {
			AttrGroup group = attrGroups[i];

			// A shield absorbs this group entirely: the impact happens and neither its modifiers
			// nor its animation are applied.
			if(group.blockedShield == true
			   && character.isShield == true) {

				character.ImpactShield();

				continue;
			}

			// Delays at or below float.Epsilon run immediately and do not count as pending timers.
			if(group.delayTime <= float.Epsilon) {
				ExecuteAttrGroup(character, needStore, group);
			}
			else {
				waitingTimer++;
				StartTimer(group.delayTime, gameObject, arTimerFunc[i % arTimerFunc.Length], new TimerParam(character, needStore, group));
			}

			applyAttr = true;
		}

		if(waitingTimer == 0) {
			executedAllAttrs = true;
		}

		return applyAttr;
	}

	void EndDelayGroup1(object parameter) {
		TimerParam param = (TimerParam)parameter;
		
		ExecuteAttrGroup(param.character, param.needStore, param.group);

		curWaitingTimer++;
		if(curWaitingTimer >= waitingTimer) {
			executedAllAttrs = true;
		}
	}

	void EndDelayGroup2(object parameter) {
		TimerParam param = (TimerParam)parameter;
		
		ExecuteAttrGroup(param.character, param.needStore, param.group);
		
		curWaitingTimer++;
		if(curWaitingTimer >= waitingTimer) {
			executedAllAttrs = true;
		}
	}

	void EndDelayGroup3(object parameter) {
		TimerParam param = (TimerParam)parameter;
		
		ExecuteAttrGroup(param.character, param.needStore, param.group);
		
		curWaitingTimer++;
		if(curWaitingTimer >= waitingTimer) {
			executedAllAttrs = true;
		}
	}

	/// <summary>
	/// Permanent modifiers change the base stat once and are never stored in a chain, so detaching
	/// cannot undo them.
	/// </summary>
	protected virtual void ExecuteAttrGroup(Character character, bool needStore, AttrGroup group) {
		AttrData[] arAttrData = group.attrs;
		if(arAttrData != null
		   && arAttrData.Length > 0) {
			DefaultAttribute[] arAttr = GenerateAttributes(character, group, needStore);
			
			for(int j = 0; j < arAttrData.Length; j++) {
				if(arAttrData[j].permanence == true) {
					character.ImmediateSetAttribute(arAttrData[j].attrType, arAttr[j]);
				}
				else {
					character.AttachAttribute(arAttrData[j].attrType, arAttrData[j].attrName, arAttr[j]);
				}
			}
		}
		
		AddCharacterAnimation(character, group.animationType, group.animationTime, group.applyTenacityAnimation, group.stopAniWhenCollision);
	}

	public void DetachAttrsFromCharacter(Character character) {
		// Kills every pending delay on this object, including those scheduled for other
		// characters.
		KillAllTimer();

		if(dicAttributes.ContainsKey(character) == false) {
			return;
		}

		List<StoredAttr> lst = dicAttributes[character];
		for(int i = 0; i < lst.Count; i++) {
			AttrData[] arData = lst[i].attrs;
			DefaultAttribute[] arAttr = lst[i].arAttribute;

			if(arData != null) {
				for(int j = 0; j < arData.Length; j++) {
					character.DetachAttribute(arData[j].attrType, arAttr[j]);
				}
			}

			RemoveCharacterAnimation(character, lst[i].aniType);
		}

		dicAttributes.Remove(character);
	}

	protected virtual void FixedUpdate() {
		ForcedFixedUpdate();
	}

	public void AddCharacterAnimation(Character character, AniType animationType, float animationTime, bool applyTenacityAnimation, bool removeAniWhenCollision) {
		if(animationType != AniType.None) {
			character.AddAnimation(animationType, animationTime, applyTenacityAnimation, removeAniWhenCollision);
		}
	}

	public void RemoveCharacterAnimation(Character character, AniType animationType) {
		if(animationType != AniType.None) {
			character.RemoveAnimation(animationType);
		}
	}

	public void AddAllCharacterAnimation(Character character) {
		if(attrGroups != null) {
			for(int i = 0; i < attrGroups.Length; i++) {
				AttrGroup group = attrGroups[i];
				AddCharacterAnimation(character, group.animationType, group.animationTime, group.applyTenacityAnimation, group.stopAniWhenCollision);
			}
		}
	}
}
