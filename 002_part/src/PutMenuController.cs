/*
 * Runs the edit mode for putting one map object: buying it from the shop, moving an existing one,
 * placing a present, or taking one out of the warehouse. One of the static Set methods must run
 * before Start, because Start reads the static editMode, itemID, itemList and presentInfo. Start
 * picks which buttons to show, makes one grid marker per footprint cell and loads the preview
 * model asynchronously. Each LateUpdate, TouchProc drags itemGrid, then the preview, the button
 * row and the marker colours follow it. OnClickDecide branches on the mode, sends a request and
 * updates the map locally; Destroy() tears everything down.
 */
using UnityEngine;
using MeldavelMC.Unity;
using System.Collections;
using Talrora;
using Talrora.Net;

public class PutMenuController : MonoBehaviour
{

//--------------------
//	型宣言
//--------------------
	public enum Mode {
		/// <summary>
		/// Each mode is set by one static setter: ShopObject by SetPutItemID, MoveObject by
		/// SetMoveMapObject, PresentObject by SetPresentGetItemID, WarehouseObject by
		/// SetStoregeBoxItemID.
		/// </summary>
		ShopObject,
		MoveObject,
		PresentObject,
		WarehouseObject,
	};

//--------------------
//	定数宣言
//--------------------

//--------------------
//	staric変数
//--------------------
	public	static	Mode					editMode;

//--------------------
//	公開変数
//--------------------
	public	GameObject					decidePrefab;
	public	GameObject					cancelPrefab;
	public	GameObject					removePrefab;
	public	GameObject					rotatePrefab;
	public	GameObject					airshipPrefab;
	public	GameObject					warehousePrefab;
	public	GameObject					gridPrefab;
	public	GameObject					removeWindowPrefab;
	
//--------------------
//	内部変数
//--------------------
	GameObject				buttonObject;
	GameObject				removeWindowObject;

	public	MapObjectInfo.Item	itemInfo;
	public	GameObject			itemModel = null;
	/// <summary>
	/// Top-left cell of the footprint being placed; ItemIndex packs it, and every request sends it.
	/// </summary>
	public	static Map.Grid		itemGrid;
	public	Vector3				itemPos;
	public	Vector3				itemOffset;
	/// <summary>
	/// Half width and half height of the button row, used in LateUpdate to keep the whole row on
	/// screen.
	/// </summary>
	public	Vector3				buttonGlyphImage;

