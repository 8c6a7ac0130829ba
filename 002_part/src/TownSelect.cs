using UnityEngine;
using Talrora;
using Talrora.Net;

/// <summary>
/// Switches between worlds 0 and 1 and starts an airship flight. In PutObject mode it first sets
/// the flag that makes the flight open the put menu.
/// </summary>
public class TownSelect : MonoBehaviour {

	public enum Mode {
		Airship,
		PutObject,
	}

	public static Mode mode;

	void Start() {
		// 拡張フラグがなかったらデフォルトを与える。
		// これはここで持つ（ロード時に上げられる）べきなのかはわからないが、
		// いままでのコードの検討をつけながら対応するため、やむをえず。
		roc_town_info townInfo = GameDataManager.TownInfo;
		if (townInfo.sizeup_flag == 0) {
			// Treats a missing expansion flag as 1, so at least one bit is set.
			townInfo.sizeup_flag = 1;
		}

		// Runs the world switch straight away when the component starts.
		OnSelectItem();
	}

	/// <summary>
	/// ハンドラ。
	/// </summary>
	void OnSelectItem() {
		// ワールドを切り替える
		int i;
		// Any world other than 0 switches to 0, so only worlds 0 and 1 are toggled here.
		if (Map.world == 0) {
			i = 1;
		}else{
			i = 0;
		}

		Map.world = i;
		if (mode == Mode.PutObject) {
			MainMenuController.goPutMenu = true;
		}
		Airship.Flight(
			Application.loadedLevelName,
			0,
			1,
			MainMenuController.goPutMenu
		);
	}

	public static void SetMode(Mode _mode) {
		mode = _mode;
	}
}
