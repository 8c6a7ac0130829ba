/*
 * Fills one row of the gacha reward list for a single reward kind of a template row. Init must
 * supply the row, its got state, the gacha object and the display type before Start runs. Start
 * sets the name label, the rarity stars and the icon. It then either reveals the row with
 * openColor, for rewards already held, or turns off its animation. Item icons are loaded later,
 * once the gacha object's building thumbnail atlas exists, and their scale is fixed after the
 * pixel-perfect resize.
 */
using UnityEngine;

using System.Collections;

/**
 * ガシャリストの中身.
 */
public class GachaListItem : MonoBehaviour {
    public enum DisplayType {
        /// <summary>
        /// None is the default until Init is called, and SetLabel clears the name for it.
        /// </summary>
        None = 0,  // エラー検査用
        Item,
        Ticket,
        Money,
        Exp,
        TicketPiece
    };

    public UISysFontLabel labelItemName = null;
    public GameObject notGetGo = null;
    public UISprite spriteIcon = null;
    public UISprite[] spriteRanks = null;
    public UISysFontLabel labelMulti = null;

	/// <summary>
	/// Tint applied to both labels only for rewards already held.
	/// </summary>
	public Color openColor;

    Talrora.Net.tm_gacha_item_list_list item; // 管理中のアイテム.
    bool isGet = false;

	Gacha gachaObj = null;

    DisplayType type = DisplayType.None;

    /**
     * アイテムを初期化する.
     */
    public void Init( Talrora.Net.tm_gacha_item_list_list _item, bool _isGet, Gacha _gachaObj, DisplayType _type ) {
        // Start reads these fields, so Init must be called right after instantiation, as
        // GachaAppearList.AddItem does.
        this.item = _item;
        this.isGet = _isGet;
	this.gachaObj = _gachaObj;

        this.type = _type;
    }
	
	void Start () {
        SetLabel();
        SetRare();
        SetIcon();

        // 取得済みなら
        if (isGet) {
            // Held rewards hide the overlay marking them as not yet obtained.
            this.notGetGo.SetActiveRecursively(false);

            this.labelItemName.color = this.openColor;
            this.labelMulti.color = this.openColor;
        } else {
            // アニメーションを止める
            if (null != this.animation) {
                // Rewards not yet held keep their overlay, and their row animation is switched
                // off.
                this.animation.enabled = false;
            }
        }
	}

    /**
     * ラベルをセットする.
     */
    void SetLabel() {
        // The count label stays hidden except for item rows that have a positive id and count.
        labelMulti.enabled = false;

        switch (type) {
        case DisplayType.Item:
            // Each case checks the same amount test GachaAppearList used to create the row, so a
            // row made there always gets its text.
            if (0 < this.item.get_item && 0 < this.item.get_item_count) {
                labelItemName.Text = Localization.instance.Get( "ITEM_NAME_" + this.item.get_item.ToString("X8") );
                labelMulti.enabled = true;
                labelMulti.Text = "×" + this.item.get_item_count.ToString();
            }
            break;
        case DisplayType.Ticket:
            if (0 < this.item.get_ticket) {
                labelItemName.Text = string.Format( Localization.instance.Get( "GACHA_011" ), this.item.get_ticket );
            }
            break;
        case DisplayType.Money:
            if (0 < this.item.get_money) {
                labelItemName.Text = string.Format( Localization.instance.Get( "GACHA_010" ), this.item.get_money );
            }
            break;
        case DisplayType.Exp:
            if (0 < this.item.get_exp) {
                labelItemName.Text = string.Format( Localization.instance.Get( "GACHA_012" ), this.item.get_exp );
            }
            break;
        case DisplayType.TicketPiece:
            if (0 < this.item.get_ticket_piece) {
                labelItemName.Text = string.Format( Localization.instance.Get( "GACHA_013" ), this.item.get_ticket_piece );
            }
            break;
        default:
            // Only None or an unlisted value reaches this case and empties the name.
            labelItemName.Text = string.Empty;
            break;
        }
    }

    /**
     * レアリティをセットする.
     */
    void SetRare() {
        for (int i = 0; i < this.spriteRanks.Length; ++i) {
            // Stars use two-digit numbers; rarity 2 with five sprites gives Rank_Star01 and
            // Rank_Star02, then three Rank_Blank.
            this.spriteRanks[i].spriteName = (this.item.rarity > i ? ("Rank_Star" + (i + 1).ToString("00")) : "Rank_Blank");
        }
    }

    /**
     * アイコンをセットする.
     */
    void SetIcon() {
        switch (type) {
        case DisplayType.Item:
            if (0 < this.item.get_item && 0 < this.item.get_item_count) {
                // The icon is hidden until LoadThumbnail sets the atlas, so no stale sprite shows
                // in the meantime.
                this.spriteIcon.enabled = false;
                StartCoroutine( LoadThumbnail() );
            }
            break;
        case DisplayType.Ticket:
            if (0 < this.item.get_ticket) {
                this.spriteIcon.spriteName = "icon001_Big";
            }
            break;
        case DisplayType.Money:
            if (0 < this.item.get_money) {
                this.spriteIcon.spriteName = "icon000_Big";
            }
            break;
        case DisplayType.Exp:
            if (0 < this.item.get_exp) {
                this.spriteIcon.spriteName = "icon002_Big";
            }
            break;
        case DisplayType.TicketPiece:
            if (0 < this.item.get_ticket_piece) {
                this.spriteIcon.spriteName = "icon005_Big";
            }
            break;
        }
    }

    IEnumerator LoadThumbnail() {
        while (null == this.gachaObj.BuildingThumbAtlas) {
            yield return null;
        }

        // The scale is saved before MakePixelPerfect resizes the sprite, so FixScale can work from
        // the original value.
        Vector3 baseScale = this.spriteIcon.transform.localScale;
        this.spriteIcon.enabled = true;
        this.spriteIcon.atlas = this.gachaObj.BuildingThumbAtlas;
        this.spriteIcon.spriteName = this.item.get_item.ToString("X8") + "_th";
        this.spriteIcon.MakePixelPerfect();
        // Called with the scale saved before the resize and the icon's transform.
        GameObjectUtil.FixScale( baseScale, this.spriteIcon.transform ); 
    }
}
