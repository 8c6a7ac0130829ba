/*
 * One card in the present shop: it shows the cost and what is sent, checks that the player can
 * pay, asks for confirmation and hands its entry back to FriendSendPresent. Init must run before
 * Start, as FriendSendPresent does right after instantiating the card.
 */
using UnityEngine;
using Talrora;
using Net = Talrora.Net;

public class FriendSendPresentItem : MonoBehaviour {
	public UISysFontLabel label;
	public UISysFontLabel labelSend;

	private FriendSendPresent parent = null;
	private Net.tm_friend_shop_list_list item = null;
	private Net.roc_friend_player_info friendPlayerInfo = null;
	
	public void Init(FriendSendPresent _parent, Net.tm_friend_shop_list_list _item, Net.roc_friend_player_info fpi) {
		parent = _parent;
		item = _item;
		friendPlayerInfo = fpi;
	}

	void Start() {
		InitLabel();
		InitSendLabel();
	}

	/// <summary>
	/// ラベル初期化
	/// </summary>
	private void InitLabel() {
		if (item.payment > 0) {
			label.Text = item.payment.ToString();
		} else {
			label.Text = item.price.ToString();
		}
	}

	/// <summary>
	/// 送信ボトルラベル初期化
	/// </summary>
	private void InitSendLabel() {
		// Only the first positive amount is shown, in the order ticket, money, exp. With none, the
		// label keeps its prefab text.
		if (item.send_ticket > 0) {
			labelSend.Text = string.Format(Localization.instance.Get("FRIENDTOWN_003"), item.send_ticket);
		} else if (item.send_money > 0) {
			labelSend.Text = string.Format(Localization.instance.Get("FRIENDTOWN_002"), item.send_money);
		} else if (item.send_exp > 0) {
			labelSend.Text = string.Format(Localization.instance.Get("FRIENDTOWN_001"), item.send_exp);
		}
	}
	
	/// <summary>
	/// 送信リストクリック
	/// </summary>
	private void OnClickItem() {
		// Both costs are checked in turn. For example, a payment of 3 with 2 tickets shows
		// FRIENDTOWN_005 and returns before the coin check.
		if (item.payment > 0 && (ulong)item.payment > GameDataManager.PlayerInfo.total_ticket) {
			// チケットが足りません
			UICamera.allowInput = false;
			PopUpWindowFactory.CreateOkLocalize("FRIENDTOWN_005", () => { UICamera.allowInput = true; }, false);
			return;
		}
		if (item.price > 0 && (ulong)item.price > GameDataManager.PlayerInfo.money) {
			// コインが足りません
			UICamera.allowInput = false;
			PopUpWindowFactory.CreateOkLocalize("FRIENDTOWN_006", () => { UICamera.allowInput = true; }, false);
			return;
		}
		ConfirmDialog();
	}

	/// <summary>
	/// 確認ダイアログ
	/// </summary>
	private void ConfirmDialog() {
		UICamera.allowInput = false;
		// The friend's name falls back to empty when no friend info was passed in.
		string msg = string.Format(Localization.instance.Get("FRIENDTOWN_004"), null != friendPlayerInfo ? friendPlayerInfo.player_name : string.Empty);
		if (item.payment > 0) {
			msg += "\n" + Localization.instance.Get("FRIENDTOWN_007");
		} else if (item.price > 0) {
			msg += "\n" + Localization.instance.Get("FRIENDTOWN_008");
		}
		
		// 送る
		PopUpWindowFactory.CreateYesNo(msg, () => {
			// OK
			Req();
		} ,() => {
			// NG
			UICamera.allowInput = true;
		}, true);
	}
	
	/// <summary>
	/// 送信リソースを消費してアイテムを送る
	/// </summary>
	private void Req() {
		parent.SendReq(item);
	}
}
