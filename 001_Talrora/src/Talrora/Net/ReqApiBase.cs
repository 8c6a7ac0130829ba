/*
 * Base request for the game's PHP API. A subclass supplies ApiName, IsSync and its own fields, and
 * this class turns all fields into a form-encoded body with a hash, or into a flat object array
 * through Pack and Unpack. Callers set Command and call Connect, which stamps player_id and queues
 * the request with TalroraRequestManager. ConnectToServer, given a host, fills the version fields,
 * validates them and starts the transfer through MCNetManager. DidLoad parses the reply, chooses
 * any error dialog or scene change, then reports through the stored delegate and calls finishProc;
 * IsConnecting and IsError track the current request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using MsgPack;
using Talrora.Net.Cache;

namespace Talrora.Net
{
	/// <summary>
	/// APIリクエストのベースクラス
	/// </summary>
	public class ReqApiBase
	{
		#region アクセサ

		/// <summary>
		/// デバッグフラグを取得、設定
		/// </summary>
		/// <value>0:本番 1:デバッグ</value>
		public int talrora_debug { get; set; }

		/// <summary>
		/// プレイヤーIDを取得、設定
		/// </summary>
		/// <value>0以上</value>
		public uint player_id { get; set; }

		/// <summary>
		/// アイテムバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint item_version_id { get; set; }

		/// <summary>
		/// プレイヤーバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint player_version_id { get; set; }

		/// <summary>
		/// キャラバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint chara_version_id { get; set; }

		/// <summary>
		/// 汎用バージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint localize_version_id { get; set; }

		/// <summary>
		/// サウンドバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint sound_version_id { get; set; }

		/// <summary>
		/// マップバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint map_version_id { get; set; }

		/// <summary>
		/// アプリバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public string app_version_id { get; set; }

		/// <summary>
		/// APIバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint api_version_id { get; set; }

		/// <summary>
		/// ガチャバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint gacha_version_id { get; set; }

		/// <summary>
		/// OSバージョン情報を取得、設定
		/// </summary>
		/// <value>0以上 バージョン確認</value>
		public uint os_version_id { get; set; }
		
		/// <summary>
		/// 現在のプレイヤーID
		/// </summary>
		public static uint CurrentPlayerID { get; set; }

		/// <summary>
		/// 現在の通信状態
		/// </summary>
		/// <value>true:通信中 false:通信終了</value>
		public bool IsConnecting { get; private set; }

		/// <summary>
		/// 通信結果が異常状態か
		/// </summary>
		/// <value>true:異常 false:正常</value>
		public bool IsError { get; private set; }

		/// <summary>
		/// リクエストコマンド
		/// </summary>
		public TalroraNetCommand Command { get; private set; }
		
		/// <summary>
		/// レスポンスパラメータ
		/// </summary>
		public TalroraNetResponse Response { get; private set; }

		/// <summary>
		/// ApiNameを取得する
		/// </summary>
		/// <value>アドレス</value>
		public virtual string ApiName
		{
			// Empty in the base, so a request without an override would post to host +
			// "/game/api/.php"; each subclass returns its endpoint name.
			get { return string.Empty; }
		}

		/// <summary>
		/// 送信時に同期するかどうか
		/// </summary>
		public virtual bool IsSync
		{
			// Sync requests get a sync tag from NetTag, and a transport failure in DidLoad shows
			// an error dialog and returns to the title; async ones only report the failure.
			get { return true; }
		}

		#endregion

		#region 継承メソッド

		/// <summary>
		/// 値に実数値の有無を確認する
		/// </summary>
		/// <returns>true:OK false:NG</returns>
		public virtual bool IsValid()
		{
			// Runs the checks in field order and stops at the first failure; app_version_id is the
			// only string and must be non-null and non-empty. Subclasses call this first and then
			// check their own fields.
			if(IsValid_int(talrora_debug, false) == false) return false;
			if(IsValid_uint(player_id, true) == false) return false;
			if(IsValid_uint(item_version_id, true) == false) return false;
			if(IsValid_uint(player_version_id, true) == false) return false;
			if(IsValid_uint(chara_version_id, true) == false) return false;
			if(IsValid_uint(localize_version_id, true) == false) return false;
			if(IsValid_uint(sound_version_id, true) == false) return false;
			if(IsValid_uint(map_version_id, true) == false) return false;
			if(IsValid_string(app_version_id, true) == false) return false;
			if(IsValid_uint(api_version_id, true) == false) return false;
			if(IsValid_uint(gacha_version_id, true) == false) return false;
			if(IsValid_uint(os_version_id, true) == false) return false;
			return true;
		}

		/// <summary>
		/// 値をURLとしてエンコードした文字列に変換する
		/// </summary>
		/// <returns>URLエンコードした文字列</returns>
		public virtual string ToURLQuery()
		{
			//	URLエンコードを返す	
			var sb = new StringBuilder();
			// Nothing is appended, so the base query string is empty; the POST path in this class
			// does not use it.
			return sb.ToString();
		}

		/// <summary>
		/// 値をPOSTに使うデータに変換する
		/// </summary>
		/// <returns>POSTデータ</returns>
		public virtual string ToPostData()
		{
			//	POSTデータを返す
			var sb = new StringBuilder();
			// Fields appear in the same order as Pack, and numbers use their default decimal
			// ToString; only app_version_id goes through EscapeURL.
			sb.Append("talrora_debug=" + talrora_debug);
			sb.Append("&player_id=" + player_id);
			sb.Append("&item_version_id=" + item_version_id);
			sb.Append("&player_version_id=" + player_version_id);
			sb.Append("&chara_version_id=" + chara_version_id);
			sb.Append("&localize_version_id=" + localize_version_id);
			sb.Append("&sound_version_id=" + sound_version_id);
			sb.Append("&map_version_id=" + map_version_id);
			// EscapeURL reads the UTF-8 bytes of the value, so this depends on app_version_id
			// being non-null; ConnectToServer sets and validates it before building the body.
			sb.Append("&app_version_id=" + EscapeURL(app_version_id));
			sb.Append("&api_version_id=" + api_version_id);
			sb.Append("&gacha_version_id=" + gacha_version_id);
			sb.Append("&os_version_id=" + os_version_id);
			return sb.ToString();
		}

		/// <summary>
		/// 値をパックした配列を返す
		/// </summary>
		/// <returns>パックした配列</returns>
		public virtual object[] Pack()
		{
			// Slot order here is a contract with Unpack. Base fields take slots 0 to 11 and
			// subclasses append theirs after, so reordering either side shifts every later field.
			var objList = new List<object>();
			objList.Add(talrora_debug);
			objList.Add(player_id);
			objList.Add(item_version_id);
			objList.Add(player_version_id);
			objList.Add(chara_version_id);
			objList.Add(localize_version_id);
			objList.Add(sound_version_id);
			objList.Add(map_version_id);
			objList.Add(app_version_id);
			objList.Add(api_version_id);
			objList.Add(gacha_version_id);
			objList.Add(os_version_id);
			return objList.ToArray();
		}

		/// <summary>
		/// パック済み配列をアンパックする
		/// </summary>
		/// <param name="obj">アンパックしたい配列</param>
		public virtual void Unpack(object[] obj, ref int count)
		{
			// count is the next slot to read and advances past each field, so after this call it
			// points at the first subclass slot (12 when starting from 0).
			talrora_debug = Convert.ToInt32(obj[count++]);
			player_id = Convert.ToUInt32(obj[count++]);
			item_version_id = Convert.ToUInt32(obj[count++]);
			player_version_id = Convert.ToUInt32(obj[count++]);
			chara_version_id = Convert.ToUInt32(obj[count++]);
			localize_version_id = Convert.ToUInt32(obj[count++]);
			sound_version_id = Convert.ToUInt32(obj[count++]);
			map_version_id = Convert.ToUInt32(obj[count++]);
			// The string slot is expected as raw UTF-8 bytes. Any other object, including null,
			// gives an empty app_version_id, and count still advances so the following fields stay
			// aligned.
			if (obj[count] is byte[])
			{
				Encoding utf8 = Encoding.UTF8;
				app_version_id = utf8.GetString(obj[count++] as byte[]);
			}
			else
			{
				app_version_id = String.Empty;
				count++;
			}
			api_version_id = Convert.ToUInt32(obj[count++]);
			gacha_version_id = Convert.ToUInt32(obj[count++]);
			os_version_id = Convert.ToUInt32(obj[count++]);
		}
		#endregion

		#region ユーティリティー

		/// <summary>
		/// 値が文字列に入っているかをチェック
		/// </summary>
		/// <param name="str">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_string(string str, bool bRequired)
		{
			// When not required, any string passes, including null; when required, null and ""
			// both fail.
			if (bRequired == false) return true;
			return string.IsNullOrEmpty(str) == false;
		}
		
		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_sbyte(sbyte value, bool bRequired, sbyte min = sbyte.MinValue, sbyte max = sbyte.MaxValue)
		{
			// Inclusive range test. The defaults span the whole type, so only an explicit min or
			// max narrows it.
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_byte(byte value, bool bRequired, byte min = byte.MinValue, byte max = byte.MaxValue)
		{
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_char(char value, bool bRequired, char min = char.MinValue, char max = char.MaxValue)
		{
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_short(short value, bool bRequired, short min = short.MinValue, short max = short.MaxValue)
		{
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_ushort(ushort value, bool bRequired, ushort min = ushort.MinValue, ushort max = ushort.MaxValue)
		{
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_int(int value, bool bRequired, int min = int.MinValue, int max = int.MaxValue)
		{
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_uint(uint value, bool bRequired, uint min = uint.MinValue, uint max = uint.MaxValue)
		{
			// Used for every uint field; ReqBuySeed passes 0 and 1 to limit exchange_flag.
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_long(long value, bool bRequired, long min = long.MinValue, long max = long.MaxValue)
		{
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_ulong(ulong value, bool bRequired, ulong min = ulong.MinValue, ulong max = ulong.MaxValue)
		{
			return (value >= min && value <= max);
		}

		/// <summary>
		/// 値が値の範囲に入っているかをチェック
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="bRequired">必須かどうか</param>
		/// <param name="min">最小値 省略で下限値</param>
		/// <param name="max">最大値 省略で上限値</param>
		/// <returns>チェック結果</returns>
		protected bool IsValid_float(float value, bool bRequired, float min = float.MinValue, float max = float.MaxValue)
		{
			return (value >= min && value <= max);
		}
		#endregion

		#region メソッド

		/// <summary>
		/// サーバーとの接続を開始する。接続確立後、DidLoadが呼ばれる
		/// </summary>
		/// <param name="_didLoad">通信処理完了を受け取るdelegate</param>
		/// <param name="priority">通信優先順位</param>
		public void Connect(Action<bool, TalroraNetResponse> _didLoad = null, int priority = 1000)
		{
			// The delegate is stored before the server check, so both the early failure path and
			// DidLoad report to it; this replaces any delegate set earlier through SetDelegate.
			didLoad = _didLoad;
			IsConnecting = true;
			IsError = false;
			// With no API server the request is never queued. Pending requests stop, and once the
			// dialog closes the request is marked failed, the callback gets (true, null), the
			// async queue is saved and then cleared, and the game goes to Scene_Boot.
			if (string.IsNullOrEmpty(TalroraApp.SharedInstance.VersionManager.GetApiServer()))
			{
				TalroraRequestManager.SharedInstance.StopRequest();
				PopUpWindowFactory.CreateOkLocalize("CONNECTION_ERROR_000", () =>
				                                   {
					IsConnecting = false;
					IsError = true;
					if (_didLoad != null)
						_didLoad(true, null);
					TalroraRequestManager.SharedInstance.SaveAsyncQueue();
					TalroraRequestManager.SharedInstance.ClearAsyncQueue();
					TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Boot");
				}, false);
				return;
			}
			// Each queued request goes out with talrora_debug 0 and the player id from the static
			// CurrentPlayerID, overwriting whatever the caller set.
			talrora_debug = 0;
			player_id = CurrentPlayerID;
			// Subclass hook, run once per Connect call before queuing; ReqBuyObject counts
			// purchases here.
			ConnectPreprocess();
			TalroraRequestManager.SharedInstance.EnqueueConnect(this, priority);
		}

		/// <summary>
		/// サーバーへ接続を行う。接続確立後、didLoadが呼ばれる
		/// </summary>
		/// <param name="host">通信アドレス</param>
		/// <param name="didLoad">読み込み完了通知用delegate</param>
		public void ConnectToServer(string host, System.Action<MCNetConnection> didLoad)
		{
			//	値をセットする
			item_version_id = ( uint )TalroraApp.SharedInstance.VersionManager.GetRemoteVersion(VersionType.item);
			// Version fields are refreshed from the remote versions on every send, so values set
			// by the caller or restored by Unpack are replaced; os_version_id is fixed to 1.
			player_version_id = ( uint )TalroraApp.SharedInstance.VersionManager.GetRemoteVersion(VersionType.player);
			chara_version_id = ( uint )TalroraApp.SharedInstance.VersionManager.GetRemoteVersion(VersionType.chara);
			localize_version_id = ( uint )TalroraApp.SharedInstance.VersionManager.GetRemoteVersion(VersionType.localize);
			sound_version_id = ( uint )TalroraApp.SharedInstance.VersionManager.GetRemoteVersion(VersionType.sound);
			map_version_id = ( uint )TalroraApp.SharedInstance.VersionManager.GetRemoteVersion(VersionType.map);
			api_version_id = ( uint )TalroraApp.SharedInstance.VersionManager.GetRemoteVersion(VersionType.api);
			gacha_version_id = ( uint )TalroraApp.SharedInstance.VersionManager.GetRemoteVersion(VersionType.gacha);
			os_version_id = 1;
			// app_version_id is the two ClientVersion values joined with no separator.
			app_version_id = ClientVersion.CurrentVersion.ToString() + ClientVersion.AndroidVersion.ToString();
			//	IDが異常な場合は、接続せず終了
			if (IsValid() == false)
			{
				// didLoad in this method is the MCNetConnection parameter, which hides the field
				// of the same name. A failed validation reports null to it and sends nothing.
				IsConnecting = false;
				IsError = true;
				if (didLoad != null)
					didLoad(null);
				return;
			}

			//	通信開始
			var byteArray = Encoding.UTF8.GetBytes(ToPostDataWithHash());
			var tag = TalroraRequestManager.SharedInstance.NetTag(IsSync);
			// For example, ApiName "buy_seed" posts to host + "/game/api/buy_seed.php".
			var url = host + "/game/api/" + ApiName + ".php";
			var did = DownloadDataType.NetCommand.ToString();
			// The tag follows IsSync, but the network priority comes from
			// DownloadDataType.NetCommand, not from the priority given to Connect.
			var priority = DownloadDataType.NetCommand.GetNetPriority();
			MCNetManager.SharedInstance.StartConnect(tag, priority, url, byteArray, did, didLoad);
		}
		
		/// <summary>
		/// POSTデータにハッシュ値を付加する
		/// </summary>
		/// <returns>POSTデータ</returns>
		private string ToPostDataWithHash()
		{
			string post_data = ToPostData();
			
			// The three login commands hash with session id 0. All others read NewSessionID from
			// the cached ResultBase, so they depend on that cache being filled.
			string session_id = "&session_id=";
			if (Command == TalroraNetCommand.REQ_LOGIN_PLAYER_GID_UUID || Command == TalroraNetCommand.REQ_LOGIN_PLAYER_EMAIL
			    || Command == TalroraNetCommand.REQ_LOGIN_PLAYER_UDID)
				session_id += "0";
			else
				session_id += TalroraNetCache.SharedInstance.ResultBase.NewSessionID;
			// The hash input is the lowercased body, then "&session_id=" with its value, then a
			// fixed suffix. Only the hash is appended to the body, which keeps its original case
			// and never carries the session id part.
			string str = post_data.ToLower() + session_id + "YOUR_SECRET_KEY";
			string secret_key = "&secret_key=" + ToMD5HashString(str);
			return post_data + secret_key;
		}

		/// <summary>
		/// MD5 of the UTF-8 bytes as lowercase hex: the 16 digest bytes become a 32-character
		/// string, and byte 0x0A becomes "0a".
		/// </summary>
		private string ToMD5HashString(string source)
		{
			var md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
			var hashString = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				// x2は2桁16進数
				hashString.Append(hash[i].ToString("x2"));
			}
			
			return hashString.ToString();
		}

		/// <summary>
		/// 通信が終わったことを通知
		/// </summary>
		/// <param name="con">通信結果格納用の通信クラスインスタンス</param>
		/// <param name="finishProc">通信終了後に呼び出されるdelegate</param>
		public void DidLoad(MCNetConnection con, System.Action finishProc)
		{
			//	データが無い場合は同期、非同期の接続をリトライする
			if (con == null || con.IsError || con.ResponseData == null || con.ResponseData.Length <= 0)
			{
				// エラーの場合
				IsError = true;
				// A missing connection, a transport error or an empty body all count as failure
				// before any parsing.
				if (IsSync)
				{
					// On a sync failure the manager stops. After the dialog closes, the callback
					// gets (true, null) and finishProc runs. The async queue is then saved and
					// cleared, further saving and input are blocked, and a 0.5 second fade leads
					// to Scene_Title.
					TalroraRequestManager.SharedInstance.StopRequest();
					PopUpWindowFactory.CreateOkLocalize("CONNECTION_ERROR_000", () =>
					                                           {
						IsConnecting = false;
						if (didLoad != null)
							didLoad(IsError, null);
						finishProc();
						TalroraRequestManager.SharedInstance.SaveAsyncQueue();
						TalroraRequestManager.SharedInstance.ClearAsyncQueue();
						TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = false;
						UICamera.allowInput = false;
						Fade.SharedInstance.Out(0.5f, () =>
						                              {
							TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title");
						});
					}, false);
				}
				else
				{
					// An async failure reports (true, null) and finishes at once with no dialog.
					IsConnecting = false;
					if (didLoad != null)
						didLoad(IsError, null);
					finishProc();
				}
				return;
			}
			// Command is passed to the response parser together with the raw bytes.
			Response = new TalroraNetResponse(Command, con.ResponseData);
			
			// 強制的にエラーを無視する
			if (TalroraRequestManager.SharedInstance.IsForceIgnoreServerError)
			{
				// With the manager's force-ignore flag set, the reply is delivered as it is and
				// IsError keeps the false value set by Connect.
				IsConnecting = false;
				if (didLoad != null)
					didLoad(IsError, Response);
				finishProc();
				return;
			}
			// エラーコード判定
			bool ignore;
			// Codes in dialogIgnoreResults skip all the failure handling below but are still
			// reported with IsError true.
			ignore = IsIgnoreResult(Response.ResultCode);
			uint failure;
			failure = ServerResultCodeHelper.ToHexCode(ServerResultCode.FAILURE);
			// A reply fails only when every bit of the FAILURE code is also set in the numeric
			// result, that is (code & failure) == failure; a code sharing only some of those bits
			// counts as success.
			if ((ignore == false)
			    && (failure == (failure & Response.ResultBase.ResultCode)))
			{
				ServerDefine errorCodeStatus = ServerResultCodeHelper.ToType(Response.ResultCode);
				IsError = true;

				// Each branch reports through didLoad and then calls finishProc; the dialog
				// branches do both only after the player closes the dialog.
				switch (errorCodeStatus)
				{
				// Invalid player: after the dialog the queue is saved and cleared. If the store
				// URL is non-null it is opened and the application quits; with a null URL the
				// current scene stays.
				case ServerDefine.PLAYER_INVALID_ID:
					// iDの異常はストアの該当URLを開きアプリを終了させる
					TalroraRequestManager.SharedInstance.StopRequest();
					PopUpWindowFactory.CreateOk(ServerResultCodeHelper.ToErrorString(Response.ResultCode), () =>
					                                  {
						IsConnecting = false;
						if (didLoad != null)
							didLoad(IsError, Response);
						finishProc();
						TalroraRequestManager.SharedInstance.SaveAsyncQueue();
						TalroraRequestManager.SharedInstance.ClearAsyncQueue();
						TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = false;
						string str = TalroraApp.SharedInstance.VersionManager.GetStore();
						if (str != null)
						{
							Application.OpenURL(str);
							Application.Quit();
						}
					}, false);
					break;
					
				// These three codes share one path. It clears the async queue without saving it,
				// then fades to Scene_Boot for OBJECT_STATUS_BUILDING or to Scene_Title for the
				// other two.
				case ServerDefine.OBJECT_STATUS_BUILDING:
				case ServerDefine.OBJECT_STATUS_GROW:
				case ServerDefine.UNLOCK_TYPE_PRETTY_3:
					// ステータスの不一致等はタイトルに戻る
					TalroraRequestManager.SharedInstance.StopRequest();
					PopUpWindowFactory.CreateOk(ServerResultCodeHelper.ToErrorString(Response.ResultCode), () =>
					                                  {
						IsConnecting = false;
						if (didLoad != null)
							didLoad(IsError, Response);
						finishProc();
						TalroraRequestManager.SharedInstance.ClearAsyncQueue();
						TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = false;
						string nextScene = (errorCodeStatus == ServerDefine.OBJECT_STATUS_BUILDING ? "Scene_Boot" : "Scene_Title");
						UICamera.allowInput = false;
						Fade.SharedInstance.Out(0.5f, () =>
						                              {
							TalroraApp.SharedInstance.SceneManager.GoToScene(nextScene);
						});
					}, false);
					break;
					
				// Same save, clear and fade sequence as a sync transport failure, but the
				// destination is Scene_Boot.
				case ServerDefine.UNLOCK_TYPE_PRETTY_2:
					// キャラバージョン重複・app_version_id異常はオススメ画面に進む
					TalroraRequestManager.SharedInstance.StopRequest();
					PopUpWindowFactory.CreateOk(ServerResultCodeHelper.ToErrorString(Response.ResultCode), () =>
					                                  {
						IsConnecting = false;
						if (didLoad != null)
							didLoad(IsError, Response);
						finishProc();
						TalroraRequestManager.SharedInstance.SaveAsyncQueue();
						TalroraRequestManager.SharedInstance.ClearAsyncQueue();
						TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = false;
						UICamera.allowInput = false;
						Fade.SharedInstance.Out(0.5f, () =>
						                              {
							TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Boot");
						});
					}, false);
					break;
					
				// Shows the server's message but keeps the request manager running and stays on
				// the current scene.
				case ServerDefine.OBJECT_STATUS_SET:
					// 置けない場合のエラー
					PopUpWindowFactory.CreateOk(ServerResultCodeHelper.ToErrorString(Response.ResultCode), () =>
					                                  {
						IsConnecting = false;
						if (didLoad != null)
							didLoad(IsError, Response);
						finishProc();
					}, false);
					break;

				// Reported with IsError true and no dialog, the same as the default case.
				case ServerDefine.UNLOCK_TYPE_PRETTY_5:
					IsConnecting = false;
					if (didLoad != null)
						didLoad(IsError, Response);
					finishProc();
					break;
					
				default:
					IsConnecting = false;
					if (didLoad != null)
						didLoad(IsError, Response);
					finishProc();
					break;
				}
			}
			else
			{
				// Success path: IsError stays false unless the code was in the ignore list.
				if (ignore)
				{
					IsError = true;
				}
				IsConnecting = false;
				if (didLoad != null)
					didLoad(IsError, Response);
				finishProc();
			}
		}
		
		/// <summary>
		/// 通信コマンドを設定
		/// </summary>
		/// <param name="cmd">通信コマンド</param>
		public void SetCommand(TalroraNetCommand cmd)
		{
			// Command picks the session id rule in ToPostDataWithHash and goes to the response
			// parser, so set it before Connect.
			Command = cmd;
		}

		/// <summary>
		/// 通信済みメッセージを受け取る用の通知先を設定
		/// </summary>
		/// <param name="del">通信完了通知先</param>
		public void SetDelegate(System.Action<bool, TalroraNetResponse> del)
		{
			// Connect overwrites this with its own argument, so it only takes effect after Connect
			// or for requests not started through Connect.
			didLoad = del;
		}
		#endregion

		/// <summary>
		/// 通信前の事前設定
		/// </summary>
		protected virtual void ConnectPreprocess()
		{
		}

		/// <summary>
		/// 文字列をURLエンコードする
		/// </summary>
		/// <returns>URLエンコードした文字列</returns>
		/// <param name="str">エンコードしたい文字列</param>
		protected string EscapeURL(string str)
		{
			// Works on UTF-8 bytes. A space becomes '+'; ASCII letters, digits, '-', '_' and '.'
			// are kept; every other byte becomes % plus two lowercase hex digits, so "1.0 β"
			// becomes "1.0+%ce%b2".
			var sb = new System.Text.StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(str))
			{
				if (b == 32)
					sb.Append('+');
				else if (('0' <= b && b <= '9')
				         || ('A' <= b && b <= 'Z')
				         || ('a' <= b && b <= 'z')
				         || b == '-' || b == '_' || b == '.')
					sb.Append((char)b);
				else
					sb.Append("%" + b.ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// 無視するエラーコードかどうか
		/// </summary>
		/// <param name="res">エラーコードを含んだ値</param>
		/// <returns>true:無視する false:無視しない</returns>
		private bool IsIgnoreResult(ServerResultCode res)
		{
			// Linear search over the five codes in dialogIgnoreResults.
			foreach ( var ignoreResult in dialogIgnoreResults )
			{
				if ( ignoreResult == res )
				{
					return true;
				};
			};
			return false;
		}

		/// <summary>
		/// Completion callback set by Connect or SetDelegate. It receives IsError and the parsed
		/// response, or null when nothing was parsed.
		/// </summary>
		private System.Action<bool, TalroraNetResponse> didLoad;	//!< 通信結果受け取り用

		/// <summary>
		/// Results for which DidLoad shows no dialog and changes no scene, leaving handling to the
		/// callback with IsError set.
		/// </summary>
		private readonly ServerResultCode[] dialogIgnoreResults = new ServerResultCode[] // エラー表示を行わないエラーコード
			{
				ServerResultCode.ERR_ACCOUNT_MISMATCH,	//	ゲストアカウント不一致
				ServerResultCode.ERROR_MAINTENANCE,		//	メンテナンス中
				ServerResultCode.ERROR_TWFB_OTHER_REGISTER,	//	他端末引き継ぎ登録中
				ServerResultCode.ERROR_TWFB_NOT_REGISTER,	//	引き継ぎ登録していない？
				ServerResultCode.ERROR_TWFB_NO_REGISTER,	//	引き継ぎ登録していない？
			};
	}
}
