/*
 * Shows the list of possible rewards for one gacha, marking which entries the player already
 * holds. Init must set the gacha id, gacha object and back callback before Start builds the list.
 * Start reads the template rows for that id, creates one list row per positive reward kind in each
 * row, and shows a "got/total" count. Update then shows or hides the left and right scroll arrows
 * by comparing the content bounds with the panel's clip range. The back button runs the callback
 * and destroys the list.
 */
using UnityEngine;


/**
 * 出現リスト.
 */
public class GachaAppearList : MonoBehaviour {
    // アイテムプレハブ.
    public GameObject listItemPrefab;
    public GameObject listPanelGo;
    public GameObject arrowLGo;
    public GameObject arrowRGo;
    public UISysFontLabel labelTitleGo;
    public UISysFontLabel labelSealGo;
    public UISysFontLabel labelItemNumGo;
    public UIGrid gridGo;

    /// <summary>
    /// Called by OnClickBack just before the list destroys itself.
    /// </summary>
    System.Action finishedCallback = null;

    uint gacha_id;

    UIDraggablePanel draggablePanel;
    UIPanel panel;

	Gacha gachaObj;

    /**
     * 初期化.
     */
	public void Init( uint _gacha_id, Gacha _gachaObj, System.Action _finishedCallback ) {
		this.gacha_id = _gacha_id;
		this.gachaObj = _gachaObj;
        this.finishedCallback = _finishedCallback;
	}
	
	void Start () {
        // ドラッグパネルを取得する.
        if (null != this.listPanelGo) {
            this.draggablePanel = this.listPanelGo.GetComponent<UIDraggablePanel>();
            this.panel = this.listPanelGo.GetComponent<UIPanel>();
        }

        this.labelTitleGo.Text = Localization.instance.Get( "GACHA_TITLE_" + this.gacha_id.ToString("X8") );

        // ガシャテンプレートを取得する
        Talrora.Net.tm_gacha_item_list templateData = TalroraApp.SharedInstance.ItemTemplateManager.Get<Talrora.Net.tm_gacha_item_list>();
        // If the template table or the play list is missing, Start stops here, leaving the title
        // set but no rows, arrows or count.
        if (null == templateData) {
            return ;
        }

        // ガシャ済みプレイリストを取得する
        Talrora.Net.gacha_play_info[] ary_gachaPlayInfos = Talrora.GameDataManager.GachaPlayList.GetItemsById( this.gacha_id );
        if (null == ary_gachaPlayInfos) {
            return ;
        }

        // 矢印の表示を初期化する
        SetActiveIfNeeds( this.arrowLGo, false );
        SetActiveIfNeeds( this.arrowRGo, false );

        // アイテム数
        if (null != this.gridGo) {
            // テンプレートリストを取得する
            Talrora.Net.tm_gacha_item_list_list[] ary_tmGachaItemList = templateData.Gets( this.gacha_id );

            // 表示タイプ毎にインデックスを管理するため、アイテムにより
            // よりかかるインデックスが違う
            int index = 0;
            // One template row can yield up to five list rows, one per positive reward, and its
            // got state counts for each; a held row with an item and money gives two rows and adds
            // 2 to both counters, so the label might read "2/2".
            int quantityToGet = 0;
            for (int i = 0; i < ary_tmGachaItemList.Length; ++i) {
                // ガシャ済みリストに入っているか？
                bool isGot = null != Talrora.GameDataManager.GachaPlayList.GetItem(this.gacha_id, ary_tmGachaItemList[i].Index);

                Talrora.Net.tm_gacha_item_list_list tm = ary_tmGachaItemList[i];

                // An item row needs both a positive item id and a positive count; the other kinds
                // need only their own amount above zero.
                if (0 < tm.get_item && 0 < tm.get_item_count) { // アイテムは但し数量も0より大きければ
                    this.AddItem(index, tm, isGot, GachaListItem.DisplayType.Item);
                    ++index;
                    if (isGot) {
                        ++quantityToGet;
                    }
                }

                if (0 < tm.get_ticket) {
                    this.AddItem(index, tm, isGot, GachaListItem.DisplayType.Ticket);
                    ++index;
                    if (isGot) {
                        ++quantityToGet;
                    }
                }

                if (0 < tm.get_money) {
                    this.AddItem(index, tm, isGot, GachaListItem.DisplayType.Money);
                    ++index;
                    if (isGot) {
                        ++quantityToGet;
                    }
                }
                
                if (0 < tm.get_exp) {
                    this.AddItem(index, tm, isGot, GachaListItem.DisplayType.Exp);
                    ++index;
                    if (isGot) {
                        ++quantityToGet;
                    }
                }

                if (0 < tm.get_ticket_piece) {
                    this.AddItem(index, tm, isGot, GachaListItem.DisplayType.TicketPiece);
                    ++index;
                    if (isGot) {
                        ++quantityToGet;
                    }
                }
            }

            // Asks the grid to lay out the newly added children again.
            this.gridGo.repositionNow = true;

            // スクロールサイズを変更する
            if (9 > index) {
                // With fewer than 9 rows, horizontal scale 0 turns off dragging, and Update then
                // keeps both arrows hidden.
                this.draggablePanel.scale.x = 0.0f;
            }

            // 数の表示
            this.labelItemNumGo.Text = quantityToGet + "/" + index;
        }
	}

