using System.Collections.Generic;

namespace Talrora.Net {
/// <summary>
/// Download state shared by the asset and template managers: the result, file counts and one
/// Progress per file being fetched.
/// </summary>
public abstract class AbstractDownloader {
	public enum ResultCode {
		Success,
		ErrorDownload,
		ErrorUnknown,
		ErrorFreeSize,
	}

	public class Progress {
		public string Tag;
		public float Current;
	}

	public bool IsConnecting { get; protected set; }
	public ResultCode Result { get; protected set; }
	public int DownloadFileCount { get; protected set; }
	public int DownloadedFileCount { get; protected set; }

	protected List<Progress> ProgressList = new List<Progress>();

	/// <summary>
	/// Mean of the files' Current (0 to 1); 0 while no file is being fetched.
	/// </summary>
	public float DownloadedProgress {
		get {
			if ( ProgressList.Count == 0 ) {
				return 0f;
			}
			float sum = 0f;
			foreach ( var p in ProgressList ) {
				sum += p.Current;
			}
			return sum / ProgressList.Count;
		}
	}

	protected Progress FindProgress( string tag ) {
		foreach ( var p in ProgressList ) {
			if ( p.Tag == tag ) {
				return p;
			}
		}
		return null;
	}

	protected abstract void ExecuteDownload( System.Action<ResultCode> didLoad );

	public abstract void StopAll();
}

}
