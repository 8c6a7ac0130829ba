/*
 * 建物ウィンドウ
 * (時計の針が動く建物用)
 */

using UnityEngine;
using System;

using Talrora;
using Net = Talrora.Net;


/// <summary>
/// Window for a map object under construction: it shows the time left, the progress, and the ticket
/// cost to finish now. All state is static, so Init must be called with the object before Start
/// runs.
/// </summary>
public class SubWindowBuilding : SubWindow
{
	static UISlider slider;
	static UISysFontLabel labelTime;
	static UISysFontLabel labelTicket;
	
	/// <summary>
	/// The ticket cost shown to the player, which is also the amount OnEndTime charges. Update
	/// keeps it in step with GetEndTimeTicket.
	/// </summary>
	static int localTicket;
	
	/// <summary>
	/// Set by Init. Start dereferences it immediately, so Init must be called first.
	/// </summary>
	static MapObject mapObject;
	
	static int itemID;
	static MapObjectInfo.Item itemInfo;
	
	// ----------------------------------------------------------------------
	// 初期化
	// ----------------------------------------------------------------------
	void Start()
	{
		// Marks this window as the tutorial's top scene. OnEndTime switches it to Dialog and
		// restores it when the player cancels.
		TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowBuilding;
		
		SubWindow.OpenPlayerInfo();
		
		slider = transform.Find("Root/Progress Bar").GetComponent<UISlider>();
		
		itemID = mapObject.id;
		itemInfo = mapObject.itemInfo;
		
		UISysFontLabel labelTitle = transform.Find("Root/label/label_title").GetComponent<UISysFontLabel>();
		labelTitle.Text = Localization.instance.Get ("ITEM_NAME_" + itemID.ToString("X8"));
		
		// GetEndTimeTicket, given end_payment, yields the ticket price for finishing construction
		// at once.
		localTicket = mapObject.GetEndTimeTicket(itemInfo.end_payment);
		labelTicket = transform.Find("Root/label/label_ticket").GetComponent<UISysFontLabel>();
		labelTicket.Text = localTicket.ToString();
		
		labelTime = transform.Find("Root/label/label_time").GetComponent<UISysFontLabel>();
		
		UIButtonMessage button = transform.Find("Root/ticket_Button").GetComponent<UIButtonMessage>();
		button.target = gameObject;
		// The ticket button sends the OnEndTime message to this object.
		button.functionName = "OnEndTime";
		
		// サムネイルの読み込み
		gameObject.SetActiveRecursively(false);
		// The window is hidden and input is blocked until the atlas load callback runs. Both the
		// error path and the success path restore them.
		UICamera.allowInput = false;
		TalroraApp.SharedInstance.MapAssetManager.Load("Thm_Building_Atlas" + ClientDefine.AssetBundleExtension, (UnityEngine.Object bundle, bool IsError) => {
			if (IsError == true || bundle == null) {
				gameObject.SetActiveRecursively(true);
				UICamera.allowInput = true;
				return;
			}
			
			// The atlas instance is parented under the window so it is destroyed with it.
			GameObject go = Instantiate(bundle) as GameObject;
			go.transform.parent = transform;
			
			UISprite thumbnail = transform.Find("Root/thumbnail").GetComponent<UISprite>();
			Vector3 scale = thumbnail.transform.localScale;
			thumbnail.atlas = go.GetComponent<UIAtlas>();
			// The sprite name is the item ID as eight uppercase hex digits plus "_th". For
			// example, ID 255 becomes "000000FF_th".
			thumbnail.spriteName = itemID.ToString("X8") + "_th";
			// MakePixelPerfect resizes the sprite to its source size. FixScale then receives the
			// scale saved beforehand.
			thumbnail.MakePixelPerfect();
			GameObjectUtil.FixScale(scale, thumbnail.transform);
			
			gameObject.SetActiveRecursively(true);			
			UICamera.allowInput = true;
		});
	    
	
	}
	
	// ----------------------------------------------------------------------
	// 更新
	// ----------------------------------------------------------------------
	void Update()
	{
		// Uses Unity's object truth test: stops once the map object is destroyed or was never set.
		if ((bool)!mapObject) return;
		
		// Once the object leaves the Building state the window closes itself. The rest of this
		// frame still runs, because Destroy is deferred.
		if (mapObject.state != MapObjectPutList.State.Building) OnGoGame();
		labelTime.Text = TimeToString(mapObject.GetTimeLeft());
		slider.sliderValue = mapObject.GetTimeRate();
		
		int ticket = mapObject.GetEndTimeTicket(itemInfo.end_payment);
		// The label text is rewritten only when the cost changes.
		if (ticket != localTicket) {
			localTicket = ticket;
			labelTicket.Text = localTicket.ToString();
		}
		
		// カメラのフォーカスを設定
		Vector3 focusPos = CameraController.CameraClipingClamp(GetWorldOffsetScreenPoint(mapObject.transform.localPosition, new Vector3(-160, -48 ,0))); 
		CameraFocus(focusPos);
	}
	
	// ----------------------------------------------------------------------
	// 初期化
	// ----------------------------------------------------------------------
	public static void Init(MapObject _mapObject)
	{
		// Only stores the reference. Start and every Update read it.
		mapObject = _mapObject;
	}
	
	// ----------------------------------------------------------------------
	// チケットで完了させる
	// ----------------------------------------------------------------------
	void OnEndTime()
	{
		// While a popup is up, the tutorial's top scene is Dialog.
		TutorialCompletion.topScene = TutorialCompletion.SceneID.Dialog;
		
		// Not enough tickets: the player is offered the market instead, and answering no restores
		// the top scene.
		if (GameDataManager.PlayerInfo.total_ticket < localTicket)
		{
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", () => {
				OnGoMarket();
			},
			() => {
				TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowBuilding;
			});
		}
		else
		{
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
			PopUpWindowFactory.CreateYesNo(string.Format(Localization.instance.Get("GARDENING_003")), () => {
				// The state is checked again on confirm, because construction can end while the
				// dialog is open. In that case nothing is charged and the window stays open.
				if (mapObject.state == MapObjectPutList.State.Building) {
					// Tickets are deducted locally before the request is sent, and the amount is
					// the localTicket shown at the time.
					GameDataManager.AddTicket(-localTicket);
					ulong time = MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
					
					Net.ReqPaymentEndSetObject request = Net.TalroraNetCommandExtension.ToRequest(Net.TalroraNetCommand.REQ_PAYMENT_END_SET_OBJECT) as Net.ReqPaymentEndSetObject;
					request.item_template_id = (uint)mapObject.id;
					request.item_index_x_y = mapObject.itemIndex;
					request.time = (uint)time;
					request.Connect();
					
					// endTime is set to the current server time just sent in the request, then the
					// window closes.
					mapObject.endTime = (long)time;
					OnGoGame();
				}
			},
			() => {
				TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowBuilding;
			});
		}
	}
	
}
