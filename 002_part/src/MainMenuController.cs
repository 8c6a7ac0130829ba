/*
 * Acts as the coordinator of the main town screen. A static instance lets other code open windows;
 * each window hides the cockpit and is instantiated as a child of this object. Start goes straight
 * to placement mode, starts the tutorial, or calls GoMainMenu. GoMainMenu opens at most one
 * pending item per call, checked in the order friend history, login bonus, completed buildings,
 * then a market tab requested through scene options, and returning early from each. Only when none
 * applies does it restore the cockpit, the world and the camera. ReturnMainMenu runs GoMainMenu
 * again.
 */
using UnityEngine;
using System.Collections;
using Talrora;

public class MainMenuController : MonoBehaviour {

	public	GameObject			worldRootGo;
	public	GameObject			cockpitGo;
    public GameObject marketPrefab;
	public	GameObject			putPrefab;
	public	GameObject			flowerListPrefab;
	public	GameObject			SubWindowBuildingPrefab;
    public GameObject SubWindowStorePrefab;
    public GameObject SubWindowHousePrefab;
	public	GameObject			SubWindowSowingPrefab;
	public	GameObject			SubWindowGrowFlowerPrefab;
    public GameObject SubWindowCharacterPrefab;
    public GameObject		tutorialPrefab;
    public GameObject		LoginBonusPrefab;
    public GameObject		BuildingScenePrefab;
	public	GameObject			PresentReceivePrefab;
	public	GameObject		storageBoxPrefab;
	public	GameObject		storageBoxMultiSelectPrefab;
	public	GameObject		warehouseStockPrefab;
	public	GameObject		screenShotPrefab;
	public	GameObject		friendHistoryPrefab;

	/// <summary>
	/// Created once and kept. Later GoMarket calls reactivate this object instead of instantiating
	/// another market.
	/// </summary>
	private GameObject marketGo = null;
	/// <summary>
	/// Set only by the level-up delegate. GoMainMenu checks it before calling
	/// GameMainManager.ColliderOff.
	/// </summary>
	private bool bLvupWait = false;
	/// <summary>
	/// Set in OnLevelWasLoaded from the scene options. GoMainMenu clears the flag when it opens the
	/// market on that tab, so each request is handled once.
	/// </summary>
	private bool bGoMarketTicket = false;
	private bool bGoMarketCoin   = false;

	// インスタンスを取得する場合.
	public static MainMenuController instance { get; private set; }
	
    // -------------------
    // 生成
    // -------------------
    void Awake() {
		// ReturnMainMenu checks instance for null, but the other static Go methods use it
		// directly, so they need a live controller.
		instance	= this;
    }
	
    // -------------------
    // 開始
    // -------------------
    void Start() {
        UICamera.allowInput = true;

		// レベルアップデリゲートを受ける.
		GameDataManager.LevelupDelegate	+= OnLevelUp;

		// 設置モードへ直接行く場合.
		if (goPutMenu) {
			// The one-shot static flag is cleared first, so only this Start acts on it.
			goPutMenu = false;

	        Fade.SharedInstance.In(0.6f);
	        GoPutMenu( null );
		}
		else if (GameDataManager.LoginPlayer != null && GameDataManager.LoginPlayer.tutorial_count < 7)
        {
            // When tutorial_count is below 7 the tutorial prefab opens and GoMainMenu is not
            // called from Start.
            GameObject goGameObject = Instantiate(tutorialPrefab) as GameObject;
            goGameObject.transform.parent = base.gameObject.transform;
            goGameObject.transform.localPosition = new Vector3(0f, 0f, 500.0f);

			// 初回ログイン日が取れてしまうので、すぐに書き換えてしまう.
			Talrora.Net.roc_loginbonus_list	list	= Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get( Talrora.Net.ServerClassCode.roc_loginbonus_list )as Talrora.Net.roc_loginbonus_list;
			// With roc_loginbonus_info null, the later infos check in GoMainMenu skips the login
			// bonus window.
			list.roc_loginbonus_info = null;
        }
        else
        {
            GoMainMenu();
        }

    }
	
    // -------------------
    // 終了
    // -------------------
    void OnDestroy() {
        instance = null;

		// レベルアップデリゲートを解除.
		GameDataManager.LevelupDelegate	-= OnLevelUp;
    }

