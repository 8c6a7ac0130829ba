/*
 * Shows one gacha box in the selection list, with its price, payment icon, box thumbnail and a
 * complete marker. Init sets the template row, selection callback and gacha object, and records
 * whether the box is open. Start saves the sprite's starting atlas, fills the price, applies the
 * open state and plays the swing-in animation. Update polls the open flag every frame and only
 * redraws when it changes. When open, the box shows its thumbnail and price objects and accepts
 * clicks. When closed, it shows a placeholder sprite, hides the price objects and turns its
 * collider off.
 */
using UnityEngine;

using System.Collections;

/**
 * ガシャリスト箱.
 */
public class GachaListBox : MonoBehaviour {
    // 料金チケットアイコン.
    public UISprite spriteTicketIcon;

    // 料金表示文字列.
    public UISysFontLabel labelNum;

    public UISprite spriteBoxIcon;

    // 課金購入時には表示する表記.
    public GameObject[] priceObjs;

    // 全部買い占めた時に表示されるObj
    public GameObject completeGo;

    /// <summary>
    /// Receives this box when a click lands on an open box.
    /// </summary>
    System.Action<GachaListBox> selectedDelegate = null;

	Gacha gachaObj = null;
	

    /**
     * テンプレートデータ.
     */
    public Talrora.Net.tm_gacha_list_list TemplateData {
        get; private set;
    }


    /**
     * 箱を初期化する.
     */
    public void Init( Talrora.Net.tm_gacha_list_list _templateData, System.Action<GachaListBox> _selectedDelegate, Gacha _gachaObj ) {
        TemplateData = _templateData;
        this.selectedDelegate = _selectedDelegate;
        this.gachaObj = _gachaObj;

        // Recording the flag here lets Start draw the initial state and lets Update detect only
        // real changes later.
        this.bOldOpenFlag = TemplateData.IsOpen();
    }
	
    /** ベース画像を記録. */
    UIAtlas baseAtlas = null;
    bool bOldOpenFlag = false;

	void Start () {
        // The starting atlas is kept so a box that closes can go back from the gacha thumbnail
        // atlas to the placeholder sprite.
        this.baseAtlas = this.spriteBoxIcon.atlas;

        // 価格を表示する
        SetPriceLabel();

        // 料金チケットアイコンを変更する.
        if (this.TemplateData.payment > 0) {
            // A positive payment picks icon001, and zero or less picks icon000, matching the
            // payment-or-price branch in GetPayPrice.
            this.spriteTicketIcon.spriteName = "icon001";
        } else {
            this.spriteTicketIcon.spriteName = "icon000";
        }
        this.spriteTicketIcon.MakePixelPerfect();

        ChangeOpenFlag(this.bOldOpenFlag);

        StartCoroutine(Play());
	}

    /**
     * ガチャ箱登場動作を開始する.
     */
    IEnumerator Play() {
        // The half-second delay comes before the swing-in clip on the "Anime" child.
        yield return new WaitForSeconds(0.5f);

        Transform anime = transform.Find("Anime");
        Animation ator = anime.animation;
        ator.Play("UI_Gacha_Swing_In");

        while (ator.isPlaying)
        {
            yield return null;
        }
    }

    // 解放フラグが変更されたら、更新する
	void Update () {
        bool b = TemplateData.IsOpen();

        // Redraws only on a change, so the coroutines and recursive activation in ChangeOpenFlag
        // do not run every frame.
        if (bOldOpenFlag != b) {
            bOldOpenFlag = b;

            ChangeOpenFlag( b );
        }
	}

    // クリックされたイベントの受信
    void OnClick() {
        // Clicks are also ignored here while closed, in addition to the collider being turned off.
        if (!TemplateData.IsOpen()) return ;

        this.selectedDelegate( this );
    }

    /**
     * 解放フラグにより、表示を切り替える.
     */
    void ChangeOpenFlag( bool flag ) {
        if (flag) {
            StartCoroutine(SetIcon());

            // 課金購入の場合は表示をONにする
            foreach (GameObject go in this.priceObjs) {
                go.SetActiveRecursively( true );
            }

            // クリック可能にする
            if (null != this.collider) {
                this.collider.enabled = true;
            }

            // 買い占めた時に表示される
            SetComplete();

        } else {

            // Restores the saved atlas first, because the placeholder sprite name has to be found
            // in it.
            this.spriteBoxIcon.atlas = this.baseAtlas;
            this.spriteBoxIcon.spriteName = "Gacha_Tm_Dammy";

            // 課金購入の場合は表示をOFFにする
            foreach (GameObject go in this.priceObjs) {
                go.SetActiveRecursively( false );
            }

            // クリック不可にする
            if (null != this.collider) {
                this.collider.enabled = false;
            }

            this.completeGo.SetActiveRecursively( false );
        }
    }

    /**
     * 価格を取得する.
     */
    public int GetPayPrice( bool bCheckFirstPayment = true ) {
        if (null == this.TemplateData) {
            return 0;
        }

        Talrora.Net.gacha_info gachaInfo = Talrora.GameDataManager.GachaList.Get( this.TemplateData.Id );

        if (this.TemplateData.payment > 0) {
            // When there is no gacha_info record for this id and the check is on, the first
            // payment applies; with payment 5 and first_payment 0 this returns 0.
            if (bCheckFirstPayment && null == gachaInfo) {
                return this.TemplateData.first_payment;
            } else {
                return this.TemplateData.payment;
            }
        } else {
            return TemplateData.price;
        }
    }

    /**
     * 価格を表示する
     */
    public void SetPriceLabel() {
        Talrora.Net.gacha_info gachaInfo = Talrora.GameDataManager.GachaList.Get( this.TemplateData.Id );

        // 課金引きの場合は特殊
        if (this.TemplateData.payment > 0 && null == gachaInfo) {
            // 初回無料の場合
            if (0 == this.TemplateData.first_payment) {
                // A zero first payment shows the GACHA_019 text instead of a number.
                this.labelNum.Text = Localization.instance.Get("GACHA_019");
            } else {
                // In this branch GetPayPrice returns first_payment, because there is no record for
                // the id.
                this.labelNum.Text = string.Format( Localization.instance.Get("GACHA_015"), GetPayPrice() );
            }
        } else {
            // Once a record exists, or for a price-based box, the label shows only the number.
            labelNum.Text = GetPayPrice().ToString();
        }
    }

    /**
     * ガシャを全部買ったら表示する.
     */
    public void SetComplete() {
        // Shown only when Gacha.IsComplete reports every entry bought for this id.
        completeGo.SetActiveRecursively( Gacha.IsComplete( TemplateData.Id ) );
    }

    /**
     * アイコンを設定する.
     */
    IEnumerator SetIcon() {
        while (null == this.gachaObj.GachaThumbAtlas) {
            yield return null;
        }

        // 箱のアイコンを変更する
        this.spriteBoxIcon.atlas = this.gachaObj.GachaThumbAtlas;
        // The box sprite name is the id as 8 hex digits plus "_Tm"; id 16 gives "00000010_Tm".
        this.spriteBoxIcon.spriteName = TemplateData.Id.ToString("X8") + "_Tm";
    }

}
