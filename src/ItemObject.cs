using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A held item whose gauge fills over waitTime seconds and is then used on its owner.
/// </summary>
public class ItemObject : AttributeObject
{
	public Vector2			pivotToColor = new Vector2 ();
	public SpriteRenderer spriteRenderer;
	[HideInInspector]
	public bool calcedPivot;

	private Transform parentTrs;
	private MinimapMng.LookObject minimapLookObj;

	private bool validItem;

	private SpriteRenderer[] arSpriteRenderer;
	private int layerOrder;

	private bool startedGauge;

	public int otherPlayerSoundIndex = -1;
	public float waitTime = 3.0f;
	public string getItemAniName = string.Empty;
	public int alertIndex = -1;
	public int waitEffectIndex = -1;

	private Color spriteColor = Color.white;
	private int playEffectIndex = -1;

	//--------------------------아이템 스폰?---------------------
	private int[] spawnedObjIdx = null;
	private GameObject[] spawnedObj = null;
	private int itemIdx = -1;
	//----------------------------------------------------------
	public bool isHeroineItem
	{ get; protected set; }

	private float curWaitTime
	{ get; set; }

	public Transform trs
	{ get; protected set; }

	public int baseItemId
	{ get; protected set; }
	//----------------------------------------------------------

	public int id
	{ get; protected set; }

	private static int counter = 0;

	void Awake ()
	{
		trs = transform;

		if (spriteRenderer == null)
		{
			Debug.LogError("Failed to get item sprite: "+name);
		}

		// A negative waitTime or a missing sprite disables the gauge, sound, alert and effect.
		validItem = waitTime >= 0.0f && spriteRenderer != null;

		if (!calcedPivot)
		{
			pivotToColor = new Vector2(0.5f, 0.5f);
		}

		// Blue and alpha carry the pivot to the sprite shader, defaulting to the centre (0.5,
		// 0.5).
		spriteColor.b = pivotToColor.x;
		spriteColor.a = pivotToColor.y;
		
		List<SpriteRenderer> tempList = new List<SpriteRenderer>();
		for (int i = 0 ; i < trs.childCount; ++i)
		{
			SpriteRenderer renderForEffect = trs.GetChild(i).renderer as SpriteRenderer;
			
			if (renderForEffect != null)
			{
				tempList.Add (renderForEffect);
			}
		}
		if (tempList.Count != 0)
		{
			arSpriteRenderer = new SpriteRenderer[tempList.Count];
			tempList.CopyTo(arSpriteRenderer);
		}
	}

	public void PrepareItem(Character _owner, int spriteSortingOrder)
	{
		curWaitTime = 0.0f;
		
		ownerCharacter = _owner;
		isHeroineItem = PlayMng.Instance.IsHeroine(_owner);
		
		if (!string.IsNullOrEmpty(getItemAniName))
		{
			ownerCharacter.source.PlaySelfAnimation( getItemAniName );
		}
		
		spriteColor.r = 1.0f;
		if (isHeroineItem)
		{
			spriteColor.g = 1.0f;
		}
		else
		{
			// Green marks ownership: 1 for the heroine, 0.75 for others.
			spriteColor.g = 0.75f;
		}

		if (arSpriteRenderer != null)
		{
			layerOrder = spriteSortingOrder;
			for (int i = 0 ; i < arSpriteRenderer.Length; ++i)
			{
				SpriteRenderer renderForEffect = arSpriteRenderer[i];
				// The offset is added here and subtracted in Reset, so each PrepareItem must be
				// matched by one Reset or orders drift.
				renderForEffect.sortingOrder += layerOrder;
			}
		}
		gameObject.SetActive(true);
	}
	
	private void Initiate(int _id, Character _owner, Transform parent, Transform fireDummy, int spriteSortingOrder)
	{
		id = _id;
		parentTrs = parent;
		
		BuddyUtil.SetParent(parentTrs, trs, false);
		
		PrepareItem(_owner, spriteSortingOrder);

		if (alertIndex >= 0 && !PlayMng.Instance.IsHeroine(ownerCharacter) && validItem)
		{
			minimapLookObj = MinimapMng.Instance.Alert(gameObject, alertIndex, true, true, true);
		}
		
		if (isHeroineItem && soundIndex >= 0 && validItem)
		{
			SoundMng.Instance.PlayItemSound(soundIndex, 1.0f);
		}
		else if (!isHeroineItem && otherPlayerSoundIndex >= 0 && validItem)
		{
			SoundMng.Instance.PlayItemSound(otherPlayerSoundIndex, SoundMng.Instance.otherPlayerItemVolumeRate);
		}

		if (waitEffectIndex >= 0 && validItem)
		{
			playEffectIndex = EffectMng.Instance.PlayEffect(waitEffectIndex, fireDummy);
		}
		
		PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
		if (fsm != null)
		{
			fsm.SendEvent("StartItem");
		}
	}

