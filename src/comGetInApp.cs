using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;

public class comGetInApp : MonoBehaviour
{
	public PlayMakerFSM fsmShopDialog = null;
	public PlayMakerFSM[] arFsmInApp = null;
	public PlayMakerFSM[] arFsmHeartToCoin = null;
	public PlayMakerFSM fsmAdReward = null;
	public UICamera camUIDialog = null;
	public GameObject goBtMainWatchAd = null;
	public comGetMyInfo getMyInfo = null;

	private bool m_bInit = false;
	private bool m_bPurchasing = false;
	private UILabel labelAdTimeCount = null;
	private bool bWatching = false;
	private long countMillisecond = 0;
	private long currentMillisecond = 0;
	
	/// <summary>
	/// Each stored entry is "id|receipt", and the token list uses "id|token". Start splits on '|'
	/// and reads index 0 as the id and index 1 as the payload.
	/// </summary>
	private string m_strKeyReceipt = "ToyRaceReceipts";
	private string m_strKeyToken = "ToyRaceTokens";
	private List<string> m_listReceipt = new List<string>();
	private List<string> m_listToken = new List<string>();

	/// <summary>
	/// Limits touch input to the Default layer so that dialog buttons stop reacting while a request
	/// or ad is running. Every path that locks must end in UnlockTouchEvent.
	/// </summary>
	private void LockTouchEvent()
	{
		camUIDialog.eventReceiverMask = 1 << LayerMask.NameToLayer( "Default" ); ;
	}

	private void UnlockTouchEvent()
	{
		camUIDialog.eventReceiverMask = 1 << LayerMask.NameToLayer( "UI_Dialog" );
	}

	/// <summary>
	/// Resends purchases that were never confirmed. The first block runs only when both
	/// ProductIDStorage and ReceiptStorage exist, and both keys are deleted before the resend.
	/// </summary>
	private IEnumerator Start() 
	{
		// 보호수단, 앱 강제종료시점 데이터 복구
		if( PlayerPrefs.HasKey( "ReceiptStorage" ) )
		{
			string _storageReceipt = PlayerPrefs.GetString( "ReceiptStorage" );
			if ( PlayerPrefs.HasKey( "ProductIDStorage" ) )
			{
				int _storageProductId = PlayerPrefs.GetInt( "ProductIDStorage" );
				PlayerPrefs.DeleteKey( "ProductIDStorage" );
				PlayerPrefs.DeleteKey( "ReceiptStorage" );
				
				if ( PlayerPrefs.HasKey( "PurchaseToken" ) )
				{
					yield return StartCoroutine( RequestBuyCash( _storageProductId, _storageReceipt, PlayerPrefs.GetString( "PurchaseToken" ) ) );
					PlayerPrefs.DeleteKey( "PurchaseToken" );
				}
				else
				{
					yield return StartCoroutine( RequestBuyCash( _storageProductId, _storageReceipt ) );
				}
			}
		}

		// 보호수단, 실패시 다시 요청
		m_listReceipt.Clear();
		m_listToken.Clear();
		if ( PlayerPrefs.HasKey( m_strKeyToken ) )
		{
			string[] arrReceipt = PlayerPrefsX.GetStringArray( m_strKeyReceipt );
			string[] arrToken = PlayerPrefsX.GetStringArray( m_strKeyToken );
			
			for ( var i = 0; i < arrReceipt.Length; i++ ) 
			{
				string[] receiptInfo = arrReceipt[i].Split("|"[0]);
				string[] tokenInfo = arrToken[i].Split("|"[0]);
				yield return StartCoroutine( RequestBuyCash( System.Convert.ToInt32( receiptInfo[0] ), receiptInfo[1], tokenInfo[1] ) );
			}
		}
		else
		{
			string[] arrReceipt = PlayerPrefsX.GetStringArray( m_strKeyReceipt );

			for ( var i = 0; i < arrReceipt.Length; i++ ) 
			{
				string[] receiptInfo = arrReceipt[i].Split("|"[0]);
				yield return StartCoroutine( RequestBuyCash( System.Convert.ToInt32( receiptInfo[0] ), receiptInfo[1] ) );
			}
		}

		// -1 pauses UpdateAdViewCountTime until a remaining time has been worked out.
		countMillisecond = -1;
		RequestGetServerTime();
	}
	
