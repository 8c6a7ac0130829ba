/*
 * お花を育てウィンドウ
 */

using UnityEngine;
using System;

using Talrora;
using Net = Talrora.Net;


/// <summary>
/// Window for a growing flower on the map: it shows the time left, the progress, the coin and exp
/// rewards, and the ticket cost to harvest now. Init must supply the map object before Start.
/// </summary>
public class SubWindowGrowFlower : SubWindow
{
	static UISlider slider;
	static UISysFontLabel labelTime;
	static UISysFontLabel labelTicket;
	
	static int localTicket;
	
	static MapObject mapObject;
	
	static int itemID;
	/// <summary>
	/// Seed template row looked up by the flower ID, not by the map object's own ID.
	/// </summary>
	static Net.tm_seed_info_list itemInfo;
	
	// ----------------------------------------------------------------------
	// 初期化
	// ----------------------------------------------------------------------
	void Start()
	{
		SubWindow.OpenPlayerInfo();
		
		slider = transform.Find("Root/Progress Bar").GetComponent<UISlider>();
		
		// The seed table is fetched from the template manager and searched with GetFromID.
		Net.tm_seed_info Temlist = TalroraApp.SharedInstance.ItemTemplateManager.Get<Net.tm_seed_info>();
		
		itemID = mapObject.putData.flowerId;
		itemInfo = Temlist.GetFromID (itemID);
		
		UISysFontLabel labelTitle = transform.Find("Root/label/label_title").GetComponent<UISysFontLabel>();
		labelTitle.Text = Localization.instance.Get ("ITEM_NAME_" + itemID.ToString("X8"));
		
		labelTitle = transform.Find("Root/label/label_coin").GetComponent<UISysFontLabel>();
		// get_money and get_exp are the rewards shown before harvest.
		labelTitle.Text = "" + itemInfo.get_money;
		
		labelTitle = transform.Find("Root/label/label_exp").GetComponent<UISysFontLabel>();
		labelTitle.Text = "" + itemInfo.get_exp;
		
		// The harvest-now price comes from get_now_payment passed through GetEndTimeTicket.
		localTicket = mapObject.GetEndTimeTicket(itemInfo.get_now_payment);
		labelTicket = transform.Find("Root/label/label_ticket").GetComponent<UISysFontLabel>();
		labelTicket.Text = localTicket.ToString();
		
		labelTime = transform.Find("Root/label/label_time").GetComponent<UISysFontLabel>();
		
		UIButtonMessage button = transform.Find("Root/ticket_Button").GetComponent<UIButtonMessage>();
		button.target = gameObject;
		button.functionName = "OnEndTime";
		
		// サムネイルの読み込み
		UICamera.allowInput = false;
		TalroraApp.SharedInstance.MapAssetManager.Load("Thm_Gardening_Atlas" + ClientDefine.AssetBundleExtension, (UnityEngine.Object bundle, bool IsError) => {
			if (IsError == true || bundle == null) {
				UICamera.allowInput = true;
				return;
			}
			
			GameObject go = Instantiate(bundle) as GameObject;
			go.transform.parent = transform;
			
			UISprite thumbnail = transform.Find("Root/thumbnail").GetComponent<UISprite>();
			Vector3 scale = thumbnail.transform.localScale;
			thumbnail.atlas = go.GetComponent<UIAtlas>();
			thumbnail.spriteName = itemID.ToString("X8") + "_th";
			thumbnail.MakePixelPerfect();
			GameObjectUtil.FixScale(scale, thumbnail.transform);
			
			UICamera.allowInput = true;
		});
	    
	
	}
	
	// ----------------------------------------------------------------------
	// 更新
	// ----------------------------------------------------------------------
	void Update()
	{
		if ((bool)!mapObject) return;
		
		if (mapObject.state != MapObjectPutList.State.GrowFlower) {
			// The cost is zeroed before the window closes itself once the flower leaves the
			// GrowFlower state.
			localTicket = 0;
			OnGoGame();
		}
		labelTime.Text = TimeToString(mapObject.GetTimeLeft());
		slider.sliderValue = mapObject.GetTimeRate();
		
		// The label is updated only when the cost changes.
		int ticket = mapObject.GetEndTimeTicket(itemInfo.get_now_payment);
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
		mapObject = _mapObject;
	}
	
	// ----------------------------------------------------------------------
	// お花を回収
	// ----------------------------------------------------------------------
	void OnEndTime()
	{
		// Not enough tickets: a market offer is shown, and no harvest dialog follows.
		if (GameDataManager.PlayerInfo.total_ticket < localTicket)
		{
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", () => {
				OnGoMarket();
			},
			() => {
			});
			return;
		}
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
		PopUpWindowFactory.CreateYesNo(string.Format(Localization.instance.Get("GARDENING_003")), () => {
			// Checked again on confirm, because the flower can finish growing while the dialog is
			// open. In that case nothing is charged.
			if (mapObject.state == MapObjectPutList.State.GrowFlower) {
				GameDataManager.AddTicket(-localTicket);
				ulong time = MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
				// The request carries both the map object's template ID and the seed ID of the
				// flower planted there.
				Net.ReqPaymentHarvestFlower request = Net.TalroraNetCommandExtension.ToRequest(Net.TalroraNetCommand.REQ_PAYMENT_HARVEST_FLOWER) as Net.ReqPaymentHarvestFlower;
				request.item_template_id = (uint)mapObject.id;
				request.item_index_x_y = mapObject.itemIndex;
				request.seed_id = (uint)mapObject.putData.flowerId;
				request.time = (uint)time;
				request.Connect();
				
				// endTime is set to the time sent in the request before the window closes.
				mapObject.endTime = (long)time;
				OnGoGame();
			}
		},
		() => {
		});
	}
	
}
