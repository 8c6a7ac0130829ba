/*
 * Builds the present shop shown in a friend's town and sends the chosen present. Start reads the
 * cached friend info and lists the shop entries with a nonzero draw_flag in ascending
 * view_priority. It gives each card this object, its entry and the friend info. A card's
 * confirmation calls back into SendReq, which sends a ticket-paid or coin-paid request and closes
 * this window in its callback.
 */
using UnityEngine;
using System.Linq;
using Talrora;
using Talrora.Net;
using Net = Talrora.Net;

public class FriendSendPresent : MonoBehaviour {
	public Collider buttonBackCollider = null;
	public GameObject friendPresentItemCoin = null;
	public GameObject friendPresentItemTicket = null;
	public ScrollViewController scrollView = null;

	public FriendTown FriendTown {
		get;
		set;
	}

	private Net.roc_friend_player_info friendPlayerInfo = null;

	void Start() {
		friendPlayerInfo = Net.Cache.TalroraNetCache.SharedInstance.Get(Net.ServerClassCode.roc_friend_player_info) as Net.roc_friend_player_info;

		UIDraggablePanel panel = scrollView.gameObject.GetComponent<UIDraggablePanel>();
		// A zero drag scale keeps the panel from moving. It becomes Vector3.right, so horizontal
		// dragging only, when there are more than six entries.
		panel.scale = Vector3.zero;
		
		Net.tm_friend_shop_list tm_friend_shop_list = TalroraApp.SharedInstance.ItemTemplateManager.Get<Net.tm_friend_shop_list>();
		if (null != tm_friend_shop_list) {
			Net.tm_friend_shop_list_list[] items = tm_friend_shop_list.items
				.Where((Net.tm_friend_shop_list_list p) => {
					return (p.draw_flag != 0);
				})
				.OrderBy((Net.tm_friend_shop_list_list p) => {
					return p.view_priority;
				})
				.ToArray();

			int n = 0;
			foreach(Net.tm_friend_shop_list_list item in items) {
				// Entries with a payment above zero use the ticket card; the others use the coin
				// card.
				GameObject go = Instantiate(item.payment > 0 ? friendPresentItemTicket : friendPresentItemCoin) as GameObject;
				go.name = "ListItem_" + n.ToString();
				FriendSendPresentItem itemScript = go.GetComponent<FriendSendPresentItem>();
				if (null != itemScript) {
					itemScript.Init(this, item, friendPlayerInfo);
				}
				scrollView.AddItem(go);
				n++;
			}

			// 一度に表示するのは6個まで
			if (items.Length > 6) {
				panel.scale = Vector3.right;
			}
		}
	}

	/// <summary>
	/// 背面ボタンクリック
	/// </summary>
	private void OnClickBack() {
		CameraController.bFlag = true;
		buttonBackCollider.enabled = false;
		gameObject.SetActiveRecursively(false);
		Destroy(gameObject);
	}

	/// <summary>
	/// 通常アイテム送信 
	/// </summary>
	/// <param name="item">送信するアイテム</param>
	public void SendReq(Net.tm_friend_shop_list_list item) {
		if (null == friendPlayerInfo) {
			return;
		}
		if (null != Talrora.GameDataManager.TotalInfo) {
			Talrora.GameDataManager.TotalInfo.AddSendPresentCount(1);
		}

		// A payment above zero selects the ticket request and deducts payment tickets; otherwise
		// the coin request deducts price. Both callbacks mark the present as sent only on success.
		// Either way they refresh FriendTown's present button, close this window and re-enable
		// input, so FriendTown must be assigned beforehand.
		if (item.payment > 0) {
			Net.ReqPaymentFriendPresent req = Net.TalroraNetCommand.REQ_PAYMENT_FRIEND_PRESENT.ToRequest() as Net.ReqPaymentFriendPresent;
			req.target_player_id = friendPlayerInfo.player_id;
			req.item_template_id = (uint)item.item_template_id;
			req.Connect((isError, info) => {
				if (!isError) {
					Talrora.PopUpWindowFactory.CreateOk(string.Format(Localization.instance.Get("FRIENDTOWN_010"), friendPlayerInfo.player_name), null, true);
					friendPlayerInfo.is_send_present = 1;
				}
				this.FriendTown.UpdatePresentButton();
				OnClickBack();
				UICamera.allowInput = true;
			}, 1000);
			Talrora.GameDataManager.AddTicket(-item.payment);

		} else {
			Net.ReqBuyFriendPresent req = Net.TalroraNetCommand.REQ_BUY_FRIEND_PRESENT.ToRequest() as Net.ReqBuyFriendPresent;
			req.target_player_id = friendPlayerInfo.player_id;
			req.item_template_id = (uint)item.item_template_id;
			req.Connect((isError, info) => {
				if (!isError) {
					Talrora.PopUpWindowFactory.CreateOk(string.Format(Localization.instance.Get("FRIENDTOWN_010"), friendPlayerInfo.player_name), null, true);
					friendPlayerInfo.is_send_present = 1;
				}
				this.FriendTown.UpdatePresentButton();
				OnClickBack();
				UICamera.allowInput = true;
			}, 1000);
			Talrora.GameDataManager.AddMoney(-item.price);
		}
	}
}
