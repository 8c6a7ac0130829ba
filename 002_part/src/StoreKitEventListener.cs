/*
 * Relays in-app billing plugin callbacks to the game. Start subscribes to the billing-supported
 * event and starts the plugin. The other six purchase events are subscribed only while the
 * component is enabled and the app is in the foreground. A fresh purchase goes to the server
 * through SendReceiptToServer, which stores the server's ticket count in getTicketNum and then
 * consumes the product. The consume callback then credits that count and refreshes the Market
 * screen. Purchases returned by an inventory query are instead verified and credited one by one in
 * StartInventoryToConsume, with the consume callbacks detached during the loop.
 */
using UnityEngine;
using System.Collections;

using Talrora;
using Talrora.Net;

/// <summary>
///
/// storekitからのコールバックを受け取りアプリケーション側に中継する
///
/// </summary>
public class StoreKitEventListener : MonoBehaviour
{
	/// <summary>
	/// 購入する事が出来るかどうか.
	/// </summary>
	public static bool IsCanPayment { get; private set; }
	/// <summary>
	/// イベント登録済みフラグ.
	/// </summary>
	private bool bRegistEvent = false;

    /// <summary>
    /// 追加するチケット数.
    /// </summary>
    private int getTicketNum = 0;

	/// <summary>
	/// 課金フラグ.
	/// </summary>
	public static bool IsInventoryProccessing = false;

    /// <summary>
    /// 購入開始前処理.
    /// </summary>
    private void WillConnectCommonProc()
    {
		// Blocks touch input and shows the loading indicator. DidConnectCommonProc undoes both, so
		// every path that starts here must reach it.
		UICamera.allowInput = false;
        SystematicLoading.Create();
    }

    /// <summary>
    /// 購入完了時処理.
    /// </summary>
    private void DidConnectCommonProc()
    {
		UICamera.allowInput = true;
        SystematicLoading.Destroy();
        // Also clears GameMainManager.bDisableFixTime. It runs on the success and failure paths of
        // a purchase.
        GameMainManager.bDisableFixTime = false;
    }

	private void Start()
	{
		// Subscribed here and never in RegistEvent, so it stays attached across pause and disable.
		// IsCanPayment stays false until the plugin reports.
		IABReceiver.billingSupportedEvent += billingSupportedEvent;
		//Service Listenerの開始
		IABPlugin.init();
	}
	
	//バックグラウンドへ移行時はListenerを解除する
	//バックグラウンドから復帰時にListenerを登録する
	private void OnApplicationPause(bool pause)
	{
		if (pause) {
			UnregistEvent();
		}	else {
			RegistEvent();
		}
	}
	
	//アプリケーション終了時にListenerを外します
	private void OnApplicationQuit()
	{
		IABPlugin.unbindService();
	}

	//OnEnable時にListenerを登録する
	private void OnEnable()
	{
		RegistEvent();	
	}
	
	//OnDisable時にListenerを解除する
	private void OnDisable()
	{
		UnregistEvent();
	}
	