	/// <summary>
	/// True only while a drag that started on the item is in progress.
	/// </summary>
	public	static	bool				bMoveFlag = false;
	/// <summary>
	/// Rotation, 0 or 1; ResetRotate swaps width and height when it is 1. It is static, so a
	/// rotatable shop item keeps the last value; Start resets it only for items with way_type 0.
	/// </summary>
	public	static	int					bRotateFlag = 0;

//--------------------
//	Static変数
//--------------------
	static	int						itemID;
	static	MapObjectPutList.Item	itemList;
	/// <summary>
	/// Object being moved, or null in every other mode; LateUpdate hides it while the preview
	/// shows, and ObjectPutCheck treats its own cells as free.
	/// </summary>
	static	MapObject				mapObject;
	static	Talrora.Net.present_info	presentInfo;
	
//--------------------
//	内部変数
//--------------------
	Camera					camGame;
	Camera					camMenu;
	/// <summary>
	/// Footprint in cells after rotation, set by ResetRotate.
	/// </summary>
	int						gridSizeW, gridSizeH;
	/// <summary>
	/// One marker per footprint cell, in row-major order by gridSizeW.
	/// </summary>
	public	static	GameObject[]	gridModel;
	
//--------------------
//	公開変数
//--------------------
	public	static	float				moveDistance;
	public	bool				bPress = false;
	/// <summary>
	/// Set while the remove dialog, the warehouse dialog or world select is open, so TouchProc
	/// ignores input.
	/// </summary>
	public	bool				bTouchDisable = false;
	public	Vector2				touchPosOld;

//--------------------
//	MonoBehaviourメソッド
//--------------------
	void Start()
	{
		// camGame renders the map layer; camMenu, taken from layer 0, renders the button row.
		camGame = UICamera.FindCameraForLayer((int)ClientDefine.Layer.CameraGame).cachedCamera;
		camMenu = UICamera.FindCameraForLayer(0).cachedCamera;
		
		itemInfo = MapObjectInfo.GetItemFromID(itemID);
		// way_type 0 gets no rotate button, so the rotation is forced to 0 to keep the footprint
		// unrotated.
		if (itemInfo.way_type == 0) {
			bRotateFlag = 0;
		}

		if (editMode == Mode.MoveObject) {
			//	移動モードなら対象アイテムを取得
			mapObject = Map.GetMapObjectFromIndex(itemList.itemIndex);
		}
		else {
			mapObject = null;
		}
		// Move mode starts from the object's current cell and rotation.
		if (mapObject != null) {
			itemGrid = mapObject.mapGrid;
			bRotateFlag = mapObject.rotate;
			ResetRotate();
		}
		else {
			// Other modes centre the footprint under the camera by subtracting the offset before
			// snapping to a cell.
			ResetRotate();
			//	カメラの座標にアイテムを合わせる
			Map.WorldToGrid(camGame.transform.localPosition - itemOffset, out itemGrid);
		}
		itemPos = Map.GridToWorld(itemGrid);
		
		//	グリッド設置表示
		gridModel = new GameObject[itemInfo.GridWidth * itemInfo.GridHeight];
		for (int i = 0; i < gridModel.Length; i++) {
			gridModel[i] = Instantiate(gridPrefab) as GameObject;
			SetLayerRecursively(gridModel[i], (int)ClientDefine.Layer.CameraGame);
			gridModel[i].transform.parent = Map.GetRoot().transform;
		}
		
		// Button bits: 1 decide, 2 rotate, 4 remove, 8 cancel, 16 warehouse. Decide and cancel are
		// always on, and count tracks how many buttons are shown.
		int active = 1 | 8;
		int count = 2;
		//	回転ボタン
		if (itemInfo.way_type != 0) {
			active |= 2;
			count++;
		}

		//	売却ボタン
		if (mapObject != null) {
			// Selling is only offered when the object is not in the Building, rebuild, repair or
			// hiduke_repair states, and the item allows selling.
			if (mapObject.state != MapObjectPutList.State.Building &&
				mapObject.state != MapObjectPutList.State.rebuild &&
				mapObject.state != MapObjectPutList.State.repair &&
				mapObject.state != MapObjectPutList.State.hiduke_repair) 
			{
				if (itemInfo.sell_flag != 0) {
					active |= 4;
					count++;
				}
			}
		}
		
		if (editMode == Mode.MoveObject) {
			//タウン変更ボタン
			if (itemInfo.back_flag != 1 && itemList.state != 1) {
				active |= 16;
				count++;
			}
		}
		
		//	ボタン全体を原点より上へ上げる
		buttonObject = new GameObject();
		buttonObject.name = "button";
		buttonObject.transform.parent = this.gameObject.transform;
		buttonObject.transform.localPosition = new Vector3(0.0f, 64.0f, 0.0f);
		// Buttons are 110 apart. With count 3, the half width is 55*3 = 165 and the first x is
		// -55*2 = -110, which gives -110, 0 and 110.
		buttonGlyphImage.x = 110 / 2 * count;
		buttonGlyphImage.y = 110 / 2;
		
		int pos = -110 / 2 * (count - 1);
		GameObject		obj;
		UIClickEvent	clickEvent;
		// Each shown button takes the next slot, left to right, in the order decide, rotate,
		// remove, cancel, warehouse.
		if ((active & 1) != 0) {
			//	決定
			obj = CreateButton(buttonObject.transform, decidePrefab, new Vector3(pos, 0.0f));
			pos += 110;
			clickEvent = obj.GetComponent<UIClickEvent>();
			clickEvent.target = this.gameObject;
			clickEvent.functionName = "OnClickDecide";
		}
		if ((active & 2) != 0) {
			//	回転
			obj = CreateButton(buttonObject.transform, rotatePrefab, new Vector3(pos, 0.0f));
			pos += 110;
			clickEvent = obj.GetComponent<UIClickEvent>();
			clickEvent.target = this.gameObject;
			clickEvent.functionName = "OnClickRotate";
		}
		if ((active & 4) != 0) {
			//	撤去
			obj = CreateButton(buttonObject.transform, removePrefab, new Vector3(pos, 0.0f));
			pos += 110;
			clickEvent = obj.GetComponent<UIClickEvent>();
			clickEvent.target = this.gameObject;
			clickEvent.functionName = "OnClickRemove";
		}
		if ((active & 8) != 0) {
			//	中止
			obj = CreateButton(buttonObject.transform, cancelPrefab, new Vector3(pos, 0.0f));
			pos += 110;
			clickEvent = obj.GetComponent<UIClickEvent>();
			clickEvent.target = this.gameObject;
			clickEvent.functionName = "OnClickCancel";
		}
		if ((active & 16) != 0) {
			//	倉庫
			obj = CreateButton(buttonObject.transform, warehousePrefab, new Vector3(pos, 0.0f));
			pos += 110;
			clickEvent = obj.GetComponent<UIClickEvent>();
			clickEvent.target = this.gameObject;
			clickEvent.functionName = "OnClickWarehouse";
		}
		
		//	空母ボタン
		Talrora.Net.roc_town_info	townInfo = Talrora.GameDataManager.TownInfo;
		// The airship button is parented to the controller itself at a fixed spot, so it does not
		// follow the item like the row does.
		if (itemInfo.back_flag != 1) {
			if (townInfo.sizeup_flag != 0) {
				obj = CreateButton(this.gameObject.transform, airshipPrefab, new Vector3(420.0f, 260.0f, -1.0f));
				clickEvent = obj.GetComponent<UIClickEvent>();
				clickEvent.target = this.gameObject;
				clickEvent.functionName = "OnClickWorld";
			}
		}
		
		//	プレハブ読み込み
		TalroraApp.SharedInstance.MapAssetManager.Load (itemInfo.File + ClientDefine.AssetBundleExtension, (bundle, IsError) => 
		{
			if(true == IsError || null == bundle)
			{
				return;	
			}
			
			itemModel = (GameObject)Instantiate (bundle);
			itemModel.transform.parent = Map.GetRoot ().transform;
			// Scale zero keeps the fresh model invisible until LateUpdate gives it its mirrored
			// scale and position.
			itemModel.transform.localScale = Vector3.zero;
			SetLayerRecursively (itemModel, 9);
			MapObject.SetActiveName (itemModel, MapObject.GetObjectPath (itemInfo, bRotateFlag));
			
			// Roofs are only loaded for House items that already exist in the put list, since the
			// decoration id comes from itemList.
			if (null == itemList)
			{
				return;	
			}
			if (itemInfo.Type != MapObjectInfo.Type.House)
			{
				return;	
			}
			
			// A decorationId of 0 makes RoofLoad use the item's default roof.
			RoofLoad ((int)itemList.decorationId);
		});
	}
	
