using UnityEngine;

/// <summary>
/// Static bridge to a native Android notification class; every public call goes through AndroidObj,
/// so none of them touches the native side directly.
/// </summary>
public static class LocalNotificationPlugin
{
	private static AndroidJavaObject _androidObject;
	private static AndroidJavaObject AndroidObj
	{
		get
		{
			// The Java object is created on first use, and Init is called exactly once on it
			// before any other method reaches it.
			if(_androidObject == null)
			{
				_androidObject = new AndroidJavaObject ("jp.co.meldavel.localnotificationplugin.LocalNotificationPlugin");
				_androidObject.Call("Init");
			}
			return _androidObject;
		}
	}
	/// <summary>
	/// Clears the notification.
	/// </summary>
	public static void ClearNotification()
	{
		AndroidObj.Call("ClearNotification");
	}
	/// <summary>
	/// Cancels the notification.
	/// </summary>
	public static void CancelNotification()
	{
		AndroidObj.Call("CancelNotification");
	}
	/// <summary>
	/// Schedules the notification.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="tickerText">Ticker text.</param>
	/// <param name="contentTitle">Content title.</param>
	/// <param name="contentText">Content text.</param>
	/// <param name="fireTime">Fire time.</param>
	public static void ScheduleNotification(int id, string tickerText, string contentTitle, string contentText, long fireTime)
	{
		// id ティッカー タイトル テキスト 時間
		AndroidObj.Call("ScheduleNotification", id, tickerText, contentTitle, contentText, fireTime);
	}
	/// <summary>
	/// Clears the badge.
	/// </summary>
	public static void ClearBadge()
	{
	}
}
