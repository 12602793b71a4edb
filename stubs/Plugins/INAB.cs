// Stand-in for the INAB in-app billing plugin (INABManager, INABResult, INABPurchase,
// INABSkuDetail, INABVerification). As the real plugin does, INABManager answers by sending JSON
// to the "INABSListener" object (src/INABSListener.cs, the plugin's listener script), one frame
// later, so the game's own listener parses the answer and raises its events.
// It answers unpaid: setup succeeds, sku details are unavailable, a purchase fails through
// getBuyProductFail and getPurchases lists nothing. Only a test may set testPurchaseSucceeds, which
// makes a purchase go through (verifySignature, then getBuyProduct; getPurchases then lists it).
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public static class INABManager
{
    /// <summary>Test hook: set only by a test's own call. When true, buyProduct succeeds.</summary>
    public static bool testPurchaseSucceeds;

    private static readonly List<INABPurchase> owned = new List<INABPurchase>();

    public static void initialize(string publicKey)
    {
        Send("setupFinished", Json.encode(new Dictionary<string, object> { { "code", 0 }, { "message", "Setup successful." } }));
    }

    public static void enableDebug(bool enable) { }

    public static void setAutoVerifySignature(bool verify) { }

    public static void getSkuDetails(string[] products, string[] subscriptions)
    {
        SendSkuUnavailable();
    }

    public static void getSkuDetailsForProduct(string[] products)
    {
        SendSkuUnavailable();
    }

    public static void getSkuDetailsForSuscription(string[] subscriptions)
    {
        SendSkuUnavailable();
    }

    public static void getPurchases()
    {
        List<object> list = new List<object>();
        foreach (INABPurchase purchase in owned)
            list.Add(Json.decode(purchase.originalJson));
        Send("getPurchases", Json.encode(list));
    }

    public static void consumePurchase(INABPurchase purchase)
    {
        INABPurchase found = owned.Find(p => p.token == purchase.token);
        if (found == null)
        {
            Send("consumePurchaseFail", Result(8, "Item not owned"));
            return;
        }
        owned.Remove(found);
        Send("consumePurchase", found.originalJson);
    }

    public static void buyProduct(string sku)
    {
        Buy(sku, "inapp");
    }

    public static void subscribeProduct(string sku)
    {
        Buy(sku, "subs");
    }

    private static void Buy(string sku, string itemType)
    {
        if (!testPurchaseSucceeds)
        {
            Send("getBuyProductFail", Result(3, "Billing unavailable: no store here, nothing was bought"));
            return;
        }

        string token = "test-token-" + (owned.Count + 1);
        string json = Json.encode(new Dictionary<string, object> {
            { "itemType", itemType }, { "productId", sku }, { "purchaseState", 0 },
            { "purchaseToken", token }, { "signature", "test-signature" } });
        owned.Add(INABPurchase.extractPurchase(json));
        Send("verifySignature", Json.encode(new Dictionary<string, object> { { "purchaseData", json }, { "signature", "test-signature" } }));
        Send("getBuyProduct", json);
    }

    private static void SendSkuUnavailable()
    {
        Send("getSkuDetailsFail", Result(4, "Item unavailable: no store here"));
    }

    private static string Result(int code, string message)
    {
        return Json.encode(new Dictionary<string, object> { { "code", code }, { "message", message } });
    }

    /// <summary>Sends method(json) to the listener object on the next frame, as the plugin would.</summary>
    private static void Send(string method, string json)
    {
        GameObject listener = GameObject.Find("INABSListener");
        if (listener == null)
            return;
        listener.GetComponent<MonoBehaviour>().StartCoroutine(SendNextFrame(listener, method, json));
    }

    private static IEnumerator SendNextFrame(GameObject listener, string method, string json)
    {
        yield return null;
        listener.SendMessage(method, json);
    }
}

public class INABResult
{
    public int code;
    public string message;

    public bool isSuccess { get { return code == 0; } }

    public static INABResult extractResult(string json)
    {
        return Json.decodeObject<INABResult>(Json.decode(json));
    }
}

public class INABPurchase
{
    public string itemType;
    public string sku;
    public string token;
    public int purchaseState;
    public string signature;
    public string originalJson;

    public static INABPurchase extractPurchase(string json)
    {
        Dictionary<string, object> dict = Json.decode(json) as Dictionary<string, object>;
        if (dict == null)
            return null;
        INABPurchase purchase = new INABPurchase();
        purchase.itemType = Get(dict, "itemType");
        purchase.sku = Get(dict, "productId");
        purchase.token = Get(dict, "purchaseToken");
        purchase.purchaseState = System.Convert.ToInt32(dict.ContainsKey("purchaseState") ? dict["purchaseState"] : 0);
        purchase.signature = Get(dict, "signature");
        purchase.originalJson = json;
        return purchase;
    }

    public static List<INABPurchase> listPurchases(string json)
    {
        List<INABPurchase> purchases = new List<INABPurchase>();
        List<object> list = Json.decode(json) as List<object>;
        if (list != null)
        {
            foreach (object item in list)
                purchases.Add(extractPurchase(Json.encode(item)));
        }
        return purchases;
    }

    internal static string Get(Dictionary<string, object> dict, string key)
    {
        object value;
        return dict.TryGetValue(key, out value) && value != null ? value.ToString() : null;
    }

    public override string ToString()
    {
        return originalJson;
    }
}

public class INABSkuDetail
{
    public string sku;
    public string type;
    public string price;
    public string title;
    public bool isChecked;

    public bool isInApp() { return type == "inapp"; }
    public bool isSubscription() { return type == "subs"; }

    public static List<INABSkuDetail> listPurchases(string json)
    {
        List<INABSkuDetail> skus = new List<INABSkuDetail>();
        List<object> list = Json.decode(json) as List<object>;
        if (list != null)
        {
            foreach (object item in list)
            {
                Dictionary<string, object> dict = item as Dictionary<string, object>;
                if (dict == null)
                    continue;
                INABSkuDetail detail = new INABSkuDetail();
                detail.sku = INABPurchase.Get(dict, "productId");
                detail.type = INABPurchase.Get(dict, "type");
                detail.price = INABPurchase.Get(dict, "price");
                detail.title = INABPurchase.Get(dict, "title");
                skus.Add(detail);
            }
        }
        return skus;
    }
}

public class INABVerification
{
    public string purchaseData;
    public string signature;

    public static INABVerification extractResult(string json)
    {
        return Json.decodeObject<INABVerification>(Json.decode(json));
    }
}