	void Update () 
	{
		UpdateAdViewCountTime();
		UpdateCheckWatchMainButton();
	}

	/// <summary>
	/// The server time is requested on every call, but the FSM slots are filled only once.
	/// </summary>
	void Init()
	{
		countMillisecond = -1;
		RequestGetServerTime();

		if ( m_bInit == false )
		{
			m_bInit = true;

			// 캐쉬구매
			for ( int i = 0; i < arFsmInApp.Length; i++ )
			{
				// This takes the slot index, unlike the id-string lookup used in BuyItem.
				DT_IAP_Appstore_Info iap = SingletonMonoBehaviour< DataTableManager >.Instance.GetIAPInfo( i );
				arFsmInApp[i].FsmVariables.GetFsmInt( "InAppID" ).Value = iap.m_ID;
				arFsmInApp[i].FsmVariables.GetFsmString( "hearts" ).Value = iap.m_ItemValue.ToString();
				// Turns a literal backslash-n from the table into a real line break.
				arFsmInApp[i].FsmVariables.GetFsmString( "name" ).Value = iap.m_ProductName.Replace("\\n", "\n");
				arFsmInApp[i].FsmVariables.GetFsmString( "spriteName" ).Value = iap.m_IconImageName;
				arFsmInApp[i].SendEvent( "Event_Init" );
			}

			// 코인교환
			for ( int i = 0; i < arFsmHeartToCoin.Length; i++ )
			{
				DT_HeartToCoin_Info hearttocooin = SingletonMonoBehaviour< DataTableManager >.Instance.GetHeartToCoinInfo( i );
				arFsmHeartToCoin[i].FsmVariables.GetFsmInt( "id" ).Value = hearttocooin.m_ID;
				arFsmHeartToCoin[i].FsmVariables.GetFsmString( "name" ).Value = hearttocooin.m_ProductName.Replace("\\n", "\n");
				arFsmHeartToCoin[i].FsmVariables.GetFsmString( "spriteName" ).Value = hearttocooin.m_IconFileName;
				arFsmHeartToCoin[i].FsmVariables.GetFsmString( "hearts" ).Value = hearttocooin.m_HeartValue.ToString();
				arFsmHeartToCoin[i].FsmVariables.GetFsmString( "coins" ).Value = hearttocooin.m_CoinValue.ToString();
				arFsmHeartToCoin[i].SendEvent( "Event_Init" );
			}

			// 광고
			labelAdTimeCount = fsmAdReward.FsmVariables.GetFsmGameObject( "goTimeCount" ).Value.GetComponent<UILabel>();
			fsmAdReward.FsmVariables.GetFsmString( "rewards" ).Value = SingletonMonoBehaviour< DataTableManager >.Instance.GetRewardEtcInfo(1).m_RewardItemValue.ToString();
			fsmAdReward.SendEvent( "Event_Init" );
		}
	}

