/*
 * Runs the seed-sowing window for one map plot set by the static Init. Start loads the thumbnail
 * atlas bundle asynchronously, then builds one SubWindowSowingItem for each shop entry with a
 * nonzero draw_flag and shop_tag 6. The list is sorted by view_priority and restored to the last
 * scroll position. A row press calls SelectItem, which sets the plot's grow timing, sends a
 * payment or purchase request, and closes the window. The fields are static, so the atlas
 * reference, plot and scroll offset are shared by every instance.
 */
using UnityEngine;
using System.Collections.Generic;
using Talrora.Net;
using Talrora;

public class SubWindowSowing : SubWindow
{
	public static GameObject thmAtlas;
	static MapObject mapObject;
	/// <summary>
	/// Update stores the negated clipRange.y every frame, and the next Start applies it with
	/// MoveRelative so the list reopens at the same scroll position.
	/// </summary>
	static float listOffset;
	static UIPanel listUIPanel;
	static SubWindowSowing_MagicWateringCan_Check magicWateringCanCheck;

	public GameObject itemPrefab;
	public GameObject unlockPrefab;
	public GameObject magicWateringCanPrefab;

	GameObject grid;

	void Start()
	{
		// Input stays blocked until the atlas bundle has loaded and the list is built; on a load
		// error it is re-enabled without building the list.
		UICamera.allowInput = false;
		
		TalroraApp.SharedInstance.MapAssetManager.Load("Thm_Gardening_Atlas"+ ClientDefine.AssetBundleExtension, (bundle, IsError) => {
			// On a load error, input is enabled again and no list is built.
			if (IsError || bundle == null) { UICamera.allowInput = true; return; }
			
			thmAtlas = (GameObject)Instantiate(bundle);
			thmAtlas.transform.parent = transform;
			
			TutorialCompletion.topScene = TutorialCompletion.SceneID.SubWindowSowing;
			
			SubWindow.OpenPlayerInfo();
			grid = transform.Find("Root/list/Grid").gameObject;
			
			var itemData = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_npc_shop_list>();
			var itemList = new List<tm_npc_shop_list_list>();
			for(int i = 0; i < itemData.items.Length; i++){
				tm_npc_shop_list_list d = itemData.items[i];
				if(d.draw_flag == 0) continue;
				if(d.shop_tag != 6) continue;
				
				itemList.Add(d);
			}
			
			// Subtraction gives an ascending order, so priority 3 comes before priority 5.
			itemList.Sort((tm_npc_shop_list_list a, tm_npc_shop_list_list b) => { return a.view_priority - b.view_priority; });
			
			for(int i = 0; i < itemList.Count; ++i){
				tm_npc_shop_list_list d = itemList[i];
				
				GameObject     item = Instantiate(itemPrefab) as GameObject;
				item.transform.parent        = grid.transform;
				item.transform.localPosition = Vector3.zero;

				SubWindowSowingItem      swsi = item.GetComponent<SubWindowSowingItem>();
				swsi.Init(this, d.item_template_id);
			}
			
			// Asks UIGrid to lay out the newly added children.
			grid.GetComponent<UIGrid>().repositionNow = true;
			
			UICamera.allowInput = true;
			
			GameObject obj = transform.Find("Root/list").gameObject;
			listUIPanel = obj.GetComponent<UIPanel>();
			
			UIDraggablePanel     panel = obj.GetComponent<UIDraggablePanel>();
			panel.MoveRelative(new Vector3(0.0f, listOffset, 0.0f));
			
			// Until this line runs, magicWateringCanCheck may be null, which is why SelectItem and
			// CreateMagicWateringCanAnimation check it.
			magicWateringCanCheck = transform.FindChild("Root/MagicWateringCan_Check").gameObject.GetComponent<SubWindowSowing_MagicWateringCan_Check>();
			magicWateringCanCheck.SetWindow(this);
		});
	}

	void Update()
	{
		// Nothing happens until the atlas has loaded and Init has supplied a plot.
		if(!thmAtlas) return;

		if(!mapObject) return;

		// Any plot state other than WaitFlower closes the window.
		if(mapObject.state != MapObjectPutList.State.WaitFlower) {
			// 普通ここには来ない
			OnGoGame();
		}

		listOffset = -listUIPanel.clipRange.y;
	}
	
	public static void Init(MapObject _mapObject)
	{
		mapObject   = _mapObject;
	}
	
