using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using DefineBuddy;
using BuddyRunPacket.Response;
using BuddyRunPacket.Request;

public class comGetCharacter : MonoBehaviour
{
	public UICamera camUIDialog;
	public comGetMyInfo mngMyInfo;
	public GameObject resFigure;
	public UIGrid rootCharacterList;

	public PlayMakerFSM fsmBlur;
	public PlayMakerFSM fsmOpenDialog;
	public PlayMakerFSM fsmChangerDialog;
	public PlayMakerFSM fsmToyShopDialog;
	public PlayMakerFSM fsmShopDialog;

	public GameObject resPartsBox;
	public UIGrid[] rootParts;
	public ScrollingEquipParts[] arScollViewParts;
	public AudioClip audioSuccess;
	public AudioClip audioSelect;
	public Transform scrollViewTrs;

	private List<PlayMakerFSM> listCharacter = new List<PlayMakerFSM>();
	private Dictionary<int, comStateFigure> dicFigures = new Dictionary<int, comStateFigure>();
	private Dictionary<int, CharacterSource> dicCharacterSources = new Dictionary<int, CharacterSource>();
	private Dictionary<int, comPartsBoxState> dicPartsState = new Dictionary<int, comPartsBoxState>();
	private SaveDataCharacter saveData;
	private int[] selPartsID = new int[3];
	private int[] equipPartsID = new int[3];
	private int selCharacterID;
	private int selCharacterIndex;
	private int buyCharacterID;

	private bool bEquipCharacterChanged = false;

	private bool bOpen;

	/// <summary>
	/// Switching the dialog camera to the Default layer stops UI_Dialog widgets from receiving
	/// touches while a request is pending; every completion and cancel path switches it back.
	/// </summary>
	private void LockTouchEvent()
	{
		camUIDialog.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	}
	private void UnlockTouchEvent()
	{
		camUIDialog.eventReceiverMask = 1 << LayerMask.NameToLayer("UI_Dialog");
	}

	/// <summary>
	/// Setting bOpen makes the next Update re-snap the list to the selected figure.
	/// </summary>
	private void CloseToyShop()
	{
		bOpen = true;
	}

	/// <summary>
	/// Figures must exist before InitCharacterList marks owned ones, and saveData must be filled,
	/// locally or by the server requests, before that.
	/// </summary>
	IEnumerator Start()
	{
		selCharacterID = DefineNetwork.m_selCharacterID;

		CreateChacterFigure();

		if (DefineNetwork.m_bServerMode == false)
		{
			LoadLoacal();
		}
		else
		{
			yield return StartCoroutine(RequestCharacterList());
		}

		InitCharacterList();
		InitCharacterSprites();

		bOpen = true;
	}

	private void Update()
	{
		CheckSelectPosition();
	}
	
	private void CheckSelectPosition()
	{
		if (bOpen)
		{
			float val;

			// Scroll offset per figure slot is 584 units. The first three indices pin to 0, the
			// tail pins so the last three stay in view, and the rest centre: index 5 gives (5 - 2)
			// * -584 = -1752.
			if (selCharacterIndex < 3)
			{
				val = 0;
			}
			else if (selCharacterIndex > DataTableManager.Instance.GetCharacterCount() - 2)
			{
				val = ((DataTableManager.Instance.GetCharacterCount() - 3) * -584);
			}
			else
			{
				val = (selCharacterIndex - 2) * -584;
			}

			// Any SpringPanel still animating would drag the panel away from the position set
			// below, so all are removed first.
			SpringPanel[] springs = scrollViewTrs.GetComponents<SpringPanel>();
			if (springs.Length > 0)
			{
				foreach (SpringPanel s in springs)
				{
					DestroyImmediate(s);
				}
			}
			scrollViewTrs.localPosition = new Vector3(val, 0, 0);

			bOpen = false;
		}
	}

	private void InitCharacterList()
	{
		// Keys in saveData.dic are toy IDs stored as strings so they survive the JSON round trip.
		for (int i = 0; i < saveData.dic.Count; ++i)
		{
			int id = Convert.ToInt32(saveData.dic.ElementAt(i).Key);
			comStateFigure fig;
			if (dicFigures.TryGetValue(id, out fig))
			{
				if (id == selCharacterID)
				{
					fig.fsm.FsmVariables.GetFsmBool("bHave").Value = true;
					fig.fsm.SendEvent("Event_Select");
					selCharacterIndex = fig.index;
				}
				else
				{
					fig.fsm.FsmVariables.GetFsmBool("bHave").Value = true;
					fig.fsm.SendEvent("Event_StateHave");
				}
			}
		}
	}

