/*
 * Grants the attributes of its first attribute group to a character for boosterTime seconds,
 * showing obj and setting controller.character.isBooster while the boost lasts. Initiate must run
 * first, since arAttrs stays null otherwise and AttachAttrsToCharacter returns false.
 * activeCounter counts overlapping activations: each attach starts a timer whose OnEndBooster
 * callback decrements it, and the effect is hidden only when the count reaches zero. OnCollision
 * ends every activation at once.
 */
using UnityEngine;

public class BoosterObject : AttributeObject {
	public float boosterTime = 2f;

	[System.NonSerialized]
	[HideInInspector]
	public Controller controller = null;

	public GameObject obj = null;

	/// <summary>
	/// Built by Initiate from attrGroups[0]; entry i pairs with group.attrs[i] in ExecuteAttrGroup.
	/// </summary>
	private DefaultAttribute[] arAttrs = null;
	private int activeCounter = 0;

	public void Initiate() {
		if (attrGroups != null && attrGroups.Length > 0) {
			arAttrs = GenerateAttributes(null, attrGroups[0], false);
		}
	}

	/// <summary>
	/// Scans all groups in order and returns the first FrameSpeed attribute, or null when there is
	/// none.
	/// </summary>
	public AttrData GetBoosterAttr() {
		if (attrGroups != null) {
			for (int i = 0; i < attrGroups.Length; i++) {
				AttrGroup tmpAttrGroup = attrGroups[i];
				if (tmpAttrGroup.attrs != null) {
					for (int j = 0; j < tmpAttrGroup.attrs.Length; j++) {
						AttrData tmpAttrData = tmpAttrGroup.attrs[j];
						if (tmpAttrData.attrType == Controller.AttrType.FrameSpeed) {
							return tmpAttrData;
						}
					}
				}
			}
		}
		return null;
	}

	public override bool AttachAttrsToCharacter(Character character, bool needStore) {
		if (arAttrs == null) {
			return false;
		}
		
		lock(this) {
			activeCounter++;
			// Only the first of several overlapping activations shows obj and flags the character;
			// later ones just add another timer.
			if (activeCounter == 1) {
				obj.SetActive(true);
				controller.character.isBooster = true;
			}

			ExecuteAttrGroup(character, needStore, attrGroups[0]);
			StartTimer(boosterTime, gameObject, OnEndBooster);
			if (soundIndex >= 0) {
				SoundMng.Instance.PlayCharacterSound(soundIndex);
			}
		}
		return true;
	}

	protected override void ExecuteAttrGroup(Character character, bool needStore, AttrGroup group) {
		if (arAttrs != null) {
			AttrData[] attrs = group.attrs;

			// The first attribute's remaining time stands for all of them; once it has expired the
			// attributes are reset and attached again, otherwise only their timers restart, so a
			// repeat pickup does not attach a second time.
			float remainTime = arAttrs[0].GetRecursiveRemainTime();
			if (remainTime <= float.Epsilon) {
				for (int i = 0; i < arAttrs.Length; i++) {
					arAttrs[i].Reset();
					character.AttachAttribute(attrs[i].attrType, attrs[i].attrName, arAttrs[i]);
				}
			}
			else {
				for (int i = 0; i < arAttrs.Length; i++) {
					arAttrs[i].ResetTimer();
				}
			}
			
			AddCharacterAnimation(character, group.animationType, group.animationTime, group.applyTenacityAnimation, true);
		}
	}

	public void OnCollision() {
		lock(this) {
			if (activeCounter > 0) {
				// Killing the timers first keeps the pending OnEndBooster calls from decrementing
				// the zeroed counter later.
				KillAllTimer();
				activeCounter = 0;
				obj.SetActive(false);
				controller.character.isBooster = false;

				for (int i = 0; i < arAttrs.Length; i++) {
					arAttrs[i].EndTimer();
				}
			}
		}
	}

	void OnEndBooster(object parameter) {
		lock(this) {
			// Each StartTimer call is matched by one decrement here, so with two overlapping
			// boosts the first expiry leaves the counter at 1.
			activeCounter--;
			
			//다른 부스터가 작동 중이라면 비활성화 하지 않는다
			if (activeCounter <= 0 && obj != null) {
				obj.SetActive(false);
				controller.character.isBooster = false;
			}
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		controller = null;
		if (arAttrs != null) {
			for (int i = 0; i < arAttrs.Length; i++) {
				arAttrs[i] = null;
			}
			arAttrs = null;
		}
	}
}
