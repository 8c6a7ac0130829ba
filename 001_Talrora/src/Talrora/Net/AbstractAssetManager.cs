/*
 * Base for downloaders that hold a content kind and version and report the outcome of a version
 * check and download as a ResultCode.
 */
using UnityEngine;
using Talrora.Net;

namespace Talrora.Net {
public abstract class AbstractAssetManager : AbstractDownloader {
	public int Version { get; protected set; }
	public VersionType Kind { get; protected set; }
	
	public abstract void CheckVersionAndDownload( VersionManager vm, System.Action<ResultCode> didLoad );
}

}
