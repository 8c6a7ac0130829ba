/*
 * Sets up the visit to another player's town. Start deactivates the whole hierarchy, and Init
 * fills the name, the level and the experience bar from cached server data, wires the back button,
 * then reactivates everything and fades in. The buttons lead back to the friend list, open a
 * present-sending window, or ask the server for a random player and load that player's town. A
 * level-up delegate, added in Awake and removed in OnDestroy, blocks input, reports the level-up
 * to the server and pushes the level-up scene.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using Talrora.Net;
 
public class FriendTown : MonoBehaviour {

    public static uint playerID = 10005;
    public GameObject	friendPresentPrefab;
	public SimpleWorldSelect	simpleWorldSelect;

	/// <summary>
	/// Cached friend data, loaded in Init. OnClickPresent and UpdatePresentButton read its
	/// is_send_present flag, so Init must have run before either of them.
	/// </summary>
	private	Talrora.Net.roc_friend_player_info	playerInfo;

    private void Awake()
    {				
		// レベルアップデリゲートを受ける.
		GameDataManager.LevelupDelegate += OnLevelUp;
    }

    private void OnDestroy()
    {
		// レベルアップデリゲートを解除.
		GameDataManager.LevelupDelegate -= OnLevelUp;		
    }
	
    // -------------------
    // 開始
    // -------------------
	void Start()
	{
		// 「町」全体を非アクティブにしておく.
		gameObject.SetActiveRecursively( false );
	    
		// 初期化処理
	    Init();
	}
	
    // -------------------
    // 初期化
    // -------------------
	private void Init()
	{
		// ターゲットプレイヤーの情報を取得.
		playerInfo	= (roc_friend_player_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_friend_player_info);
		// プレイヤー名
		UISysFontLabel inf = transform.Find("Friend_info/Label/Label_name").GetComponent<UISysFontLabel>();
		inf.Text = playerInfo.player_name;
		inf.FontName = "";
		
		// 町のレベル
		inf = transform.Find("Friend_info/Label/Label_lv").GetComponent<UISysFontLabel>();
		inf.Text = playerInfo.town_level.ToString();

		// 経験値バーを調整する.
		roc_town_info info	= (roc_town_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get( ServerClassCode.roc_town_info);
		// Both values are offsets from base_exp, giving progress within the current level. For
		// base 100, next 300 and experience 250, exp is 150 and next is 200, so per is 0.75 and
		// the bar is three quarters full.
		float next	= (float)(info.next_exp	-	info.base_exp);
		float exp	= (float)(info.experience	-	info.base_exp);
		// A zero span between next and base, as at the level cap, is shown as a full bar.
		float per	= ( next > 0.0f ) ? Mathf.Clamp( exp/next, 0.00f, 0.99f ) : 0.99f;// バー上実質100%がないので0.99にしている

		inf = transform.Find("Friend_info/Label/Label_expper").GetComponent<UISysFontLabel>();
		// The value is truncated, not rounded: a per of 0.756 shows as 75%.
		inf.Text = ((int)(100*per)).ToString()+"%";
		
		UISlider	barSlider	= transform.Find( "Friend_info/board/exp_bar" ).GetComponent<UISlider>();
        barSlider.sliderValue	= per;
        
        // 戻るボタンの押下処理
        UIButtonMessage	backButton	= transform.Find( "Button_Back" ).GetComponent<UIButtonMessage>();
        backButton.target			= gameObject;
        backButton.functionName		= "OnBackButton";
		
		// The town is reactivated only after the labels, the slider and the back button are set
		// up, so it is never shown with unfilled values.
		gameObject.SetActiveRecursively( true );
        
        // フェードイン
        Fade.SharedInstance.In( 0.6f );
		
        // カメラ操作とユーザー操作を有効にする.
        CameraController.bFlag = true;
        // Camera control and UI input are both opened here, once the town is built.
        UICamera.allowInput = true;

		UpdatePresentButton();

		// 世界選択の更新.
		simpleWorldSelect.Enable();
    }
	
    // -------------------
    // 戻るボタン押下
    // -------------------
    private void OnBackButton()
    {
		// フェードをやる.
		Fade.SharedInstance.Out(0.2f, delegate() {
			// 次のシーンへ.
	        TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_FriendList");

			// 今から新しく作る.
			CharaDataCacheManager.Clear();

			// These clear-up calls run inside the same fade-out callback as the scene change, so
			// they happen only after the fade has finished.
			FriendWatering.ResetWateringGrid();
		});
    }

    // -------------------
    // プレゼント押下.
    // -------------------
    private void OnClickPresent()
    {
		// プレゼント使っているか.
        if(playerInfo.is_send_present != 0)
        {
			// A nonzero flag means a present has already been sent to this player. The player gets
			// a message instead of the window.
			PopUpWindowFactory.CreateOkLocalize("FRIENDTOWN_009", null);
            return;
        }

        // Camera control is turned off while the present window is open. The window is given this
        // town as a reference.
        CameraController.bFlag = false;
        GameObject goGameObject= Instantiate( friendPresentPrefab ) as GameObject;
        goGameObject.transform.parent	= this.transform;
            
        goGameObject.GetComponent<FriendSendPresent>().FriendTown = this;
    }

    // プレゼントボタンの状態を更新する.
    public void UpdatePresentButton()
	{
		// プレゼント使っているかどうか.
		if(playerInfo.is_send_present != 0)
		{
	        // コックピットのプレゼントボタンを更新する.
			UISprite presentSprite = transform.Find( "button_Present/Background" ).GetComponent<UISprite>();
	        // This only switches to the greyed sprite; nothing here switches it back.
	        presentSprite.spriteName = "cockp008b";	// グレーアウトさせる場合はこっち.
		}
    }

    // -------------------
    // 見知らぬ友達と遊ぶボタンを押下した
    // -------------------
    private void OnClickRandomFriend()
	{
		// Input stays blocked until the scene changes or, on failure, until the error popup is
		// closed.
		UICamera.allowInput	= false;

        StartCoroutine( ReqRandomFriend() );
	}
	
    /// <summary>
    /// 見知らぬ友達と遊ぶボタンを押下した
    /// </summary>
    private IEnumerator ReqRandomFriend()
    {
        // 通信中
        SystematicLoading.Create();

        Talrora.Net.ReqGetRandomPlayerId req = (Talrora.Net.ReqGetRandomPlayerId)Talrora.Net.TalroraNetCommandExtension.ToRequest(TalroraNetCommand.REQ_GET_RANDOM_PLAYER_ID);
        req.count = 1;
        req.Connect();

        // Waits one frame at a time until the request finishes.
        while (req.IsConnecting)
        {
            yield return null;
        }

        if (req.IsError)
        {
            // 通信中終了
            SystematicLoading.Destroy();
			// 友達が見つからない.
			PopUpWindowFactory.CreateOkLocalize("FRIENDLIST_022", delegate ()
			{
				UICamera.allowInput	= true;
			});
            yield break;
        }

        Talrora.Net.roc_player_list randomPlayerIdList = Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_player_list) as Talrora.Net.roc_player_list;

        // An empty player list is handled the same way as a failed request: same popup, and input
        // comes back when it is closed.
        if (randomPlayerIdList == null || randomPlayerIdList.roc_player_simple_info.Length <= 0)
        {
            // 通信中終了
            SystematicLoading.Destroy();
			// 友達が見つからない.
			PopUpWindowFactory.CreateOkLocalize("FRIENDLIST_022", delegate ()
			{
				UICamera.allowInput	= true;
			});
            yield break;
        }

        // The integer form of Random.Range excludes the upper bound, so index is always a valid
        // element. With one entry it is 0.
        int index = Random.Range(0, randomPlayerIdList.roc_player_simple_info.Length);
        uint target_player_id = randomPlayerIdList.roc_player_simple_info[index].player_id;

        // フェードアウトしながらレベル読み込み開始
        Fade.SharedInstance.Out(0.5f, delegate () {
            // 通信中終了
            SystematicLoading.Destroy();

            System.Collections.Hashtable options = new System.Collections.Hashtable();

            options["target_player_id"] = target_player_id;
            // The chosen ID goes to the loading scene through the options table under the key
            // target_player_id.
            TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_LoadingFriendGameData", options);
        });
    }

    private void OnLevelUp()
    {
		// レベルアップのためイベント発生を防止する.
		UICamera.allowInput	= false;

        // プレイヤーのレベルアップ.
        StartCoroutine( LvupWait() );
    }

    private IEnumerator LvupWait()
	{
		// The coroutine waits one second before sending the request and one second after it. The
		// level-up scene is pushed without checking the request's result.
		yield return new WaitForSeconds( 1.0f );
		
        // サーバー時間でレベルアップを通知する.
		Talrora.Net.ReqLvupTown	req	= Talrora.Net.TalroraNetCommandExtension.ToRequest( TalroraNetCommand.REQ_LVUP_TOWN ) as Talrora.Net.ReqLvupTown;
        req.time	= (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
		req.Connect();
		
		// ちょっと待つ.
		yield return new WaitForSeconds( 1.0f );

		// レベルアップ演出を実行する.
        TalroraApp.SharedInstance.SceneManager.PushScene( "Scene_Levelup");
	}
}
