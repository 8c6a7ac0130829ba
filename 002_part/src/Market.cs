/*
 * Runs the shop screen. Once the thumbnail atlas bundle has loaded, it fills a horizontally
 * scrolling strip with entries for the selected tab, and it keeps an information panel in step
 * with whichever entry sits nearest world x = 0. Tab buttons only change the static selectTab;
 * LateUpdate sees that it differs from localTab and rebuilds the strip. House, decoration and coin
 * entries come from local template tables, and ticket entries come from a product list fetched by
 * a coroutine. Tab choice, per-tab scroll offsets and the entry array are static, so they outlive
 * one Market object, except that OnDestroy sends a shop left on tickets back to House.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talrora;
using Talrora.Net;

public class Market : MonoBehaviour
{
    /// <summary>
    /// Instantiated copy of the atlas bundle, parented under the Market so it is destroyed with it.
    /// MarketItem.Init reads its UIAtlas, so no entries can be built before this is set.
    /// </summary>
    public static GameObject thmAtlas;
    public GameObject itemPrefab;
    public GameObject coinPrefab;
    public GameObject information00Prefab;
    public GameObject information01Prefab;
    public GameObject information02Prefab;
    public GameObject information03Prefab;
    public GameObject purchaseItemPrefab;
    /// <summary>
    /// Entries currently in the strip, in on-screen order at 240-unit spacing, shared by
    /// GetCenterObject, GetItemObjectFromID and UpdatePurchaseState. RemoveItemList destroys the
    /// objects but keeps the array until a builder replaces it.
    /// </summary>
    public static GameObject[] itemObject;
    /// <summary>
    /// Panel built for the current tab by SetSuitableInfoObj; RewriteInformation looks up its
    /// labels under this object.
    /// </summary>
    public static GameObject informationObject;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so MarketItem can close the open shop through
    /// Market.instance.
    /// </summary>
    static public Market instance
    {
        get;
        private set;
    }

    /// <summary>
    /// House to Coin double as indexes into listOffset; None only marks that no list has been built
    /// yet.
    /// </summary>
    public enum Tab
    {
        None = -1,
        House = 0,
        Decoration,
        Ticket,
        Coin,
    }

    MapObjectInfo.Item[] itemList;

    /// <summary>
    /// Clipping panel of the strip, kept so LateUpdate can read the current scroll from its clip
    /// range.
    /// </summary>
    static UIPanel listUIPanel;
    /// <summary>
    /// Per-tab scroll offsets indexed by Tab. They are saved every frame from the clip range and
    /// reapplied when that tab's list is rebuilt, so each tab keeps its own position.
    /// </summary>
    static float[] listOffset = new float[4];
    /// <summary>
    /// Tab whose list was last built; a mismatch with selectTab in LateUpdate triggers a rebuild.
    /// </summary>
    static Tab localTab = Tab.None;

    static public MainMenuController menu;

    static Tab selectTab = Tab.House;
    /// <summary>
    /// Item ID the information panel shows; 0 means nothing shown yet, so the first fill after a
    /// rebuild plays no selection sound.
    /// </summary>
    static int informationID = 0;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        TutorialCompletion.topScene = TutorialCompletion.SceneID.Market;
        UpdateTicketLabel();
        // Cached statically for OnClickCamera, which does nothing while this is null.
        menu = GameObject.Find("Menus").GetComponent<MainMenuController>();
        cameraGame = GameObject.Find("Camera (Game)");
        // The game camera stays off while the shop is open; Destroy turns it back on.
        cameraGame.active = false;
        // Input stays blocked until the atlas bundle has loaded and the first list exists. If the
        // load fails, input is re-enabled without a list.
        UICamera.allowInput = false;

        // The callback receives the loaded object and an error flag. The list is only built in
        // here because entries take their thumbnails from thmAtlas.
        TalroraApp.SharedInstance.MapAssetManager.Load("Thm_Building_Atlas" + ClientDefine.AssetBundleExtension, (bundle, IsError) =>
        {
            if (IsError || bundle == null)
            {
                UICamera.allowInput = true;
                return;
            }
            thmAtlas = Instantiate(bundle) as GameObject;
            thmAtlas.transform.parent = transform;

            CreateItemList();

            UICamera.allowInput = true;
        });
    }

    /// <summary>
    /// Leaving on the ticket tab resets localTab to None and selectTab to House, so the next shop
    /// builds the House list instead of starting a store request.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
        if (localTab == Tab.Ticket)
        {
            localTab = Tab.None;
            selectTab = Tab.House;
        }
    }

    /// <summary>
    /// Closes the shop: Unity destroys the Market object at the end of the frame, and the game
    /// camera hidden in Start is shown again.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
        cameraGame.active = true;
    }

    /// <summary>
    /// Picks the builder by tab: ticket entries come from the store request and arrive later, coin
    /// entries from the money exchange table, and the rest from the shop table. Then the tab
    /// buttons are redrawn to show selectTab as chosen.
    /// </summary>
    void CreateItemList()
    {
        if (selectTab == Tab.Ticket)
        {
            RequestProductIDList(selectTab);
        }
        else if (selectTab == Tab.Coin)
        {
            CreateCoinList(selectTab);
        }
        else
        {
            CreateItemList(selectTab);
        }
        ChangeTabImageButton();
    }

    /// <summary>
    /// Tab handlers ignore the press while the tutorial locks buttons. They only record the new
    /// tab; the rebuild happens in the next LateUpdate.
    /// </summary>
    void SelectTabHouse()
    {
        if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
        {
            return;
        }
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
        selectTab = Tab.House;
    }

    void SelectTabDecoration()
    {
        if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
        {
            return;
        }
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
        selectTab = Tab.Decoration;
    }

    /// <summary>
    /// Plays the selection sound, then goes through the static SelectTabTicket, which repeats the
    /// lock check and the sound.
    /// </summary>
    void _SelectTabTicket()
    {
        if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
        {
            return;
        }
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
        SelectTabTicket();
    }

    /// <summary>
    /// Static so other classes can switch the shop to tickets; MarketItem.SelectItem does this
    /// after its not-enough-tickets prompt.
    /// </summary>
    static public void SelectTabTicket()
    {
        if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
        {
            return;
        }
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
        selectTab = Tab.Ticket;
    }

    void _SelectTabCoin()
    {
        if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
        {
            return;
        }
        SelectTabCoin();
    }

    /// <summary>
    /// Static counterpart for the coin tab; unlike the other setters it plays no sound.
    /// </summary>
    static public void SelectTabCoin()
    {
        if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
        {
            return;
        }
        selectTab = Tab.Coin;
    }

    /// <summary>
    /// Each tab has a pair of sprite names, one for selected and one for unselected. Both the
    /// button's normal sprite and its Background sprite are switched, and MakePixelPerfect resizes
    /// the background to the new sprite.
    /// </summary>
    void ChangeTabImageButton()
    {
        UIImageButton imageButton = transform.Find("ButtonTab00").GetComponent<UIImageButton>();

        imageButton.normalSprite = selectTab == Tab.House ? "tab_button001" : "tab_button000";

        imageButton = transform.Find("ButtonTab02").GetComponent<UIImageButton>();
        imageButton.normalSprite = selectTab == Tab.Decoration ? "tab_button003" : "tab_button002";

        imageButton = transform.Find("ButtonTab04").GetComponent<UIImageButton>();
        imageButton.normalSprite = selectTab == Tab.Ticket ? "tab_button005" : "tab_button004";

        imageButton = transform.Find("ButtonTab08").GetComponent<UIImageButton>();
        imageButton.normalSprite = selectTab == Tab.Coin ? "tab_button009" : "tab_button008";

        UISprite sprite = transform.Find("ButtonTab00/Background").GetComponent<UISprite>();
        sprite.spriteName = selectTab == Tab.House ? "tab_button001" : "tab_button000";
        sprite.MakePixelPerfect();

        sprite = transform.Find("ButtonTab02/Background").GetComponent<UISprite>();
        sprite.spriteName = selectTab == Tab.Decoration ? "tab_button003" : "tab_button002";
        sprite.MakePixelPerfect();

        sprite = transform.Find("ButtonTab04/Background").GetComponent<UISprite>();
        sprite.spriteName = selectTab == Tab.Ticket ? "tab_button005" : "tab_button004";
        sprite.MakePixelPerfect();

        sprite = transform.Find("ButtonTab08/Background").GetComponent<UISprite>();
        sprite.spriteName = selectTab == Tab.Coin ? "tab_button009" : "tab_button008";
        sprite.MakePixelPerfect();
    }

    void LateUpdate()
    {
        // Nothing happens until the atlas exists, because building entries needs it.
        if (!thmAtlas)
        {
            return;
        }

        // For the ticket tab, RequestProductIDList sets localTab at once, so each switch sends the
        // store request only once.
        if (localTab != selectTab)
        {
            CreateItemList();
        }

        // The entry nearest the centre decides the information panel. The panel is rewritten only
        // when that entry's ID changes, and the sound plays only if an earlier ID was showing.
        if (selectTab == Tab.Coin)
        {
            int itemID = GetCenterObject().GetComponent<MarketItemCoin>().itemID;
            if (informationID != itemID)
            {
                if (informationID != 0)
                {
                    SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
                }

                informationID = itemID;
                ReinformationCoin(informationID);
            }
        }
        else if (selectTab == Tab.Ticket)
        {
            // Ticket entries arrive asynchronously, so both the centre object and its
            // MarketItemPurchase are checked before the ID is read.
            GameObject centerObject = GetCenterObject();
            if (centerObject)
            {
                MarketItemPurchase marketPurchaseItem = centerObject.GetComponent<MarketItemPurchase>();
                if (marketPurchaseItem)
                {
                    int itemID = marketPurchaseItem.ID;
                    if (informationID != itemID)
                    {
                        if (informationID != 0)
                        {
                            SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
                        }

                        informationID = itemID;
                        ReinformationPurchase(marketPurchaseItem);
                    }
                }
            }
        }
        else
        {
            int itemID = GetCenterObject().GetComponent<MarketItem>().itemID;
            if (informationID != itemID)
            {
                if (informationID != 0)
                {
                    SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
                }

                informationID = itemID;
                Reinformation(informationID);
            }
        }

        // Saves the scroll of the built tab. Its negated clip x is what the list builders pass to
        // MoveRelative to restore this position.
        if (listUIPanel != null)
        {
            listOffset[(int)localTab] = -listUIPanel.clipRange.x;
        }
    }

    /// <summary>
    /// Fills the house or decoration panel from the item's map data. RewriteInformation skips
    /// labels a prefab lacks, so one method serves both panels.
    /// </summary>
    void Reinformation(int itemID)
    {
        MapObjectInfo.Item item = MapObjectInfo.GetItemFromID(itemID);
        if (item == null)
        {
            return;
        }

        // Timer and value fields show a dashed placeholder when zero.
        RewriteInformation("Label/LabelTime", InformationTimerToString(item.BuildTime));
        RewriteInformation("Label/LabelXP", InformationValueToString(item.BuildXP));
        RewriteInformation("Label/LabelBonusMoney", InformationValueToString(item.get_money));
        RewriteInformation("Label/LabelBonusTime", InformationTimerToString(item.get_time));
        RewriteInformation("Label/LabelBonusXP", InformationValueToString(item.get_exp));

        // Text keys use the ID as eight uppercase hex digits; for example, 0x1A2B gives
        // ITEM_NAME_00001A2B.
        RewriteInformation("Label/Label_itemname", Localization.instance.Get("ITEM_NAME_" + item.ID.ToString("X8")));

        string description = Localization.instance.Get("ITEM_TEXT_" + item.ID.ToString("X8"));
        // A description of "-" marks an item without text, and it is shown blank.
        if (description == "-")
        {
            RewriteInformation("Label/LabelInfo", string.Empty);
        }
        else
        {
            RewriteInformation("Label/LabelInfo", description);
        }


        Transform numberLabel = informationObject.transform.Find("Label/Label_number");

        if (numberLabel)
        {
            UISysFontLabel label = numberLabel.GetComponent<UISysFontLabel>();
            if (item.set_max == 999) // 置き数無制限
            {
                label.Text = string.Empty;
            }
            else
            {
                int ID;

                if (item.Type == MapObjectInfo.Type.Shop || item.Type == MapObjectInfo.Type.House) //ソファのマットレスごとの置いた数に対応
                {
                    // Clearing the low 4 bits counts every variant of a shop or house together. For
                    // example, 0x00A1B2C5 is counted as 0x00A1B2C0.
                    ID = (int)(itemID & 0xFFFFFFF0);
                }
                else
                {
                    ID = itemID;
                }
                // The shown count is capped at the limit: with 5 placed and set_max 3 the label
                // reads 3/3.
                int num_count = Mathf.Min(MapObjectPutList.GetItemBuildCount(ID), item.set_max);
                label.Text = num_count + "/" + item.set_max;
            }

            // Bit 8 of the centre entry's unlockFlag means the placement limit is reached and
            // turns the count red.
            MarketItem m = GetCenterObject().GetComponent<MarketItem>();
            if (((int)(m.unlockFlag & 8)) >= 1)
            {
                label.color = new Color(255 / 255f, 0 / 255f, 0 / 255f, 255 / 255f);
            }
            else
            {
                label.color = new Color(50 / 255f, 40 / 255f, 20 / 255f, 255 / 255f);
            }
        }
    }

    /// <summary>
    /// Coin panels show only the item name.
    /// </summary>
    void ReinformationCoin(int itemID)
    {
        RewriteInformation("Label_itemname", Localization.instance.Get("ITEM_NAME_" + itemID.ToString("X8")));
    }

    /// <summary>
    /// Reward entries and store products use different localized text pairs for the two description
    /// labels.
    /// </summary>
    void ReinformationPurchase(MarketItemPurchase item)
    {
        RewriteInformation("Label_itemname", item.Title);
        RewriteInformation("LabelInfo", Localization.instance.Get(item.IsRewardItem ? "MARKET_019" : "MARKET_003"));
        RewriteInformation("LabelInfo2", Localization.instance.Get(item.IsRewardItem ? "MARKET_018" : "MARKET_002"));
    }

    /// <summary>
    /// Returns quietly when the current prefab has no child of that name, so callers can write
    /// every field whichever panel is shown.
    /// </summary>
    void RewriteInformation(string name, string text)
    {
        Transform child = informationObject.transform.Find(name);
        if (!child)
        {
            return;
        }
        UISysFontLabel label = child.GetComponent<UISysFontLabel>();
        label.Text = text;
    }

    string InformationValueToString(int value)
    {
        if (value == 0)
        {
            return "--------";
        }
        else
        {
            return string.Empty + value;
        }
    }

    /// <summary>
    /// Splits seconds into zero-padded parts and leaves out zero parts: 3725 gives 01H02M05S, and
    /// 3600 gives 01H.
    /// </summary>
    string InformationTimerToString(int value)
    {
        if (value == 0)
        {
            return "--------";
        }

        int h = value / (60 * 60);
        int m = (value % (60 * 60)) / 60;
        int s = value % 60;
        string ret = string.Empty;
        if (h != 0)
        {
            ret += h.ToString("D2") + "H";
        }
        if (m != 0)
        {
            ret += m.ToString("D2") + "M";
        }
        if (s != 0)
        {
            ret += s.ToString("D2") + "S";
        }
        return string.Empty + ret;
    }

    /// <summary>
    /// Formats a count over a limit, or blank for the 999 unlimited marker: (2, 5) gives 2/5.
    /// </summary>
    string InformationSetNumberToString(int value0, int value1)
    {
        if (value1 == 999)
        {
            return string.Empty;
        }

        return string.Empty + value0 + "/" + value1;
    }

    /// <summary>
    /// Returns the entry whose world x is nearest zero; for x values 300, -60 and 180 that is the
    /// -60 entry. On a tie the later entry wins, because only a strictly larger distance is
    /// skipped. Returns null for a missing or empty array.
    /// </summary>
    GameObject GetCenterObject()
    {
        if (itemObject == null)
        {
            return null;
        }

        GameObject s = null;
        for (int i = 0; i < itemObject.Length; i++)
        {
            if (s == null)
            {
            }
            else if (Mathf.Abs(itemObject[i].transform.position.x) > Mathf.Abs(s.transform.position.x))
            {
                continue;
            }
            s = itemObject[i];
        }

        return s;
    }

    /// <summary>
    /// Linear search for the first entry whose MarketItem has this ID; returns null when no list
    /// exists or nothing matches.
    /// </summary>
    static public GameObject GetItemObjectFromID(int itemID)
    {
        if (itemObject == null)
        {
            return null;
        }

        for (int i = 0; i < itemObject.Length; i++)
        {
            if (itemObject[i].GetComponent<MarketItem>().itemID != itemID)
            {
                continue;
            }
            return itemObject[i];
        }

        return null;
    }

    /// <summary>
    /// Unity performs the destruction at the end of the frame, and the array keeps the references
    /// until a builder replaces it.
    /// </summary>
    void RemoveItemList()
    {
        if (itemObject == null)
        {
            return;
        }

        for (int i = 0; i < itemObject.Length; i++)
        {
            Destroy(itemObject[i]);
        }
    }

    void CreateItemList(Tab tab)
    {
        // Set first, so LateUpdate stops asking for a rebuild.
        localTab = tab;

        tm_npc_shop_list itemData = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_npc_shop_list>();

        List<tm_npc_shop_list_list> buildShopInfoList = new List<tm_npc_shop_list_list>();

        for (int i = 0; i < itemData.items.Length; i++)
        {
            tm_npc_shop_list_list shopInfo = itemData.items[i];

            // Hidden rows are skipped, and a row is kept only if its shop tag belongs to the tab.
            // Any tab other than House or Decoration keeps no rows.
            if (shopInfo.draw_flag == (int)tm_npc_shop_list_draw_flag.VIEW_OFF)
            {
                continue;
            }

            if (tab == Tab.House)
            {
                if (shopInfo.shop_tag != (int)tm_npc_shop_list_shop_tag.HUFURE && shopInfo.shop_tag != (int)tm_npc_shop_list_shop_tag.HOUSE)
                {
                    continue;
                }
            }
            else if (tab == Tab.Decoration)
            {
                if (shopInfo.shop_tag != (int)tm_npc_shop_list_shop_tag.OBJECT_TAG && shopInfo.shop_tag != (int)tm_npc_shop_list_shop_tag.WALL_TAG)
                {
                    continue;
                }
            }
            else
            {
                continue;
            }

            buildShopInfoList.Add(shopInfo);
        }

        // ソート
        buildShopInfoList.Sort((tm_npc_shop_list_list a, tm_npc_shop_list_list b) =>
        {
            // Ascending view_priority, so lower values sit further left; priorities 30, 10 and 20
            // end up as 10, 20, 30.
            return a.view_priority - b.view_priority;
        });

        // Old entries are removed only after the new rows are chosen. Each new entry sits 240
        // units right of the previous one under the grid.
        RemoveItemList();
        itemObject = new GameObject[buildShopInfoList.Count];
        GameObject targetObject = transform.Find("MoveList/Panel/Grid").gameObject;
        for (int i = 0; i < buildShopInfoList.Count; i++)
        {
            tm_npc_shop_list_list shopInfo = buildShopInfoList[i];

            GameObject listObject = Instantiate(itemPrefab) as GameObject;
            listObject.transform.parent = targetObject.transform;
            listObject.transform.localPosition = new Vector3(i * 240.0f, 0.0f, 0.0f);

            MarketItem itemData2 = listObject.GetComponent<MarketItem>();
            itemData2.Init(shopInfo);
            itemObject[i] = listObject;
        }

        // ResetScroll returns the panel to its origin so MoveRelative with the saved offset lands
        // where the tab was left. Clearing informationID makes the next LateUpdate fill the fresh
        // information panel.
        ResetScroll();
        SetSuitableInfoObj(tab);
        ResetInformationID();

        GameObject obj = transform.Find("MoveList/Panel").gameObject;
        listUIPanel = obj.GetComponent<UIPanel>();
        UIDraggablePanel scrollView = obj.GetComponent<UIDraggablePanel>();
        scrollView.MoveRelative(new Vector3(listOffset[(int)tab], 0.0f, 0.0f));
        // Runs the callback a finished drag would run, after the move made in code.
        scrollView.onDragFinished();
    }




    /// <summary>
    /// Follows the same flow as the shop-table builder for the money exchange table: every row not
    /// marked hidden is listed, sorted by view_priority and placed at 240-unit steps.
    /// </summary>
    void CreateCoinList(Tab tab)
    {
        localTab = tab;

        tm_change_money_list itemData = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_change_money_list>();
        List<tm_change_money_list_list> buildShopInfoList = new List<tm_change_money_list_list>();

        for (int i = 0; i < itemData.items.Length; i++)
        {
            tm_change_money_list_list shopInfo = itemData.items[i];

            // The hidden check reuses the shop table's draw-flag value.
            if (shopInfo.draw_flag == (int)tm_npc_shop_list_draw_flag.VIEW_OFF)
            {
                continue;
            }

            buildShopInfoList.Add(shopInfo);
        }

        // ソート
        buildShopInfoList.Sort((tm_change_money_list_list a, tm_change_money_list_list b) =>
        {
            return a.view_priority - b.view_priority;
        });

        RemoveItemList();
        itemObject = new GameObject[buildShopInfoList.Count];
        GameObject targetObject = transform.Find("MoveList/Panel/Grid").gameObject;
        for (int i = 0; i < buildShopInfoList.Count; i++)
        {
            tm_change_money_list_list shopInfo = buildShopInfoList[i];

            GameObject listObject = Instantiate(coinPrefab) as GameObject;
            listObject.transform.parent = targetObject.transform;
            listObject.transform.localPosition = new Vector3(i * 240.0f, 0.0f, 0.0f);

            MarketItemCoin itemData2 = listObject.GetComponent<MarketItemCoin>();
            itemData2.Init(shopInfo);
            itemObject[i] = listObject;
        }

        ResetScroll();
        SetSuitableInfoObj(tab);
        ResetInformationID();

        GameObject obj = transform.Find("MoveList/Panel").gameObject;
        listUIPanel = obj.GetComponent<UIPanel>();
        UIDraggablePanel scrollView = obj.GetComponent<UIDraggablePanel>();
        scrollView.MoveRelative(new Vector3(listOffset[(int)tab], 0.0f, 0.0f));
        scrollView.onDragFinished();
    }

    /// <summary>
    /// The old strip and information panel are cleared at once. If
    /// StoreKitEventListener.IsCanPayment is false, a popup is shown and the strip stays empty.
    /// </summary>
    void RequestProductIDList(Tab tab)
    {
        localTab = tab;

        DestroyInformationObject();

        RemoveItemList();

        if (!StoreKitEventListener.IsCanPayment)
        {
            PopUpWindowFactory.CreateOkLocalize("MARKET_007", null);
            return;
        }

        StartCoroutine(RequestPurchaseItemInfo());
    }


    /// <summary>
    /// Blocks input behind a loading overlay while the product list request runs, polling it once
    /// per frame.
    /// </summary>
    private IEnumerator RequestPurchaseItemInfo()
    {
        UICamera.allowInput = false;
        SystematicLoading.Create();

        ReqGetAndroidShopList req = TalroraNetCommand.REQ_GET_ANDROID_SHOP_LIST.ToRequest() as ReqGetAndroidShopList;
        req.Connect(null, 1000);

        while (req.IsConnecting)
        {
            yield return null;
        }

        // On error the overlay and input block are lifted, and the strip stays empty.
        if (req.IsError)
        {
            DidRequestPurchase();
            yield break;
        }

        roc_android_shop_list res = req.Response.Result[ServerClassCode.roc_android_shop_list] as roc_android_shop_list;

        List<android_shop_info> list = new List<android_shop_info>();

        foreach (android_shop_info item in res.roc_android_shop_info)
        {

            // Products whose ID contains android.test are left out.
            if (item.product_id.Contains("android.test"))
                continue;

            list.Add(item);
        }

        CreatePurchaseItemList(list);
    }

    /// <summary>
    /// An empty list ends the loading state and shows a popup. In Japanese with reward_flag set, a
    /// reward entry takes slot 0 and products follow, so three products give four entries at x 0,
    /// 240, 480 and 720.
    /// </summary>
    void CreatePurchaseItemList(List<android_shop_info> list)
    {
        if (list == null || list.Count <= 0)
        {
            DidRequestPurchase();
            PopUpWindowFactory.CreateOkLocalize("MARKET_011", null);
            return;
        }

        GameObject targetObject = transform.Find("MoveList/Panel/Grid").gameObject;
        int index = 0;

        if (NCLanguageHelper.GetCurrentLanguage () == NCLanguage.Japanese && GameDataManager.PlayerInfo.reward_flag != 0)
        {
            itemObject = new GameObject[list.Count + 1];

            GameObject rewardObject = Instantiate(purchaseItemPrefab) as GameObject;
            rewardObject.transform.parent = targetObject.transform;
            rewardObject.transform.localPosition = new Vector3(index * 240.0f, 0.0f, 0.0f);

            MarketItemPurchase itemData = rewardObject.GetComponent<MarketItemPurchase>();
            itemData.InitRewardItem();
            itemObject[index++] = rewardObject;
        }
        else
        {
            itemObject = new GameObject[list.Count];
        }

        foreach (android_shop_info item in list)
        {
            GameObject listObject = Instantiate(purchaseItemPrefab) as GameObject;
            listObject.transform.parent = targetObject.transform;
            listObject.transform.localPosition = new Vector3(index * 240.0f, 0.0f, 0.0f);

            MarketItemPurchase itemData = listObject.GetComponent<MarketItemPurchase>();
            if (itemData != null)
            {
                itemData.Init(item);
            }
            itemObject[index++] = listObject;
        }

        ResetScroll();
        ResetInformationID();
        SetSuitableInfoObj(localTab);

        // Both exits of this method end with DidRequestPurchase, closing the loading state begun
        // in RequestPurchaseItemInfo.
        DidRequestPurchase();
    }

    void DidRequestPurchase()
    {
        SystematicLoading.Destroy();
        UICamera.allowInput = true;
    }

    /// <summary>
    /// Refreshes each ticket entry's purchase state; does nothing on other tabs.
    /// </summary>
    public void UpdatePurchaseState()
    {
        if (selectTab != Tab.Ticket)
        {
            return;
        }
        foreach (GameObject listObject in itemObject)
        {
            MarketItemPurchase purchaseItem = listObject.GetComponent<MarketItemPurchase>();
            if (purchaseItem != null)
            {
                purchaseItem.UpdatePurchaseState();
            }
        }
    }

    void ResetInformationID()
    {
        informationID = 0;
    }

    /// <summary>
    /// Puts the strip panel at its origin with a 960-wide clip centred there; this is the baseline
    /// that saved offsets are applied from.
    /// </summary>
    void ResetScroll()
    {
        GameObject obj = transform.Find("MoveList/Panel").gameObject;
        obj.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
        obj.GetComponent<UIPanel>().clipRange = new Vector4(0.0f, 0.0f, 960.0f, 0.0f);
    }

    void DestroyInformationObject()
    {
        if (informationObject != null)
        {
            Destroy(informationObject);
        }
    }

    /// <summary>
    /// Replaces the previous panel with the tab's own prefab under the Information child at its
    /// origin; Tab.None creates nothing.
    /// </summary>
    void SetSuitableInfoObj(Tab tab)
    {
        DestroyInformationObject();

        if (tab == Tab.House)
        {
            informationObject = Instantiate(information00Prefab) as GameObject;
            informationObject.transform.parent = transform.Find("Information");
            informationObject.transform.localPosition = Vector3.zero;
        }
        else if (tab == Tab.Decoration)
        {
            informationObject = Instantiate(information01Prefab) as GameObject;
            informationObject.transform.parent = transform.Find("Information");
            informationObject.transform.localPosition = Vector3.zero;
        }
        else if (tab == Tab.Ticket)
        {
            informationObject = Instantiate(information02Prefab) as GameObject;
            informationObject.transform.parent = transform.Find("Information");
            informationObject.transform.localPosition = Vector3.zero;
        }
        else if (tab == Tab.Coin)
        {
            informationObject = Instantiate(information03Prefab) as GameObject;
            informationObject.transform.parent = transform.Find("Information");
            informationObject.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Goes back to the main menu and closes the shop, unless the tutorial locks buttons.
    /// </summary>
    void ButtonReturn()
    {
        if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
        {
            return;
        }
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
        MainMenuController.ReturnMainMenu();
        Destroy();
    }

    void ButtonGoToTitle()
    {
        if (!TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Lock))
        {
            return;
        }
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
        // The pending request queue is saved, then cleared, then marked not savable. The title
        // scene loads once the 0.5 second fade-out completes.
        SaveDataManager.Save();
        TalroraRequestManager.SharedInstance.StopRequest();
        TalroraRequestManager.SharedInstance.SaveAsyncQueue();
        TalroraRequestManager.SharedInstance.ClearAsyncQueue();
        TalroraRequestManager.SharedInstance.IsAsyncQueueSavable = false;

        Fade.SharedInstance.Out(0.5f, () =>
        {
            TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title", null);
        });
    }

    /// <summary>
    /// Shows the player's coins and total tickets; Start calls it too.
    /// </summary>
    public void UpdateTicketLabel()
    {
        UISysFontLabel label = transform.Find("label/label_money").GetComponent<UISysFontLabel>();
        label.Text = GameDataManager.PlayerInfo.money.ToString();

        UISysFontLabel label2 = transform.Find("label/label_ticket").GetComponent<UISysFontLabel>(); ;
        label2.Text = GameDataManager.PlayerInfo.total_ticket.ToString();
    }

    private GameObject cameraGame;

    /// <summary>
    /// Opens photo mode through the main menu and closes the shop. It is ignored while the tutorial
    /// is playing or when no menu was found.
    /// </summary>
    void OnClickCamera()
    {
        if (TutorialCompletion.PlayFlag())
        {
            return;
        }

        if (menu == null)
        {
            return;
        }
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
        menu.GoPhotoMode();
        Destroy();
    }
}
