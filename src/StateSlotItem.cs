using UnityEngine;

/// <summary>
/// One item of the slot item shop list (SetupSlotItem): icon, name, description, owned count and
/// price, and the button that fits the item's state.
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

    public void Create(SetupSlotItem setupSlotItem, int id, Vector3 pos, string iconFileName, string name, string desc, int count, int price, SlotItemState state)
    {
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
}
