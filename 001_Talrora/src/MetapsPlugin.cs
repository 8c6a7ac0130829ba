/*
 * Wraps static calls into an Android Java plugin class through Unity's AndroidJavaClass, creating
 * the class handle lazily on first use. Initialize stores the boolean the Java side returns, and
 * the other three calls quietly do nothing until that result is true, so Initialize has to run
 * first.
 */
using UnityEngine;

// メタップスの本Pluginを呼び出す。

public static class MetapsPlugin
{
	private static bool bInitialized = false;
	static AndroidJavaClass _jc = null;
	static AndroidJavaClass Plugin
	{
	    get
		{
			if (_jc == null)
			{
				_jc = new AndroidJavaClass ("jp.co.meldavel.metapsplugin.MetapsPlugin");
			}
			return _jc;
		}
	}

	public static void Initialize( string userId, string appId, string secretKey, bool bTest ) {
		// A false return overwrites any earlier success, so calling this again can switch the
		// later calls back off.
		bInitialized = Plugin.CallStatic<bool>( "Initialize", userId, appId, secretKey, bTest );
	}

	public static void RunInstallReport() {
		if (!bInitialized) {
			return;
		}
		Plugin.CallStatic( "RunInstallReport" );
	}
	
	public static void LaunchOfferWall( string endUserId, string scenario ) {
		if (!bInitialized) {
			return;
		}
		Plugin.CallStatic( "LaunchOfferWall", endUserId, scenario );
	}
	
	public static void ShowFeaturedDialog( string endUserId, string scenario ) {
		if (!bInitialized) {
			return;
		}
		Plugin.CallStatic( "ShowFeaturedDialog", endUserId, scenario );
	}
}
