/*
 * Shows one entry of the house decoration list and rebuilds it when its display state changes.
 * Update checks every frame whether SubWindowHouse reports this item as the current decoration
 * (ItemSet), whether MapObjectPutList.GetDecoration returns true for it (ItemPos), or neither
 * (ItemBuy). On a change it replaces the child object with the matching prefab and fills in name
 * and thumbnail. The buy variant also shows the price and records shortfalls in unlockFlag. A
 * press released without a drag passes unlockFlag and itemID to SubWindowHouse.SelectItem. Init
 * must run before the first Update, because the buy variant reads prices from itemInfo.
 */
using UnityEngine;
using System;
using Talrora.Net;
using Talrora;

public class SubWindowHouseItem : MonoBehaviour
{
	/// <summary>
	/// ItemNone is the default value of state, and Update never chooses it, so the first Update
	/// always builds an entry.
	/// </summary>
	enum Type
	{
		ItemNone,
		ItemSet,
		ItemPos,
		ItemBuy,
	}

	public int                  itemID;
	private MapObjectInfo.Item  itemInfo;
	/// <summary>
	/// Bit 1 is set by a press and bit 2 by a drag. A release acts only when the value is exactly
	/// 1, meaning nothing was dragged since the press.
	/// </summary>
	public int                  touchFlag;
	/// <summary>
	/// Bit 1 means the unlock trigger is not met, bit 2 means too few coins, and bit 4 means too
	/// few tickets. Only CreateTypeBuy sets these bits.
	/// </summary>
	public int                  unlockFlag;
	
	/// <summary>
	/// Indexed by variant: 0 for ItemSet, 1 for ItemPos and 2 for ItemBuy, so it needs at least
	/// three entries.
	/// </summary>
	public GameObject[]         itemPrefab  = null;
	public GameObject           itemObject  = null;
	
	private Type                state;
	
	public void Init(int _itemID)
	{
		itemID = _itemID;
		itemInfo = MapObjectInfo.GetItemFromID(itemID);
	}
	
	void Update()
	{
		Type newState = Type.ItemNone;

		// 設置してるかチェック
		if(SubWindowHouse.GetDecorationID() == itemID){
			newState = Type.ItemSet;
		}else if(MapObjectPutList.GetDecoration(itemID)){
			newState = Type.ItemPos;
		}else{
			newState = Type.ItemBuy;
		}
		
		// Rebuilding only on a change keeps the per-frame poll from recreating the child every
		// frame.
		if(state == newState)return;
		state = newState;
		
		if(state == Type.ItemSet){
			CreateTypeSet();
		}else if(state == Type.ItemPos){
			CreateTypePos();
		}else if(state == Type.ItemBuy){
			CreateTypeBuy();
		}
	}
	
	private void CreateTypeSet()
	{
		CreateItemObject(0);
		
		SetItemName(itemObject);
		SetThumbnail(itemObject);
	}

	private void CreateTypePos()
	{
		CreateItemObject(1);
		
		SetItemName(itemObject);
		SetThumbnail(itemObject);
	}

