using UnityEngine;

/// <summary>
/// Shows or hides the world buttons according to the town's sizeup_flag bits, reading friend-town
/// data from the network cache when in the friend town scene.
/// </summary>
public class SimpleWorldSelect : MonoBehaviour {
	public SimpleWorldSelectItem[] items;

	/// <summary>
	/// 表示する。
	/// </summary>
	public void Enable() {
		Talrora.Net.roc_town_info townInfo;
		if (Application.loadedLevelName == "Scene_FriendTown") {
			townInfo = Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(Talrora.Net.ServerClassCode.roc_town_info) as Talrora.Net.roc_town_info;
		} else {
			townInfo = Talrora.GameDataManager.TownInfo;
		}

		// A zero flag means there are no extra worlds, so the whole selector is hidden.
		if (townInfo.sizeup_flag == 0) {
			gameObject.SetActiveRecursively(false);
			return;
		}
		gameObject.SetActiveRecursively(true);

		int n = items.Length;
		for (int i = 0; i < n; ++i) {
			// Item 0 and the current world are always shown, and item i otherwise needs bit i-1
			// set. For example, a flag of 0b101 enables items 1 and 3 (plus 0).
			if (i == 0 || Map.world == i || ((townInfo.sizeup_flag & (0x1 << (i-1))) != 0)) {
				items[i].Enable();
			}else{
				items[i].Disable();
			}
		}
	}
}
