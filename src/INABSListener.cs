/*
 * Parses string payloads from the billing back end and passes them on to C# subscribers through
 * static events. The static constructor makes sure one INABSListener component exists, either by
 * finding one in the scene or by creating a GameObject named "INABSListener" that carries it. Each
 * public method takes one string, parses it with INABResult, INABPurchase, INABSkuDetail or
 * INABVerification, and raises the matching event. The events are static, so subscribers never
 * need a reference to the instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class INABSListener : MonoBehaviour {

	//singleton
	public static INABSListener _instance = null;
	
	/// <summary>
	/// A static constructor runs before the first access to any static member. Subscribing to one
	/// of the events below is therefore enough to create the listener object.
	/// </summary>
	static INABSListener()
	{
		if(_instance == null)
		{
			// An existing component in the scene is reused, so a second GameObject is not added.
			_instance = FindObjectOfType(typeof(INABSListener)) as INABSListener;
			
			if(_instance == null)
			{
				GameObject itunesGameObject =new GameObject("INABSListener");
				_instance = itunesGameObject.AddComponent<INABSListener>();
			}
		}
	}
	
	public static event Action<INABResult> setupFinishedEvent;
	public static event Action<bool> isBillingSupportedEvent;
	public static event Action<List<INABPurchase>> getPurchasesEvent;
	public static event Action<INABResult> getPurchasesFailEvent;
	public static event Action<List<INABSkuDetail>> getSkuDetailsEvent;
	public static event Action<INABResult> getSkuDetailsFailEvent;
	public static event Action<INABPurchase> getBuyIntentEvent;
	public static event Action<INABResult> getBuyIntentFailEvent;
	public static event Action<INABPurchase> consumePurchaseEvent;
	public static event Action<INABResult> consumePurchaseFailEvent;
	public static event Action<string, string> veryficationEvent;
	
	
	public void setupFinished(string json)
	{
		
		// The JSON is parsed only when someone is subscribed. With no subscribers the payload is
		// ignored.
		if(setupFinishedEvent != null )
		{
			INABResult result = INABResult.extractResult(json);
			setupFinishedEvent(result);
		}
	}
	
	public void isBillingSupported(string code)
	{
		if(isBillingSupportedEvent != null)
		{
			// Only the exact strings "supported" and "notsupported" raise the event. Any other
			// code is dropped silently.
			if(code == "supported")
			{
				isBillingSupportedEvent(true);
			}
			else if(code == "notsupported")
			{
				isBillingSupportedEvent(false);
			}
		}
	}
	
	public void getPurchases(string json)
	{
		Debug.Log ("JSON getPurchases : " + json);
		if(getPurchasesEvent != null )
		{
			// The whole payload becomes one list, and subscribers receive it in a single call.
			List<INABPurchase> list = INABPurchase.listPurchases(json);
			getPurchasesEvent(list);
		}
	}
	
	public void getPurchasesFail(string json)
	{

        if (getPurchasesFailEvent != null)
        {
            INABResult result = INABResult.extractResult(json);
            getPurchasesFailEvent(result);
        }
	}
	
	public void getBuyProduct(string json)
	{
		Debug.Log("JSON getBuyProduct : " + json);
		if(getBuyIntentEvent != null)
		{
			// A successful purchase comes back as one INABPurchase, unlike getPurchases, which
			// returns a list.
			INABPurchase product = INABPurchase.extractPurchase(json);
			getBuyIntentEvent(product);
		}
	}

	public void getBuyProductFail(string json)
	{

        if (getBuyIntentFailEvent != null)
        {
            INABResult result = INABResult.extractResult(json);
            getBuyIntentFailEvent(result);
        }
	}

	
	public void consumePurchase(string json)
	{
		Debug.Log("JSON consumePurchase : " + json);
		if(consumePurchaseEvent != null)
		{
			// Parsing happens inline, so no local copy of the purchase is kept.
			consumePurchaseEvent(INABPurchase.extractPurchase(json));
		}
	}
	
	public void consumePurchaseFail(string json)
	{

        if (consumePurchaseFailEvent != null)
        {
            INABResult result = INABResult.extractResult(json);
            consumePurchaseFailEvent(result);
        }
	}
	
	public void getSkuDetails(string json)
	{
		Debug.Log("JSON getSkuDetails : " + json);
		if(getSkuDetailsEvent != null)
		{
			List<INABSkuDetail> skus = INABSkuDetail.listPurchases(json);
			getSkuDetailsEvent(skus);
		}
	}
	public void getSkuDetailsFail(string json)
	{
		if(getSkuDetailsFailEvent != null)
		{
			INABResult result = INABResult.extractResult(json);
			getSkuDetailsFailEvent(result);
		}
	}
	
	public void verifySignature(string json)
	{
		Debug.Log("JSON verifySignature : " + json);
		if(veryficationEvent != null)
		{
			// The verification payload is split into its purchaseData and signature fields, which
			// are raised as two separate strings.
			INABVerification verify = INABVerification.extractResult(json);
			veryficationEvent(verify.purchaseData, verify.signature);
		}
	}
	
}
