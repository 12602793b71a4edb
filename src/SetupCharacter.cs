/*
 * Builds a horizontal strip of character cards inside an NGUI panel, one per entry of
 * DefineCharacter.m_listCharacter, and keeps each card's look in step with server data fetched
 * through DefineNetwork coroutines. On enable it reloads inventory (and, after the first enable,
 * the character list), marks characters and parts as earned, and switches each card between its
 * selected, earned, buyable and locked views. Shop, info and buy handlers find a card by its
 * GameObject in m_dicCharacter and pass values to PlayMaker FSMs that open dialogs and move the
 * camera. Update runs a slide animation that moves the non-selected cards off screen and back,
 * using one shared timer. Each card is reachable both by list position and by dictionary key, and
 * the index stored at creation ties the two together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BuddyRunPacket;
using DefineBuddy;
using UnityEngine;

public class SetupCharacter : MonoBehaviour
{
	/// <summary>
	/// Value type, so every read from the list or dictionary is a copy. Changing a field only
	/// sticks if the copy is written back, as UpdateFadeOut does. Reference fields such as trs and
	/// state still reach the live objects.
	/// </summary>
	public struct CardInfo
	{
		public DefineBuddy.CharacterState data;
		public CharacterCardState state;
		public UISprite background;
		public UIButton button;
		public PlayMakerFSM fsm;
		public Transform trs;
		public Vector3 localpos;
		public Vector3 moveTargetPos;
		public int index;
	}
	public PlayMakerFSM m_fsmCam;
	/// <summary>
	/// Gap in panel units between neighbouring cards, used for both card layout and panel
	/// scrolling.
	/// </summary>
	public int m_depthNumbering = 2000;
	public UIPanel m_panel;
	public int m_interval;
	/// <summary>
	/// Distance a non-selected card slides sideways during the fade-out animation.
	/// </summary>
	public float m_defaultScreenWidth = 1920f;
	/// <summary>
	/// Index into m_listCharacterCard, not a character id.
	/// </summary>
	public int m_selCharacter;
	public GameObject m_resCard;
	public PlayMakerFSM m_fsmScriptHelper;
	public PlayMakerFSM m_fsmDialogToyShop;
	public PlayMakerFSM m_fsmDialogCharacterInfo;
	public PlayMakerFSM m_fsmDialogSlot;
	public PlayMakerFSM m_fsmEffectHeart;
	public PlayMakerFSM m_fsmEffectCoinAdd;
	public PlayMakerFSM m_fsmEffectCoinEnd;
	/// <summary>
	/// Holds cards in creation order. Positions match DefineCharacter.m_listCharacter indices and
	/// CharKey - 10000 from the server.
	/// </summary>
	public List<SetupCharacter.CardInfo> m_listCharacterCard = new List<SetupCharacter.CardInfo>();
	/// <summary>
	/// Keyed by each card's root GameObject, which is the object the button handlers walk up to.
	/// </summary>
	public Dictionary<GameObject, SetupCharacter.CardInfo> m_dicCharacter = new Dictionary<GameObject, SetupCharacter.CardInfo>();
	/// <summary>
	/// Name colour for earned characters. Cards that are not earned use white.
	/// </summary>
	private Color m_oringNameColor = new Color(1f, 0.40784314f, 0.39607844f, 1f);
	/// <summary>
	/// Slot i lines up with ItemKey[i] of the server's character info and with listPartsTypes[i] of
	/// the card.
	/// </summary>
	public SetupParts[] m_arrSetParts;
	/// <summary>
	/// False on the first enable, so that enable skips the character-list request. Every later
	/// enable runs it.
	/// </summary>
	public bool m_bCallCharacterList;
	public List<int> m_listEquipKeys = new List<int>();
	private PlayMakerFSM m_fsm;
	private bool m_bFadeOut;
	private bool m_bFadeIn;
	private float aniTimer;
	/// <summary>
	/// Scratch vector reused by several methods, so no value in it survives between calls.
	/// </summary>
	private Vector3 m_pos = Vector3.zero;
	private void Start()
	{
		for (int i = 0; i < DefineCharacter.m_listCharacter.Count; i++)
		{
			DefineBuddy.CharacterState current = DefineCharacter.m_listCharacter[i];
			this.CreateCharacterCard(this.m_resCard, current);
		}
		this.m_fsm = base.GetComponent<PlayMakerFSM>();
		if (this.m_fsm == null)
		{
			return;
		}
	}
	private void Update()
	{
		this.UpdateFadeOut();
		this.UpdateFadeIn();
	}
	/// <summary>
	/// The three effect objects start hidden each time the screen opens. The inventory request runs
	/// on every enable.
	/// </summary>
	private void OnEnable()
	{
		this.m_fsmEffectHeart.gameObject.SetActive(false);
		this.m_fsmEffectCoinAdd.gameObject.SetActive(false);
		this.m_fsmEffectCoinEnd.gameObject.SetActive(false);
		if (this.m_bCallCharacterList)
		{
			base.StartCoroutine(this.RequestCharacterList());
		}
		else
		{
			this.m_bCallCharacterList = true;
		}
		base.StartCoroutine(this.RequestInventoryInfo());
	}
	/// <summary>
	/// obj is the shop button, and its parent is the card. The camera target is the panel's x
	/// offset plus the card and button local positions, which gives the button's place in the
	/// panel's parent space.
	/// </summary>
	private void ShopButton(GameObject obj)
	{
		if (DefineCharacter.m_bTutorialToyShop)
		{
			DefineCharacter.m_bTutorialToyShop = false;
		}
		GameObject gameObject = obj.transform.parent.gameObject;
		this.FadeOutCard(gameObject);
		this.m_fsmDialogToyShop.FsmVariables.GetFsmGameObject("selectCard").Value = gameObject;
		this.m_pos.Set(this.m_panel.transform.localPosition.x, 0f, 0f);
		this.m_fsmCam.FsmVariables.GetFsmVector3("ShopButtonPos").Value = this.m_pos + obj.transform.parent.localPosition + obj.transform.localPosition;
		this.m_fsmCam.SendEvent("Event_ViewDialogToyShop");
	}
	/// <summary>
	/// obj sits two levels under the card, so the grandparent is used as the dictionary key. Every
	/// dialog text and sprite comes from the data table row for the card's character id.
	/// </summary>
	private void InfoButton(GameObject obj)
	{
		GameObject gameObject = obj.transform.parent.parent.gameObject;
		this.m_pos.Set(this.m_panel.transform.localPosition.x, 0f, 0f);
		SetupCharacter.CardInfo cardInfo;
		if (this.m_dicCharacter.TryGetValue(gameObject, out cardInfo))
		{
			this.m_fsmDialogCharacterInfo.FsmVariables.GetFsmVector3("startPos").Value = this.m_pos + gameObject.transform.localPosition + obj.transform.parent.localPosition + obj.transform.localPosition;
			this.m_fsmDialogCharacterInfo.FsmVariables.GetFsmString("CharDescription").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(cardInfo.state.m_characterId).m_Description;
			this.m_fsmDialogCharacterInfo.FsmVariables.GetFsmString("TypeDescription").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(cardInfo.state.m_characterId).m_DescriptionType;
			this.m_fsmDialogCharacterInfo.FsmVariables.GetFsmString("SpecialDescription").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(cardInfo.state.m_characterId).m_DescriptionSpecial;
			this.m_fsmDialogCharacterInfo.FsmVariables.GetFsmString("CharSpriteName").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(cardInfo.state.m_characterId).m_IconFileName;
			this.m_fsmDialogCharacterInfo.FsmVariables.GetFsmString("TypeSpriteName").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(cardInfo.state.m_characterId).m_TypeIconName;
			this.m_fsmDialogCharacterInfo.FsmVariables.GetFsmString("SpecialSpriteName").Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(cardInfo.state.m_characterId).m_SpecialIconName;
			this.m_fsmCam.SendEvent("Event_ViewDialogToyInfo");
			return;
		}
		DebugLog.e("Error. not find character object");
	}
	/// <summary>
	/// Spends hearts to buy the card's character. When the local heart count is too low, or the
	/// server reports failure, the same not-enough-hearts dialog opens. After a successful buy, the
	/// list and inventory refresh first, so the card is already showing its earned state when it is
	/// clicked.
	/// </summary>
	private IEnumerator BuyCharacter(GameObject _obj)
	{
		if (!this.m_dicCharacter.ContainsKey(_obj))
		{
			// Unknown objects just end the coroutine after one frame.
			yield return null;
		}
		else
		{
			SetupCharacter.CardInfo _card = this.m_dicCharacter[_obj];
			int _id = _card.data.id;
			int _purchaseHeart = _card.data.heart;
			if (DefineNetwork.m_hearts >= _purchaseHeart)
			{
				yield return base.StartCoroutine(DefineNetwork.RequestBuyItemMessage(BuddyRunPacket.Request.eBuyType.eBuyCharacter, _id, BuddyRunPacket.Request.ePayType.eHeart, _id, null, null));
				if (!DefineNetwork.m_bBuyFail)
				{
					_card.state.m_fsmEffectBuy.gameObject.SetActive(true);
					yield return base.StartCoroutine(this.RequestCharacterList());
					yield return base.StartCoroutine(this.RequestInventoryInfo());
					_card.state.m_fsm.SendEvent("NGUI / ON CLICK");
				}
				else
				{
					this.m_fsmCam.SendEvent("Event_ViewDialogHeart_NotEnough");
				}
			}
			else
			{
				this.m_fsmCam.SendEvent("Event_ViewDialogHeart_NotEnough");
			}
		}
	}
	/// <summary>
	/// Reapplies every equipped part on the card UIs. CharKey maps to a card by subtracting 10000,
	/// so CharKey 10003 updates card 3. Each ItemKey[i] goes to the part type listPartsTypes[i], so
	/// a character needs at least as many part types as item keys.
	/// </summary>
	private IEnumerator RequestCharacterList()
	{
		yield return base.StartCoroutine(DefineNetwork.RequestGetCharacterList(null, null));
		foreach (KeyValuePair<int, BuddyRunPacket.Response.CharInfo> current in DefineNetwork.m_dicCharacters)
		{
			BuddyRunPacket.Response.CharInfo value = current.Value;
			if (value != null)
			{
				int index = value.CharKey - 10000;
				for (int i = 0; i < value.ItemKey.Length; i++)
				{
					SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(this.m_listCharacterCard[index].state.m_charSource, this.m_listCharacterCard[index].state.m_listPartsTypes[i].name, value.ItemKey[i], -1);
				}
			}
		}
	}
	/// <summary>
	/// Uses m_selCharacter regardless of which card triggered the calling chain. The stored string
	/// id is turned back into an int here.
	/// </summary>
	private IEnumerator RequestEquipCharacter()
	{
		int _id = Convert.ToInt32(this.m_listCharacterCard[this.m_selCharacter].state.m_characterId);
		yield return base.StartCoroutine(DefineNetwork.RequestEquipCharacterMessage(_id, null, null));
	}
	/// <summary>
	/// Collects equipped keys from the part slots, skipping empty slots and -1 entries, then sends
	/// them for the given card. Next it equips the character held in m_selCharacter and refetches
	/// the character list. That last fetch only refreshes network data and does not re-equip the
	/// card UIs.
	/// </summary>
	private IEnumerator RequestEquipParts(int selCharacter)
	{
		// m_listEquipKeys is a shared field, so it is rebuilt from scratch on every call.
		this.m_listEquipKeys.Clear();
		for (int i = 0; i < this.m_arrSetParts.Length; i++)
		{
			SetupParts setupParts = this.m_arrSetParts[i];
			if (setupParts != null && setupParts.m_keyEquiped != -1)
			{
				this.m_listEquipKeys.Add(setupParts.m_keyEquiped);
			}
		}
		int _id = Convert.ToInt32(this.m_listCharacterCard[selCharacter].state.m_characterId);
		yield return base.StartCoroutine(DefineNetwork.RequestEquipPartsMessage(_id, this.m_listEquipKeys.ToArray(), null, null));
		yield return base.StartCoroutine(this.RequestEquipCharacter());
		yield return base.StartCoroutine(DefineNetwork.RequestGetCharacterList(null, null));
	}
	private IEnumerator RequestInventoryInfo()
	{
		yield return base.StartCoroutine(DefineNetwork.RequestGetInventoryMessage(null, null));
		// Earned ids fall into two bands. 10000–19999 maps to character index id - 10000, and
		// 50000–99999 maps to part index id - 50000. For example, 10002 marks character 2, 50005
		// marks part 5, and 20000 matches neither band and is ignored.
		foreach (int current in DefineNetwork.m_listEarnIDs)
		{
			if (current - 10000 < 10000 && current - 10000 >= 0)
			{
				DefineCharacter.m_listCharacter[current - 10000].earned = true;
			}
			else if (current - 50000 < 50000 && current - 50000 >= 0)
			{
				DefineCharacter.m_listParts[current - 50000].earned = true;
			}
		}
		// Applies one of four card looks to each character. An earned character is either the
		// current selection (with the tutorial finger while the toy-shop tutorial runs) or a plain
		// earned card. A character that is not earned either shows the lock card when its unlock
		// flag is set, or shows the buy card with its heart price.
		for (int i = 0; i < DefineCharacter.m_listCharacter.Count; i++)
		{
			if (DefineCharacter.m_listCharacter[i].earned)
			{
				if (DefineCharacter.m_selCharacterIndex != i)
				{
					this.m_listCharacterCard[i].state.m_earnCard.gameObject.SetActive(true);
					this.m_listCharacterCard[i].state.m_selCard.gameObject.SetActive(false);
				}
				else
				{
					this.m_listCharacterCard[i].state.m_earnCard.gameObject.SetActive(false);
					this.m_listCharacterCard[i].state.m_selCard.gameObject.SetActive(true);
					if (DefineCharacter.m_bTutorialToyShop)
					{
						this.m_listCharacterCard[i].state.m_tutorialFinger.gameObject.SetActive(true);
					}
				}
				this.m_listCharacterCard[i].state.m_buyCard.gameObject.SetActive(false);
				this.m_listCharacterCard[i].state.m_lockCard.gameObject.SetActive(false);
				this.m_listCharacterCard[i].state.m_btShop.gameObject.SetActive(true);
				this.m_listCharacterCard[i].state.m_btBuy.gameObject.SetActive(false);
				this.m_listCharacterCard[i].state.m_name.color = this.m_oringNameColor;
				// These FSM bools tell the card's FSM whether the character is not earned and
				// whether it has no action available.
				this.m_listCharacterCard[i].fsm.FsmVariables.GetFsmBool("bNotEarn").Value = false;
				this.m_listCharacterCard[i].fsm.FsmVariables.GetFsmBool("bNothing").Value = false;
			}
			else
			{
				this.m_listCharacterCard[i].state.m_earnCard.gameObject.SetActive(false);
				this.m_listCharacterCard[i].state.m_selCard.gameObject.SetActive(false);
				this.m_listCharacterCard[i].state.m_name.color = Color.white;
				this.m_listCharacterCard[i].fsm.FsmVariables.GetFsmBool("bNotEarn").Value = true;
				if (DefineCharacter.m_listCharacter[i].unlock)
				{
					this.m_listCharacterCard[i].state.m_buyCard.gameObject.SetActive(false);
					this.m_listCharacterCard[i].state.m_lockCard.gameObject.SetActive(true);
					this.m_listCharacterCard[i].fsm.FsmVariables.GetFsmBool("bNothing").Value = true;
					this.m_listCharacterCard[i].state.m_btShop.gameObject.SetActive(false);
					this.m_listCharacterCard[i].state.m_btBuy.gameObject.SetActive(false);
					// Locked cards show the dimmed image. MakePixelPerfect resizes the sprite to
					// that image's native size.
					this.m_listCharacterCard[i].state.m_lockCharacter.spriteName = this.m_listCharacterCard[i].data.dimdImageName;
					this.m_listCharacterCard[i].state.m_lockCharacter.MakePixelPerfect();
				}
				else
				{
					this.m_listCharacterCard[i].state.m_buyCard.gameObject.SetActive(true);
					this.m_listCharacterCard[i].state.m_lockCard.gameObject.SetActive(false);
					this.m_listCharacterCard[i].state.m_labelPurchase.text = DefineCharacter.m_listCharacter[i].heart.ToString();
					this.m_listCharacterCard[i].state.m_btShop.gameObject.SetActive(false);
					this.m_listCharacterCard[i].state.m_btBuy.gameObject.SetActive(true);
				}
			}
		}
	}
	/// <summary>
	/// Scrolls the panel so the selected card comes into view, then clicks it. Every card is
	/// treated as having the selected card's background width. The panel x is -(num + num2). For
	/// example, with view 1920, width 400 and interval 40, card 5 gives num = -760 and num2 = 2200,
	/// so the panel x is -1440.
	/// </summary>
	private void SelectedCharacter()
	{
		this.m_selCharacter = DefineCharacter.m_selCharacterIndex;
		UISprite background = this.m_listCharacterCard[this.m_selCharacter].background;
		float num = -(this.m_panel.GetViewSize().x / 2f) + (float)(background.width / 2);
		float num2 = (float)((background.width + this.m_interval) * this.m_selCharacter);
		// The first three cards pin the panel at x = 0, because num + num2 becomes zero. The last
		// three pin it so the last card's right edge meets the view's right edge.
		if (this.m_selCharacter < 3)
		{
			num2 = this.m_panel.GetViewSize().x / 2f - (float)(background.width / 2);
		}
		else if (this.m_selCharacter > this.m_listCharacterCard.Count - 4)
		{
			num2 = (float)((background.width + this.m_interval) * (this.m_listCharacterCard.Count - 1)) - this.m_panel.GetViewSize().x / 2f + (float)(background.width / 2) + (float)this.m_interval;
		}
		this.m_pos.Set(-(num + num2), this.m_panel.transform.localPosition.y, this.m_panel.transform.localPosition.z);
		this.m_panel.transform.localPosition = this.m_pos;
		this.m_listCharacterCard[this.m_selCharacter].fsm.SendEvent("NGUI / ON CLICK");
	}
	/// <summary>
	/// Saves the equipped parts for the card's stored index.
	/// </summary>
	private void FadeInCard(GameObject obj)
	{
		SetupCharacter.CardInfo cardInfo;
		if (this.m_dicCharacter.TryGetValue(obj, out cardInfo))
		{
			base.StartCoroutine(this.RequestEquipParts(cardInfo.index));
		}
	}
	/// <summary>
	/// Prepares the toy-shop dialog with the card's character object, its parent and its name. It
	/// also copies the server's equipped item of each slot into the matching SetupParts. The
	/// character id must exist in DefineNetwork.m_dicCharacters, or the dictionary indexer throws.
	/// </summary>
	private void FadeOutCard(GameObject obj)
	{
		SetupCharacter.CardInfo cardInfo;
		if (!this.m_dicCharacter.TryGetValue(obj, out cardInfo))
		{
			return;
		}
		cardInfo.state.m_fsm.SendEvent("NGUI / ON CLICK");
		this.m_fsmDialogToyShop.FsmVariables.GetFsmGameObject("objCharacter").Value = cardInfo.state.m_charSource.gameObject;
		this.m_fsmDialogToyShop.FsmVariables.GetFsmGameObject("originParent").Value = cardInfo.state.gameObject;
		this.m_fsmDialogToyShop.FsmVariables.GetFsmString("strCharName").Value = cardInfo.state.m_name.text;
		for (int i = 0; i < this.m_arrSetParts.Length; i++)
		{
			SetupParts setupParts = this.m_arrSetParts[i];
			if (setupParts != null)
			{
				int id = Convert.ToInt32(cardInfo.state.m_characterId);
				setupParts.m_equipedId = DefineNetwork.m_dicCharacters[id].ItemKey[i];
			}
		}
	}
	/// <summary>
	/// Returns the non-selected cards from their off-screen targets to their home positions. The
	/// timer grows at four per second, so the move takes about a quarter of a second. Vector3.Lerp
	/// clamps t to 1. Toggling the selected card's name off and on re-enables that object.
	/// </summary>
	private void UpdateFadeIn()
	{
		if (!this.m_bFadeIn)
		{
			return;
		}
		// aniTimer is shared with UpdateFadeOut. If both flags were set at once, the timer would
		// advance twice per frame.
		this.aniTimer += Time.deltaTime * 4f;
		for (int i = 0; i < this.m_listCharacterCard.Count; i++)
		{
			if (this.m_selCharacter != i)
			{
				SetupCharacter.CardInfo cardInfo = this.m_listCharacterCard[i];
				cardInfo.trs.localPosition = Vector3.Lerp(cardInfo.moveTargetPos, cardInfo.localpos, this.aniTimer);
			}
		}
		if (this.aniTimer > 1f)
		{
			this.m_listCharacterCard[this.m_selCharacter].state.m_name.gameObject.SetActive(false);
			this.m_listCharacterCard[this.m_selCharacter].state.m_name.gameObject.SetActive(true);
			this.m_bFadeIn = false;
			this.aniTimer = 0f;
		}
	}
	/// <summary>
	/// Cards left of the selection slide left by m_defaultScreenWidth and cards to the right slide
	/// right, over about a quarter of a second.
	/// </summary>
	private void UpdateFadeOut()
	{
		if (!this.m_bFadeOut)
		{
			return;
		}
		this.aniTimer += Time.deltaTime * 4f;
		for (int i = 0; i < this.m_listCharacterCard.Count; i++)
		{
			if (this.m_selCharacter != i)
			{
				SetupCharacter.CardInfo cardInfo = this.m_listCharacterCard[i];
				Vector3 vector = default(Vector3);
				if (i < this.m_selCharacter)
				{
					vector = cardInfo.localpos - Vector3.right * this.m_defaultScreenWidth;
				}
				else
				{
					vector = cardInfo.localpos + Vector3.right * this.m_defaultScreenWidth;
				}
				cardInfo.trs.localPosition = Vector3.Lerp(cardInfo.localpos, vector, this.aniTimer);
				if (this.aniTimer >= 1f)
				{
					// The end point is stored as moveTargetPos so UpdateFadeIn can start from it.
					// The copy is written back to the list only, because UpdateFadeIn reads from
					// the list and the dictionary's copies keep their old value.
					cardInfo.moveTargetPos = vector + Vector3.zero;
					this.m_listCharacterCard[i] = cardInfo;
				}
			}
		}
		if (this.aniTimer >= 1f)
		{
			this.m_bFadeOut = false;
			this.aniTimer = 0f;
		}
	}
	/// <summary>
	/// Sends Event_Selected to every other card's FSM. If the clicked card's list position differs
	/// from the current selection, it notifies the script helper and updates m_selCharacter.
	/// </summary>
	private void SelectCharacter(GameObject _obj)
	{
		int num = 0;
		foreach (SetupCharacter.CardInfo current in this.m_listCharacterCard)
		{
			PlayMakerFSM fsm = current.fsm;
			if (fsm.gameObject != _obj)
			{
				fsm.SendEvent("Event_Selected");
			}
			else if (this.m_selCharacter != num)
			{
				this.m_fsmScriptHelper.SendEvent("Event_Changed");
				this.m_selCharacter = num;
			}
			num++;
		}
	}
	/// <summary>
	/// Instantiates a card and requires a UIButton, a child UISprite, a CharacterCardState and a
	/// PlayMakerFSM on it, returning early at the first one missing. Cards are laid out left to
	/// right. With view 1920, width 400 and interval 40, the first card sits at x = -720 and the
	/// second at -280.
	/// </summary>
	private void CreateCharacterCard(UnityEngine.Object res, DefineBuddy.CharacterState charState)
	{
		UIButton component = (UnityEngine.Object.Instantiate(res) as GameObject).GetComponent<UIButton>();
		if (component == null)
		{
			return;
		}
		UISprite componentInChildren = component.GetComponentInChildren<UISprite>();
		if (componentInChildren == null)
		{
			return;
		}
		component.gameObject.name = res.name;
		component.transform.parent = base.gameObject.transform;
		component.transform.localPosition = Vector3.zero;
		component.transform.localRotation = Quaternion.identity;
		component.transform.localScale = Vector3.one;
		component.gameObject.layer = base.gameObject.layer;
		float num = -(this.m_panel.GetViewSize().x / 2f) + (float)(componentInChildren.width / 2) + (float)this.m_interval;
		float num2 = (float)((componentInChildren.width + this.m_interval) * this.m_listCharacterCard.Count);
		component.transform.localPosition = new Vector3(num + num2, 0f, 0f);
		CharacterCardState component2 = component.GetComponent<CharacterCardState>();
		if (component2 == null)
		{
			return;
		}
		component2.m_name.text = charState.name;
		component2.m_pathAsset = charState.path;
		// Stored as a string, so later code turns it back with Convert.ToInt32.
		component2.m_characterId = charState.id.ToString();
		component2.m_listPartsTypes = charState.listPartsTypes;
		component2.m_curPos.Set(num + num2, 0f, 0f);
		component2.m_prePos = component2.m_curPos;
		component2.m_fsmBtInfo.FsmVariables.GetFsmGameObject("ObjInfoDialog").Value = this.m_fsmDialogCharacterInfo.gameObject;
		component2.m_name.depth = componentInChildren.depth + 1;
		PlayMakerFSM component3 = component.GetComponent<PlayMakerFSM>();
		if (component3 == null)
		{
			return;
		}
		SetupCharacter.CardInfo value = default(SetupCharacter.CardInfo);
		value.data = charState;
		value.state = component2;
		value.background = componentInChildren;
		value.button = component;
		value.fsm = component3;
		value.trs = component.transform;
		value.localpos = value.trs.localPosition;
		value.moveTargetPos = Vector3.zero;
		// Taken before the add, so while the list and dictionary grow together this equals the
		// card's list position.
		value.index = this.m_dicCharacter.Count;
		this.m_dicCharacter.Add(component2.gameObject, value);
		this.m_listCharacterCard.Add(value);
	}
	/// <summary>
	/// While the toy-shop tutorial runs, the slot dialog gets its tutorial-hide event instead of
	/// the normal open event.
	/// </summary>
	private void OpenTutorialSlotDialog()
	{
		if (DefineCharacter.m_bTutorialToyShop)
		{
			this.m_fsmDialogSlot.SendEvent("Event_TutorialHide");
		}
		else
		{
			this.m_fsmDialogSlot.SendEvent("Event_In");
		}
	}
}