	/**
	 * 屋根読み込み
	 */
	private void RoofLoad (int roofID)
	{
		// A roof ID of 0 falls back to the default roof for the current itemID; any other value is
		// used as given.
		int roofID_ = 0;
		if (roofID == 0)
		{
			//	デフォルト屋根ＩＤ取得
			roofID_ = MapObject.GetRoofDefaultID (itemID);
		} else {
			roofID_ = roofID;
		}
		
		//	プレハブ読み込み
		TalroraApp.SharedInstance.MapAssetManager.Load (MapObject.GetRoofFilePath (roofID_) + ClientDefine.AssetBundleExtension, (bundle, IsError) => 
		{
			if(true == IsError || null == bundle)
			{
				return;	
			}
			
			GameObject roofModel;
			
			// Two copies of the roof are made. One goes under child 0's Roof at z -5 with its
			// child 1 hidden, the other under child 1's Roof at z 5 with its child 0 hidden, so
			// each model variant has a roof.
			roofModel = (GameObject)Instantiate (bundle);
			roofModel.transform.parent = itemModel.transform.GetChild (0).Find ("Roof");
			roofModel.transform.localPosition = new Vector3 (0.0f, 0.0f, -5.0f);
			roofModel.transform.localScale = Vector3.one;
			SetLayerRecursively (roofModel, 9);
			roofModel.transform.GetChild(1).localScale = Vector3.zero;

			roofModel = (GameObject)Instantiate (bundle);
			roofModel.transform.parent = itemModel.transform.GetChild (1).Find ("Roof");
			roofModel.transform.localPosition = new Vector3 (0.0f, 0.0f, 5.0f);
			roofModel.transform.localScale = Vector3.one;
			SetLayerRecursively (roofModel, 9);
			roofModel.transform.GetChild(0).localScale = Vector3.zero;
			// The active variant is set again so the rotation picks the right child now that the
			// roofs are attached.
			MapObject.SetActiveName (itemModel, MapObject.GetObjectPath (itemInfo, bRotateFlag));
		});
	}
	
	public static int ItemIndex()
	{
		// Packs world into bits 24 and up, x into bits 12 to 23 and y into bits 0 to 11. For
		// example world 1, x 5, y 7 gives 16777216 + 20480 + 7 = 16797703. The fields only stay
		// separable while x and y are below 4096.
		return (Map.world << 24) | (itemGrid.x << 12) | itemGrid.y;
	}
	
//--------------------
//	公開メソッド
//--------------------
	public static void SetPutItemID(int itemID)
	{
		// Shop placement: there is no existing entry and no present, so itemList and presentInfo
		// are cleared for Start and OnClickDecide.
		editMode = Mode.ShopObject;
		PutMenuController.itemID = itemID;
		PutMenuController.itemList = null;
		PutMenuController.presentInfo = null;
	}
	
	public static void SetMoveMapObject(MapObjectPutList.Item itemList)
	{
		editMode = Mode.MoveObject;
		// Move mode takes the template from the existing entry and keeps the entry so Start can
		// find the object by its itemIndex.
		PutMenuController.itemID = itemList.templateId;
		PutMenuController.itemList = itemList;
		PutMenuController.presentInfo = null;
	}
	
	public static void SetPresentGetItemID(Talrora.Net.present_info info)
	{
		editMode = Mode.PresentObject;
		PutMenuController.itemID = (int)info.get_item_template_id;
		PutMenuController.itemList = null;
		PutMenuController.presentInfo = info;
	}
	
