namespace Talrora.Net
{
	public static class DownloadDataTypeExtension
	{
		/// <summary>
		/// Priority handed to MCNetManager; a larger value is served first.
		/// </summary>
		public static int GetNetPriority( this DownloadDataType type )
		{
			switch ( type ) {
				case DownloadDataType.NetCommand: return 3;
				case DownloadDataType.JsonFile: return 2;
				case DownloadDataType.Binary: return 1;
				default: return 0;
			}
		}
	}
}
