/*
 * One row of the storage list, filled by Init from a warehouse entry, that opens the placement
 * menu when tapped. A tap means a press and a release with no drag in between. OnPress sets bit 0,
 * OnDrag adds bit 1, and the release acts only when bit 0 alone is set.
 */
using MeldavelMC.Unity;
using UnityEngine;

using Talrora;
using Talrora.Net;
using MeldavelMC;

public class StorageBoxItem : MonoBehaviour {
  public int itemID;
  public int itemCount;
  MapObjectWarehouseList.Item itemInfo;

  int touchFlag;
  public void Init(MapObjectWarehouseList.Item _itemInfo) {
    itemInfo = _itemInfo;
    itemID = itemInfo.item_template_id;
    itemCount = itemInfo.item_count;
    UISysFontLabel label;
    label = transform.Find("Anm/label_title").GetComponent<UISysFontLabel>();
    label.Text = itemCount.ToString();

    UISprite sprite;
    sprite = transform.Find("Anm/thumbnail").GetComponent<UISprite>();
    sprite.atlas = StorageBox.thmAtlas.GetComponent<UIAtlas>();
    // Thumbnail names are the ID as eight uppercase hex digits plus "_th"; ID 255 gives
    // "000000FF_th".
    sprite.spriteName = itemID.ToString("X8") + "_th";
    sprite.MakePixelPerfect();

    MapObjectInfo.Item objectInfo = MapObjectInfo.GetItemFromID(itemID);
    if (objectInfo.back_flag != 2) {
      transform.Find("Anm/StorageBox_Icon_Special").gameObject.SetActiveRecursively(false);
    }
  }

  void OnDrag() {
    touchFlag |= (1 << 1);
  }

  void OnPress(bool bFlag) {
    if (bFlag == true) {
      touchFlag = (1 << 0);
    } else {
      if (touchFlag == (1 << 0)) {
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
        PutMenuController.SetStoregeBoxItemID(itemID);
        GameObject.Destroy(SubWindow.instance.gameObject);
        MainMenuController mm = GameObject.Find("Menus").GetComponent<MainMenuController>();
        mm.GoPutMenu(null);
      }
    }
  }
}
