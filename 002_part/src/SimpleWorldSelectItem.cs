using UnityEngine;
using System.Collections;

/// <summary>
/// Sets up one world button: its icon, a greyed look for the current world, and a notification
/// badge. Outside the friend town, the badge is polled by the UpdateBadge coroutine until a notice
/// is found. Tapping the button hands the world number to WorldSelect.
/// </summary>
public class SimpleWorldSelectItem : MonoBehaviour {
	public int world;
	public UISprite badge;
	public UISprite icon;

	/// <summary>
	/// 表示する。
	/// </summary>
	public void Enable() {
		// Icon names use world+1 padded to two digits, so world 0 gives Cockpit_WorldIcon01, or
		// Cockpit_WorldIcon01_Gray when it is the current world.
		string name = "Cockpit_WorldIcon" + (world + 1).ToString("00");
		bool flag = false;
		if (Map.world == world) {
			name += "_Gray";
		} else {
			if (Application.loadedLevelName != "Scene_FriendTown") {
				flag = MapObjectPutList.IsNotify(world);
				// Stops any earlier badge poll before deciding whether to start a new one, so
				// repeated Enable calls don't stack coroutines.
				StopCoroutine("UpdateBadge");
				if (flag == false) {
					StartCoroutine("UpdateBadge");
				}
			}
		}
		icon.spriteName = name;
		badge.enabled = flag;
	}
	
	/// <summary>
	/// 隠す。
	/// </summary>
	public void Disable() {
		StopCoroutine("UpdateBadge");
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// ワールド選択ハンドラ。
	/// </summary>
	void OnClickItem() {
		WorldSelect.OnSelectItem(world, true);
	}
	
	/// <summary>
	/// Scans MapObjectPutList for a notice in this world, yielding on every even index to spread
	/// the work over frames. It shows the badge and ends at the first hit. With an empty list it
	/// yields once per pass, so the endless loop doesn't freeze the frame.
	/// </summary>
	IEnumerator UpdateBadge() {
		while (true) {
			int n = MapObjectPutList.items.Count;
			for (int i = 0; i < n; ++i) {
				if (MapObjectPutList.IsNotifyByIndex(world, i)) {
					badge.enabled = true;
					yield break;
				}
				if (i % 2 == 0) {
					yield return null;
				}
			}
			if (n == 0) {
				yield return null;
			}
		}
	}
}
