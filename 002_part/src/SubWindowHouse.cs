/*
 * 家系アイテム編集ウィンドウ
 */

using UnityEngine;
using System.Collections.Generic;
using System;

using Talrora;
using Net = Talrora.Net;


/// <summary>
/// Window for changing a house object's decoration. After its atlas loads, it lists a leading entry
/// with ID 0, then owned decorations, then shop decorations, all for the house's character.
/// SelectItem then applies a choice, sends the matching request and closes the window. The map
/// object comes from Init before Start.
/// </summary>
public class SubWindowHouse : SubWindow
{
	/// <summary>
	/// Static atlas instance. Update waits for it, so camera focusing starts only after a
	/// successful load.
	/// </summary>
	public static GameObject thmAtlas;
	/// <summary>
	/// Prefab for one list entry, instantiated by AddItem.
	/// </summary>
	public GameObject itemPrefab;
	
	static MapObject mapObject;
	
	static int itemID;
	static MapObjectInfo.Item itemInfo;
	
	
	// ----------------------------------------------------------------------
	// 初期化
	// ----------------------------------------------------------------------
	void Start()
	{
		// Input stays blocked until the atlas load callback runs.
		UICamera.allowInput = false;
		itemID = mapObject.id;
		itemInfo = mapObject.itemInfo;
		
		UISysFontLabel labelTitle = transform.Find("Root/title_board/label_title").GetComponent<UISysFontLabel>();
		labelTitle.Text = Localization.instance.Get ("ITEM_NAME_" + itemID.ToString("X8"));
		
		// サムネイルの読み込み
		TalroraApp.SharedInstance.MapAssetManager.Load("Thm_RoofDeco_Atlas" + ClientDefine.AssetBundleExtension, (UnityEngine.Object bundle, bool IsError) => {
			if (IsError == true || bundle == null) { UICamera.allowInput = true; return; }
			
			thmAtlas = Instantiate(bundle) as GameObject;
			thmAtlas.transform.parent = transform;
			
			// The player info panel opens only after a successful load.
			SubWindow.OpenPlayerInfo();
			
			GameObject list = transform.Find("Root/list/Grid").gameObject;
			
			Net.tm_npc_shop_list tmShopList = TalroraApp.SharedInstance.ItemTemplateManager.Get<Net.tm_npc_shop_list>();
			List<Net.tm_npc_shop_list_list> shopList = new List<Net.tm_npc_shop_list_list>();
			for (int i = 0; i < tmShopList.items.Length; i++)
			{
				Net.tm_npc_shop_list_list item = tmShopList.items[i];
				// Shop rows are kept only if they are drawn, have shop_tag 5, are not already
				// owned, and belong to the same character as this house.
				if (item.draw_flag == 0) continue;
				if (item.shop_tag != 5) continue;
				if (MapObjectPutList.GetDecoration (item.item_template_id) == true) continue;
				if (GetMapObjectCharacterID(item.item_template_id) != itemInfo.character_id) continue;
				shopList.Add (item);
			}
			
			// Sorted by ascending view_priority.
			shopList.Sort((Net.tm_npc_shop_list_list a, Net.tm_npc_shop_list_list b) => {
				return a.view_priority - b.view_priority;
			});
			
			// The first entry gets ID 0.
			AddItem(itemPrefab, list.transform, 0);
			
			// Owned decorations are added before shop decorations, so owned ones appear first.
			foreach(MapObjectPutList.Decoration item in MapObjectPutList.DecorationToArray())
			{
				if (GetMapObjectCharacterID(item.item_template_id) != itemInfo.character_id) continue;
				AddItem(itemPrefab, list.transform, item.item_template_id);
			}
			
			for (int i = 0; i < shopList.Count; i++)
			{
				AddItem(itemPrefab, list.transform, shopList[i].item_template_id);
			}
			
			
			// The grid is repositioned once, after all entries have been added.
			list.GetComponent<UIGrid>().repositionNow = true;
			UICamera.allowInput = true;
		});
	    
	
	}
	
	// ----------------------------------------------------------------------
	// 更新
	// ----------------------------------------------------------------------
	void Update()
	{
		// Waits until the atlas has loaded before focusing the camera.
		if ((bool)!thmAtlas) return;
		if ((bool)!mapObject) return;
		
		// カメラのフォーカスを設定
		Vector3 focusPos = CameraController.CameraClipingClamp(GetWorldOffsetScreenPoint(mapObject.transform.localPosition, new Vector3(-160, -48 ,0))); 
		CameraFocus(focusPos);
	}
	
	// ----------------------------------------------------------------------
	// アイテムのキャラクターIDを取得
	// ----------------------------------------------------------------------
	int GetMapObjectCharacterID(int id)
	{
		// Unknown IDs map to 0, so they pass the character filter only for a house whose
		// character_id is 0.
		MapObjectInfo.Item info = MapObjectInfo.GetItemFromID(id);
		if (info == null) return 0;
		return info.character_id;
	}
	
	// ----------------------------------------------------------------------
	// 初期化
	// ----------------------------------------------------------------------
	public static void Init(MapObject _mapObject)
	{
		mapObject = _mapObject;
	}
	
