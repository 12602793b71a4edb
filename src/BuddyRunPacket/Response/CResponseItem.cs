namespace BuddyRunPacket.Response
{
    public class CResponseBuyItem : CResponeCommon
    {
        public int Gold;
        public int Heart;
    }

    public class CResponseCharacterList : CResponeCommon
    {
        public CharInfo[] CInfo;
    }

    public class CResponeseInventory : CResponeCommon
    {
        public Inventory[] ItemData;
    }

    public class CResponseCharacterEquip : CResponeCommon
    {
    }

    public class CResponseItemEquip : CResponeCommon
    {
    }

    public class CResponseToyLevelUp : CResponeCommon
    {
    }

    public class CResponseSlotInfo : CResponeCommon
    {
        public SlotInfo[] SlotItem;
    }

    public class CResponseChangeSlot : CResponeCommon
    {
        public SlotInfo[] SlotItem;
    }

    public class CResponseMailList : CResponeCommon
    {
        public MailData[] MailList;
    }

    /// <summary>
    /// ItemKey "1000" is hearts and "1001" coins; ItemCount is the amount received.
    /// </summary>
    public class CResponseChangeMail : CResponeCommon
    {
        public string ItemKey;
        public string ItemCount;
    }

    public class CResponseBuyCash : CResponeCommon
    {
        public int TotalHeart;
    }

    public class CResponseChangeHeart : CResponeCommon
    {
        public int TotalCoin;
        public int TotalHeart;
    }

    public class CResponseFacebookReward : CResponeCommon
    {
        public int TotalHeart;
    }

    /// <summary>
    /// This reply also carries the total coin count as TotalMoney, beside TotalHeart.
    /// </summary>
    public class CResonseCommercialReward : CResponeCommon
    {
        public int    TotalHeart;
        public int    TotalMoney;
        public string LastUpdateCommercialTime;
    }
}
