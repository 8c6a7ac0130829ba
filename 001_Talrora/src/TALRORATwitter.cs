using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#if UNITY_IOS || UNITY_ANDROID
using Talrora;
using Talrora.Net;
#endif

public class TALRORATwitter : MonoBehaviour
{
   #if UNITY_IOS || UNITY_ANDROID 
	private bool bError = false;

	public enum ConnectingStatus
	{
		None = 0,
		Start,
		Wait,
		End
	}
	ConnectingStatus nConnectingStatus = ConnectingStatus.None;

	public enum RequestType
	{
		Login,
		Logout,
		GetFollowers,
		Invitation,
		InvitationWithImage,
		InvitationWithRawImage,
		Update,
	}
	RequestType nRequestType = RequestType.Login;

	static Twitter twitterPlugin = null;

	public delegate void DidConnectionCompletedDelegate(TALRORATwitter twitter);
	DidConnectionCompletedDelegate didConnectionCompletedDelegate;

	List<string> friendIdList;
	Hashtable friendIdToScreenNameTable;

	string reqFeedMessage;
	string reqFeedImageFilePath;
	byte[] reqFeedImages;

	Hashtable resAccountInfo;

	Talrora.Net.roc_tw_fb_player_list rocTwFbPlayerList;
	Talrora.Net.roc_friend_player_info rocFriendPlayerInfo;

