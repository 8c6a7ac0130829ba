using MsgPack;
using MeldavelMC.Unity;
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Text;
using MeldavelMC.Unity.IO;
using Ionic.Zlib;

namespace Talrora.Net
{
	//---------------
	public class tm_version_list : IMsgPack
	{
		public tm_version_list_list[] items;

		public void Parse( object[] obj )
		{
			items = MsgPackHelper.ParseArrayList<tm_version_list_list>( obj );
		}

		public tm_version_list_list GetCurrentVersion()
		{
			foreach( tm_version_list_list item in items )
			{
				if ( item.app == ClientVersion.CurrentVersion )
				{
					return item;
				}
			}
			return null;
		}
	}

	//------------------
	//アプリ用のバージョン数値を格納する
	//バージョンはclientVersion.csに記述

	public class tm_version_list_list : IMsgPack
	{
		public int app;
		public int api;
		public string host_api;
		public string host_cdn;
		public string ios_store_url;
		public string android_store_url;
		public int item;
		public int player;
		public int chara;
		public int localize;
		public int sound;
		public int map;
		public int gacha;
		public int ios;
		public int android;

		public void Parse( object[] obj )
		{
			app = System.Convert.ToInt32( obj[ 0 ] );
			api = System.Convert.ToInt32( obj[ 1 ] );
			host_api = System.Text.Encoding.UTF8.GetString( obj[ 2 ] as byte[] );
			host_cdn = System.Text.Encoding.UTF8.GetString( obj[ 3 ] as byte[] );
			ios_store_url = System.Text.Encoding.UTF8.GetString( obj[ 4 ] as byte[] );
			android_store_url = System.Text.Encoding.UTF8.GetString( obj[ 5 ] as byte[] );
			item = System.Convert.ToInt32( obj[ 6 ] );
			player = System.Convert.ToInt32( obj[ 7 ] );
			chara = System.Convert.ToInt32( obj[ 8 ] );
			localize = System.Convert.ToInt32( obj[ 9 ] );
			sound = System.Convert.ToInt32( obj[ 10 ] );
			map = System.Convert.ToInt32( obj[ 11 ] );
			gacha = System.Convert.ToInt32( obj[ 12 ] );
			ios = System.Convert.ToInt32( obj[ 13 ] );
			android = System.Convert.ToInt32( obj[ 14 ] );
		}
		
		//指定されたタイプのバージョンにアクセスする
		public int GetVersion(VersionType type){
			switch( type )
			{
				case VersionType.item: { return item; }
				case VersionType.player: { return player; }
				case VersionType.chara: { return chara; }
				case VersionType.localize: { return localize; }
				case VersionType.sound: { return sound; }
				case VersionType.map: { return map; }
				case VersionType.api: { return api; }
				case VersionType.gacha: { return gacha; }
				case VersionType.ios: { return ios; }
				case VersionType.android: { return android; }
				default:
				{
					return 0;
				}
			}
		}

		//貯めれるだけ
		public object[] Pack()
		{
			System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
			list.Add( app );
			list.Add( api );
			list.Add( host_api );
			list.Add( host_cdn );
			list.Add( ios_store_url );
			list.Add( android_store_url );
			list.Add( item );
			list.Add( player );
			list.Add( chara );
			list.Add( localize );
			list.Add( sound );
			list.Add( map );
			list.Add( gacha );
			list.Add( ios );
			list.Add( android );
			return list.ToArray();
		}
	}

	//----------------
	//バージョン管理クラス

	public class VersionManager{
		private readonly string NET_TAG = "Version";

		//-----------アクセッサ

		//--パスアクセザ
		public string VersionPath{
			get; 
			private set;
		}

		//ローカルのバージョン情報
		public tm_version_list_list LocalVersions
		{
			get;
			private set;
		}
		
		//リモートのバージョン情報
		public tm_version_list_list RemoteVersions
		{
			get;
			private set;
		}

		//ダウンロード中かどうか
		public bool IsConnecting 
		{
			get;
			private set;
		}

		//エラー状態かどうか
		public bool IsError
		{
			get;
			private set;
		}

		//バージョンファイルのURL
		public string VersionUrl {
			get {
				return "https://app.game.example/data/common/version.dat";
			}
		}
		
		public bool IsCdnError {
			get;
			set;
		}

		//----------------
		//コンストラクタ

		public VersionManager (){
			VersionPath = MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash ("version");
			LoadLocalVersion ();
		}

		//リモートバージョンをサーバからダウンロードしてくる
		public void DownloadVersionFile(Action<bool> _didLoad = null)
		{
			IsError = false;
			IsConnecting = true;
			string DownloadURL = VersionUrl +"?a=" +MCSystem.GetUnixTimeNow().ToString();
			MCNetManager.SharedInstance.StartConnectGet(NET_TAG, DownloadDataType.JsonFile.GetNetPriority(), DownloadURL,DownloadDataType.JsonFile.ToString(),(MCNetConnection connection ) =>
            {
            	IsConnecting = false;
                IsError = connection.IsError;
    			if (!IsError) 
    			{
				    try
				    {
				        var data = connection.ResponseData;
                        // 復号1
                        data = MCEncryptHelper.DecryptData( ClientDefine.TDesKey, data );
                        // 解凍
                        data = ZlibStream.UncompressBuffer( data );
                        // in to msgpack
                        var tm_vl = MsgPackHelper.Parse<tm_version_list>( data );
				        if ( tm_vl != null )
				        {
                            // リモートの最新を取る
                            RemoteVersions = tm_vl.GetCurrentVersion();
				        }
					} 
					catch ( Exception )
					{
						//parse error
						IsError = true;
						RemoteVersions = null;
					}
				}
				
				if ( _didLoad != null )
				{
					_didLoad( IsError );
				}
			}, null );
		}
		