	public static void SetStoregeBoxItemID(int itemID)
	{
		editMode = Mode.WarehouseObject;
		PutMenuController.itemID = itemID;
		PutMenuController.itemList = null;
		PutMenuController.presentInfo = null;
	}

//--------------------
//	private メソッド
//--------------------
	// Where the coin and XP effect shows: the preview model, or its grid cell while the model
	// is still loading or failed to load.
	Vector3 CoinPosition()
	{
		return itemModel != null ? itemModel.transform.localPosition : Map.GridToWorld(itemGrid) + itemOffset;
	}

	void LateUpdate()
	{

		// タッチ処理
		TouchProc();
		
		// pos is the footprint's display position: the top-left cell's world point plus the
		// centring offset.
		Vector3 pos = Map.GridToWorld(itemGrid) + itemOffset;
		if (itemModel != null) {
			if (mapObject != null) {
				// The real object is hidden by zero scale while its preview moves; Destroy()
				// restores scale 1.
				mapObject.transform.localScale = Vector3.zero;
			}
			itemModel.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			itemModel.transform.localPosition = new Vector3(pos.x, pos.y, 30.0f);
		}

		// Map-root local position goes to world space, is projected through the game camera to
		// viewport space, and comes back through the menu camera, so the buttons sit 76 units
		// below the item on screen.
		Vector3	worldPos = Map.GetRoot().transform.localToWorldMatrix.MultiplyPoint3x4(pos);
		Vector3	wpos = camMenu.ViewportToWorldPoint(camGame.WorldToViewportPoint(worldPos));
		wpos.y -= 76;
		// Clamps the row inside a 960 by 640 area centred on zero. With a half width of 165, an x
		// of 400 would reach 565, past 480, so x becomes 315.
		if (wpos.x - buttonGlyphImage.x < -(960.0f / 2)) {
			wpos.x = -(960.0f / 2) + buttonGlyphImage.x;
		}
		if (wpos.x + buttonGlyphImage.x > (960.0f / 2)) {
			wpos.x = (960.0f / 2) - buttonGlyphImage.x;
		}
		if (wpos.y - buttonGlyphImage.y < -(640.0f / 2)) {
			wpos.y = -(640.0f / 2) + buttonGlyphImage.y;
		}
		if (wpos.y + buttonGlyphImage.y > (640.0f / 2)) {
			wpos.y = (640.0f / 2) - buttonGlyphImage.y;
		}
		buttonObject.transform.localPosition = new Vector3(wpos.x, wpos.y, -4);
		
		Color colorOK = new Color(0, 1, 1, 0.4f);
		Color colorNG = new Color(1, 0, 0.2f, 0.4f);
		// i maps row-major to the cell offset; with gridSizeW 3, i = 4 gives x 1 and y 1. Each
		// cell is checked alone so the player sees which cells block.
		for (int i = 0; i < gridModel.Length; i++) {
			int	x = i % gridSizeW;
			int	y = i / gridSizeW;
			pos = Map.GridToWorld(new Map.Grid(itemGrid.x + x, itemGrid.y + y));
			gridModel[i].transform.localPosition = new Vector3(pos.x, pos.y, 20.0f);

			UISprite	sprite = (UISprite)gridModel[i].GetComponent("UISprite");
			sprite.color = ObjectPutCheck(itemGrid.x + x, itemGrid.y + y, 1, 1) ? colorOK : colorNG;
		}
		
	}
	
