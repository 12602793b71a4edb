/*
 * Runs in-app purchases through DefinePlugins, redeems their receipts with the game server for
 * hearts, and handles heart-to-coin exchanges and the shop dialog text. Each receipt is saved as
 * "id|receipt" in a PlayerPrefs array before it is sent. It is removed only when the server grants
 * hearts or returns code 518, so Start can resend any that are left over. Start also resends a
 * purchase recorded under ReceiptStorage and ProductIDStorage. m_bPurchasing keeps BuyItem to one
 * purchase at a time while UI input is blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DefineBuddy;
using UnityEngine;

public class InAppPurchaseManager : SingletonMonoBehaviour<InAppPurchaseManager> 
{
	public UICamera m_uiCam;
	public UICamera m_dialogCam;
	
	public PlayMakerFSM m_fsmDialogShop;
	public PlayMakerFSM m_fsmAddCoinMainBoard;
	public PlayMakerFSM m_fsmAddCoinToyBoxBoard;

	private bool m_bPurchasing;
	
	/// <summary>
	/// PlayerPrefs key of the saved array of receipts still waiting for the server.
	/// </summary>
	private string m_strKeyReceipt = "ToyRaceReceipts";
	private List<string> m_listReceipt = new List<string>();

	private IEnumerator Start()
	{
		// ReceiptStorage comes from InAppAndroidMng.verification and ProductIDStorage from
		// BuyItem. Both must exist, and both are deleted before the resend.
		if(PlayerPrefs.HasKey("ReceiptStorage"))
		{
			string _storageReceipt = PlayerPrefs.GetString("ReceiptStorage");

			if(PlayerPrefs.HasKey("ProductIDStorage"))
			{
				int _storageProductId = PlayerPrefs.GetInt("ProductIDStorage");
				PlayerPrefs.DeleteKey("ProductIDStorage");
                PlayerPrefs.DeleteKey("ReceiptStorage");

				yield return StartCoroutine(RequestBuyCash(_storageProductId,_storageReceipt));
			}
		}
		
		// The list is cleared because RequestBuyCash adds each replayed receipt back; one the
		// server still does not accept is saved again for the next launch.
		m_listReceipt.Clear();
		string[] arrReceipt = PlayerPrefsX.GetStringArray(m_strKeyReceipt);
		for(int i = 0; i < arrReceipt.Length; i++)
		{
			// Splits at each '|': "3|abc" gives product id 3 and receipt "abc".
			string[] receiptInfo = arrReceipt[i].Split('|');
			
			yield return StartCoroutine(RequestBuyCash(Convert.ToInt32(receiptInfo[0]),receiptInfo[1]));
		}
		
		yield break;
	}
	
	private void Update()
	{
	}
	
	private void SetDialogShop()
	{
		for(int i = 0; i < SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPCount(); i++)
		{
			// D2 pads the one-based index, so i = 0 writes the FSM variable inapp01_name. A
			// literal backslash-n in the table text becomes a real line break.
			DefineNetwork.sb.AppendFormat("inapp{0:D2}_name", (i+1));
			m_fsmDialogShop.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo(i).m_ProductName.Replace("\\n","\n");
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
			
			DefineNetwork.sb.AppendFormat("inapp{0:D2}_hearts", (i+1));
			m_fsmDialogShop.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo(i).m_ItemValue.ToString();
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
				
			DefineNetwork.sb.AppendFormat("inapp{0:D2}_price", (i+1));
			m_fsmDialogShop.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = "$ " + SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo(i).m_PirceUS.ToString();
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
		}
		
		for(int i = 0; i < SingletonMonoBehaviour<DataTableManager>.Instance.GetHeartToCoinCount(); i++)
		{
			DefineNetwork.sb.AppendFormat("changer{0:D2}_name", (i+1));
			m_fsmDialogShop.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetHeartToCoinInfo(i).m_ProductName.Replace("\\n","\n");
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
			
			DefineNetwork.sb.AppendFormat("changer{0:D2}_hearts", (i+1));
			m_fsmDialogShop.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetHeartToCoinInfo(i).m_HeartValue.ToString();
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
				
			DefineNetwork.sb.AppendFormat("changer{0:D2}_coins", (i+1));
			m_fsmDialogShop.FsmVariables.GetFsmString(DefineNetwork.sb.ToString()).Value = SingletonMonoBehaviour<DataTableManager>.Instance.GetHeartToCoinInfo(i).m_CoinValue.ToString();
			DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
		}
	}

	private IEnumerator BuyHeartToCoin(int id)
	{
		yield return StartCoroutine(DefineNetwork.RequestHeartToCoinMessage(id));
		
		// A coin count above the current one means the exchange succeeded. The main board plays
		// the gain if its parent is active, otherwise the toy-box board does, and m_responeCoins
		// is then zeroed.
		if(DefineNetwork.m_responeCoins > DefineNetwork.m_coins)
		{
			if(m_fsmAddCoinMainBoard.transform.parent.gameObject.activeInHierarchy)
			{
				m_fsmAddCoinMainBoard.gameObject.SetActive(true);
				m_fsmAddCoinMainBoard.FsmVariables.GetFsmInt("responeCoins").Value = DefineNetwork.m_responeCoins;
				m_fsmAddCoinMainBoard.SendEvent("Event_Start");
			}
			else if(m_fsmAddCoinToyBoxBoard.transform.parent.gameObject.activeInHierarchy)
			{
				m_fsmAddCoinToyBoxBoard.gameObject.SetActive(true);
				m_fsmAddCoinToyBoxBoard.FsmVariables.GetFsmInt("responeCoins").Value = DefineNetwork.m_responeCoins;
				m_fsmAddCoinToyBoxBoard.SendEvent("Event_Start");
			}
			
			DefineNetwork.m_responeCoins = 0;
		}
		
		
		yield return null;
	}

	private IEnumerator BuyItem(int id)
	{
		String productId = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo(id.ToString()).m_ProductID;

		if(!string.IsNullOrEmpty(productId) && !m_bPurchasing)
		{
			m_bPurchasing = true;
			
			bool bStarted = DefinePlugins.BuyInApp(productId);
			// Stored before waiting, so after a restart Start can resend the purchase together
			// with the saved receipt.
			PlayerPrefs.SetInt("ProductIDStorage",id);
		
			DefineNetwork.m_bCheckConnecting = true;
			
			LayerMask curUiLayer = m_uiCam.eventReceiverMask;
			LayerMask curDialogLayer = m_dialogCam.eventReceiverMask;

			// Limiting both UI cameras to the Default layer stops them receiving input on other
			// layers during the purchase; the saved masks are put back afterwards.
			m_uiCam.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
			m_dialogCam.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
			
			// Polls the plugin once a second until it leaves None and Purchaing. There is no time
			// limit. A purchase the store never took (off iOS) is not waited for.
			yield return new WaitForSeconds(1);

			DefinePlugins.IAPType _iapType = DefinePlugins.StateCurrentInApp();
			while(bStarted && (_iapType == DefinePlugins.IAPType.Purchaing || _iapType == DefinePlugins.IAPType.None))
			{
				yield return new WaitForSeconds(1);
				
				_iapType = DefinePlugins.StateCurrentInApp();
			}
					
			// A Complete state with an empty receipt, or any other end state, sends nothing but
			// still ends the plugin purchase and restores input.
			if(_iapType == DefinePlugins.IAPType.Complete)
			{	
				string _receipt = DefinePlugins.GetReceipt();
			   	if(!string.IsNullOrEmpty(_receipt))
				{
					PlayerPrefs.DeleteKey("ProductIDStorage");
                    PlayerPrefs.DeleteKey("ReceiptStorage");
					
					yield return StartCoroutine(RequestBuyCash(id,_receipt));
				}
			}

			DefinePlugins.BuyInAppEnd();

			m_uiCam.eventReceiverMask = curUiLayer;
			m_dialogCam.eventReceiverMask = curDialogLayer;

			DefineNetwork.m_bCheckConnecting = false;

			m_bPurchasing = false;
		}	
		
		yield return null;
	}

	private IEnumerator RequestBuyCash(int id, string receipt)
	{
		//Save
		DefineNetwork.sb.AppendFormat("{0}|{1}", id.ToString(), receipt);
		// Saved before the request so the receipt survives a failed request or a restart.
		m_listReceipt.Add(DefineNetwork.sb.ToString());
		PlayerPrefsX.SetStringArray(m_strKeyReceipt,m_listReceipt.ToArray());
		DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
	
		yield return StartCoroutine(DefineNetwork.RequestBuyCashMessage(id,receipt));
				
		// The server confirms by changing hearts: with m_hearts 10 and m_responeHearts 60, hearts
		// become 60 and the entry is dropped. Equal counts with any code other than 518 keep the
		// entry for the next Start.
		if(DefineNetwork.m_hearts != DefineNetwork.m_responeHearts)
		{
			DebugLog.m("Success. Complete earn hearts from InApp");
			
			DefineNetwork.m_hearts = DefineNetwork.m_responeHearts;
						
			m_listReceipt.RemoveAt(m_listReceipt.Count-1);
			PlayerPrefsX.SetStringArray(m_strKeyReceipt, m_listReceipt.ToArray());
		}
		else if(DefineNetwork.m_returnCodeCash == 518)
		{	
			DebugLog.m("Already In-App Purchased");
			
			m_listReceipt.RemoveAt(m_listReceipt.Count-1);
			PlayerPrefsX.SetStringArray(m_strKeyReceipt, m_listReceipt.ToArray());
		}	
	}
}
