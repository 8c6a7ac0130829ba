using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the screenshot flow across three child sections that are shown one at a time. sec0 is the
/// capture screen, sec1 the choice of where to share, and sec2 a result message. Capture takes the
/// shot with white fades and a camera sound, saves it to the photo album, and then opens sec1. The
/// upload methods open a posting dialog or popup for ss.png. Their callbacks set localizeKey and
/// bUploadError before sec2 is shown, and sec2 uses bUploadError to choose between going back to
/// sec1 and Finish.
/// </summary>
public class ScreenShotController : MonoBehaviour {
	public GameObject sec0;
	public GameObject sec1;
	public GameObject sec2;
	public AudioClip seCamera;
	public GameObject snsPostConfilmPrefab;

	/// <summary>
	/// Localization key of the message sec2 shows: PHOTO_001 for success, PHOTO_002 for upload
	/// error, PHOTO_003 for cancel.
	/// </summary>
	private string localizeKey;
	private bool bUploadError;


	void Start () {
		bUploadError = false;
		InitSec0();
	}

	void InitSec0() {
		sec0.SetActiveRecursively(true);
		sec1.SetActiveRecursively(false);
		sec2.SetActiveRecursively(false);
		ScreenShot_Sec0 script = sec0.GetComponent<ScreenShot_Sec0>();
		script.Init(this);
	}
	void InitSec1() {
		sec0.SetActiveRecursively(false);
		sec1.SetActiveRecursively(true);
		sec2.SetActiveRecursively(false);
		ScreenShot_Sec1 script = sec1.GetComponent<ScreenShot_Sec1>();
		script.Init(this);
	}
	void InitSec2() {
		sec0.SetActiveRecursively(false);
		sec1.SetActiveRecursively(false);
		sec2.SetActiveRecursively(true);
		ScreenShot_Sec2 script = sec2.GetComponent<ScreenShot_Sec2>();
		// Passes the values stored by the upload callbacks or Cancel, so those must be set before
		// this runs.
		script.Init(this, localizeKey, bUploadError);
	}

	public void Capture() {
		// Hides the capture UI first so it isn't in the screenshot.
		sec0.SetActiveRecursively(false);

		StartCoroutine(Cap());
	}
	IEnumerator Cap() {
		yield return new WaitForSeconds(0.01f);

		// The file is later read back from persistentDataPath/ss.png for saving and posting.
		Application.CaptureScreenshot("ss.png");

		yield return new WaitForSeconds(0.01f);

		Fade.SharedInstance.color = Color.white;
		bool bFadeFinished = false;
		// Fades to white in zero time and waits for the callback, then fades back in over 1 s with
		// the shutter sound, which gives a flash effect.
		Fade.SharedInstance.Out(0f, () => { bFadeFinished = true; });
		while (!bFadeFinished) { yield return null; }

		NGUITools.PlaySound(seCamera, 1f, 1f);

		bFadeFinished = false;
		Fade.SharedInstance.In(1f, () => { bFadeFinished = true; });
		while (!bFadeFinished) { yield return null; }

		PhotoAlbumPlugin.SaveFromPath(Application.persistentDataPath + "/ss.png");

		// Restores the shared fade colour to black, since other code uses the same Fade instance.
		Fade.SharedInstance.color = Color.black;
		InitSec1();
	}

	public void UploadFacebook() {
		GameObject obj = Instantiate(snsPostConfilmPrefab) as GameObject;
		SnsContributionDialog dialog = obj.GetComponent<SnsContributionDialog>();
		dialog.Init(SnsContributionDialog.SnsType.FacebookWithImage,
		            (bool dialogError) => {
							if (!dialogError)
							{
								// Only a successful post counts toward pictureUploadCount; on
								// error, sec2 returns to the upload section.
								SaveDataManager.SaveData.pictureUploadCount++;
							}
							bUploadError = dialogError;
							localizeKey = dialogError ? "PHOTO_002" : "PHOTO_001";
							InitSec2();
						},
					delegate {
							// 閉じるをタッチした時の処理
							UICamera.allowInput = true;
							Cancel();
						},
					System.String.Format(Localization.instance.Get("INVITE_SS_FB"), Talrora.GameDataManager.PlayerInfo.player_name),
					Application.persistentDataPath + "/ss.png");
	}
	public void UploadTwitter() {
		GameObject obj = Instantiate(snsPostConfilmPrefab) as GameObject;
		SnsContributionDialog dialog = obj.GetComponent<SnsContributionDialog>();
		dialog.Init(SnsContributionDialog.SnsType.TwitterWithImage,
					(bool dialogError) => {
						if (!dialogError)
						{
							SaveDataManager.SaveData.pictureUploadCount++;
						}
						bUploadError = dialogError;
						localizeKey = dialogError ? "PHOTO_002" : "PHOTO_001";
						InitSec2();
					},
					delegate {
						// 閉じるをタッチした時の処理
						UICamera.allowInput = true;
						Cancel();
					},
					System.String.Format(Localization.instance.Get("INVITE_SS_TW"), Talrora.GameDataManager.PlayerInfo.player_name),
					Application.persistentDataPath + "/ss.png");
	}
	public void UploadLine() {
		// LINE skips sec2. After the OK popup it counts the upload, sends the image, re-enables
		// input and ends the screen.
		Talrora.PopUpWindowFactory.CreateOkLocalize("SNS_LINE_000", () => {
			SaveDataManager.SaveData.pictureUploadCount++;
			Line.SendImage(Application.persistentDataPath + "/ss.png");
			UICamera.allowInput = true;
			Finish();
		}, false);
	}

	public void Cancel() {
		// Closing a dialog without posting also goes through sec2, with the PHOTO_003 message and
		// no error, so sec2 then finishes the screen.
		localizeKey = "PHOTO_003";
		InitSec2();
	}
	public void Finish() {
		MainMenuController.ReturnMainMenu();

		// Destroys the whole screenshot object after returning to the main menu.
		Destroy(this.gameObject);
	}
	public void ReturnCapSec() {
		InitSec0();
	}
	public void ReturnUploadSec() {
		InitSec1();
	}
}