	/// <summary>
	/// Private overload that removes the markers, the preview and the controller's own GameObject,
	/// then shows the moved object again.
	/// </summary>
	void Destroy()
	{
		for (int i = 0; i < gridModel.Length; i++) {
			Destroy(gridModel[i]);
		}
		if (itemModel != null) {
			Destroy(itemModel);
		}
		Destroy(this.gameObject);
		if (mapObject != null) {
			mapObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// A press state machine for a single touch. A press starts a drag only if the touch lands
	/// within 128 of some footprint cell; any change away from one touch ends the press and gives
	/// scrolling back to the camera.
	/// </summary>
	void TouchProc()
	{
		if (bTouchDisable) {
			return;
		}

		int	count = Input.touchCount;
		Vector2	pos = Vector2.zero;
		if (count == 1) {
			pos = Input.GetTouch(0).position;
		}
		if (!bPress) {
			if (count == 1) {
				Vector3	mouseDown = new Vector3(pos.x, pos.y, 0.0f);
				int	gridY;
				int	gridX;
				//	アイテム上をクリックしたかどうか
				for (gridY = 0 ; gridY < gridSizeH ; gridY++) {
					for (gridX = 0 ; gridX < gridSizeW ; gridX++) {
						// The break pair leaves gridY below gridSizeH only when a cell matched,
						// which the check after the loop relies on.
						if (Map.GetGridDistance(mouseDown, itemGrid.x + gridX, itemGrid.y + gridY) <= 128.0f) {
							break;
						}
					}
					if (gridX < gridSizeW) {
						break;
					}
				}
				if (gridY < gridSizeH) {
					itemPos = Map.GridToWorld(itemGrid);
					bMoveFlag = true;
					// Camera scrolling is switched off so the drag moves the item instead of the
					// map.
					CameraController.bFlag = false;
				}
				touchPosOld = pos;
				bPress = true;
			}
		} else {
			if (count != 1) {
				if (bMoveFlag) {
					bMoveFlag = false;
					CameraController.bFlag = true;
				}
				bPress = false;
			}
			moveDistance = 0.0f;
		}
		if (bMoveFlag) {
			// Both touch points are turned into world points at depth 10, and their difference
			// moves itemPos. itemPos stays continuous while itemGrid snaps from it, so small
			// finger moves add up until the item crosses a cell.
			Vector3	diffPixel = camGame.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 10.0f));
			Vector3	diffPixelOld = camGame.ScreenToWorldPoint(new Vector3(touchPosOld.x, touchPosOld.y, 10.0f));
			Vector3	vec = diffPixel- diffPixelOld;
			itemPos.x += vec.x;
			itemPos.y += vec.y;
			moveDistance += Vector3.Distance(new Vector3(pos.x, pos.y, 0.0f), new Vector3(touchPosOld.x, touchPosOld.y, 0.0f));
			
			//	移動制限
			if (itemPos.x + itemOffset.x < Map.ScrollXMin) {
				itemPos.x = Map.ScrollXMin - itemOffset.x;
			}
			if (itemPos.x + itemOffset.x > Map.ScrollXMax) {
				itemPos.x = Map.ScrollXMax - itemOffset.x;
			}
			if (itemPos.y + itemOffset.y < Map.ScrollYMin) {
				itemPos.y = Map.ScrollYMin - itemOffset.y;
			}
			if (itemPos.y + itemOffset.y > Map.ScrollYMax) {
				itemPos.y = Map.ScrollYMax - itemOffset.y;
			}
			Map.WorldToGrid(itemPos, out itemGrid);
			
			touchPosOld = pos;
		}
	}

