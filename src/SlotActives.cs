using UnityEngine;

/// <summary>
/// The widgets of one equipped-item slot (SetupRank, SetupSlotItem): the slot, its lock cover with
/// the unlocking level, and the item icon with its count.
/// </summary>
[System.Serializable]
public class SlotActives
{
    public GameObject Slot;
    public GameObject unlocked;
    public UILabel unlockedLev;
    public UISprite item;
    public UILabel count;
}
