using UnityEngine;
using System.Collections;

public class ScreenShot_Sec1 : MonoBehaviour {
	public UISprite spriteLine;

	private ScreenShotController controller;
	/// <summary>
	/// Set only by cancel. It decides whether OutAnimationFinished goes back to capture or on to
	/// the cancel message.
	/// </summary>
	private bool bCancel;


	public void Init(ScreenShotController ctrler) {
		controller = ctrler;

		bCancel = false;

		ButtonEnabled(true);

		if (SysDevice.CanOpenURL("line://msg/image/") == false) {
			if (spriteLine != null) {
				spriteLine.spriteName = "Icon_Line_Dis";
			}
		}
		
		ActiveAnimation aniParam = GetComponent<ActiveAnimation>() as ActiveAnimation;
		if (aniParam != null) {
			Destroy(aniParam);
		}
		animation.enabled = true;
		animation.Play("ScSho_2In");
		StartCoroutine(WaitIn());
	}
	IEnumerator WaitIn() {
		while (animation.isPlaying) { yield return null; }
		animation.Play("ScSho_2Loop");
	}

	void OnClickCancel() {
		ButtonEnabled(false);

		bCancel = true;
	}

	void OnClickFacebook() {
		ButtonEnabled(false);

		controller.UploadFacebook();
	}
	void OnClickTwitter() {
		ButtonEnabled(false);

		controller.UploadTwitter();
	}
	void OnClickLine() {
		// The availability check is repeated here, so tapping the greyed LINE icon does nothing
		// and leaves the buttons enabled.
		if (SysDevice.CanOpenURL("line://msg/image/")) {
			ButtonEnabled(false);

			controller.UploadLine();
		}
	}

	void OutAnimationFinished() {
		// After cancel, the flow returns to capture. Otherwise it calls controller.Cancel, which
		// shows sec2 with the PHOTO_003 message.
		if (bCancel) {
			controller.ReturnCapSec();
		} else {
			controller.Cancel();
		}
	}

	void ButtonEnabled(bool flag) {
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) { c.enabled = flag; }
	}
}