	private void CreateTypeBuy()
	{
		CreateItemObject(2);
		
		SetItemName(itemObject);
		SetThumbnail(itemObject);

		UISysFontLabel label;
		UISprite sprite;

		int buyMoney = itemInfo.CoinPrice;
		int buyTicket = itemInfo.PayPrice;

		var itemUnlock       = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_unlock_trigger_info>();
		tm_unlock_trigger_info_list unlockInfo = itemUnlock.GetFromID(itemID);
		// The unlock overlay is hidden when there is no trigger record or the trigger is already
		// met. Otherwise the level text is filled in and bit 1 is set.
		if(unlockInfo == null){
			itemObject.transform.Find("Unlock").gameObject.SetActiveRecursively(false);
		}else if(unlockInfo.Unlock()){
			itemObject.transform.Find("Unlock").gameObject.SetActiveRecursively(false);
		}else{
			UISysFontLabel levelLabel = itemObject.transform.Find("Unlock/Level").GetComponent<UISysFontLabel>();
			
			// Only unlock_type 0 writes the level text. Other types leave the prefab text as it is
			// but still set bit 1.
			switch(unlockInfo.unlock_type){
			case 0:
				levelLabel.Text = string.Format(Localization.instance.Get("GARDENING_001"), unlockInfo.unlock_value);
				break;
			}
			unlockFlag |= 1;
		}
		
		// 所持金が足りない
		if(GameDataManager.PlayerInfo.money < buyMoney){
			unlockFlag |= 2;
		}
		
		// チケット所持数が足りない
		if(buyTicket > 0 && GameDataManager.PlayerInfo.total_ticket < buyTicket){
			unlockFlag |= 4;
		}
		
		label                        = itemObject.transform.Find("Panel/Price/label_price").GetComponent<UISysFontLabel>();
		//チケットがあればそちらを厳密に表示
		if(buyTicket > 0) {
			label.Text               = buyTicket.ToString();
			sprite                       = itemObject.transform.Find("Panel/Price/Sprite (icon000)").GetComponent<UISprite>();
			sprite.spriteName            = "icon001";
			sprite.MakePixelPerfect      ();
		}else{
			label.Text               = buyMoney.ToString();
		}
		// Mask 6 covers bits 2 and 4, so any money or ticket shortfall turns the price red. A lock
		// alone (bit 1) leaves the colour unchanged.
		if((unlockFlag & 6) != 0) {
			label.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		}
	}
	
	void CreateItemObject(int type)
	{
		// Destroying the previous variant keeps only one built child under this entry.
		if(itemObject != null) Destroy(itemObject);
		itemObject                   = Instantiate(itemPrefab[type]) as GameObject;
		
		itemObject.transform.parent  = transform;
		itemObject.transform.localPosition = Vector3.zero; 
	}
	
	void SetItemName(GameObject obj)
	{
		int semiID;

		// itemID 0 is resolved through MapObject.GetRoofDefaultID for SubWindowHouse.GetItemID.
		// The key uses eight hex digits, so semiID 255 gives "ITEM_NAME_000000FF".
		if(itemID == 0){
			semiID = MapObject.GetRoofDefaultID(SubWindowHouse.GetItemID());
		}else{
			semiID = itemID;
		}

		UISysFontLabel label = itemObject.transform.Find("Panel/label/label_roof_name").GetComponent<UISysFontLabel>();
		label.Text = Localization.instance.Get("ITEM_NAME_" + semiID.ToString("X8"));
	}
	
	void SetThumbnail(GameObject obj)
	{
		int semiID;

		if(itemID == 0){
			semiID = MapObject.GetRoofDefaultID(SubWindowHouse.GetItemID());
		}else{
			semiID = itemID;
		}

		UISprite sprite = obj.transform.Find("Panel/thumbnail").GetComponent<UISprite>();
		// MakePixelPerfect resizes the sprite, so the earlier scale is saved here and passed to
		// GameObjectUtil.FixScale afterwards.
		Vector3 oldScale = sprite.transform.localScale;
		sprite.atlas = SubWindowHouse.thmAtlas.GetComponent<UIAtlas>();
		sprite.spriteName = MapObject.GetRoofFilePath(semiID)+"_th";
		sprite.MakePixelPerfect();
		GameObjectUtil.FixScale(oldScale, sprite.transform);
	}
	
	void OnDrag()
	{
		touchFlag |= 2;
	}
	
	void OnPress(bool bFlag)
	{
		// Input is ignored while TutorialCompletion.UnlockItem returns false for this item.
		if(TutorialCompletion.UnlockItem(itemID) == false)
			return;

		if(bFlag){
			touchFlag = 1;
			return;
		}else if(touchFlag!=1){
			return;
		}
		
		SubWindowHouse.SelectItem(unlockFlag, itemID);
	}
}