	public void SelectItem(tm_seed_info_list itemInfo)
	{
		SoundPlayer.PlaySE(SoundPlayer.SE.SE_WEED_PUT);

		bool isUseMagicCan = (magicWateringCanCheck != null) && (magicWateringCanCheck.IsUseMagicCan);
		
		mapObject.state            = MapObjectPutList.State.GrowFlower;
		mapObject.putData.flowerId = itemInfo.item_template_id;
		mapObject.startTime        = (long)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
		// The magic can halves grow_time using integer division. For example, grow_time 7200 gives
		// endTime = startTime + 3600, and deadTime adds dead_time to that.
		mapObject.endTime          = mapObject.startTime + itemInfo.grow_time / (isUseMagicCan ? 2 : 1);
		mapObject.deadTime         = mapObject.endTime + itemInfo.dead_time;

		//公園無料開放対応（チケットが足りなければチケット消費がし（支払い）、そうでなければもらった、みたいに扱ってよしなに）
		if(itemInfo.payment > GameDataManager.PlayerInfo.total_ticket) {
			var req = (ReqPaymentSeed)TalroraNetCommand.REQ_PAYMENT_SEED.ToRequest();
			req.item_template_id = (uint)mapObject.id;
			req.item_index_x_y   = mapObject.itemIndex;
			req.seed_id          = (uint)mapObject.putData.flowerId;
			req.exchange_flag    = (uint)(isUseMagicCan ? 1 : 0);
			req.time             = (uint)mapObject.startTime;
			req.Connect(null);
		} else {
			GameDataManager.AddMoney(-itemInfo.price);

			Map.sharedInstance.GetCoinXP( mapObject.transform.localPosition, -itemInfo.price, 0);
			
			var req = (ReqBuySeed)TalroraNetCommand.REQ_BUY_SEED.ToRequest();
			req.item_template_id = (uint)mapObject.id;
			req.item_index_x_y   = mapObject.itemIndex;
			req.seed_id          = (uint)mapObject.putData.flowerId;
			req.exchange_flag    = (uint)(isUseMagicCan ? 1 : 0);
			req.time             = (uint)mapObject.startTime;
			req.Connect(null);
		}

		if(isUseMagicCan) {
			// Using the can consumes one ticket piece.
			GameDataManager.AddTicketPiece(-1);
		}
		if(CharaManager.SharedInstance != null) {
			CharaManager.SharedInstance.WateringKitty(mapObject);
		}
		
		CreateMagicWateringCanAnimation();

		SubWindow.instance.OnGoGame();
	}
	
	/// <summary>
	/// Searches the grid of SubWindow.instance and returns the first child whose
	/// SubWindowSowingItem has the given itemID, or null if none matches. Every child is expected
	/// to carry that component.
	/// </summary>
	public static GameObject GetItemObjectFromID(int itemID)
	{
		GameObject grid = SubWindow.instance.transform.Find("Root/list/Grid").gameObject;
		for(int i = 0; i < grid.transform.childCount; ++i){
			GameObject item = grid.transform.GetChild(i).gameObject;
			if(item.GetComponent<SubWindowSowingItem>().itemID != itemID) continue;
			return item;
		}
		return null;
	}

	// 魔法のじょうろ使用チェック
	public void OnCheckMagicWateringCan(bool bCheck)
	{
		// grid is assigned only inside the bundle callback, so toggles that happen earlier are
		// ignored.
		if(grid == null) {
			return;
		}
		SubWindowSowingItem[] swsiTbl = grid.GetComponentsInChildren<SubWindowSowingItem>();
		foreach(SubWindowSowingItem swsi in swsiTbl) {
			swsi.SetTimeText(bCheck);
		}
	}

	// 魔法のじょうろ使用時のアニメーションを生成
	void CreateMagicWateringCanAnimation()
	{
		if(magicWateringCanCheck == null) {
			return;
		}
		if(!magicWateringCanCheck.IsUseMagicCan) {
			return;
		}

		// The effect and its children are put on the CameraGame layer, then placed under the plot
		// at -Vector3.forward.
		GameObject obj = Instantiate(magicWateringCanPrefab) as GameObject;
		GameObjectUtil.SetLayerRecursively(obj.transform, (int)ClientDefine.Layer.CameraGame);
		obj.transform.parent = mapObject.transform;
		obj.transform.localPosition = -Vector3.forward;
	}
}
