/*
 * A row in the history panel, built from a saved PresentLog entry. It shows the elapsed time and
 * the sender's name with the reward. Selecting it fades out and loads the friend game data scene
 * for that sender.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using Talrora.Net;

public class PresentHistoryItem : MonoBehaviour
{
	public PresentLog.Item itemInfo;

	public void Init(PresentLog.Item info)
	{
		itemInfo = info;
		UISysFontLabel label = transform.Find("root/Label_Time").GetComponent<UISysFontLabel>();
		label.Text = PresentGet.GetTimeMessage((uint)info.get_time);

		label = transform.Find("root/Label_Message").GetComponent<UISysFontLabel>();
		// The label is two lines, the sender and then the reward, and its font name is always
		// cleared.
		label.Text = GetTargetName(info) + "\n" + GetPresentName(info);
		label.FontName = string.Empty;
		UIButtonMessage btn = this.gameObject.AddComponent<UIButtonMessage>();
		btn.target = this.gameObject;
		btn.functionName = "OnSelectItem";
	}

	string GetTargetName(PresentLog.Item info)
	{
		return string.Format(Localization.instance.Get("PRESENTGET_013"), info.target_name);
	}

	/// <summary>
	/// Returns text for the first nonzero field in the order exp, money, ticket, item, and an empty
	/// string otherwise.
	/// </summary>
	string GetPresentName(PresentLog.Item info)
	{
		//ご褒美経験値
		if(info.get_exp > 0)
		{
			return string.Format(Localization.instance.Get("QUEST_005"), info.get_exp);
		}
		//ご褒美マネー
		if(info.get_money > 0)
		{
			return string.Format(Localization.instance.Get("QUEST_003"), info.get_money);
		}
		//ご褒美ティケット
		if(info.get_ticket > 0)
		{
			return string.Format(Localization.instance.Get("QUEST_004"), info.get_ticket);
		}
		//アイテムID
		if(info.get_item_template_id != 0)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_014"), 
			                     Localization.instance.Get("ITEM_NAME_" + info.get_item_template_id.ToString("X8")));
		}
		return string.Empty;
	}

	void OnSelectItem()
	{
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);

		// Input stays blocked through the 0.5 s fade. The scene receives the sender's id under
		// target_player_id in a Hashtable.
		UICamera.allowInput = false;
		Fade.SharedInstance.Out(0.5f, () =>
		{
			var hash = new Hashtable();
			hash["target_player_id"] = itemInfo.target_player_id;
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_LoadingFriendGameData", hash);
		});
	}
}