	IEnumerator RequestCharacterList()
	{
		LockTouchEvent();

		saveData = new SaveDataCharacter();
		// Inventory is requested before the character list; ConnectedInventory marks earned flags
		// that later parts boxes read.
		yield return StartCoroutine(DefineNetwork.RequestGetInventoryMessage(ConnectedInventory, CancelledInventory));
		yield return StartCoroutine(DefineNetwork.RequestGetCharacterList(ConnectedCharacterList, CancelledCharacterList));
		yield return null;
	}

	void ConnectedInventory(CResponeCommon respone)
	{
		saveData.listHavePartsIDs.Clear();

		for (int i = 0; i < DefineNetwork.m_listEarnIDs.Count; ++i)
		{
			int key = DefineNetwork.m_listEarnIDs[i];
			// Inventory IDs are banded: 10000..19999 are toys (index = key - 10000), 50000..99999
			// are parts (index = key - 50000). For example, key 50003 marks m_listParts[3] earned
			// and is kept in the parts list. Other keys are ignored.
			if (key - 10000 < 10000 && key - 10000 >= 0)
			{
				DefineCharacter.m_listCharacter[key - 10000].earned = true;
			}
			else if (key - 50000 < 50000 && key - 50000 >= 0)
			{
				DefineCharacter.m_listParts[key - 50000].earned = true;
				saveData.listHavePartsIDs.Add(key);
			}
		}

		UnlockTouchEvent();
	}

	void CancelledInventory()
	{
		UnlockTouchEvent();
	}

	void ConnectedCharacterList(CResponeCommon respone)
	{
		try
		{
			saveData.dic.Clear();
			for (int i = 0; i < DefineNetwork.m_dicCharacters.Count; ++i)
			{
				CharInfo info = DefineNetwork.m_dicCharacters.ElementAt(i).Value;
				SaveCharacterInfo charInfo = new SaveCharacterInfo();
				// Each toy carries exactly three equipped part IDs, one per part type, in type
				// order.
				charInfo.parts.Add(info.ItemKey[0]);
				charInfo.parts.Add(info.ItemKey[1]);
				charInfo.parts.Add(info.ItemKey[2]);
				saveData.dic.Add(info.CharKey.ToString(), charInfo);
			}
		}
		catch(Exception e)
		{
			Debug.LogWarning(e);
		}

		UnlockTouchEvent();
	}

	void CancelledCharacterList()
	{
		UnlockTouchEvent();
	}

	public class SaveCharacterInfo
	{
		public List<int> parts = new List<int>();
	}
	public class SaveDataCharacter
	{
		public Dictionary<string, SaveCharacterInfo> dic = new Dictionary<string, SaveCharacterInfo>();
		public List<int> listHavePartsIDs = new List<int>();
	}

	public void SaveLocal()
	{
		if(DefineNetwork.m_bServerMode) return;

		if (saveData == null)
		{
			saveData = new SaveDataCharacter();
		}

		// Rebuilds saveData from DefineNetwork state before encoding: both handlers read the
		// static lists, so null responses are fine here. They also call UnlockTouchEvent.
		ConnectedInventory(null);
		ConnectedCharacterList(null);

		string saveStr = Prime31.Json.encode(saveData);
		
		Debug.Log(saveStr);
		CustomUtils.PlayerPrefs.SetString("SaveDataCharacter", saveStr);
		CustomUtils.PlayerPrefs.Flush();
	}

