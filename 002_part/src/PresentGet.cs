/*
 * Shows the present box and the received-present history as two swappable panels under one
 * singleton object, and holds the static list of pending presents. Network callbacks and row
 * components call the static CreatePresent or CreateHistory, which only set a flag. The next
 * Update on the live instance then destroys the current panel and builds the requested one from
 * its prefab. The present panel is filled from presentList, which InitList refills from the
 * network cache. The history panel is filled from the saved present log that AddPresentLog appends
 * to. Static helpers here also build the localized time, title and reward strings that the row
 * components use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Talrora;
using Talrora.Net.Cache;
using Talrora.Net;
using MeldavelMC.Unity;

public class PresentGet : MonoBehaviour
{
	public GameObject presentPrefab;
	public GameObject historyPrefab;
	/// <summary>
	/// itemNPrefab is instantiated once per present row, itemSPrefab for the single review row and
	/// itemDPrefab once per history row.
	/// </summary>
	public GameObject itemNPrefab;
	public GameObject itemSPrefab;
	public GameObject itemDPrefab;
	/// <summary>
	/// Set by the first Awake and cleared by Destroy; static callers such as PresentGetItem reach
	/// the screen through it.
	/// </summary>
	public static PresentGet instance;
	/// <summary>
	/// Stays null until InitList runs; GetPresentCount reports that as 0 and CreatePresentEX then
	/// adds no present rows.
	/// </summary>
	private static List<present_info> presentList;
	/// <summary>
	/// The panel currently shown. It is static, so only one panel exists at a time, and each
	/// rebuild destroys the previous one first.
	/// </summary>
	private static GameObject body = null;

	void Awake()
	{
		// Only the first instance registers itself; a later one destroys its own GameObject.
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(this.gameObject);
		}

		// Gives the root a 960 by 640 collider of zero depth, so raycasts over that area hit this
		// object.
		var collider = this.gameObject.AddComponent<BoxCollider>();
		collider.size = new Vector3(960f, 640f, 0f);
		
		CameraController.bFlag = false;
	}
	
	void Start()
	{
		CreatePresent();
	}
	
	void Update()
	{
		// Building happens here rather than in CreatePresent or CreateHistory, so static callers
		// need no instance. If both flags are set, the present panel is built this frame and the
		// history panel the next.
		if(isCreatePresent)
		{
			instance.CreatePresentEX();
			isCreatePresent = false;
		}
		else if(isCreateHistory)
		{
			instance.CreateHistoryEX();
			isCreateHistory = false;
		}
	}
	
	/// <summary>
	/// On error the current list is kept. On success the list is read back from the cache but not
	/// redrawn; CreatePresent is needed for that.
	/// </summary>
	public static void ReqPresentList()
	{
		var r = (ReqGetPresentList)TalroraNetCommand.REQ_GET_PRESENT_LIST.ToRequest();
		r.Connect((IsError, res)=>
		{
			if(IsError)
			{
				return;
			}
			InitList();
		});
	}

	/// <summary>
	/// Rebuilds presentList as a fresh copy of the cached entries, which drops any earlier list
	/// along with removals made through RemoveItem.
	/// </summary>
	public static void InitList()
	{
		presentList = new List<present_info>();
		var myPresent = TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_present_list) as roc_present_list;
		foreach(var item in myPresent.roc_present_info)
		{
			presentList.Add(item);
		}
	}
	
	/// <summary>
	/// Also clears instance, so the next screen's Awake can register itself.
	/// </summary>
	public void Destroy()
	{
		Destroy(this.gameObject);
		instance = null;
	}
	
	/// <summary>
	/// Reached by name through UIButtonMessage. The functionName strings set in the builders must
	/// match these method names exactly, including the spelling OnHistroy.
	/// </summary>
	void OnPresent()
	{
		SoundPlayer.PlaySE( SoundPlayer.SE.SYS_KETTEI );
		CreatePresent();
	}

	void OnHistroy()
	{
		SoundPlayer.PlaySE( SoundPlayer.SE.SYS_KETTEI );
		CreateHistory();
	}

	static bool isCreatePresent = false;
	/// <summary>
	/// Only sets a static flag; the panel is built on the next Update of a live instance.
	/// </summary>
	public static void CreatePresent()
	{
		isCreatePresent = true;
	}

	void CreatePresentEX()
	{
		if(body != null)
		{
			Destroy(body);
		}

		body = Instantiate(presentPrefab) as GameObject;
		body.transform.parent        = this.transform;
		body.transform.localPosition = Vector3.zero;

		UIButtonMessage btnMessage;
		btnMessage = body.transform.Find("Btn/Button_back").GetComponent<UIButtonMessage>();
		btnMessage.target       = this.gameObject;
		btnMessage.functionName = "OnBack";

		btnMessage = body.transform.Find("Btn/Button_History").GetComponent<UIButtonMessage>();
		btnMessage.target = this.gameObject;
		btnMessage.functionName = "OnHistroy";

		GameObject listGrid = body.transform.Find("ListAnm/Listitem").gameObject;

		// The review row is added only while is_review_android is 0. OnReview sets it to 1, so
		// later builds leave the row out.
		byte iosReview = GameDataManager.PlayerInfo.is_review_android;
		if (iosReview == 0)
		{
			GameObject item = Instantiate(itemSPrefab) as GameObject;
			item.transform.parent = listGrid.transform;
			item.transform.localPosition = Vector3.zero;
			item.name = "ListItem";

			UISysFontLabel label = item.transform.Find("root/Label_Message").GetComponent<UISysFontLabel>();
			label.Text = Localization.instance.Get("PRESENTGET_011");

			btnMessage = item.AddComponent<UIButtonMessage>();
			btnMessage.target = this.gameObject;
			btnMessage.functionName = "OnReview";
		}

		if(presentList != null)
		{
			// A copy is sorted so presentList keeps its order. The comparison returns b minus a,
			// so newer times come first: with a at 100 and b at 200 it returns 100, which places b
			// first.
			List<present_info> list = new List<present_info>();
			foreach (var item in presentList)
			{
				list.Add(item);
			}
			list.Sort((present_info a, present_info b) => { return b.get_time - a.get_time; });

			for(int i = 0; i < list.Count; i++)
			{
				GameObject item = Instantiate(itemNPrefab) as GameObject;
				item.transform.parent = listGrid.transform;
				item.transform.localPosition = Vector3.zero;
				item.name = "ListItem";

				// Init receives the same present_info object held in presentList, which lets
				// RemoveItem match it later.
				PresentGetItem menu = item.AddComponent<PresentGetItem>();
				menu.Init(list[i]);
			}
		}
		
		// Makes UIGrid lay out the rows that were just added.
		listGrid.GetComponent<UIGrid>().repositionNow = true;

		GameObject noneObj = body.transform.Find("Nothing").gameObject;
		// Nothing is shown only when the grid has no children at all. The review row counts as a
		// child, so it hides the notice even when there are no presents.
		if(listGrid.transform.childCount == 0)
		{
			noneObj.SetActiveRecursively(true);
		}
		else
		{
			noneObj.SetActiveRecursively(false);
		}

		InitRewardObj(body.transform.Find("Reward").gameObject, body.transform.Find("Reward/Present_UI_Belt02").gameObject);
	}

	static bool isCreateHistory = false;
	public static void CreateHistory()
	{
		isCreateHistory = true;
	}

	/// <summary>
	/// Mirrors CreatePresentEX, but reads the saved log, adds no review row, and its second button
	/// goes back through OnPresent.
	/// </summary>
	void CreateHistoryEX()
	{
		if (body != null)
		{
			Destroy(body);
		}

		body = Instantiate(historyPrefab) as GameObject;
		body.transform.parent        = this.transform;
		body.transform.localPosition = Vector3.zero;

		UIButtonMessage btnMessage;
		btnMessage = body.transform.Find("Btn/Button_back").GetComponent<UIButtonMessage>();
		btnMessage.target       = this.gameObject;
		btnMessage.functionName = "OnBack";
		
		btnMessage = body.transform.Find("Btn/Button_PresenGets").GetComponent<UIButtonMessage>();
		btnMessage.target = this.gameObject;
		btnMessage.functionName = "OnPresent";

		GameObject listGrid = body.transform.Find("ListAnm/Listitem").gameObject;

		List<PresentLog.Item> list = new List<PresentLog.Item>();
		foreach(var item in SaveDataManager.SaveData.presentLog.GetList())
		{
			list.Add(item);
		}
		// Newest first, by the same b minus a comparison.
		list.Sort((PresentLog.Item a, PresentLog.Item b) => { return b.get_time - a.get_time; });

		for(int i = 0; i < list.Count; i++)
		{
			GameObject item = Instantiate(itemDPrefab) as GameObject;
			item.transform.parent = listGrid.transform;
			item.transform.localPosition = Vector3.zero;
			item.name = "ListItem";
			
			PresentHistoryItem menu = item.AddComponent<PresentHistoryItem>();
			menu.Init(list[i]);
		}
		
		listGrid.GetComponent<UIGrid>().repositionNow = true;

		GameObject noneObj = body.transform.Find("Nothing").gameObject;
		if(listGrid.transform.childCount == 0)
		{
			noneObj.SetActiveRecursively(true);
		}
		else
		{
			noneObj.SetActiveRecursively(false);
		}

		InitRewardObj(body.transform.Find("Reward").gameObject, body.transform.Find("Reward/Present_UI_Belt02").gameObject);
	}

	/// <summary>
	/// The reward strip shows only when the language is Japanese and reward_flag is nonzero. In
	/// that case the strip and its belt child both call OnClickReward, and a UIButtonMessage is
	/// added only where none exists yet.
	/// </summary>
	void InitRewardObj(GameObject rewardGo, GameObject button02)
	{
		if(rewardGo == null) return;
		if (NCLanguageHelper.GetCurrentLanguage() == NCLanguage.Japanese && GameDataManager.PlayerInfo.reward_flag != 0)
		{
			rewardGo.SetActiveRecursively(true);
			//button01
			UIButtonMessage btn = rewardGo.GetComponent<UIButtonMessage>();
			if (btn == null) btn = rewardGo.AddComponent<UIButtonMessage>();
			btn.target = this.gameObject;
			btn.functionName = "OnClickReward";
			//button02
			btn = button02.GetComponent<UIButtonMessage>();
			if (btn == null) btn = button02.AddComponent<UIButtonMessage>();
			btn.target = this.gameObject;
			btn.functionName = "OnClickReward";
		}
		else
		{
			rewardGo.SetActiveRecursively(false);
		}
	}
	
	void OnBack()
	{
		SoundPlayer.PlaySE( SoundPlayer.SE.SYS_CANCEL );
		// Destroys the screen and clears instance before handing control back to the main menu.
		Destroy();
		MainMenuController.ReturnMainMenu();
	}

	public static int GetPresentCount()
	{
		if(presentList == null) return 0;
		return presentList.Count;
	}

	/// <summary>
	/// Takes the seconds elapsed since _time by the server clock and shows them in the largest unit
	/// they exceed, rounded down. For example, 90000 s gives 1 day and 7200 s gives 2 hours.
	/// Exactly 3600 s falls through to 60 minutes, and exactly 86400 s gives 24 hours.
	/// </summary>
	public static string GetTimeMessage(uint _time)
	{
		uint time = (uint)(MCSystem.GetUnixTimeServerTime() - _time);
		if(time > 3600 * 24)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_008"), time / (3600 * 24));
		}
		else if(time > 3600)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_006"), time / (3600));
		}
		else
		{
			return string.Format(Localization.instance.Get("PRESENTGET_007"), time / 60);
		}
	}

	/// <summary>
	/// Input is blocked for the request and restored on any response. Only a success opens the
	/// store page, marks both review flags as done locally and continues with EndReview.
	/// </summary>
	void OnReview()
	{
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);

		var r = (ReqReviewAndroid)TalroraNetCommand.REQ_REVIEW_ANDROID.ToRequest();
		UICamera.allowInput = false;
		r.Connect((IsError, res) =>
		{
			UICamera.allowInput = true;
			if (IsError)
			{
				return;
			}

			Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.giftapp");

			GameDataManager.PlayerInfo.is_review_ios = 1;
			GameDataManager.PlayerInfo.is_review_android = 1;

			EndReview();
		});
	}

	/// <summary>
	/// Fetches the list again, then schedules a rebuild, which now leaves out the review row
	/// because the flag was set.
	/// </summary>
	void EndReview()
	{
		var r = (ReqGetPresentList)TalroraNetCommand.REQ_GET_PRESENT_LIST.ToRequest();
		UICamera.allowInput = false;
		r.Connect((IsError, res) =>
		{
			UICamera.allowInput = true;
			if (IsError)
			{
				return;
			}
			InitList();
			CreatePresent();
		});
	}

	void OnClickReward()
	{
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
		// Passes the media id and the player's id, as a string, to the web window.
		AppDriverManager.OpenWebWindow(ClientDefine.AppDriverMediaId, GameDataManager.PlayerInfo.player_id.ToString());
	}

	/// <summary>
	/// Called by PresentGetItem after a present is received. It removes the object given to that
	/// row's Init, so the next CreatePresent leaves the row out.
	/// </summary>
	public static void RemoveItem(present_info item)
	{
		presentList.Remove(item);
	}

	/// <summary>
	/// The title depends on type. Types 9, 10 and 5 include target_name, type 1 uses a fixed key,
	/// and types 4 and 11 to 17 fill PRESENTGET_020.
	/// </summary>
	public static string PresentTitle(present_info info)
	{
		//運営からのメッセージ
		if(info.type == 1)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_017"));
		}
		//がいるにありがとう
		if(info.type == 9)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_018"), info.target_name);
		}
		//おみあいにありがとう
		if(info.type == 10)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_019"), info.target_name);
		}
		//他プレイヤーからのプレゼント
		if(info.type == 4)
		{
			// Item keys use the template id as eight uppercase hex digits; for example, 255 gives
			// ITEM_NAME_000000FF.
			return string.Format(Localization.instance.Get("PRESENTGET_020"), 
					Localization.instance.Get("ITEM_NAME_" + info.get_item_template_id.ToString("X8")));
		}
		//キスへのお返し
		if(info.type == 5)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_009"), info.target_name);
		}
		//ガチャのチケット当選
		if(info.type == 11 || 
		   info.type == 12 ||
		   info.type == 13 || 
		   info.type == 14 ||
		   info.type == 15 ||
		   info.type == 16 ||
		   info.type == 17)
		{
			// Uses the first nonzero field in the order ticket, money, exp, item, ticket piece; if
			// none is set, the title is formatted with an empty string.
			string prizeStr = string.Empty;
			if(info.get_ticket > 0)
			{
				prizeStr = string.Format(Localization.instance.Get("GACHA_011"), info.get_ticket);
			}
			else if(info.get_money > 0)
			{
				prizeStr = string.Format(Localization.instance.Get("GACHA_010"), info.get_money);
			}
			else if(info.get_exp > 0)
			{
				prizeStr = string.Format(Localization.instance.Get("GACHA_012"), info.get_exp);
			}
			else if(info.get_item_template_id > 0)
			{
				prizeStr = Localization.instance.Get("ITEM_NAME_"+info.get_item_template_id.ToString("X8"));
			}
			else if(info.get_ticket_piece > 0)
			{
				prizeStr = string.Format (Localization.instance.Get ("GACHA_013"), info.get_ticket_piece);
			}

			return string.Format(Localization.instance.Get("PRESENTGET_020"), prizeStr);
		}
		// Any other type uses comment_id as three uppercase hex digits; for example, 26 gives
		// PRESENTTITLE_01A.
		return Localization.instance.Get("PRESENTTITLE_" + info.comment_id.ToString("X3"));
	}

	/// <summary>
	/// Returns true for types 9, 10 and 5, the same types whose titles carry target_name. Rows then
	/// clear the label font or pass this flag to the popup.
	/// </summary>
	public static bool IsDisplayPlayerName(present_info info)
	{
		return ( (info.type == 9) 
		        || (info.type == 10)
		        || (info.type == 5) );
	}

	/// <summary>
	/// Describes only the first nonzero reward, in the order exp, money, ticket, item. An item is
	/// always shown with count 1, and a present with none of these gives an empty string.
	/// </summary>
	public static string PresentText(present_info info)
	{
		//ご褒美経験値
		if(info.get_exp > 0)
		{
			return string.Format(Localization.instance.Get("QUEST_005"), info.get_exp);
		}
		//ご褒美マネー
		if(info.get_money > 0)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_002"), Localization.instance.Get("PRESENTGET_004"), info.get_money);
		}
		//プラチナチケット
		if(info.get_ticket > 0)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_002"), Localization.instance.Get("PRESENTGET_003"), info.get_ticket);
		}
		//アイテムID
		if(info.get_item_template_id != 0)
		{
			return string.Format(Localization.instance.Get("PRESENTGET_002"), 
			                     Localization.instance.Get("ITEM_NAME_" + info.get_item_template_id.ToString("X8")),
			                     1);
		}
		return string.Empty;
	}

	public static void AddPresentLog(present_info info)
	{
		// Only types 9, 10 and 5 go into the saved log, which is written out immediately; the
		// history panel lists only these.
		if(info.type == 9 ||
		   info.type == 10 ||
		   info.type == 5 )
		{
			SaveDataManager.SaveData.presentLog.AddPresentLog(info.target_player_id, info.get_time, info.target_name, 
			                                                  info.get_ticket, info.get_money, info.get_exp, info.get_item_template_id, info.get_item_count);
			SaveDataManager.Save();
		}
	}
}
