using UnityEngine;

/// <summary>
/// One sprite-sheet animation of a character. center is the sprite's pivot and size its extent,
/// both in pixels; BeginTweenColor tweens the tint over the duration in game time.
/// </summary>
public class SpriteSheet : MonoBehaviour
{
	public Vector2 center;
	public Vector2 size;

	private Color color = new Color(1f, 1f, 1f, 1f);
	private Color fromColor;
	private Color toColor;
	private float tweenDuration;
	private float tweenTime;
	private bool isTweening = false;

	public void BeginTweenColor(Color from, Color to, float duration)
	{
		fromColor = from;
		toColor = to;
		tweenDuration = duration;
		tweenTime = 0f;
		color = from;
		isTweening = true;
	}

	void Update()
	{
		if (!isTweening)
		{
			return;
		}
		tweenTime += Time.deltaTime;
		float t = (tweenDuration > 0f) ? Mathf.Clamp01(tweenTime / tweenDuration) : 1f;
		color = new Color(fromColor.r + (toColor.r - fromColor.r) * t,
		                  fromColor.g + (toColor.g - fromColor.g) * t,
		                  fromColor.b + (toColor.b - fromColor.b) * t,
		                  fromColor.a + (toColor.a - fromColor.a) * t);
		isTweening = (t < 1f);
	}
}