	//Listenerを登録する
	private void RegistEvent()
	{
		// The flag makes the paired calls from OnEnable and resume safe to repeat; subscribing
		// twice would run each handler twice per event.
		if (bRegistEvent)
		{
			return;
		}
		bRegistEvent = true;
		
		IABReceiver.queryInventorySucceededEvent += queryInventorySucceededEvent;
		IABReceiver.queryInventoryFailedEvent += queryInventoryFailedEvent;
		IABReceiver.purchaseSucceededEvent += purchaseSucceededEvent;
		IABReceiver.purchaseFailedEvent += purchaseFailedEvent;
		IABReceiver.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		IABReceiver.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	//Listenerを解除する
	private void UnregistEvent()
	{
		if (!bRegistEvent)
		{
			return;
		}
		bRegistEvent = false;

		IABReceiver.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		IABReceiver.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		IABReceiver.purchaseSucceededEvent -= purchaseSucceededEvent;
		IABReceiver.purchaseFailedEvent -= purchaseFailedEvent;
		IABReceiver.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		IABReceiver.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	//----------------------------------------------------
	// Callback Events
	//----------------------------------------------------

	private void billingSupportedEvent(bool flag)
	{
		// Same effect as copying flag into IsCanPayment.
		if (flag)
		{
			IsCanPayment = true;
		} 
		else
		{
			IsCanPayment = false;
		}
	}

	private void queryInventorySucceededEvent(IabPurchase[] purchases)
	{
		// Stays true for the whole coroutine and is cleared when it ends, including when the array
		// is empty.
		IsInventoryProccessing = true;
		StartCoroutine(StartInventoryToConsume(purchases));
	}

	private IEnumerator StartInventoryToConsume(IabPurchase[] purchases)
	{
		if (purchases.Length > 0)
		{
			//処理の最初のみ入る
			WillConnectCommonProc();
			// Detached directly rather than through UnregistEvent, so bRegistEvent stays true
			// while these two are off.
			IABReceiver.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			IABReceiver.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

			for (int i = 0; i < purchases.Length; i++)
			{
				if (purchases[i].PurchaseState == IabPurchase.PurchaseStateKind.Purchased)
				{
					// Each purchase waits for its own server reply, polled once per frame, before
					// the next one starts.
					var r = ReqPaymentEnd(purchases[i].ProductId, purchases[i].OriginalJson,
						purchases[i].Signature, purchases[i].DeveloperPayload);
					while (r.IsConnecting)
					{
						yield return null;
					}
					// On success, the server's add_ticket is credited at once and the product
					// consumed. ERROR_ANDROID_TICKET_END consumes without crediting, and any other
					// error leaves the purchase unconsumed.
					if (!r.IsError)
					{
						var res = r.Response.Result[ServerClassCode.roc_ticket_info] as roc_ticket_info;
						int add = res.add_ticket;
						GameDataManager.AddTicket(add);
						IABPlugin.consumeProduct(purchases[i].ProductId);
					}
					else if (r.Response.ResultCode == ServerResultCode.ERROR_ANDROID_TICKET_END)
					{
						IABPlugin.consumeProduct(purchases[i].ProductId);
					}
				}
				else
				{
					// Purchases not in the Purchased state are consumed without contacting the
					// server.
					IABPlugin.consumeProduct(purchases[i].ProductId);
				}
			}


			IABReceiver.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			IABReceiver.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
			DidConnectCommonProc();
		}
        IsInventoryProccessing = false;
    }
	
	private void queryInventoryFailedEvent(IabResult result)
	{
        // Only clears the flag; the UI is not touched.
        IsInventoryProccessing = false;
    }

	private void purchaseSucceededEvent(IabPurchase purchase)
	{
		//消費させる前にサーバーに送信する処理
		StartCoroutine(SendReceiptToServer(purchase));
     
	}

    /// <summary>
    /// 暗号化された情報をサーバに送信する.
    /// </summary>
    /// <param name="purchase">Purchase.</param>
    private IEnumerator SendReceiptToServer(IabPurchase purchase)
    {
		string signedData = purchase.OriginalJson;
		string signature = purchase.Signature;

		// A missing product id restores the UI and stops without consuming.
		if (string.IsNullOrEmpty(purchase.ProductId))
		{
            //データが不正
            DidConnectCommonProc();
			yield break;
		}

		if (purchase.PurchaseState == IabPurchase.PurchaseStateKind.Purchased)
		{
			var r = ReqPaymentEnd(purchase.ProductId, signedData, signature, purchase.DeveloperPayload);
			while (r.IsConnecting)
			{
				yield return null;
			}

			// On error the product is not consumed, so no consume callback follows.
			if (r.IsError)
			{
				DidConnectCommonProc();
				yield break;
			}
			else
			{
				var res = r.Response.Result[ServerClassCode.roc_ticket_info] as roc_ticket_info;
				// Kept for consumePurchaseSucceededEvent, which credits the count once the plugin
				// confirms the consume; the tickets are not added here.
				getTicketNum = res.add_ticket;
			}
		}
		// Non-Purchased states also reach this line, with getTicketNum left as it was.
		IABPlugin.consumeProduct(purchase.ProductId);
		yield return null;
	}

	/// <summary>
	/// Starts the request without a callback and returns it, so the coroutines can poll
	/// IsConnecting and then read IsError and Response. DeveloperPayload is sent as
	/// talrora_receipt_id.
	/// </summary>
	private ReqAndroidPaymentEnd ReqPaymentEnd(string productId, string signedData, string signature, string receiptId)
	{
		var res = TalroraNetCommand.REQ_ANDROID_PAYMENT_END.ToRequest() as ReqAndroidPaymentEnd;
		res.productId = productId;
		res.signed_data = signedData;
		res.signature = signature;
		res.talrora_receipt_id = receiptId;
		res.Connect();
		return res;
	}

	private void purchaseFailedEvent(IabResult result)
	{
		DidConnectCommonProc();
		// Any response other than -1005 shows MARKET_008 with the code in parentheses; -1005 only
		// restores the UI.
		if (result.Response != -1005)
		{
            PopUpWindowFactory.CreateOk(Localization.instance.Get("MARKET_008") + "(" + result.Response + ")", null);
        }
    }

	private void consumePurchaseSucceededEvent(IabPurchase purchase)
	{
		// With no Market screen, it returns before DidConnectCommonProc and before crediting
		// getTicketNum.
		if (Market.instance == null)
		{
			return; //Market以外で消費が行われた場合は処理返す
		}
        DidConnectCommonProc();
        GameDataManager.AddTicket(getTicketNum);
        Market.instance.UpdateTicketLabel();
		Market.instance.UpdatePurchaseState();
        PopUpWindowFactory.CreateOkLocalize("MARKET_010", null);
	}
	
	private void consumePurchaseFailedEvent(IabResult result)
	{
		// Same Market check as the success handler; on failure no tickets are added.
		if (Market.instance == null)
		{
			return; //Market以外で消費が行われた場合は処理返す
		}
        DidConnectCommonProc();
        PopUpWindowFactory.CreateOk(Localization.instance.Get("MARKET_008") + "(" + result.Response + ")", null);
    }
}
