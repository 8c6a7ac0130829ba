// Stand-ins for the SNS plugins (Twitter, Game Center, LINE, mail composer): no account or app here, so sign-in ends
// "cancelled / not logged in", requests fail, friend lists are empty and mail dialogs end without sending.
using System;
using System.Collections;

public class Twitter
{
	public enum LoginStatus { None, Start, Login, Error, Cancel, Logout }

	LoginStatus loginWork = LoginStatus.None;
	bool bError;
	public string responseJsonData = null;

	// No account unless a test's own call signs in: it sets this to answer the REST calls (url, parameters -> JSON,
	// null = failed) as the service would for that account; signIn then ends logged in.
	public static Func<string, Hashtable, string> Account;

	public void init(string consumerKey, string consumerSecret, string callbackUrl, string keychainName)
	{
		PluginCalls.Record("Twitter.init", callbackUrl, keychainName);
	}

	public void signIn()
	{
		PluginCalls.Record("Twitter.signIn");
		loginWork = Account != null ? LoginStatus.Login : LoginStatus.Cancel;
	}

	public void signOut()
	{
		PluginCalls.Record("Twitter.signOut");
		loginWork = LoginStatus.Logout;
	}

	public LoginStatus getLoginWork()
	{
		return loginWork;
	}

	public bool IsLogin()
	{
		return Account != null && loginWork == LoginStatus.Login;
	}

	// Not logged in (or no answer): the request ends at once as an error with no response.
	public IEnumerator SendHttpRequest(string url, Hashtable parameters, int requestType, bool withImage)
	{
		PluginCalls.Record("Twitter.SendHttpRequest", url, requestType);
		responseJsonData = IsLogin() ? Account(url, parameters) : null;
		bError = responseJsonData == null;
		yield break;
	}

	public bool isError()
	{
		return bError;
	}
}

public static class GameCenter
{
	public static void RequestFriendInfo() { PluginCalls.Record("GameCenter.RequestFriendInfo"); }
	public static bool IsRequestFriendInfo() { return false; }
	public static string[] GetFriendPlayerIds() { return new string[0]; }
	public static string GetFriendPlayerNameById(string playerId) { return string.Empty; }
	public static void RequestFriend(string recipients, string message) { PluginCalls.Record("GameCenter.RequestFriend", recipients, message); }
	public static bool IsRequestFriend() { return false; }
}

public static class Line
{
	public static void SendText(string text) { PluginCalls.Record("Line.SendText", text); }
	public static void SendImage(string path) { PluginCalls.Record("Line.SendImage", path); }
}

// The dialog "finishes" at once without being completed (= cancelled).
public static class MailClient
{
	public static void showPopUpMailDialog(string address, string message, string subject, string imagePath)
	{
		PluginCalls.Record("MailClient.showPopUpMailDialog", address, subject, message, imagePath);
	}

	public static bool isMailDialogFinished() { return true; }
	public static bool isMailDialogCompleted() { return false; }
}