	void OnClickDecide()
	{
		// The whole rotated footprint must be free; otherwise the cancel sound plays and nothing
		// changes.
		if (!ObjectPutCheck(itemGrid.x, itemGrid.y, gridSizeW, gridSizeH)) {
			//	効果音
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			return;
		}
		if (editMode == Mode.MoveObject) {
			// 効果音
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
			//	エディットモードを抜ける時に設置物の位置を更新する
			{
				//	建物移動のリクエストを送る
				var req = (Talrora.Net.ReqMoveObject)Talrora.Net.TalroraNetCommand.REQ_MOVE_OBJECT.ToRequest();
				// The move request carries the old packed index from itemList and the new one from
				// ItemIndex. Connect(null) does not wait, so the map is updated locally right
				// away.
				req.item_template_id = (uint)itemID;
				req.old_item_index_x_y = itemList.itemIndex;
				req.new_item_index_x_y = ItemIndex();
				req.way = (short)bRotateFlag;
				req.time = (uint)MCSystem.GetUnixTimeServerTime();
				req.Connect(null);
			}
			// Start leaves mapObject null when itemList.itemIndex had no object, so it is created
			// here from the entry.
			if (mapObject == null) {
				//	現在のタウンに該当建物がないならば生成
				mapObject = Map.CreateObject(itemList);
			}

			// Cells are cleared while mapGrid still holds the old position, then recreated after
			// it changes. Reversing this would leave the old cells marked.
			Map.CellClear(mapObject);

			// map_type values 10 to 19 make the tens digit 1; such objects refresh the way at both
			// the old and new positions.
			if ((itemInfo.map_type / 10) == 1) {
				Map.ReloadWay(mapObject.id, mapObject.mapGrid.x, mapObject.mapGrid.y);
			}

			mapObject.world = Map.world;
			mapObject.mapGrid = itemGrid;
			mapObject.rotate = bRotateFlag;
			mapObject.Retransform();

			Map.CellCreate(mapObject);

			if ((itemInfo.map_type / 10) == 1) {
				Map.ReloadWay(mapObject.id, mapObject.mapGrid.x, mapObject.mapGrid.y);
			}

			MainMenuController.ReturnMainMenu();
			Destroy();
			// Set after Destroy(), which has already restored the object's scale.
			mapObject.reloadFlag = true;
		} else
		if (editMode == Mode.WarehouseObject) {
			PutWarehouse();
		}
		else
		if (editMode == Mode.PresentObject) {
			PutPresent();
		}
		else {
			int buildXP = itemInfo.BuildXP;
			int	coinPrice = itemInfo.CoinPrice;
			int	ticketPrice = itemInfo.PayPrice;
			
			//	Ticket不足
			if (GameDataManager.PlayerInfo.total_ticket < ticketPrice) {
				SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
				//	ショップへ飛ばす
				PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", () => 
				{
					MainMenuController menu = (GameObject.Find("Menus").GetComponent<MainMenuController>());
					menu.GoMarket();
					Market.SelectTabTicket();
					Destroy();
				},
				() => 
				{
				});
				return;
			}
			//	Coin不足
			if (GameDataManager.PlayerInfo.money < coinPrice) {
				SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
				PopUpWindowFactory.CreateOkLocalize("MARKET_004_2", null);
				return;
			}

			MapObjectPutList.Item item = new MapObjectPutList.Item();
			item.templateId = itemID;
			item.world = Map.world;
			item.gridX = itemGrid.x;
			item.gridY = itemGrid.y;
			item.rotate = bRotateFlag;
			// Timed builds charge now and start in the Building state with endTime = start +
			// BuildTime, and give no XP here. Instant builds also add the build XP.
			if (itemInfo.BuildTime > 0) {
				//	建設費
				SoundPlayer.PlaySE(SoundPlayer.SE.CONSTRUCTION);
				GameDataManager.AddMoney(-coinPrice);
				GameDataManager.AddTicket(-ticketPrice);
				Map.sharedInstance.GetCoinXP(CoinPosition(), -coinPrice, 0);
				item.startTime = (uint)MCSystem.GetUnixTimeServerTime();
				item.endTime = item.startTime + itemInfo.BuildTime;
				item.state = (int)MapObjectPutList.State.Building;
			} else {
				//	消費
				SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
				GameDataManager.AddMoney(-coinPrice);
				GameDataManager.AddTicket(-ticketPrice);
				GameDataManager.AddTownExp((uint)buildXP);
				Map.sharedInstance.GetCoinXP(CoinPosition(), -coinPrice, buildXP);
				if (itemInfo.Type == MapObjectInfo.Type.Planter) {
					item.state = (int)MapObjectPutList.State.WaitFlower;
				}
			}
			MapObjectPutList.AddItem(item);

			MapObject mapObject = Map.CreateObject(item);
			Map.CellCreate(mapObject);
			if ((itemInfo.map_type / 10) == 1) {
				Map.ReloadWay(itemID, itemGrid.x, itemGrid.y);
			}
			Map.PrettyValueAdd(mapObject);

			// Items with a ticket price send a payment request; coin items send a buy request.
			if(itemInfo.PayPrice != 0){
				var req = (Talrora.Net.ReqPaymentObject)Talrora.Net.TalroraNetCommand.REQ_PAYMENT_OBJECT.ToRequest();
				req.item_template_id = (uint)itemID;
				req.item_index_x_y = ItemIndex();
				req.way = (short)bRotateFlag;
				req.time = (uint)MCSystem.GetUnixTimeServerTime();
				req.Connect(null);

				MainMenuController.ReturnMainMenu();
				Destroy();
			}else{//お金で購入
				var req = (Talrora.Net.ReqBuyObject)Talrora.Net.TalroraNetCommand.REQ_BUY_OBJECT.ToRequest();
				req.item_template_id = (uint)itemID;
				req.item_index_x_y = ItemIndex();
				req.way = (short)bRotateFlag;
				req.time = (uint)MCSystem.GetUnixTimeServerTime();
				req.Connect(null);
				// A set_max of 999 keeps edit mode open for another placement, with the footprint
				// snapped under the camera position without the centring offset.
				if (itemInfo.set_max == 999) {
					//	カメラの座標にアイテムを合わせる
					Map.WorldToGrid(camGame.transform.localPosition, out itemGrid);
				}
				else {
					MainMenuController.ReturnMainMenu();
					Destroy();
				}
			}
		}
	}
	
	//  プレゼントアイテムの設置
	void PutPresent()
	{
		// A present costs nothing, so only the build state and XP are set before the object is
		// created.
		MapObjectPutList.Item item = new MapObjectPutList.Item();
		item.templateId = itemID;
		item.world = Map.world;
		item.gridX = itemGrid.x;
		item.gridY = itemGrid.y;
		item.rotate = bRotateFlag;
		
		if (itemInfo.BuildTime > 0) {
			//	建設費
			SoundPlayer.PlaySE(SoundPlayer.SE.CONSTRUCTION);
			item.startTime = (uint)MCSystem.GetUnixTimeServerTime();
			item.endTime = item.startTime + itemInfo.BuildTime;
			item.state = (int)MapObjectPutList.State.Building;
		} else {
			//	消費
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
			GameDataManager.AddTownExp((uint)itemInfo.BuildXP);
			Map.sharedInstance.GetCoinXP(CoinPosition(), 0, itemInfo.BuildXP);
			if (itemInfo.Type == MapObjectInfo.Type.Planter) {
				item.state = (int)MapObjectPutList.State.WaitFlower;
			}
		}
		MapObjectPutList.AddItem(item);
		
		MapObject mapObject = Map.CreateObject(item);
		Map.CellCreate(mapObject);
		if ((itemInfo.map_type / 10) == 1) {
			Map.ReloadWay(itemID, itemGrid.x, itemGrid.y);
		}
		Map.PrettyValueAdd(mapObject);
		
		//	プレゼント配置アイテムのリクエストを送る
		{
			// The present's own item_index tells which present is received, alongside the new cell
			// and rotation.
			var req = (Talrora.Net.ReqReceivePresentObject)Talrora.Net.TalroraNetCommand.REQ_RECEIVE_PRESENT_OBJECT.ToRequest();
			req.item_index = presentInfo.item_index;
			req.item_template_id = (uint)itemID;
			req.item_index_x_y = ItemIndex();
			req.way = (short)bRotateFlag;
			req.Connect(null);
		}

		PresentGet.RemoveItem(presentInfo);

		MainMenuController.ReturnMainMenu();
		PresentGet.AddPresentLog(presentInfo);
		Destroy();
	}
	
	//  倉庫アイテムの設置
	void PutWarehouse()
	{
		//	効果音
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
		
		//	倉庫から取り出して配置のリクエストを送る
		{
			// The request goes out before the local object is made; BuildCompletion marks it
			// finished since stored items are already built.
			var req = (Talrora.Net.ReqPopObject)Talrora.Net.TalroraNetCommand.REQ_POP_OBJECT.ToRequest();
			req.item_template_id = (uint)itemID;
			req.item_index_x_y = ItemIndex();
			req.way = (short)bRotateFlag;
			req.time = (uint)MCSystem.GetUnixTimeServerTime();
			req.Connect(null);
		}

		MapObjectPutList.Item item = new MapObjectPutList.Item();
		item.templateId = itemID;
		item.world = Map.world;
		item.gridX = itemGrid.x;
		item.gridY = itemGrid.y;
		item.rotate = bRotateFlag;
		//	生成
		MapObjectPutList.AddItem(item);
		MapObject mapObject = Map.CreateObject(item);
		mapObject.BuildCompletion();
		Map.CellCreate(mapObject);
		if ((itemInfo.map_type / 10) == 1) {
			Map.ReloadWay(itemID, itemGrid.x, itemGrid.y);
		}
		Map.PrettyValueAdd(mapObject);

		MapObjectWarehouseList.Item warehouse = MapObjectWarehouseList.GetItemFromID(itemID);
		// One stored copy is used. Edit mode closes only when the last copy is gone and its entry
		// is removed; otherwise the controller stays open to place another.
		warehouse.item_count -= 1;
		if (warehouse.item_count <= 0) {
			MapObjectWarehouseList.RemoveItem(warehouse);
			MainMenuController.ReturnMainMenu();
			Destroy();
		}
	}

	void OnClickRotate()
	{
		//	効果音
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
		
		// Toggles between the two rotations.
		bRotateFlag = bRotateFlag == 0 ? 1 : 0;

		// pos uses the offset from before the rotation, and the one-unit nudge keeps the
		// re-snapped cell from landing on the same spot after the swap.
		Vector3 pos = Map.GridToWorld(itemGrid) + itemOffset;
		if (bRotateFlag == 1) {
			//	回転時に位置が重ならないように
			pos.y -= 1.0f;
		} else {
			pos.y += 1.0f;
		}
		ResetRotate();
		//	自然な表示にするために、グリッド位置からワールド座標へ補正
		if (pos.x + itemOffset.x < Map.ScrollXMin) {
			pos.x = Map.ScrollXMin - itemOffset.x;
		}
		if (pos.x + itemOffset.x > Map.ScrollXMax) {
			pos.x = Map.ScrollXMax - itemOffset.x;
		}
		if (pos.y + itemOffset.y < Map.ScrollYMin) {
			pos.y = Map.ScrollYMin - itemOffset.y;
		}
		if (pos.y + itemOffset.y > Map.ScrollYMax) {
			pos.y = Map.ScrollYMax - itemOffset.y;
		}
		// ResetRotate has already changed itemOffset, so subtracting the new offset snaps the
		// rotated footprint around the same point.
		Map.WorldToGrid(pos - itemOffset, out itemGrid);


		MapObject.SetActiveName(itemModel, MapObject.GetObjectPath(itemInfo, bRotateFlag));
	}
	
	void OnClickRemove()
	{
		// Removal applies only to an existing object; Start shows this button only when mapObject
		// is set.
		if (mapObject == null) {
			return;
		}
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
		CameraController.bFlag = false;
		bTouchDisable = true;
		removeWindowObject = Instantiate(removeWindowPrefab) as GameObject;
		removeWindowObject.transform.parent = transform;
		UIButtonMessage button = removeWindowObject.transform.Find("Button_decide").GetComponent<UIButtonMessage>();
		button.target = this.gameObject;
		// The dialog's decide and cancel buttons call RemoveYes and RemoveNo on this object by
		// name.
		button.functionName = "RemoveYes";
		button = removeWindowObject.transform.Find("Button_cancel").GetComponent<UIButtonMessage>();
		button.target = this.gameObject;
		button.functionName = "RemoveNo";
	}
	
	void RemoveYes()
	{
		//	配置物撤去のリクエストを送る
		{
			// The delete request uses the object's own packed index.
			var req = (Talrora.Net.ReqDeleteObject)Talrora.Net.TalroraNetCommand.REQ_DELETE_OBJECT.ToRequest();
			req.item_template_id = (uint)itemID;
			req.item_index_x_y = mapObject.itemIndex;
			req.time = (uint)MCSystem.GetUnixTimeServerTime();
			req.Connect(null);
		}
		CameraController.bFlag = true;
		bTouchDisable = false;
		// The pretty value is subtracted while the object is still on the map, before it is
		// removed.
		Map.PrettyValueSub(mapObject);
		Map.RemoveObject(mapObject);
		MainMenuController.ReturnMainMenu();
		Destroy();
		Destroy(removeWindowObject);
	}
	
	void RemoveNo()
	{
		Destroy(removeWindowObject);
		StartCoroutine(WaitTouchUp());
	}
	/// <summary>
	/// Waits until every finger lifts, so the tap that closed the dialog is not taken as the start
	/// of a drag.
	/// </summary>
	IEnumerator WaitTouchUp()
	{
		while (Input.touchCount >  0) {
			yield return null;
		}
		CameraController.bFlag = true;
		bTouchDisable = false;
	}

	void OnClickCancel()
	{
		// A tutorial lock can block cancelling; the method then does nothing.
		if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
			return;

		//	効果音
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
		
		// Present mode goes back to the present list; other modes go to the main menu.
		if (editMode == Mode.PresentObject) {
			MainMenuController.GoPresentReceive();
		} else {
			MainMenuController.ReturnMainMenu();
		}
		Destroy();
	}
	void OnClickWarehouse()
	{
		CameraController.bFlag = false;
		bTouchDisable = true;
		// The first callback runs on success and closes edit mode; the second runs on cancel and
		// gives touch and the camera back.
		StorageBoxMultiBox.StoreBoxStock(
			itemList.itemIndex,
			() => {
				MainMenuController.ReturnMainMenu();
				Destroy();
			},
			() => {
				CameraController.bFlag = true;
				bTouchDisable = false;
			});
	}
	void OnClickWorld() {
		// Only touch is disabled here; the world select callback turns it back on.
		bTouchDisable = true;
		WorldSelect.SetMode(WorldSelect.Mode.PutObject);
		Map.WorldSelectOpen(
			() =>{
				bTouchDisable = false;
			}
		);
	}

	/**
	 *	配置物チェック
	 */
	bool	ObjectPutCheck(int gridX, int gridY, int gridW, int gridH)
	{
		// Checks every cell in the rectangle. The moved object's own cells are skipped, so it can
		// shift onto part of its old footprint; any other nonzero flag blocks. A zero width or
		// height returns true.
		for (int y = 0 ; y < gridH ; y++) {
			for (int x = 0 ; x < gridW ; x++) {
				Map.MapCell	cell = Map.GetCell(gridX + x, gridY + y);
				if (mapObject == null) {
				}else
				if (mapObject == cell.mapObject) {
					continue;
				}
				if (cell.flag != 0) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Sets the UIButtonMessage target; callers also wire UIClickEvent with the handler name.
	/// </summary>
	GameObject CreateButton(Transform parent, GameObject prefab, Vector3 localPosition)
	{
		GameObject obj = Instantiate(prefab) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localPosition = localPosition;
		UIButtonMessage button = obj.GetComponent<UIButtonMessage>();
		button.target = this.gameObject;
		return obj;
	}
	
	//	子オブジェクトへのレイヤー設定
	void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) {
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	void ResetRotate()
	{
		// For a 2 by 3 item with rotation 1, gridSizeW becomes 3 and gridSizeH 2, and the offset
		// is recomputed for that size.
		gridSizeW = bRotateFlag == 0 ? itemInfo.GridWidth : itemInfo.GridHeight;
		gridSizeH = bRotateFlag == 0 ? itemInfo.GridHeight : itemInfo.GridWidth;
		itemOffset = Map.GridSizeToOffset(gridSizeW, gridSizeH);
	}

	void LoadItemModel()
	{
		//	modelFileの回転
		string	fileName = (bRotateFlag == 0 ? itemInfo.File : itemInfo.File + "_R");

		if (itemModel) {
			Destroy(itemModel);
		}
		
		//	プレハブ読み込み
		TalroraApp.SharedInstance.MapAssetManager.Load (fileName + ClientDefine.AssetBundleExtension, (bundle, IsError) => 
		{
			if(true == IsError || null == bundle)
			{
				return;	
			}
			
			itemModel = (GameObject)Instantiate (bundle);
			SetLayerRecursively(itemModel, (int)ClientDefine.Layer.CameraGame);
			itemModel.transform.parent = Map.GetRoot().transform;
			itemModel.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			itemModel.active = false;
		});
	}
}
