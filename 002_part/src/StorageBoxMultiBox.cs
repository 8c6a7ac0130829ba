/*
 * Multi-select storage mode: tapping a placed map object sends it back to storage, with
 * confirmation popups for some states. OnPress and OnDrag set bits in touchFlag. LateUpdate first
 * runs TouchProc, which acts only on a press and release with no drag, and then clears the flags
 * once a release has been seen. StoreBoxStock checks the placed item and either refuses it, asks
 * yes or no, or stores it at once through StoreBoxStockYes. StoreBoxStockYes sends the push
 * request, adds the template to the warehouse and removes the object from the map or from the put
 * list.
 */
using MeldavelMC;
using MeldavelMC.Unity;
using UnityEngine;

using Talrora;
using Talrora.Net;

public class StorageBoxMultiBox : MonoBehaviour {
  int touchFlag;
  void Awake() {

  }

  void Start() {
    //戻るボタン追加
    UIButtonMessage btnMessage = transform.Find("Root/Button_back").GetComponent<UIButtonMessage>();
    btnMessage.target = gameObject;
    btnMessage.functionName = "OnClickBack";
  }

  public void Destroy() {
    Object.Destroy(this.gameObject);
  }

  void LateUpdate() {
    TouchProc();

    // A release ends the gesture; the flags clear only after TouchProc has had its chance in the
    // same frame.
    if ((touchFlag & (1 << 1)) != 0) {
      touchFlag = 0;
    } else if ((touchFlag & (1 << 3)) != 0) {
      touchFlag |= 1 << 4;
    }
  }

  void TouchProc() {
    // Only the value 3 (bits 0 and 1, press then release) passes; any drag sets bit 2, so a drag
    // never stores anything.
    if (touchFlag != (1 << 0 | 1 << 1)) return;

    //タッチされた座標から一番近い施設を取得
    var instance = Map.GetMapObjectFromDistance(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 0.0f));
    if (instance) {
      StoreBoxStock(
        instance.itemIndex,
        null,
        null
      );
    }
  }

  public static void StoreBoxStock(int index, System.Action yesAction, System.Action noAction) {
    //収納する
    MapObjectPutList.Item item = MapObjectPutList.GetItemFromIndex(index);
    if (item == null) {
      SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
      return;
    }
    MapObjectInfo.Item info = MapObjectInfo.GetItemFromID(item.templateId);
    if (info == null) {
      SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
      return;
    }
    // back_flag 1 marks objects that cannot be stored, and objects still being built are refused
    // too. Shops on sale and flowers ask first, and anything else is stored at once.
    if (info.back_flag == 1) {
      SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
      PopUpWindowFactory.CreateOkLocalize("CONSTRUCTION_004", null);
    } else if (item.state == (int)MapObjectPutList.State.Building) {
      SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
      PopUpWindowFactory.CreateOkLocalize("CONSTRUCTION_005", null);
    } else if (item.state == (int)MapObjectPutList.State.ShopSales) {
      SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
      PopUpWindowFactory.CreateYesNoLocalize(
        "CONSTRUCTION_006",
        () => {
          StoreBoxStockYes(item, yesAction);
        },
        () => {
          StoreBoxStockNo(item, noAction);
        }
      );
    } else if (item.state == (int)MapObjectPutList.State.GrowFlower) {
      SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
      PopUpWindowFactory.CreateYesNoLocalize(
        "CONSTRUCTION_007",
        () => {
          StoreBoxStockYes(item, yesAction);
        },
        () => {
          StoreBoxStockNo(item, noAction);
        }
      );
    } else if (item.state == (int)MapObjectPutList.State.BlowFlower) {
      SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
      PopUpWindowFactory.CreateYesNoLocalize(
        "CONSTRUCTION_007",
        () => {
          StoreBoxStockYes(item, yesAction);
        },
        () => {
          StoreBoxStockNo(item, noAction);
        }
      );
    } else {
      SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
      StoreBoxStockYes(item, yesAction);
    }
  }

  public static void StoreBoxStockYes(MapObjectPutList.Item item, System.Action yesAction) {
    ReqPushObject req = (ReqPushObject)TalroraNetCommand.REQ_PUSH_OBJECT.ToRequest();
    req.item_template_id = (uint)item.templateId;
    req.item_index_x_y = item.itemIndex;
    req.time = (uint)MCSystem.GetUnixTimeServerTime();
    req.Connect(null, 1000); //送信

    // The warehouse is updated locally right after the request is sent, without checking the
    // response here.
    MapObjectWarehouseList.AddWarehouse(item.templateId);
    MapObject instance = Map.GetMapObjectFromIndex(item.itemIndex);
    // A live map object is removed through Map; if none is found, only the put-list entry is
    // dropped.
    if (instance != null) {
      Map.PrettyValueSub(instance);
      Map.RemoveObject(instance);
    } else {
      MapObjectPutList.RemoveItem(item);
    }

    if (yesAction != null) {
      yesAction();
    }
  }

  public static void StoreBoxStockNo(MapObjectPutList.Item item, System.Action noAction) {
    if (noAction != null) {
      noAction();
    }
  }

  /// <summary>
  /// Does the same as StoreBoxStockYes but skips PrettyValueSub and takes no callback.
  /// </summary>
  public static void StoreBoxStockEX(MapObjectPutList.Item item) {
    ReqPushObject req = (ReqPushObject)TalroraNetCommand.REQ_PUSH_OBJECT.ToRequest();
    req.item_template_id = (uint)item.templateId;
    req.item_index_x_y = item.itemIndex;
    req.time = (uint)MCSystem.GetUnixTimeServerTime();
    req.Connect(null, 1000); //送信

    MapObjectWarehouseList.AddWarehouse(item.templateId);
    MapObject instance = Map.GetMapObjectFromIndex(item.itemIndex);
    if (instance != null) {
      Map.RemoveObject(instance);
    } else {
      MapObjectPutList.RemoveItem(item);
    }
  }

  void OnClickBack() {
    SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
    MainMenuController.GoStorageBox();
    Destroy();
  }

  void OnDrag(Vector2 delta) {
    touchFlag |= 1 << 2;
  }

  void OnPress(bool isPressed) {
    if (isPressed) {
      // Press and release bits accumulate together with the drag bit until LateUpdate clears them
      // after a release.
      touchFlag |= 1 << 0;
    } else {
      touchFlag |= 1 << 1;
    }
  }
}
