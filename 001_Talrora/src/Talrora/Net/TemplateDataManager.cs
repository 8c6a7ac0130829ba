/*
 * Keeps a local cache of template tables in step with the CDN and serves them parsed by type.
 * CheckVersionAndDownload picks the remote version, and ExecuteDownload fetches the manifest and
 * checks free space. The DownloadFiles coroutine then requests every file, while didLoadFile
 * callbacks save them and update the shared counters and Result. Get only sees what the last
 * LoadAll read from the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MeldavelMC.Unity;

namespace Talrora.Net {

/// <summary>
/// Downloads the template files listed in filelist.dat like AssetBundleManager, each stored under
/// the MD5 hash of its name. LoadAll parses every table in files (name + ".dat", flag byte and XOR
/// 154 as MsgPackHelper.Uncompress reads it) and Get hands them out by class.
/// </summary>
public abstract class TemplateDataManager : AbstractAssetManager {
	const string NET_TAG = "TemplateDataDownloader";
	const string FILE_EXTENSION = ".dat";

	/// <summary>
	/// Keyed by the table's class, so it holds at most one table per type, and LoadAll clears it
	/// before refilling.
	/// </summary>
	private Dictionary<Type, IMsgPack> templates = new Dictionary<Type, IMsgPack>();

	protected abstract TemplateInfo[] files { get; }

	public string LocalDataDirectory {
		get {
			return MCSystem.CachesDirectoryPath + "/" + MD5Hash.ComputeHash( Kind.ToString() );
		}
	}

	public string RemoteDataPath {
		get {
			return TalroraApp.SharedInstance.VersionManager.GetCdnServer() + "/data/file/" + Kind.ToString() + "/" + Version + "/" +
				ClientDefine.PlatformDirectoryName;
		}
	}

	public override void CheckVersionAndDownload( VersionManager vm, Action<ResultCode> didLoad ) {
		if ( !vm.CheckVersion( Kind ) ) {
			didLoad( ResultCode.Success );
			return;
		}
		if ( string.IsNullOrEmpty( vm.GetCdnServer() ) ) {
			didLoad( ResultCode.ErrorUnknown );
			return;
		}
		// Version must be set before ExecuteDownload because RemoteDataPath embeds it.
		Version = vm.GetRemoteVersion( Kind );
		ExecuteDownload( didLoad );
	}

	protected override void ExecuteDownload( Action<ResultCode> didLoad ) {
		if ( !Directory.Exists( LocalDataDirectory ) ) {
			Directory.CreateDirectory( LocalDataDirectory );
		}
		IsConnecting = true;
		Result = ResultCode.Success;

		MCNetManager.SharedInstance.StartConnectGet( NET_TAG, DownloadDataType.Binary.GetNetPriority(), RemoteDataPath + "/filelist.dat",
			DownloadDataType.Binary.ToString(), ( MCNetConnection con ) => {
				if ( con.IsError ) {
					IsConnecting = false;
					Result = ResultCode.ErrorDownload;
					didLoad( Result );
					return;
				}
				var manifest = new AssetBundleManifest( con.ResponseData );
				// Requires free space of at least twice the total, so 10 MB of files needs 20 MB
				// free.
				if ( manifest.GetAllFileSize() * 2 > SysDevice.GetFreeSize() ) {
					IsConnecting = false;
					Result = ResultCode.ErrorFreeSize;
					didLoad( Result );
					return;
				}
				MCCoroutineObject.ExecCoroutine( DownloadFiles( manifest, didLoad ) );
			}, null );
	}

	private IEnumerator DownloadFiles( AssetBundleManifest manifest, Action<ResultCode> didLoad ) {
		DownloadFileCount = 0;
		DownloadedFileCount = 0;
		ProgressList.Clear();

		foreach ( DictionaryEntry d in manifest.datas ) {
			var relativePath = (string)d.Key;
			// Files are saved under this hash of the manifest path, so LoadAll only finds a table
			// whose manifest path equals its name plus .dat.
			var hash = MD5Hash.ComputeHash( relativePath );
			DownloadFileCount ++;

			var p = new Progress();
			p.Tag = hash;
			ProgressList.Add( p );

			MCNetManager.SharedInstance.StartConnectGet( NET_TAG, DownloadDataType.Binary.GetNetPriority(), RemoteDataPath + "/" + relativePath,
				DownloadDataType.Binary.ToString(), didLoadFile( hash ), null );
		}

		// The wait starts only after every request is queued. An empty manifest ends at once with
		// Success. A failed file ends the wait because it sets Result without counting as
		// downloaded.
		while ( DownloadFileCount != DownloadedFileCount && Result == ResultCode.Success ) {
			yield return null;
		}

		IsConnecting = false;
		didLoad( Result );
	}

	private Action<MCNetConnection> didLoadFile( string fileName ) {
		return ( MCNetConnection con ) => {
			if ( con.IsError ) {
				Result = ResultCode.ErrorDownload;
				return;
			}
			File.WriteAllBytes( LocalDataDirectory + "/" + fileName, con.ResponseData );
			DownloadedFileCount++;
			// The progress entry is found by the same hash that DownloadFiles set as its Tag.
			FindProgress( fileName ).Current = 1f;
		};
	}

	public override void StopAll() {
		MCNetManager.SharedInstance.StopForTag( NET_TAG );
	}

	/// <summary>
	/// A table whose file is not in the cache is left out, and Get returns null for it.
	/// </summary>
	public void LoadAll() {
		templates.Clear();
		foreach ( var info in files ) {
			var path = LocalDataDirectory + "/" + MD5Hash.ComputeHash( info.Name + FILE_EXTENSION );
			if ( !File.Exists( path ) ) {
				continue;
			}
			templates[info.Type] = MsgPackHelper.UncompressAndParse( File.ReadAllBytes( path ), info.Type );
		}
	}

	public T Get<T>() where T : class, IMsgPack {
		IMsgPack t;
		templates.TryGetValue( typeof(T), out t );
		// Returns null both when the table is absent and when the stored object is not a T.
		return t as T;
	}
}

}