		//ローカルファイルからパースしてくる
		public bool LoadLocalVersion(){
			//ローカルに存在しない場合
			if ( !File.Exists( VersionPath ) )
			{
				LocalVersions = null;
				return false;
			}
			
			byte[] localData = File.ReadAllBytes( VersionPath );
			try {
				MsgPack.BoxingPacker packer = new MsgPack.BoxingPacker();
				LocalVersions = new tm_version_list_list();
				LocalVersions.Parse( packer.Unpack( ZlibStream.UncompressBuffer(localData) ) as object[] );
				
			} catch ( Exception e )
			{
				UnityEngine.Debug.Log(e);
				LocalVersions = null;
			}
			return true;
		}

		//新しいバージョンをファイルに保存する
		public bool SaveRemoteVersion(){
			if ( RemoteVersions == null )
			{
				return false;
			}
			tm_version_list_list data = RemoteVersions;
			MsgPack.BoxingPacker packer = new MsgPack.BoxingPacker();
			File.WriteAllBytes( VersionPath, ZlibStream.CompressBuffer(packer.Pack( data.Pack() )) );

			return true;
		}

		//リモートバージョン情報から指定リソースがアップデートしているか調べる
		//リモートバージョンが存在しない場合はfalse
		//リモートバージョンを持ってこれていない場合はfalse
		//trueの場合はアップデートが必要
		public bool CheckVersion(VersionType type){
			if ( RemoteVersions == null )
			{
				return false;
			}
			if ( LocalVersions == null )
			{
				return true;
			}
			//リモートバージョンとローカルのバージョンを比較して値が違えばアップデート対象とする
			int remoteVer = RemoteVersions.GetVersion( type );
			int localVer = LocalVersions.GetVersion( type );
			return ( remoteVer != localVer );
		}

		//リモートバージョン情報からアプリアップデートが必要かを調べる
		//リモートバージョンが存在しない場合はfalse
		//リモートバージョン情報を習得できていない場合はfalse
		//trueの場合アップデートが必要
		public bool CheckAppVersion(){
			if ( RemoteVersions == null )
			{
				return false;
			}
			
			// JPやEN (iOS | Android)
			#if UNITY_IPHONE
			return ClientVersion.CurrentVersion.ToString() + ClientVersion.iOSVersion.ToString() != 
									RemoteVersions.app.ToString() + RemoteVersions.ios.ToString();

			#elif UNITY_ANDROID
			return ClientVersion.CurrentVersion.ToString() + ClientVersion.AndroidVersion.ToString() != 
									RemoteVersions.app.ToString() + RemoteVersions.android.ToString();

			#else
			return false;
			#endif
		}

		public int GetRemoteVersion(VersionType type){
			if ( RemoteVersions == null )
			{
				return 0;
			}
			return RemoteVersions.GetVersion( type );
		}

		//サーバIPアドレスを取得する
		public string GetApiServer()
		{
			if ( RemoteVersions == null )
			{
				return null;
			}
			tm_version_list_list currentVersion = RemoteVersions;
			if ( currentVersion == null )
			{
				return null;
			}
			if ( Regex.IsMatch( currentVersion.host_api, "/$" ) )
			{
				currentVersion.host_api = currentVersion.host_api.Substring( 0, currentVersion.host_api.Length - 1 );
			}
			return currentVersion.host_api;
		}

		//CDNサーバのIPアドレスを取得する
		//エラー時は取り合えずメインのサーバにはじく
		public string GetCdnServer()
		{
			if ( RemoteVersions == null )
			{
				return null;
			}
			tm_version_list_list currentVersion = RemoteVersions;
			if ( currentVersion == null )
			{
				return null;
			}
			if ( IsCdnError )
			{
				return GetApiServer();
			}
			if ( Regex.IsMatch( currentVersion.host_cdn, "/$" ) )
			{
				currentVersion.host_cdn = currentVersion.host_cdn.Substring( 0, currentVersion.host_cdn.Length - 1 );
			}
			return currentVersion.host_cdn;
		}
		
		//ストアURLを取得する
		public string GetStore()
		{
			tm_version_list_list currentVersion = null;
			if ( RemoteVersions == null )
			{
				currentVersion = LocalVersions;
			}
			else
			{
				currentVersion = RemoteVersions;
			}
			
			if ( currentVersion == null )
			{
				return null;
			}
			// jap or eng (ios or android)
			#if UNITY_IPHONE
			return currentVersion.ios_store_url;
			#elif UNITY_ANDROID
			return currentVersion.android_store_url;
			#else
			return null;
			#endif
		}

		//指定バージョンリストから指定されたバージョンリソースのバージョンを返す
		private int GetVersion( tm_version_list list, VersionType type )
		{
			if ( list == null )
			{
				return -1;
			}
			tm_version_list_list version = list.GetCurrentVersion ();
			if ( version == null )
			{
				return -1;
			}
			return version.GetVersion( type );
		}
	}
}
