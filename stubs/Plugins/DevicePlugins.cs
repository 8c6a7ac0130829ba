// Stand-ins for the device plugins: key chain (holds no item), GCM push (no registration id), photo album,
// network reachability (always reachable), and the ad SDKs GREE Ads Reward and AppDriver (calls recorded only).

public static class KeyChainBinding
{
	public static void Init(string path, string desKey, string preferenceKey)
	{
		PluginCalls.Record("KeyChainBinding.Init", path);
	}

	// The code never stores an item, so the key chain holds none.
	public static string GetItem(string key) => null;
}

public static class GCMManager
{
	public static void Register(string senderId) { PluginCalls.Record("GCMManager.Register"); }

	// No push service here: never registered.
	public static string RegistrationId { get { return null; } }
}

public static class PhotoAlbumPlugin
{
	public static void SaveFromPath(string path) { PluginCalls.Record("PhotoAlbumPlugin.SaveFromPath", path); }
}

public static class Reachability
{
	public static bool IsReachable() { return true; }
}

public static class GreeAdsReward
{
	public static void setAppInfo(string siteId, string siteKey, bool useSandbox) { PluginCalls.Record("GreeAdsReward.setAppInfo", siteId, useSandbox); }
	public static void sendAction(string campaignId, string advertisement, string urlScheme) { PluginCalls.Record("GreeAdsReward.sendAction", campaignId, advertisement, urlScheme); }
}

public static class AppDriverManager
{
	public static void StartAppDriver(int siteId, string siteKey) { PluginCalls.Record("AppDriverManager.StartAppDriver", siteId); }
	public static void OpenWebWindow(int mediaId, string userId) { PluginCalls.Record("AppDriverManager.OpenWebWindow", mediaId, userId); }
}
