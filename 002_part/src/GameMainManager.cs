/*
 * Handles game-wide events while the main game runs. It subscribes to level-up notifications for
 * its lifetime. When the app resumes, it either saves and sends the player to the relogin scene or
 * resyncs server time. On level-up it disables the main scene's colliders, sends the level-up
 * request and then pushes the level-up scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talrora;
using Talrora.Net;
using MeldavelMC.Unity;
/// <summary>
/// ゲーム内で使うデータを管理する親
/// </summary>
public class GameMainManager : MonoBehaviour
{
	/// <summary>
	/// Static flag that other code can set to skip the time fix on resume; Start resets it to
	/// false.
	/// </summary>
	public static bool bDisableFixTime = false;
	void Start()
	{
		bDisableFixTime = false;

		//不要なアセットの開放
		Resources.UnloadUnusedAssets();

		//レベルアップのデリゲート
		GameDataManager.LevelupDelegate += OnLevelUp;

		// bReq is static and shared by all instances, so resetting it here clears any guard left
		// by an earlier instance.
		bReq = false;
	}

	void OnDestroy()
	{
		// Pairs with the subscription in Start so the static delegate keeps no destroyed instance.
		GameDataManager.LevelupDelegate -= OnLevelUp;
	}

	static private bool bReq = false;
	void OnApplicationPause( bool pause )
	{
		if (pause) 
		{
		} 
		else 
		{
			// ゲームに戻ったとき
			//ログインしなおす場合に動くように
			if(ReqLoginHelper.IsNeedRelogin())
			{
				//ポーズ中にバックされても動かないように
				UICamera.allowInput = false;
				// Input is blocked and data saved first. The request queue is then stopped, saved,
				// cleared and made unsavable, and only after that is the relogin scene loaded.
				SaveDataManager.Save();
				//通信を止める
				TalroraRequestManager.SharedInstance.StopRequest();
				//未送信を保存
				TalroraRequestManager.SharedInstance.SaveAsyncQueue();
				//未送信と応答を削除
				TalroraRequestManager.SharedInstance.ClearAsyncQueue();
				//未送信の保存を切る
				TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = false;
				//リロードして再ログインする
				TalroraApp.SharedInstance.SceneManager.GoToScene( "Scene_ReLogin", null );

				return;
			}

			// bReq blocks a second time fix while one is pending; the callback clears it when the
			// fix completes.
			if( !bReq && !bDisableFixTime)
			{
				bReq=true;
				TalroraRequestManager.SharedInstance.FixServerTime( () => { bReq = false; } );
			}
		}
	}

	void OnLevelUp()
	{
		ColliderOff();
		StartCoroutine(LvupWait());
	}

	/// <summary>
	/// Waits one second, then sends the level-up request with the server Unix time as uint and a
	/// null callback. After another second it pushes the level-up scene.
	/// </summary>
	private IEnumerator LvupWait()
	{
		yield return new WaitForSeconds(1f);
		ReqLvupTown req = TalroraNetCommand.REQ_LVUP_TOWN.ToRequest() as ReqLvupTown;
		req.time = (uint)MCSystem.GetUnixTimeServerTime();
		req.Connect(null);
		yield return new WaitForSeconds(1f);
		TalroraApp.SharedInstance.SceneManager.PushScene("Scene_Levelup",null);
	}
	
	static public void ColliderOff()
	{
		GameObject go = GameObject.Find("Scene_GameMain");
		if(go == null)
		{
			return;
		}
		// Without includeInactive, colliders on inactive children are not found and stay
		// unchanged.
		Collider[] cols = go.GetComponentsInChildren<Collider>();
		foreach(Collider col in cols)
		{
			col.enabled = false;
		}
	}

	void OnLevelWasLoaded(int level)
	{
		if((TalroraApp.SharedInstance.SceneManager.sceneOptions != null) &&
			TalroraApp.SharedInstance.SceneManager.sceneOptions.ContainsKey("isLogin") &&
			(bool)TalroraApp.SharedInstance.SceneManager.sceneOptions["isLogin"])
		{
		}
	}
}
