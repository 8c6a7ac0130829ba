/*
 * Runs the store sub-window for one building on the map. It shows the item's name and yield, the
 * time left on the sale and the ticket cost to end it early, and it offers a rank-up to the next
 * item template. Init must be called with the building before Start runs, because Start and every
 * handler read static fields that all instances share. Update keeps the timer, progress bar,
 * ticket cost and camera in step with the building. Buttons are wired in code through
 * UIButtonMessage to OnRankUP and OnEndTime, and the popup's buttons to RankupOK and RankupCancel.
 */
using UnityEngine;
using System;
using Talrora;
using Talrora.Net;

public class SubWindowStore : SubWindow
{
	public static GameObject thmAtlas;
	static UISlider slider;
	static UISysFontLabel labelTime;
	static UISysFontLabel labelTicket;
	static int localTicket;
	
	static MapObject mapObject;
	static int itemID;
	static MapObjectInfo.Item itemInfo;
	static MapObjectInfo.Item rankupInfo;

	public GameObject levelupWindowPrefab;
	public GameObject levelupWindowObject;
	
	void Start()
	{
		TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowShopSale;
		
		OpenPlayerInfo();
		
		slider = transform.Find("Root/Progress Bar").GetComponent<UISlider>();
		
		itemID = mapObject.id;
		itemInfo = mapObject.itemInfo;
		
		UISysFontLabel label;
		label = transform.Find("Root/label/label_title").GetComponent<UISysFontLabel>();
		// Names are looked up by the id as eight uppercase hex digits; id 255 gives
		// ITEM_NAME_000000FF. Thumbnails use the same digits plus _th.
		label.Text = Localization.instance.Get("ITEM_NAME_" + itemID.ToString("X8"));
		
		label = transform.Find("Root/label/label_coin").GetComponent<UISysFontLabel>();
		label.Text = string.Empty + itemInfo.get_money;
		
		label = transform.Find("Root/label/label_exp").GetComponent<UISysFontLabel>();
		label.Text = string.Empty + itemInfo.get_exp;
		
		// A zero next template id means there is no rank-up, and the button is hidden.
		if (itemInfo.next_item_template_id != 0) {
			rankupInfo = MapObjectInfo.GetItemFromID(itemInfo.next_item_template_id);
			
			label = transform.Find("Root/level_up_button/label_coin").GetComponent<UISysFontLabel>();
			// A positive ticket price wins over the coin price: the label shows tickets and the
			// other icon is hidden. OnRankUP uses the same rule.
			if (rankupInfo.PayPrice > 0) {
				label.Text = string.Empty + rankupInfo.PayPrice;
				transform.Find("Root/level_up_button/Sprite (icon000)").gameObject.SetActiveRecursively(false);
			}
			else {
				label.Text = string.Empty + rankupInfo.CoinPrice;
				transform.Find("Root/level_up_button/Sprite (icon001)").gameObject.SetActiveRecursively(false);
			}
			
			UIButtonMessage message = transform.Find("Root/level_up_button/Sprite (sub_win011)").GetComponent<UIButtonMessage>();
			message.target = gameObject;
			message.functionName = "OnRankUP";
			
			var manager = TalroraApp.SharedInstance.ItemTemplateManager;
			var trigger = manager.Get<tm_unlock_trigger_info>();
			var unlock = trigger.GetFromID(itemInfo.next_item_template_id);
			// With no unlock trigger for the next item, the button stays. With a trigger, it stays
			// only if Unlock() returns true.
			if (unlock == null) {
			}
			else if (!unlock.Unlock()) {
				transform.Find("Root/level_up_button").gameObject.SetActiveRecursively(false);
			}
		}
		else {
			transform.Find("Root/level_up_button").gameObject.SetActiveRecursively(false);
		}
		
		// localTicket caches the ticket cost shown in the label. Update rewrites the label only
		// when the cost changes, and OnEndTime charges this cached value.
		localTicket = mapObject.GetEndTimeTicket(itemInfo.get_now_payment);
		
		labelTicket = transform.Find("Root/label/label_ticket").GetComponent<UISysFontLabel>();
		labelTicket.Text = localTicket.ToString();
		
		labelTime = transform.Find("Root/label/label_time").GetComponent<UISysFontLabel>();
		
		UIButtonMessage buttonMessage = transform.Find("Root/ticket_Button").GetComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		buttonMessage.functionName = "OnEndTime";
		
		{
			// サムネイル表示用のアトラスを読み込む
			UICamera.allowInput = false;
			var application = TalroraApp.SharedInstance;
			application.MapAssetManager.Load("Thm_Building_Atlas" + ClientDefine.AssetBundleExtension, (UnityEngine.Object bundle, bool IsError) => {
				if (IsError || (bundle == null)) {
					UICamera.allowInput = true;
					return;
				}

				thmAtlas = (GameObject)Instantiate(bundle);
				// The atlas is parented under this window, so it is destroyed with it.
				thmAtlas.transform.parent = this.transform;

				UISprite thumbnail = transform.Find("Root/thumbnail").GetComponent<UISprite>();
				Vector3 localScale = thumbnail.transform.localScale;
				thumbnail.atlas = thmAtlas.GetComponent<UIAtlas>();
				thumbnail.spriteName = itemID.ToString("X8") + "_th";
				// MakePixelPerfect resizes the sprite to its native size; the scale saved
				// beforehand is then passed to FixScale.
				thumbnail.MakePixelPerfect();
				GameObjectUtil.FixScale(localScale, thumbnail.transform);
				
				UICamera.allowInput = true;

				return;
			});
		}
	}
	
