using UnityEngine;
using System.Collections.Generic;
using DefineBuddy;

public class SetupSlotItem : MonoBehaviour {

	public PlayMakerFSM m_fsm;
	public SetupRank m_setupRank;
	public PlayMakerFSM m_fsmDialogInfoSlotUnlock;
	public PlayMakerFSM m_fsmCam;

	public GameObject resSlotItemShop;

	public SlotActives[] arSlots;

	public List<StateSlotItem> m_listSlotShop = new List<StateSlotItem>();

	// SlotActive's Slot Scroll UIScrollView
	public UIScrollView slotScrollView;
	// Slot Position init
	public Vector3 slotStartPos;

	public int slotCount;

	private bool m_bInitSlotItem = false;

	private float m_fScrollBarLength = 0f;

	/// <summary>
	/// The slots are initialised first because GetButtonType compares against slotCount, which
	/// InitSlotItem sets.
	/// </summary>
	void Start () 
	{
		InitSlotItem();

		CreateSlotItemShop();
	}

	private void InitSlotItem()
	{
		if (m_bInitSlotItem)
			return;

		m_bInitSlotItem = true;

		List<int> levels = new List<int>();

		// This collects the player levels where the slot count goes up. The i-th entry is the
		// level that unlocks slot i.
		for(int i=0; i<SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelCount()-1; i++)
		{
			int slotCnt = SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(i).m_SlotCount;
			int nextSlotCnt = SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(i+1).m_SlotCount;
			if (slotCnt != nextSlotCnt)
			{
				levels.Add(SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(i+1).m_PlayerLevel);
			}
		}

		// m_myLevel is 1-based and the level table is 0-based.
		slotCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelInfo(DefineRank.m_myLevel-1).m_SlotCount;

		for(int i=0; i<arSlots.Length; i++)
		{
			if (i < slotCount)
			{
				arSlots[i].unlocked.SetActive(false);
			}
			else
			{
				arSlots[i].unlocked.SetActive(true);
			}

			if (i < levels.Count)
			{
				arSlots[i].unlockedLev.text = levels[i].ToString();
			}
			else
			{
				// Slots beyond the table's unlock list show the level count as their unlock level.
				arSlots[i].unlockedLev.text = SingletonMonoBehaviour<DataTableManager>.Instance.GetPlayerLevelCount().ToString();
			}

			arSlots[i].item.gameObject.SetActive(false);
			arSlots[i].count.text = "0";
		}

		// A slot ID of 0 means the slot is empty.
		for (int i=0; i<DefineNetwork.m_arrSlotIDs.Length; i++) 
		{
			if (DefineNetwork.m_arrSlotIDs[i] != 0)
			{
				SetSlotItems(i , DefineNetwork.m_arrSlotIDs[i], DefineNetwork.m_arrSlotCounts[i].ToString());
			}
		}

		levels.Clear();
		levels = null;
	}

	private void CreateSlotItemShop()
	{
		int shopContentCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemCount();

		for (int i=0; i<shopContentCount; i++)
		{
			GameObject slotItem = Instantiate(resSlotItemShop) as GameObject;
			if (slotItem != null)
			{
				slotItem.transform.parent = slotScrollView.transform;

				StateSlotItem sld = slotItem.GetComponent<StateSlotItem >();
				if (sld != null)
				{
					try{
						int id = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemInfo(i).m_ID;
						// Items are stacked downward, one container height apart.
						Vector3 pos = new Vector3(slotStartPos.x, slotStartPos.y - (i * sld.slotContainer.height), slotStartPos.z);
						string iconFN = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemInfo(i).m_IconImageFileName;
						string name = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemInfo(i).m_UiName;
						string desc = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemInfo(i).m_UiDescription.Replace("\\n", "\n");
						int price = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemInfo(i).m_PriceValue;
						int count = SetSlotItemCount(id);
						StateSlotItem.SlotItemState type = GetButtonType(id); 
						sld.Create(this, id, pos, iconFN, name, desc, count, price, type);
						m_listSlotShop.Add(sld);

						// After the loop this holds the total list height, which the dialog uses
						// as the scroll bar length.
						m_fScrollBarLength = (sld.slotContainer.height) * (i + 1);
					}
					catch(UnityException e)
					{
						Debug.Log(e.ToString());
					}
				}
			}
		}
	}

	private void OpenSlotShopDialog()
	{
		// With no unlocked slot, an info dialog opens instead of the shop.
		if (slotCount > 0)
		{
			m_fsm.FsmVariables.GetFsmFloat("scrollBarLength").Value = m_fScrollBarLength;
			m_fsm.SendEvent("Event_FadeOn");	
		}
		else
		{
			m_fsmDialogInfoSlotUnlock.gameObject.SetActive(true);
			m_fsmDialogInfoSlotUnlock.SendEvent("Event_FadeOn");	
		}
	}

	public void SetSlotItems(int indx, int id, string count)
	{
		try
		{
			arSlots[indx].item.gameObject.SetActive(true);
			// Item IDs start at 240000; the table row is the ID minus 240000.
			arSlots[indx].item.spriteName = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemInfo(id-240000).m_IconImageFileName;
			arSlots[indx].count.text = count;
		}
		catch(System.Exception eSlot)
		{
			Debug.LogError(eSlot.ToString());
		}
	}

	public void SetEmptySlotItems(int indx)
	{
		try
		{
			arSlots[indx].item.gameObject.SetActive(false);
		}
		catch(System.Exception eSlot)
		{
			Debug.LogError(eSlot.ToString());
		}
	}

	public int SetSlotItemCount(int _id)
	{
		// This defaults to the table's max count. A matching server entry overrides it.
		int count = SingletonMonoBehaviour<DataTableManager>.Instance.GetSlotItemInfo(_id-240000).m_RocketGearMaxCount;
		if(DefineNetwork.m_responeSlotInfo != null)
		{
			for(int i=0; i<DefineNetwork.m_responeSlotInfo.SlotItem.Length; i++)
			{
				if(DefineNetwork.m_responeSlotInfo.SlotItem[i].ItemID == _id)
				{
					count = DefineNetwork.m_responeSlotInfo.SlotItem[i].ItemCount;
				}
			}
		}
		
		return count;
	}
	
	public StateSlotItem.SlotItemState GetButtonType(int _id)
	{
		// Precedence: owned items become Equip, or GrayEquip once every unlocked slot is in use.
		// An item found among the equipped slots is UnEquip, and this overrides both.
		StateSlotItem.SlotItemState type = StateSlotItem.SlotItemState.Buy;
		if(DefineNetwork.m_responeSlotInfo != null)
		{
			for(int i=0; i<DefineNetwork.m_responeSlotInfo.SlotItem.Length; i++)
			{
				if(DefineNetwork.m_responeSlotInfo.SlotItem[i].ItemID == _id)
				{
					if (DefineNetwork.m_slotEquipCount == slotCount)
						type = StateSlotItem.SlotItemState.GrayEquip;
					else
						type = StateSlotItem.SlotItemState.Equip;
				}
			}
		}
		
		if (DefineNetwork.m_slotEquipCount != 0)
		{
			for(int j=0; j<DefineNetwork.m_slotEquipCount; j++)
			{
				if (DefineNetwork.m_arrSlotIDs[j] == _id)
				{
					type = StateSlotItem.SlotItemState.UnEquip;
				}
			}
		}
		
		return type;
	}

	public void ResetButtonState()
	{
		for(int i=0; i<m_listSlotShop.Count; i++)
		{
			m_listSlotShop[i].SetSlotShopState(GetButtonType(m_listSlotShop[i].itemID));
		}
	}
}