	public void LoadLoacal()
	{
		if (CustomUtils.PlayerPrefs.HasKey("SaveDataCharacter"))
		{
			string saveStr = CustomUtils.PlayerPrefs.GetString("SaveDataCharacter");

			Debug.Log(saveStr);
			// The text is decoded to a generic dictionary first, then mapped onto
			// SaveDataCharacter.
			Dictionary<string, object> decodeObject = Prime31.Json.decode(saveStr) as Dictionary<string, object>;
			saveData = Prime31.Json.decodeObject<SaveDataCharacter>(decodeObject);

			DefineNetwork.m_listEarnIDs.Clear();
			DefineNetwork.m_dicCharacters.Clear();

			for (int i = 0; i < saveData.listHavePartsIDs.Count; ++i)
			{
				DefineNetwork.m_listEarnIDs.Add(saveData.listHavePartsIDs[i]);
			}
			for (int i = 0; i < saveData.dic.Count; ++i)
			{
				SaveCharacterInfo data = saveData.dic.ElementAt(i).Value;

				CharInfo info = new CharInfo();
				info.CharKey = Convert.ToInt32(saveData.dic.ElementAt(i).Key);
				// Assumes every saved entry has at least three parts; a shorter list throws here.
				info.ItemKey[0] = data.parts[0];
				info.ItemKey[1] = data.parts[1];
				info.ItemKey[2] = data.parts[2];
				DefineNetwork.m_dicCharacters.Add(info.CharKey, info);
			}

			// The loaded ids mark the owned toys and parts, as the inventory answer does online.
			ConnectedInventory(null);
		}
		else
		{
			// With no save present, only the first table toy and its default parts are granted,
			// then written out at once.
			saveData = new SaveDataCharacter();
			DefineNetwork.m_listEarnIDs.Clear();
			DefineNetwork.m_dicCharacters.Clear();

			for (int i = 0; i < 1; ++i)
			{
				DT_Shop_Character_Info chInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(i);
				CharInfo info = new CharInfo();
				info.CharKey = chInfo.m_ID;
				info.ItemKey[0] = chInfo.m_DefaultPartsID1;
				info.ItemKey[1] = chInfo.m_DefaultPartsID2;
				info.ItemKey[2] = chInfo.m_DefaultPartsID3;
				DefineNetwork.m_dicCharacters.Add(info.CharKey, info);

				DefineNetwork.m_listEarnIDs.Add(info.CharKey);
				DefineNetwork.m_listEarnIDs.Add(info.ItemKey[0]);
				DefineNetwork.m_listEarnIDs.Add(info.ItemKey[1]);
				DefineNetwork.m_listEarnIDs.Add(info.ItemKey[2]);
			}

			SaveLocal();
		}
	}

