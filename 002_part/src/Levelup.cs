/*
 * Runs the town level-up screen. Start pays the money and tickets for the new town level, fills
 * the scroll view with one row per shown unlocked item plus a ticket row, fires the unlocked
 * quests and starts an auto-scroll. It also loads three thumbnail atlases that the rows poll for.
 * Two characters are spawned and react to taps with a gesture or a short speed-up. The social
 * buttons claim a level bonus at most once per town level, tracked by the last_*_lv fields on the
 * player info. Input and the back button are turned off while a request runs and turned back on
 * from its callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Talrora;
using Talrora.Net;

/// <summary>
/// レベルアップ画面
/// </summary>
public class Levelup : MonoBehaviour {
	/// <summary>
	/// Rows are added with AddItem, and its ItemCount decides whether AutoScroll runs and how fast
	/// it moves.
	/// </summary>
	public ScrollViewController scrollView;	//タウンレベルアップ倉庫
	public AudioClip lvupSe;				//Se
	public GameObject levelUpListPrefab;	//リストのPrefab
	/// <summary>
	/// Stays null until its bundle loads; LevelupListItem coroutines poll this every frame, so if
	/// the load fails, rows that wait on it keep their sprite hidden.
	/// </summary>
	public UIAtlas ItemThumbnailAtlas { get; private set; }
	public UIAtlas GardeningThumbnailAtlas { get; private set; }
    public UIAtlas RoofDecoThumbnailAtlas { get; private set; }
	public GameObject anchorKitty;
	public GameObject anchorShemy;
	public Collider backButtonCollider;	//背面の戻るボタンのCollider
	private CharaAnimeManager anmKitty;
	private CharaAnimeManager anmNavicat;
	public GameObject contributionPrefab;//sns貢献度ダイアログprefab
	public GameObject snsPostSendPrefab;//sns投稿完了ダイアログprefab
	public UISprite spriteTwitter;
	public UISprite spriteFacebook;
	public UISprite spriteLine;
	/// <summary>
	/// Set together with the callback by MakePostSendDialog and used by OnClickSendOk; a second
	/// dialog would overwrite both.
	/// </summary>
	private GameObject snsPostSendGo;
	private System.Action snsPostSendFinishedCallback;

	// Use this for initialization
	void Start () {
		// The back button stays disabled until the roof-decoration atlas callback re-enables it;
		// the callback re-enables it whether or not that load succeeds.
		backButtonCollider.enabled = false;
		// Character setup finishes in Init callbacks, so the tap handlers are attached only once
		// each character has loaded.
		LoadChara();//キャラ
		// Atlas
		TalroraApp.SharedInstance.MapAssetManager.Load(
			"Thm_Building_Atlas" + Talrora.ClientDefine.AssetBundleExtension,
			(bundle, isError) =>
			{
				// On failure the property stays null and no row that needs this atlas ever shows
				// its thumbnail.
				if (isError || bundle == null)
				{
					return;
				}

				// The bundle is instantiated so the UIAtlas is read from a live object in the
				// scene.
				GameObject atlasGo = Instantiate(bundle) as GameObject;//メモリ
				ItemThumbnailAtlas = atlasGo.GetComponent<UIAtlas>();
			});
		TalroraApp.SharedInstance.MapAssetManager.Load(
			"Thm_Gardening_Atlas" + Talrora.ClientDefine.AssetBundleExtension,
			(bundle, isError) =>
			{
				if (isError || bundle == null)
				{
					return;
				}

				GameObject atlasGo = Instantiate(bundle) as GameObject;//メモリ
				GardeningThumbnailAtlas = atlasGo.GetComponent<UIAtlas>();
			});
        TalroraApp.SharedInstance.MapAssetManager.Load(
            "Thm_RoofDeco_Atlas" + Talrora.ClientDefine.AssetBundleExtension,
            (bundle, isError) =>
            {
                if (isError || bundle == null)
                {
                    backButtonCollider.enabled = true;
                    return;
                }

                GameObject atlasGo = Instantiate(bundle) as GameObject;//メモリ
                RoofDecoThumbnailAtlas = atlasGo.GetComponent<UIAtlas>();
				backButtonCollider.enabled = true;
            });

		// クリック受付開始
		UICamera.allowInput = true;

		// BGM 停止
		if (SoundPlayer.SharedInstance != null) {
			SoundPlayer.SharedInstance.StopBGM ();
		}

		// Sound再生
		if (lvupSe != null ) {
			NGUITools.PlaySound(lvupSe);
		}

		tm_town_levelup_info tlup_info = (tm_town_levelup_info)TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_town_levelup_info>();
		// dat is null when the table has no entry for the level; then no reward is paid and the
		// ticket row is skipped because 0 is passed below.
		tm_town_levelup_info_list dat = tlup_info.GetFromLv(GameDataManager.TownInfo.level);
		if (dat != null) {
			GameDataManager.AddMoney(dat.add_money);
			GameDataManager.AddTicket(dat.add_ticket);
		}

		tm_unlock_trigger_info tut_info = (tm_unlock_trigger_info)TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_unlock_trigger_info>();
		// Rows are added before AutoScroll starts so that ItemCount already counts them; quest
		// entries in this list are both shown and fired.
		tm_unlock_trigger_info_list[] unlockList = tut_info.GetUnlockTownLevelItems(GameDataManager.TownInfo.level);
		AddScrollListUnlockItem(unlockList);
		AddScrollListTicket(dat != null ? dat.add_ticket : 0);
		FireQuest(unlockList);

		//スクロールの自動操作
		StartCoroutine(AutoScroll());

		// sns貢献度はすでに送っているかチェック
		if (GameDataManager.PlayerInfo != null) {
			// tweet
			if (GameDataManager.PlayerInfo.last_tweet_lv == GameDataManager.TownInfo.level) {
				spriteTwitter.spriteName = "Icon_Twitter_Dis";
			}
			// facebook
			if (GameDataManager.PlayerInfo.last_feed_lv == GameDataManager.TownInfo.level) {
				spriteFacebook.spriteName = "Icon_Facebook_Dis";
			}
			// line
			if (GameDataManager.PlayerInfo.last_line_lv == GameDataManager.TownInfo.level) {
				spriteLine.spriteName = "Icon_Line_Dis";
			}
		}
	}

	/// <summary>
	/// Input is cut first so a second tap cannot act while the scene is being popped.
	/// </summary>
	private void OnClickBack()
	{
		//すぐにタウン画面に戻って「BGM再生」
		UICamera.allowInput = false;
		
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);	//SE再生
		SoundPlayer.SharedInstance.PlayBGM(SoundPlayer.BGM.Kitty_Town);

		TalroraApp.SharedInstance.SceneManager.PopScene();
	}
	
	/// <summary>
	/// Keeps an entry only if its template exists and has a non-zero draw_flag. Quest entries use
	/// the quest table and non-quest entries use the shop table. Only the first quest that passes
	/// is shown.
	/// </summary>
	private void AddScrollListUnlockItem(tm_unlock_trigger_info_list[] list)
	{
		if( levelUpListPrefab == null )
		{
			return;
		}

		if( scrollView == null ) {
			return;
		}
		
		// クエストの処理はクエストシートを見て決める
		bool quest_lv_info = false;
		foreach( var item in list )
		{
			// For example, itemID 0x00312345 & 0xF00000 gives 0x300000, so that entry takes the
			// quest branch.
			int type = 0xF00000 & item.itemID;
			if( type == 0x300000 )
			{
				//クエスト形式
				tm_quest_list quest_tbl = (tm_quest_list)TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_quest_list>();
				if( quest_tbl == null ) {
					continue;
				}
				tm_quest_list_list quest_info = quest_tbl.Get( item.itemID );
				if( quest_info == null ) {
					continue;
				}
				//レベル確認で開催する情報
				if( quest_info.draw_flag == 0 ) {
					continue;
				}
				//表示するクエストは最初の1件のみ
				if( quest_lv_info == false ) {
					quest_lv_info = true;
				} else {
					continue;
				}
			}
			else
			{
				//デフォルト形式（建物、em-ticket、chara
				tm_npc_shop_list device_tbl = (tm_npc_shop_list)TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_npc_shop_list>();
				if( device_tbl == null ) {
					continue;
				}
				tm_npc_shop_list_list device_info = device_tbl.Get( item.itemID );
				if( device_info == null ) {
					continue;
				}
				//レベル確認で開催する情報
				if( device_info.draw_flag == 0 ) {
					continue;
				}
			}

			// The row component is added if the prefab lacks it. InitWithItem only stores data;
			// the row's own Start fills in the label and sprite later.
			GameObject levelItemGo = Instantiate(levelUpListPrefab) as GameObject;
			
			// アイテム情報ラベル付ける
			LevelupListItem slrItem = levelItemGo.GetComponent<LevelupListItem>();
			if( slrItem == null ) {
				slrItem = levelItemGo.AddComponent<LevelupListItem>();
			}
			
			slrItem.InitWithItem( item, this );
			scrollView.AddItem( levelItemGo );
		}
	}
	private void AddScrollListTicket(int ticket_num)
	{
		// Zero or negative counts add no row.
		if (ticket_num <= 0)
		{
			return;
		}
		GameObject levelItemGo = Instantiate(levelUpListPrefab) as GameObject;
		
		// アイテム情報ラベル付ける
		LevelupListItem slrItem = levelItemGo.GetComponent<LevelupListItem>();
		if( slrItem == null ) {
			slrItem = levelItemGo.AddComponent<LevelupListItem>();
		}
		
		slrItem.InitWithTicket( ticket_num );
		scrollView.AddItem( levelItemGo );
	}

	/// <summary>
	/// Waits 2 seconds, then moves the panel's vertical drag amount from 0 toward 1 by 0.01 /
	/// ItemCount per frame. Any touch stops it at once. With 5 rows the step is 0.002, so a full
	/// pass takes 500 frames.
	/// </summary>
	IEnumerator AutoScroll()
	{
		// With 3 rows or fewer there is no scrolling at all.
		if(scrollView.ItemCount <= 3)
		{
			// ３アイテム以下はスクロールしない
			yield break;
		}

		//２秒間つづける
		float delta = 0;
		while(delta < 2.0f)
		{
			//表示中にスクロールされたら終了
			if (Input.touchCount > 0)
			{
				yield break;
			}
			delta += Time.deltaTime;
			yield return 0;
		}

		float fadd = 0.01f / (scrollView.ItemCount);
		delta = 0;
		while(Input.touchCount == 0)
		{
			// The third argument is false, so the scrollbars are not updated along with the drag
			// amount.
			scrollView.GetComponent<UIDraggablePanel>().SetDragAmount(0, delta, false);
			delta += fadd;
			if(delta >= 1.0f)
			{
				yield break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// クエスト情報にFireが必要なものを実行する
	/// </summary>
	private void FireQuest(Talrora.Net.tm_unlock_trigger_info_list[] list)
	{
		foreach (var item in list)
		{
			int type = 0xF00000 & item.itemID;
			if( type != 0x300000 )
			{
				continue;
			}
			GameDataManager.QuestList.Fire(item.item_template_id);
		}
	}

	/// <summary>
	/// テンプレートデータより、必要なキャラを読み込む
	/// </summary>
	private void LoadChara() {
		//テンプレート取得
		tm_character_list item_template = (tm_character_list)TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_character_list>();
		//キャラを表示
		List<tm_character_list_list> kitty = item_template.GetItems(Talrora.Net.CharacterKind.Kitty);
		if(kitty.Count > 0)
		{
			anmKitty = anchorKitty.AddComponent<CharaAnimeManager>();
			anmKitty.Init(kitty[0], 0, delegate() {
				foreach( Transform objTrans in anmKitty.gameObject.transform ) {
					objTrans.localScale = Vector3.one;
				}
				anmKitty.CurrentAnimeNo = CharaAnimeManager.AnimeNo.IDLE_FRONT_R;
				
				CharaClickDelegate bodyCollider = anmKitty.AnmObj.AddComponent<CharaClickDelegate>();
				bodyCollider.OnClickDelegate = this.OnClickKitty;
			});
		}
		List<tm_character_list_list> navicat = item_template.GetItems(Talrora.Net.CharacterKind.NaviCat);
		if(navicat.Count > 0)
		{
			anmNavicat = anchorShemy.AddComponent<CharaAnimeManager>();
			anmNavicat.Init(navicat[0], 0, delegate() {
				foreach( Transform objTrans in anmNavicat.gameObject.transform ) {
					objTrans.localScale = Vector3.one;
				}
				anmNavicat.CurrentAnimeNo = CharaAnimeManager.AnimeNo.IDLE_FRONT_L;
				
				CharaClickDelegate bodyCollider = anmNavicat.AnmObj.AddComponent<CharaClickDelegate>();
				bodyCollider.OnClickDelegate = this.OnClickNaviCat;
			});
		}
	}

	private void OnClickKitty()
	{
		anmKitty.SetSpeed(1);
		// The coroutine is started by name because Unity's StopCoroutine(string) only stops
		// coroutines that were started by name. This lets a new tap cancel a speed-up that is
		// still running.
		StopCoroutine("SpeedUpKitty");
		StartCoroutine("SpeedUpKitty");
	}

	private void OnClickNaviCat()
	{
		anmNavicat.SetSpeed(1);
		StopCoroutine("SpeedUpNavicat");
		StartCoroutine("SpeedUpNavicat");
	}

	private IEnumerator SpeedUpKitty()
	{
		if(anmKitty == null)
		{
			yield break;
		}

		//確率で仕草
		int posslity = (int)Random.Range( 0, 1.9f );
		switch( posslity ) {
		case 0:
			//仕草
			anmKitty.CurrentAnimeNo = CharaAnimeManager.AnimeNo.ACT_R;
			// Waits frame by frame until the gesture animation stops (or no animation is set),
			// then goes back to idle.
			while (anmKitty.CurrentAnimation
			       && anmKitty.CurrentAnimation.isPlaying)
			{
				yield return null;
			}
			
			anmKitty.CurrentAnimeNo = CharaAnimeManager.AnimeNo.IDLE_FRONT_R;
			yield break;
		default:
			break;
		}
		
		//jump終了
		anmKitty.CurrentAnimeNo = CharaAnimeManager.AnimeNo.IDLE_FRONT_R;

		//3倍に加速
		anmKitty.SetSpeed(3.0f);
		
		//0.5秒後にもとに戻る
		yield return new WaitForSeconds(0.5f);	

		//戻す
		anmKitty.SetSpeed(1);
	}

	private IEnumerator SpeedUpNavicat()
	{
		if(anmNavicat == null)
		{
			yield break;
		}

		//確率で仕草
		int posslity = (int)Random.Range( 0, 1.9f );
		switch( posslity ) {
		case 0:
			//仕草
			anmNavicat.CurrentAnimeNo = CharaAnimeManager.AnimeNo.ACT_L;
			while (anmNavicat.CurrentAnimation
			       && anmNavicat.CurrentAnimation.isPlaying)
			{
				yield return null;
			}
			
			anmNavicat.CurrentAnimeNo = CharaAnimeManager.AnimeNo.IDLE_FRONT_L;
			yield break;
		default:
			break;
		}

		//jump終了
		anmNavicat.CurrentAnimeNo = CharaAnimeManager.AnimeNo.IDLE_FRONT_L;
		anmNavicat.SetSpeed(3.0f);

		yield return new WaitForSeconds(0.5f);	

		//戻す
		anmNavicat.SetSpeed(1);
	}

	/// <summary>
	/// Posting for the current level is refused. Otherwise input is cut and ReqWait runs the dialog
	/// and the server request.
	/// </summary>
	private void OnClickTwitter()
	{
		// 同じレベルではだめ
		if (GameDataManager.PlayerInfo.last_tweet_lv == GameDataManager.TownInfo.level)
		{
			return;
		}
		
		// クリック受付終了
		UICamera.allowInput = false;

		// 貢献度送る
		ReqWait(SnsContributionDialog.SnsType.Twitter);
	}

	private void OnClickFacebook()
	{
		// 同じレベルではだめ
		if (GameDataManager.PlayerInfo.last_feed_lv == GameDataManager.TownInfo.level)
		{
			return;
		}
		
		// クリック受付終了
		UICamera.allowInput = false;
		
		// 貢献度送る
		ReqWait(SnsContributionDialog.SnsType.Facebook);
	}

	private void OnClickLine()
	{
		// 同じレベルではだめ
		if (GameDataManager.PlayerInfo.last_line_lv == GameDataManager.TownInfo.level)
		{
			return;
		}
		PopUpWindowFactory.CreateOkLocalize("SNS_LINE_000", () =>
		                                    	{
			// Line呼出
			string strMessage = string.Format(Localization.instance.Get ("SNS_007"), GameDataManager.TownInfo.level);
			string strUrl = Localization.instance.Get ("SNS_URL_LINE");
			if(!string.IsNullOrEmpty(strUrl))
			{
				strMessage = strMessage + " " + strUrl;
			}

			if (!SysDevice.CanOpenURL("line://msg/text/")) {
				Line.SendText (strMessage);	// Line.SendTextは1度常駐を切ってから処理するので、
				// 常駐を切る前に抜けさせてやる。
				backButtonCollider.enabled = true;
				UICamera.allowInput = true;
				
				return;
			}
			
			// クリック受付終了
			UICamera.allowInput = false;
			
			// 背面の戻るボタンは無効化
			backButtonCollider.enabled = false;
			
			//貢献度処理を通知
			ReqLineLvBonus req = TalroraNetCommand.REQ_LINE_LV_BONUS.ToRequest() as ReqLineLvBonus;
			req.town_lv = GameDataManager.TownInfo.level;
			req.Connect((IsError, res) =>
				{
				if(IsError == false)
				{
					// line済みにチェック
					GameDataManager.PlayerInfo.last_line_lv = GameDataManager.TownInfo.level;
					
					// Line呼出
					Line.SendText (strMessage);
					
					spriteLine.spriteName = "Icon_Line_Dis";
					
					// 背面の戻るボタンは有効化
					backButtonCollider.enabled = true;
					
					// クリック受付再開
					UICamera.allowInput = true;
					
				}
				else
				{
					// 背面の戻るボタンは有効化
					backButtonCollider.enabled = true;
					
					// クリック受付再開
					UICamera.allowInput = true;
					
				}
			}, 1000);
		}, false );
	}

	/// <summary>
	/// Opens the contribution dialog with the level text. A dialog error shows an OK popup that
	/// turns the controls back on. On success, the request matching the type is sent. On server
	/// success, a sent dialog appears, and its OK records the level, greys the icon and turns the
	/// back button back on. Cancel turns everything back on.
	/// </summary>
	private void ReqWait(SnsContributionDialog.SnsType type)
	{
		
		// レベル
		string strLevel = string.Format(Localization.instance.Get ("SNS_007"), GameDataManager.TownInfo.level);
		
		// 背面の戻るボタンは出来るように入力
		UICamera.allowInput = true;
		
		// 背面の戻るボタンは無効化
		backButtonCollider.enabled = false;
		
		GameObject dialogGo = Instantiate(contributionPrefab) as GameObject;
		SnsContributionDialog slDialog = dialogGo.GetComponent<SnsContributionDialog>();
		slDialog.Init(type, (dialogError) =>
		              {
			//エラー発生
			if (dialogError)
			{
				PopUpWindowFactory.CreateOkLocalize("SNS_008", () =>
				                                    {
					// 背面の戻るボタンは有効化
					backButtonCollider.enabled = true;
					
					// クリック受付再開
					UICamera.allowInput = true;
				}, false);
				return;
			}
			
			//貢献度処理を通知
			switch(type)
			{
			case SnsContributionDialog.SnsType.Twitter:
			{
				ReqTweetLvBonus req = TalroraNetCommand.REQ_TWEET_LV_BONUS.ToRequest() as ReqTweetLvBonus;
				req.town_lv = GameDataManager.TownInfo.level;
				req.Connect((IsError, res) =>
				            {
					if(IsError == false)
					{
						// The level is recorded only when OK on the sent dialog is pressed, not as
						// soon as the server replies.
						MakePostSendDialog(() =>
						                   {
							// tweet済みにチェック
							GameDataManager.PlayerInfo.last_tweet_lv = GameDataManager.TownInfo.level;
							spriteTwitter.spriteName = "Icon_Twitter_Dis";
							// 背面の戻るボタンは有効化
							backButtonCollider.enabled = true;
						});
					}
					else
					{
						// 背面の戻るボタンは有効化
						backButtonCollider.enabled = true;
					}
				}, 1000);
			}
			break;
				
			case SnsContributionDialog.SnsType.Facebook:
			{
				ReqFeedLvBonus req = TalroraNetCommand.REQ_FEED_LV_BONUS.ToRequest() as ReqFeedLvBonus;
				req.town_lv = GameDataManager.TownInfo.level;
				req.Connect((IsError, res) =>
				            {
					if(IsError == false)
					{
						MakePostSendDialog(() =>
						                   {
							// facebook済みにチェック
							GameDataManager.PlayerInfo.last_feed_lv = GameDataManager.TownInfo.level;
							spriteFacebook.spriteName = "Icon_Facebook_Dis";
							
							// 背面の戻るボタンは有効化
							backButtonCollider.enabled = true;
						});
					}
					else
					{
						// 背面の戻るボタンは有効化
						backButtonCollider.enabled = true;
					}
				}, 1000);
			}
			break;
			}
		},

		() =>
	    {
			// 通知キャンセル
			UICamera.allowInput = true;
			backButtonCollider.enabled = true;
		}, strLevel, string.Empty );
	}

	/// <summary>
	/// The dialog is parented under this object. Its Yes button is wired by UIButtonMessage, which
	/// calls OnClickSendOk by name, so renaming that method breaks the button.
	/// </summary>
	private void MakePostSendDialog(System.Action callback) {
		GameObject dialogGo = Instantiate(snsPostSendPrefab) as GameObject;
		dialogGo.transform.parent = transform;

		UIButtonMessage btnMsg = dialogGo.transform.Find("Wnd_Send/Btn_Yes").GetComponent<UIButtonMessage>();
		btnMsg.target = gameObject;
		btnMsg.functionName = "OnClickSendOk";

		snsPostSendGo = dialogGo;
		snsPostSendFinishedCallback = callback;
	}

	/// <summary>
	/// Runs the stored callback before destroying the dialog.
	/// </summary>
	private void OnClickSendOk() {
		if (snsPostSendFinishedCallback != null) {
			snsPostSendFinishedCallback();
		}
		Destroy(snsPostSendGo);
	}
}
