/*
 * Static bridge to a Java in-app billing plugin: the static constructor fetches its singleton
 * instance once, on first use of the class, and each method forwards one call to it by method
 * name. IABReceiver passes its GameObject name to setReceiver.
 */
using UnityEngine;

public class IABPlugin
{
	private static AndroidJavaObject _plugin;
	
	static IABPlugin()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("jp.co.nowpro.inappbillingplugin.InAppBillingPlugin"))
		{
			_plugin = jc.CallStatic<AndroidJavaObject>("getInstance");
		}
	}
 
 	public static void init()
	{
		_plugin.Call("init");
    }
	
	public static void unbindService()
	{
		_plugin.Call("unbindService");
	}
	
	public static void enableLogging(bool flag)
	{
		_plugin.Call("enableLogging", flag);
	}
	
	public static void queryInventory(string[] skus)
	{
		// The cast passes the array as one argument; without it the string[] would be expanded
		// into the params argument list.
		_plugin.Call("queryInventory", (object)skus);
	}
	
	public static void purchaseProduct(string sku)
	{
		// An empty developer payload is sent when the caller gives none.
		purchaseProduct(sku, string.Empty);
	}
	
	public static void purchaseProduct(string sku, string developerPayload)
	{
		_plugin.Call("purchaseProduct", sku, developerPayload);
	}
	
	public static void consumeProduct(string sku)
	{
		_plugin.Call("consumeProduct", sku);
	}
	
	public static void setReceiver(string receiver)
	{
		// Unlike the other methods, this invokes a static Java method rather than an instance
		// method.
		_plugin.CallStatic("setReceiver", receiver);
	}
}
