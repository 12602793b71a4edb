using UnityEngine;
using DefineBuddy;

/// <summary>
/// One item of the slot item shop list (SetupSlotItem): icon, name, description, owned count and
/// price, and the button that fits the item's state. Equip and UnEquip change the equipped slots on
/// the server and then refresh the slots and every item's button.
/// </summary>
public class StateSlotItem : MonoBehaviour
{
    /// <summary>
    /// Buy: not owned. Equip: owned, a slot is free. GrayEquip: owned, every unlocked slot is in
    /// use. UnEquip: in a slot.
    /// </summary>
    public enum SlotItemState
    {
        Buy,
        GrayEquip,
        Equip,
        UnEquip,
    }

    public UIWidget slotContainer;
    public UISprite spriteIcon;
    public UILabel labelName;
    public UILabel labelDesc;
    public UILabel labelCount;
    public UILabel labelPrice;

    // One button per state, in the order of SlotItemState.
    public GameObject[] arButton;

    public int itemID;

    private SetupSlotItem m_setupSlotItem;

    public void Create(SetupSlotItem setupSlotItem, int id, Vector3 pos, string iconFileName, string name, string desc, int count, int price, SlotItemState state)
    {
        m_setupSlotItem = setupSlotItem;
        itemID = id;
        transform.localPosition = pos;

        spriteIcon.spriteName = iconFileName;
        labelName.text = name;
        labelDesc.text = desc;
        labelCount.text = count.ToString();
        labelPrice.text = price.ToString();

        SetSlotShopState(state);
    }

    /// <summary>
    /// Shows only the button of the given state.
    /// </summary>
    public void SetSlotShopState(SlotItemState state)
    {
        for (int i = 0; i < arButton.Length; i++)
        {
            arButton[i].SetActive(i == (int)state);
        }
    }

    // The Equip button calls OnEquip, the UnEquip button OnUnEquip.
    public void OnEquip()
    {
        StartCoroutine(DefineNetwork.RequestChangeSlotMessage(new int[0], new int[] { itemID }, ConnectedChangeSlot, CancelledChangeSlot));
    }

    public void OnUnEquip()
    {
        StartCoroutine(DefineNetwork.RequestChangeSlotMessage(new int[] { itemID }, new int[0], ConnectedChangeSlot, CancelledChangeSlot));
    }

    /// <summary>
    /// The reply has rebuilt the equipped slot arrays: the shop's and the lobby's slots show them,
    /// and every item's button follows.
    /// </summary>
    private void ConnectedChangeSlot(BuddyRunPacket.Response.CResponeCommon respone)
    {
        for (int i = 0; i < DefineNetwork.m_arrSlotIDs.Length; i++)
        {
            if (DefineNetwork.m_arrSlotIDs[i] != 0)
            {
                m_setupSlotItem.SetSlotItems(i, DefineNetwork.m_arrSlotIDs[i], DefineNetwork.m_arrSlotCounts[i].ToString());
                m_setupSlotItem.m_setupRank.SetSlotItems(i, DefineNetwork.m_arrSlotIDs[i], DefineNetwork.m_arrSlotCounts[i].ToString());
            }
            else
            {
                m_setupSlotItem.SetEmptySlotItems(i);
                m_setupSlotItem.m_setupRank.SetEmptySlotItems(i);
            }
        }

        m_setupSlotItem.ResetButtonState();
    }

    private void CancelledChangeSlot()
    {
        DebugLog.w("Cancelled Change Slot");
    }
}
