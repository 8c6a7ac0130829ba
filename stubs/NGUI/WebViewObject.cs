// Stand-in for the unity-webview plugin's WebViewObject: no browser and no network; it records the callback and the page it was asked for, and never calls back.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public Action<string> Callback { get; private set; }
	public string Url { get; private set; }

	public void Init(string errorMessage, string userAgent, Action<string> cb)
	{
		Callback = cb;
	}

	public void LoadURL(string url)
	{
		Url = url;
		if (EngineHost.Trace != null) EngineHost.Trace("web view (not available): " + url);
	}

	public void SetVisibility(bool v) { }

	public void SetVisibilityButton(bool v) { }

	public void SetMargins(int left, int top, int right, int bottom) { }

	public void EvaluateJS(string js) { }
}
