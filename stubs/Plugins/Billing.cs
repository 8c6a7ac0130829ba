// Stand-in for the in-app billing plugin's Java side (behind IABPlugin/IABReceiver): a store where nothing gets paid.
// It answers the receiver that setReceiver named, by a message on the next frame as the plugin would: init -> billingSupported
// "true"; queryInventory -> queryInventorySucceeded "[]" (nothing owned); purchaseProduct -> purchaseFailed, cancelled by the
// buyer (-1005). consumeProduct is only recorded: nothing is bought here. Only a test's own message to the receiver delivers a purchase.
using System.Collections;
using UnityEngine;

internal static class InAppBilling
{
	internal const string JavaClass = "jp.co.nowpro.inappbillingplugin.InAppBillingPlugin";
	static string receiver;

	internal static void Call(string method, object[] args)
	{
		if (method == "setReceiver") receiver = (string)args[0];
		else if (method == "init") Answer("billingSupported", "true");
		else if (method == "queryInventory") Answer("queryInventorySucceeded", "[]");
		else if (method == "purchaseProduct") Answer("purchaseFailed", "{\"response\":-1005,\"message\":\"cancelled by the buyer\"}");
	}

	static void Answer(string message, string json)
	{
		GameObject go = receiver == null ? null : GameObject.Find(receiver);
		if (go != null) ((MonoBehaviour)go.GetComponent(typeof(MonoBehaviour))).StartCoroutine(Deliver(go, message, json));
	}

	static IEnumerator Deliver(GameObject go, string message, string json)
	{
		yield return null;
		go.SendMessage(message, json);
	}
}