	public SaveData_FriendList gameFriendList = null;
	public static void Create(RequestType nRequestType_, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
	{
		GameObject talroraTwitter = new GameObject("TALRORATwitter");
		TALRORATwitter script = talroraTwitter.AddComponent<TALRORATwitter>();
		script.Init(nRequestType_, _didConnectionCompletedDelegate);
	}

	public static void Create(RequestType nRequestType_, string _reqFeedMessage, string _reqFeedImageFilePath = "", DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
	{
		GameObject talroraTwitter = new GameObject("TALRORATwitter");
		TALRORATwitter script = talroraTwitter.AddComponent<TALRORATwitter>();
		script.Init(nRequestType_, _didConnectionCompletedDelegate);
		script.reqFeedMessage = _reqFeedMessage;
		script.reqFeedImageFilePath = _reqFeedImageFilePath;
	}
	public static void Create(RequestType nRequestType_, string _reqFeedMessage, byte[] _reqFeedImageFile, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
	{
		GameObject talroraTwitter = new GameObject("TALRORATwitter");
		TALRORATwitter script = talroraTwitter.AddComponent<TALRORATwitter>();
		script.Init(nRequestType_, _didConnectionCompletedDelegate);
		script.reqFeedMessage = _reqFeedMessage;
		script.reqFeedImages = _reqFeedImageFile;
	}

	public void Init(RequestType nRequestType_, DidConnectionCompletedDelegate _didConnectionCompletedDelegate = null)
	{
		bError = false;
		nRequestType = nRequestType_;
		didConnectionCompletedDelegate = _didConnectionCompletedDelegate;

		GetSharedTwitterInstance();
	}

	public static Twitter GetSharedTwitterInstance()
	{
		if(twitterPlugin == null)
		{
			twitterPlugin = new Twitter();
			twitterPlugin.init(ClientDefine.twitterConsumerKey, ClientDefine.twitterConsumerSecret, ClientDefine.twitterCallbackUrl, ClientDefine.twitterKeychainName);
		}
		return twitterPlugin;
	}

	void Start()
	{
		UICamera.allowInput = false;
		StartCoroutine(Req(nRequestType));
	}

	void Update()
	{
		if (nConnectingStatus == ConnectingStatus.End) {
			UICamera.allowInput = true;
			DestroyObject(gameObject);
			return;
		}
	}

	private IEnumerator Req(RequestType nRequestType_)
	{
		if (!Reachability.IsReachable()) {
			bError = true;

			PopUpWindowFactory.CreateOkLocalize("CONNECTION_ERROR_000", () => {
				nConnectingStatus = ConnectingStatus.End;

				UICamera.allowInput = false;
				Fade.SharedInstance.Out(0.5f, () => {
					TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title", null);
				});
			}, false);
			yield break;
		}

		switch (nRequestType_) {
		case RequestType.Login:
			{
				nConnectingStatus = ConnectingStatus.Start;
				yield return StartCoroutine(Req_Login());

				if (didConnectionCompletedDelegate != null) {
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
			}
			break;

		case RequestType.Logout: 
			{
				nConnectingStatus = ConnectingStatus.Start;
				yield return StartCoroutine(Req_Logout());
				
				if (didConnectionCompletedDelegate != null) {
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
			}
			break;

		case RequestType.GetFollowers:
			{
				nConnectingStatus = ConnectingStatus.Start;
				if (!isError()) {
					yield return StartCoroutine(Req_Login());
				}
				if (!isError()) {
					yield return StartCoroutine(Req_GetFollowers());
				}
				if (didConnectionCompletedDelegate != null) {
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
			}
			break;

		case RequestType.Invitation:
			{
				nConnectingStatus = ConnectingStatus.Start;
				if (!isError()) {
					yield return StartCoroutine(Req_Login());
				}
				if (!isError()) {
					yield return StartCoroutine(Req_Tweet(reqFeedMessage));
				}
				if (didConnectionCompletedDelegate != null) {
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
			}
			break;

		case RequestType.InvitationWithImage:
			{
				nConnectingStatus = ConnectingStatus.Start;
				if (!isError()) {
					yield return StartCoroutine(Req_Login());
				}
				if (!isError()) {
					yield return StartCoroutine(Req_Tweet(reqFeedMessage, reqFeedImageFilePath));
				}
				if (didConnectionCompletedDelegate != null) {
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
			}
			break;

		case RequestType.InvitationWithRawImage:
			{
				nConnectingStatus = ConnectingStatus.Start;
				if (!isError()) {
					yield return StartCoroutine(Req_Login());
				}
				if (!isError()) {
					yield return StartCoroutine(Req_Tweet(reqFeedMessage, reqFeedImages));
				}
				if (didConnectionCompletedDelegate != null) {
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
			}
			break;

		case RequestType.Update:
			{
				nConnectingStatus = ConnectingStatus.Start;

				if (!isError()) {
					yield return StartCoroutine(Req_Login());
				}

				if (!isError()) {
					yield return StartCoroutine(Req_GetFollowers());
				}

				if (!isError()) {
					yield return StartCoroutine(Req_Register());
				}

				if (didConnectionCompletedDelegate != null) {
					didConnectionCompletedDelegate(this);
				}
				nConnectingStatus = ConnectingStatus.End;
			}
			break;

		default:break;
		}
	}

	bool bWaitDialogClose = false;
	bool bUpdateAccount = false;

	private IEnumerator Req_Login()
	{
		System.GC.Collect();

		twitterPlugin.signIn();
		Twitter.LoginStatus nLoginWork;

		do{
			nLoginWork = twitterPlugin.getLoginWork();
			yield return null;
		}while(nLoginWork == Twitter.LoginStatus.Start);

		if (nLoginWork != Twitter.LoginStatus.Login) {
			bError = true;
		}

		System.GC.Collect();
	}

	private IEnumerator Req_Logout()
	{
	    twitterPlugin.signOut();
		Twitter.LoginStatus nLoginWork;
		
		do{
			nLoginWork = twitterPlugin.getLoginWork();
			yield return null;
		}while(nLoginWork == Twitter.LoginStatus.Start);

		SaveDataManager.SaveData.snsAccountInfo.clearTwitterAccountInfo();

		SaveDataManager.Save();
	}

	private IEnumerator Req_GetFollowers()
	{
		friendIdList = new List<string>();
		friendIdToScreenNameTable = new Hashtable();

		string cursor = "-1";
		do {
			Hashtable parameters = new Hashtable();
			parameters["cursor"] = cursor;

			yield return StartCoroutine(twitterPlugin.SendHttpRequest("https://api.twitter.com/1.1/friends/ids.json", parameters, 1, false));
			if (twitterPlugin.isError()) {
				bError = true;
				yield break;
			}

			Hashtable table = (Hashtable)MiniJSON.JsonDecode(twitterPlugin.responseJsonData);
			ArrayList idList = (ArrayList)(table["ids"]);

			cursor = System.Convert.ToString(table["next_cursor_str"]);

			int divide_unit = 100;
			int divide_count = (int)System.Math.Ceiling((double)idList.Count / (double)divide_unit);
			for (int n = 0; n < divide_count; n++)
			{
				parameters = new Hashtable();

				parameters["user_id"] = string.Empty;

				bool bFirstItem = true; 
				for (int m = 0; m < divide_unit; m++) {
					int index = n * divide_unit + m;
					if (idList.Count <= index) break;

					string id = System.Convert.ToString(idList[index]);

					if (!bFirstItem) {
						parameters["user_id"] = (string)parameters["user_id"] + ",";
					}
					else {
						bFirstItem = false;
					}

					parameters["user_id"] = (string)parameters["user_id"] + id;
				}
			
				yield return StartCoroutine(twitterPlugin.SendHttpRequest("https://api.twitter.com/1.1/friendships/lookup.json", parameters, 1, false));
				if (twitterPlugin.isError()) {
					bError = true;
					yield break;
				}
				
				ArrayList list = (ArrayList)MiniJSON.JsonDecode(twitterPlugin.responseJsonData);

				foreach (Hashtable friendInfo in list)
				{
					ArrayList connections = (ArrayList)friendInfo["connections"];
					if (connections.Contains("following") && connections.Contains("followed_by"))
					{
						friendIdList.Add(System.Convert.ToString(friendInfo["id_str"]));
						friendIdToScreenNameTable.Add(System.Convert.ToString(friendInfo["id_str"]), System.Convert.ToString(friendInfo["screen_name"]));
					}
				}
			}
		} while ("0" != cursor);

		foreach (string id in friendIdList)
		{
			DebugTraceLine.TraceLine("tw following followedby : " + id);
		}
	}

	private IEnumerator Req_AccountInfo()
	{
		resAccountInfo = null;
		Hashtable parameters = new Hashtable();
		yield return StartCoroutine(twitterPlugin.SendHttpRequest("https://api.twitter.com/1.1/account/verify_credentials.json", parameters, 1, false));
		if (twitterPlugin.isError()) {
			bError = true;
			yield break;
		}

		resAccountInfo = (Hashtable)MiniJSON.JsonDecode(twitterPlugin.responseJsonData);

		if (!resAccountInfo.ContainsKey("id")) {
			bError = true;
			yield break;
		}	
	}

	private IEnumerator Req_RegisterAccount()
	{
		ReqRegisterTwitter reqRegisterTwitter = (ReqRegisterTwitter)TalroraNetCommand.REQ_REGISTER_TWITTER.ToRequest();
		reqRegisterTwitter.twitter_id = System.Convert.ToString(resAccountInfo["id"]);
		yield return StartCoroutine(Req(reqRegisterTwitter));
		
		if (bError) {
			ServerResultCode resultCode = reqRegisterTwitter.Response.ResultCode;
			if (resultCode == ServerResultCode.ERROR_TWFB_OTHER_REGISTER) {
				bError = false;
			
				bWaitDialogClose = true;
				PopUpWindowFactory.CreateYesNo(string.Format(Localization.instance.Get("FRIENDLIST_013")), () => {
					bUpdateAccount = true;
					bWaitDialogClose = false;
				}, () => {
					bUpdateAccount = false;
					bWaitDialogClose = false;
				}, false);
				while (bWaitDialogClose) {
					yield return null;
				}

				if (bUpdateAccount) {
					yield return StartCoroutine(Req_UpdateAccount());
				}
				else {
					bError = true;
				}
			}
			else if (resultCode == ServerResultCode.ERROR_TWFB_NOT_REGISTER) {
				yield break;
			}
			else {
				yield break;	
			}
		}
	}
	private IEnumerator Req_UpdateAccount()
	{
		ReqUpdateTwitter reqUpdateTwitter = (ReqUpdateTwitter)TalroraNetCommand.REQ_UPDATE_TWITTER.ToRequest();
		reqUpdateTwitter.twitter_id = System.Convert.ToString(resAccountInfo["id"]);
		yield return StartCoroutine(Req(reqUpdateTwitter));
		
		if (bError) {
			yield break;
		}
	}

	private IEnumerator Req_GetFriendPlayerInfo(uint playerId)
	{
		rocFriendPlayerInfo = null;
		ReqGetFriendPlayerInfo reqGetFriendPlayerInfo = (ReqGetFriendPlayerInfo)TalroraNetCommand.REQ_GET_FRIEND_PLAYER_INFO.ToRequest();
		reqGetFriendPlayerInfo.target_player_id = playerId;
		
		yield return StartCoroutine(Req(reqGetFriendPlayerInfo));
		
		if (bError) {
			yield break;
		}
		rocFriendPlayerInfo = (roc_friend_player_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_friend_player_info);
	}

	private IEnumerator Req_SelectPlayerList()
	{
		rocTwFbPlayerList = null;
		gameFriendList = null;

		if (0 >= friendIdList.Count) {
			yield break;
		}
					
		string twitterIdsCsv = string.Empty;
		
		bool bFirstItem = true; 
		for (int n = 0; n < friendIdList.Count; n++) {
			string id = System.Convert.ToString(friendIdList[n]);
			
			if (!bFirstItem) {
				twitterIdsCsv += ",";
			}
			else {
				bFirstItem = false;
			}
			
			twitterIdsCsv += id;
		}
		
		ReqSelectTwitterPlayerList reqSelectTwitterPlayerList = (ReqSelectTwitterPlayerList)TalroraNetCommand.REQ_SELECT_TWITTER_PLAYER_LIST.ToRequest();
		reqSelectTwitterPlayerList.twitter_ids = twitterIdsCsv;
		yield return StartCoroutine(Req(reqSelectTwitterPlayerList));
		
		if (bError) {
			ServerResultCode resultCode = reqSelectTwitterPlayerList.Response.ResultCode;
			if (resultCode == ServerResultCode.ERROR_TWFB_NO_REGISTER) {
				bError = false;
				yield break;
			}
			else {
				yield break;
			}
		}

		rocTwFbPlayerList = (roc_tw_fb_player_list)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_tw_fb_player_list);
		
		gameFriendList = new SaveData_FriendList();
		
		for (int n = 0, len = rocTwFbPlayerList.roc_tw_fb_player_info.Length; n < len; n++) {
			uint playerId = rocTwFbPlayerList.roc_tw_fb_player_info[n].player_id;

			if (playerId == ReqApiBase.CurrentPlayerID) {
				continue;
			}

			string accountId = rocTwFbPlayerList.roc_tw_fb_player_info[n].account_id;

			yield return StartCoroutine(Req_GetFriendPlayerInfo(playerId));
			if (rocFriendPlayerInfo == null) {
				continue;
			}

			string playerName = rocFriendPlayerInfo.player_name;
			int townLevel = rocFriendPlayerInfo.town_level;
			
			string displayName = System.Convert.ToString(friendIdToScreenNameTable[accountId]);
			
			gameFriendList.addFriendInfoByTwitter(playerId, playerName, townLevel, accountId, displayName);
		}
		bError = false;
	}

	private IEnumerator Req_Register()
	{
		yield return StartCoroutine(Req_AccountInfo());
		if (isError()) {
			yield break;
		}

		if (SaveDataManager.SaveData.snsAccountInfo.twitterId == null || string.Compare(SaveDataManager.SaveData.snsAccountInfo.twitterId, System.Convert.ToString(resAccountInfo["id"])) != 0) {
			yield return StartCoroutine(Req_RegisterAccount());
		}
		if (isError()) {
			yield break;
		}

		updateSaveData_SnsAccountInfo(System.Convert.ToString(resAccountInfo["id"]), System.Convert.ToString(resAccountInfo["screen_name"]));

		yield return StartCoroutine(Req_SelectPlayerList());
		if (isError()) {
			yield break;
		}

		updateSaveData_FriendList();
	}
	
	private void updateSaveData_SnsAccountInfo(string accountId, string displayName)
	{
		SaveDataManager.SaveData.snsAccountInfo.setTwitterAccountInfo(accountId, displayName);
		
		SaveDataManager.Save();
	}
	
	private void updateSaveData_FriendList()
	{
		Difference difference = new Difference();
		List<uint> gameFriendIdList = getGameFriendIdList();
		difference.check(SaveDataManager.SaveData.friendList.getFriendIdList().ToArray(), gameFriendIdList.ToArray());
		
		SaveDataManager.SaveData.friendList.removeFriendInfoByTwitter( Difference.toUIntList(difference.delete) );
		
		if (gameFriendList != null) {
			for (int n = 0, len = gameFriendList.getFriendCount(); n < len; n++) {
				SaveData_FriendList.Item item = gameFriendList.getFriendInfoByIndex(n);
				uint playerId = item.playerId;
				string playerName = item.playerName;
				int townLevel = item.townLevel;
				string twitterId = item.twitterId;
				string twitterDisplayName = item.twitterDisplayName;
				
				if (difference.add.Contains(playerId)) {
					int friendIndex = SaveDataManager.SaveData.friendList.getFriendInfoIndexByPlayerId(playerId);
					if (friendIndex != -1) {
						SaveDataManager.SaveData.friendList.updateFriendInfoByTwitter(friendIndex, playerName, townLevel, twitterId, twitterDisplayName);
					}
					else {
						SaveDataManager.SaveData.friendList.addFriendInfoByTwitter(playerId, playerName, townLevel, twitterId, twitterDisplayName);
					}
				}
				else {
					int friendIndex = SaveDataManager.SaveData.friendList.getFriendInfoIndexByPlayerId(playerId);
					if (friendIndex != -1) {
						SaveDataManager.SaveData.friendList.updateFriendInfoByTwitter(friendIndex, playerName, townLevel, twitterId, twitterDisplayName);
					}
				}
			}
		}

		SaveDataManager.Save();
	}

	private IEnumerator Req(ReqApiBase req)
	{
		bError = false;

		req.Connect(null, 1000);

		while (req.IsConnecting) {
			yield return null;
		}

		if (req.IsError) {
			bError = true;
			yield break;
		}
	}

	public List<uint> getGameFriendIdList()
	{
		List<uint> gameFriendIdList = new List<uint>();
		
		if (gameFriendList != null) {
			for (int n = 0, len = gameFriendList.getFriendCount(); n < len; n++) {
				SaveData_FriendList.Item item = gameFriendList.getFriendInfoByIndex(n);
				gameFriendIdList.Add(item.playerId);
			}
		}
		
		return gameFriendIdList;
	}

	private IEnumerator Req_Tweet(string message)
	{
		Hashtable parameters = new Hashtable();
		parameters["status"] = message;
		
		yield return StartCoroutine(twitterPlugin.SendHttpRequest("https://api.twitter.com/1.1/statuses/update.json", parameters, 2, false));
		if (twitterPlugin.isError()) {
			bError = true;
			yield break;
		}
	}

	private IEnumerator Req_Tweet(string message, string filePath)
	{
		System.GC.Collect();

		Hashtable parameters = new Hashtable();
		parameters["status"] = message;

		if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath)) {
			bError = true;
			yield break;
		}

		byte[] uploadImage = System.IO.File.ReadAllBytes(filePath);

		parameters["media_data[],upload_image.png"] = uploadImage;
		
		yield return StartCoroutine(twitterPlugin.SendHttpRequest("https://api.twitter.com/1.1/statuses/update_with_media.json", parameters, 2, true));
		
		if (twitterPlugin.isError()) {
			bError = true;
			yield break;
		}

		parameters = null;

		System.GC.Collect();
	}

	private IEnumerator Req_Tweet(string message, byte[] imageFile)
	{
		System.GC.Collect();

		Hashtable parameters = new Hashtable();
		parameters["status"] = message;

		parameters["media_data[],upload_image.png"] = imageFile;
		
		yield return StartCoroutine(twitterPlugin.SendHttpRequest("https://api.twitter.com/1.1/statuses/update_with_media.json", parameters, 2, true));
		
		if (twitterPlugin.isError()) {
			bError = true;
			yield break;
		}

		parameters = null;

		System.GC.Collect();
	}

	public static bool IsLogin()
	{
		return GetSharedTwitterInstance().IsLogin();
	}

	public bool isError()
	{
		return bError;
	}
#endif
}