	/// <summary>
	/// 하트를 코인으로 교환
	/// </summary>
	/// <param name="id">Identifier.</param>
	void BuyHeartToCoin( int id )
	{
		DT_HeartToCoin_Info heartToCoin = SingletonMonoBehaviour< DataTableManager >.Instance.GetHeartToCoinInfo( id.ToString() );
		// Returns before locking, so no unlock is owed here.
		if ( DefineBuddy.DefineNetwork.m_hearts < heartToCoin.m_HeartValue ) return;
		LockTouchEvent();

		if ( DefineBuddy.DefineNetwork.m_bServerMode )
		{
			// 서버연결 필요
			StartCoroutine( DefineBuddy.DefineNetwork.RequestHeartToCoinMessage( id, ConnectedHeartToCoin, CancelledHeartToCoin ) );
		}
		else
		{
			// 서버연결 불필요
			DefineBuddy.DefineNetwork.m_hearts -= heartToCoin.m_HeartValue;
			// 추가수량
			DefineBuddy.DefineNetwork.m_coins += heartToCoin.m_CoinValue;
			
			getMyInfo.SaveLocal();
			UnlockTouchEvent();
		}
	}

	private void ConnectedHeartToCoin( BuddyRunPacket.Response.CResponeCommon respone )
	{
		// The server reply sets the coin total, and the buffer is reset to 0 afterwards.
		DefineBuddy.DefineNetwork.m_coins = DefineBuddy.DefineNetwork.m_responeCoins;
		DefineBuddy.DefineNetwork.m_responeCoins = 0;
		UnlockTouchEvent();
	}

	private void CancelledHeartToCoin()
	{
		UnlockTouchEvent();
	}

	/// <summary>
	/// Does nothing, and leaves touch unlocked, when the product id is empty or a purchase is
	/// already running. m_bPurchasing is cleared only by RequestBuyCash or RequestBuyCashFail.
	/// </summary>
	private IEnumerator BuyItem( int id )
	{
		string productId = SingletonMonoBehaviour< DataTableManager >.Instance.GetIAPInfo( id.ToString() ).m_ProductID;
		if ( string.IsNullOrEmpty( productId ) == false && m_bPurchasing == false )
		{
			// 구매시점 고려해서 구매완료(영수증반환)와 게임종료 되었을 때 데이터 보호수단
			LockTouchEvent();
			m_bPurchasing = true;
			// Saved before the store call so Start can pair it with a receipt if the app dies
			// before confirmation.
			PlayerPrefs.SetInt( "ProductIDStorage", id );

			DefineBuddy.DefineNetwork.m_bCheckConnecting = true;
			InAppAndroidMng.Instance.BuyProduct( productId, id, RequestBuyCash, RequestBuyCashFail );
		}

		yield return null;
	}

	private void RequestBuyCashFail()
	{
		UnlockTouchEvent();
		DefineBuddy.DefineNetwork.m_bCheckConnecting = false;
		m_bPurchasing = false;
	}