	// ----------------------------------------------------------------------
	// アイテムの変更
	// ----------------------------------------------------------------------
	public static void SelectItem(int unlockFlag, int roofID)
	{
		// UnlockBranch shows its own dialogs and sound. Any nonzero flag stops here.
		if (UnlockBranch(unlockFlag) == false) return;
		
		// Picking the current decoration just closes the window.
		if ((int)mapObject.putData.decorationId == roofID)
		{
			instance.OnGoGame();
			return;
		}
		
		// 課金対象じゃない
		if (MapObjectPutList.GetDecoration(roofID) == true)
		{
			Net.ReqChangeDecoration request = Net.TalroraNetCommandExtension.ToRequest(Net.TalroraNetCommand.REQ_CHANGE_DECORATION) as Net.ReqChangeDecoration;
			request.item_template_id = (uint)mapObject.id;
			request.decoration_id = (uint)roofID;
			request.old_decoration_id = mapObject.putData.decorationId;
			request.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			request.Connect();
			
			mapObject.putData.decorationId = (uint)roofID;
			mapObject.reloadFlag = true;
			instance.OnGoGame();
		}
		else
		{
			MapObjectInfo.Item roofInfo = MapObjectInfo.GetItemFromID(roofID);
			// PayPrice is checked before CoinPrice, so an item with both uses the ticket dialog
			// and payment request. DecideRoofChange still deducts both prices.
			if (roofInfo.PayPrice > 0)
			{
				PopUpWindowFactory.CreateYesNo(string.Format(Localization.instance.Get("GARDENING_003")), () => {
					Net.ReqPaymentDecoration requestPayment = Net.TalroraNetCommandExtension.ToRequest(Net.TalroraNetCommand.REQ_PAYMENT_DECORATION) as Net.ReqPaymentDecoration;
					requestPayment.item_template_id = (uint)mapObject.id;
					requestPayment.decoration_id = (uint)roofID;
					requestPayment.old_decoration_id = mapObject.putData.decorationId;
					requestPayment.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
					requestPayment.Connect();
					
					DecideRoofChange(roofID, roofInfo);
					instance.OnGoGame();
				},
				() => {
				});
			}
			else if (roofInfo.CoinPrice > 0)
			{
				PopUpWindowFactory.CreateYesNoLocalize("ROOFDECO_004", () => {
					Net.ReqBuyDecoration requestBuy = Net.TalroraNetCommandExtension.ToRequest(Net.TalroraNetCommand.REQ_BUY_DECORATION) as Net.ReqBuyDecoration;
					requestBuy.item_template_id = (uint)mapObject.id;
					requestBuy.decoration_id = (uint)roofID;
					requestBuy.old_decoration_id = mapObject.putData.decorationId;
					requestBuy.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
					requestBuy.Connect();
					
					DecideRoofChange(roofID, roofInfo);
					instance.OnGoGame();
				},
				() => {
				});
			}
			else
			{
				Net.ReqBuyDecoration requestBuy = Net.TalroraNetCommandExtension.ToRequest(Net.TalroraNetCommand.REQ_BUY_DECORATION) as Net.ReqBuyDecoration;
				requestBuy.item_template_id = (uint)mapObject.id;
				requestBuy.decoration_id = (uint)roofID;
				requestBuy.old_decoration_id = mapObject.putData.decorationId;
				requestBuy.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
				requestBuy.Connect();
				
				DecideRoofChange(roofID, roofInfo);
				instance.OnGoGame();
			}
		}
		
	}
	
	/// <summary>
	/// Deducts both prices locally, shows a negative coin amount at the object, and records the
	/// decoration as owned. Later picks of this ID then take the no-cost change path.
	/// </summary>
	public static void DecideRoofChange(int roofID, MapObjectInfo.Item roofInfo)
	{
		GameDataManager.AddMoney(-roofInfo.CoinPrice);
		GameDataManager.AddTicket(-roofInfo.PayPrice);
		Map.sharedInstance.GetCoinXP(mapObject.transform.localPosition, -roofInfo.CoinPrice, 0);
		MapObjectPutList.AddDecoration(new MapObjectPutList.Decoration{ item_template_id = roofID });
		mapObject.putData.decorationId = (uint)roofID;
		mapObject.reloadFlag = true;
	}
	
	/// <summary>
	/// Adds a prefab copy at local zero under the grid. The grid positions the entries later, and
	/// the copy's SubWindowHouseItem receives the ID.
	/// </summary>
	public static void AddItem(GameObject itemObject, Transform parent, int itemID)
	{
	  	GameObject go = UnityEngine.Object.Instantiate(itemObject) as GameObject;
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		
		SubWindowHouseItem sw = go.GetComponent<SubWindowHouseItem>();
		sw.Init(itemID);
	}
	
	// ----------------------------------------------------------------------
	// 建物ID
	// ----------------------------------------------------------------------
	public static int GetItemID()
	{
		// Reads the static map object, so this is valid only after Init.
		return mapObject.id;
	}
	
	// ----------------------------------------------------------------------
	// 現在の装飾ID
	// ----------------------------------------------------------------------
	public static int GetDecorationID()
	{
		// The decoration ID is stored unsigned and returned as int.
		return (int)mapObject.putData.decorationId;
	}
}
