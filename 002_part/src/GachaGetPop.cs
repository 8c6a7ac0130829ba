/*
 * Shows the popup for a single gacha result, with one icon and message for the reward kind picked
 * in Init. Init must run before Start; it also looks up the template row for the result's gacha id
 * and index, and that row supplies the rarity icons. For item rewards, the thumbnail waits for the
 * gacha object's building atlas, and the XP and count labels are filled but kept hidden until
 * EnableXP. Input is turned on once the entry animation ends, then turned off again when OK is
 * pressed, before the finish callback runs and the popup is destroyed.
 */
using UnityEngine;

using System.Collections;

/**
 * ガシャ結果ポップアップ.
 */
public class GachaGetPop : MonoBehaviour {
    /// <summary>
    /// Starts at 1 and its order differs from GachaListItem.DisplayType, so the two enums cannot be
    /// cast into each other.
    /// </summary>
    public enum DisplayType {
        Ticket = 1,
        Money,
        Exp,
        TicketPiece,
        Item,
    };

    public UISprite spriteGetItem = null;
    public UISysFontLabel labelMessage = null;
    public UISprite spriteXp = null;
    public UISysFontLabel labelXp = null;
    public UISysFontLabel labelMulti = null;
    public UISprite[] spriteRare = null;

    Talrora.Net.roc_get_gacha_info gachaInfo;
    Talrora.Net.tm_gacha_item_list_list templateData;

    DisplayType displayType;

    System.Action finishedDelegate = null;

	Gacha gachaObj = null;

	
    /**
     * 初期化.
     */
	public void Init( DisplayType _displayType, Talrora.Net.roc_get_gacha_info _gachaInfo, System.Action _finishedDelegate, Gacha _gachaObj ) {
		this.displayType = _displayType;
		this.gachaInfo = _gachaInfo;
		this.finishedDelegate = _finishedDelegate;
        this.gachaObj = _gachaObj;

        // The template row read here is what Start uses for the rarity icons.
        this.templateData = TalroraApp.SharedInstance.ItemTemplateManager.Get<Talrora.Net.tm_gacha_item_list>().Get( gachaInfo.gacha_id, gachaInfo.get_index );
	}
	
    /// <summary>
    /// Awake runs before Init, so these labels are hidden before any values are written into them.
    /// </summary>
    void Awake() {
        // 最初はXpは表示しないのでOFF
        this.spriteXp.enabled = false;
        this.labelXp.enabled = false;
        this.labelMulti.enabled = false;
    }

	void Start () {
        switch (displayType) {
        case DisplayType.Ticket:
            this.spriteGetItem.spriteName = "icon001_Big";
            this.labelMessage.Text = string.Format( Localization.instance.Get( "GACHA_006" ), gachaInfo.get_ticket.ToString() );
            break;
        case DisplayType.Money:
            this.spriteGetItem.spriteName = "icon000_Big";
            this.labelMessage.Text = string.Format( Localization.instance.Get( "GACHA_005" ), gachaInfo.get_money.ToString() );
            break;
        case DisplayType.Exp:
            this.spriteGetItem.spriteName = "icon002_Big";
            this.labelMessage.Text = string.Format( Localization.instance.Get( "GACHA_007" ), gachaInfo.get_exp.ToString() );
            break;
        case DisplayType.TicketPiece:
            this.spriteGetItem.spriteName = "icon005_Big";
            this.labelMessage.Text = string.Format( Localization.instance.Get( "GACHA_008" ), gachaInfo.get_ticket_piece.ToString() );
            break;
        case DisplayType.Item:
            // The thumbnail arrives later, so the text labels below are set straight away without
            // waiting for it.
            base.StartCoroutine( WaitLoadAtlas() );

            this.labelMessage.Text = string.Format( Localization.instance.Get( "GACHA_009" ), Localization.instance.Get( "ITEM_NAME_" + gachaInfo.get_item.ToString("X8") ) );
            // The count shows as "×" and the number; a count of 3 gives "×3".
            this.labelMulti.Text = "×" + gachaInfo.get_item_count.ToString();

            SetExp();
            break;
        }

        for (int i = 0; i < this.spriteRare.Length; ++i) {
            // With rarity 3 and five icons, the first three become Rare_Icon01 to Rare_Icon03 and
            // the last two become Rare_Blank.
            this.spriteRare[i].spriteName = (this.templateData.rarity > i ? ("Rare_Icon0" + (i+1).ToString()) : "Rare_Blank");
        }

        // Runs for every display type, so input is always turned back on after the animation.
        base.StartCoroutine( WaitAnimation() );
	}

    IEnumerator WaitLoadAtlas() {
        while (null == this.gachaObj.BuildingThumbAtlas) {
            yield return null;
        }

        this.spriteGetItem.atlas = this.gachaObj.BuildingThumbAtlas;
        this.spriteGetItem.spriteName = this.gachaInfo.get_item.ToString("X8") + "_th";
        this.spriteGetItem.MakePixelPerfect();
    }

    /**
     * アニメーション終了を待機する.
     */
    IEnumerator WaitAnimation() {
        // 出現アニメーションが有効なら再生完了を待つ.
        if (null != this.animation && this.animation.enabled) {
            while(this.animation.isPlaying) {
                yield return null;
            }
        }

        // If there is no enabled Animation component, input is turned on at once.
        UICamera.allowInput = true;
    }


	// OKボタンを押した時の処理
	void OnClickOk() {
        // Input goes off again here; WaitAnimation turned it on.
        UICamera.allowInput = false;

        // 終了通知
        if (null != this.finishedDelegate) {
            this.finishedDelegate();
        }

        Destroy( this.gameObject ); // ポップアップ終了.
	}

    void SetExp() {
        MapObjectInfo.Item item = MapObjectInfo.GetItemFromID(this.gachaInfo.get_item);
        // XP is BuildXP times the count; 50 XP times 3 items shows "+150".
        this.labelXp.Text = "+" + (item.BuildXP * this.gachaInfo.get_item_count).ToString();
    }

    void EnableXP() {
        // For other reward kinds this does nothing, so their XP widgets stay hidden.
        if (this.displayType == DisplayType.Item) {
            this.spriteXp.enabled = true;
            this.labelXp.enabled = true;
            this.labelMulti.enabled = true;
        }
    }
}