	/// <summary>
	/// The receipt (and token) are saved before the request so a crash or failure leaves them for
	/// Start to resend. Removal takes the last entry, which is this call's entry only while calls
	/// run one at a time.
	/// </summary>
	private IEnumerator RequestBuyCash( int id, string receipt, string token = null )
	{
		// 보호수단, 영수증 보관
		DefineBuddy.DefineNetwork.sb.AppendFormat("{0}|{1}", id.ToString(), receipt);
		m_listReceipt.Add( DefineBuddy.DefineNetwork.sb.ToString() );
		PlayerPrefsX.SetStringArray( m_strKeyReceipt, m_listReceipt.ToArray() );
		DefineBuddy.DefineNetwork.sb.Remove(0, DefineBuddy.DefineNetwork.sb.Length);

		if( token != null )		// 구글은 토큰도 같이 보관
		{
			DefineBuddy.DefineNetwork.sb.AppendFormat("{0}|{1}", id.ToString(), token);
			m_listToken.Add( DefineBuddy.DefineNetwork.sb.ToString() );
			PlayerPrefsX.SetStringArray( m_strKeyToken, m_listToken.ToArray() );
			DefineBuddy.DefineNetwork.sb.Remove(0, DefineBuddy.DefineNetwork.sb.Length);
		}

		if ( DefineBuddy.DefineNetwork.m_bServerMode )
		{
			// 서버연결 필요
			yield return StartCoroutine( DefineBuddy.DefineNetwork.RequestBuyCashMessage(id, receipt, token) );
		}
		else
		{
			// 서버연결 불필요
			DefineBuddy.DefineNetwork.m_responeHearts = DefineBuddy.DefineNetwork.m_hearts + SingletonMonoBehaviour< DataTableManager >.Instance.GetIAPInfo( id.ToString() ).m_ItemValue;
			getMyInfo.SaveLocal();
		}

		// 보관 영수증 처리
		if ( DefineBuddy.DefineNetwork.m_hearts != DefineBuddy.DefineNetwork.m_responeHearts )
		{
			DefineBuddy.DefineNetwork.m_hearts = DefineBuddy.DefineNetwork.m_responeHearts;
			m_listReceipt.RemoveAt( m_listReceipt.Count - 1 );
			PlayerPrefsX.SetStringArray( m_strKeyReceipt, m_listReceipt.ToArray() );

			if( token != null )
			{
				m_listToken.RemoveAt( m_listToken.Count - 1 );
				PlayerPrefsX.SetStringArray( m_strKeyToken, m_listToken.ToArray() );
			}

			InAppAndroidMng.Instance.ConsumePurchase();
		}
		else if ( DefineBuddy.DefineNetwork.m_returnCodeCash == 518 )
		{
			m_listReceipt.RemoveAt( m_listReceipt.Count - 1 );
			PlayerPrefsX.SetStringArray( m_strKeyReceipt, m_listReceipt.ToArray() );

			if( token != null )
			{
				m_listToken.RemoveAt( m_listToken.Count - 1 );
				PlayerPrefsX.SetStringArray( m_strKeyToken, m_listToken.ToArray() );
			}
		}

		UnlockTouchEvent();
		DefineBuddy.DefineNetwork.m_bCheckConnecting = false;
		m_bPurchasing = false;

		yield return null;
	}

	void WatchAdView()
	{
		// bWatching becomes true only once the countdown reaches 0.
		if ( bWatching && Advertisement.IsReady() )
		{
			LockTouchEvent();
			Advertisement.Show("rewardedVideoZone", new ShowOptions { resultCallback = result => {
				switch (result)
				{
				case ShowResult.Failed:
					// 광고 준비 안됨
					UnlockTouchEvent();
					break;

				// Failed and Skipped give no reward.
				case ShowResult.Skipped:
					// 광고 스킵
					UnlockTouchEvent();
					break;

				case ShowResult.Finished:
					// 광고 시청 완료
					if ( DefineBuddy.DefineNetwork.m_bServerMode )
					{
						// 서버연결 필요
						StartCoroutine( DefineBuddy.DefineNetwork.RequestAdViewReward( ConnectedWatch, FailedWatch ) );
					}
					else
					{
						// 서버연결 불필요
						DefineBuddy.DefineNetwork.m_coins += SingletonMonoBehaviour< DataTableManager >.Instance.GetRewardEtcInfo("270001").m_RewardItemValue;
						// In local mode the next ad is allowed 5 minutes from now.
						System.DateTime sysDT = System.DateTime.UtcNow.AddMinutes(5);
						PlayerPrefs.SetString( "AdViewTime", sysDT.ToString() );
						
						getMyInfo.SaveLocal();
						RequestGetServerTime();
						UnlockTouchEvent();
					}
					break;
				}} });
		}
	}

	private void ConnectedWatch( BuddyRunPacket.Response.CResponeCommon respone )
	{
		// 데이터 갱신
		BuddyRunPacket.Response.CResonseCommercialReward res = respone as BuddyRunPacket.Response.CResonseCommercialReward;
		if ( res != null )
		{
			DefineBuddy.DefineNetwork.m_hearts = res.TotalHeart;
			DefineBuddy.DefineNetwork.m_coins = res.TotalMoney;
			DefineBuddy.DefineNetwork.m_dateTimeAdCount = System.DateTime.Parse( res.LastUpdateCommercialTime );

			RequestGetServerTime();
		}

		UnlockTouchEvent();
	}

