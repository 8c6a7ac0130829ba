using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives store plugin callbacks as Unity messages sent by GameObject name, and raises the
/// matching static event. Each handler returns early when nobody is subscribed, so the JSON is not
/// decoded in that case.
/// </summary>
public class IABReceiver : MonoBehaviour
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<IabPurchase> purchaseSucceededEvent;
	public static event Action<IabResult> purchaseFailedEvent;
	public static event Action<IabPurchase[]> queryInventorySucceededEvent;
	public static event Action<IabResult> queryInventoryFailedEvent;
	public static event Action<IabPurchase> consumePurchaseSucceededEvent;
	public static event Action<IabResult> consumePurchaseFailedEvent;
	
	private static GameObject instance;
	
	/// <summary>
	/// Runs on first use of the class, for example when a handler subscribes. It makes sure one
	/// receiver object exists before any callback can arrive.
	/// </summary>
	static IABReceiver()
	{
		if (FindObjectOfType(typeof(IABReceiver)) as IABReceiver == null)
		{
			GameObject iabObject = new GameObject("IABReceiver");
			iabObject.transform.parent = null;
			iabObject.AddComponent<IABReceiver>();
		}
	}
	/// <summary>
	/// Only the first instance survives; later copies destroy themselves so each callback reaches
	/// one object. The object's name is registered with the plugin, and the object is kept across
	/// scene loads so that name stays valid.
	/// </summary>
	void Awake()
	{
		
		if (instance != null)
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this.gameObject;
		IABPlugin.setReceiver(this.gameObject.name);
		DontDestroyOnLoad(this.gameObject);
	}
	public void billingSupported(string enabled)
	{
		if (billingSupportedEvent != null)
		{
			// bool.Parse accepts "true" or "false" in any letter case; any other text throws.
			billingSupportedEvent(bool.Parse(enabled));
		}
	}
 
	public void purchaseSucceeded(string json)
	{
		if (purchaseSucceededEvent != null)
		{
			// Missing keys or undecodable JSON leave empty strings. The event still fires, then
			// with a purchase whose fields are empty.
			Hashtable ht = (Hashtable)MiniJSON.JsonDecode(json);
			string purchaseData = string.Empty;
			string signature = string.Empty;
			if (ht != null)
			{
				if (ht["purchaseData"] != null)
				{
					purchaseData = ht["purchaseData"].ToString();
				}
				if (ht["signature"] != null)
				{
					signature = ht["signature"].ToString();
				}
			}
			purchaseSucceededEvent(new IabPurchase(purchaseData, signature));
		}
	}
 
	public void purchaseFailed(string json)
	{
		if (purchaseFailedEvent != null)
		{
			Hashtable ht = (Hashtable)MiniJSON.JsonDecode(json);
			// This default is kept when the response key is absent or the JSON cannot be decoded.
			int response = (int)IabResult.ResultCode.IABHELPER_ERROR_BASE;
			string message = string.Empty;
			if (ht != null)
			{
				if (ht["response"] != null)
				{
					// The value may be a store response code or a negative helper code, as listed
					// in IabResult.ResultCode.
					response = int.Parse(ht["response"].ToString());
				}
				if (ht["message"] != null)
				{
					message = ht["message"].ToString();
				}
			}
			purchaseFailedEvent(new IabResult(response, message));
		}
	}
	
	public void queryInventorySucceeded(string json)
	{
		if (queryInventorySucceededEvent != null)
		{
			// Expects a JSON array of objects holding purchaseData and signature. An undecodable
			// payload yields an empty array. A null element still adds a purchase with empty
			// fields.
			ArrayList arrayList = (ArrayList)MiniJSON.JsonDecode(json);
			var purchases = new List<IabPurchase>();
			if (arrayList != null)
			{
				foreach (Hashtable ht in arrayList)
				{
					string purchaseData = string.Empty;
					string signature = string.Empty;
					if (ht != null)
					{
						if (ht["purchaseData"] != null)
						{
							purchaseData = ht["purchaseData"].ToString();
						}
						if (ht["signature"] != null)
						{
							signature = ht["signature"].ToString();
						}
					}
					purchases.Add(new IabPurchase(purchaseData, signature));
				}
			}
			queryInventorySucceededEvent(purchases.ToArray());
		}
	}
 
	/// <summary>
	/// Same payload shape and defaults as purchaseFailed.
	/// </summary>
	public void queryInventoryFailed(string json)
	{
		if (queryInventoryFailedEvent != null)
		{
			Hashtable ht = (Hashtable)MiniJSON.JsonDecode(json);
			int response = (int)IabResult.ResultCode.IABHELPER_ERROR_BASE;
			string message = string.Empty;
			if (ht != null)
			{
				if (ht["response"] != null)
				{
					response = int.Parse(ht["response"].ToString());
				}
				if (ht["message"] != null)
				{
					message = ht["message"].ToString();
				}
			}
			queryInventoryFailedEvent(new IabResult(response,message));
		}
	}
	
	/// <summary>
	/// Same payload shape as purchaseSucceeded.
	/// </summary>
	public void consumePurchaseSucceeded(string json)
	{
		if (consumePurchaseSucceededEvent != null)
		{
			Hashtable ht = (Hashtable)MiniJSON.JsonDecode(json);
			string purchaseData = string.Empty;
			string signature = string.Empty;
			if (ht != null)
			{
				if (ht["purchaseData"] != null)
				{
					purchaseData = ht["purchaseData"].ToString();
				}
				if (ht["signature"] != null)
				{
					signature = ht["signature"].ToString();
				}
			}
			consumePurchaseSucceededEvent(new IabPurchase(purchaseData, signature));
		}
	}
 
	/// <summary>
	/// Same payload shape and defaults as purchaseFailed.
	/// </summary>
	public void consumePurchaseFailed(string json)
	{
		if (consumePurchaseFailedEvent != null)
		{
			Hashtable ht = (Hashtable)MiniJSON.JsonDecode(json);
			int response = (int)IabResult.ResultCode.IABHELPER_ERROR_BASE;
			string message = string.Empty;
			if (ht != null)
			{
				if (ht["response"] != null)
				{
					response = int.Parse(ht["response"].ToString());
				}
				if (ht["message"] != null)
				{
					message = ht["message"].ToString();
				}
			}
			consumePurchaseFailedEvent(new IabResult(response, message));
		}
	}
}

