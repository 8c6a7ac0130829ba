/*
 * Shows the player's friends as a horizontally scrolling list of town cards, and leads from it to
 * a friend's town, a random player's town, the invitation screen, or back to the main game. Start
 * copies the inspector-assigned scroll controller and card prefab into statics. The nested
 * FrindListScrollView uses those statics to build cards from friend rows read out of saved data.
 * Each LateUpdate finds the card nearest x = 0, stores its index in a static and plays a select
 * sound when that card changes. The Twitter, Facebook and Game Center handlers rebuild the list
 * once their request succeeds.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using Talrora.Net;
using Net = Talrora.Net;

public class FriendList : MonoBehaviour {

	/// <summary>
	/// フレンドリスト
	/// </summary>
	public class FrindListScrollView {
		/// <summary>
		/// アイテムクリック通知
		/// </summary>
		public delegate void OnClickItemDelegate(Item item);

		/// <summary>
		/// フレンドタウンアイテム構造体
		/// </summary>
		public class Item : SaveData_FriendList.Item {
			public OnClickItemDelegate Delegate = null;
			/// <summary>
			/// Card created for this item by MakeList; calcCenteredFriendListItem reads its
			/// position.
			/// </summary>
			public GameObject goScrollListItem = null;
		}

		/// <summary>
		/// フレンドリストデータ
		/// </summary>
		public System.Collections.Generic.List<Item> itemList = new System.Collections.Generic.List<Item>();

		public FrindListScrollView() {
		}

		/// <summary>
		/// Copies the listed fields of a saved row into a new Item, together with the click
		/// callback, and appends it. Rows are not deduplicated, so adding one twice gives two
		/// cards.
		/// </summary>
		public void addFriendInfo(SaveData_FriendList.Item friendInfo, OnClickItemDelegate del) {
			Item item = new Item();
			item.playerId = friendInfo.playerId;
			item.playerName = friendInfo.playerName;
			item.townLevel = friendInfo.townLevel;
			item.twitterId = friendInfo.twitterId;
			item.twitterDisplayName = friendInfo.twitterDisplayName;
			item.facebookId = friendInfo.facebookId;
			item.facebookDisplayName = friendInfo.facebookDisplayName;
			item.gameCenterId = friendInfo.gameCenterId;
			item.gameCenterDisplayName = friendInfo.gameCenterDisplayName;
			item.Delegate = del;
			itemList.Add(item);
		}

		/// <summary>
		/// リスト作成
		/// </summary>
		public void MakeList() {
			// Old cards are removed and selection is rebound first, so calling MakeList again
			// rebuilds the cards instead of adding to them.
			_scrollViewController.RemoveAllItem();
			_scrollViewController.selectDelegate = OnClickList;
			
			for (int i = 0, n = itemList.Count; i < n; i++) {
				GameObject go = Instantiate(_listItemPrefab) as GameObject;
				string displayName;
				// Takes the first non-null name in the order Facebook, Twitter, Game Center, then
				// the player name. Only null is checked, so an empty string still wins.
				if (itemList[i].facebookDisplayName != null) {
					displayName = itemList[i].facebookDisplayName;
				} else if (itemList[i].twitterDisplayName != null) {
					displayName = itemList[i].twitterDisplayName;
				} else if (itemList[i].gameCenterDisplayName != null) {
					displayName = itemList[i].gameCenterDisplayName;
				} else {
					displayName = itemList[i].playerName;
				}
				FriendListTown item = go.GetComponent<FriendListTown>();
				// Init only stores the values; FriendListTown applies them to its labels in its
				// own Start.
				item.Init(displayName, itemList[i].townLevel);
				_scrollViewController.AddItem(go);
				itemList[i].goScrollListItem = go;
			}
			_scrollViewController.UpdateList();
		}

		/// <summary>
		/// Clears only the data; the old cards stay until the next MakeList removes them.
		/// </summary>
		public void removeAllFriendInfo() {
			itemList.Clear();
		}

		/// <summary>
		/// リストクリック通知
		/// </summary>
		private void OnClickList(int index) {
			// index is used directly on itemList, so it must lie in 0..Count-1.
			if (itemList[index].Delegate != null) {
				itemList[index].Delegate(itemList[index]);
			}
		}
	}

	/// <summary>
	/// Set by Req when a request fails and reset at the start of each request; read through
	/// isError.
	/// </summary>
	private bool bError = false;

	/// <summary>
	/// スクロールビューコントローラー
	/// </summary>
	public ScrollViewController scrollViewController = null;
	/// <summary>
	/// Static copy of scrollViewController, assigned in Start, because the nested class reaches it
	/// without an instance; MakeList depends on Start having run.
	/// </summary>
	public static ScrollViewController _scrollViewController = null;

	/// <summary>
	/// フレンドタウンプレハブ
	/// </summary>
	public GameObject listItemPrefab = null;
	/// <summary>
	/// Static copy of listItemPrefab, instantiated once per friend in MakeList.
	/// </summary>
	public static GameObject _listItemPrefab = null;

	/// <summary>
	/// フレンドプレイ履歴プレハブ
	/// </summary>
	public GameObject friendHistoryPrefab = null;

	/// <summary>
	/// フレンドリスト
	/// </summary>
	private FrindListScrollView frindListScrollView = null;

	/// <summary>
	/// センターのフレンドリストアイテム
	/// </summary>
	private GameObject centeredFriendListItem = null;

	/// <summary>
	/// フレンドリスト表示中フラグ
	/// </summary>
	private bool bFriendListActive = false;


	/// <summary>
	/// ランダムプレイヤーIDリスト
	/// </summary>
	private Net.roc_player_list rocRandomPlayerIdList = null;

	/// <summary>
	/// 選択したアイテムのインデックス
	/// </summary>
	static int selectedItemIndex = -1;


	// Use this for initialization
	void Start () {
		// The statics must be set before makeFriendListView builds cards through them.
		// makeFriendListView runs before playAnimation because playAnimation chooses its layout
		// and clip from the item count.
		_scrollViewController = this.scrollViewController;
		_listItemPrefab = this.listItemPrefab;

		frindListScrollView = new FrindListScrollView();

		setupUI();
		makeFriendListView();
		playAnimation();
		Fade.SharedInstance.In(0.5f, () => { UICamera.allowInput = true; });
	}
	
	// Update is called once per frame
	void Update () {
	}



	/// <summary>
	/// Runs after all Update calls, so this frame's card positions, after any dragging, are
	/// compared with the last centred card.
	/// </summary>
	void LateUpdate() {
		GameObject tmp = calcCenteredFriendListItem();
		if (centeredFriendListItem != tmp) {
			centeredFriendListItem = tmp;
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_SELECT);
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void setupUI() {
		// Every button below is wired through UIButtonMessage by method name, so each functionName
		// string must match a method on this object, private ones included.
		GameObject go = transform.FindChild("FriendList/FriendList_Town").gameObject;
		// タウン画面に遷移
		go.transform.FindChild("Window/Label").GetComponent<UISysFontLocalize>().key = "FRIENDLIST_024";
		go.transform.FindChild("Button_back").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
		go.transform.FindChild("Button_back").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickBack";
		// ボタンアイコン系
		go.transform.FindChild("Button_Icon/Button_Twitter").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
		go.transform.FindChild("Button_Icon/Button_Twitter").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickTwitter";
		go.transform.FindChild("Button_Icon/Button_Facebook").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
		go.transform.FindChild("Button_Icon/Button_Facebook").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickFacebook";
		go.transform.FindChild("Button_Icon/Button_GameCenter").gameObject.SetActiveRecursively(false);
		// ボタンメッセージ系
		go.transform.FindChild("Button_Message/Button_Random").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
		go.transform.FindChild("Button_Message/Button_Random").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickRandom";
		go.transform.FindChild("Button_Message/Button_Invitation").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
		go.transform.FindChild("Button_Message/Button_Invitation").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickInvitation";
		// フレンドプレイ履歴
		go.transform.FindChild("Button_Icon/Button_History").gameObject.GetComponentInChildren<UIButtonMessage>().target = this.gameObject;
		go.transform.FindChild("Button_Icon/Button_History").gameObject.GetComponentInChildren<UIButtonMessage>().functionName = "OnClickFriendHistory";

	}

	/// <summary>
	/// センターのフレンドリストアイテム取得
	/// </summary>
	private GameObject calcCenteredFriendListItem() {
		// Keeps the card with the smallest absolute world x; the strict comparison lets the
		// earlier item win ties. Example: cards at x = -1.2, 0.3 and 1.5 give index 1. An empty
		// list returns null and leaves selectedItemIndex unchanged.
		GameObject ret = null;
		for (int i = 0, n = frindListScrollView.itemList.Count; i < n; i++) {
			FrindListScrollView.Item item = frindListScrollView.itemList[i];
			if (null == ret || Mathf.Abs(item.goScrollListItem.transform.position.x) < Mathf.Abs(ret.transform.position.x)) {
				ret = item.goScrollListItem;
				selectedItemIndex = i;
			}
		}
		return ret;
	}

	/// <summary>
	/// リスト初期化
	/// </summary>
	private void makeFriendListView() {
		// Reads rows from index 0 until getFriendInfo returns null, and gives each row
		// OnClickFriendTown as its click callback.
		frindListScrollView.removeAllFriendInfo();
		for (int i = 0; ; i++) {
			SaveData_FriendList.Item friendInfo = SaveDataManager.SaveData.friendList.getFriendInfo(i);
			if (null == friendInfo) {
				break;
			}
			frindListScrollView.addFriendInfo(friendInfo, OnClickFriendTown);
		}
		frindListScrollView.MakeList();
		// selectedItemIndex is static, so it keeps its value across scene loads and the list is
		// dragged back to the last centred card. The drag is 420 units left per index, so index 3
		// gives -1260. Index 0 and the initial -1 need no move.
		if (0 < selectedItemIndex) {
			UIDraggablePanel panel = _scrollViewController.GetComponent<UIDraggablePanel>();
			if (null != panel) {
				panel.MoveRelative(new Vector3(-420 * selectedItemIndex, 0.0f, 0.0f));
			}
		}
		// Seeded after the drag so that LateUpdate does not count the starting card as a change
		// and play the sound.
		centeredFriendListItem = calcCenteredFriendListItem();
	}
	/// <summary>
	/// アニメーション、UI等演出開始
	/// </summary>
	private void playAnimation() {
		setupUIView();

		GameObject go = transform.FindChild("FriendList/FriendList_Town").gameObject;
		if (null == go) {
			return;
		}
		if (0 < frindListScrollView.itemList.Count) {
			go.animation.Play("Friend_Have");
		} else {
			go.animation.Play("Friend_NotHere");
		}
	}

	private bool isAnimationPlaying(string animationName) {
		GameObject go = transform.FindChild("FriendList/FriendList_Town").gameObject;
		if (null == go) {
			return false;
		}
		return go.animation.IsPlaying(animationName);
	}


	/// <summary>
	/// レイアウト設定
	/// </summary>
	private void setupUIView() {
		GameObject go = transform.FindChild("FriendList/FriendList_Town").gameObject;
		if (null == go) {
			return;
		}
		// With at least one friend the Brackets object is shown and Window is hidden. Otherwise
		// Window is shown, with the label setupUI set.
		if (0 < frindListScrollView.itemList.Count) {
			go.transform.FindChild("Window").gameObject.SetActiveRecursively(false);
			go.transform.FindChild("Brackets").gameObject.SetActiveRecursively(true);
		} else {
			go.transform.FindChild("Brackets").gameObject.SetActiveRecursively(false);
			go.transform.FindChild("Window").gameObject.SetActiveRecursively(true);
		}
	}

	/// <summary>
	/// フレンドリスト場の表示非表示設定
	/// </summary>
	/// <param name="bActive">true:表示する, false:非表示</param>
	private void setFriendListActive(bool bActive) {
		bFriendListActive = bActive;
		scrollViewController.gameObject.SetActiveRecursively(bActive);
	}


	/// <summary>
	/// 通信エラーが発生したかどうか
	/// </summary>
	public bool isError() {
		return bError;
	}



	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnClickBack() {
		// The saved lastWorld is put into Map.world before the fade, so it is set when the main
		// scene loads.
		Map.world = SaveDataManager.SaveData.lastWorld;
		Fade.SharedInstance.Out(0.5f, () => {
			// ゲームのトップ画面へ
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_GameMain");
		});
	}

	/// <summary>
	/// TwitterVIEWでフレンド検索ボタンクリック
	/// </summary>
	public void OnClickTwitter() {
		// The loading indicator is removed whether or not the request failed. On failure the list
		// is not rebuilt and no popup appears.
		Talrora.SystematicLoading.Create();
		TALRORATwitter.Create(TALRORATwitter.RequestType.Update, (TALRORATwitter twitter) => {
			Talrora.SystematicLoading.Destroy();
			if (twitter.isError()) {
				return;
			}
			// フレンドリストの見た目を更新
			selectedItemIndex = 0;
			makeFriendListView();
			setupUIView();

			Talrora.PopUpWindowFactory.CreateOk(string.Format(Localization.instance.Get("FRIENDLIST_011")), () => { UICamera.allowInput = true; }, false);
		});
	}

	/// <summary>
	/// FacebookVIEWでフレンド検索ボタンクリック
	/// </summary>
	public void OnClickFacebook() {
		Talrora.SystematicLoading.Create();
		// Same flow as OnClickTwitter, using the Facebook request.
		TALRORAFacebook.Create(TALRORAFacebook.RequestType.Update, (TALRORAFacebook facebook) => {
			Talrora.SystematicLoading.Destroy();
			if (facebook.isError()) {
				return;
			}
			// フレンドリストの見た目を更新
			selectedItemIndex = 0;
			makeFriendListView();
			setupUIView();

			Talrora.PopUpWindowFactory.CreateOk(string.Format(Localization.instance.Get("FRIENDLIST_011")), () => { UICamera.allowInput = true; }, false);
		});
	}

	/// <summary>
	/// GameCenterVIEWでフレンド検索ボタンクリック
	/// </summary>
	public void OnClickGameCenter() {
		Talrora.SystematicLoading.Create();
		// Same flow as OnClickTwitter, using the Game Center request.
		TALRORAGameCenter.Create(TALRORAGameCenter.RequestType.Update, (TALRORAGameCenter gameCenter) => {
			Talrora.SystematicLoading.Destroy();
			if (gameCenter.isError()) {
				return;
			}
			// フレンドリストの見た目を更新
			selectedItemIndex = 0;
			makeFriendListView();
			setupUIView();

			Talrora.PopUpWindowFactory.CreateOk(string.Format(Localization.instance.Get("FRIENDLIST_011")), () => { UICamera.allowInput = true; }, false);
		});
	}

	/// <summary>
	/// ランダムエントリーボタンクリック
	/// </summary>
	public void OnClickRandom() {
		// ランダムプレイヤーIDを取得、遷移
		MCCoroutineObject.ExecCoroutine(Req_GetRandomPlayerId(1, goToRandomPlayerTown));
	}

	/// <summary>
	/// ランダムのプレイヤーIDを取得する
	/// </summary>
	/// <param name="randomPlayerIdCount">取得する個数</param>
	private IEnumerator Req_GetRandomPlayerId(int randomPlayerIdCount, System.Action didConnectionCompletedDelegate = null) {
		// Cleared first, so a failed request leaves it null and goToRandomPlayerTown cannot pick
		// from an earlier result.
		rocRandomPlayerIdList = null;

		Net.ReqGetRandomPlayerId req = Net.TalroraNetCommand.REQ_GET_RANDOM_PLAYER_ID.ToRequest() as Net.ReqGetRandomPlayerId;
		req.count = randomPlayerIdCount;

		// On success the IDs are read from the shared network cache, not from req.
		yield return StartCoroutine(Req(req));
		if (!bError) {
			rocRandomPlayerIdList = Net.Cache.TalroraNetCache.SharedInstance.Get(Net.ServerClassCode.roc_player_list) as Net.roc_player_list;
		}

		// Called on error as well as success; goToRandomPlayerTown checks isError itself.
		if (null != didConnectionCompletedDelegate) {
			didConnectionCompletedDelegate();
		}
	}

	/// <summary>
	/// ランダムなフレンドの街に遷移
	/// </summary>
	private void goToRandomPlayerTown() {
		// Failure, a missing list and an empty list all show the FRIENDLIST_022 popup, whose OK
		// re-enables input.
		if (isError()) {
			Talrora.PopUpWindowFactory.CreateOkLocalize("FRIENDLIST_022", () => { UICamera.allowInput = true; }, false);
			return;
		}
		if (null == rocRandomPlayerIdList) {
			Talrora.PopUpWindowFactory.CreateOkLocalize("FRIENDLIST_022", () => { UICamera.allowInput = true; }, false);
			return;
		}
		int playerCount = rocRandomPlayerIdList.roc_player_simple_info.Length;
		if (0 >= playerCount) {
			Talrora.PopUpWindowFactory.CreateOkLocalize("FRIENDLIST_022", () => { UICamera.allowInput = true; }, false);
			return;
		}

		// リストの中からランダムに一人選択し、街に入る
		int selIndex = Random.Range(0, playerCount);
		// Random.Range with ints excludes the upper bound, so selIndex lies in 0..playerCount-1.
		// With the single ID that OnClickRandom requests, it is always 0.
		uint playerId = rocRandomPlayerIdList.roc_player_simple_info[selIndex].player_id;

		// Input stays off through the fade. The ID reaches the loading scene under
		// target_player_id, the same key OnClickFriendTown uses.
		UICamera.allowInput = false;
		Fade.SharedInstance.Out(0.5f, () => {
			Hashtable hashtable = new Hashtable();
			hashtable["target_player_id"] = playerId;
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_LoadingFriendGameData", hashtable);
		});
	}

	private IEnumerator Req(Net.ReqApiBase req) {
		// Reset so that an earlier failure does not carry over. Callers read bError only after
		// this coroutine ends, because completion is found by polling IsConnecting once per frame.
		bError = false;
		req.Connect(null, 1000);
		while (req.IsConnecting) {
			yield return null;
		}
		if (req.IsError) {
			bError = true;
			yield break;
		}
	}


	
	/// <summary>
	/// 招待状ボタンクリック
	/// </summary>
	public void OnClickInvitation() {
		// Input stays off until the error path restores it or the scene changes. Only success is
		// checked; the response content is not read here.
		UICamera.allowInput = false;

		Talrora.SystematicLoading.Create();

		Net.ReqGetInviteInfo req = Net.TalroraNetCommand.REQ_GET_INVITE_INFO.ToRequest() as Net.ReqGetInviteInfo;
		req.Connect((bool IsError, Net.TalroraNetResponse res) => {
				Talrora.SystematicLoading.Destroy();
				if (IsError) {
					UICamera.allowInput = true;
					return;
				}
				Fade.SharedInstance.Out(0.5f, () => {
					TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_FriendInvitation");
				});
			}, 1000);
	}

	/// <summary>
	/// スクロールリストのパネルクリック通知
	/// </summary>
	public void OnClickFriendTown(FrindListScrollView.Item item) {
		// Disabling input blocks further clicks during the fade. The lambda captures item and
		// reads its playerId when the fade ends.
		UICamera.allowInput = false;

		Fade.SharedInstance.Out(0.5f, () => {
			Hashtable hashtable = new Hashtable();
			hashtable["target_player_id"] = item.playerId;
			TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_LoadingFriendGameData", hashtable);
		});
	}

	/// <summary>
	/// フレンドプレイ履歴をクリック
	/// </summary>
	private void OnClickFriendHistory() {
		// Adds the history view as a child of this object at its local origin, offset -50 on z.
		GameObject friendHistory = Instantiate(friendHistoryPrefab) as GameObject;
		friendHistory.transform.parent = transform;
		friendHistory.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
	}
}
