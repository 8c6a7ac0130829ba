/*
 * Shows one seed in the sowing list. Init looks up the tm_seed_info record and fills in the name,
 * coin and experience rewards, grow time, thumbnail and price. It also records a lock or a coin
 * shortfall in unlockFlag. OnPress forwards a press released without a drag to
 * SubWindowSowing.SelectItem, unless unlockFlag blocks it. SetTimeText redraws the grow time when
 * the magic can checkbox changes. Init reads SubWindowSowing.thmAtlas, so it must run after the
 * atlas has loaded.
 */
using UnityEngine;
using Talrora.Net;
using Talrora;

public class SubWindowSowingItem : MonoBehaviour
{
	public int                  itemID;
	private tm_seed_info_list   itemInfo;
	
	public int                  touchFlag;
	public int                  unlockFlag;
	
	/// <summary>
	/// Captured in Init and restored by SetTimeText when the can is not used.
	/// </summary>
	private Color               colorTimeTextBase;

	private SubWindowSowing     subWindowSowing;
	
	public void Init(SubWindowSowing subWindow, int _itemID)
	{
		subWindowSowing = subWindow;

		itemID          = _itemID;
		var itemData    = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_seed_info>();
		itemInfo        = itemData.GetFromID(itemID);
		// For an unknown ID the method returns early, leaving the prefab's labels and unlockFlag
		// 0.
		if(itemInfo == null) return;

		UISysFontLabel label;
		
		label           = transform.Find("Panel/label/label_time").GetComponent<UISysFontLabel>();
		colorTimeTextBase = label.color;

		label           = transform.Find("Panel/label/label_flower_name").GetComponent<UISysFontLabel>();
		label.Text      = Localization.instance.Get("ITEM_NAME_"+itemID.ToString("X8"));
		
		label           = transform.Find("Panel/label/label_get_coin").GetComponent<UISysFontLabel>();
		label.Text      = "+" + itemInfo.get_money;
		
		label           = transform.Find("Panel/label/label_get_exp").GetComponent<UISysFontLabel>();
		label.Text      = "+" + itemInfo.get_exp;

		SetTimeText(false);

		var itemUnlock       = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_unlock_trigger_info>();
		tm_unlock_trigger_info_list unlockInfo = itemUnlock.GetFromID(itemID);

		if(unlockInfo == null){
			transform.Find("Unlock").gameObject.SetActiveRecursively(false);
		}else if(unlockInfo.Unlock()){
			transform.Find("Unlock").gameObject.SetActiveRecursively(false);
		}else{
			UISysFontLabel levelLabel = transform.Find("Unlock/Level").GetComponent<UISysFontLabel>();
			
			switch(unlockInfo.unlock_type){
			case 0:
				levelLabel.Text = string.Format(Localization.instance.Get("GARDENING_001"), unlockInfo.unlock_value);
				break;
			}
			unlockFlag |= 1;
		}

		// 所持金が足りない
		if(GameDataManager.PlayerInfo.money < itemInfo.price){
			unlockFlag |= 2;
		}

		UISprite sprite;

		sprite                       = transform.Find("Panel/thumbnail").GetComponent<UISprite>();
		Vector3 oldScale             = sprite.transform.localScale;
		sprite.atlas                 = SubWindowSowing.thmAtlas.GetComponent<UIAtlas>();
		// The sprite name is the ID as eight hex digits plus "_th", so 4096 gives "00001000_th".
		sprite.spriteName            = itemID.ToString("X8")+"_th";
		sprite.MakePixelPerfect          ();
		GameObjectUtil.FixScale(oldScale, sprite.transform);

		label                        = transform.Find("Panel/label/label_price").GetComponent<UISysFontLabel>();
		// A positive ticket payment is shown instead of the coin price, along with the "icon001"
		// sprite.
		if(itemInfo.payment > 0) {
			//支払いチケットがあれば、そちらを表示する
			label.Text               = "" + itemInfo.payment;
			sprite                       = transform.Find("Panel/Sprite (icon000)").GetComponent<UISprite>();
			sprite.spriteName            = "icon001";
			sprite.MakePixelPerfect          ();
		}else{
			label                        = transform.Find("Panel/label/label_price").GetComponent<UISysFontLabel>();
			label.Text                   = "" + itemInfo.price;
		}
		// Only bits 1 and 2 are set here, so this mask turns the price red just for a coin
		// shortfall.
		if((unlockFlag & 6) != 0) {
			label.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		}
	}
	
	void OnDrag()
	{
		touchFlag |= 2;
	}

	void OnPress(bool bFlag)
	{
		if (TutorialCompletion.UnlockItem(itemID) == false)
			return;

		if(bFlag){
			touchFlag = 1;
			return;
		}else if(touchFlag!=1){
			return;
		}

		// Bit 1 cancels silently, bit 2 cancels and shows the MARKET_004_2 popup, and any other
		// nonzero value also cancels.
		if((unlockFlag & 1) != 0){
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			return;
		}else if((unlockFlag & 2) != 0){
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			PopUpWindowFactory.CreateOkLocalize("MARKET_004_2", null);
			return;
		}else if(unlockFlag != 0){
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			return;
		}
		subWindowSowing.SelectItem(itemInfo);
	}

	public void SetTimeText(bool bUseMagicCan)
	{
		UISysFontLabel timeLabel = transform.Find("Panel/label/label_time").GetComponent<UISysFontLabel>();
		timeLabel.Text = string.Empty;
		
		// Integer division truncates, so 3601 seconds become 1800 when the can is used.
		int growTime = itemInfo.grow_time / (bUseMagicCan ? 2 : 1);

		// For example, 5430 seconds give "01H30M30S". Zero components are skipped, so 3600 gives
		// "01H", and 0 gives an empty label.
		int growH = growTime/3600;
		int growM = growTime%3600/60;
		int growS = growTime%60;
		
		if(growH != 0){
			timeLabel.Text += growH.ToString("D2") + "H";
		}
		if(growM != 0){
			timeLabel.Text += growM.ToString("D2") + "M";
		}
		if(growS != 0){
			timeLabel.Text += growS.ToString("D2") + "S";
		}
		timeLabel.color = bUseMagicCan ? new Color(0.0f, 0.0f, 1.0f, 1.0f) : colorTimeTextBase;
	}
}
