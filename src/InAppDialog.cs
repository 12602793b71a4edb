/*
 * Provides an on-screen IMGUI panel for exercising in-app billing through INABManager and shows
 * each callback's result. OnEnable subscribes handlers to every INABSListener event, and OnDisable
 * removes the same set. Start calls INABManager.initialize, and the outcome returns later through
 * setupFinished. The "Item Shop" button requests SKU details, and a successful reply fills skuList
 * and opens the shop window whose BUY button starts purchases. "getPurchases" fills purchaseList,
 * which the Consume button walks. Every handler writes log_message, which OnGUI draws at the
 * bottom of the screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class InAppDialog : MonoBehaviour {

	/// <summary>
	/// Null until the first successful getPurchases callback. The Consume button does nothing while
	/// it is null.
	/// </summary>
	private List<INABPurchase> purchaseList;
	
	/// <summary>
	/// Set only by skuDetails. OnWindowGUI draws and buys from this list.
	/// </summary>
	private List<INABSkuDetail> skuList;
	
	/// <summary>
	/// Holds the toggle state from the previous GUI pass, so INABManager is called only when the
	/// user changes it.
	/// </summary>
	private bool isVerify = false;
	private bool isDebug = false;
	/// <summary>
	/// Set by a successful SKU details reply and cleared by BUY. While true, OnGUI draws the shop
	/// window.
	/// </summary>
	private bool launchWindow;
	
	/// <summary>
	/// Public arrays are serialized by Unity and can be filled in the Inspector. Which of them are
	/// non-empty decides which SKU details request is sent.
	/// </summary>
	public string[] products;
	public string[] subscritions;
	

	/// <summary>
	/// Passed to INABManager.initialize in Start.
	/// </summary>
	private string publicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	

	/// <summary>
	/// Most handlers overwrite this text. consumeProductFail appends instead, so several consume
	/// failures stay visible together.
	/// </summary>
	private string log_message = "log_message";
	
	/// <summary>
	/// Sized as 90% of the screen width and 70% of its height, centred and shifted 70 px down. For
	/// example, on a 1000x800 screen this gives x=50, y=110, w=900, h=560.
	/// </summary>
	private Rect windowRect =    new Rect(
            (Screen.width / 2) - (Screen.width * 0.9f / 2),
            (Screen.height / 2) - (Screen.height * 0.9f / 2) + 70,
            Screen.width * 0.9f,
            Screen.height * 0.7f);
	void Awake()
	{
	}
	
	void OnEnable()
	{
		// Each += here has a matching -= in OnDisable. Without the removal, the static events
		// would keep calling a disabled dialog.
		INABSListener.consumePurchaseEvent += consumeProduct;
		INABSListener.consumePurchaseFailEvent += consumeProductFail;
		INABSListener.getBuyIntentEvent += buyProduct;
		INABSListener.getBuyIntentFailEvent += buyProductFail;
		INABSListener.getPurchasesEvent += purchaseSucceed;
		INABSListener.getPurchasesFailEvent += purchaseFail;
		INABSListener.setupFinishedEvent += setupFinished;
		INABSListener.getSkuDetailsEvent += skuDetails;
		INABSListener.getSkuDetailsFailEvent += skuDetailsFail;
		INABSListener.isBillingSupportedEvent += supportBilling;
		INABSListener.veryficationEvent += verification;
		
	}
	
	void OnDisable()
	{
		INABSListener.consumePurchaseEvent -= consumeProduct;
		INABSListener.consumePurchaseFailEvent -= consumeProductFail;
		INABSListener.getBuyIntentEvent -= buyProduct;
		INABSListener.getBuyIntentFailEvent -= buyProductFail;
		INABSListener.getPurchasesEvent -= purchaseSucceed;
		INABSListener.getPurchasesFailEvent -= purchaseFail;
		INABSListener.setupFinishedEvent -= setupFinished;
		INABSListener.getSkuDetailsEvent -= skuDetails;
		INABSListener.getSkuDetailsFailEvent -= skuDetailsFail;
		INABSListener.isBillingSupportedEvent -= supportBilling;
		INABSListener.veryficationEvent -= verification;
	}
	
	// Use this for initialization
	void Start ()
    {
		Debug.Log("====================== public key : " + publicKey);
		// Initialization is asynchronous. Its result arrives through setupFinishedEvent.
		INABManager.initialize(publicKey);
	}
	
	private void setupFinished(INABResult result)
	{
		Debug.Log("================ setup Finished ");
		if(result.isSuccess)
		{
			log_message = "[setupFinished] OK : " + result.message;
			Debug.Log(log_message);
		}
		else
		{
			log_message = "[setupFinished] FAIL : " + result.message;
			Debug.Log (log_message);
		}
	}
	
	
	private void purchaseFail(INABResult msg)
	{
		log_message = "[getPurchase] FAIL : " + msg.message;
		Debug.Log (log_message);
	}
	
	private void skuDetails(List<INABSkuDetail> skudetails)
	{
		log_message = "[getSkuDetail] OK : " + skudetails.Count;
		Debug.Log (log_message);
		skuList = skudetails;
		
		// The shop window opens on the next OnGUI pass.
		launchWindow = true;
	}
	
	private void skuDetailsFail(INABResult result)
	{
		log_message = "[getSkuDetail] FAIL : " + result.code +" : " +  result.message;
		Debug.Log (log_message);
	}
	
	private void buyProduct(INABPurchase product)
	{
		log_message = "[buyIndent] OK : " + product.token;
		Debug.Log (log_message);
	}
	
	private void buyProductFail(INABResult message)
	{
		log_message = "[buyIndent] FAIL : " + message.code + " : " + message.message;
		Debug.Log (log_message);
	}
	
	private void consumeProduct(INABPurchase msg)
	{
		log_message = "[consume] OK : " + msg.ToString();
		Debug.Log (log_message);
	}
	
	private void consumeProductFail(INABResult msg)
	{
		// Uses += so that, after Consume clears the log, each failing purchase adds its own line.
		log_message += "[consume] FAIL : " + msg.code + " : " + msg.message + "\n";
		Debug.Log(log_message);
	}
	
	private void purchaseSucceed(List<INABPurchase> list)
	{
		log_message = "[getPurchase] OK : " + list.Count;
		Debug.Log(log_message);
		purchaseList = list;
		string[] skus = new string[list.Count];
		for(int i = 0 ; i < skus.Length ; i++)
		{
			skus[i] = list[i].sku;
			// Turns literal backslash-n sequences in the raw JSON into real line breaks before
			// logging.
			Debug.Log (list[i].originalJson.Replace("\\n", "\n"));
			// State 0 logs the full purchase, and state 2 overwrites the log with a refund notice.
			// Any other state logs only the raw JSON.
			if(list[i].purchaseState == 0)
			{
				Debug.Log (list[i].ToString());
			}
			else if(list[i].purchaseState == 2)
			{
				log_message = "refund " + list[i].sku;
				Debug.Log(log_message);
			}
			
		}
		
	}
	
	private void supportBilling(bool flag)
	{
		if(flag == true)
		{
			log_message = "Support Billing";
			Debug.Log(log_message);
		}
		else
		{
			log_message = "NotSupport Billing";
			Debug.Log(log_message);
		}
	}
	
	private void verification(string data, string signature)
	{
		log_message = "[Verification] : " + data  + " , " + signature;
		Debug.Log(log_message);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{
		GUILayout.BeginArea(new Rect((Screen.width / 2) - (Screen.width * 0.9f / 2),
            (Screen.height / 2) - (Screen.height * 0.9f / 2),
            Screen.width * 0.9f,
            Screen.height * 0.9f));
		
		GUILayout.BeginVertical();
		
		// OnGUI can run several times per frame. Comparing against the previous value means the
		// manager is called only on an actual change.
		bool _temp = isVerify;
		isVerify = GUILayout.Toggle(isVerify, "Auto Verification", GUILayout.MinHeight(30));
		if(isVerify != _temp)
			INABManager.setAutoVerifySignature(isVerify);
		
		_temp = isDebug;
		isDebug = GUILayout.Toggle(isDebug, "Enable Debug", GUILayout.MinHeight(30));
		if(isDebug  != _temp)
			INABManager.enableDebug(isDebug);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("In App Billing Operation");
		
		GUILayout.BeginVertical();
		GUILayout.Label(string.Empty);
		
		if(GUILayout.Button("Item Shop (getSkuDetails)", GUILayout.MinHeight(100)))
		{
			// If both arrays are non-empty, one combined request is sent. Otherwise only the
			// non-empty one is requested. If both are empty, nothing is sent.
			if(products != null && products.Length > 0 && subscritions != null && subscritions.Length > 0)
				INABManager.getSkuDetails(products, subscritions);
			else if(products != null && products.Length > 0)
				INABManager.getSkuDetailsForProduct(products);
			else if(subscritions != null && subscritions.Length > 0)
				INABManager.getSkuDetailsForSuscription(subscritions);
		}
		
		if(GUILayout.Button("getPurchases", GUILayout.MinHeight(100)))
			INABManager.getPurchases();
		
		if(GUILayout.Button("Consume", GUILayout.MinHeight(100))  )
		{
			// The log is cleared first so that consume failures appended by consumeProductFail
			// start fresh.
			log_message = string.Empty;
			if(purchaseList != null)
			{
				// Consumes every purchase from the last getPurchases reply. The list is not
				// cleared afterwards, so pressing the button again resends the same purchases.
				foreach(INABPurchase purchase in purchaseList)
				{
					INABManager.consumePurchase(purchase);
				}
			}
			
		}
		GUILayout.EndVertical();
		
		GUILayout.EndHorizontal();
		
		if(launchWindow)
		{
			// Window id 0 is fixed. The returned rect is stored so the window keeps its position
			// between frames.
			windowRect = GUILayout.Window (0, windowRect, OnWindowGUI, "ITEM SHOP");
		}
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		// A 100 px high strip starting at 70% of the screen height, used for the log label.
		GUILayout.BeginArea(new Rect((Screen.width / 2) - (Screen.width * 0.9f / 2),
            							Screen.height * 0.7f,
           							 	Screen.width * 0.9f,
            							100));
		
		GUILayout.Label("LOG : " + log_message);
		
		GUILayout.EndArea();
	}
	
	void OnWindowGUI(int windowID)
	{
		
		GUILayout.BeginHorizontal();
		if(skuList != null && skuList.Count > 0)
		{
			GUILayout.BeginVertical();
			
			foreach(INABSkuDetail skudetail in skuList)
			{
				GUILayout.BeginHorizontal();
				// The checkbox state lives on each INABSkuDetail, so selections persist across GUI
				// passes until BUY resets them.
				skudetail.isChecked = GUILayout.Toggle(skudetail.isChecked, skudetail.title, GUILayout.MinHeight(50));
				GUILayout.Label(skudetail.sku);
				GUILayout.Label(skudetail.price);
				GUILayout.Label(skudetail.type);
				
				GUILayout.EndHorizontal();
			}
			GUILayout.EndVertical();
		}
		GUILayout.EndHorizontal();
		
		if(GUILayout.Button("BUY")){
			// A checked item is sent as a product purchase if isInApp, or as a subscription if
			// isSubscription. Either way it is unchecked afterwards, and the window closes once
			// the loop ends.
			foreach(INABSkuDetail skudetail in skuList)
			{
				if(skudetail.isChecked){
					if(skudetail.isInApp()){
						INABManager.buyProduct(skudetail.sku);
					}
					else if(skudetail.isSubscription()){
						INABManager.subscribeProduct(skudetail.sku);
					}
					skudetail.isChecked = false;
				}
			}
			
			launchWindow = false;
		}
	}
}
