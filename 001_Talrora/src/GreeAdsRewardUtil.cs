/*
 * Returns the Android activity Unity is running, read from UnityPlayer's static currentActivity
 * field.
 */
using UnityEngine;


public class GreeAdsRewardUtil {
	
	public static AndroidJavaObject getCurrentActivity() {
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject	jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		return jo;
	}
}
