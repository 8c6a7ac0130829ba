/*
 * Schedules local notifications while the app is in the background and cancels them when it comes
 * back. Awake keeps the first instance across scene loads and destroys any later copy. Pausing or
 * quitting calls PushLocalNotification, which cancels whatever is pending. Unless isDisable is
 * nonzero, it then schedules one notification for the soonest flower, one for the soonest
 * building, and fixed reminders at 1, 2, 3, 7 and 14 days. Resuming clears them again.
 */
using UnityEngine;
using MeldavelMC.Unity;
using System;

public class ApplicatinEventsBridge : MonoBehaviour
{
	public static int isDisable;
	
	public static ApplicatinEventsBridge instance = null;
 
	void Awake()
	{
	    if (instance == null)
	    {
	        instance = this;
	        DontDestroyOnLoad(gameObject);
	    }
	    else
	    {
   	        Destroy(gameObject);
	    }
		// A duplicate still reaches this call, so pending notifications are cleared even as the
		// duplicate is destroyed.
		ClearNotification();
	}
	
	void Start()
	{
		// The saved flag is read once a launch; Option sets isDisable too when it changes it.
		isDisable = PlayerPrefs.GetInt("NortificationDisable");
	}
	
	void OnApplicationPause(bool bEvent)
	{
		if (bEvent)
		{
			PushLocalNotification();
		}
		else
		{
			ClearNotification();
		}
	}
	
	void OnApplicationQuit()
	{
		PushLocalNotification();
	}
	
	void PushSchedule(int id, long sec, string body)
	{
		// A value of 0 means the helper found no pending item, so ids 1 or 2 stay cancelled rather
		// than firing now.
		if (sec == 0)
		{
			return;
		}
		// The fire time is the device clock plus sec, converted to Unix time. The helpers,
		// however, measure sec against server time.
		LocalNotificationPlugin.ScheduleNotification(id, body, "Kitty Kawaii", body, (long)MCSystem.GetUnixTimeFrom(DateTime.Now.AddSeconds(sec)));
	}
	
	void PushLocalNotification()
	{
		// Cancelling first means ids 1 to 7 are never scheduled twice, and turning notifications
		// off leaves none pending.
		LocalNotificationPlugin.CancelNotification();
		if (isDisable != 0)
		{
			return;
		}
		
		PushSchedule(1, FlowerGrowSecondFast(), Localization.instance.Get("NOTIFICATION_000"));
		PushSchedule(2, BuildingSecondFast(), Localization.instance.Get("NOTIFICATION_001"));
		
		PushSchedule(3, 86400, Localization.instance.Get("NOTIFICATION_003"));
		PushSchedule(4, 172800, Localization.instance.Get("NOTIFICATION_003"));
		PushSchedule(5, 259200, Localization.instance.Get("NOTIFICATION_003"));
		PushSchedule(6, 604800, Localization.instance.Get("NOTIFICATION_003"));
		PushSchedule(7, 1209600, Localization.instance.Get("NOTIFICATION_003"));
	}
	
	// たねが生
	private long FlowerGrowSecondFast()
	{
		// Returns the smallest positive number of seconds left among items in GrowFlower state, or
		// 0 if there are none. For example, items with 300 s and 120 s left give 120; an item
		// already past its endTime is skipped.
		MapObjectPutList.Item[] items = MapObjectPutList.ToArray();
		long sec = 0;
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].state != (int)MapObjectPutList.State.GrowFlower)
			{
				continue;
			}
			long s = items[i].endTime - (long)MCSystem.GetUnixTimeServerTime();
			if (s <= 0)
			{
				continue;
			}
			// The first positive value is always taken; after that, a value replaces sec only if
			// it is not larger.
			if (sec == 0)
			{
			}
			else if (sec < s)
			{
				continue;
			}
			sec = s;
		}
		return sec;
	}
	
	// 建築予約
	private long BuildingSecondFast()
	{
		// Same search as FlowerGrowSecondFast, but over items in Building state.
		MapObjectPutList.Item[] items = MapObjectPutList.ToArray();
		long sec = 0;
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i].state != (int)MapObjectPutList.State.Building)
			{
				continue;
			}
			long s = items[i].endTime - (long)MCSystem.GetUnixTimeServerTime();
			if (s <= 0)
			{
				continue;
			}
			if (sec == 0)
			{
			}
			else if (sec < s)
			{
				continue;
			}
			sec = s;
		}
		return sec;
	}
	
	public static void ClearNotification()
	{
		LocalNotificationPlugin.CancelNotification();
	}
}