    /**
     * アイテムを追加する.
     * @param item リストアイテム.
     * @param bGet 取得済みか?
     */
    void AddItem( int index,  Talrora.Net.tm_gacha_item_list_list item, bool bGet, GachaListItem.DisplayType displayType ) {
        GameObject obj = Instantiate(this.listItemPrefab) as GameObject;
        // The three-digit index gives names like "GachaListItem_004", so text order matches
        // creation order.
        obj.name = "GachaListItem_" + index.ToString( "000" );
        obj.transform.parent = this.gridGo.transform;
        // Only z is reset, so the item stays flat with the grid while x and y are left for the
        // grid layout.
        obj.transform.localPosition = new Vector3( obj.transform.localPosition.x, obj.transform.localPosition.y, 0.0f );

        // UIPanelを削除する
        if (null != obj.GetComponent<UIPanel>()) {
            // Removing the item's own panel leaves its widgets to the list panel above it, whose
            // clip range Update checks.
            Destroy( obj.GetComponent<UIPanel>() );
        }

        GachaListItem listItem = obj.GetComponent<GachaListItem>();
        if (null != listItem) {
            listItem.Init( item, bGet, gachaObj, displayType );
        }
    }

    // 更新
	void Update () {
        // 矢印の表示切り替えをする
        if (null != this.panel && null != this.draggablePanel && 0.0f < this.draggablePanel.scale.x) {
            Bounds bounds = this.draggablePanel.bounds;
            Vector4 clipRange = this.panel.clipRange;
            // clipRange holds the centre in x and the width in z; with x = 0 and z = 800 the
            // visible edges are -400 and 400, so content starting at -500 shows the left arrow.
            this.SetActiveIfNeeds( this.arrowLGo, bounds.min.x < ( clipRange.x - clipRange.z / 2.0f));
            this.SetActiveIfNeeds( this.arrowRGo, bounds.max.x > ( clipRange.x + clipRange.z / 2.0f));
        } else {
            this.SetActiveIfNeeds( this.arrowLGo, false );
            this.SetActiveIfNeeds( this.arrowRGo, false );
        }
	}

    // 戻るボタンを押した時の処理
    void OnClickBack() {
        if (null != this.finishedCallback) {
            // The callback runs before Destroy, which takes effect at the end of the frame.
            this.finishedCallback();
        }
        Destroy( this.gameObject );
    }

    void SetActiveIfNeeds( GameObject go, bool flag ) {
        if (null == go) {
            return ;
        }
        // Skipping when the state already matches avoids a recursive activation call on every
        // frame of Update.
        if (go.active == flag) {
            return ;
        }

        go.SetActiveRecursively( flag );
    }
}
