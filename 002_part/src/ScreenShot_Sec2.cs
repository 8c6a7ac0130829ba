using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the result message of the screenshot flow. Init takes the localization key and error flag
/// from the controller, types out the localized text, and plays the in and loop animations. The
/// cancel icon is wired in Start. When OutAnimationFinished runs, the section goes back to upload
/// after an error and otherwise finishes.
/// </summary>
public class ScreenShot_Sec2 : MonoBehaviour {
	public GameObject iconCancelGo;
	public TypewriterEffectSys labelScSho;

	private ScreenShotController controller;
	/// <summary>
	/// Copy of the controller's flag at the time Init ran, so later controller changes don't affect
	/// this section's exit path.
	/// </summary>
	private bool bUploadError;


	void Start () {
		UIButtonMessage button;

		button = iconCancelGo.GetComponent<UIButtonMessage>();
		if (button == null) { button = iconCancelGo.AddComponent<UIButtonMessage>(); }
		button.target = gameObject;
		button.functionName = "OnClickCancel";
	}

	public void Init(ScreenShotController ctrler, string localizeKey, bool _bUploadError) {
		controller = ctrler;
		bUploadError = _bUploadError;

		string str = Localization.instance.Get(localizeKey);
		// Text goes through the typewriter effect component rather than being set straight on a
		// label.
		labelScSho.SetText(str);

		ButtonEnabled(true);

		ActiveAnimation aniParam = GetComponent<ActiveAnimation>() as ActiveAnimation;
		if (aniParam != null) {
			Destroy(aniParam);
		}
		animation.enabled = true;
		animation.Play("ScSho_3In");
		StartCoroutine(WaitIn());
	}
	IEnumerator WaitIn() {
		while (animation.isPlaying) { yield return null; }
		animation.Play("ScSho_3Loop");
	}

	void OnClickCancel() {
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);

		// Only plays a sound and locks input; the exit itself happens in OutAnimationFinished.
		ButtonEnabled(false);
	}

	void OutAnimationFinished() {
		if (bUploadError) {
			controller.ReturnUploadSec();
		} else {
			controller.Finish();
		}
	}

	void ButtonEnabled(bool flag) {
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) { c.enabled = flag; }
	}
}