	#region Character Create
	private void CreateChacterFigure()
	{
		int count = DataTableManager.Instance.GetCharacterCount();
		for (int i = 0; i < count; ++i)
		{
			DT_Shop_Character_Info chInfo = DataTableManager.Instance.GetCharacter(i);
			GameObject obj = Instantiate(resFigure) as GameObject;

			rootCharacterList.AddChild(obj.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			comStateFigure fig = obj.GetComponent<comStateFigure>();
			for(int j = 0 ; j < fig.arLabelToyName.Length ; ++j)
			{
				if (DefineNetwork.m_Language == ToyRaceLanguage.KOREA)
				{
					fig.arLabelToyName[j].text = chInfo.m_Name;
				}
				else
				{
					fig.arLabelToyName[j].text = chInfo.m_Name_ENG;
				}
			}
			for (int j = 0; j < fig.arSprToy.Length; ++j)
			{
				fig.arSprToy[j].spriteName = chInfo.m_FigureImageFileName;
				fig.arSprToy[j].MakePixelPerfect();
			}
			fig.characterMng = this;
			fig.characterId = chInfo.m_ID;
			// Figure index is 1-based and is what CheckSelectPosition uses for scrolling.
			fig.index = i + 1;

			// Condition type 1 unlocks by mission stage; every other type is shown as a heart
			// price.
			switch (chInfo.m_CharacterGetConditionType)
			{
				default:
					{
						fig.fsm.FsmVariables.GetFsmString("hearts").Value = chInfo.m_CharacterGetConditionValue.ToString();
						fig.fsm.SendEvent("Event_StateHeart");
					}
					break;
				case 1:
					{
						fig.fsm.FsmVariables.GetFsmString("missionStageNum").Value = chInfo.m_CharacterGetConditionValue.ToString();
						fig.fsm.SendEvent("Event_StateMission");
					}
					break;
			}

			dicFigures.Add(chInfo.m_ID, fig);
		}

		rootCharacterList.Reposition();
	}
	private void InitCharacterSprites()
	{
		for (int i = 0; i < DataTableManager.Instance.GetCharacterCount(); ++i)
		{
			var ch = DataTableManager.Instance.GetCharacter(i);
			// IDs of 10000 and above are mapped to a resource index; smaller IDs are used as the
			// index directly.
			int idx = ch.m_ID >= 10000 ? SingletonMonoBehaviour<CharacterSourceMng>.Instance.CharacterIdToIndex(ch.m_ID) : ch.m_ID;
			if (!SingletonMonoBehaviour<CharacterSourceMng>.Instance.IsUIImageLoaded(idx))
			{
				SingletonMonoBehaviour<CharacterSourceMng>.Instance.DownloadCharacterUIImage(idx);
			}
		}

		StartCoroutine(WaitCharacterLoading());
	}

	/// <summary>
	/// Toy models are built only after every UI image has loaded, polling every 0.1 s; a download
	/// that never completes keeps this waiting.
	/// </summary>
	private IEnumerator WaitCharacterLoading()
	{
		for (int i = 0; i < DataTableManager.Instance.GetCharacterCount(); ++i)
		{
			var character = DataTableManager.Instance.GetCharacter(i);
			int idx = character.m_ID >= 10000 ? SingletonMonoBehaviour<CharacterSourceMng>.Instance.CharacterIdToIndex(character.m_ID) : character.m_ID;
			while (!SingletonMonoBehaviour<CharacterSourceMng>.Instance.IsUIImageLoaded(idx))
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		for (int i = 0; i < DataTableManager.Instance.GetCharacterCount(); ++i)
		{
			var character = DataTableManager.Instance.GetCharacter(i);
			int idx = character.m_ID >= 10000 ? SingletonMonoBehaviour<CharacterSourceMng>.Instance.CharacterIdToIndex(character.m_ID) : character.m_ID;
			LoadCharacter(dicCharacterSources, character.m_ID.ToString(), character.m_DefaultPartsID1, character.m_DefaultPartsID2, character.m_DefaultPartsID3, 1.0f, 10.0f, 100);
			// Throws if LoadCharacter skipped this ID because it had no resource entry.
			dicCharacterSources[character.m_ID].CollectSpriteRenderer();
		}
	}

	#region Character Attach
	private void AttachCharacterSource(PlayMakerFSM dialog, Dictionary<int, CharacterSource> dic, int id, float scale = 1.0f, float downPos = 10.0f, int depth = 100)
	{
		CharacterSource src;
		if (dic.TryGetValue(id, out src))
		{
			GameObject srcRoot = dialog.FsmVariables.GetFsmGameObject("sourceRoot").Value;
			GameObject srcPrev = dialog.FsmVariables.GetFsmGameObject("source").Value;

			src.StopAnimation();
			src.PlayAnimation(AniType.MoveUp_UI.ToString());

			// If this toy is already shown in the dialog, only its animation is restarted.
			if (srcPrev != null && srcPrev == src.gameObject)
			{
				return;
			}

			if (srcPrev != null)
			{
				srcPrev.SetActive(false);
			}

			dialog.FsmVariables.GetFsmGameObject("source").Value = src.gameObject;
			src.gameObject.SetActive(true);
			src.transform.parent = srcRoot.transform;
			src.transform.localScale = Vector3.one * scale;
			src.transform.localPosition = Vector3.zero + Vector3.down * downPos;
			src.SetUIDepth(depth);
			src.SetUILayer(srcRoot.layer);
			src.uiRootDummy.gameObject.SetActive(true);
		}

		// Restarts the animation again; reached also when the toy was not found, in which case src
		// is null and nothing happens.
		if (src != null)
		{
			src.StopAnimation();
			src.PlayAnimation(AniType.MoveUp_UI.ToString());
		}
	}
	#endregion

	#region Character Create
	private void EquipParts(CharacterSource charSource, int id, int p1, int p2, int p3)
	{
		// Toy IDs start at 10000, so id - 10000 is the index into m_listCharacter.
		int index = id - 10000;

		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[index].listPartsTypes[0].name, p1);
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[index].listPartsTypes[1].name, p2);
		SingletonMonoBehaviour<CharacterSourceMng>.Instance.EquipPartsUIWithID(charSource, DefineCharacter.m_listCharacter[index].listPartsTypes[2].name, p3);
	}
	private void LoadCharacter(Dictionary<int, CharacterSource> dic, string chId, int p1, int p2, int p3, float scale = 1.0f, float downPos = 10.0f, int depth = 100)
	{
		if (SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters.ContainsKey(chId) == false)
		{
			return;
		}
		
		CharacterSourceMng.CharacterResourceInfo info = SingletonMonoBehaviour<CharacterSourceMng>.Instance.dicCharacters[chId];

		CharacterSource charSource = SingletonMonoBehaviour<CharacterSourceMng>.Instance.CopyCharacterWithID(chId);
		GameObject obj = charSource.gameObject;

		obj.transform.parent = this.transform;
		obj.transform.localScale = Vector3.one * scale;
		obj.transform.localPosition = Vector3.zero + Vector3.down * downPos;
		charSource.SetUIDepth(depth);
		charSource.SetUILayer(this.gameObject.layer);

		int id = Convert.ToInt32(chId);
		EquipParts(charSource, id, p1, p2, p3);

		charSource.PlayAnimation(AniType.MoveUp_UI.ToString());

		// The model is kept hidden until AttachCharacterSource shows it in a dialog.
		dic.Add(id, charSource);
		charSource.gameObject.SetActive(false);
	}
	#endregion

