using UnityEngine;
using Talrora;

/// <summary>
/// 全体マップに関する処理。
/// </summary>
public class TouchWorld : MonoBehaviour {
	
	private int		touchFlag;
	/// <summary>
	/// Grows only while touchFlag is exactly 1, so any drag or release resets the hold timing.
	/// </summary>
	private float	touchSec;
	
	private Camera gameCamera;
	private GameObject	menuObject;
	public AudioClip seSelect;
	public AudioClip seCancel;
	public AudioClip seGetMoney;

	public static TouchWorld instance { get; private set; }
	
	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		instance = null;
	}

	void Start () {
		touchSec = 0.0f;

		gameCamera = UICamera.FindCameraForLayer((int)ClientDefine.Layer.CameraGame).cachedCamera;
		menuObject = GameObject.Find("Menus");
		
	}
	
	/// <summary>
	/// Updates the instance.
	/// </summary>
	void LateUpdate () {
		
		if ( touchFlag == 1 ) {
			touchSec += Time.deltaTime;

			if ( touchSec > 0.7f ) {
				// After 0.7 s of holding without a drag, the flag becomes 9, which TouchProc
				// treats as a long press.
				touchFlag |= 8;
			}
		} else {
			touchSec = 0.0f;
		}
		
		TouchProc();
		
		// タッチフラグのリセット
		if ((touchFlag & 2) != 0) {
			// A release clears every bit, ending the gesture. For example, press then release
			// without a drag gives 3: one tap is handled, then the flag resets to 0.
			touchFlag = 0;
		}else if((touchFlag & 8) != 0) {
			// Adding 16 turns 9 into 25, so the long-press action runs only once while the finger
			// stays down.
			touchFlag |= 16;
		}
	}
	
	private void TouchProc() {
		// 1本目
		if ( touchFlag == 3 ) {
			MapObject obj = Map.GetMapObjectFromDistance(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 0));
			if(obj) {
				obj.SelectObject();
			}
		} else if ( touchFlag == 9 ) {
			
			// Long presses are ignored while the tutorial is playing, though plain taps still
			// work.
			if(TutorialCompletion.PlayFlag() == true) { return; }
			
			// オブジェクトと交差しているか判定する
			MapObject obj = Map.GetMapObjectFromDistance(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 0));
			
			if(obj) {
				// サウンドを鳴らす
				SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
				
				// Registers the pressed object as the one to move, then opens the put menu through
				// the main menu controller.
				PutMenuController.SetMoveMapObject(obj.putData);
				MainMenuController main = menuObject.GetComponent<MainMenuController>();
				main.GoPutMenu(null);
			}
		}
	}

	/// <summary>
	/// タッチ位置から、グリッドを取得する。
	/// </summary>
	/// <returns></returns>
	private Map.Grid GetTouchGrid() {
		// マウス座標を取得する。
		Vector3 mouseV = gameCamera.ScreenToWorldPoint(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 10));

		// マウス座標をルートオブジェクトでのワールドにする。
		Vector3 targetV = Map.GetRoot().transform.worldToLocalMatrix.MultiplyPoint3x4(mouseV);
		Map.Grid grid;
		Map.WorldToGrid(targetV, out grid);

		return grid;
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
