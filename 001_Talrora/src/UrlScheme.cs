/*
 * Reads the URI that launched the Android activity and pulls parameters from its query string. Get
 * returns the intent's data as text only when the action is VIEW, and an empty string otherwise.
 * GetParam builds on Get, and Remove clears the action so that later Get calls return empty.
 */
using UnityEngine;
using System;

public static class UrlScheme
{
	public static string Get(string scheme)
	{
		string uri = string.Empty;
		using (AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
				AndroidJavaObject intent = activity.Call<AndroidJavaObject> ("getIntent"); 
				if (intent != null) { 
					string action = intent.Call<string> ("getAction"); 
					if (action == "android.intent.action.VIEW") { 
						uri = intent.Call<AndroidJavaObject> ("getData").Call<string> ("toString"); 
					} 
				}
			}
		}
		return uri;
	}

	public static string GetParam(string scheme, string key)
	{
		string url = Get(scheme);
		if(string.IsNullOrEmpty(url))
		{
			return string.Empty;
		}
		Uri uri = null;
		if(!Uri.TryCreate(url, UriKind.Absolute, out uri))
		{
			return string.Empty;
		}
		if(string.IsNullOrEmpty(uri.Query))
		{
			return string.Empty;
		}
		if(uri.Query[0] != '?')
		{
			return string.Empty;
		}
		// For "?a=1&b=2" the split gives "", "a=1" and "b=2"; the empty piece is skipped, as is a
		// piece like "c=x=y" with three parts. The first matching key wins, and its value is
		// trimmed.
		string[] st = uri.Query.Split(new char[]{'?', '&'});
		foreach(string obj in st)
		{
			string[] prm = obj.Split(new char[]{'='});
			if(prm.Length != 2)
				continue;
			if(prm[0] != key)
				continue;
			return prm[1].Trim();
		}
		return string.Empty;
	}

	public static void Remove(string scheme)
	{
		using (AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
				// Clearing the VIEW action makes Get answer the empty string from now on.
				AndroidJavaObject intent = activity.Call<AndroidJavaObject> ("getIntent"); 
				if (intent != null) { 
					intent.Call<AndroidJavaObject> ("setAction", ""); 
				}
			}
		}
	}
}
