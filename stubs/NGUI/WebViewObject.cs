// Stand-in for the unity-webview plugin's WebViewObject: no browser and no network; it records what it was asked and never calls back.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public Action<string> Callback { get; private set; }
	public string Url { get; private set; }
	public bool Visible { get; private set; }
	public bool ButtonVisible { get; private set; }
	public int[] Margins { get; private set; } = new int[4];
	public string LastJS { get; private set; }

	public void Init(string errorMessage, string userAgent, Action<string> cb)
	{
		Callback = cb;
	}

	public void LoadURL(string url)
	{
		Url = url;
		if (EngineHost.Trace != null) EngineHost.Trace("web view (not available): " + url);
	}

	public void SetVisibility(bool v) { Visible = v; }

	public void SetVisibilityButton(bool v) { ButtonVisible = v; }

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Margins = new int[] { left, top, right, bottom };
	}

	public void EvaluateJS(string js) { LastJS = js; }
}
