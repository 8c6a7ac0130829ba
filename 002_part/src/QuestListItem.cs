/*
 * One row of the quest list. Init fills the request text from the quest template and shows either
 * a progress bar or, at 100 percent, the reward icon used to claim the quest. Claiming shows one
 * OK popup per reward in a chain, and the last OK calls Quest.Done, which rebuilds the list. A
 * building reward's icon waits for the thumbnail atlas that Quest loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talrora;
using Talrora.Net;
using Talrora.Net.Cache;

public class QuestListItem : MonoBehaviour
{
	public UISysFontLabel labelExpRate; //経験値のパーセント
	public UISlider progressBar; //経験値のプログレスバー
	public UISysFontLabel labelMessage; //依頼内容
	public GameObject expGo; //barとパーセントのregion
	public GameObject iconGo; //達成時アイコン
	public UISprite rewardIconSprite;
	
	/// <summary>
	/// The owning list screen, used for the atlas and for Done.
	/// </summary>
	Quest questGo;
	public quest_info QuestInfo { get; private set; }
	/// <summary>
	/// Set in OnDestroy and checked after the atlas wait.
	/// </summary>
	bool bDestroy;
	
	public void Init(quest_info questInfo, Quest _delegate)
	{
		QuestInfo = questInfo;
		questGo = _delegate;
		SetText();
		int val = QuestInfo.GetProgress();
		// Progress is clamped, so 130 is treated as 100 and the quest counts as complete.
		if(val > 100)
		{
			val = 100;
		}
		if(val == 100)
		{
			SetButton();
		}
		else
		{
			SetBar(val);
		}
	}
	
	void OnDestroy()
	{
		bDestroy = true;
	}

	void OnClickDone()
	{
		// Input stays off through the popups; Quest.Done rebuilds the list, which turns input back
		// on.
		UICamera.allowInput = false;
		DoneQuest();
	}

	void SetButton()
	{
		expGo.SetActiveRecursively(false);
		if (QuestInfo.TemplateData != null)
		{
			// Only one icon is set, in this order: item, ticket, money, exp; if none applies, the
			// sprite keeps its prefab name.
			if (QuestInfo.TemplateData.get_item > 0 && QuestInfo.TemplateData.get_item_count > 0)
			{
				StartCoroutine(WaitBuildingSprite(QuestInfo.TemplateData.get_item));
			}
			else if (QuestInfo.TemplateData.get_ticket > 0)
			{
				rewardIconSprite.spriteName = "Quest_Icon004";
			}
			else if (QuestInfo.TemplateData.get_money > 0)
			{
				rewardIconSprite.spriteName = "Quest_Icon001";
			}
			else if (QuestInfo.TemplateData.get_exp > 0)
			{
				rewardIconSprite.spriteName = "Quest_Icon002";
			}
		}
	}
	
	IEnumerator WaitBuildingSprite(int item_id)
	{
		if (questGo.ItemThumbnailAtlas == null)
		{
			// Hidden until the atlas exists, then re-enabled below.
			rewardIconSprite.enabled = false;
			while(questGo.ItemThumbnailAtlas == null)
			{
				yield return null;
			}
		}

		// Stops if the item was destroyed while waiting.
		if (bDestroy)
		{
			yield break;
		}
		
		// Scale taken before MakePixelPerfect changes it, then passed to FixScale.
		Vector3 baseScale = rewardIconSprite.transform.localScale;
		rewardIconSprite.enabled = true;
		rewardIconSprite.atlas = questGo.ItemThumbnailAtlas;
		// Sprite names are the item id as eight uppercase hex digits plus "_th", e.g. 255 gives
		// "000000FF_th".
		rewardIconSprite.spriteName = item_id.ToString("X8") + "_th";
		rewardIconSprite.MakePixelPerfect();
		
		GameObjectUtil.FixScale(baseScale, rewardIconSprite.transform);

	}
	
	void SetBar(int percent)
	{
		iconGo.SetActiveRecursively(false);
		// e.g. 40 percent sets the slider to 0.4.
		progressBar.sliderValue = percent / 100f;
		// The key uses text_type as three digits, e.g. 7 gives QUEST_LEFT_TEXT_007, and is filled
		// with the amount left.
		labelExpRate.Text = string.Format(Localization.instance.Get("QUEST_LEFT_TEXT_" + QuestInfo.TemplateData.text_type.ToString("000")), QuestInfo.Left());
	}
	
	void SetText()
	{
		// Without template data the message label keeps its prefab text.
		if (QuestInfo.TemplateData == null)
		{
			return;
		}
		// Arguments go in the order the localized format string uses them as {0}, {1} and {2}.
		List<string> argsList = new List<string>();
		switch ((ServerDefine)QuestInfo.TemplateData.clear_type)
		{
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_OBJECT_SET:
			argsList.Add(Localization.instance.Get("ITEM_NAME_" + QuestInfo.TemplateData.value_0.ToString("X8")));
			argsList.Add(QuestInfo.TemplateData.value_1.ToString());
			break;

		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_OBJECT_LV:
			argsList.Add(Localization.instance.Get("ITEM_NAME_" + QuestInfo.TemplateData.value_0.ToString("X8")));
			argsList.Add(QuestInfo.TemplateData.value_1.ToString());
			tm_unlock_trigger_info triggerInfo = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_unlock_trigger_info>();
			if (triggerInfo != null)
			{
				// The trigger id is value_0 plus value_1 minus 1, e.g. 1000 and 3 give 1002; if
				// found, its unlock value becomes the third argument.
				tm_unlock_trigger_info_list triggerList = triggerInfo.GetFromID((int)(QuestInfo.TemplateData.value_0 + (QuestInfo.TemplateData.value_1 - 1)));
				if (triggerList != null)
				{
					argsList.Add(triggerList.unlock_value.ToString());
				}
			}
			break;

		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_DECORATION_SET:
			argsList.Add(Localization.instance.Get("ITEM_NAME_" + QuestInfo.TemplateData.value_0.ToString("X8")));
			argsList.Add(Localization.instance.Get("ITEM_NAME_" + QuestInfo.TemplateData.value_1.ToString("X8")));
			break;
			
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_SEND_PRESENT:
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_LOGIN_COUNT:
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_GROW_COUNT:
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_FRIEND_NUM:
		case ServerDefine.QUEST_CLEAR_TYPE_SEND_PRESENT:
		case ServerDefine.QUEST_CLEAR_TYPE_SHOP_MONEY:
		case ServerDefine.QUEST_CLEAR_TYPE_PLANTER_MONEY:
		case ServerDefine.QUEST_CLEAR_TYPE_CHARACTER_MONEY:
		case ServerDefine.QUEST_CLEAR_TYPE_CHARACTER_ALL_COMMENT:
		case ServerDefine.QUEST_CLEAR_TYPE_PICTURE_UP:
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_FRIEND_TAP_COUNT:
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_FRIEND_TAP_MONEY:
		case ServerDefine.QUEST_CLEAR_TYPE_FRIEND_TAP_COUNT:
		case ServerDefine.QUEST_CLEAR_TYPE_FRIEND_TAP_MONEY:
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_TWEET_TIME:
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_FEED_TIME:
		case ServerDefine.QUEST_CLEAR_TYPE_TWEET_TIME:
		case ServerDefine.QUEST_CLEAR_TYPE_FEED_TIME:
		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_LINE_TIME:
		case ServerDefine.QUEST_CLEAR_TYPE_LINE_TIME:
			argsList.Add(QuestInfo.TemplateData.value_0.ToString());
			break;

		case ServerDefine.QUEST_CLEAR_TYPE_TOTAL_TOWN_SIZE:
			argsList.Add(Localization.instance.Get("WORLD_NAME_" + QuestInfo.TemplateData.value_0.ToString("000")));
			break;

		case ServerDefine.QUEST_CLEAR_TYPE_CHARACTER_COMMENT:
			argsList.Add(Localization.instance.Get("CHARA_NAME_" + QuestInfo.TemplateData.value_0.ToString("X8")));
			argsList.Add(QuestInfo.TemplateData.value_1.ToString());
			break;

		case ServerDefine.QUEST_CLEAR_TYPE_GROW_COUNT:
			argsList.Add(Localization.instance.Get("ITEM_NAME_" + QuestInfo.TemplateData.value_0.ToString("X8")));
			// The count shown is value_1 minus value_2.
			argsList.Add((QuestInfo.TemplateData.value_1 - QuestInfo.TemplateData.value_2).ToString());
			break;
		}
		// Clear types not listed above pass no arguments.
		labelMessage.Text = string.Format(Localization.instance.Get("QUESTTEXT_" + QuestInfo.TemplateData.text_type.ToString("000")), argsList.ToArray());
	}

	void DoneQuest()
	{
		// Innermost step. Each wrap below puts a popup in front of it, so popups show in reverse
		// order of wrapping: item, ticket, money, exp, then Done.
		System.Action popup = () => 
		{ 
			questGo.Done(QuestInfo); 
		};
		if (QuestInfo.TemplateData.get_exp > 0)
		{
			popup = CreatePopupChain(string.Format(Localization.instance.Get("QUEST_005"), QuestInfo.TemplateData.get_exp), popup);
		}
		if (QuestInfo.TemplateData.get_money > 0)
		{
			popup = CreatePopupChain(string.Format(Localization.instance.Get("QUEST_003"), QuestInfo.TemplateData.get_money), popup);
		}
		if (QuestInfo.TemplateData.get_ticket > 0)
		{
			popup = CreatePopupChain(string.Format(Localization.instance.Get("QUEST_004"), QuestInfo.TemplateData.get_ticket), popup);
		}
		if (QuestInfo.TemplateData.get_item > 0 && QuestInfo.TemplateData.get_item_count > 0)
		{
			popup = CreatePopupChain(string.Format(Localization.instance.Get("QUEST_006"), Localization.instance.Get("ITEM_NAME_" + QuestInfo.TemplateData.get_item.ToString("X8"))), popup);
		}
		popup();
	}

	/// <summary>
	/// Returns an action that opens an OK popup; pressing OK runs next.
	/// </summary>
	System.Action CreatePopupChain(string message, System.Action next)
	{
		return () => 
		{
			PopUpWindowFactory.CreateOk(message, () =>
			{
				if (next != null)
				{
					next();
				}
			});
		};
	}

}
