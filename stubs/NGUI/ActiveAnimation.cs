// Stand-in for the NGUI UI library's ActiveAnimation: plays a clip and reports to eventReceiver.callWhenFinished once the animation stops.
using UnityEngine;

public class ActiveAnimation : MonoBehaviour
{
	public GameObject eventReceiver;
	public string callWhenFinished;

	Animation mAnim;

	// The direction (the project's own AnimationOrTween.Direction, out of this assembly's reach) is not modelled: the clip is simply played.
	public static ActiveAnimation Play(Animation anim, string clipName, System.Enum playDirection)
	{
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		aa.mAnim = anim;
		aa.enabled = true;
		if (string.IsNullOrEmpty(clipName)) anim.Play(); else anim.Play(clipName);
		return aa;
	}

	void Update()
	{
		if (mAnim != null && mAnim.isPlaying) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}
}