	void Update()
	{
		// Unity's bool conversion is also false for a destroyed building, so updates stop once the
		// building is removed.
		if (!mapObject) {
			return;
		}

		int ticket = mapObject.GetEndTimeTicket(itemInfo.get_now_payment);
		int time = mapObject.GetTimeLeft();
		float rate = mapObject.GetTimeRate();
		// Outside ShopSale the window shows a finished sale: no ticket cost, zero time and a full
		// bar.
		if (mapObject.state != MapObjectPutList.State.ShopSale) {
			ticket = 0;
			time = 0;
			rate = 1f;
		}

		labelTime.Text = TimeToString(time);
		slider.sliderValue = rate;
		
		if (ticket != localTicket) {
			localTicket = ticket;
			labelTicket.Text = localTicket.ToString();
		}
		
		// Each frame, the camera is aimed at a point offset from the building and clamped to the
		// camera limits.
		Vector3 vec = GetWorldOffsetScreenPoint(mapObject.transform.localPosition, new Vector3(-160, -48, 0));
		vec = CameraController.CameraClipingClamp(vec);
		CameraFocus(vec);
	}
	
	public static void Init(MapObject _mapObject)
	{
		mapObject = _mapObject;
	}
	
	// ランクアップ
	void OnRankUP()
	{
		// Checks run in order: too few tickets offers the market, too few coins shows a notice,
		// and otherwise the confirmation popup is built.
		if (Talrora.GameDataManager.PlayerInfo.total_ticket < rankupInfo.PayPrice) {
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			//ダイアログ
			PopUpWindowFactory.CreateYesNoLocalize("MARKET_005",()=>{  //もとたまカードが足りません。
			                                         	OnGoMarket();
			                                         },()=>{
			                                         	TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowShopSale;
			                                         });
		}
		else if (Talrora.GameDataManager.PlayerInfo.money < rankupInfo.CoinPrice) {
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			PopUpWindowFactory.CreateOkLocalize("MARKET_004_2",null);
			return;
		}
		else {
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
			levelupWindowObject = Instantiate(levelupWindowPrefab) as GameObject;
			levelupWindowObject.transform.parent = transform;
			// A 960 by 640 collider is added to the popup so it receives touches over that area.
			BoxCollider box = levelupWindowObject.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 0f, 1f);
			box.size = new Vector3(960, 640, 0);

			UISprite sprite;
			UISysFontLabel label;
			if (rankupInfo.PayPrice > 0)
			{
				label = levelupWindowObject.transform.Find("Balloon/Label_Money").GetComponent<UISysFontLabel>();
				label.Text = rankupInfo.PayPrice.ToString();
				sprite = levelupWindowObject.transform.Find("Balloon/Icon_Money").GetComponent<UISprite>();
				sprite.spriteName = "icon001";
				sprite.MakePixelPerfect();
			}
			else
			{
				label = levelupWindowObject.transform.Find("Balloon/Label_Money").GetComponent<UISysFontLabel>();
				label.Text = rankupInfo.CoinPrice.ToString();
				sprite = levelupWindowObject.transform.Find("Balloon/Icon_Money").GetComponent<UISprite>();
				sprite.spriteName = "icon000";
				sprite.MakePixelPerfect();
				
			}
			// Both thumbnails use thmAtlas from Start's asset load, so that load must have
			// finished.
			sprite = levelupWindowObject.transform.Find("Panel/Left/Building_Old").GetComponent<UISprite>();
			sprite.atlas = thmAtlas.GetComponent<UIAtlas>();
			sprite.spriteName = itemID.ToString("X8") + "_th";
			sprite.MakePixelPerfect();
			sprite = levelupWindowObject.transform.Find("Panel/Right/Building_New").GetComponent<UISprite>();
			sprite.atlas = thmAtlas.GetComponent<UIAtlas>();
			sprite.spriteName = rankupInfo.ID.ToString("X8") + "_th";
			sprite.MakePixelPerfect();
			
			label = levelupWindowObject.transform.Find("Balloon/Label_Time").GetComponent<UISysFontLabel>();
			label.Text = LevelupTimeString(rankupInfo.BuildTime);
			label = levelupWindowObject.transform.Find("Panel/Left/Label_Money").GetComponent<UISysFontLabel>();
			label.Text = itemInfo.get_money.ToString();
			label = levelupWindowObject.transform.Find("Panel/Left/Label_Time").GetComponent<UISysFontLabel>();
			label.Text = LevelupTimeString(itemInfo.get_time);
			label = levelupWindowObject.transform.Find("Panel/Right/Label_Money").GetComponent<UISysFontLabel>();
			label.Text = rankupInfo.get_money.ToString();
			label = levelupWindowObject.transform.Find("Panel/Right/Label_Time").GetComponent<UISysFontLabel>();
			label.Text = LevelupTimeString(rankupInfo.get_time);
			
			UIButtonMessage message = levelupWindowObject.transform.Find("Button_ok").GetComponent<UIButtonMessage>();
			message.target = gameObject;
			message.functionName = "RankupOK";
			message = levelupWindowObject.transform.Find("Button_back").GetComponent<UIButtonMessage>();
			message.target = gameObject;
			message.functionName = "RankupCancel";
		}
	}

	/// <summary>
	/// Each part is padded to at least two digits: 3725 gives 01:02:05. Hours are not capped, so
	/// 360000 gives 100:00:00.
	/// </summary>
	private string LevelupTimeString(int time)
	{
		int hour = time / 3600;
		int min = time % 3600 / 60;
		int sec = time % 60;
		
		return hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");
	}

	private void RankupOK()
	{
		// The branches differ only in request type, paid with tickets or with coins. Each request
		// is filled from mapObject before Rankup is called on it, with the server Unix time cast
		// to uint.
		if (rankupInfo.PayPrice > 0) {
			ulong time = MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			var req = (ReqPaymentLvupShop)TalroraNetCommand.REQ_PAYMENT_LVUP_SHOP.ToRequest();
			req.item_template_id = (uint)mapObject.id;
			req.item_index_x_y = mapObject.itemIndex;
			req.time = (uint)time;
			req.Connect();
			mapObject.Rankup(rankupInfo.ID);
			OnGoGame();
		}
		else {
			ulong time = MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			var req = (ReqLvupShop)TalroraNetCommand.REQ_LVUP_SHOP.ToRequest();
			req.item_template_id = (uint)mapObject.id;
			req.item_index_x_y = mapObject.itemIndex;
			req.time = (uint)time;
			req.Connect();
			mapObject.Rankup(rankupInfo.ID);
			OnGoGame();
		}
		
		// Both prices are deducted whichever branch ran, and the coin change is passed to
		// GetCoinXP at the building's position.
		Talrora.GameDataManager.AddMoney(-rankupInfo.CoinPrice);
		Talrora.GameDataManager.AddTicket(-rankupInfo.PayPrice);
		Map.sharedInstance.GetCoinXP(mapObject.gameObject.transform.localPosition, -rankupInfo.CoinPrice, 0);
	}
	
	private void RankupCancel()
	{
		// Only the popup is destroyed; the store window stays open and the tutorial scene returns
		// to this window.
		Destroy(levelupWindowObject);
		TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowShopSale;
	}
	
	void OnEndTime()
	{
		// topScene becomes Dialog before any check. A cost of zero or less only plays the cancel
		// sound.
		TutorialCompletion.topScene = TutorialCompletion.SceneID.Dialog;
		
		if (localTicket <= 0) {
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			return;
		}
		
		if (Talrora.GameDataManager.PlayerInfo.total_ticket < localTicket) {
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			
			//ダイアログ
			PopUpWindowFactory.CreateYesNoLocalize("MARKET_005",()=>{  //もとたまカードが足りません。
			                                         	OnGoMarket();
			                                         },()=>{
			                                         	TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowShopSale;
			                                         });
		}
		else {
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
			PopUpWindowFactory.CreateYesNo(
				string.Format(Localization.instance.Get("GARDENING_003"))
				,()=>{ //ダイアログ
					// The state is checked again on confirm, because the sale may have ended while
					// the dialog was open. endTime is set to the same server time sent in the
					// request.
					if (mapObject.state == MapObjectPutList.State.ShopSale ) {
						Talrora.GameDataManager.AddTicket(-localTicket);
						
						ulong time = MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
						var req = (ReqPaymentReceiveProceeds)TalroraNetCommand.REQ_PAYMENT_RECEIVE_PROCEEDS.ToRequest();
						req.item_template_id = (uint)mapObject.id;
						req.item_index_x_y = mapObject.itemIndex;
						req.time = (uint)time;
						req.Connect();
						mapObject.endTime = (long)time;
						OnGoGame();
					}
				}
				,() => {		//NO
					TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowShopSale;
				});
		}
	}
}
