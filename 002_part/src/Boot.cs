/*
 * Waits frame by frame for the app to finish initializing and for Localization and Fade objects to
 * exist. It then sets the language, initializes the keychain, sends the ad reward install action,
 * registers for push notifications and loads Scene_Loading.
 */
using Talrora.Net;
using System.Collections;
using UnityEngine;

public class Boot : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(Init());
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	IEnumerator Init()
	{
		// TalroraAppが初期化処理完了する待ち
		while (!TalroraApp.SharedInstance.IsInitialized)
		{
			yield return null;
		}

		// Localizationがプレハブが実行時に生成されるので生成される待ち
		while (FindObjectOfType(typeof(Localization)) == null)
		{
			yield return null;
		}

		while (FindObjectOfType(typeof(Fade)) == null)
		{
			yield return null;
		}

		// Languageを更新する
		LocalizationHelper.SetDeviceLanguage();

		// KeyChainの初期化
		KeyChainBinding.Init(MeldavelMC.Unity.MCSystem.CachesDirectoryPath + "/keychain", Talrora.ClientDefine.KeychainDesKey, Talrora.ClientDefine.KeychainPreferenceKey);
		// GREE AdsRewardの移行
		GreeAdsReward.setAppInfo("YOUR_GREE_ADS_SITE_ID", "YOUR_GREE_ADS_SITE_KEY", false);
		GreeAdsReward.sendAction("YOUR_GREE_ADS_CAMPAIGN_ID", "install", "exampleappgreeads://");

		// Push通知よう
		GCMManager.Register(Talrora.ClientDefine.GCMSenderId);

		float volume = NGUITools.soundVolume;

		//--- ロード画面へ
		TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Loading", null);
	}
}
