using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the capture section. Its back and capture icons are wired in Start to send OnClickBack and
/// OnClickCapture to this object. Init, called by the controller each time the section opens,
/// re-enables the buttons and plays the in animation, followed by the looping one.
/// </summary>
public class ScreenShot_Sec0 : MonoBehaviour {
	public GameObject iconBackGo;
	public GameObject iconScShoGo;

	private ScreenShotController controller;


	void Start () {
		UIButtonMessage button;

		button = iconBackGo.GetComponent<UIButtonMessage>();
		if (button == null) { button = iconBackGo.AddComponent<UIButtonMessage>(); }
		button.target = gameObject;
		// UIButtonMessage calls this method by name on the target object, so renaming the handler
		// breaks the button.
		button.functionName = "OnClickBack";

		button = iconScShoGo.GetComponent<UIButtonMessage>();
		if (button == null) { button = iconScShoGo.AddComponent<UIButtonMessage>(); }
		button.target = gameObject;
		button.functionName = "OnClickCapture";
	}

	public void Init(ScreenShotController ctrler) {
		controller = ctrler;

		ButtonEnabled(true);

		// Removes any ActiveAnimation component on the object before the in animation is played
		// directly.
		ActiveAnimation aniParam = GetComponent<ActiveAnimation>() as ActiveAnimation;
		if (aniParam != null) {
			Destroy(aniParam);
		}
		animation.enabled = true;
		animation.Play("ScSho_1In");
		StartCoroutine(WaitIn());
	}
	IEnumerator WaitIn() {
		while (animation.isPlaying) { yield return null; }
		animation.Play("ScSho_1Loop");
	}

	void OnClickBack() {
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);

		// Back only plays a sound and locks the buttons. Leaving the screen happens when
		// OutAnimationFinished runs and calls controller.Finish.
		ButtonEnabled(false);
	}
	void OnClickCapture() {
		// Buttons are locked before capture so a second tap can't start another capture coroutine.
		ButtonEnabled(false);

		controller.Capture();
	}

	void OutAnimationFinished() {
		controller.Finish();
	}

	void ButtonEnabled(bool flag) {
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) { c.enabled = flag; }
	}
}
