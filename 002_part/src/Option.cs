/*
 * Runs the options screen. Awake sets each checkbox from PlayerPrefs, the SNS login state, or the
 * current sound volume. The OnActivate handlers, named on the checkboxes, apply changes: they save
 * inverted flags (1 means off), update labels, and for local notifications also set
 * ApplicatinEventsBridge.isDisable. The Facebook and Twitter checkboxes can only log out; a
 * logged-out box is detached and disabled. Input stays locked until the intro animation ends, and
 * OnBack fades to the title scene.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using MeldavelMC.Unity;

public class Option : MonoBehaviour
{
	public UICheckbox checkboxSound;
	public UICheckbox checkboxFacebook;
	public UICheckbox checkboxTwitter;
	public UICheckbox checkboxPushNotif;
	public UICheckbox checkboxLocalNotif;
	public UICheckbox checkboxSe;
	public UISysFontLabel labelSound;
	public UISysFontLabel labelFacebook;
	public UISysFontLabel labelTwitter;
	public UISysFontLabel labelPushNotif;
	public UISysFontLabel labelLocalNotif;
	public UISysFontLabel labelSe;
	public Animation animOptionIn;
	
	private void Awake()
	{
		checkboxFacebook.isChecked = checkboxFacebook.startsChecked = TALRORAFacebook.GetSharedFacebookInstance().IsLogin();
		// When not logged in, the checkbox is detached and disabled, so it cannot be used to log
		// in from this screen.
		if (!checkboxFacebook.startsChecked) {
			checkboxFacebook.eventReceiver = null;
			checkboxFacebook.enabled = false;
		}
			
		checkboxTwitter.isChecked = checkboxTwitter.startsChecked = TALRORATwitter.GetSharedTwitterInstance().IsLogin();
		if (!checkboxTwitter.startsChecked) {
			checkboxTwitter.eventReceiver = null;
			checkboxTwitter.enabled = false;
		}
		
		// Only a stored 1 means off. An unset key reads as 0, so the box starts checked.
		checkboxSound.isChecked = checkboxSound.startsChecked = PlayerPrefs.GetInt("BgmDisable") != 1;
		checkboxLocalNotif.isChecked = checkboxLocalNotif.startsChecked = PlayerPrefs.GetInt("NortificationDisable") != 1;
		checkboxPushNotif.isChecked = checkboxPushNotif.startsChecked = PlayerPrefs.GetInt("PushNotifDisable") != 1;
		// The SE box reflects the live NGUI volume rather than a PlayerPrefs key: any volume of 1
		// or more shows checked.
		checkboxSe.isChecked = NGUITools.soundVolume >= 1;
	}
	
	void Start()
	{
		labelFacebook.Text = Localization.instance.Get("OPTION_010");
		labelTwitter.Text = Localization.instance.Get("OPTION_011");
		
		UICamera.allowInput = false;
		Fade.SharedInstance.In(0.5f);
		StartCoroutine(WaitAnimation());
	}

	private IEnumerator WaitAnimation()
	{
		// If animOptionIn is null, input is released on the coroutine's first run.
		while (animOptionIn != null && animOptionIn.isPlaying)
		{
			yield return null;
		}
		UICamera.allowInput = true;
	}
	
	private void OnBack()
	{
		UICamera.allowInput = false;
		Fade.SharedInstance.Out(0.5f, ()=>{
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title");
		});
	}

	private void OnActivateFacebook(bool bChecked)
	{
		// Re-checking does nothing; only unchecking starts a logout.
		if(bChecked)
		{
			return;
		}
		
		UICamera.allowInput = false;
		TALRORAFacebook.Create(
			TALRORAFacebook.RequestType.Logout,
			delegate (TALRORAFacebook facebook)
			{
				// On a failed logout only input is restored, and the checkbox is left as it is.
				if(facebook.isError())
				{
					UICamera.allowInput = true;
				} else {
					// After a successful logout, the box is disabled once the message is
					// dismissed, matching Awake's logged-out state.
					PopUpWindowFactory.CreateOkLocalize("OPTION_013", ()=>{
						UICamera.allowInput = true;
						checkboxFacebook.eventReceiver = null;
						checkboxFacebook.enabled = false;
					});
				}
			}
		);
	}
	
	private void OnActivateTwitter(bool bChecked)
	{
		if(bChecked)
		{
			return;
		}
		
		UICamera.allowInput = false;
		TALRORATwitter.Create(
			TALRORATwitter.RequestType.Logout,
			delegate(TALRORATwitter twitter)
			{
				if (twitter.isError())
				{
					UICamera.allowInput = true;
				}
				else
				{
					// Same as the Facebook handler: the box is disabled once the success message
					// is dismissed.
					PopUpWindowFactory.CreateOkLocalize("OPTION_012", ()=>{
						UICamera.allowInput = true;
						checkboxTwitter.eventReceiver = null;
						checkboxTwitter.enabled = false;
						});
				}
			}
		);
	}
	
	private void OnActivateLocalNotif(bool bChecked)
	{
		// A checked box stores 0 (enabled) and an unchecked box stores 1 (disabled), the inverted
		// form that Awake reads back.
		int plus = (bChecked ? 0 : 1);
		
		// Saved for the next launch, and handed to ApplicatinEventsBridge for this one.
		PlayerPrefs.SetInt("NortificationDisable", plus);
		ApplicatinEventsBridge.isDisable = plus;
		PlayerPrefs.Save();
		
		// The label shows OPTION_006 when notifications are disabled and OPTION_005 when enabled.
		labelLocalNotif.Text = Localization.instance.Get(plus == 1 ? "OPTION_006" : "OPTION_005");
	}
	
	private void OnActivatePushNotif(bool bChecked)
	{
		int plus = (bChecked ? 0 : 1);
		
		PlayerPrefs.SetInt("PushNotifDisable", plus);
		PlayerPrefs.Save();
		
		labelPushNotif.Text = Localization.instance.Get(plus == 1 ? "OPTION_015" : "OPTION_014");
	}
	
	private void OnActivateSound(bool bChecked)
	{
		int plus = (bChecked ? 0 : 1);
		
		PlayerPrefs.SetInt("BgmDisable", plus);
		PlayerPrefs.Save();
		labelSound.Text = Localization.instance.Get(plus == 1 ? "OPTION_002" : "OPTION_001");
		
		// Mutes or unmutes any BGM already playing, so the change takes effect without a restart.
		SoundPlayer.ChangeMuteBGMPlayingObject(plus != 0 ? true : false);
	}
	
	private void OnActivateSe(bool bChecked)
	{
		// The volume is set to exactly 1 or 0, which keeps Awake's >= 1 test consistent.
		NGUITools.soundVolume = (bChecked ? 1 : 0);
		labelSe.Text = Localization.instance.Get(bChecked ? "OPTION_003" : "OPTION_004");
	}
}
