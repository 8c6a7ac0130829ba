using UnityEngine;
using Talrora.Net;

/// <summary>
/// 倉庫指定に関する処理。
/// </summary>
public class Warehouse : MonoBehaviour {
	
	private int touchFlag;

	void Awake() {
	}
	
	void Start() {
	}
	
	void LateUpdate() {
		TouchProc();
		
		// タッチフラグのリセット
		if ((touchFlag & 2) != 0) {
			// A release clears all bits, so each tap is processed at most once.
			touchFlag = 0;
		} else if((touchFlag & 8) != 0) {
			touchFlag |= 16;
		}
	}
	
	/// <summary>
	/// タッチされてる地点から、オブジェクトを判定して処理する。
	/// </summary>
	private void TouchProc() {
		// The value 3 requires press and release with no drag bit, so dragging the map never
		// stores an object.
		if (touchFlag == 3) {
			MapObject obj = Map.GetMapObjectFromDistance(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 0));
			if (obj) {
				// Sends the push request with the object's template id, item index and current
				// server time. It then updates the local state right away: it adds the object to
				// the warehouse list, subtracts its pretty value, and removes it from the map.
				ReqPushObject param = (ReqPushObject)TalroraNetCommand.REQ_PUSH_OBJECT.ToRequest();
				param.item_template_id = (uint)obj.id;
				param.item_index_x_y = obj.itemIndex;
				param.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
				param.Connect(null, 1000);
				MapObjectWarehouseList.AddWarehouse(obj.id);
				Map.PrettyValueSub(obj);
				Map.RemoveObject(obj);
			}
		}
	}
	
	//===========================================================
	//===========================================================
	// メッセージ群
	
	/// <summary>
	/// ドラッグされた時
	/// </summary>
	private void OnDrag(Vector2 delta) {
		touchFlag |= 4;
	}
	
	/// <summary>
	/// 全体マップのうえをタッチしたとき
	/// </summary>
	/// <param name="isPressed"></param>
	private void OnPress(bool isPressed) {
		if (isPressed) {
			touchFlag |= 1;
		} else {
			touchFlag |= 2;
		}
	}
}
