/*
 * Shows one row of the level-up list, either an unlocked item or a ticket reward. The screen calls
 * one of the Init methods right after creating the row, and Unity's later Start picks the label
 * text and sprite from the stored type. Item thumbnails use atlases held by the Levelup instance.
 * Each loader coroutine hides the sprite, polls every frame until its atlas is set, then applies
 * the sprite unless the row was destroyed meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talrora;
using Talrora.Net;

/// <summary>
/// レベルアップ画面
/// </summary>
public class LevelupListItem : MonoBehaviour {
	private enum Type
	{
		/// <summary>
		/// A row that was never initialized stays None and matches neither branch in Start, so it
		/// keeps the prefab's text and sprite.
		/// </summary>
		None = 0,
		Item = 1,
		Ticket,
	} 

	public UISysFontLabel label;
	public UISprite ticketSprite;

	private Type type;
	private tm_unlock_trigger_info_list item;
	private int ticket_num;
	private Levelup lvup;

	/// <summary>
	/// Set by OnDestroy; the loader coroutines check it after their atlas wait.
	/// </summary>
	private bool bDestroy;
	
	//アイテム用のリストを作る
	public void InitWithItem(tm_unlock_trigger_info_list _item, Levelup _lvup )
	{
		bDestroy = false;

		item	= _item;
		lvup	= _lvup;

		type = Type.Item;
	}

	public void InitWithTicket(int _ticket_num)
	{
		bDestroy = false;
		
		ticket_num = _ticket_num;
		
		type = Type.Ticket;
	}

	void OnDestroy()
	{
		bDestroy = true;
	}

	// Use this for initialization
	void Start () {
		if(type == Type.Item)
		{
			//テンプレート別の処理分岐
			ServerDefine it_type = IdHelper.Type(item.itemID);
			// Types not listed here leave the label and sprite as the prefab set them.
			switch (it_type)
			{
			case Talrora.Net.ServerDefine.OBJECT_OBJECT:
			case Talrora.Net.ServerDefine.OBJECT_PLANTER:
			case Talrora.Net.ServerDefine.OBJECT_SHOP:
			case Talrora.Net.ServerDefine.OBJECT_PUZZLE:
			case Talrora.Net.ServerDefine.OBJECT_HOUSE:
			{
				//建物
				string lvtext = Localization.instance.Get("LVUP_001");
				//朱肉用のネーム
				string name = Localization.instance.Get("ITEM_NAME_" + item.itemID.ToString("X8"));
				//建物のバリエーション名は別
				if(it_type == ServerDefine.OBJECT_SHOP ||
				   it_type == ServerDefine.OBJECT_HOUSE)
				{	//XXを手に入れた。
					//建物商品はID下位4ビットが0以外はバリエーション
					int tmp_no = (item.itemID & 0x0F);
					lvtext = Localization.instance.Get(tmp_no > 0 ? "LVUP_005" : "LVUP_001");
				}
				label.Text = string.Format(lvtext, name);
				
				// スプライト
				StartCoroutine(LoadBuilding(item.itemID));
			}
			break;
			case Talrora.Net.ServerDefine.OBJECT_DECORATION:
				//屋上装飾情報
			{
				tm_decoration_info decoinfoitems = (tm_decoration_info)TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_decoration_info>();
				// If any lookup is missing, the method returns with the label unset and no sprite
				// load.
				if(decoinfoitems == null) {
					return;
				}
				//指定したデコレーション情報取得
				tm_decoration_info_list uInfo = decoinfoitems.GetFromId(item.itemID);
				if( uInfo == null ) {
					return;
				}

				//キャラ情報取得
				tm_character_list character_info = (tm_character_list)TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_character_list>();
				if( character_info == null ) {
					return;
				}

				tm_character_list_list uCharaInfo = character_info.GetFromID(uInfo.character_id);
				if( uCharaInfo == null ) {
					return;
				}

				string lvtext = "";
				int decoID = item.itemID;
				if(uCharaInfo.Kind == CharacterKind.Kitty)
				{
					lvtext = Localization.instance.Get("LVUP_006");
				}
				else if(uCharaInfo.Kind == CharacterKind.NaviCat)
				{
					lvtext = Localization.instance.Get("LVUP_007");
					// NaviCat decorations reuse a thumbnail 0x1000 below their own ID; for example
					// 0x00402345 shows 0x00401345_th.
					decoID -= 0x00001000;
				}
				label.Text = lvtext;

				// スプライト
				StartCoroutine(LoadRoofDeco(decoID));
			}
			break;
			case Talrora.Net.ServerDefine.ITEM_SEED:
				//種
			{
				//名称
				label.Text = string.Format(Localization.instance.Get("LVUP_002"), Localization.instance.Get("ITEM_NAME_" + item.itemID.ToString("X8")));
				
				// スプライト
				StartCoroutine(LoadSeed(item.itemID));
			}
			break;
			case Talrora.Net.ServerDefine.QUEST_MAIN:
			case Talrora.Net.ServerDefine.QUEST_NORMAL:
			{	//クエスト
				//Te-ma-votを開催しよう。
				label.Text = Localization.instance.Get("LVUP_003");
				
				//アトラス
				LoadQuest();
			}
			break;
			}	
		}
		else if(type == Type.Ticket)
		{
			//Em-ticket Xpを入手した。
			label.Text = string.Format(Localization.instance.Get("LVUP_004"), ticket_num.ToString());
			
			//Tip
			ticketSprite.spriteName = "Lv_up003";
		}
	}

	IEnumerator LoadBuilding(int id)
	{
		// 消しておく
		ticketSprite.enabled = false;
		
		// Waits one frame at a time; if the atlas never arrives, the sprite stays hidden.
		while(lvup.ItemThumbnailAtlas == null)
		{
			yield return null;
		}

		// Atlas のロード待ちが終了した時点でこのインスタンスが潰されていたら、終了
		if (bDestroy) {
			yield break;
		}

		// The scale is saved before MakePixelPerfect resizes the sprite to its pixel size, so the
		// original scale can be passed to FixScale.
		Vector3 baseScale = ticketSprite.transform.localScale;

		// 再度レンダリングさせる
		ticketSprite.enabled = true;
		
		// Atlas
		ticketSprite.atlas = lvup.ItemThumbnailAtlas;
		
		// sprite名
		ticketSprite.spriteName = id.ToString("X8") + "_th";

		// PixelPerfect
		ticketSprite.MakePixelPerfect();

		GameObjectUtil.FixScale(baseScale, ticketSprite.transform);
	}

	IEnumerator LoadSeed(int id)
	{
		// 消しておく
		ticketSprite.enabled = false;
		
		while(lvup.GardeningThumbnailAtlas == null)
		{
			yield return null;
		}
		
		// Atlas のロード待ちが終了した時点でこのインスタンスが潰されていたら、終了
		if (bDestroy) {
			yield break;
		}

		Vector3 baseScale = ticketSprite.transform.localScale;

		// 再度レンダリングさせる
		ticketSprite.enabled = true;
		
		// Atlas
		ticketSprite.atlas = lvup.GardeningThumbnailAtlas;
		
		// sprite名
		ticketSprite.spriteName = id.ToString("X8") + "_th";
		
		// PixelPerfect
		ticketSprite.MakePixelPerfect();

		GameObjectUtil.FixScale(baseScale, ticketSprite.transform);
	}

	IEnumerator LoadRoofDeco(int id)
	{
		// 消しておく
		ticketSprite.enabled = false;
		
		while(lvup.RoofDecoThumbnailAtlas == null)
		{
			yield return null;
		}
		
		// Atlas のロード待ちが終了した時点でこのインスタンスが潰されていたら、終了
		if (bDestroy) {
			yield break;
		}
		
		Vector3 baseScale = ticketSprite.transform.localScale;

		// 再度レンダリングさせる
		ticketSprite.enabled = true;

		// Atlas
		ticketSprite.atlas = lvup.RoofDecoThumbnailAtlas;
		
		// sprite名
		ticketSprite.spriteName = id.ToString("X8") + "_th";

		// PixelPerfect
		ticketSprite.MakePixelPerfect();

		GameObjectUtil.FixScale(baseScale, ticketSprite.transform);
	}

	/// <summary>
	/// Sets a fixed sprite name on the row's current atlas without waiting for any loaded atlas.
	/// </summary>
	private void LoadQuest()
	{
		// sprite名
		ticketSprite.spriteName = "Lv_up004";
	}

}