	// -------------------
	// マーケットへ
	// -------------------
	public void OnClickMarket() {
		// During the tutorial UnlockButton decides per button; a false result ignores the click.
		if(TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Market) == false)
		{
			return;
		}

		GoMarket();
	}

	// -------------------
	// プレゼント受け取りへ
	// -------------------
	public void OnClickPresent()
	{
		// プレゼントを開く.
		if(TutorialCompletion.PlayFlag() == true)
		{
			return;
		}
		GoPresentReceive();
	}

	public static void GoPresentReceive()
	{
		// Static entry point for code without a reference to the controller. It requires instance
		// to be set.
		instance._GoPresentReceive();
	}

	public void _GoPresentReceive()
	{
		CameraController.bFlag = false;
		cockpitGo.SetActiveRecursively( false );
		// The gift window is held locally, so marketGo keeps referring to the market only.
		GameObject presentGo = Instantiate(PresentReceivePrefab) as GameObject;
		presentGo.transform.parent = base.gameObject.transform;
		presentGo.transform.localPosition = new Vector3(0f, 0f, 900.0f);
	}
    // -------------------
    // クエストボタンを押した.
    // -------------------
    private void OnClickQuest() {
		// チュートリアル中は押せない.
		if(TutorialCompletion.PlayFlag() == true) {
			return;
		}

		int mainQuestId = GameDataManager.QuestList.GetMainQuestId();
		// The main-quest production plays only once per quest. The ID is marked as shown before
		// the fade, and Scene_MainQuest is told to continue to Scene_Quest. An ID of 26 becomes
		// the Path 0000001A.
		if (mainQuestId > 0 && !SaveDataManager.SaveData.questList.IsShowProduction(mainQuestId))
		{
			SaveDataManager.SaveData.questList.SetShowProduction(mainQuestId);
			UICamera.allowInput = false;
			Fade.SharedInstance.Out(0.5f, delegate ()
			{
				Hashtable options = new Hashtable();
				options["Path"] = mainQuestId.ToString("X8");
				options["NextScene"] = "Scene_Quest";
				TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_MainQuest", options);
			});			
			return;
		}

		// Input stays blocked until the faded-out scene change replaces this screen.
		UICamera.allowInput = false;
		Fade.SharedInstance.Out(0.5f, delegate () {
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Quest");
		});
	}

    // -------------------
    // 仲間リストボタンを押した.
    // -------------------
    private void OnClickFriendList() {
		// チュートリアル中は押せない.
		if(TutorialCompletion.PlayFlag() == true) {
			return;
		}

		UICamera.allowInput = false;
		Fade.SharedInstance.Out(0.5f, delegate () {
        	TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_FriendList");
		});
	}

    // -------------------
    // ガチャボタンを押した.
    // -------------------
    private void OnClickGacha() {
		// チュートリアル中は押せない.
		if(TutorialCompletion.PlayFlag() == true) {
			return;
		}

		UICamera.allowInput = false;
        Fade.SharedInstance.Out(0.5f, delegate () {
	        // This button pushes its scene, while the quest and friend list buttons replace the
	        // scene with GoToScene.
	        TalroraApp.SharedInstance.SceneManager.PushScene("Scene_Gacha");
		});
	}

    // -------------------
    // メイン画面に移行
    // -------------------
    public void GoMainMenu()
    {
		// Unused assets are unloaded on every return to the main menu, including each pass through
		// the pending-item checks.
		Resources.UnloadUnusedAssets();

        Fade.SharedInstance.In( 0.6f );
        
		// チュートリアル中は行かない場合がある.
		if(TutorialCompletion.PlayFlag() == false)
		{
			// お知らせの検索
			if(SaveDataManager.SaveData.lastGetFriendHistoryTime < GameDataManager.FriendTapPlayerList.GetLastSendTime())
			{
				// A friend-history entry newer than the last time saved in the save data is
				// handled before every other pending item.
				CameraController.bFlag = false;
				cockpitGo.SetActiveRecursively( false );

		        GameObject goGameObject			= Instantiate( friendHistoryPrefab ) as GameObject;
        		goGameObject.transform.parent	= this.transform;
				return;
			}

			// データを取得して、ヒットしたものだけを処理して、通知する.
			Talrora.Net.roc_loginbonus_list	list	= Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get( Talrora.Net.ServerClassCode.roc_loginbonus_list )as Talrora.Net.roc_loginbonus_list;

			// Only the first entry is read. After the window opens the info is set to null, so the
			// next GoMainMenu moves on to the building check.
			Talrora.Net.loginbonus_info[]	infos	= list.roc_loginbonus_info;
			if( (infos != null) && (infos.Length > 0) )
			{
				// ひとつだけだよね.
				LoginBonus.loginCount = (int)infos[0].login_count;
				LoginBonus.getTicket  = (int)infos[0].get_ticket ;
				LoginBonus.getMoney   = (int)infos[0].get_money  ;

				// ログインボーナス.
				GameObject goGameObject= Instantiate(instance.LoginBonusPrefab) as GameObject;
				goGameObject.transform.parent = instance.gameObject.transform;
				cockpitGo.SetActiveRecursively( false );

				// 表示した.
				list.roc_loginbonus_info	= null;
				CameraController.bFlag = false;
				return;
			}
			else
			{
				// 訪問者が表示できればこれをオンに
				BuildingScene.objList	= Map.GetMapObjectFromState( MapObjectPutList.State.BuildCompletion );
				// The static objList passes the completed buildings to the window that is opened
				// next.
				if (BuildingScene.objList.Length > 0)
				{
					GameObject goGameObject = Instantiate(instance.BuildingScenePrefab) as GameObject;
					goGameObject.transform.parent = instance.gameObject.transform;
					cockpitGo.SetActiveRecursively( false );
					CameraController.bFlag = false;
					return;
				}
				else
				{
					// The ticket flag is checked before the coin flag. Each flag is cleared before
					// the market opens, so the tab is selected only once.
					if (bGoMarketTicket)
					{
						bGoMarketTicket = false;
						GoMarket();
						// Runs after GoMarket has created or reactivated the market.
						Market.SelectTabTicket();
						return;
					}
					else if (bGoMarketCoin)
					{
						bGoMarketCoin = false;
						GoMarket();
						Market.SelectTabCoin();
						return;
					}
				}
			}
		}

		// チュートリアル完了情報の更新.
		TutorialCompletion.topScene	= TutorialCompletion.SceneID.Main;

		// カメラ操作.
		CameraController.bFlag = true;

		// コックピットが非アクティブならアクティブにする.
		if((cockpitGo != null) &&
           (cockpitGo.active == false)) 
		{
			// The cockpit is reactivated only when it is inactive.
			cockpitGo.SetActiveRecursively( true );
		}
		// Resetting the timer makes the cockpit refresh its quest buttons on its next Update.
		Cockpit.UpdateTimerReset();
		
		// 世界を大きく映す.
		if(worldRootGo.active == false)
		{
			worldRootGo.SetActiveRecursively( true );
		}

		// レベルアップを抜けた直後に来たら解除しよう.
		if(bLvupWait == true)
		{
			// bLvupWait is set only by OnLevelUp and is not reset in this class, so after a
			// level-up this call runs on every later GoMainMenu.
			GameMainManager.ColliderOff();
		}
    }

	// マーケットへ
	public void GoMarket() {
		CameraController.bFlag = false;
		
		// マーケットの生成
		if(marketGo == null) {
			// The market sits at the same depth of 900 as the present window.
			marketGo = Instantiate(marketPrefab) as GameObject;
			marketGo.transform.parent = base.gameObject.transform;
			marketGo.transform.localPosition = new Vector3(0f, 0f, 900.0f);
		} else {
			marketGo.SetActiveRecursively( true );
		}
		cockpitGo.SetActiveRecursively( false );
	}
	
	// 設置モードへ
	public void GoPutMenu(MapObject obj) {
		// Unlike the windows that turn it off, placement mode keeps camera control enabled.
		CameraController.bFlag = true;
		cockpitGo.SetActiveRecursively( false );
		GameObject goGameObject = Instantiate(putPrefab) as GameObject;
		goGameObject.transform.parent = base.gameObject.transform;
	}
	
	public void GoPhotoMode()
	{
		if(worldRootGo.active == false)
		{
			worldRootGo.SetActiveRecursively( true );
		}
		// The world is made visible first so that photo mode has something to capture.
		GameObject goGameObject = Instantiate(screenShotPrefab) as GameObject;
		goGameObject.transform.parent = transform;
        CameraController.bFlag = true;
	}
	
    // -------------------
    // ストレージボックスボタン押下.
    // -------------------
    public void OnClickStorageBox()
	{
		if(TutorialCompletion.PlayFlag() == true)
		{
			return;
		}
		
		// ゲームレベルデリゲートのためstaticで実装する.
		GoStorageBox();
	}
	
	public static void GoStorageBox()
	{
		// Static so that callers without a reference can open the storage box. It requires
		// instance to be set.
		instance.cockpitGo.SetActiveRecursively( false );
		GameObject goGameObject = Instantiate(instance.storageBoxPrefab) as GameObject;
		goGameObject.transform.parent = instance.gameObject.transform;
	}
	
	// ストレージBOXの複数モードへ
	public void GoStorageBoxMultiSelect()
	{
		// As in placement mode, camera control stays on for multi-select.
		CameraController.bFlag = true;
		cockpitGo.SetActiveRecursively( false );
		GameObject goGameObject = Instantiate(storageBoxMultiSelectPrefab) as GameObject;
		goGameObject.transform.parent = base.gameObject.transform;
	}
	
	// メインメニューに戻る.
	// 各処理は使ったらちゃんとオブジェクトは削除しよう。
	public static void ReturnMainMenu()
	{
		if(instance != null)
		{
			instance.GoMainMenu();
		}
	}
	
    public static void GoSubWindowBuilding(MapObject obj)
    {
		instance.cockpitGo.SetActiveRecursively( false );
        // Init is given the map object before the window prefab is instantiated. The other
        // SubWindow methods below follow the same order.
        SubWindowBuilding.Init(obj);
        GameObject goGameObject = Instantiate(instance.SubWindowBuildingPrefab) as GameObject;
        goGameObject.transform.parent = instance.gameObject.transform;
    }
    
    public static void GoSubWindowStore(MapObject obj) {
		instance.cockpitGo.SetActiveRecursively( false );
        SubWindowStore.Init(obj);
        GameObject goGameObject = Instantiate(instance.SubWindowStorePrefab) as GameObject;
        goGameObject.transform.parent = instance.gameObject.transform;
    }

    public static void GoSubWindowHouse(MapObject obj) {

		instance.cockpitGo.SetActiveRecursively( false );
        SubWindowHouse.Init(obj);
        GameObject goGameObject = Instantiate(instance.SubWindowHousePrefab) as GameObject;
        goGameObject.transform.parent = instance.gameObject.transform;
    }
    
    public static void GoSubWindowSowing(MapObject obj) {

		instance.cockpitGo.SetActiveRecursively( false );
        SubWindowSowing.Init(obj);
        GameObject goGameObject = Instantiate(instance.SubWindowSowingPrefab) as GameObject;
        goGameObject.transform.parent = instance.gameObject.transform;
    }
    
    public static void GoSubWindowGrowFlower(MapObject obj) {

		instance.cockpitGo.SetActiveRecursively( false );
        SubWindowGrowFlower.Init(obj);
        GameObject goGameObject = Instantiate(instance.SubWindowGrowFlowerPrefab) as GameObject;
        goGameObject.transform.parent = instance.gameObject.transform;
    }

    public static void GoSubWindowCharacter(CharacterObject obj) {
		instance.cockpitGo.SetActiveRecursively( false );
        SubWindowCharacter.Init(obj);
        GameObject goGameObject = Instantiate(instance.SubWindowCharacterPrefab) as GameObject;
        goGameObject.transform.parent = instance.gameObject.transform;
    }

	private void OnLevelUp() {
		// レベルアップ待ちを開始する.
		bLvupWait = true;
	}
	
	/// <summary>
	/// Reads the options left by the previous scene. Both flags are reset first so that old
	/// requests do not carry over, and the ticket key wins if both keys are present.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		bGoMarketTicket = false;
		bGoMarketCoin   = false;
		if(TalroraApp.SharedInstance.SceneManager.sceneOptions != null) 
		{
			if (TalroraApp.SharedInstance.SceneManager.sceneOptions.ContainsKey("GoMarketTicket"))
			{
				bGoMarketTicket = true;
			}
			else if (TalroraApp.SharedInstance.SceneManager.sceneOptions.ContainsKey("GoMarketCoin"))
			{
				bGoMarketCoin = true;
			}
		}
	}

	/// <summary>
	/// Static, so it can be set before this scene loads. Start reads it and clears it.
	/// </summary>
	public static bool goPutMenu;
}
