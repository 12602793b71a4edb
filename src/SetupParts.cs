using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DefineBuddy;

/// <summary>
/// Builds one horizontal row of cards for the parts of one type on the card selected in the toy
/// shop. One card at a time is selected (m_selObjCard) and one is equipped (m_equipCard). A card's
/// state is shown by which sprite is active: earned, equip, buy, or the wider buy panel.
/// </summary>
public class SetupParts : MonoBehaviour
{
	public struct CardInfo
	{
		public PartsCardState state;
		public UIButton button;
		public PlayMakerFSM fsm;
		public Transform trs;
		public Vector3 localpos;
		public Vector3 moveTargetPos;
		public int index;
	}

	public PlayMakerFSM m_fsmCam;
	public UILabel m_labelTypeName;
	public PlayMakerFSM m_fsmToyShopPanel;
	public CharacterSource m_charSource;
	public CharacterCardState m_stateCharacter;
	public PlayMakerFSM m_fsmEffectBuy;

	public int m_indexPartsSlot = 0;

	public PartsData[] m_dataParts;

	public GameObject m_resCard;
	public GameObject m_resEmpty;

	public UIPanel m_panel;
	public UIScrollView m_scrollView;
	
	public string m_assetPath = string.Empty;

	public int m_interval;

	/// <summary>
	/// Both collections hold the same CardInfo values, added together in creation order.
	/// CardInfo.index is the position in m_listParts and in listParts of the current parts type, so
	/// the collections must never be reordered separately.
	/// </summary>
	public Dictionary<GameObject, CardInfo> m_dicParts = new Dictionary<GameObject, CardInfo>();
	public List<CardInfo> m_listParts = new List<CardInfo>();
	
	public int m_equipedId = -1;
	
	public int m_depthNumbering = 2000;
	
	public GameObject m_selObjCard;
	public int m_selCard;
	public int m_equipCard;

	public int m_keyEquiped = -1;

	public SetupCharacter m_setupChar;

	public UISprite m_background;
	private int m_cntParts;

	private Vector3 m_vEquipPos = Vector3.zero;
	private Vector3 m_vCurrPos = Vector3.zero;

	private bool m_bScrolling = false;
	private float m_deltaScrolling = 0.0f;

