using UnityEngine;

public partial class DebugVersionInfo
{
	/// <summary>
	/// Shows the client version in the form the server gets it as app_version_id: the app version
	/// followed by this platform's version.
	/// </summary>
	private void SetVersionInfo()
	{
#if UNITY_IPHONE
		label.Text = "ver." + Talrora.ClientVersion.CurrentVersion + "." + Talrora.ClientVersion.iOSVersion;
#else
		label.Text = "ver." + Talrora.ClientVersion.CurrentVersion + "." + Talrora.ClientVersion.AndroidVersion;
#endif
		label.MakePixelPerfect();
	}
}