	#region Parts Create
	private void CreatePartsBox(int id)
	{
		int index = id - 10000;

		for (int i = 0; i < rootParts.Length; ++i)
		{
			int count = DefineCharacter.m_listCharacter[index].listPartsTypes[i].listParts.Count;
			for (int j = 0; j < count; ++j)
			{
				PartsInfo info = DefineCharacter.m_listCharacter[index].listPartsTypes[i].listParts[j];
				GameObject obj = Instantiate(resPartsBox) as GameObject;

				rootParts[i].AddChild(obj.transform);
				obj.name = resPartsBox.name;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;

				comPartsBoxState state = obj.GetComponent<comPartsBoxState>();
				state.manager = this;
				state.characterID = id;
				state.partsID = info.id;
				state.typeIndex = i;
				state.conditionType = info.conditionType;
				for (int k = 0; k < state.arLabelStageNum.Length; k++)
				{
					state.arLabelStageNum[k].text = info.conditionValue.ToString();
				}

				// Part boxes of one type form a doubly linked chain in table order, so the
				// previous box must already be in dicPartsState.
				if (j > 0)
				{
					PartsInfo info2 = DefineCharacter.m_listCharacter[index].listPartsTypes[i].listParts[j - 1];
					state.prevState = dicPartsState[info2.id];
					state.prevState.nextState = state;
				}

				for (int k = 0; k < state.labelName.Length; ++k)
				{
					state.labelName[k].text = info.name;
				}
				for (int k = 0; k < state.labelPrice.Length; ++k)
				{
					state.labelPrice[k].text = info.coin.ToString();
				}

				for (int k = 0; k < state.sprPart.Length; ++k)
				{
					CharacterSource src;
					if (dicCharacterSources.TryGetValue(id, out src))
					{
						string atlName = src.name + "Parts";
						state.source = src;

						state.sprPart[k].atlas = PrefabsPoolMng.Instance.GetAtlas(atlName);
						state.sprPart[k].spriteName = info.iconName;
					}
				}

				// Every box starts as not owned, then is upgraded to owned, and to equipped if it
				// is in the toy's current ItemKey.
				state.DontHaveDefault();

				int pIndex = info.id - 50000;
				if (DefineCharacter.m_listParts[pIndex].earned == true)
				{
					state.HaveDefault();
				}

				CharInfo have;
				if (DefineNetwork.m_dicCharacters.TryGetValue(id, out have) && have.ItemKey.Contains(info.id))
				{
					state.HaveTap();
					// Both the selected and the equipped slot start at the part the toy wears now.
					selPartsID[i] = info.id;
					equipPartsID[i] = info.id;
				}

				dicPartsState.Add(info.id, state);
			}

			rootParts[i].Reposition();
		}
	}
	#endregion
	#endregion