	// Default setup...
	private void OnEnable()
    {
		// Cards rebuilt on each enable would otherwise be looked up alongside stale entries from
		// the last visit.
		m_dicParts.Clear();
		m_listParts.Clear();

		m_bScrolling = false;

		m_dataParts = null;

		m_panel.clipOffset = Vector2.zero;
		m_panel.gameObject.transform.localPosition = Vector3.zero;

		// This method does nothing when the toy shop has no selected card, which leaves both
		// collections empty; OnDisable then returns early.
		GameObject component = m_fsmToyShopPanel.FsmVariables.FindFsmGameObject("selectCard").Value;
		if(component != null)
		{
			m_stateCharacter = component.GetComponent<CharacterCardState>();
			m_charSource = m_stateCharacter.m_charSource;

			foreach(PartsInfo info in m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].listParts)
				CreatePartsCard(m_resCard, info);

			// The empty card is created last because its x position uses m_cntParts after all part
			// cards have been counted.
			CreateEmptyCard(m_resEmpty);
			
			m_labelTypeName.text = m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].name.ToUpper();
		}
	}

	private void OnDisable()
	{
		m_fsmEffectBuy.gameObject.SetActive(false);

		if(m_listParts.Count == 0)
			return;

		if(m_charSource == null)
			return;

		// Reapplies the equipped part to the character on close. This undoes any part that was
		// only selected for preview in the buy panel.
		if(SingletonMonoBehaviour<CharacterSourceMng>.Instance != null)
			SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].name, m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].listParts[m_equipCard].id, gameObject.layer);

		m_keyEquiped = m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].listParts[m_equipCard].id;
		m_setupChar.m_bCallCharacterList = false;
	}
	
	private void OnExit()
	{
		m_cntParts = 0;
		m_depthNumbering = 2000;

		// The idx++, idx-- pair leaves idx at 0, so child 0 is destroyed each pass until the panel
		// has no children. DestroyImmediate is needed for this, because a deferred Destroy would
		// keep childCount unchanged and the loop would never end.
		for(int idx = 0;idx < m_panel.transform.childCount; idx++, idx--)
			DestroyImmediate(m_panel.transform.GetChild(idx).gameObject);
	}

	private IEnumerator RequestInventoryInfo()
	{
		yield return StartCoroutine(DefineNetwork.RequestGetInventoryMessage());

		foreach(int _id in DefineNetwork.m_listEarnIDs)
		{
			// Inventory IDs are banded: 10000-19999 are character indices and 50000-99999 are part
			// indices. For example, 50012 marks m_listParts[12] as earned.
			if(_id - 10000 < 10000 && _id - 10000 >= 0)
				DefineCharacter.m_listCharacter[_id - 10000].earned = true;
			else if(_id - 50000 < 50000 && _id - 50000 >= 0)
				DefineCharacter.m_listParts[_id - 50000].earned = true;
		}
	}

	private IEnumerator BuyParts(GameObject _obj)
	{
		if(m_dicParts.ContainsKey(_obj) == false)
		{
			yield return null;
			yield break;
		}

		CardInfo _card = m_dicParts[_obj];

		int _id = m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].listParts[_card.index].id;
		int _purchaseCoin = m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].listParts[_card.index].coin;
	
		// The coin check here is only local. The server result is read from m_bBuyFail after the
		// inventory refresh.
		if(DefineNetwork.m_coins >= _purchaseCoin)
		{
			yield return StartCoroutine(DefineNetwork.RequestBuyItemMessage(BuddyRunPacket.Request.eBuyType.eBuyParts, _id, BuddyRunPacket.Request.ePayType.eCoin, SingletonMonoBehaviour<CharacterSourceMng>.Instance.partsDatas[m_charSource.characterId].characterId));

			yield return StartCoroutine(RequestInventoryInfo());

			if(DefineNetwork.m_bBuyFail == false)
			{
				m_fsmEffectBuy.gameObject.SetActive(true);
				m_fsmEffectBuy.SendEvent("Event_Start");

				// Selection is reset to the equipped card before EquipParts runs. Otherwise the
				// early return for a card that is already selected would skip the bought card,
				// which is still selected in buy-panel mode.
				m_selObjCard = m_listParts[m_equipCard].state.gameObject;
				EquipParts(_obj);
			}
			else
			{
				m_fsmCam.SendEvent("Event_ViewDialogCoins");
				m_fsmToyShopPanel.SendEvent("Event_ChangeFadeOut");
			}
		}
		else
		{
			m_fsmCam.SendEvent("Event_ViewDialogCoins_NotEnough");
			m_fsmToyShopPanel.SendEvent("Event_ChangeFadeOut");
		}
	}

	private void BackBuyPartsPanel()
	{
		if(m_listParts.Count == 0)
			return;

		if(m_charSource == null)
			return;

		EquipParts(m_listParts[m_equipCard].state.gameObject);
	}

	private void EquipParts(GameObject _obj)
	{
		// A second tap on the selected card, or a tap during the scroll animation, is ignored.
		if(m_selObjCard == _obj)
			return;

		if(m_dicParts.ContainsKey(_obj) == false)
			return;

		if(m_bScrolling)
			return;

		CardInfo _card = m_dicParts[_obj];

		CheckScrolling(_card.state.m_spriteBuyCard.width, _card.index);

		// card width - buy btn width..
		float _buyX = _card.state.m_spriteBuyPanel.width - _card.state.m_spriteBuyCard.width;

		if(m_selObjCard != null)
		{
			CardInfo _sel = m_dicParts[m_selObjCard];

			// Deselecting an unbought card closes its buy panel, so cards to its right move left
			// by _buyX.
			if(m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].listParts[_sel.index].earned == true)
			{
				_sel.state.m_spriteEquipCard.gameObject.SetActive(false);
				_sel.state.m_spriteEarnCard.gameObject.SetActive(true);
				_sel.state.m_labelCoins.parent.gameObject.SetActive(false);
			}
			else
			{
				_sel.state.m_spriteBuyPanel.gameObject.SetActive(false);
				_sel.state.m_spriteBuyCard.gameObject.SetActive(true);
				_sel.state.m_labelCoins.parent.gameObject.SetActive(true);

				{
					int idx = 0;
					foreach(CardInfo ci in m_listParts)
					{
						if(idx > _sel.index)
						{
							ci.state.transform.localPosition = new Vector3(ci.state.transform.localPosition.x - _buyX, ci.state.transform.localPosition.y, ci.state.transform.localPosition.z);
						}

						idx++;
					}
				}
			}
		}

		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].name, m_stateCharacter.m_listPartsTypes[m_indexPartsSlot].listParts[_card.index].id, gameObject.layer);

		// Earned to equipped: the card becomes selected and equipped. Buy to buy panel: the card
		// is selected only, as a preview. Buy panel tapped again: the card becomes equipped. An
		// equipped card matches none of these branches.
		if(_card.state.m_spriteEarnCard.gameObject.activeSelf == true)
		{
			_card.state.m_spriteEarnCard.gameObject.SetActive(false);
			_card.state.m_spriteEquipCard.gameObject.SetActive(true);
			
			m_selObjCard = _obj;
			m_selCard = _card.index;

			m_equipCard = _card.index;
		}
		else if(_card.state.m_spriteBuyCard.gameObject.activeSelf == true)
		{
			_card.state.m_spriteBuyCard.gameObject.SetActive(false);
			_card.state.m_spriteBuyPanel.gameObject.SetActive(true);
			_card.state.m_labelCoins.parent.gameObject.SetActive(false);

			{
				int idx = 0;
				foreach(CardInfo ci in m_listParts)
				{
					if(idx > _card.index)
					{
						ci.state.transform.localPosition = new Vector3(ci.state.transform.localPosition.x + _buyX, ci.state.transform.localPosition.y, ci.state.transform.localPosition.z);
					}
					
					idx++;
				}
			}
				
			m_selObjCard = _obj;
			m_selCard = _card.index;
		}
		else if(_card.state.m_spriteBuyPanel.gameObject.activeSelf == true)
		{
			_card.state.m_spriteBuyPanel.gameObject.SetActive(false);
			_card.state.m_spriteEquipCard.gameObject.SetActive(true);

			{
				int idx = 0;
				foreach(CardInfo ci in m_listParts)
				{
					if(idx > _card.index)
					{
						ci.state.transform.localPosition = new Vector3(ci.state.transform.localPosition.x - _buyX, ci.state.transform.localPosition.y, ci.state.transform.localPosition.z);
					}
					
					idx++;
				}
			}

			m_selObjCard = _obj;
			m_selCard = _card.index;

			m_equipCard = _card.index;
		}
	}

	private void onDownload( string assetName, object param )
    {
		CreatePartsCard(m_resCard, (PartsData)param);
	}

	private void CreateEmptyCard(UnityEngine.Object res)
	{
		UISprite spr = (Instantiate(res) as GameObject).GetComponent<UISprite>();
		if(spr == null)
			return;

		spr.gameObject.name = res.name;
		spr.transform.parent = m_panel.transform;
		spr.transform.localPosition = Vector3.zero;
		spr.transform.localRotation = Quaternion.identity;
		spr.transform.localScale = Vector3.one;
		spr.gameObject.layer = gameObject.layer;
		
		// The empty card sits two slots past the last counted card. With m_cntParts = 3, that is
		// slot index 5.
		float x = -(m_background.width / 2) + spr.width / 2 + 8;

		float y = (spr.width + m_interval) * ((m_cntParts) + 2);

		spr.transform.localPosition = new Vector3(x + y, 0, 0);
	}

	private void CreatePartsCard(UnityEngine.Object res, PartsInfo parts)
	{
		UIButton btn = (Instantiate(res) as GameObject).GetComponent<UIButton>();
		if(btn == null)
			return;
		
		UISprite spr = btn.GetComponentInChildren<UISprite>();
		if(spr == null)
			return;
		
		btn.gameObject.name = res.name;
		btn.transform.parent = m_panel.transform;
		btn.transform.localPosition = Vector3.zero;
		btn.transform.localRotation = Quaternion.identity;
		btn.transform.localScale = Vector3.one;
		btn.gameObject.layer = gameObject.layer;
		
		float x = -(m_background.width / 2) + spr.width / 2 + 8;
		// The post-increment counts this card even if it later returns early for missing
		// components. Such a card keeps its slot in the layout but is never added to the
		// collections.
		float y = (spr.width + m_interval) * m_cntParts++;
		
		btn.transform.localPosition = new Vector3(x + y, 0, 0);
		
		PartsCardState state = btn.GetComponent<PartsCardState>();
		if(state == null)
			return;

		// asset path..
		string _path = ((UnityEngine.Object)m_charSource).name + "Parts";
		state.m_spriteParts.atlas = PrefabsPoolMng.Instance.GetAtlas(_path);
		state.m_spriteParts.spriteName = parts.iconName;
		state.m_name.text = parts.name;
		state.m_labelCoins.text = parts.coin.ToString();
		state.m_labelBuyCoins.text = state.m_labelCoins.text;
		if(parts.id == m_equipedId)
		{
			state.m_spriteEquipCard.gameObject.SetActive(true);
			state.m_spriteEarnCard.gameObject.SetActive(false);
			state.m_spriteBuyCard.gameObject.SetActive(false);
			
			state.m_labelCoins.parent.gameObject.SetActive(false);
			
			m_selObjCard = state.gameObject;
			// m_dicParts.Count is the index this card will get further down.
			m_selCard = m_dicParts.Count;

			m_equipCard = m_dicParts.Count;
			
			CheckScrolling(state.m_spriteBuyCard.width, m_listParts.Count);
		}
		else
		{
			// With nothing equipped (-1), the first card is shown as equipped by default.
			if(m_equipedId == -1 && m_dicParts.Count == 0)
			{
				state.m_spriteEquipCard.gameObject.SetActive(true);
				state.m_spriteEarnCard.gameObject.SetActive(false);
				state.m_spriteBuyCard.gameObject.SetActive(false);
				
				state.m_labelCoins.parent.gameObject.SetActive(false);
				
				m_selObjCard = state.gameObject;
				m_selCard = m_dicParts.Count;

				m_equipCard = m_dicParts.Count;
			}
			else
			{
				state.m_spriteEquipCard.gameObject.SetActive(false);
				
				if(parts.earned == true)
				{
					state.m_spriteEarnCard.gameObject.SetActive(true);
					state.m_spriteBuyCard.gameObject.SetActive(false);
					
					state.m_labelCoins.parent.gameObject.SetActive(false);
				}
				else
				{
					state.m_spriteEarnCard.gameObject.SetActive(false);
					state.m_spriteBuyCard.gameObject.SetActive(true);
					
					state.m_labelCoins.parent.gameObject.SetActive(true);
				}
			}
		}
		
		PlayMakerFSM fsm = btn.GetComponent<PlayMakerFSM>();
		if(fsm == null)
			return;
		
		CardInfo ci = new CardInfo();
		
		ci.state = state;
		ci.button = btn;
		ci.fsm = fsm;
		ci.trs = btn.transform;
		ci.localpos = ci.trs.localPosition;
		ci.moveTargetPos = Vector3.zero;
		ci.index = m_dicParts.Count;
		
		m_dicParts.Add(state.gameObject, ci);
		m_listParts.Add(ci);
	}
	
	private void CreatePartsCard(UnityEngine.Object res, PartsData parts)
	{
		UIButton btn = (Instantiate(res) as GameObject).GetComponent<UIButton>();
		if(btn == null)
			return;
		
		UISprite spr = btn.GetComponentInChildren<UISprite>();
		if(spr == null)
			return;
		
		btn.gameObject.name = res.name;
		btn.transform.parent = m_panel.transform;
		btn.transform.localPosition = Vector3.zero;
		btn.transform.localRotation = Quaternion.identity;
		btn.transform.localScale = Vector3.one;
		btn.gameObject.layer = gameObject.layer;
		
		Vector2 v2 = m_panel.GetViewSize();
		// This overload places cards from the panel's view size, not from the background width.
		float x = -(v2.x / 2) + spr.width / 2 + 8;
		
		float y = (spr.width + m_interval) * m_cntParts++;
		
		btn.transform.localPosition = new Vector3(x + y, 0, 0);
		
		PartsCardState state = btn.GetComponent<PartsCardState>();
		if(state == null)
			return;
		
		state.m_name.text = parts.name;
		
		GameObject part_res = SingletonMonoBehaviour<PoolManager>.Instance.Load(parts.pares[0].objName) as GameObject;
		state.m_objParts = Instantiate(part_res, Vector3.zero, Quaternion.identity) as GameObject;
		state.m_objParts.name = part_res.name;
		state.m_objParts.transform.parent = state.transform;
		state.m_objParts.transform.localPosition = state.m_pointParts.localPosition;
		state.m_objParts.transform.rotation = state.m_pointParts.rotation;

		state.m_curPos.Set(x + y, 0, 0);
		state.m_prePos = state.m_curPos;

		SpriteRenderer[] _sprs = state.m_objParts.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer _spr in _sprs)
		{
			UITexture _uiTex = _spr.gameObject.AddComponent<UITexture>();
			_uiTex.shader = Shader.Find("Unlit/Transparent Colored");
			if(_spr.sprite.texture != (Texture)null)
			{
				// This is the ratio of pixels to world units. Child offsets are scaled by it so
				// the sprite layout carries over to NGUI pixel space.
				float _pixel = _spr.sprite.rect.width / _spr.sprite.bounds.size.x;

				Vector3 v = _spr.transform.localPosition;

				_uiTex.mainTexture = _spr.sprite.texture;
				_uiTex.gameObject.layer = gameObject.layer;
				_uiTex.MakePixelPerfect();

				if(state.m_objParts != _spr.gameObject)
					_spr.transform.localPosition = v * _pixel;
			}
		}

		// SpriteRenderers are removed in a second pass, after every UITexture has read the sprite
		// data.
		foreach(SpriteRenderer _spr in _sprs)
			DestroyImmediate(_spr, false);

		PlayMakerFSM fsm = btn.GetComponent<PlayMakerFSM>();
		if(fsm == null)
			return;
		
		CardInfo ci = new CardInfo();
		
		ci.state = state;
		ci.button = btn;
		ci.fsm = fsm;
		ci.trs = btn.transform;
		ci.localpos = ci.trs.localPosition;
		ci.moveTargetPos = Vector3.zero;
		ci.index = m_dicParts.Count;
		
		m_dicParts.Add(state.gameObject, ci);
		m_listParts.Add(ci);
	}
	
	// Run update
	private void UpdateScrollingEquipCard()
	{
		if(m_bScrolling == false)
			return;
		
		// Multiplying by 3 makes the lerp finish in about a third of a second.
		m_deltaScrolling += Time.deltaTime * 3.0f;
		
		if(m_deltaScrolling >= 1.0f)
			m_deltaScrolling = 1.0f;
		
		if(m_deltaScrolling >= 1.0f)
		{
			m_scrollView.transform.localPosition = m_vEquipPos;
			m_deltaScrolling = 0.0f;

			m_bScrolling = false;

			// Panel restriction is off while the lerp runs, so NGUI does not fight the scripted
			// position; it is turned back on here.
			m_scrollView.restrictWithinPanel = true;

			return;
		}
		else
			m_scrollView.transform.localPosition = Vector3.Lerp(m_vCurrPos, m_vEquipPos, m_deltaScrolling);
	}

	// Check scrolling set position.
	private void CheckScrolling(float width, int index)
	{
		// The target puts card `index` at the left edge. With width 100, interval 10 and index 3,
		// x is 4 - 330 = -326.
		m_vEquipPos.Set(4 + (-(width + m_interval) * index), 0, 0);
		m_vCurrPos = m_scrollView.transform.localPosition;

		m_bScrolling = true;

		m_scrollView.restrictWithinPanel = false;
	}

	private void Update()
	{
		UpdateScrollingEquipCard();
	}

}
