using System;
using UnityEngine;

/// <summary>
/// Full-screen fade kept across scene loads. Out covers the screen with color, In uncovers it;
/// each runs from the current cover over the duration in game time, then calls the callback.
/// Starting a fade replaces the running one; its callback is then called, before the new one's,
/// when the new fade ends.
/// </summary>
public class Fade : MonoBehaviour
{
	public static Fade SharedInstance = null;

	// Overlay colour; its own alpha is not the fade amount.
	public Color color = Color.black;

	// 0 = clear, 1 = covered. The game starts covered, so the first scene fades in.
	private float alpha = 1f;
	private float startAlpha;
	private float endAlpha;
	private float duration;
	private float time;
	private bool isFading = false;
	private Action didFinish;

	void Awake()
	{
		SharedInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void In(float duration, Action didFinish = null)
	{
		Begin(0f, duration, didFinish);
	}

	public void Out(float duration, Action didFinish)
	{
		Begin(1f, duration, didFinish);
	}

	private void Begin(float to, float duration, Action didFinish)
	{
		this.startAlpha = alpha;
		this.endAlpha = to;
		this.duration = duration;
		this.time = 0f;
		this.didFinish += didFinish;
		this.isFading = true;
	}

	void Update()
	{
		if (!isFading)
		{
			return;
		}
		time += Time.deltaTime;
		// A zero duration ends on the next frame.
		float t = (duration > 0f) ? Mathf.Clamp01(time / duration) : 1f;
		alpha = startAlpha + (endAlpha - startAlpha) * t;
		if (t < 1f)
		{
			return;
		}
		isFading = false;
		Action callback = didFinish;
		didFinish = null;
		if (callback != null)
		{
			callback();
		}
	}
}