/// <summary>
/// A purchase.
/// </summary>
public class IabPurchase
{
	/// <summary>
	/// Gets the original JSON data.
	/// </summary>
	/// <value>The original JSON data.</value>
	public string OriginalJson { get; private set; }
	
	/// <summary>
	/// Gets the signature.
	/// </summary>
	/// <value>The signature.</value>
	public string Signature { get; private set; }
	
	/// <summary>
	/// Gets the package name.
	/// </summary>
	/// <value>The package name.</value>
	public string PackageName { get; private set; }
	
	/// <summary>
	/// Gets the order identifier.
	/// </summary>
	/// <value>The order identifier.</value>
	public string OrderId { get; private set; }
	
	/// <summary>
	/// Gets the product identifier.
	/// </summary>
	/// <value>The product identifier.</value>
	public string ProductId { get; private set; }
	
	/// <summary>
	/// Gets the developer payload.
	/// </summary>
	/// <value>The developer payload.</value>
	public string DeveloperPayload { get; private set; }
	
	/// <summary>
	/// Gets the purchase token.
	/// </summary>
	/// <value>The purchase token.</value>
	public string PurchaseToken { get; private set; }
	
	/// <summary>
	/// Gets the purchase time.
	/// </summary>
	/// <value>The purchase time.</value>
	public long PurchaseTime { get; private set; }
	
	/// <summary>
	/// Represents the different purchase states.
	/// </summary>
	public enum PurchaseStateKind {
		Purchased = 0,
		Canceled = 1,
		Refunded = 2
	}
	
	/// <summary>
	/// Gets the state of the purchase.
	/// </summary>
	/// <value>The state of the purchase.</value>
	public PurchaseStateKind PurchaseState { get; private set; }
	
