/*
 * A row in the present panel. Init fills its label from PresentGet's time and title helpers and
 * routes both the row and its icon button to OnSelectItem. Selecting a present that carries an
 * item shows a popup; on OK, the present goes to the put menu and the screen closes, with no
 * receive request sent from here. Any other present is received through the server first. Only
 * after success is it logged, shown, added to the local totals, removed from PresentGet's list and
 * the panel rebuilt.
 */
using UnityEngine;
using Talrora;
using Talrora.Net;

public class PresentGetItem : MonoBehaviour
{
	public present_info itemInfo;

	public void Init(present_info info)
	{
		itemInfo = info;
		UISysFontLabel label = transform.Find("root/Label_Message").GetComponent<UISysFontLabel>();
		label.Text = PresentGet.GetTimeMessage((uint)info.get_time) + " " +
					 PresentGet.PresentTitle(info);
		if(PresentGet.IsDisplayPlayerName(info))
		{
			// For types whose title includes the sender's name, the label's font name is cleared.
			label.FontName = string.Empty;
		}
		UIButtonMessage btn = this.gameObject.AddComponent<UIButtonMessage>();
		btn.target = this.gameObject;
		btn.functionName = "OnSelectItem";
		btn = transform.Find("root/Icon/Btn_Present").GetComponent<UIButtonMessage>();
		btn.target = this.gameObject;
		btn.functionName = "OnSelectItem";
	}

	void OnSelectItem()
	{
		SoundPlayer.PlaySE(SoundPlayer.SE.PRESENT_OPEN);

		string msg = PresentGet.PresentTitle(itemInfo) + "\n\n";
		if(itemInfo.get_item_template_id != 0)
		{
			msg += string.Format(Localization.instance.Get("PRESENTGET_014"), 
					Localization.instance.Get("ITEM_NAME_" + itemInfo.get_item_template_id.ToString("X8"))) + "\n";
			PopUpWindowFactory.CreateOk(msg, () =>
			{
				PutMenuController.SetPresentGetItemID(itemInfo);
				MainMenuController menu = GameObject.Find("Menus").GetComponent<MainMenuController>() as MainMenuController;
				menu.GoPutMenu(null);
				PresentGet.instance.Destroy();
			}, PresentGet.IsDisplayPlayerName(itemInfo));
		}
		else
		{
			// Unlike the title, every nonzero reward is listed, each on its own line.
			if(itemInfo.get_exp > 0)
			{
				msg += string.Format(Localization.instance.Get("QUEST_005"), itemInfo.get_exp) + "\n";
			}
			if(itemInfo.get_money > 0)
			{
				msg += string.Format(Localization.instance.Get("PRESENTGET_002"), 
									Localization.instance.Get("PRESENTGET_004"), itemInfo.get_money) + "\n";
			}
			if(itemInfo.get_ticket > 0)
			{
				msg += string.Format(Localization.instance.Get("PRESENTGET_002"), 
									Localization.instance.Get("PRESENTGET_003"), itemInfo.get_ticket) + "\n";
			}
			if(itemInfo.get_ticket_piece > 0)
			{
				msg += string.Format(Localization.instance.Get("PRESENTGET_002"), 
									Localization.instance.Get("PRESENTGET_021"), itemInfo.get_ticket_piece) + "\n";
			}

			UICamera.allowInput = false;
			var r = (ReqReceivePresent)TalroraNetCommand.REQ_RECEIVE_PRESENT.ToRequest();
			r.item_index = itemInfo.item_index;
			// On error, input is restored but nothing else changes and the row stays.
			r.Connect((IsError, res)=>
			{
				UICamera.allowInput = true;
				if(IsError)
				{
					return;
				}
				PresentGet.AddPresentLog(itemInfo);
				PopUpWindowFactory.CreateOk(msg, () =>
				{
					// A zero field adds zero. The casts convert each field to the type its
					// GameDataManager adder takes.
					GameDataManager.AddMoney((int)itemInfo.get_money);
					GameDataManager.AddTicket((int)itemInfo.get_ticket);
					GameDataManager.AddTownExp((uint)itemInfo.get_exp);
					GameDataManager.AddTicketPiece((int)itemInfo.get_ticket_piece);
					PresentGet.RemoveItem(itemInfo);
					PresentGet.CreatePresent();
				}, PresentGet.IsDisplayPlayerName(itemInfo));
			});
		}
	}
}
