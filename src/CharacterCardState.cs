using UnityEngine;
using System;
using System.Collections.Generic;
using DefineBuddy;

/// <summary>
/// Card for one character on the selection screen; the model is loaded either by copying a pooled
/// character by id or from a downloaded asset bundle.
/// </summary>
public class CharacterCardState : MonoBehaviour
{
	public Transform m_background;
	
	public UILabel m_name;
	public UISprite m_character;
	public UISprite m_type;
	public UISprite m_special;
	
	public UISprite m_selCard;
	public UISprite m_buyCard;
	public UISprite m_earnCard;
	public UISprite m_lockCard;
	public UISprite m_lockCharacter;
	
	public UISprite m_tutorialFinger;
	
	public UIButton		m_btShop;
	public UIButton		m_btBuy;
	
	public PlayMakerFSM m_fsm;
	public PlayMakerFSM m_fsmBtInfo;
	public PlayMakerFSM m_fsmEffectBuy;
	
	public UILabel m_labelPurchase;
	
	public Vector3 m_curPos;
	public Vector3 m_prePos;
	
	public string m_pathAsset;
	public CharacterSource m_charSource;
	public string m_characterId;

	/// <summary>
	/// Part ids equipped on the model, in the order of the character's first three parts types.
	/// </summary>
	public int parts1;
	public int parts2;
	public int parts3;
	public List<PartsTypeInfo> m_listPartsTypes;
	
	// Use this for initialization
	void Start ()
	{

		if(null != m_name)
		{
			m_name.text = m_name.text.ToUpper();
		}
	}

	void OnEnable()
	{
		if(null != m_fsmEffectBuy)
		{
			((Component)m_fsmEffectBuy).gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Variant with fixed placement that equips no parts; the optional-parameter overload below
	/// equips parts1 to parts3.
	/// </summary>
	public void LoadCharacter()
	{
		// An id unknown to CharacterSourceMng leaves m_charSource as it was and loads nothing.
		if(false == SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(m_characterId))
			return;

		CharacterSourceMng.CharacterResourceInfo info = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[m_characterId];

		m_charSource = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(m_characterId);
		
		GameObject go = ((Component)m_charSource).gameObject;

		go.transform.parent = m_background;
		go.transform.localScale = Vector3.one * 1f;
		go.transform.localPosition = Vector3.zero + (Vector3.down *20f);
		m_charSource.SetUIDepth(100);
		m_charSource.SetUILayer(this.gameObject.layer);


		// Keeps the name label drawn above the model, whose depth is set to 100.
		m_name.depth = 10000;
		
		m_charSource.PlayAnimation("MoveUp_UI");
	}
	
	public void LoadCharacter(float scale = 1f, float downPos = 10f, int depth = 100)
	{
		if(false == SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(m_characterId))
			return;
		
		CharacterSourceMng.CharacterResourceInfo info = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[m_characterId];

		m_charSource = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(m_characterId);
		
		GameObject go = ((Component)m_charSource).gameObject;
		
		go.transform.parent = m_background;
		go.transform.localScale = Vector3.one * scale;
		go.transform.localPosition = Vector3.zero + (Vector3.down * downPos);
		m_charSource.SetUIDepth(depth);
		m_charSource.SetUILayer(this.gameObject.layer);

		// parts equip
		int id = Convert.ToInt32(m_characterId);
		// Character ids start at 10000, so id 10003 maps to DefineCharacter.m_listCharacter[3];
		// that list must be in id order and already imported.
		int idx = id - 10000;

		// Needs at least three parts types on the character, otherwise indexing throws.
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[idx].listPartsTypes[0].name, parts1);
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[idx].listPartsTypes[1].name, parts2);
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(m_charSource, DefineCharacter.m_listCharacter[idx].listPartsTypes[2].name, parts3);
		
		m_charSource.PlayAnimation("MoveUp_UI");
	}
	
	void DownloadCharacter()
	{
		SingletonMonoBehaviour<PoolManager>.Instance.DownloadAll(m_pathAsset, m_pathAsset, AssetbundleType.Character, new PoolManager.onDownload(onDownload));
	}

	void CharacterAnimation()
	{
		if(null != m_charSource)
		{
			m_charSource.StopAnimation();
			m_charSource.PlayAnimation(AniType.MoveUp_UI.ToString());
		}
	}
	
	void onDownload(string assetName, object param)
	{
		GameObject tmpAsset = SingletonMonoBehaviour<PoolManager>.Instance.Load(assetName) as GameObject;
		
		GameObject go = GameObject.Instantiate(tmpAsset, Vector3.zero, Quaternion.identity) as GameObject;
		
		go.name= tmpAsset.name;
		
		go.transform.parent = this.transform;
		go.transform.localScale = Vector3.one * 12f;
		go.transform.localPosition = Vector3.zero;
			
		// The downloaded prefab must contain a direct child named "Colette_Rot" holding the
		// CharacterSource, or this throws.
		m_charSource = go.transform.FindChild("Colette_Rot").GetComponent<CharacterSource>();
		
		m_charSource.PlayAnimation(AniType.MoveUp_UI.ToString());
	}
}