	/// <summary>
	/// Initializes a new instance of the IabPurchase class.
	/// </summary>
	/// <param name="json">JSON data from store.</param>
	/// <param name="signature">Signature of purchase.</param>
	public IabPurchase(string json, string signature)
	{
		// The raw JSON and signature are kept exactly as received.
		OriginalJson = json;
		Signature = signature;
		// Fields absent from the JSON stay null or zero, so PurchaseState then reads as Purchased
		// (0).
		Hashtable ht = (Hashtable)MiniJSON.JsonDecode(json);
		
		if (ht != null)
		{
			if (ht["packageName"] != null)
			{
				PackageName = ht["packageName"].ToString();
			}
			if (ht["orderId"] != null)
			{
				OrderId = ht["orderId"].ToString();
			}
			if (ht["productId"] != null)
			{
				ProductId = ht["productId"].ToString();
			}
			if (ht["purchaseTime"] != null)
			{
				PurchaseTime = long.Parse(ht["purchaseTime"].ToString());
			}
			if (ht["purchaseState"] != null)
			{
				// The number is cast without a range check, so values outside 0 to 2 become
				// unnamed enum values.
				PurchaseState = (PurchaseStateKind)int.Parse(ht["purchaseState"].ToString());
			}
			if (ht["developerPayload"] != null)
			{
				DeveloperPayload = ht["developerPayload"].ToString();
			}
			if (ht["purchaseToken"] != null)
			{
				PurchaseToken = ht["purchaseToken"].ToString();
			}
			// When both keys are present, "token" wins because it is read last.
			if (ht["token"] != null)
			{
				PurchaseToken = ht["token"].ToString();
			}
		}
	}
	
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="IabPurchase"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="IabPurchase"/>.</returns>
	public override string ToString()
	{
		return "json=" + OriginalJson + " signature=" + Signature;
	}
}

/// <summary>
/// An in-app billing operation result.
/// </summary>
public class IabResult
{
	/// <summary>
	/// Instantiates a new IabResult
	/// </summary>
	/// <param name='response'>A response code, either the Google in app response code or a native billing error code</param>
	/// <param name='message'>A status message</param>
	public IabResult(int response, string message)
	{
		Response = response;
		Message = message;
	}
	
	/// <summary>
	/// A list of the In-App billing result codes.
	/// </summary>
	public enum ResultCode {
		BILLING_RESPONSE_RESULT_OK = 0, // Success
		BILLING_RESPONSE_RESULT_USER_CANCELED = 1, // User pressed back or canceled a dialog
		BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3, // Billing API version is not supported for the type requested.
		BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4, // Requested product is not available for purchase.
		BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5, // Invalid arguments provided to the API.
		BILLING_RESPONSE_RESULT_ERROR = 6, // Fatal error during the API action.
		BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7, // Failure to purchase since item is already owned.
		BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8, // Failure to consume since item is not owned.
	 	IABHELPER_ERROR_BASE = -1000, // Base of the helper error codes.
        IABHELPER_REMOTE_EXCEPTION = -1001, // Remote exception.
        IABHELPER_BAD_RESPONSE = -1002, // Bad response.
        IABHELPER_VERIFICATION_FAILED = -1003, // Verification failed.
        IABHELPER_SEND_INTENT_FAILED = -1004, // Failed to send intent.
        IABHELPER_USER_CANCELLED = -1005, // User cancelled.
        IABHELPER_UNKNOWN_PURCHASE_RESPONSE = -1006, // Purchase response is invalid.
        IABHELPER_MISSING_TOKEN = -1007, // No token.
        IABHELPER_UNKNOWN_ERROR = -1008, // Unknown error.
        IABHELPER_SUBSCRIPTIONS_NOT_AVAILABLE = -1009, // Subscriptions are not available.
        IABHELPER_INVALID_CONSUMPTION = -1010 // Invalid consumption.
	}
 
	/// <summary>
	/// Gets the response (which may be a native billing response)
	/// </summary>
	/// <value>The response.</value>
	public int Response { get; private set; }
 
	/// <summary>
	/// Gets the message.
	/// </summary>
	/// <value>The message.</value>
	public string Message { get; private set; }
 
	/// <summary>
	/// Gets a value indicating whether the in-app billing action succeeded.
	/// </summary>
	/// <value><c>true</c> if is success; otherwise, <c>false</c>.</value>
	public bool IsSuccess
	{
		get {
			// Only code 0 counts as success. User cancel (1) and every negative helper code are
			// failures.
			return Response == (int)ResultCode.BILLING_RESPONSE_RESULT_OK;
		}
	}
 
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="IabResult"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="IabResult"/>.</returns>
 	public override string ToString()
	{
		return "response=" + Response + " message=" + Message;
	}
}
