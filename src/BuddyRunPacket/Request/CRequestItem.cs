namespace BuddyRunPacket.Request
{
    /// <summary>
    /// The wire carries these as ints, eBuyCharacter as 0 and eBuyParts as 1, so reordering the
    /// members changes what is sent.
    /// </summary>
    public enum eBuyType
    {
        eBuyCharacter,
        eBuyParts,
    }

    /// <summary>
    /// On the wire eCoin is 0 and eHeart is 1, and the same rule on member order applies.
    /// </summary>
    public enum ePayType
    {
        eCoin,
        eHeart,
    }

    /// <summary>
    /// BuyType and PayType carry eBuyType and ePayType as ints.
    /// </summary>
    public class CRequestBuyItem : CRequestBase
    {
        public int BuyType;
        public int ItemID;
        public int PayType;
        public int EquipCharacterkey;
    }

    public class CRequestCharacterList : CRequestBase
    {
    }

    public class CRequestGetInventory : CRequestBase
    {
    }

    public class CRequestCharacterEquip : CRequestBase
    {
        public int CharKey;
    }

    public class CRequestItemEquip : CRequestBase
    {
        public int   CharKey;
        public int[] ItemKey;
    }

    public class CRequestToyLevelUp : CRequestBase
    {
        public int CharacterKey;
    }

    public class CRequestSlotInfo : CRequestBase
    {
    }

    public class CRequestChangeSlot : CRequestBase
    {
        public int[] TakeOffItemID;
        public int[] TakeOnItemID;
    }

    public class CRequestMailList : CRequestBase
    {
    }

    /// <summary>
    /// MailIndex is a long while the other keys in this file are ints.
    /// </summary>
    public class CRequestChangeMail : CRequestBase
    {
        public int  ReqType;
        public long MailIndex;
    }

    /// <summary>
    /// StoreType 0 is the iPhone store and 1 the Android store.
    /// </summary>
    public class CRequestBuyCash : CRequestBase
    {
        public int    StoreType;
        public int    id;
        public string Receipt;
        public string PurchaseToken;
    }

    public class CRequestChangeHeart : CRequestBase
    {
        public int StoreType;
        public int ProductID;
    }

    public class CRequestFacebookReward : CRequestBase
    {
    }

    public class CRequestCommercialReward : CRequestBase
    {
        public int Money;
    }
}
