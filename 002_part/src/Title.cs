/*
 * Runs the title screen and the login flow behind its start button. Awake blocks input and swaps
 * in this scene's popup prefabs, OnDestroy puts them back, and Start fades in before enabling
 * input and loading the announcement. The start button runs ClickStart, which logs in by device id
 * and, if the account has two player records, runs DataMismatch so the user can pick one and log
 * in again. IsError is the shared flag these coroutines use to report failure to ClickStart. After
 * a successful login the flow goes to the nickname scene for a new player, or else restores the
 * request queue and save data and goes to the data loading scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talrora.Net;
using Talrora.Net.Cache;
using MeldavelMC.Unity;

public class Title : MonoBehaviour {
	public GameObject popup2ButtonsPrefab;
	public GameObject popupOkPrefab;
	public GameObject popupYesNoPrefab;

	/// <summary>
	/// Set by Login and DataMismatch and read by ClickStart after each one ends; ClickStart clears
	/// it before starting each of them so an earlier failure is not read again.
	/// </summary>
	private bool IsError = false;
	private SysAlert alert;

	#region UnityCallbacks
	void Awake() {
		alert = gameObject.AddComponent<SysAlert>();

		// Input stays blocked until the fade-in in Start finishes.
		UICamera.allowInput = false;
		// These overrides hold only while this scene exists; OnDestroy sets them back to null.
		Talrora.PopUpWindowFactory.OverrideOkPrefab = popupOkPrefab;
		Talrora.PopUpWindowFactory.OverrideYesNoPrefab = popupYesNoPrefab;
		Talrora.PopUpWindowFactory.Override2ButtonsPrefab = popup2ButtonsPrefab;

		TalroraRequestManager.SharedInstance.IsForceIgnoreServerError = false;
		Talrora.SystematicLoading.SetMiniPosition(new Vector3(176, 296, -9));

        ApplicatinEventsBridge.ClearNotification();
	}
	void OnDestroy() {
		// Moves the mini loading indicator from the title position set in Awake back to the
		// position used elsewhere.
		Talrora.SystematicLoading.SetMiniPosition(new Vector3(456, 296, -9));
		Talrora.PopUpWindowFactory.OverrideOkPrefab = null;
		Talrora.PopUpWindowFactory.OverrideYesNoPrefab = null;
		Talrora.PopUpWindowFactory.Override2ButtonsPrefab = null;
	}
	void Start() {
		if(SoundPlayer.SharedInstance != null) {
			SoundPlayer.SharedInstance.PlayBGM(SoundPlayer.BGM.Kitty_Town);
		}

		Fade.SharedInstance.In(0.5f,()=>
		{
			// Input is enabled and the announcement is requested only once the fade-in is done, so
			// nothing can be tapped while the screen is still dark.
			UICamera.allowInput = true;
			Announcement ann = new GameObject("Announcement").AddComponent<Announcement>();
			ann.InitWithUrl(TalroraApp.SharedInstance.VersionManager.GetApiServer() + "/site/web/menu.php");
		});
	}
	#endregion

	//----------------------------------------------------------------------------------------------
	// Scene遷移
	//----------------------------------------------------------------------------------------------
	#region Scene
	private void OnClickStart() {
		// Input stays blocked while ClickStart runs; each failure path turns it back on, the
		// maintenance path does so only when its window closes, and the success paths leave it off
		// because the scene changes.
		UICamera.allowInput = false;
		StartCoroutine(ClickStart());
	}
	private void OnClickOption() {
		Fade.SharedInstance.Out(0.5f,()=>
		{
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Option",null);
		});
	}
	#endregion

    void OnDrawGizmos()
    {
        // Editor-only outline: a red wire box centred at (-140, 0, 0) and sized 680 by 640 with
        // zero depth.
        Gizmos.color = Color.red;
        Vector3 v1 = Vector3.zero;
        Vector3 v2 = Vector3.zero;
        v1.x = -140;
        v1.y = 0;
        v2.x = 680;
        v2.y = 640;
        Gizmos.DrawWireCube(v1, v2);
    }
    #region Login
    private IEnumerator ClickStart() {
		TalroraNetCache netCache = TalroraNetCache.SharedInstance;
		// Resets the player id and the net cache so that ResultBase read below can only come from
		// this login.
		ReqApiBase.CurrentPlayerID = 0;
		netCache.Clear();
		IsError = false;
		yield return StartCoroutine(Login());
		if(IsError) {
			// No ResultBase means the request failed before the server sent a result code, so
			// there is nothing to branch on.
			if(netCache.ResultBase == null) {
				UICamera.allowInput = true;
				yield break;
			}
			ServerResultCode resCode = ((int)netCache.ResultBase.ResultCode).ToResult();
			if(resCode == ServerResultCode.ERR_ACCOUNT_MISMATCH) {// プレイヤー情報が複数の場合
				IsError = false;
				// DataMismatch ends with a second Login, so when it succeeds the code below reads
				// the newly logged-in player.
				yield return StartCoroutine(DataMismatch());
				if(IsError) {
					UICamera.allowInput = true;
					yield break;
				}
			} else if(resCode == ServerResultCode.ERROR_MAINTENANCE) {
				Maintenance.Create(()=>{
					UICamera.allowInput = true;
				});
				yield break;
			} else {
				UICamera.allowInput = true;
				yield break;
			}
		}

		//　現在のGameCenterのIDを保存
		Talrora.GameDataManager.SetCurrentGameCenterId();

		//　サーバー時刻の保存
		MCSystem.ServerTimeGap = Talrora.GameDataManager.LoginPlayer.server_time - (long)MCSystem.GetUnixTimeNow();
		TalroraRequestManager.SharedInstance.bReqServerTime = false;

		// A value of 0 means the player has not been created yet; save data is initialised for the
		// new id and the queued requests are not loaded on this path.
		if(Talrora.GameDataManager.LoginPlayer.is_create_player == 0) {
			SaveDataManager.Init( (int)ReqApiBase.CurrentPlayerID );
			Fade.SharedInstance.Out(0.5f,()=>
				{
					TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_NickName",null);
				});
			yield break;
		}

		// Order matters: queue saving is turned on, the stored queue is loaded, checked against
		// the current player id and then sent, all before the save data for that id is loaded.
		TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = true;
		TalroraRequestManager.SharedInstance.IsForceIgnoreServerError = true;
		TalroraRequestManager.SharedInstance.LoadAsyncQueue();
		TalroraRequestManager.SharedInstance.CheckPlayerIdAsyncReq( ReqApiBase.CurrentPlayerID );
		TalroraRequestManager.SharedInstance.ForceRequestAsync();

		SaveDataManager.Load( (int)ReqApiBase.CurrentPlayerID );
		Map.world = SaveDataManager.SaveData.lastWorld;
		CameraController.ResetCamInfo();
		Fade.SharedInstance.Out(0.5f,()=>
		{
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_LoadingGameData",null);
		});
	}

	private IEnumerator Login() {
		// Polls IsConnecting once per frame; the player id comes from the net cache and the login
		// player from the response entry keyed roc_login_player.
		var req = (ReqLoginPlayerUdid)ReqLoginHelper.LoginByUdid( SystemInfo.deviceUniqueIdentifier, null );
		while(req.IsConnecting) { yield return null; }
		IsError = req.IsError;
		if(IsError == false) {
			ReqApiBase.CurrentPlayerID = TalroraNetCache.SharedInstance.ResultBase.PlayerID;
			Talrora.GameDataManager.SetLoginPlayer( (roc_login_player)req.Response.Result[Talrora.Net.ServerClassCode.roc_login_player] );
		}
	}

	private IEnumerator DataMismatch() {
		ReqGetPlayerInfoGidUuid reqPlayerInfoGidUuid = TalroraNetCommand.REQ_GET_PLAYER_INFO_GID_UUID.ToRequest() as ReqGetPlayerInfoGidUuid;
		reqPlayerInfoGidUuid.gid = string.Empty;
		reqPlayerInfoGidUuid.uuid = string.Empty;
        // The uuid is read from the key chain and becomes an empty string when the key is missing;
        // gid stays empty in this request.
        reqPlayerInfoGidUuid.uuid = KeyChainBinding.GetItem( Talrora.ClientDefine.UuidKey);
		if(reqPlayerInfoGidUuid.uuid == null) {
			reqPlayerInfoGidUuid.uuid = string.Empty;
		}
		reqPlayerInfoGidUuid.Connect();
		while(reqPlayerInfoGidUuid.IsConnecting) { yield return null; }
		if(reqPlayerInfoGidUuid.IsError) {
			IsError = true;
			yield break;
		}

		roc_player_info info1 = null, info2 = null;
		// Only roc_player_info entries are used: the first goes to info1 and each later one
		// overwrites info2.
		foreach( var i in reqPlayerInfoGidUuid.Response.ResultFull ) {
			if( i.Key != Talrora.Net.ServerClassCode.roc_player_info ) { continue; }
			if(info1 == null) {
				info1 = i.Value as roc_player_info;
			}
			else {
				info2 = i.Value as roc_player_info;
			}
		}

		// プレイヤーを選択
		int selectPlayer = -1;
		int alertindex = -1;
		// selectPlayer and alertindex stay at -1 until a dialog callback sets a button index; the
		// loop goes back to the player choice until the confirm dialog returns index 1.
		do {
			selectPlayer = -1;
			alert.Init((idx)=>selectPlayer=idx);

			// A record whose player_id is 0 is shown with a separate label instead of its town
			// level and name.
			string select0 = info1.player_id == 0 ? Localization.instance.Get("DATASELECT_005") : string.Format( Localization.instance.Get("DATASELECT_001") , info1.town_level , info1.player_name );
			string select1 = info2.player_id == 0 ? Localization.instance.Get("DATASELECT_005") : string.Format( Localization.instance.Get("DATASELECT_001") , info2.town_level , info2.player_name );

			alert.Show2Button( Localization.instance.Get("DATASELECT_000") , select0 , select1 );
			while(selectPlayer < 0) { yield return null; }

			// 未作成のプレイヤーを選択した場合 or 間違いの場合
			alertindex = -1;
			alert.Init( (idx)=>alertindex=idx);
			alert.Show2Button( Localization.instance.Get("DATASELECT_002") , Localization.instance.Get("DATASELECT_003") , Localization.instance.Get("DATASELECT_004") );
			while(alertindex < 0) { yield return null; }
		} while( alertindex != 1);

		ReqApiBase reqUse = null;
		// Button 0 binds through ReqUseGid and button 1 through ReqUseUuid; both send the gid and
		// uuid held by the info request.
		if(selectPlayer == 0) {
			ReqUseGid reqGid = TalroraNetCommand.REQ_USE_GID.ToRequest() as ReqUseGid;
			reqGid.gid = reqPlayerInfoGidUuid.gid;
			reqGid.uuid = reqPlayerInfoGidUuid.uuid;
			reqUse = reqGid;
		} else {
			ReqUseUuid reqUuid = TalroraNetCommand.REQ_USE_UUID.ToRequest() as ReqUseUuid;
			reqUuid.gid = reqPlayerInfoGidUuid.gid;
			reqUuid.uuid = reqPlayerInfoGidUuid.uuid;
			reqUse = reqUuid;
		}

		reqUse.Connect();
		while(reqUse.IsConnecting) { yield return null; }
		if(reqUse.IsError) {
			IsError = true;
			yield break;
		}

		yield return StartCoroutine(Login());
	}
	#endregion
}
