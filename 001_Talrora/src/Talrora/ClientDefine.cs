using System.Text;
using UnityEngine;
using MeldavelMC.Unity;

namespace Talrora
{
	public class ClientDefine
	{
		public static readonly string AssetBundleExtension = ".dat";
		public const int kForceGCFrame = 30;

		public static readonly string UuidKey = "YOUR_UUID_KEY";
		
		public static readonly string KeychainDesKey = "YOUR_KEYCHAIN_DES_KEY";
		public static readonly string KeychainPreferenceKey = "YOUR_KEYCHAIN_PREFERENCE_KEY";
		

		public static readonly string AsyncReqKey = "YOUR_ASYNC_REQ_KEY";

		public static readonly string DesKey0 = "YOUR_DES_KEY";
		public static readonly string TDesKey = "YOUR_TDES_KEY";
		public static readonly string SaveDataTDesKey = "YOUR_SAVE_DATA_TDES_KEY";

		public static readonly int AppDriverSiteId = 0;
		public static readonly string AppDriverSiteKey = "YOUR_APPDRIVER_SITE_KEY";
		public static readonly int AppDriverMediaId = 0;

		public static readonly string MetapsUserId = "YOUR_METAPS_USER_ID";
		public static readonly string MetapsAppId = "YOUR_METAPS_APP_ID";
		public static readonly string MetapsSecretKey = "YOUR_METAPS_SECRET_KEY";

		public static readonly string twitterCallbackUrl = "http://www.game.example/twitter.index";
		public static readonly string twitterKeychainName = "SampleGameTwitterService";
		
		private static string _twitterConsumerKey;
		public static string twitterConsumerKey {
			get{
				if ( string.IsNullOrEmpty( _twitterConsumerKey ) ){
					_twitterConsumerKey = Encoding.UTF8.GetString( DesCrypt.Decrypt( Encoding.UTF8.GetBytes( DesKey0 ), new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 } ) );
				}
				return _twitterConsumerKey;
			}
		}
		
		private static string _twitterConsumerSecret;
		public static string twitterConsumerSecret {
			get{
				if ( string.IsNullOrEmpty( _twitterConsumerSecret ) ){
					_twitterConsumerSecret = Encoding.UTF8.GetString( DesCrypt.Decrypt( Encoding.UTF8.GetBytes( DesKey0 ), new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 } ) );
				}
				return _twitterConsumerSecret;
			}
		}

		public static readonly string facebookAppId = "YOUR_FACEBOOK_APP_ID";
		private static string _facebookAppSecret;
		public static string facebookAppSecret {
			get{
				if ( string.IsNullOrEmpty( _facebookAppSecret ) ){
					_facebookAppSecret = Encoding.UTF8.GetString( DesCrypt.Decrypt( Encoding.UTF8.GetBytes( DesKey0 ), new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 } ) );
				}
				return _facebookAppSecret;
			}
		}
		
		public static readonly string deauthorizeCallbackUrl = "http://www.game.example/facebook.index";

		private static string _GCMSenderId;
		public static string GCMSenderId {
			get{
				if ( string.IsNullOrEmpty( _GCMSenderId ) ){
					_GCMSenderId = Encoding.UTF8.GetString( DesCrypt.Decrypt( Encoding.UTF8.GetBytes( DesKey0 ), new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 } ) );
				}
				return _GCMSenderId;
			}
		}

		public enum Layer
		{
			CameraMenu = 8,
			CameraGame = 9,
			MapBG = 10,
			FlowerObject = 11,
		}
		
		//--ここからAssetBUndleに必要なもの

		private static string assetbundleHash = null;
		public static string LocalAssetBundleRoot
		{
			get
			{
				if ( assetbundleHash == null )
				{
					assetbundleHash = MD5Hash.ComputeHash( "assetbundle" );
				}
				return MCSystem.CachesDirectoryPath + "/" + assetbundleHash;
			}
		}

		private static string charaAssetbundleHash = null;
		public static string LocalCharaAssetBundleDirectory
		{
			get
			{
				if ( charaAssetbundleHash == null )
				{
					charaAssetbundleHash = MD5Hash.ComputeHash( "chara" );
				}
				return LocalAssetBundleRoot + "/" + charaAssetbundleHash;
			}
		}

		private static string mapAssetbundleHash = null;
		public static string LocalMapAssetBundleDirectory
		{
			get
			{
				if ( mapAssetbundleHash == null )
				{
					mapAssetbundleHash = MD5Hash.ComputeHash( "map" );
				}
				return LocalAssetBundleRoot + "/" + mapAssetbundleHash;
			}
		}

		private static string localizeAssetbundleHash = null;
		public static string LocalLocalizeAssetBundleDirectory
		{
			get
			{
				if ( localizeAssetbundleHash == null )
				{
					localizeAssetbundleHash = MD5Hash.ComputeHash( "localize" );
				}
				return LocalAssetBundleRoot + "/" + localizeAssetbundleHash;
			}
		}

		private static string soundAssetbundleHash = null;
		public static string LocalSoundAssetBundleDirectory
		{
			get
			{
				if ( soundAssetbundleHash == null )
				{
					soundAssetbundleHash = MD5Hash.ComputeHash( "sound" );
				}
				return LocalAssetBundleRoot + "/" + soundAssetbundleHash;
			}
		}

		private static string gachaAssetbundleHash = null;
		public static string LocalGachaAssetBundleDirectory
		{
			get
			{
				if ( gachaAssetbundleHash == null )
				{
					gachaAssetbundleHash = MD5Hash.ComputeHash( "gacha" );
				}
				return LocalAssetBundleRoot + "/" + gachaAssetbundleHash;
			}
		}

		public static string PlatformDirectoryName
		{
			get
			{
				#if UNITY_IOS
				return "001";
				#elif UNITY_ANDROID
				return "001";
				#else
				return "001";
				#endif
			}
		}

		public const bool kUseMetaps = false;
		
		public const float kCharaMoveSpeed = 32f;
		public const int kMaxChara = 50;
	}
}
