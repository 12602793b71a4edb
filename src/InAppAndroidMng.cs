/*
 * Wraps the INAB Android billing plugin by subscribing to its listener's events and turning their
 * results into states, saved values and the caller's callbacks. A purchase goes BuyProduct, then
 * the buy-intent event, then GetPurchases, then purchaseSucceed. purchaseSucceed runs the success
 * coroutine only when the receipt key written by verification is present. Results are exposed for
 * polling through GetStateSkuDetail and GetStatePurchase. products stays null until Init fills it
 * from the data table, so GetSkuDetail requests no products before then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DefineBuddy;

public class InAppAndroidMng : MonoBehaviour
{
    public static InAppAndroidMng Instance;

	/// <summary>
	/// The returned IEnumerator is run with StartCoroutine on this object, so the callback can wait
	/// on network work.
	/// </summary>
	public delegate IEnumerator CallSuccessBuyProduct(int id, string receipt, string token);
	private CallSuccessBuyProduct delegateProductSuccess;

	public delegate void CallFailBuyProduct();
	private CallFailBuyProduct delegateProductFail;
	
	private  int dataProductId;

    List<INABPurchase> purchaseList;
    List<INABSkuDetail> skuList;

    bool isVerify = false;
    bool isDebug = false;
    bool launchWindow = false;

    string[] products;
    string[] subscritions;
    
    string publicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	
	public enum SkuDetailState
	{
		None,
		Success,
		Fail
	}
	
	public enum PurchaseState
	{
		None,
		Success,
		Fail
	}
    
    /// <summary>
    /// Both states start at None and are reset to None when a new request begins. The event
    /// handlers then set them to Success or Fail.
    /// </summary>
    SkuDetailState skuDetailState;
    PurchaseState purchaseState;

    private string log_message = "log_message";
    private string receipt;
	private string purchaseToken;
    private string tokenData;
 
    private bool bInit;
    private bool bSetup;

    /// <summary>
    /// The static constructor points Instance at an existing component in the scene, or at a new
    /// GameObject carrying one, before the type is first used.
    /// </summary>
    static InAppAndroidMng()
    {
        if(Instance == null)
        {
            Instance = FindObjectOfType(typeof(InAppAndroidMng)) as InAppAndroidMng;
            if(Instance == null)
                Instance = new GameObject("InAppAndroidMng").AddComponent<InAppAndroidMng>();
        }
    }
    
	public void Init()
	{
		// Runs once only; later calls keep the first product list.
		if(!bInit)
		{
			int iCount = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPCount();
			products = new string[iCount];
			
			for( int i=0;i<iCount;i++ )
			{
				products[i] = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo(i).m_ProductID;
			}
			
			bInit = true;
		}
	}

    /// <summary>
    /// Subscriptions follow enable and disable, so a disabled manager gets no plugin callbacks and
    /// re-enabling does not add them twice.
    /// </summary>
    void OnEnable()
    {
        INABSListener.consumePurchaseEvent +=consumeProduct;
        INABSListener.consumePurchaseFailEvent += consumeProductFail;

        INABSListener.getBuyIntentEvent+=buyProduct;
        INABSListener.getBuyIntentFailEvent+=buyProductFail;

        INABSListener.getPurchasesEvent+=purchaseSucceed;
        INABSListener.getPurchasesFailEvent+=purchaseFail;

        INABSListener.setupFinishedEvent+=setupFinished;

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

    void Start()
    {
		// The listener object is kept across scene loads too, because its events feed this
		// manager.
		DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(INABSListener._instance.gameObject);
	    INABManager.initialize(publicKey);
    }
    
    void setupFinished(INABResult result)
    {
        if (result.isSuccess)
        {
            log_message = "[setupFinished] OK : " + result.message;
            Debug.Log(log_message);

            bSetup = true;
        }
        else
        {
            log_message = "[setupFinished] FAIL : " + result.message;
            Debug.Log(log_message);

            // bSetup is set on failure as well, so isSetup reports that setup finished, not that
            // it succeeded.
            bSetup = true;
        }
    }

    void purchaseFail(INABResult msg)
    {
        log_message = "[getPurchase] FAIL : " + msg.message;
        Debug.Log(log_message);
        
        purchaseState = PurchaseState.Fail;
        
        // delegateProductFail is the callback saved by the latest BuyProduct call.
        delegateProductFail();
    }


    void skuDetails(List<INABSkuDetail> skudetails)
    {
        log_message = "[getSkuDetail] OK : " + skudetails.Count;
        Debug.Log(log_message);
        
        skuList = skudetails;
        launchWindow = true;

        for (int i = 0; i < skuList.Count; i++)
        {
			string skuName = skuList[i].sku;
            string price = skuList[i].price;
			
			DefineNetwork.sb.AppendFormat("{0}. InApp : {1}", i, skuName);
	        Debug.Log(DefineNetwork.sb.ToString());
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
           
			if(!string.IsNullOrEmpty(price))
			{
				DefineNetwork.sb.AppendFormat("{0}. Price : {1}", i, price);
		        Debug.Log(DefineNetwork.sb.ToString());
				DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
				
				// The price is stored under the SKU name itself; a SKU with an empty price keeps
				// whatever value was saved before.
				PlayerPrefs.SetString(skuName, price);
			}
        }

        skuDetailState = SkuDetailState.Success;
    }

    void skuDetailsFail(INABResult result)
    {
        log_message = "[getSkuDetail] FAIL : " + result.code + " : " + result.message;
        Debug.Log(log_message);

        skuDetailState = SkuDetailState.Fail;
    }

    void buyProduct(INABPurchase product)
    {
        log_message = "[buyIndent] OK";
        Debug.Log(log_message);
        
        // Only purchase state 0 continues to GetPurchases; any other value fails the purchase
        // straight away.
        if (product.purchaseState == 0)
            GetPurchases();
        else
        {
            purchaseState = PurchaseState.Fail;
            delegateProductFail();
        }
    }

    void buyProductFail(INABResult message)
    {
        log_message = "[buyIndent] FAIL : " + message.code + " : " + message.message;
        Debug.Log(log_message);
        
        purchaseState = PurchaseState.Fail;
        
        delegateProductFail();
    }


    void consumeProduct(INABPurchase msg)
    {
        log_message = "[consume] OK : " + msg.ToString();
        Debug.Log(log_message);
    }

    void consumeProductFail(INABResult msg)
    {
        log_message += "[consume] FAIL : " + msg.code + " : " + msg.message + "\n";
        Debug.Log(log_message);
    }

    void purchaseSucceed(List<INABPurchase> list)
    {
        log_message = "[getPurchase] OK : " + list.Count;

        Debug.Log(log_message);

        purchaseList = list;
        // This local array shadows the skuList field, which keeps holding the SKU details.
        string[] skuList = new string[list.Count];

        for (int i = 0; i < skuList.Length; i++)
        {
            Debug.Log("====================== purchase list : "+list[i].ToString());

            skuList[i] = list[i].sku;
            
            // purchaseState is overwritten for each entry, so the last entry decides it: entries
            // with states 0 then 1 leave Fail.
            if (list[i].purchaseState == 0)
            {
                receipt = list[i].signature;
				purchaseToken = list[i].token;
                
                purchaseState = PurchaseState.Success;
               
				// ReceiptStorage is written by verification. When it is present, the keys are
				// cleared before the success callback runs, so a later purchases query finds no
				// key and does not call back again.
				if(PlayerPrefs.HasKey("ReceiptStorage"))
				{
					PlayerPrefs.DeleteKey("ProductIDStorage");
                    PlayerPrefs.DeleteKey("ReceiptStorage");
                    PlayerPrefs.DeleteKey("PurchaseToken");
					
					if(delegateProductSuccess != null)
						StartCoroutine(delegateProductSuccess(dataProductId,receipt,tokenData));
				}
            }
            else if (list[i].purchaseState == 1)
                purchaseState = PurchaseState.Fail;
            else if (list[i].purchaseState == 2)
            {
                // State 2 is logged as a refund and counts as a failure.
                log_message = "refund " + list[i].sku;
                Debug.Log(log_message);
                purchaseState = PurchaseState.Fail;
            }
        }
    }

    void supportBilling(bool flag)
    {
        if (flag)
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

    void verification(string data, string signature)
    {
        // The signed data is kept for purchaseSucceed to pass on. Both values also go to
        // PlayerPrefs, where InAppPurchaseManager.Start looks for ReceiptStorage after a restart.
        tokenData = data;
        
        PlayerPrefs.SetString("ReceiptStorage", signature);
		PlayerPrefs.SetString("PurchaseToken", data);
		
        log_message = "[Verification] : received";
        Debug.Log(log_message);
    }

    public void GetSkuDetail()
    {
        // Reset first so a poll reads None until this request's event arrives; with no product or
        // subscription ids no request is made and the state stays None.
        skuDetailState = SkuDetailState.None;

        if (products != null && products.Length > 0 && (subscritions != null && subscritions.Length > 0))
        {
            INABManager.getSkuDetails(products, subscritions);
        }
        else if (products != null && products.Length > 0)
        {
            INABManager.getSkuDetailsForProduct(products);
        }
        else if(subscritions != null && subscritions.Length > 0)
        {
            INABManager.getSkuDetailsForSuscription(subscritions);
        }
    }
    
    public SkuDetailState GetStateSkuDetail()
    {
        return skuDetailState;
    }

	
    public void GetPurchases()
    {
        INABManager.getPurchases();
    } 

    public void ConsumePurchase()
    {
        // Consumes every purchase from the most recent purchases result.
        foreach (INABPurchase sku in purchaseList)
        {
            INABManager.consumePurchase(sku);
        }
    }

    public void BuyProduct(string productId, int id, CallSuccessBuyProduct success, CallFailBuyProduct fail)
    {
        // Each call replaces the stored callbacks and product id, so only the latest purchase is
        // reported.
        purchaseState = PurchaseState.None;

        INABManager.buyProduct(productId);

		delegateProductSuccess = success;
		delegateProductFail = fail;
		dataProductId = id;
	}
	public PurchaseState GetStatePurchase()
    {
        return purchaseState;
    }

    public void SetStatePurchase(PurchaseState state)
    {
        purchaseState = state;
	}

    public string GetReceipt()
    {
        return receipt;
    }

	public string GetPurchaseToken()
	{
		return purchaseToken;
	}
	
	public bool isSetup()
    {
        return bSetup;
    }
}
