/*
 * Runs one Game Center request sequence as a coroutine on a temporary GameObject, blocking UI
 * input until it finishes. Create builds the object and calls Init to store the request type, the
 * invitation message and the callback. Start then launches Req, which picks a chain of steps by
 * RequestType: login, friend fetch, invitation, or a server lookup merged into the saved friend
 * list. Within a chain, steps after one that sets bError are skipped. Once Req sets
 * nConnectingStatus to End, Update re-enables input and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Talrora.Net;

/// <summary>
/// ゲームセンター接続クラス.
/// </summary>
public class TALRORAGameCenter : MonoBehaviour
{
	#region ENUM
	/// <summary>
	/// Type of the request.
	/// </summary>
	public enum RequestType{
		/// <summary>
		/// Req switches on these values; each one selects its own fixed chain of steps.
		/// </summary>
		Login=0	,/// ログイン
		Logout		,/// ログアウト
		GetFriends	,/// フレンドゲッター
		Invitation	,/// 招待状を送る
		Update		,/// 更新　Friendに自分追加
	};// † type

	/// <summary>
	/// Delegate.
	/// </summary>
	public delegate void DidConnectionCompletedDelegate( TALRORAGameCenter gameCenter );
	#endregion

	#region メンバ変数
	/// <summary>
	/// Set by the reachability check and by failed server calls, and read through isError. Each
	/// server call clears it first, so it reflects only the most recent call.
	/// </summary>
	private bool bError;/// エラー
	/// <summary>
	/// Starts as None, and Req sets it to Start. Update destroys the object only when it reaches
	/// End.
	/// </summary>
	private ConnectingStatus nConnectingStatus ;/// 接続状態
	/// <summary>
	/// Filled by Req_GetFriends. Req_SelectPlayerList reads its Count, so it must run after
	/// Req_GetFriends, as the Update chain ensures.
	/// </summary>
	public List<string> friendIdList;/// フレンドリスト

	private RequestType nRequestType;/// リクエストタイプ
	private DidConnectionCompletedDelegate didConnectionCompletedDelegate;
	/// <summary>
	/// Init always sets this to empty before it is passed to GameCenter.RequestFriend.
	/// </summary>
	private string invitationRecipients;/// 招待状の送信
	private string invitationMessage;/// 招待状のメッセージ
	/// <summary>
	/// Both fields are reset to null before their request and filled from the shared net cache only
	/// on success, so null means no data.
	/// </summary>
	private roc_tw_fb_player_list rocTwFbPlayerList;/// TWFB情報
	private roc_friend_player_info rocFriendPlayerInfo;/// プレイヤー情報
	/// <summary>
	/// Built by Req_SelectPlayerList. It stays null when there are no Game Center friends or the
	/// lookup fails, and getGameFriendIdList and updateSaveData_FriendList both handle that null.
	/// </summary>
	public SaveData_FriendList gameFriendList;/// ゲームフレンド
	#endregion

	#region クリエイター
	/// <summary>
	/// クリエイター
	/// </summary>
	public static void Create( RequestType nRequestType_, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null )
	{
		// Unity runs Start after AddComponent returns, so Init's fields are already set when Start
		// reads nRequestType.
		GameObject gameObject = new GameObject( "TALRORAGameCenter" );
		
		TALRORAGameCenter talroraGameCenter = gameObject.AddComponent<TALRORAGameCenter>();
		// This overload passes an empty invitation message.
		talroraGameCenter.Init( nRequestType_, string.Empty, _didConnectionCompletedDelegate );
	}
	
	/// <summary>
	/// クリエイター
	/// </summary>
	public static void Create( RequestType nRequestType_, string _invitationMessage, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null )
	{
		GameObject gameObject = new GameObject( "TALRORAGameCenter" );
		
		TALRORAGameCenter talroraGameCenter = gameObject.AddComponent<TALRORAGameCenter>();
		talroraGameCenter.Init( nRequestType_, _invitationMessage, _didConnectionCompletedDelegate );
	}

	/// <summary>
	/// Init.
	/// </summary>
	public void Init( RequestType nRequestType_, string _invitationMessage, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null )
	{
		nRequestType = nRequestType_;
		didConnectionCompletedDelegate = _didConnectionCompletedDelegate;
		// Recipients are always empty, whatever the request type.
		invitationRecipients = string.Empty;/// 送達しない
		invitationMessage = _invitationMessage;

	}// Init()

	#endregion

	#region MonoBehaviourライフサイクル
	/// <summary>
	/// 起動
	/// </summary>
	private void Start()
	{
		// Input stays blocked until Update sees End.
		UICamera.allowInput = false;

		StartCoroutine( Req( nRequestType ) );

	}// Start()

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// Polled every frame; re-enables input, then removes this object along with its component.
		if( ConnectingStatus.End == nConnectingStatus )
		{
			UICamera.allowInput = true;

			UnityEngine.Object.DestroyObject( gameObject );
			return;
		}

	}// Update()

	#endregion

	#region Request
	/// <summary>
	/// Reqs the specified nRequestType_.
	/// </summary>
	private IEnumerator Req( RequestType nRequestType_ )
	{
		// With no network, the status stays None until the popup's OK is pressed, so the object
		// lives on until then. The completion delegate is never called on this path.
		if( Reachability.IsReachable() == false )
		{
			bError = true;
			/// OKポップアップを表示
			Talrora.PopUpWindowFactory.CreateOkLocalize("CONNECTION_ERROR_000",()=>{
				nConnectingStatus = ConnectingStatus.End;
				UICamera.allowInput = false;
				Fade.SharedInstance.Out(0.5f, ()=>{
					TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title", null);
				});
			}, false);

			yield break;
		}

		// Login and Logout never call the delegate. The other cases call it even after a failure,
		// so callers must check isError.
		switch (nRequestType_)
		{
		case RequestType.Login:/// ログイン
			{
				nConnectingStatus = ConnectingStatus.Start;
				yield return StartCoroutine( Req_Login() );
				nConnectingStatus = ConnectingStatus.End;
				break;
			}
		case RequestType.Logout:/// ログアウト
			{
				nConnectingStatus = ConnectingStatus.Start;
				yield return StartCoroutine( Req_Logout() );
				nConnectingStatus = ConnectingStatus.End;
				break;
			}
		case RequestType.GetFriends:/// フレンダリストを取得する
			{
				nConnectingStatus = ConnectingStatus.Start;
				if (isError() == false){
					yield return StartCoroutine( Req_Login() );
				}
				if (isError() == false)
				{
					// Reached only if login left bError false.
					yield return StartCoroutine( Req_GetFriends() );
				}
				// Called on success and on failure alike; the handler receives this instance to
				// read friendIdList or isError.
				if( null != didConnectionCompletedDelegate )
				{
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
				break;
			}
		case RequestType.Invitation:/// 招待状送る
			{
				
				nConnectingStatus = ConnectingStatus.Start;
				if (isError() == false){
					/// ログイン
					yield return StartCoroutine( Req_Login() );
				}
				if (isError() == false)
				{
					/// 招待状
					yield return StartCoroutine( Req_Friend() );
				}
				if( null != didConnectionCompletedDelegate )
				{
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
				break;
			}
		// Runs login, then friend fetch, then Req_Register, each only if no earlier step set
		// bError.
		case RequestType.Update:/// 更新
			{
				nConnectingStatus = ConnectingStatus.Start;
				if (isError() == false){
					/// ログイン
					yield return StartCoroutine( Req_Login() );
				}
				if (isError() == false)
				{
					/// フレンドリスト
					yield return StartCoroutine( Req_GetFriends() );
				}
				if (isError() == false)
				{
					/// 登録
					yield return StartCoroutine( Req_Register() );
				}
				if( null != didConnectionCompletedDelegate )
				{
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
				break;
			}
		}

	}// Req()

	/// <summary>
	/// ログイン
	/// </summary>
	private IEnumerator Req_Login()
	{
		yield break;
	}

	/// <summary>
	/// ログアウトリクエスト
	/// </summary>
	private IEnumerator Req_Logout()
	{
		yield break;
	}

	/// <summary>
	/// フレンド情報を取得
	/// </summary>
	private IEnumerator Req_GetFriends()
	{
		// Get Friends: 取得
		friendIdList = new List<string>();

		/// リクエスト
		GameCenter.RequestFriendInfo();
		// The do-while yields at least one frame before the first IsRequestFriendInfo check.
		do{
			yield return null;
		} while( GameCenter.IsRequestFriendInfo() );

		/// フレンドをリスト化
		string[] friendPlayerIds = GameCenter.GetFriendPlayerIds();
		// Replaces any earlier contents, because friendIdList was newly allocated above.
		for( int i=0; i<friendPlayerIds.Length; i++ )
		{
			friendIdList.Add( friendPlayerIds[i] );
		}

		yield break;

	}// Req Friends

	/// <summary>
	/// プレイヤーに関する情報を取得[フレンド]
	/// </summary>
	private IEnumerator Req_GetFriendPlayerInfo( uint playerId )
	{
		/// フレンドのプレイヤー情報を取得してエンドです
		rocFriendPlayerInfo = null;
		ReqGetFriendPlayerInfo req_get_friend_player_info = (ReqGetFriendPlayerInfo)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_PLAYER_INFO.ToRequest();
		req_get_friend_player_info.target_player_id = playerId;
		// Calls the ReqApiBase overload of Req, which waits for completion and sets bError.
		yield return StartCoroutine( Req( req_get_friend_player_info ) );
		// On failure, rocFriendPlayerInfo stays null, which Req_SelectPlayerList treats as
		// skipping this friend.
		if( bError == true )
		{
			yield break;
		}
		// The response is read from the shared net cache, not from the request object.
		rocFriendPlayerInfo = (roc_friend_player_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get( Talrora.Net.ServerClassCode.roc_friend_player_info );
		
	}// Req Friends

	/// <summary>
	/// フレンドID、ゲームセンターIDから
	/// やった人同士のインフォを作る
	/// </summary>
	private IEnumerator Req_SelectPlayerList()
	{
		rocTwFbPlayerList = null;
		gameFriendList = null;
		// With no friends, no server call is made and both results stay null.
		if( 0 >= friendIdList.Count ){
			yield break;
		}

		// Builds a comma-separated id list; for example, ids A, B and C give "A,B,C". bFirstItem
		// prevents a leading comma.
		string gameCenterIdsCsv = string.Empty;
		bool bFirstItem = true;
		for (int i = 0; i < this.friendIdList.Count; i++)
		{
			string id = System.Convert.ToString(this.friendIdList[i]);
			if (!bFirstItem){
				gameCenterIdsCsv += ",";
			}else {
				bFirstItem = false;
			}

			gameCenterIdsCsv += id;

		}// for

		/// フレンド情報の取得
		ReqSelectGameCenterPlayerList req_select_game_center_player_list = (ReqSelectGameCenterPlayerList)Talrora.Net.TalroraNetCommand.REQ_SELECT_GAME_CENTER_PLAYER_LIST.ToRequest();
		req_select_game_center_player_list.game_center_ids = gameCenterIdsCsv;
		yield return StartCoroutine( Req( req_select_game_center_player_list ) );
		if( bError == true )
		{
			// ERROR_TWFB_NO_REGISTER clears bError, so "nobody registered" counts as success with
			// gameFriendList null. Any other error keeps bError set, and Req_Register skips
			// saving.
			ServerResultCode result = req_select_game_center_player_list.Response.ResultCode;
			switch( result )
			{
			case ServerResultCode.ERROR_TWFB_NO_REGISTER:
				/// 見つからなければエンドです
				bError = false;
				yield break;
			}

			yield break;
		}
		rocTwFbPlayerList = (roc_tw_fb_player_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get( Talrora.Net.ServerClassCode.roc_tw_fb_player_list );
		
		/// フレンド情報のセーブデータに保持するリストを作成
		gameFriendList = new SaveData_FriendList();
		
		/// フレンド情報からプレイヤー詳細情報を取得する
		for( int i=0, len=rocTwFbPlayerList.roc_tw_fb_player_info.Length; i<len; i++ )
		{
			// Entries matching the current player are skipped.
			uint playerId = rocTwFbPlayerList.roc_tw_fb_player_info[i].player_id;
			// プレイヤーの情報は取らなくていい
			if( playerId == ReqApiBase.CurrentPlayerID )
			{
				continue;
			}
			
			string accountId = rocTwFbPlayerList.roc_tw_fb_player_info[i].account_id;
			// プレイヤー情報取得
			yield return StartCoroutine( Req_GetFriendPlayerInfo( playerId ) );
			if( rocFriendPlayerInfo == null ){
				continue;
			}
			
			string playerName = rocFriendPlayerInfo.player_name;
			int townLevel = rocFriendPlayerInfo.town_level;
			// The display name comes from Game Center, looked up by account id, not from the
			// server.
			string displayName = GameCenter.GetFriendPlayerNameById( accountId );
			// セーブデータのリストに登録
			gameFriendList.addFriendInfoByGameCenter(
				playerId,
				playerName,
				townLevel,
				accountId,
				displayName
				);
		}

	}// Req_SelectPlayerList()

	/// <summary>
	/// ゲームセンターフレンド一覧登録
	/// </summary>
	private IEnumerator Req_Register()
	{
		// Stops before touching save data if the lookup left bError set.
		yield return StartCoroutine( Req_SelectPlayerList() );
		if( isError() == true ){
			yield break;
		}

		updateSaveData_FriendList();

	}// Req_Register()

	/// <summary>
	/// セーブデータのフレンドリストを更新する
	/// </summary>
	private void updateSaveData_FriendList()
	{
		/// フレンドリストの比較
		Difference difference = new Difference();
		// Compares the saved friend ids with the ids just fetched; the removal below uses the
		// resulting delete list.
		List<uint> gFriendIdList = this.getGameFriendIdList();
		difference.check( SaveDataManager.SaveData.friendList.getFriendIdList().ToArray(), gFriendIdList.ToArray() );
		/// フレンド一覧から外れた削除対象者は消してやります。
		SaveDataManager.SaveData.friendList.removeFriendInfoByGameCenter( Difference.toUIntList(difference.delete) );

		/// フレンド情報の追加とフレンド情報の更新で対応ですよ。。。
		/// ～追加フレンド一覧～
		if( gameFriendList != null ){
			for( int i = 0, len = gameFriendList.getFriendCount(); i<len; i++ )
			{
				SaveData_FriendList.Item userData = gameFriendList.getFriendInfoByIndex( i );
				uint playerId = userData.playerId;
				string playerName = userData.playerName;
				int townLevel = userData.townLevel;
				string gameCenterId = userData.gameCenterId;
				string gameCenterDisplayName = userData.gameCenterDisplayName;

				// Ids in the add list are updated if already saved and added if not. Other fetched
				// friends only update existing entries and are never added.
				if( difference.add.Contains( playerId ) == true ){
					/// 追加すべき
					int index = SaveDataManager.SaveData.friendList.getFriendInfoIndexByPlayerId( playerId );
					if( index != -1 ){
						/// インフォーメーションをアップデート
						SaveDataManager.SaveData.friendList.updateFriendInfoByGameCenter(
							index, playerName, townLevel, gameCenterId, gameCenterDisplayName
							);
					}else{
						/// インフォーメーション追加
						SaveDataManager.SaveData.friendList.addFriendInfoByGameCenter(
							playerId, playerName, townLevel, gameCenterId, gameCenterDisplayName
							);
					}
					continue;
				}else{
					/// 追加しない
					int index = SaveDataManager.SaveData.friendList.getFriendInfoIndexByPlayerId( playerId );
					if( index != -1 ){
						/// インフォーメーションをアップデート
						SaveDataManager.SaveData.friendList.updateFriendInfoByGameCenter(
							index, playerName, townLevel, gameCenterId, gameCenterDisplayName
							);
					}
				}

			}// for plus

		}// if plus

		// Saves even when gameFriendList is null, in which case only the removals change the data.
		SaveDataManager.Save();

	}// updateSaveData_FriendList() -------------------------------


	#endregion

	/// <summary>
	/// サーバーと接続
	/// </summary>
	private IEnumerator Req( ReqApiBase req )
	{
		// Cleared on every call, so an error from an earlier step is forgotten here.
		bError = false;
		req.Connect( null, 1000 );

		/// ロード
		while( req.IsConnecting ){
			yield return null;
		}

		/// エラー
		if( req.IsError == true ){
			bError = true;
			yield break;
		}

	}// Req()

	/// <summary>
	/// Gets the game friend identifier list.
	/// </summary>
	public List<uint> getGameFriendIdList()
	{
	
		// Returns a new list each call; it is empty when gameFriendList is null.
		List<uint> playerIdList = new List<uint>();

		/// セーブデータ登録用のコードです。
		if( gameFriendList != null ){
			for( int i = 0, len = gameFriendList.getFriendCount(); i<len; i++ )
			{
				SaveData_FriendList.Item userData = gameFriendList.getFriendInfoByIndex( i );
				playerIdList.Add( userData.playerId );
			}
		}

		return playerIdList;

	}// getGameFriendIdList()

	/// <summary>
	/// 招待送る
	/// </summary>
	private IEnumerator Req_Friend()
	{
		/// 招待
		GameCenter.RequestFriend(this.invitationRecipients, this.invitationMessage);
		// Waits until Game Center reports the invitation request finished. Its outcome is not
		// checked, and bError is left unchanged.
		do{
			yield return null;
		} while (GameCenter.IsRequestFriend());
	}// Req_Friend()

	#region アクセッサ
	/// <summary>
	/// Lets the completion delegate tell whether the chain stopped on an error.
	/// </summary>
	public bool isError()
	{
		return bError;
	}// isError()

	#endregion

	/// <summary>
	/// Update acts only on End. Req sets only Start and End, and the reachability popup also sets
	/// End.
	/// </summary>
	public enum ConnectingStatus
	{
		None = 0,
		Start = 1,
		Wait = 2,
		End = 3
	};
	
}// class TALRORAGameCenter ---------------------
