/*
 * Builds one shop card from a shop table row and works out whether it can be bought. Init sets the
 * thumbnail, the new and unlock tags and the price, and packs blockers into unlockFlag bits: 1 for
 * an unmet unlock condition, 2 for too few coins, 4 for too few tickets, 8 for the placement
 * limit. SelectItem reads those bits on tap, and only a card with no bits set opens the placement
 * menu. LateUpdate shrinks the card with its distance from the centre.
 */
using UnityEngine;
using Talrora.Net;
using Talrora;

public class MarketItem : MonoBehaviour
{
    public MapObjectInfo.Item itemInfo;
    public tm_npc_shop_list_list shopInfo;
    public int itemID;
    /// <summary>
    /// Blockers as bit flags set in Init; Market.Reinformation reads bit 8 to colour the count.
    /// </summary>
    public int unlockFlag = 0;

    static public MainMenuController menu;

    void Awake()
    {
        // Each card looks up the main menu again and stores it in the shared static field.
        menu = GameObject.Find("Menus").GetComponent<MainMenuController>();
    }

    public void Init(tm_npc_shop_list_list _shopInfo)
    {
        shopInfo = _shopInfo;

        itemID = shopInfo.item_template_id;
        itemInfo = MapObjectInfo.GetItemFromID(itemID);

        //タイトルバナー部分サムネ
        UISprite thumb_nail = transform.Find("Root/thumbnail").GetComponent<UISprite>();
        // Needs Market.thmAtlas loaded. The sprite name is the ID as eight hex digits plus _th, so
        // 0x1A2B gives 00001A2B_th.
        thumb_nail.atlas = Market.thmAtlas.GetComponent<UIAtlas>();
        thumb_nail.spriteName = itemID.ToString("X8")+"_th";
        thumb_nail.MakePixelPerfect();

        //タイトルバナー部分 NEW_tagBUTTON
        if (shopInfo.new_arrived == 0) 
        {
            //tagButtonかき消す
            transform.Find("Root/New").gameObject.SetActiveRecursively(false);
        }
        else
        {
            //tagButtonかき消さずに表示
            transform.Find("Root/New").gameObject.SetActiveRecursively(true);
        }

        UISysFontLabel label;

        //アンロックタイプ
        tm_unlock_trigger_info unlock_trigger_info = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_unlock_trigger_info>();
        tm_unlock_trigger_info_list unlock_trigger_info_list = unlock_trigger_info.GetFromID(itemID);

        //テンプレに項目があるかどうか
        if (unlock_trigger_info_list == null)
        {
            //なければアンロックタグかき消す
            transform.Find("Root/Unlock").gameObject.SetActiveRecursively(false);
        }
        else
        {
            if (unlock_trigger_info_list.Unlock())
            {
                //プレイヤー情報のパスと比べて該当の建物が建っていればアンロックタグかき消す
                transform.Find("Root/Unlock").gameObject.SetActiveRecursively(false); 
            }
            else 
            {   //プレイヤー情報にない場合HOUSEランクをアンロックできなかった場合
                label = transform.Find("Root/Unlock/Level").GetComponent<UISysFontLabel>();
                // Only house-rank conditions fill the level text.
                if (unlock_trigger_info_list.unlock_type == (int)tm_unlock_trigger_info_unlock_type.HOUSE_RANK)
                {
                    label.Text = string.Format(Localization.instance.Get("MARKET_006"), unlock_trigger_info_list.unlock_value);
                }
                unlockFlag = 1;
            }
        }

        if (GameDataManager.PlayerInfo.money < itemInfo.CoinPrice) //コイン不足ならロック1
        {
            unlockFlag |= 2;
        }

        if (GameDataManager.PlayerInfo.total_ticket < itemInfo.PayPrice) //チケット不足ならロック2
        {
            unlockFlag |= 4;
        }

        if (itemInfo.set_max == 999) // 置き数無制限
        {

        }
        else
        {
            int ID;

            if (itemInfo.Type == MapObjectInfo.Type.Shop || itemInfo.Type == MapObjectInfo.Type.House) //ソファのマットレスごとの置いた数に対応
            {
                // Counted by the shared base ID, as in Market.Reinformation.
                ID = (int)(itemID & 0xFFFFFFF0);
            }
            else
            {
                ID = itemID;
            }

            int num_count = MapObjectPutList.GetItemBuildCount(ID);
            if (num_count >= itemInfo.set_max) 
            {
                 // ロック4
                unlockFlag |= 8;
            }
        }

        // The limit tag shows only with bit 8 set and bit 1 clear: 8 or 14 shows it, 9 hides it.
        if ((unlockFlag & 9) == 8) //ロック8で表示切替
        {
            //置き数上限ならUnlock2に表示
            label = transform.Find("Root/Unlock2/Level").GetComponent<UISysFontLabel>();
            label.Text = string.Format(Localization.instance.Get("MARKET_009"));
        }
        else
        {
            transform.Find("Root/Unlock2").gameObject.SetActiveRecursively(false);
        }

        UIButtonMessage buttonMessage = transform.Find("Root").GetComponent<UIButtonMessage>();
        // Tapping Root sends SelectItem to this card.
        buttonMessage.target = gameObject;
        buttonMessage.functionName = "SelectItem";

        //ボタンパネル部
        label = transform.Find("Root/money").GetComponent<UISysFontLabel>();

        // A nonzero payment is shown with the coin icon; otherwise the ticket price is shown.
        if (shopInfo.payment != 0) //支払いコインステータスが存在するか
        {
            label.Text = string.Empty + shopInfo.payment;
            thumb_nail = transform.Find("Root/coin").GetComponent<UISprite>();
            thumb_nail.spriteName = "icon001";
        }
        else //支払いはチケット
        {
            label.Text = string.Empty + shopInfo.price;
        }

        // The price turns red when coins or tickets fall short.
        if ((unlockFlag & 6) != 0)
        {
            label.color = new Color(255 / 255f, 0 / 255f, 0 / 255f, 255 / 255f);
        }
    }

    /// <summary>
    /// Checks in order: an unmet unlock condition only plays the cancel sound, too few tickets
    /// offers a switch to the ticket tab, and too few coins shows a popup. Any remaining bit, such
    /// as the limit, cancels silently. With no bits set, the ID goes to the placement menu and the
    /// shop closes.
    /// </summary>
    void SelectItem()
    {
        if (!TutorialCompletion.UnlockItem(itemID))
        {
            return;
        }

        if ((unlockFlag & 1) != 0)
        {
            SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
            return;
        }

        if ((unlockFlag & 4) != 0)
        {
            SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
            PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", () =>
            {
                Market.SelectTabTicket();
            }, () => { });
            return;
        }

        if ((unlockFlag & 2) != 0)
        {
            SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
            PopUpWindowFactory.CreateOkLocalize("MARKET_004_2", null);
            return;
        }

        if (unlockFlag != 0)
        {
            SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
            return;
        }

        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);
        PutMenuController.SetPutItemID(itemID);
        menu.GoPutMenu(null);
        Market.instance.Destroy();
    }

    void SelectItemUnlock()
    {

    }

    void LateUpdate()
    {
        float range = 1280 * 1;
        // Scale falls linearly over 1280 units of world x: x = 640 gives half size, and 1280 or
        // more gives zero.
        float position = (range - Mathf.Abs(transform.position.x)) / range;
        position = Mathf.Clamp(position, 0.0f, 1.0f);
        transform.Find("Root").localScale = new Vector3(position, position, 1.0f);
    }
}
