/*
 * 全体で使われるサブユーティリティ
 */

using UnityEngine;
using System;

using Talrora;


public abstract class SubWindow : MonoBehaviour 
{
	/// <summary>
	/// Prefab for the money and ticket panel. OpenPlayerInfo does nothing while this is unset.
	/// </summary>
	public GameObject playerinfoPrefab;
	/// <summary>
	/// This is static so ResetPlayerInfo can refresh the panel from anywhere. It holds the panel of
	/// whichever window last called OpenPlayerInfo.
	/// </summary>
	static GameObject playerinfoObject;
	
	/// <summary>
	/// Camera for the game layer, found in Awake. The static camera helpers reach it through
	/// instance.
	/// </summary>
	UICamera camGame;
	
	/// <summary>
	/// The first window to wake claims this slot. A window that wakes while another owns it
	/// destroys its own GameObject. OnDestroy clears it only for the owner.
	/// </summary>
	public static SubWindow instance = null;
	
	// ----------------------------------------------------------------------
	// 初期化
	// ----------------------------------------------------------------------
	void Awake () 
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
		
		// colliderの設定
		BoxCollider collider = this.gameObject.AddComponent("BoxCollider") as BoxCollider;
		// Sizing the collider to 960 by 640 with zero depth covers the window area, so presses
		// there land on this object and reach OnPress, which closes the window.
		collider.size = new Vector3(960f, 640f, 0f);
		
