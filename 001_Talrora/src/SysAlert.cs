/*
 * Shows a two-button native Android alert and passes the pressed button's index to a C# callback.
 * Init must run before Show2Button, since it creates the Java object. The Java object gets this
 * GameObject's name and the method AlertCallback, which turns the string index into an int.
 */
using UnityEngine;
using System;

public class SysAlert : MonoBehaviour {
	private AndroidJavaObject sysAlert;
	private Action<int> callbackFunc;

	public void Init(Action<int> callback)
	{
		callbackFunc = callback;
		if(sysAlert == null)
		{
			sysAlert = new AndroidJavaObject("jp.co.meldavel.sysalert.SysAlert");
			sysAlert.Call("Init", name, "AlertCallback");
		}
	}

	void OnDestroy()
	{
		if(sysAlert != null)
		{
			sysAlert.Call("Destroy");
			sysAlert = null;
		}
	}

	public void Show2Button(string message, string button1, string button2)
	{
		sysAlert.Call("Show2Button", message, button1, button2);
	}

	void AlertCallback(string buttonIndex)
	{
		if(callbackFunc != null)
			callbackFunc(Convert.ToInt32(buttonIndex));
	}
}
