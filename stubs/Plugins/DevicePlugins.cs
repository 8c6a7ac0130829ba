// Stand-ins for the device plugins: key chain (a small file store), GCM push (no registration id), photo album,
// network reachability (always reachable), and the ad SDKs GREE Ads Reward and AppDriver (calls recorded only).
using System;
using System.IO;

// Values live in "<path given to Init>/items.txt", UTF-8, one item a line: Uri.EscapeDataString(key) TAB
// Uri.EscapeDataString(value), stored plainly. The DES / preference key strings are kept as opaque inputs.
public static class KeyChainBinding
{
	static string folder;

	public static void Init(string path, string desKey, string preferenceKey)
	{
		PluginCalls.Record("KeyChainBinding.Init", path);
		folder = path;
	}

	// null when the item (or the store) is missing.
	public static string GetItem(string key)
	{
		if (folder == null) return null;
		var file = Path.Combine(folder, "items.txt");
		if (!File.Exists(file)) return null;
		foreach (var line in File.ReadAllLines(file))
		{
			int tab = line.IndexOf('\t');
			if (tab > 0 && Uri.UnescapeDataString(line.Substring(0, tab)) == key)
				return Uri.UnescapeDataString(line.Substring(tab + 1));
		}
		return null;
	}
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