		// The window clears CameraController.bFlag while it is open, and OnGoGame sets it back to
		// true.
		CameraController.bFlag = false;
		camGame = UICamera.FindCameraForLayer((int)ClientDefine.Layer.CameraGame);
	}
	
	// ----------------------------------------------------------------------
	// 破棄
	// ----------------------------------------------------------------------
	void OnDestroy()
	{
		// Only the owning window clears instance, so destroying a duplicate does not drop the live
		// window.
		if (instance == this) instance = null;
	}
	
	// ----------------------------------------------------------------------
	// 閉じる
	// ----------------------------------------------------------------------
	public void OnClose()
	{
		// Close requests are ignored while the tutorial is playing.
		if (TutorialCompletion.PlayFlag() == true) return;
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
		OnGoGame();
	}
	
	// ----------------------------------------------------------------------
	// お花畑に戻る
	// ----------------------------------------------------------------------
	public void OnGoGame()
	{
		// Unity defers Destroy to the end of the frame, so the calls that follow still run while
		// this window exists.
		UnityEngine.Object.Destroy(this.gameObject);
		CameraController.bFlag = true;
		MainMenuController.ReturnMainMenu();
	}
	
	// ----------------------------------------------------------------------
	// チケット購入画面へ
	// ----------------------------------------------------------------------
	public void OnGoMarket()
	{
		UnityEngine.Object.Destroy(this.gameObject);
		
		// The menu controller is looked up by the object name "Menus" on every call.
		MainMenuController mainMenu = GameObject.Find("Menus").GetComponent<MainMenuController>();
		mainMenu.GoMarket();
		Market.SelectTabTicket();
	}
	
	// ----------------------------------------------------------------------
	// 閉じる
	// ----------------------------------------------------------------------
	void OnPress(bool bFlag)
	{
		// The press state is ignored: any press reaching the full-window collider goes through
		// OnClose, including its tutorial check.
		OnClose();
	}
	
	// ----------------------------------------------------------------------
	// プレイヤーの情報を開く
	// ----------------------------------------------------------------------
	public static void OpenPlayerInfo()
	{
		// This reads instance, so Awake must already have run. Subclasses call it from Start.
		if (instance.playerinfoPrefab == null) return;
		
		playerinfoObject = UnityEngine.Object.Instantiate(instance.playerinfoPrefab) as GameObject;
		// Parenting the panel under the window means it is destroyed together with the window.
		playerinfoObject.transform.parent = instance.transform;
		ResetPlayerInfo();
	}
	
	// ----------------------------------------------------------------------
	// プレイヤーの情報をリセット
	// ----------------------------------------------------------------------
	public static void ResetPlayerInfo()
	{
		// Returns quietly when no panel has been opened.
		if (playerinfoObject == null) return;
		
		Talrora.Net.roc_player_info playerInfo = Talrora.GameDataManager.PlayerInfo;
		// These are fixed paths inside the panel prefab. Renaming a node in the prefab breaks the
		// lookup.
		UISysFontLabel labelMoney = playerinfoObject.transform.Find("Panel/money_ticket/Label/Label_money").GetComponent<UISysFontLabel>();
		labelMoney.Text = playerInfo.money.ToString();
		
		UISysFontLabel labelTicket = playerinfoObject.transform.Find("Panel/money_ticket/Label/Label_ticket").GetComponent<UISysFontLabel>();
		labelTicket.Text = playerInfo.total_ticket.ToString();
	}
	
	// ----------------------------------------------------------------------
	// Timeをstringへ
	// ----------------------------------------------------------------------
	public static string TimeToString(int time)
	{
		// Splits a count of seconds into hours, minutes and seconds. For example, 3725 gives h =
		// 1, m = 2, s = 5, which formats as "01H02M05S".
		int h = ((time / (60 * 60)));
		int m = ((time % (60 * 60)) / 60);
		int s = (((time % (60 * 60)) % 60));
		string ret = string.Empty;
		
		// Zero parts are skipped: 3600 gives "01H", 65 gives "01M05S", and 0 gives an empty
		// string. Hours are not wrapped, so 90000 gives "25H". D2 only pads to at least two
		// digits.
		if (h != 0) ret += h.ToString("D2") + "H";
		if (m != 0) ret += m.ToString("D2") + "M";
		if (s != 0) ret += s.ToString("D2") + "S";
		return ret;
	}
	
	// ----------------------------------------------------------------------
	// カメラ座標計算
	// ----------------------------------------------------------------------
	public static Vector3 GetWorldOffsetScreenPoint(Vector3 basePos, Vector3 offsetPos)
	{
		// Returns the zero vector when no window exists.
		if (instance == null) return Vector3.zero;
		
		// Projects the base point to screen pixels, subtracts the offset, then projects back. With
		// an offset of (-160, -48, 0), the result is the world point 160 px right of and 48 px
		// above the object on screen.
		Vector3 v = instance.camGame.cachedCamera.WorldToScreenPoint(basePos) - offsetPos;
		return instance.camGame.cachedCamera.ScreenToWorldPoint(v);
	}
	
	// ----------------------------------------------------------------------
	// カメラのフォーカスを合わせる
	// ----------------------------------------------------------------------
	public static void CameraFocus(Vector3 pos)
	{
		if (instance == null) return;
		
		// Moves the camera by 10% of the remaining distance on each call. Called every frame, this
		// eases toward pos: from 100 units away the steps are 10, then 9, then 8.1, and so on.
		Vector3 diff = (pos - instance.camGame.cachedCamera.transform.localPosition) * 0.1f;
		// Zeroing z keeps the camera's depth unchanged.
		diff.z = 0f;
		instance.camGame.cachedCamera.transform.localPosition += diff;
	}
	
	
	
	// ----------------------------------------------------------------------
	// 解放できるか
	// ----------------------------------------------------------------------
	public static bool UnlockBranch(int unlockFlag)
	{
		// 前提アイテム
		if ((unlockFlag & 1) != 0)
		{
			// Bit 1 is tested first, so it wins over every other bit. It only plays the cancel
			// sound, with no dialog.
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			return false;
		}
		
		// 買えない
		if ((unlockFlag & 4) != 0)
		{
			// Bit 4 offers a yes/no dialog. Answering yes closes this window and opens the
			// market's ticket tab.
			PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", () => {
				instance.OnGoMarket();
				Market.SelectTabTicket();
			},
			() => {});
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			return false;
		}
		
		// レベル
		if ((unlockFlag & 2) != 0)
		{
			// Bit 2 shows an OK-only dialog. A flag of 6 never reaches this branch, because the
			// bit-4 branch fires first.
			PopUpWindowFactory.CreateOkLocalize("MARKET_004_2", null);
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			return false;
		}
		
		// Any other set bit, such as 8, refuses with just the cancel sound.
		if (unlockFlag != 0)
		{
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			return false;
		}
		
		// Only unlockFlag 0 reaches this point, plays the confirm sound and returns true.
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
		return true;
	}
	
}
