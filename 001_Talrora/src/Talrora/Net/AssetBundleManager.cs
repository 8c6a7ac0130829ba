/*
 * Downloads versioned asset bundles from the CDN into a local directory and loads them from there
 * through a shared in-memory cache. CheckVersionAndDownload compares versions and fetches
 * filelist.dat. DownloadFiles then requests each listed file whose ".v" sidecar does not already
 * hold the current Version, and it polls counters until all files finish or one fails. Per-file
 * callbacks write the data and its sidecar, while ProgressProc copies request progress into the
 * matching Progress entry. LoadExec reads a hashed local file and uses a null cache entry so that
 * concurrent loads of the same path wait for the first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Talrora.Net;

namespace Talrora.Net {

public class AssetBundleManager : AbstractAssetManager {
	
	public AssetBundleManager( VersionType kind, string localDir ) {
		Kind = kind;
		Version = 0;
		LocalDataDirectory = localDir;
		IsConnecting = false;
		Result = ResultCode.Success;
		DownloadFileCount = 0;
		DownloadedFileCount = 0;
	}
	

	/// <summary>
	/// Static, so it is shared by every manager and keyed by full local path. A null value marks a
	/// load in progress, and removal of that entry marks a failed load.
	/// </summary>
	private static Dictionary<string, AssetBundle >  cacheAll = new Dictionary<string, AssetBundle>();
	public string localDirectory { get; set; }

	
	/// <summary>
	/// Built anew on each read, so it follows Version. With Version 3 it is the CDN address +
	/// "/data/file/" + Kind + "/3/" + the platform directory name.
	/// </summary>
	public string RemoteDataPath {
		get {
			return TalroraApp.SharedInstance.VersionManager.GetCdnServer() + "/data/file/" + Kind.ToString() + "/" + Version + "/" +
				ClientDefine.PlatformDirectoryName;
		}
	}
	
	public string LocalDataDirectory { get; protected set; }
	
	const string NET_TAG = "AssetBundleDownloader";

	
	/// <summary>
	/// Version must be set before ExecuteDownload, because RemoteDataPath and the ".v" files
	/// written later both read it.
	/// </summary>
	public override void CheckVersionAndDownload( VersionManager vm, System.Action<ResultCode> didLoad ) {
		if ( !vm.CheckVersion( Kind ) ) {
			//新しいバージョンが無い場合は、そのままコールバック呼んで戻る。
			didLoad( ResultCode.Success );
			return;
		}
		
		var cdn = TalroraApp.SharedInstance.VersionManager.GetCdnServer();
		// An empty CDN address would make RemoteDataPath start with "/data/file", so the method
		// stops with ErrorUnknown.
		if ( string.IsNullOrEmpty( cdn ) ) {
			didLoad( ResultCode.ErrorUnknown );
			return;
		}
		
		Version = vm.GetRemoteVersion( Kind );
		
		ExecuteDownload( didLoad );
	}
	
	protected override void ExecuteDownload( System.Action<ResultCode> _didLoad ) {
		if ( !System.IO.Directory.Exists( LocalDataDirectory ) ) {
			System.IO.Directory.CreateDirectory( LocalDataDirectory );
		}
		
		IsConnecting = true;
		
		Result = ResultCode.Success;

		// Only the manifest is fetched here; parsing it and starting the file downloads continue
		// in didLoadManifest.
		MCNetManager.SharedInstance.StartConnectGet( NET_TAG, DownloadDataTypeExtension.GetNetPriority( DownloadDataType.AssetBundle ), RemoteDataPath + "/filelist.dat",
			DownloadDataType.AssetBundle.ToString(), didLoadManifest( _didLoad ), null );
	}
	
	private System.Action<MCNetConnection> didLoadManifest( System.Action<ResultCode> _didLoad ) {
		return ( MCNetConnection con ) => {
			if ( con.IsError ) {
				IsConnecting = false;
				Result = ResultCode.ErrorDownload;
				_didLoad( Result );
				return;
			}
			
			var manifest = new AssetBundleManifest( con.ResponseData );
			
			// Both sizes are compared in the same unit: a listed total of 40 passes with 80 free
			// and fails with 79.
			if ( manifest.GetAllFileSize() * 2 > SysDevice.GetFreeSize() ) {
				//データの合計値の２倍以上ストレージに空きがなければエラー
				IsConnecting = false;
				Result = ResultCode.ErrorFreeSize;
				_didLoad( Result );
				return;
			}

			MCCoroutineObject.ExecCoroutine( DownloadFiles( manifest, _didLoad ) );
		};
	}
	
	/// <summary>
	/// All requests are started together, and the loop below only watches the counters that
	/// didLoadFile advances.
	/// </summary>
	private IEnumerator DownloadFiles( AssetBundleManifest manifest, System.Action<ResultCode> _didLoad ) {
		DownloadFileCount = 0;
		DownloadedFileCount = 0;
		
		ProgressList.Clear();
		
		Result = ResultCode.Success;
		
		foreach( DictionaryEntry d in manifest.datas ) {
			var relativePath = (string)d.Key;
			// Local files are named by the hash of their manifest path, and LoadAsset recomputes
			// the same hash from a file name.
			var hash = MD5Hash.ComputeHash( relativePath );
		
			// Files already downloaded for this exact version are skipped; a sidecar from any
			// other version causes a re-download.
			if ( IsExistVersion( LocalDataDirectory + "/" + hash + ".v", Version ) ) {
				continue;
			}
		
			DownloadFileCount ++;
			
			var p = new Progress();
			p.Tag = hash;
			ProgressList.Add( p );
			
			MCNetManager.SharedInstance.StartConnectGet( NET_TAG, DownloadDataTypeExtension.GetNetPriority( DownloadDataType.AssetBundle ),
				RemoteDataPath + "/" + relativePath,
				DownloadDataType.AssetBundle.ToString(), didLoadFile( hash ), didStart( hash ) );
		}
		
		// The loop exits when every counted file has arrived or any callback has set an error.
		// With nothing to download, both counts are 0 and it ends on the first check. Requests
		// still running after an error are not cancelled here; StopAll cancels them by tag.
		while ( true ) {
			if ( DownloadFileCount == DownloadedFileCount ) {
				break;
			}

			if ( Result != ResultCode.Success ) {
				break;
			}
						
			yield return null;
		}
		
		IsConnecting = false;
		
		_didLoad( Result );
	}
	
	//ファイルを１つダウンロードし終わった
	private System.Action<MCNetConnection> didLoadFile( string fileName ) {
		return ( MCNetConnection con ) => {
			// The counter is not advanced on error, so DownloadFiles ends through its Result check
			// instead.
			if ( con.IsError ) {
				Result = ResultCode.ErrorDownload;
				return;
			}

			// The data is written before its sidecar, so a ".v" file only exists once its data
			// file has been written.
			System.IO.File.WriteAllBytes( LocalDataDirectory + "/" + fileName, con.WWW.bytes );
			
			//ダウンロードして終わったファイルはバージョン情報を付けてセーブ。
			System.IO.File.WriteAllText( LocalDataDirectory + "/" + fileName + ".v",Version.ToString() );
			
			DownloadedFileCount++;
			
			var p = FindProgress( fileName );
			if ( p == null ) {
				return;
			}

			// Setting 1 here also lets ProgressProc stop at its next check.
			p.Current = 1f;
		};
	}
	
	//通信開始　=> １ファイルのダウンロード終了までProgressを管理する専用のＣｏｒｏｕｔｉｎｅを起動する
	private System.Action<MCNetConnection> didStart( string fileName ) {
		return ( MCNetConnection con ) => {
			MCCoroutineObject.ExecCoroutine( ProgressProc( con, fileName ) );
		};
	}
	
	//Progress専用コルーチン
	private IEnumerator ProgressProc( MCNetConnection con, string fileName ) {
		// Copies the request's progress each frame until the request errors or the entry reaches
		// 1. It returns at once if no entry has this tag.
		var progress = FindProgress( fileName );
		if ( progress == null ) {
			yield break;
		}

		while ( true ) {
			if ( con.IsError ) {
				yield break;
			}
			
			progress.Current = con.WWW.progress;

			yield return null;
			
			if ( progress.Current >= 1f ) {
				yield break;
			}
		}
	}
	
	private bool IsExistVersion( string path, int version ) {
		if ( !System.IO.File.Exists( path ) ) {
			return false;
		}
		
		var verString = System.IO.File.ReadAllText( path );
		// int.Parse throws if the sidecar holds anything but an integer.
		return int.Parse( verString ) == version;
	}
	
	//アセットをロード(ロード処理は派生クラスでオーバーライド)
	//ロードが終わるとieに入っていたアクションを呼ぶ。 _didLoad
	public virtual void Load( string file, System.Action<UnityEngine.Object, bool > _didLoad ) {
		LoadAsset( file, _didLoad );
	}
	
	//AssetBundleロードの基本処理、キャッシュ制御など
	protected void LoadAsset( string fileName, System.Action<UnityEngine.Object, bool > _didLoad ) {
		// The bool passed to callbacks is true on failure and false when a main asset is
		// delivered.
		var fileHash = MD5Hash.ComputeHash( fileName );
		if ( string.IsNullOrEmpty( fileHash ) ) {
			if ( _didLoad != null ) {
				_didLoad( null, true );
			}
			return;
		}
		
		string path = LocalDataDirectory + "/" + fileHash;
		
		MCCoroutineObject.ExecCoroutine( LoadExec( path, _didLoad ) );
	}
	
	//AssetBundleのキャッシュを考慮したロード処理
	private IEnumerator LoadExec( string path, System.Action<UnityEngine.Object, bool > didLoad ) {
		// Another load of this path is running or done. Wait for it, then report its bundle, or
		// report failure if that load removed the entry.
		if ( cacheAll.ContainsKey( path ) ) {
			while( cacheAll.ContainsKey( path ) && cacheAll[path] == null ) {
				yield return null;
			}
			
			if ( didLoad != null ) {
				if ( !cacheAll.ContainsKey( path ) ) {
					didLoad( null, true );
				} else {
					didLoad( cacheAll[path].mainAsset, false );
				}
			}
			yield break;
		}
		
		// The placeholder is claimed before any yield, so later calls for the same path wait
		// instead of loading the bundle twice.
		cacheAll[path] = null;
		
		bLoading = true;
		
		//byte[] で読み込んだ場合はAssetBundle.CreateFromMemoryを使用する。
		//この方がメモリーを圧迫しないらしい。
		AssetBundleCreateRequest request = null;
		// A missing or unreadable file becomes a null request and takes the failure branch below.
		try {
			var datas = System.IO.File.ReadAllBytes( path );
			request = AssetBundle.CreateFromMemory( datas );
		} catch ( System.Exception ) {
			request = null;
		}
		while ( request != null && !request.isDone ) {
			yield return null;
		}

		if ( request == null || request.assetBundle == null ) {
			// Removing the placeholder tells the waiting callers that this load failed.
			cacheAll.Remove( path );
			bLoading = false;
			if ( didLoad != null ) {
				didLoad( null, true );
			}
			yield break;
		}

		cacheAll[path] = request.assetBundle;
		
		bLoading = false;
		
		if ( didLoad != null ) {
			didLoad( request.assetBundle.mainAsset, false );
		}
	}

	public override void StopAll() {
		// Cancels every request started under NET_TAG, including both the manifest and the file
		// downloads.
		MCNetManager.SharedInstance.StopForTag( NET_TAG );
	}

	/// <summary>
	/// This flag is per instance while cacheAll is static, so it only reflects loads started
	/// through this manager.
	/// </summary>
	private bool bLoading = false;
	
	public IEnumerator ClearCacheAll() {
		// Waits until no load anywhere still holds a null placeholder, because a null entry could
		// not be unloaded below.
		while( bLoading || cacheAll.ContainsValue( null ) ) {
			yield return null;
		}
		
		foreach( var d in cacheAll ) {
			// Unload(false) releases each bundle but leaves assets already taken from it in
			// memory.
			d.Value.Unload( false );
		}
		cacheAll.Clear();
	}
	
	public void ClearCache( string fileName ) {
		// Uses the same hashed path as LoadAsset, so a file name finds its cache entry.
		var path = LocalDataDirectory + "/" + MD5Hash.ComputeHash( fileName );
		
		if ( !cacheAll.ContainsKey( path ) ) {
			return;
		}
		
		if ( cacheAll[path] != null ) {
			cacheAll[path].Unload( false );
		}
		
		cacheAll.Remove( path );
	}
}

}