	private void FailedWatch()
	{
		UnlockTouchEvent();
	}

	private void RequestGetServerTime()
	{
		if ( DefineBuddy.DefineNetwork.m_bServerMode )
		{
			// 서버연결 필요
			StartCoroutine( DefineBuddy.DefineNetwork.RequestGetServerTime( ConnectedServerTime, FailedServerTime ) );
		}
		else
		{
			// 서버연결 불필요
			if ( PlayerPrefs.HasKey( "AdViewTime" ) )
			{
				System.DateTime dtAdView = System.DateTime.Parse( PlayerPrefs.GetString( "AdViewTime" ) );
				// Remaining wait = stored time minus now. A past time gives a negative value,
				// which UpdateAdViewCountTime clamps to 0 in one frame.
				System.TimeSpan timeTemp = dtAdView.Subtract( System.DateTime.UtcNow );

				currentMillisecond = (long)timeTemp.TotalMilliseconds;
				countMillisecond = 0;
			}
			else
			{
				// With no stored time, the ad is available at once.
				PlayerPrefs.SetString( "AdViewTime", System.DateTime.UtcNow.ToString() );

				currentMillisecond = 0;
				countMillisecond = 0;
			}
		}
	}

	private void ConnectedServerTime( BuddyRunPacket.Response.CResponeCommon respone )
	{
		// 초단위 카운트
		BuddyRunPacket.Response.CResponseServerTime res = respone as BuddyRunPacket.Response.CResponseServerTime;
		if ( res != null )
		{
			System.DateTime dtServer = System.DateTime.Parse( res.ServerTime );
			// Remaining wait = next ad time minus server time.
			System.TimeSpan timeTemp = DefineBuddy.DefineNetwork.m_dateTimeAdCount.Subtract( dtServer );

			currentMillisecond = (long)timeTemp.TotalMilliseconds;
			countMillisecond = 0;
		}
	}

	private void FailedServerTime()
	{

	}

	private void UpdateAdViewCountTime()
	{
		if ( countMillisecond == -1 )
		{
			return;
		}

		// 0 means an ad may be watched. The FSM events fire only when bWatching changes.
		if ( currentMillisecond == 0 )
		{
			if ( bWatching == false )
			{
				bWatching = true;
				fsmAdReward.SendEvent( "Event_Watch" );
			}
		}
		else
		{
			if ( bWatching == true )
			{
				bWatching = false;
				fsmAdReward.SendEvent( "Event_DontWatch" );
			}

			currentMillisecond -= (long)(Time.deltaTime * 1000.0f);
			if ( currentMillisecond < 0 )
			{
				currentMillisecond = 0;
			}

			if ( fsmShopDialog.gameObject.activeSelf && labelAdTimeCount != null )
			{
				// Example: 125300 ms gives "2 : 5", with seconds not zero-padded.
				int min = (int)currentMillisecond / 60000;
				int temp = (int)currentMillisecond % 60000;
				int sec = temp / 1000;

				DefineBuddy.DefineNetwork.sb.AppendFormat("{0} : {1}", min.ToString(), sec.ToString() );
				labelAdTimeCount.text = DefineBuddy.DefineNetwork.sb.ToString();
				DefineBuddy.DefineNetwork.sb.Remove(0, DefineBuddy.DefineNetwork.sb.Length);
			}
		}
	}

	private void UpdateCheckWatchMainButton()
	{
		// Mirrors bWatching onto the main button, calling SetActive only when the state differs.
		if ( bWatching && goBtMainWatchAd.activeSelf == false )
		{
			goBtMainWatchAd.SetActive( true );
		}

		if ( bWatching == false && goBtMainWatchAd.activeSelf )
		{
			goBtMainWatchAd.SetActive( false );
		}
	}
}
