using UnityEngine;

/// <summary>
/// ローカライズのヘルパーメソッド
/// </summary>
public static class LocalizationHelper
{
	/// <summary>
	/// デバイスのデフォルトLanguageを設定する
	/// </summary>
	public static void SetDeviceLanguage()
	{
		// This needs the Localization object to exist already, which Boot waits for.
		Localization.instance.currentLanguage = NCLanguageHelper.GetCurrentLanguage().ToString();
	}
}
