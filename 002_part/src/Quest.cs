/*
 * Shows the quest list. Start builds one list item per displayed quest, blocks input until the
 * intro animation ends, and loads a thumbnail atlas that QuestListItem waits for. Done records a
 * cleared quest, rebuilds the list, reports it to the server and grants its rewards locally. A
 * level-up event disables the buttons and moves to the level-up scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talrora;
using Talrora.Net;
using Talrora.Net.Cache;
using MeldavelMC.Unity;

public class Quest : MonoBehaviour
{
	public GameObject questListItemProPrefab;
	public GameObject questListItemNormalPrefab;
	public ScrollViewController scrollView;
	public BoxCollider buttonBackCollider;
	public Animation questInAnimation;
	
	/// <summary>
	/// Null until the asynchronous load succeeds; items with building rewards wait for it.
	/// </summary>
	public UIAtlas ItemThumbnailAtlas { get; private set; }
	
	void Start()
	{
		if (Fade.SharedInstance != null) Fade.SharedInstance.In(0.2f);
		// Removed again in OnDestroy so the static event does not call this destroyed object.
		GameDataManager.LevelupDelegate += OnLevelup;
		buttonBackCollider.enabled = true;
		InitList();
		// InitList turns input on, so it is turned off again here, and WaitQuestIn turns it back
		// on after the intro.
		UICamera.allowInput = false;
		StartCoroutine(WaitQuestIn());
		TalroraApp.SharedInstance.MapAssetManager.Load("Thm_Building_Atlas" + Talrora.ClientDefine.AssetBundleExtension, (bundle, isError) =>
		{
			if (isError || bundle == null)
			{
				return;
			}
			GameObject go = Instantiate(bundle) as GameObject;
			ItemThumbnailAtlas = go.GetComponent<UIAtlas>();			
		});
	}

	IEnumerator WaitQuestIn()
	{
		// A missing animation ends the wait at once.
		while(questInAnimation != null && questInAnimation.isPlaying)
		{
			yield return null;
		}
		UICamera.allowInput = true;
	}
	
	void OnDestroy()
	{
		// Saves local data whenever the list scene is left.
		SaveDataManager.Save();
		GameDataManager.LevelupDelegate -= OnLevelup;
	}
	
	void OnClickBack()
	{
		UICamera.allowInput = false;
		Fade.SharedInstance.Out(0.5f, () =>
		{
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_GameMain");	
		});
	}

	#region list
	void InitList()
	{
		scrollView.RemoveAllItem();
		quest_info[] infos = GameDataManager.QuestList.Displays();
		int num = 0;
		foreach (quest_info questInfo in infos)
		{
			GameObject item;
			// Main quests use the promotion layout and all others the normal one.
			if (questInfo.TemplateData.IsType(ServerDefine.QUEST_TYPE_MAIN)) // プロモーション画像
			{
				item = Instantiate(questListItemProPrefab) as GameObject;
			}
			else
			{
				item = Instantiate(questListItemNormalPrefab) as GameObject;
			}
			// Names carry the item's position, e.g. the third item becomes QuestListITem2.
			item.name = "QuestListITem" + num;
			QuestListItem qli = item.GetComponent<QuestListItem>() as QuestListItem;
			if (qli != null)
			{
				qli.Init(questInfo, this);
			}
			scrollView.AddItem(item);
			++num;
		}
		UICamera.allowInput = true;
		infos = null;
		System.GC.Collect();
	}

	void OnLevelup()
	{
		UICamera.allowInput = false;
		StartCoroutine(LvupWait());
	}

	IEnumerator LvupWait()
	{
		buttonBackCollider.enabled = false;
		UIButtonMessage[] buttons = scrollView.GetComponentsInChildren<UIButtonMessage>();
		foreach (UIButtonMessage btn in buttons)
		{
			btn.enabled = false;
		}
		// Half a second passes with the buttons and the back button disabled before the request is
		// sent and the scene is pushed.
		yield return new WaitForSeconds(0.5f);
		ReqLvupTown req = TalroraNetCommand.REQ_LVUP_TOWN.ToRequest() as ReqLvupTown;
		req.time = (uint)MCSystem.GetUnixTimeServerTime();
		req.Connect(null, 1000);
		TalroraApp.SharedInstance.SceneManager.PushScene("Scene_Levelup");	
	}

	public void Done(quest_info info)
	{
		// Marked done before InitList so the rebuilt list reflects the clear.
		GameDataManager.QuestList.Done((int)info.quest_id);
		InitList();
		ReqQuestClear req = (ReqQuestClear)TalroraNetCommand.REQ_QUEST_CLEAR.ToRequest();
		req.quest_id = info.quest_id;
		req.time = (uint)MCSystem.GetUnixTimeServerTime();
		// The rewards below are added locally without waiting for this request's reply.
		req.Connect(null, 1000);
		if (info.TemplateData != null)
		{
			if (info.TemplateData.get_ticket > 0)
			{
				GameDataManager.AddTicket(info.TemplateData.get_ticket);
			}
			if (info.TemplateData.get_money > 0)
			{
				GameDataManager.AddMoney(info.TemplateData.get_money);
			}
			if (info.TemplateData.get_exp > 0)
			{
				GameDataManager.AddTownExp((uint)info.TemplateData.get_exp);
			}
		}
	}
	#endregion
}
