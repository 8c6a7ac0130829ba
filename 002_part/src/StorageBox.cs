/*
 * A storage window that lists the player's stored map objects under four tabs and remembers each
 * tab's scroll position. Start wires the tab and multi-select buttons and records the list's
 * starting position and clip range. It then blocks input while the thumbnail atlas loads and
 * builds the first list once the atlas arrives. CreateItemList redraws the tab sprites, destroys
 * the old rows, filters the warehouse list for the selected tab, adds one row per item and
 * restores that tab's scroll. Update saves the current scroll offset for the selected tab every
 * frame, and thmAtlas is static so StorageBoxItem can read it during Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StorageBox : SubWindow {

  public static GameObject thmAtlas = null;
  public enum Tab {
    Special,
    Normal,
    Carpet,
    Shop,
  };
  /// <summary>
  /// One saved scroll offset per tab, indexed by the enum. Like selectTab it is static, so the
  /// offsets and the chosen tab carry over to the next time the window opens.
  /// </summary>
  static float[] listOffset = new float[(int)Tab.Shop+1];
  static Tab selectTab = Tab.Special;
  public GameObject itemPrefab;
  /// <summary>
  /// Rows of the current list; RemoveItemList destroys them before each rebuild.
  /// </summary>
  public static GameObject[] itemObject;
  static UIPanel listUIPanel;

  void Start() {
    UICamera.allowInput = false;

    //イベント
    UIButtonMessage btnMessage = transform.Find("Root/Btn_MultiSelect/Button").GetComponent<UIButtonMessage>();
    btnMessage.target = gameObject;
    btnMessage.functionName = "OnClickMultiSelect";

    btnMessage = transform.Find("Root/TabBtn_Special/Special").GetComponent<UIButtonMessage>();
    btnMessage.target = gameObject;
    btnMessage.functionName = "OnSelectTabSpecial";

    btnMessage = transform.Find("Root/TabBtn_Special/Carpet").GetComponent<UIButtonMessage>();
    btnMessage.target = gameObject;
    btnMessage.functionName = "OnSelectTabCarpet";

    // The normal tab's object is named "Nomal" in the hierarchy, and this path must match it.
    btnMessage = transform.Find("Root/TabBtn_Special/Nomal").GetComponent<UIButtonMessage>();
    btnMessage.target = gameObject;
    btnMessage.functionName = "OnSelectTabNormal";

    btnMessage = transform.Find("Root/TabBtn_Special/Shop").GetComponent<UIButtonMessage>();
    btnMessage.target = gameObject;
    btnMessage.functionName = "OnSelectTabShop";

    ResetPositionInit();

    // Input stays blocked until the atlas loads; on a load error it is turned back on.
    TalroraApp.SharedInstance.MapAssetManager.Load("Thm_Building_Atlas" + Talrora.ClientDefine.AssetBundleExtension, (bundle, IsError) => {
      if (IsError || bundle == null) {
        // 処理中断
        UICamera.allowInput = true;
        return;
      }

      thmAtlas = (GameObject)Instantiate(bundle);
      thmAtlas.transform.parent = transform;

      //収納している施設リストを生成
      CreateItemList();

      OpenPlayerInfo();

      UICamera.allowInput = true;
    });
  }

  void ResetPositionInit() {
    GameObject listObject = transform.Find("Root/list").gameObject;
    // Captured once, so ResetPosition can put the panel back before each rebuild.
    resetLocalPosition = listObject.transform.localPosition;
    resetClipRange = listObject.GetComponent<UIPanel>().clipRange;
  }

  static Vector3 resetLocalPosition;
  static Vector4 resetClipRange;
  void ResetPosition() {
    GameObject listObject = transform.Find("Root/list").gameObject;

    listObject.transform.localPosition = resetLocalPosition;
    listObject.GetComponent<UIPanel>().clipRange = resetClipRange;

    // Removing any SpringPanel left from an earlier scroll keeps it from moving the list after the
    // reset.
    SpringPanel cp = listObject.GetComponent<SpringPanel>();
    if (cp != null) {
      Destroy(cp);
    }
  }

  void Update() {
    //アトラス読み込み完了していなければ何もしない
    if (!thmAtlas) {
      return;
    }
    if ((bool)listUIPanel) {
      // The negated clip y is stored so CreateItemList can pass it to MoveRelative and bring the
      // tab back to the same scroll.
      listOffset[(int) selectTab] = -listUIPanel.clipRange.y;
    }
  }

  void OnSelectTabSpecial() {
    SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
    selectTab = Tab.Special;

    //収納している施設リストを生成
    CreateItemList();
  }

  void OnSelectTabNormal() {
    SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
    selectTab = Tab.Normal;

    //収納している施設リストを生成
    CreateItemList();
  }

  void OnSelectTabCarpet() {
    SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
    selectTab = Tab.Carpet;

    //収納している施設リストを生成
    CreateItemList();
  }

  void OnSelectTabShop() {
    SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
    selectTab = Tab.Shop;

    //収納している施設リストを生成
    CreateItemList();
  }

  void RemoveItemList() {
    if(itemObject == null) {
      return ;
    }
    for(int i = 0; i < itemObject.Length; i++) {
      Destroy(itemObject[i]);
    }
  }

  void TabSpriteChange(Tab tab, string path, string onName, string offName) {
    string spriteName = selectTab == tab ? onName : offName;
    UIImageButton imageButton = transform.Find("Root/TabBtn_Special/" + path).GetComponent<UIImageButton>();
    imageButton.normalSprite = spriteName;
    UISprite sprite = transform.Find("Root/TabBtn_Special/" + path + "/Background").GetComponent<UISprite>();
    sprite.spriteName = spriteName;
    sprite.MakePixelPerfect();
  }

  void CreateItemList() {
    TabSpriteChange(Tab.Special, "Special", "StorageBox_TabSt_On", "StorageBox_TabSt_Off");
    TabSpriteChange(Tab.Carpet,  "Carpet",  "StorageBox_TabEd_On", "StorageBox_TabEd_Off");
    TabSpriteChange(Tab.Normal,  "Nomal",   "StorageBox_TabEd_On", "StorageBox_TabEd_Off");
    TabSpriteChange(Tab.Shop,    "Shop",    "StorageBox_TabEd_On", "StorageBox_TabEd_Off");

    GameObject gridObject = transform.Find("Root/list/Grid").gameObject;

    RemoveItemList();

    List<MapObjectWarehouseList.Item> itemList = new List<MapObjectWarehouseList.Item>();
    foreach(MapObjectWarehouseList.Item item in MapObjectWarehouseList.ToArray()) {
      MapObjectInfo.Item itemMapObject = MapObjectInfo.GetItemFromID(item.item_template_id);
      if (itemMapObject == null) {
        continue;
      }
      switch (selectTab) {
        case Tab.Special:
          // Special admits only items with back_flag 2; the type filters below do not exclude
          // these, so such an item can also appear under another tab.
          if (itemMapObject.back_flag != 2) {
            continue;
          }
          break;
        case Tab.Shop:
          if (itemMapObject.Type == MapObjectInfo.Type.Shop) {
          } else {
            continue;
          }
          break;
        case Tab.Carpet:
          // Carpet lists the Puzzle type.
          if (itemMapObject.Type == MapObjectInfo.Type.Puzzle) {
          } else {
            continue;
          }
          break;
        // Normal holds everything that is not a shop or a puzzle piece.
        case Tab.Normal:
          if (itemMapObject.Type == MapObjectInfo.Type.Shop) {
            continue;
          } else if (itemMapObject.Type == MapObjectInfo.Type.Puzzle) {
            continue;
          }
          break;
      }

      itemList.Add(item);
    }

    // Sized to the filtered count; an empty tab gives a zero-length array and no rows.
    itemObject = new GameObject[itemList.Count];

    for(int i = 0; i < itemList.Count; ++i) {
      MapObjectWarehouseList.Item item = itemList[i];
      GameObject scrollItem = Instantiate(itemPrefab) as GameObject;
      scrollItem.transform.parent = gridObject.transform;
      // Rows are spaced 160 units downward, so the third row (i = 2) sits at y = -320, with z at
      // -10.
      scrollItem.transform.localPosition = new Vector3(0, -i * 160, -10);

      StorageBoxItem itemScript = scrollItem.GetComponent<StorageBoxItem>();
      itemScript.Init(item);

      itemObject[i] = scrollItem;
    }

    //位置リセット
    ResetPosition();

    //一度でもスクロールしていたらその位置に戻す
    GameObject listObject = transform.Find("Root/list").gameObject;
    listUIPanel = listObject.GetComponent<UIPanel>();
    UIDraggablePanel draggable = listObject.GetComponent<UIDraggablePanel>();
    // Because the list was just reset, moving it by the saved offset restores the tab's last
    // scroll; a tab never scrolled has 0 and stays at the top.
    draggable.MoveRelative(new Vector3(0, listOffset[(int)selectTab], 0));
    // The drag-finished callback is invoked by hand so its listeners run as they would after a
    // real drag.
    if (draggable.onDragFinished != null) {
      draggable.onDragFinished();
    }
  }

  void OnClickMultiSelect() {
    SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
    // The window is destroyed before the main menu switches to multi-select mode.
    Destroy(gameObject);
    MainMenuController mm = GameObject.Find("Menus").GetComponent<MainMenuController>();
    mm.GoStorageBoxMultiSelect();
  }
}