	public void StartItem(Character owner, int itemId)
	{
		startedGauge = true;
		baseItemId = itemId;

		// counter gives each start a new id and is shared by all items.
		Initiate(counter++, owner, owner.source.itemGaugeDummyTrs, owner.source.fireDummy, owner.source.frontOrder);
	}

	public void StopItem()
	{
		startedGauge = false;
		curWaitTime = 0.0f;

		if (playEffectIndex >= 0)
		{
			EffectMng.Instance.StopEffect(waitEffectIndex, playEffectIndex);
			playEffectIndex = -1;
		}

		if (spawnedObjIdx != null)
		{
			for (int i = 0 ; i < spawnedObjIdx.Length; ++i)
			{
				RandomItemMng.Instance.RestoreSpawnObject(itemIdx, spawnedObjIdx[i], spawnedObj[i]);
			}
			spawnedObjIdx = null;
			spawnedObj = null;
		}
	}

	public override void Reset ()
	{
		// Base reset runs first, as the original comment requires.
		base.Reset ();	// 이게 먼저 호출되야 한다.

		curWaitTime = 0.0f;
		startedGauge = false;

		if (playEffectIndex >= 0)
		{
			EffectMng.Instance.StopEffect(waitEffectIndex, playEffectIndex);
			playEffectIndex = -1;
		}

		ownerCharacter = null;
		
		BuddyUtil.SetParent(RandomItemMng.Instance.transform, transform, false);
		gameObject.SetActive(false);

		if (arSpriteRenderer != null)
		{
			for (int i = 0 ; i < arSpriteRenderer.Length; ++i)
			{
				SpriteRenderer renderForEffect = arSpriteRenderer[i];
				renderForEffect.sortingOrder -= layerOrder;
			}
		}
		
		spawnedObjIdx = null;
		spawnedObj = null;
	}

	public void SetSpawnedObjects( int[] indices, GameObject[] objs, int item )
	{
		spawnedObjIdx = indices;
		spawnedObj = objs;
		itemIdx = item;
	}

	protected override void FixedUpdate ()
	{
		base.FixedUpdate ();

		if (validItem)
		{
			if (startedGauge)
			{
				// Fixed step of about 0.02 s per physics tick, so a 3 s waitTime fills in roughly
				// 150 ticks.
				curWaitTime += 0.0200001f;
			}

			// Clamps to waitTime so the colour ratio stays at most 1.
			if (curWaitTime >= waitTime)
			{
				curWaitTime = waitTime;
				
				UseItem();
			}
			else
			{
			}

			// Red shows the fill ratio, e.g. 1.5 s of 3 s gives 0.5.
			spriteColor.r = curWaitTime / waitTime;
			spriteRenderer.color = spriteColor;
		}
	}

	public void CheckHoldInView(Transform itemGaugeParent, Transform checkTrs)
	{
		// Only other players' items are pinned inside the camera view, offset by the sprite's half
		// width so they stay fully visible.
		if (!isHeroineItem)
		{
			bool isInView = MapMng.Instance.IsInView(checkTrs.position);
			if (!isInView)
			{
				float checkBackwardX = MapMng.Instance.playerCameraViewLeft;
				float checkForwardX = MapMng.Instance.playerCameraViewRight;
				float checkX = checkTrs.position.x;
				
				if (checkX <= checkBackwardX)
				{
					itemGaugeParent.position = new Vector2(checkBackwardX + spriteRenderer.sprite.bounds.extents.x, checkTrs.position.y);
				}
				else if (checkX >= checkForwardX)
				{
					itemGaugeParent.position = new Vector2(checkForwardX - spriteRenderer.sprite.bounds.extents.x, checkTrs.position.y);
				}
			}
			else
			{
				itemGaugeParent.position = checkTrs.position;
			}
		}
		else
		{
			itemGaugeParent.position = checkTrs.position;
		}
	}
	
	private void UseItem()
	{
		if (!startedGauge)
		{
			Debug.LogError("Item system error!!");
			return;
		}
		
		ownerCharacter.UsedItem( getItemAniName, baseItemId );
		
		PlayMakerFSM fsm = GetComponent<PlayMakerFSM>();
		if (fsm != null)
		{
			fsm.SendEvent("UseItem");
		}
		
		// Attributes go to the owner before Reset clears ownerCharacter.
		AttachAttrsToCharacter( ownerCharacter, false );
		
		Reset();

		if (minimapLookObj != null)
		{
			MinimapMng.Instance.RemoveAlert(minimapLookObj);
			minimapLookObj = null;
		}
	}

	public void CancelItem()
	{
		Reset();
		
		if (minimapLookObj != null)
		{
			MinimapMng.Instance.RemoveAlert(minimapLookObj);
			minimapLookObj = null;
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		parentTrs = null;
		trs = null;
		minimapLookObj = null;
		
		if (arSpriteRenderer != null)
		{
			for (int i = 0 ; i < arSpriteRenderer.Length; ++i)
			{
				arSpriteRenderer[i] = null;
			}
			arSpriteRenderer = null;
		}
		
		spawnedObjIdx = null;
		spawnedObj = null;
	}
}