	private void ResetToyInfo()
	{
		CharInfo myToy;

		if (DefineNetwork.m_dicCharacters.TryGetValue(selCharacterID, out myToy))
		{
			// Only sends an equip request when the chosen parts differ from what the toy wears;
			// otherwise the boxes are just reset to the worn parts.
			if (myToy.ItemKey[0] != equipPartsID[0] ||
				myToy.ItemKey[1] != equipPartsID[1] ||
				myToy.ItemKey[2] != equipPartsID[2])
			{
				if (DefineNetwork.m_bServerMode)
				{
					LockTouchEvent();
					StartCoroutine(DefineNetwork.RequestEquipPartsMessage(selCharacterID, equipPartsID, ConnectedPartsEquip, CancelledPartsEquip));
				}
				else
				{
					ConnectedPartsEquip(null);
					SaveLocal();
				}
			}
			else
			{
				for (int i = 0; i < myToy.ItemKey.Length; ++i)
				{
					comPartsBoxState state;
					if (dicPartsState.TryGetValue(myToy.ItemKey[i], out state))
					{
						state.EquipParts();
					}
				}
			}
		}
	}
	void ConnectedPartsEquip(CResponeCommon respone)
	{
		try
		{
			for (int i = 0; i < equipPartsID.Length; ++i)
			{
				comPartsBoxState state;
				// Boxes whose equipped part is still the selected one already show it, so only the
				// others are re-equipped.
				if (equipPartsID[i] != selPartsID[i] && dicPartsState.TryGetValue(equipPartsID[i], out state))
				{
					state.EquipParts();
				}
			}

			CharacterSource charSource;

			if (dicCharacterSources.TryGetValue(selCharacterID, out charSource))
			{
				EquipParts(charSource, selCharacterID, equipPartsID[0], equipPartsID[1], equipPartsID[2]);
			}

			CharInfo myInfo;
			if (DefineNetwork.m_dicCharacters.TryGetValue(selCharacterID, out myInfo))
			{
				for (int i = 0; i < myInfo.ItemKey.Length; ++i)
				{
					// Writes the new parts into the shared CharInfo so later screens and saves see
					// them.
					myInfo.ItemKey[i] = equipPartsID[i];
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}

		UnlockTouchEvent();
	}
	void CancelledPartsEquip()
	{
		UnlockTouchEvent();
	}

	private void DestroyPartsBox()
	{
		dicPartsState.Clear();
		for (int i = 0; i < rootParts.Length; ++i)
		{
			// The loop header does ++j then j--, so j stays 0; each pass removes the first child
			// until childCount reaches 0.
			for (int j = 0; j < rootParts[i].transform.childCount; ++j, j--)
			{
				Transform trs = rootParts[i].transform.GetChild(j);
				rootParts[i].RemoveChild(trs);
				DestroyImmediate(trs.gameObject);
			}
		}
	}

	private void RepositionPartsBox()
	{
		for (int i = 0; i < rootParts.Length; ++i)
		{
			rootParts[i].Reposition();
		}

		for (int i = 0; i < arScollViewParts.Length; ++i)
		{
			comPartsBoxState state;
			if (dicPartsState.TryGetValue(equipPartsID[i], out state))
			{
				arScollViewParts[i].StartScroll(-state.transform.localPosition);
			}
		}
	}

	#region Custom Function from PlayMaker
	public void OpenShop(int id)
	{
		DT_Shop_Character_Info chInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(id.ToString());
		switch (DefineNetwork.m_Language)
		{
			case ToyRaceLanguage.KOREA:
				{
					fsmToyShopDialog.FsmVariables.GetFsmString("strParts1").Value = chInfo.m_NamePartType1;
					fsmToyShopDialog.FsmVariables.GetFsmString("strParts2").Value = chInfo.m_NamePartType2;
					fsmToyShopDialog.FsmVariables.GetFsmString("strParts3").Value = chInfo.m_NamePartType3;
					fsmToyShopDialog.FsmVariables.GetFsmString("strToyName").Value = chInfo.m_Name;
					fsmToyShopDialog.FsmVariables.GetFsmString("strToyType").Value = chInfo.m_DescriptionType;
					fsmToyShopDialog.FsmVariables.GetFsmString("strToySpecial").Value = chInfo.m_DescriptionSpecial;
					fsmToyShopDialog.FsmVariables.GetFsmString("strToyStory").Value = chInfo.m_Description.Replace("\\n", "\n");
				}
				break;
			case ToyRaceLanguage.ENGLISH:
				{
					fsmToyShopDialog.FsmVariables.GetFsmString("strParts1").Value = chInfo.m_NamePartType1_ENG;
					fsmToyShopDialog.FsmVariables.GetFsmString("strParts2").Value = chInfo.m_NamePartType2_ENG;
					fsmToyShopDialog.FsmVariables.GetFsmString("strParts3").Value = chInfo.m_NamePartType3_ENG;
					fsmToyShopDialog.FsmVariables.GetFsmString("strToyName").Value = chInfo.m_Name_ENG;
					fsmToyShopDialog.FsmVariables.GetFsmString("strToyType").Value = chInfo.m_DescriptionType_ENG;
					fsmToyShopDialog.FsmVariables.GetFsmString("strToySpecial").Value = chInfo.m_DescriptionSpecial_ENG;
					fsmToyShopDialog.FsmVariables.GetFsmString("strToyStory").Value = chInfo.m_Description_ENG.Replace("\\n", "\n");
				}
				break;
		}

		fsmToyShopDialog.FsmVariables.GetFsmString("strCoins").Value = DefineNetwork.m_coins.ToString();

		CharInfo myToy;
		CharacterSource charSource;
		// Dresses the model in the owned parts before it is attached to the shop dialog.
		if (DefineNetwork.m_dicCharacters.TryGetValue(id, out myToy) && dicCharacterSources.TryGetValue(id, out charSource))
		{
			EquipParts(charSource, id, myToy.ItemKey[0], myToy.ItemKey[1], myToy.ItemKey[2]);
		}

		AttachCharacterSource(fsmToyShopDialog, dicCharacterSources, id, 1.05f, 50.0f, 500);
		CreatePartsBox(id);

		// No sound here because opening the shop is not a player selection.
		SelectCharacter(id, false);

		fsmBlur.SendEvent("Event_Blur");
		fsmOpenDialog.FsmVariables.GetFsmGameObject("Dialog").Value = fsmToyShopDialog.gameObject;
		fsmOpenDialog.SendEvent("Event_Open");
	}

	public bool ShopPartsEquip(comPartsBoxState state)
	{
		int prevId = selPartsID[state.typeIndex];

		// Tapping the already-selected part does nothing.
		if (state.partsID == prevId)
		{
			return false;
		}

		selPartsID[state.typeIndex] = state.partsID;
		// An unowned part can be previewed as selected but only owned parts become the equipped
		// choice.
		if (state.bHave)
		{
			equipPartsID[state.typeIndex] = state.partsID;
		}

		comPartsBoxState prevState;
		if (dicPartsState.TryGetValue(prevId, out prevState))
		{
			prevState.UnEquipParts();
		}
		else
		{
			return false;
		}

		return true;
	}

	public bool ShopPartsBuyStart(comPartsBoxState state)
	{
		// Price is read back from the box label, so the label text must stay a plain integer.
		int coinValue = Convert.ToInt32(state.labelPrice[0].text);

		// With too few coins, the boxes revert to the worn parts and the coin shop opens with
		// warning state 1.
		if (DefineNetwork.m_coins < coinValue)
		{
			CharInfo myToy;

			if (DefineNetwork.m_dicCharacters.TryGetValue(selCharacterID, out myToy))
			{
				for (int i = 0; i < myToy.ItemKey.Length; ++i)
				{
					comPartsBoxState equipState;
					if (dicPartsState.TryGetValue(myToy.ItemKey[i], out equipState))
					{
						equipState.EquipParts();
					}
				}
			}

			fsmShopDialog.FsmVariables.GetFsmInt("stateWarning").Value = 1;
			fsmChangerDialog.FsmVariables.GetFsmGameObject("curDialog").Value = fsmToyShopDialog.gameObject;
			fsmChangerDialog.FsmVariables.GetFsmGameObject("nextDialog").Value = fsmShopDialog.gameObject;
			fsmOpenDialog.FsmVariables.GetFsmGameObject("Dialog").Value = fsmToyShopDialog.gameObject;
			fsmChangerDialog.SendEvent("Event_Next");

			return false;
		}

		// Touch stays locked until ShopPartsBuySuccess or ShopPartsBuyFailed runs.
		LockTouchEvent();
		return true;
	}

	public void ShopPartsBuySuccess(comPartsBoxState state)
	{
		AudioSource.PlayClipAtPoint(audioSuccess, Vector3.zero);

		state.bHave = true;

		int pIndex = state.partsID - 50000;
		DefineCharacter.m_listParts[pIndex].earned = true;

		selPartsID[state.typeIndex] = state.partsID;
		if (state.bHave)
		{
			equipPartsID[state.typeIndex] = state.partsID;
		}

		state.HaveTap();
		state.LeftPush();

		fsmToyShopDialog.FsmVariables.GetFsmString("strCoins").Value = DefineNetwork.m_coins.ToString();
		fsmToyShopDialog.SendEvent("Event_ResetCoin");

		if(!DefineNetwork.m_bServerMode)
		{
			// Offline the bought part joins the earned ids that SaveLocal stores, and the coins
			// paid are saved with the player's data.
			DefineNetwork.m_listEarnIDs.Add(state.partsID);
			SaveLocal();
			mngMyInfo.SaveLocal();
		}

		UnlockTouchEvent();
	}

	public void ShopPartsBuyFailed()
	{
		UnlockTouchEvent();
	}

	public void EquipCharacter()
	{
		if (DefineNetwork.m_bServerMode)
		{
			StartCoroutine(DefineNetwork.RequestEquipCharacterMessage(selCharacterID, ConnectedEquipCharacter, CancelledEquipCharacter));
		}
		else
		{
			ConnectedEquipCharacter(null);
		}
	}

	public void SelectCharacter(int chId, bool bSound = true)
	{
		if (DefineNetwork.m_dicCharacters.ContainsKey(chId))
		{
			selCharacterID = chId;

			for (int i = 0; i < dicFigures.Count; ++i)
			{
				comStateFigure fig = dicFigures.ElementAt(i).Value;
				int id = dicFigures.ElementAt(i).Key;

				if (id == chId)
				{
					if (bSound)
					{
						AudioSource.PlayClipAtPoint(audioSelect, Vector3.zero);
					}

					fig.fsm.SendEvent("Event_Select");
					selCharacterIndex = fig.index;
				}
				else
				{
					if(fig.fsm.FsmVariables.GetFsmBool("bHave").Value == true)
					{
						fig.fsm.SendEvent("Event_StateHave");
					}
				}
			}
		}
	}
	
	void ConnectedEquipCharacter(CResponeCommon respone)
	{
		DefineNetwork.m_selCharacterID = selCharacterID;
		// Same 10000 offset as the toy list index.
		DefineCharacter.m_selCharacterIndex = selCharacterID - 10000;
		CharInfo myToy;

		if (DefineNetwork.m_dicCharacters.TryGetValue(DefineNetwork.m_selCharacterID, out myToy))
		{
			DefineNetwork.m_SelCharacterPart1 = myToy.ItemKey[0];
			DefineNetwork.m_SelCharacterPart2 = myToy.ItemKey[1];
			DefineNetwork.m_SelCharacterPart3 = myToy.ItemKey[2];
		}

		mngMyInfo.SelectCharacterLoad();

		if (DefineNetwork.m_bServerMode == false)
		{
			mngMyInfo.SaveLocal();
		}

		UnlockTouchEvent();
	}
	void CancelledEquipCharacter()
	{
		UnlockTouchEvent();
	}
	public void BuyCharacter(int id)
	{
		DT_Shop_Character_Info chInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(id.ToString());
		// Too few hearts opens the shop dialog with warning state 2 and no purchase.
		if (DefineNetwork.m_hearts < chInfo.m_Heart)
		{
			{
				fsmShopDialog.FsmVariables.GetFsmInt("stateWarning").Value = 2;
				fsmBlur.SendEvent("Event_Blur");
				fsmOpenDialog.FsmVariables.GetFsmGameObject("Dialog").Value = fsmShopDialog.gameObject;
				fsmOpenDialog.SendEvent("Event_Open");
			}

			return;
		}

		buyCharacterID = id;

		LockTouchEvent();
		if (DefineNetwork.m_bServerMode)
		{
			StartCoroutine(DefineNetwork.RequestBuyItemMessage(eBuyType.eBuyCharacter, buyCharacterID, ePayType.eHeart, buyCharacterID, ConnectedBuyCharacter, CancelledBuyCharacter));
		}
		else
		{
			// In local mode hearts are deducted after the purchase handler has run, then saved
			// with the player's data.
			ConnectedBuyCharacter(null);
			DefineNetwork.m_hearts -= chInfo.m_Heart;
			mngMyInfo.SaveLocal();
		}
	}
	void ConnectedBuyCharacter(CResponeCommon respone)
	{
		if (DefineNetwork.m_bServerMode)
		{
			// After a server purchase the character list is fetched again so the new toy appears
			// in m_dicCharacters.
			StartCoroutine(DefineNetwork.RequestGetCharacterList(ConnectedBuyCharacterResetList, CancelledBuyCharacterResetList));
		}
		else
		{
			ConnectedBuyCharacterResetList(null);
		}
	}
	void CancelledBuyCharacter()
	{
		UnlockTouchEvent();
	}
	void ConnectedBuyCharacterResetList(CResponeCommon respone)
	{
		AudioSource.PlayClipAtPoint(audioSuccess, Vector3.zero);

		if (!DefineNetwork.m_bServerMode)
		{
			// Local mode grants the toy with its default parts, mirroring the first-run setup in
			// LoadLoacal.
			DT_Shop_Character_Info chInfo = SingletonMonoBehaviour<DataTableManager>.Instance.GetCharacter(buyCharacterID.ToString());
			CharInfo info = new CharInfo();
			info.CharKey = buyCharacterID;
			info.ItemKey[0] = chInfo.m_DefaultPartsID1;
			info.ItemKey[1] = chInfo.m_DefaultPartsID2;
			info.ItemKey[2] = chInfo.m_DefaultPartsID3;
			DefineNetwork.m_dicCharacters.Add(info.CharKey, info);

			DefineNetwork.m_listEarnIDs.Add(info.CharKey);
			for (int i = 0; i < info.ItemKey.Length; ++i)
			{
				DefineNetwork.m_listEarnIDs.Add(info.ItemKey[i]);
			}
		}

		CharInfo myInfo;

		if (DefineNetwork.m_dicCharacters.TryGetValue(buyCharacterID, out myInfo))
		{
			for (int i = 0; i < myInfo.ItemKey.Length; ++i)
			{
				int index = myInfo.ItemKey[i] - 50000;
				DefineCharacter.m_listParts[index].earned = true;
			}
		}

		// Rebuilds saveData from the updated m_dicCharacters before saving.
		ConnectedCharacterList(respone);

		SaveLocal();

		comStateFigure fig;
		if (dicFigures.TryGetValue(buyCharacterID, out fig))
		{
			// Marking bHave lets SelectCharacter later return this figure to the owned state when
			// another toy is chosen.
			fig.fsm.FsmVariables.GetFsmBool("bHave").Value = true;
		}


		SelectCharacter(buyCharacterID, false);

		UnlockTouchEvent();
	}
	void CancelledBuyCharacterResetList()
	{
		UnlockTouchEvent();
	}
	#endregion
}
