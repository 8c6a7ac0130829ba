/// <summary>
/// Kinds of downloaded payload, with implicit values 0 to 3 in declaration order.
/// </summary>
public enum DownloadDataType
{
	Binary,
	AssetBundle,
	NetCommand,
	JsonFile,
}
