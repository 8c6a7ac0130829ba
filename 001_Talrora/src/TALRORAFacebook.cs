/*
 * Runs one Facebook operation (login, logout, friend fetch, a feed or photo post, or a full
 * account and friend sync) as a short-lived Unity component that blocks UI input until it
 * finishes. A static Create call builds the GameObject and stores the request and any post fields.
 * Start then runs the Req coroutine, which chains the matching Req_* steps and skips the rest once
 * bError is set. Every step reports failure only through the shared bError flag. After the
 * completion delegate runs, the status becomes End, and the next Update restores input and
 * destroys the object.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Talrora.Net;
using Talrora.Net.Cache;

public class TALRORAFacebook
	: MonoBehaviour
{
	/// <summary>
	/// Called once after the requested sequence has run, whether it succeeded or not; the callee
	/// reads isError(), friendIdList or gameFriendList from the passed instance. It is not called
	/// when the network check at the start of Req fails.
	/// </summary>
	public delegate void DidConnectionCompletedDelegate(TALRORAFacebook facebook);

	/// <summary>
	/// Only End is acted on: Update tears the object down when it sees it. Req sets Start before
	/// the work and End after the delegate.
	/// </summary>
	public enum ConnectingStatus
	{
		None = 0,
		Start,
		Wait,
		End,
	}

	public enum RequestType
	{
		Login = 0,
		Logout,
		GetFriends,
		Invitation,
		InvitationWithImage,
		InvitationWithThumbnail,
		Update,
	}
	
	/// <summary>
	/// Shared failure flag for the whole sequence. Each Req_* step sets it and Req checks it
	/// between steps; Req(ReqApiBase) clears it at the start of each server call.
	/// </summary>
	bool bError = false;
	
	ConnectingStatus nConnectingStatus = ConnectingStatus.None;
	RequestType nRequestType;
	DidConnectionCompletedDelegate didConnectionCompletedDelegate = null;

	/// <summary>
	/// Facebook ids gathered across all pages by Req_GetFriends; Req_SelectPlayerList sends them to
	/// the game server.
	/// </summary>
	public List<string> friendIdList;

	string reqFeedMessage = null;
	string reqFeedImageFilePath = null;
	string reqFeedPicture = null;
	string reqFeedLink = null;
	string reqFeedName = null;
	string reqFeedCaption = null;
	string reqFeedDescription = null;
	
	/// <summary>
	/// Decoded Graph response for one account; Req_AccountInfo sets it to null first, so a failed
	/// call leaves it null.
	/// </summary>
	Hashtable resAccountInfo = null;
	
	Talrora.Net.roc_tw_fb_player_list rocTwFbPlayerList = null;
	
	Talrora.Net.roc_friend_player_info rocFriendPlayerInfo = null;
	
	/// <summary>
	/// Friends who are also game players, built by Req_SelectPlayerList; null when no friends or
	/// when the lookup failed.
	/// </summary>
	public SaveData_FriendList gameFriendList = null;

	/// <summary>
	/// Set while the Yes/No popup in Req_RegisterAccount is open. Either button clears it and
	/// records the choice in bUpdateAccount.
	/// </summary>
	bool bWaitDialogClose = false;
	bool bUpdateAccount = false;

	/// <summary>
	/// One plugin instance, created lazily and shared by all TALRORAFacebook objects and the static
	/// IsLogin.
	/// </summary>
	static Facebook facebookPlugin = null;

	public static void Create( RequestType nRequestType_, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
	{
		// AddComponent returns before Start runs, so Init and the field assignments below are in
		// place when Start launches Req.
		GameObject gameObject = new GameObject("TALRORAFacebook");
		TALRORAFacebook facebook = gameObject.AddComponent<TALRORAFacebook>();
		facebook.Init( nRequestType_, _didConnectionCompletedDelegate );
	}
	
	/// <summary>
	/// Used for Invitation and InvitationWithImage. Only InvitationWithImage reads the file path.
	/// </summary>
	public static void Create(RequestType nRequestType_, string _reqFeedMessage, string _reqFeedImageFilePath = "", DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
	{
		GameObject gameObject = new GameObject("TALRORAFacebook");
		TALRORAFacebook facebook = gameObject.AddComponent<TALRORAFacebook>();
		facebook.Init( nRequestType_, _didConnectionCompletedDelegate );
		facebook.reqFeedMessage = _reqFeedMessage;
		facebook.reqFeedImageFilePath = _reqFeedImageFilePath;
	}
	
	public static void CreateRequestInvitationWithThumbnail(
			RequestType nRequestType_, string _reqFeedPicture, string _reqFeedLink, string _reqFeedName, string _reqFeedCaption, string _reqFeedDescription, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
	{
		GameObject gameObject = new GameObject("TALRORAFacebook");
		TALRORAFacebook facebook = gameObject.AddComponent<TALRORAFacebook>();
		facebook.Init( nRequestType_, _didConnectionCompletedDelegate );
		facebook.reqFeedPicture = _reqFeedPicture;
		facebook.reqFeedLink = _reqFeedLink;
		facebook.reqFeedName = _reqFeedName;
		facebook.reqFeedCaption = _reqFeedCaption;
		facebook.reqFeedDescription = _reqFeedDescription;
	}

	public void Init( RequestType nRequestType_, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
	{
		bError = false;

		nRequestType = nRequestType_;
		didConnectionCompletedDelegate = _didConnectionCompletedDelegate;

		// Ensures the static plugin exists before any Req_* step calls facebookPlugin directly.
		GetSharedFacebookInstance();
	}
	
	public static Facebook GetSharedFacebookInstance()
	{
		if ( facebookPlugin == null )
		{
			facebookPlugin = new Facebook();
			facebookPlugin.init( Talrora.ClientDefine.facebookAppId, string.Empty );
		}

		return facebookPlugin;
	}
	
	void Start()
	{
		// Input stays blocked for the whole sequence; Update turns it back on when the status
		// reaches End.
		UICamera.allowInput = false;

		StartCoroutine( Req( nRequestType ) );
	}
	
	void Update ()
	{
		if ( nConnectingStatus == ConnectingStatus.End )
		{
			UICamera.allowInput = true;
			DestroyObject( gameObject );
			return;
		}
	}
	
	/// <summary>
	/// Checks reachability first, then runs each request type as a fixed chain. Login always comes
	/// first so the later Graph calls have a session. A step runs only if bError is still clear,
	/// but the delegate and the End status run either way. Update must call GetFriends before
	/// Register, because Req_SelectPlayerList reads friendIdList.
	/// </summary>
	IEnumerator Req( RequestType nRequestType_ )
	{
		if( false == Reachability.IsReachable() )
		{
		 	bError = true;
		 	
			// Offline case: the OK callback sets End so Update removes this object, then fades out
			// and returns to the title scene.
			Talrora.PopUpWindowFactory.CreateOkLocalize("CONNECTION_ERROR_000", ()=>{
				nConnectingStatus = ConnectingStatus.End;
				UICamera.allowInput = false;
				Fade.SharedInstance.Out( 0.5f, ()=>{
					TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title", null);
				} );
				}, 
				false);
			yield break;
		}

		switch( nRequestType_ )
		{
		case TALRORAFacebook.RequestType.Login:
			nConnectingStatus = ConnectingStatus.Start;
			yield return StartCoroutine( Req_Login() );
			if ( didConnectionCompletedDelegate != null )
			{
				didConnectionCompletedDelegate( this );
			}
			nConnectingStatus = ConnectingStatus.End;
			break;

		case TALRORAFacebook.RequestType.Logout:
			nConnectingStatus = ConnectingStatus.Start;
			yield return StartCoroutine( Req_Logout() );
			if ( didConnectionCompletedDelegate != null )
			{
				didConnectionCompletedDelegate( this );
			}
			nConnectingStatus = ConnectingStatus.End;
			break;

		case TALRORAFacebook.RequestType.GetFriends:
			nConnectingStatus = ConnectingStatus.Start;
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_Login() );
			}
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_GetFriends() );
			}
			if ( didConnectionCompletedDelegate != null )
			{
				didConnectionCompletedDelegate( this );
			}
			nConnectingStatus = ConnectingStatus.End;
			break;

		case TALRORAFacebook.RequestType.Invitation:
			nConnectingStatus = ConnectingStatus.Start;
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_Login() );
			}
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_Feed( reqFeedMessage ) );
			}
			if ( didConnectionCompletedDelegate != null )
			{
				didConnectionCompletedDelegate( this );
			}
			nConnectingStatus = ConnectingStatus.End;
			break;
		
		case TALRORAFacebook.RequestType.InvitationWithImage:
			nConnectingStatus = ConnectingStatus.Start;
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_Login() );
			}
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_Feed( reqFeedMessage, reqFeedImageFilePath ) );
			}
			if ( didConnectionCompletedDelegate != null )
			{
				didConnectionCompletedDelegate( this );
			}
			nConnectingStatus = ConnectingStatus.End;
			break;
		
		case TALRORAFacebook.RequestType.InvitationWithThumbnail:
			nConnectingStatus = ConnectingStatus.Start;
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_Login() );
			}
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_FeedWithThumbnail( reqFeedPicture, reqFeedLink, reqFeedName, reqFeedCaption, reqFeedDescription ) );
			}
			if ( didConnectionCompletedDelegate != null )
			{
				didConnectionCompletedDelegate( this );
			}
			nConnectingStatus = ConnectingStatus.End;
			break;

		case TALRORAFacebook.RequestType.Update:
			nConnectingStatus = ConnectingStatus.Start;
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_Login() );
			}
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_GetFriends() );
			}
			if ( isError() == false )
			{
				yield return StartCoroutine( Req_Register() );
			}
			if ( didConnectionCompletedDelegate != null )
			{
				didConnectionCompletedDelegate( this );
			}
			nConnectingStatus = ConnectingStatus.End;
			break;
		}
	}

	/// <summary>
	/// Starts a login, then polls the plugin once per frame while it reports Start. Any final
	/// status other than Login counts as failure. The first poll happens before the first yield, so
	/// the loop always waits at least one frame.
	/// </summary>
	IEnumerator Req_Login()
	{
		System.GC.Collect();

		facebookPlugin.login();

		Facebook.LoginStatus nLoginWork;
		do
		{
			nLoginWork = facebookPlugin.getLoginWork();
			
			yield return null;
		} 
		while ( nLoginWork == Facebook.LoginStatus.Start );

		if ( nLoginWork != Facebook.LoginStatus.Login )
		{
			bError = true;
		}
		
		System.GC.Collect();
		yield break;
	}

	/// <summary>
	/// Waits for the logout status the same way as login but does not check the result. The saved
	/// Facebook account info is cleared and saved in every case.
	/// </summary>
	IEnumerator Req_Logout()
	{
		facebookPlugin.logout();

		Facebook.LoginStatus nLoginWork;
		do
		{
			nLoginWork = facebookPlugin.getLoginWork();
			
			yield return null;
		} 
		while ( nLoginWork == Facebook.LoginStatus.Start );

		//accessTokenの削除
		SaveDataManager.SaveData.snsAccountInfo.clearFacebookAccountInfo();
		SaveDataManager.Save();
		
		yield break;
	}

	/// <summary>
	/// Fetches me/friends page by page. Each response's paging.next URL is cut down to the limit,
	/// offset and __after_id query values, which are sent with the next request. For example, a
	/// next URL whose query is limit=25&amp;offset=25&amp;fields=id,name gives {limit:25,
	/// offset:25}. The loop stops when a response has no next link. A request failure stops early
	/// with the ids gathered so far.
	/// </summary>
	IEnumerator Req_GetFriends()
	{
		friendIdList = new List<string>();

		Hashtable pagingInfo = null;
		do
		{
			Hashtable parameters = new Hashtable();
			parameters["fields"] = "id,name";
			if ( pagingInfo != null )
			{
				foreach ( System.Collections.DictionaryEntry de in pagingInfo )
				{
					// pagingInfo only ever holds limit, offset or __after_id, so Add never
					// collides with the fields key set above.
					parameters.Add( de.Key.ToString(), de.Value.ToString() );
				}
			}
			yield return StartCoroutine( facebookPlugin.SendHttpRequest( "me/friends", parameters, Facebook.HTTP_REQUEST_TYPE_GET ) );
			if ( facebookPlugin.isError() == true )
			{
				bError = true;
				yield break;
			}
			
			Hashtable responseRoot = (Hashtable)MiniJSON.JsonDecode( facebookPlugin.responseJsonData );
			
			pagingInfo = null;
			if ( responseRoot.Contains("paging") == true )
			{
				Hashtable paging = (Hashtable)responseRoot["paging"];
				if ( paging.Contains("next") == true )
				{
					string nextPage = Convert.ToString(paging["next"]);
					pagingInfo = new Hashtable();
					// Only the text after the first '?' is read, so a next URL is expected to
					// contain a query string. Pairs that do not split into exactly key=value are
					// skipped.
					string[] nextUrl = nextPage.Split('?');
					string[] nextUrlParamList = nextUrl[1].Split('&');
					for (int i = 0; i < nextUrlParamList.Length; ++i)
					{
						string[] urlParam = nextUrlParamList[i].Split('=');
						if ( urlParam.Length != 2 )
						{
							continue;
						}
						string paramKey = WWW.UnEscapeURL( urlParam[0] );
						string paramValue = WWW.UnEscapeURL( urlParam[1] );
						if ( "limit" == paramKey || "offset" == paramKey || "__after_id" == paramKey )
						{
							pagingInfo.Add( paramKey, paramValue );
						}
					}
				}
			}
			

			if ( responseRoot.Contains("data") == true )
			{
				ArrayList idList = (ArrayList)responseRoot["data"];
				foreach ( object obj in idList )
				{
					Hashtable friendInfo = (Hashtable)obj;
					friendIdList.Add( Convert.ToString( friendInfo["id"] ) );
				}
			}
		}
		while ( pagingInfo != null );
	}
	/// <summary>
	/// GETs one Graph object, "me" by default or a friend's account id. Success leaves the decoded
	/// object in resAccountInfo; a response with no id field sets bError.
	/// </summary>
	IEnumerator Req_AccountInfo( string id = "me")
	{
		resAccountInfo = null;

		Hashtable parameters = new Hashtable();
		yield return StartCoroutine( facebookPlugin.SendHttpRequest( id, parameters, Facebook.HTTP_REQUEST_TYPE_GET ) );
		if ( facebookPlugin.isError() == true )
		{
			bError = true;
			yield break;
		}

		resAccountInfo = (Hashtable)MiniJSON.JsonDecode( facebookPlugin.responseJsonData );
		
		if ( resAccountInfo.ContainsKey("id") == false )
		{
			bError = true;
			yield break;
		}

		yield break;
	}
	
	/// <summary>
	/// Asks the game server to link the id in resAccountInfo, which Req_AccountInfo("me") fills
	/// before this runs. Any other server error leaves bError set, so Req_Register stops.
	/// </summary>
	IEnumerator Req_RegisterAccount()
	{
		Talrora.Net.ReqRegisterFacebook req = (Talrora.Net.ReqRegisterFacebook)Talrora.Net.TalroraNetCommand.REQ_REGISTER_FACEBOOK.ToRequest();
		req.facebook_id = Convert.ToString( resAccountInfo[ "id" ] );
		yield return StartCoroutine( Req( req ) );
		
		if ( bError == true )
		{
			Talrora.Net.ServerResultCode nErrResCode = req.Response.ResultCode;
			// The server reports this id as already linked elsewhere. The error is cleared and the
			// player is asked whether to move the link. Declining ends the Update sequence as an
			// error, so the account is not saved as linked.
			if( nErrResCode == Talrora.Net.ServerResultCode.ERROR_TWFB_OTHER_REGISTER)
			{
				// エラー解除
				bError = false;
				
				bWaitDialogClose = true;
				// The coroutine waits below until one of the callbacks runs; Yes sends an update
				// request that moves the link to this id.
				Talrora.PopUpWindowFactory.CreateYesNo( string.Format( Localization.instance.Get("FRIENDLIST_012") ), ()=>{
					bUpdateAccount = true;
					bWaitDialogClose = false;
				}, ()=>{
					bUpdateAccount = false;
					bWaitDialogClose = false;
				}, false);
				
				while( bWaitDialogClose ){
					yield return null;
				}
				
				if( bUpdateAccount ){
					yield return StartCoroutine( Req_UpdateAccount() );
				}
				else{
					bError = true;
				}
			}
			else if( nErrResCode == Talrora.Net.ServerResultCode.ERROR_TWFB_NOT_REGISTER )
			{
				yield break;
			}
			else
			{
				yield break;
			}
		}
	}

	/// <summary>
	/// Sends the id in resAccountInfo as an update; the outcome is left in bError by Req.
	/// </summary>
	IEnumerator Req_UpdateAccount()
	{
		Talrora.Net.ReqUpdateFacebook req = (Talrora.Net.ReqUpdateFacebook)Talrora.Net.TalroraNetCommand.REQ_UPDATE_FACEBOOK.ToRequest();
		req.facebook_id = Convert.ToString( resAccountInfo[ "id" ] );
		yield return StartCoroutine( Req( req ) );
		
		if ( bError == true )
		{
			yield break;
		}
	
		yield break;
	}

	/// <summary>
	/// Looks up one player on the game server. On success the result is read from the shared net
	/// cache; on failure rocFriendPlayerInfo stays null, which the caller uses to skip that player.
	/// </summary>
	IEnumerator Req_GetFriendPlayerInfo( uint playerId )
	{
		rocFriendPlayerInfo = null;

		Talrora.Net.ReqGetFriendPlayerInfo req = (Talrora.Net.ReqGetFriendPlayerInfo)Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_PLAYER_INFO.ToRequest();
		req.target_player_id = playerId;
		
		yield return StartCoroutine( Req( req ) );
		
		if ( bError == true )
		{
			yield break;
		}

		rocFriendPlayerInfo = (Talrora.Net.roc_friend_player_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get( Talrora.Net.ServerClassCode.roc_friend_player_info );
	}

	/// <summary>
	/// Sends all Facebook friend ids as one comma list, for example ["10","20","30"] becomes
	/// "10,20,30". It then builds gameFriendList from the players the server returns, leaving out
	/// the current player. Each remaining player needs a game lookup and a Graph lookup; one that
	/// fails either lookup is skipped. ERROR_TWFB_NO_REGISTER is treated as no matching players:
	/// the error is cleared and gameFriendList stays null.
	/// </summary>
	IEnumerator Req_SelectPlayerList()
	{
		rocTwFbPlayerList = null;
		gameFriendList = null;

		if ( 0 >= friendIdList.Count )
		{
			yield break;
		}
				
		string facebookIdsCsv = string.Empty;
		bool bFirstItem = true;
		for ( int i = 0; i < friendIdList.Count; ++i )
		{
			string id = Convert.ToString( friendIdList[ i ] );
			if ( bFirstItem == false )
			{
				facebookIdsCsv += ",";
			}
			else
			{
				bFirstItem = false;
			}
			facebookIdsCsv += id;
		}

		Talrora.Net.ReqSelectFacebookPlayerList req = (Talrora.Net.ReqSelectFacebookPlayerList)Talrora.Net.TalroraNetCommand.REQ_SELECT_FACEBOOK_PLAYER_LIST.ToRequest();
		req.facebook_ids = facebookIdsCsv;
		yield return StartCoroutine( Req( req ) );
		
		if ( bError == true )
		{
			Talrora.Net.ServerResultCode nErrResCode = req.Response.ResultCode;
			if( nErrResCode == Talrora.Net.ServerResultCode.ERROR_TWFB_NO_REGISTER)
			{
				// エラー解除
				bError = false;
				yield break;
			}
			else
			{
				yield break;
			}
		}
		
		rocTwFbPlayerList = (Talrora.Net.roc_tw_fb_player_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get( Talrora.Net.ServerClassCode.roc_tw_fb_player_list );
		
		gameFriendList = new SaveData_FriendList();
		for ( int i = 0, len = rocTwFbPlayerList.roc_tw_fb_player_info.Length; i < len; ++i )
		{
			uint playerId = rocTwFbPlayerList.roc_tw_fb_player_info[ i ].player_id;
			if ( playerId == Talrora.Net.ReqApiBase.CurrentPlayerID )
			{
				continue;
			}
			
			string accountId = rocTwFbPlayerList.roc_tw_fb_player_info[ i ].account_id;
			
			yield return StartCoroutine( Req_GetFriendPlayerInfo( playerId ) );
			if ( rocFriendPlayerInfo == null )
			{
				continue;
			}
			
			yield return StartCoroutine( Req_AccountInfo( accountId ) );
			if ( resAccountInfo == null )
			{
				continue;
			}
			
			string playerName = rocFriendPlayerInfo.player_name;
			int townLevel = rocFriendPlayerInfo.town_level;
			string displayName = Convert.ToString( resAccountInfo[ "name" ] );
			
			gameFriendList.addFriendInfoByFacebook( playerId, playerName, townLevel, accountId, displayName );
		}
		// The per-player requests above can leave bError set; it is cleared here so a skipped
		// player does not fail the whole sync.
		bError = false;
	}
	
	/// <summary>
	/// Full sync for Update. It reads the user's own Graph account and registers it with the game
	/// server only if the saved id is missing or differs. It then saves the account info, finds
	/// which friends play, and merges them into the saved friend list. Each stage stops the chain
	/// on error.
	/// </summary>
	IEnumerator Req_Register()
	{
		yield return StartCoroutine( Req_AccountInfo( "me" ) );
		if ( isError() == true )
		{
			yield break;
		}

		//登録確認
		if ( SaveDataManager.SaveData.snsAccountInfo.facebookId == null ||
		     string.Compare( SaveDataManager.SaveData.snsAccountInfo.facebookId, Convert.ToString( resAccountInfo[ "id" ] ) ) != 0 )
		{
			yield return StartCoroutine( Req_RegisterAccount() );
		}
		if ( isError() == true )
		{
			yield break;
		}

		//ユーザー情報の登録
		updateSaveData_SnsAccountInfo(Convert.ToString( resAccountInfo[ "id" ] ), Convert.ToString( resAccountInfo[ "name" ] ));

		//現在プレイ中のユーザー情報の取得
		yield return StartCoroutine( Req_SelectPlayerList() );
		if ( isError() == true )
		{
			yield break;
		}

		//ユーザー情報の登録
		updateSaveData_FriendList();
	}

	void updateSaveData_SnsAccountInfo( string accountId, string displayName )
	{
		SaveDataManager.SaveData.snsAccountInfo.setFacebookAccountInfo( accountId, displayName );
		SaveDataManager.Save();
	}
	
	/// <summary>
	/// Compares saved friend ids against the fresh game list with Difference. Ids in delete are
	/// removed. For each fetched friend, an id in add is updated if already saved or appended if
	/// not; any other id is only updated if already saved. A null gameFriendList counts as an empty
	/// list.
	/// </summary>
	void updateSaveData_FriendList()
	{
		Difference difference = new Difference();
		List<uint> gameFriendIdList = getGameFriendIdList();
		difference.check( SaveDataManager.SaveData.friendList.getFriendIdList().ToArray(), gameFriendIdList.ToArray() );
		
		SaveDataManager.SaveData.friendList.removeFriendInfoByFacebook( Difference.toUIntList( difference.delete ) );
		
		if ( gameFriendList != null )
		{
			for ( int i = 0, len = gameFriendList.getFriendCount(); i < len; ++i )
			{
				SaveData_FriendList.Item friendItem = gameFriendList.getFriendInfoByIndex( i );
				uint playerId = friendItem.playerId;
				string playerName = friendItem.playerName;
				int townLevel = friendItem.townLevel;
				string facebookId = friendItem.facebookId;
				string facebookDisplayName = friendItem.facebookDisplayName;
				
				if ( difference.add.Contains( playerId ) )
				{
					int idx = SaveDataManager.SaveData.friendList.getFriendInfoIndexByPlayerId(playerId);
					if ( -1 != idx )
					{
						SaveDataManager.SaveData.friendList.updateFriendInfoByFacebook( idx, playerName, townLevel, facebookId, facebookDisplayName );
					}
					else
					{
						SaveDataManager.SaveData.friendList.addFriendInfoByFacebook( playerId, playerName, townLevel, facebookId, facebookDisplayName );
					}
				}
				else
				{
					int idx = SaveDataManager.SaveData.friendList.getFriendInfoIndexByPlayerId(playerId);
					if ( -1 != idx )
					{
						SaveDataManager.SaveData.friendList.updateFriendInfoByFacebook( idx, playerName, townLevel, facebookId, facebookDisplayName );
					}
				}
			}
		}
		
		SaveDataManager.Save();
	}
	
	/// <summary>
	/// Shared driver for game-server requests. It clears bError, starts the connection and polls
	/// IsConnecting once per frame. Failure is reported only through bError; callers read
	/// req.Response for the result code.
	/// </summary>
	IEnumerator Req( Talrora.Net.ReqApiBase req )
	{
		bError = false;
		
		req.Connect( null, 1000 );
		while( req.IsConnecting == true ) { yield return null; }
		if( req.IsError == true )
		{
			bError = true;
			yield break;
		}
	}
	
	/// <summary>
	/// Player ids in gameFriendList order; empty when gameFriendList is null.
	/// </summary>
	public List<uint> getGameFriendIdList()
	{
		List<uint> result = new List<uint>();
		
		if ( gameFriendList != null )
		{
			for ( int i = 0, len = gameFriendList.getFriendCount(); i < len; ++i )
			{
				SaveData_FriendList.Item friendItem = gameFriendList.getFriendInfoByIndex( i );
				result.Add( friendItem.playerId );
			}
		}
		
		return result;
	}

	/// <summary>
	/// Posts a text status to me/feed; the outcome is left in bError.
	/// </summary>
	IEnumerator Req_Feed( string message )
	{
		Hashtable parameters = new Hashtable();
		parameters[ "message"] = message;

		yield return StartCoroutine( facebookPlugin.SendHttpRequest( "me/feed", parameters, Facebook.HTTP_REQUEST_TYPE_POST ) );
		if ( facebookPlugin.isError() == true )
		{
			bError = true;
			yield break;
		}
	}
	
	IEnumerator Req_Feed( string message, string filePath )
	{
		System.GC.Collect();

		Hashtable parameters = new Hashtable();
		parameters["message"] = message;
		// The whole image file is read into memory and sent as one multipart field. A missing file
		// is recorded as an error here, before any request is sent.
		if ( File.Exists( filePath ) == false )
		{
			bError = true;
			yield break;
		}
		byte[] uploadImage = File.ReadAllBytes( filePath );
		parameters["upload_image.png"] = uploadImage;

		// Photo posts go to me/photos, with the message sent as a field next to the image bytes.
		yield return StartCoroutine( facebookPlugin.SendHttpRequest( "me/photos", parameters, Facebook.HTTP_REQUEST_TYPE_POST, true ) );
		if ( facebookPlugin.isError() == true )
		{
			bError = true;
			yield break;
		}

		parameters = null;
		System.GC.Collect();
	}
	
	/// <summary>
	/// Posts a link entry to me/feed from the five values given to
	/// CreateRequestInvitationWithThumbnail. The values are passed through unchecked.
	/// </summary>
	IEnumerator Req_FeedWithThumbnail( string picture, string link, string name, string caption, string description )
	{
		Hashtable parameters = new Hashtable();
		parameters["picture"] = picture;
		parameters["link"] = link;
		parameters["name"] = name;
		parameters["caption"] = caption;
		parameters["description"] = description;

		yield return StartCoroutine( facebookPlugin.SendHttpRequest( "me/feed", parameters, Facebook.HTTP_REQUEST_TYPE_POST ) );
		if ( facebookPlugin.isError() == true )
		{
			bError = true;
			yield break;
		}
	}

	/// <summary>
	/// Goes through GetSharedFacebookInstance, so it can be called before any TALRORAFacebook
	/// object exists.
	/// </summary>
	public static bool IsLogin()
	{
		return GetSharedFacebookInstance().IsLogin();
	}

	public bool isError()
	{
		return(bError);
	}
}
