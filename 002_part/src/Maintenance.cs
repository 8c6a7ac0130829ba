/*
 * Asks the server for maintenance information and shows it in a popup. Create makes a GameObject
 * that carries this component. Its Start blocks UI input and runs Req, which sends the request
 * through the overload Req(ReqApiBase) and reads the cached roc_maintenance_info. The start and
 * end times are converted from Unix seconds to local time, formatted for the current language, and
 * shown in an OK popup. Every exit, whether a request error, missing info or closing the popup,
 * goes through DidEndDialog. DidEndDialog calls the optional delegate and then destroys the
 * object.
 */
using UnityEngine;
using Talrora;
using Talrora.Net;
using Talrora.Net.Cache;
using System;
using System.Collections;
using Object = UnityEngine.Object;

/// <summary>
/// サーバーメンテナンス設定クラス
/// </summary>
public class Maintenance : MonoBehaviour
{
	/// <summary> エラーフラグ </summary>
	private bool bError;
	
	/// <summary>閉じる時に呼ばれる</summary>
	private Action EndPopupDelegate;
	
	/// <summary>メンテナンステキスト</summary>
	private string maintenanceText;
	/// <summary>メンテナンス開始時間</summary>
	private string maintenanceStartTime;
	/// <summary>メンテナンス終了時間</summary>
	private string maintenanceEndTime;
	
	/// <summary>
	/// メンテナンスオブジェクト生成
	/// </summary>
	/// <param name="endPopupDelegate">クローズデリゲード</param>
	public static void Create(Action endPopupDelegate = null)
	{
		GameObject obj = new GameObject("Maintenance");
		// The component's Start runs on a later frame, so the delegate is already assigned before
		// Req starts.
		Maintenance maintenance = obj.AddComponent<Maintenance>();
		maintenance.EndPopupDelegate = endPopupDelegate;
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Start ()
	{
		// Input stays blocked until the request has finished and the popup, if any, exists.
		UICamera.allowInput = false;
		StartCoroutine(Req());
	}
	
	/// <summary>
	/// 通信要求
	/// </summary>
	/// <returns>通信要求</returns>
	private IEnumerator Req() 
	{
		ReqGetMaintenance req = TalroraNetCommand.REQ_GET_MAINTENANCE.ToRequest() as ReqGetMaintenance;
		// The request always asks for Japanese, whatever the current language is.
		req.language_id = (uint)NCLanguage.Japanese;
		yield return StartCoroutine(Req(req));
		// A failed request ends the dialog without a popup. The close delegate still runs.
		if(this.bError){
			UICamera.allowInput = true;
			this.DidEndDialog();
			yield break;
		}
		
		roc_maintenance_info maintenanceInfo = TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_maintenance_info) as roc_maintenance_info;
		
		// With no cached maintenance info no popup is shown and the dialog ends at once.
		if (maintenanceInfo == null) {
			UICamera.allowInput = true;
			this.DidEndDialog();
			yield break;
		}
		
		DateTime utcMaintenanceStartTime = FromUnixTime(maintenanceInfo.start_time);
		DateTime utcMaintenanceEndTime = FromUnixTime (maintenanceInfo.end_time);
		
		// その日時のシステムタイムゾーンの情報を取得
		TimeZone localTimeZone = TimeZone.CurrentTimeZone;
		// Converts the UTC times to the device's local time zone before formatting.
		DateTime localMaintenanceStartTime = localTimeZone.ToLocalTime(utcMaintenanceStartTime);
		DateTime localMaintenanceEndTime = localTimeZone.ToLocalTime (utcMaintenanceEndTime);

		string currentLanguageTimeFormat;
		// Korean uses a year-first format. Japanese and all other languages use month/day/year.
		switch(NCLanguageHelper.GetCurrentLanguage()) {
		case NCLanguage.Korean:
			currentLanguageTimeFormat = "yyyy/MM/dd HH:mm";
			break;
		case NCLanguage.Japanese:
			currentLanguageTimeFormat = "MM/dd/yyyy HH:mm";
			break;
		default:
			currentLanguageTimeFormat = "MM/dd/yyyy HH:mm";
			break;
		}
		
		maintenanceText = Localization.instance.Get("CONNECTION_ERROR_011");
		maintenanceStartTime = localMaintenanceStartTime.ToString(currentLanguageTimeFormat);
		maintenanceEndTime = localMaintenanceEndTime.ToString(currentLanguageTimeFormat);
		
		this.CreatePopupMaintenance();
		
		UICamera.allowInput = true;
	}
	
	/// <summary>
	/// 通信要求
	/// </summary>
	/// <param name="req">リクエスト内容</param>
	/// <returns>通信要求時間</returns>
	private IEnumerator Req(ReqApiBase req) 
	{
		req.Connect();
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError) {
			this.bError = true;
			yield break;
		}
	}
	
	/// <summary>
	/// メンテナンスポップアップ作成
	/// </summary>
	private void CreatePopupMaintenance()
	{
		// Closing the popup calls DidEndDialog, so the delegate runs only once the player
		// dismisses it.
		PopUpWindowFactory.CreateOk(this.maintenanceText + "\n\n" + 
		                            this.maintenanceStartTime + "~" + 
		                            this.maintenanceEndTime, 
		                            this.DidEndDialog, false);
	}
	
	/// <summary>
	/// 終了
	/// </summary>
	private void DidEndDialog()
	{
		if (this.EndPopupDelegate != null) {
			this.EndPopupDelegate();
		}
		// The delegate runs before the object is destroyed.
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// ユニックス時間変換
	/// </summary>
	/// <param name="unixTime">ユニックス時間</param>
	/// <returns>ユニックスDateTime変換時間</returns>
	public static DateTime FromUnixTime(ulong unixTime)
	{
		// Adds unixTime seconds to UnixEpoch, so 90 gives a time one minute and thirty seconds
		// after it.
		return MeldavelMC.Unity.MCSystem.UnixEpoch.AddSeconds(unixTime);
	}
}
