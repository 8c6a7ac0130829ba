/*
 * A tappable watering can in a friend's town. Click grants a random tap bonus, swaps the looping
 * can for the one-shot pour animation, and destroys the object when that animation ends. Start
 * must have run first so that both child objects have been found.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using Talrora.Net;
using MeldavelMC.Unity;
using Net = Talrora.Net;

public class FriendMagicWateringCan : MonoBehaviour {
	private GameObject waterCan_Do = null;
	private GameObject waterCan_Loop = null;

	void Start() {
		waterCan_Do = transform.Find("WaterCan_Do").gameObject;
		waterCan_Loop = transform.Find("WaterCan_Loop").gameObject;
		
		waterCan_Do.SetActiveRecursively(false);
	}

	/// <summary>
	/// クリック時
	/// </summary>
	public void Click() {
		Reward();

		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_015);

		transform.parent = null;
		
		waterCan_Loop.SetActiveRecursively(false);
		waterCan_Do.SetActiveRecursively(true);
		waterCan_Do.animation.enabled = true;
		waterCan_Do.animation.wrapMode = WrapMode.Once;
		
		StartCoroutine(WaitAnimation());
	}

	private IEnumerator WaitAnimation() {
		while (waterCan_Do.animation.isPlaying) {
			yield return null;
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// 報酬計算
	/// </summary>
	private void Reward() {
		Net.tm_friend_tap_bonus_info tm_tap_bouns = TalroraApp.SharedInstance.ItemTemplateManager.Get<Net.tm_friend_tap_bonus_info>();
		if (null == tm_tap_bouns) {
			return;
		}
		bool isDaily = false;
		ulong curr = MCSystem.GetUnixTimeServerTime();
		// The bonus counts as daily once at least 86400 seconds (24 hours) of server time have
		// passed since the last recorded tap; a tap 1000 seconds ago is not daily.
		if ((ulong)((long)curr - GameDataManager.PlayerInfo.last_friend_tap_time) >= 24 * 60 * 60) {
			// 1日
			isDaily = true;
		}
		Net.tm_friend_tap_bonus_info_list item = tm_tap_bouns.GetRandom(isDaily);
		if (null == item) {
			return;
		}
		// The tap time advances only when the bonus gives tickets or ticket pieces, so coin or exp
		// rewards leave the daily wait running.
		if (0 < item.get_ticket || 0 < item.get_ticket_piece) {
			GameDataManager.PlayerInfo.last_friend_tap_time = (int)curr;
		}

		// The server is told only when a current friend is known; the rewards below are applied
		// locally either way.
		if (null != FriendWatering.SharedInstance.CurrentFriendPlayerInfo) {
			// サーバに通信
			Net.ReqFriendTapBonus req = Net.TalroraNetCommand.REQ_FRIEND_TAP_BONUS.ToRequest() as Net.ReqFriendTapBonus;
			req.target_player_id = FriendWatering.SharedInstance.CurrentFriendPlayerInfo.player_id;
			req.item_template_id = (uint)item.bonus_id;
			req.Connect(null, 1000);
		}

		if (0 < item.get_money) {
			GameDataManager.AddMoney(item.get_money);
		}
		if (0 < item.get_exp) {
			GameDataManager.AddTownExp((uint)item.get_exp);
		}
		if (0 < item.get_ticket) {
			GameDataManager.AddTicket(item.get_ticket);
		}
		if (0 < item.get_ticket_piece) {
			GameDataManager.AddTicketPiece(item.get_ticket_piece);
		}

		if (null != Map.sharedInstance) {
			Map.sharedInstance.GetCoinXpTicketAndPiece(this.transform.position, item.get_money, item.get_exp, item.get_ticket, item.get_ticket_piece);
		}
	}
}
