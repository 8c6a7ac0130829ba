/*
 * Holds fields for a debug menu, but Start destroys its own GameObject on the first frame, so the
 * menu never stays in a scene.
 */
using Talrora.Net;
using UnityEngine;

[AddComponentMenu("Scripts/Debug/DebugMenu")]
public class DebugMenu : MonoBehaviour
{
	public ScrollViewController scrollViewController;
	public GameObject listItemPrefab;

	/// <summary>
	/// Static fields, separate from the inspector fields above; nothing here assigns them.
	/// </summary>
	public static ScrollViewController ScrollViewController;
	public static GameObject ListItemPrefab;

	private bool bDispFps;
	private GameObject fpsGo;
	private bool bDispVersion;
	private GameObject versionGo;

	private bool bDispGameInfo;
	private GameObject gameInfoGo;

	private bool bDispLog;
	private GameObject logGo;

	private bool bDispRouteSearch;
	private GameObject routeSearchGo;

	void Start()
	{
		Destroy(this.gameObject);
	}
}
