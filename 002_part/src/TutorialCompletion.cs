/*
 * Drives a step-by-step tutorial as a chain of coroutines, choosing a sequence from the static
 * tutorialCount and stopping once the player's stored tutorial_count reaches 7. The static
 * topScene and actionFlag are never assigned in this class, and it polls them once per frame to
 * move a local step counter through each sequence's state machine. Other input code can ask
 * UnlockButton and UnlockItem whether something may be used, and the answer depends on
 * unlockButtonID and unlockItemID, which the sequences set. Messages appear in one shared window,
 * arrows point at targets, and most sequences advance through ExitSeq, whose NextSeq raises the
 * count and reports it to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talrora;
using Talrora.Net;

public class TutorialCompletion : MonoBehaviour
{
	/// <summary>
	/// Map object ID that Seq003 through Seq006 look up with Map.GetMapObjectFromID; Seq003 also
	/// makes it the unlocked item.
	/// </summary>
	private const int shopID = 0x120000;
	
	public GameObject arrowPrefab;
	private GameObject arrowObject;
	/// <summary>
	/// Filled by the CmdArrowOpenEX methods and destroyed by CmdArrowCloseEX; each EX open replaces
	/// the list, so only arrows from the latest open are tracked.
	/// </summary>
	private static List<GameObject> arrowObjectList;
	public GameObject messagePrefab;
	private GameObject messageObject;

	public enum SceneID {
		Main,		// メインメニュー
		Market,		// 露店
		MainQuest,	// イベント
		Dialog,		// 会話
		SubWindowSowing,	// 植える
		SubWindowBuilding,	// 建築
		SubWindowShopSale,	// 屋台販売
	}
	/// <summary>
	/// Not assigned in this class; the Seq methods and CmdWaitScene poll it every frame to decide
	/// when to advance.
	/// </summary>
	public static SceneID topScene;
	public static int unlockItemID;

	public enum ButtonID {
		None,
		Lock,
		Market,		// 屋台
		MapObject,	// 共通のマップオブジェクト
		Harvest,	// 収穫

		MapWaitFlower,		// 蕾
		MapGrowFlower,		// 成長
		MapBlowFlower,		// 開花
		MapBuilding,		// 建物
		MapShopSale,		// 屋台販売許可
		MapShopSales,		// 屋台販売
	}
	/// <summary>
	/// While the tutorial runs, UnlockButton allows only this one button, so None blocks every
	/// other listed button.
	/// </summary>
	public static ButtonID unlockButtonID;

	/// <summary>
	/// Bit flags tested with &amp;, so several actions can be recorded at once: an actionFlag of 5
	/// has Harvest (1) and ShopSales (4) set but not Building (2).
	/// </summary>
	public enum ActionID {
		Harvest = 0x1,		// 収穫
		Building = 0x2,		// 建築
		ShopSales = 0x4,	// 屋台販売
	}
	public static int actionFlag;

	private UICamera camGame;

	public static TutorialCompletion instance;

	private void Awake()
	{
		// Awake runs before Start, so instance is already set when Start starts TutorialPlay
		// through it.
		instance = this;
	}

	private void Start()
	{
        // Resumes from the count stored on the logged-in player, so a restarted tutorial continues
        // at the same sequence.
        tutorialCount = GameDataManager.LoginPlayer.tutorial_count;
		StartCoroutine(instance.TutorialPlay());
		// camGame is needed later by CmdCameraMove and by Seq003, which both move the game camera.
		camGame = UICamera.FindCameraForLayer((int)ClientDefine.Layer.CameraGame);
	}

	private void EndTutorial()
	{
		// Clearing instance first makes PlayFlag false and makes UnlockItem and UnlockButton allow
		// everything again.
		instance = null;
		Destroy(this.gameObject);
		MainMenuController.ReturnMainMenu();
	}

	public static bool PlayFlag()
	{
		return (instance != null) ? true : false;
	}

    public static int tutorialCount = 0;

    /// <summary>
    /// Each pass runs the sequence for the current tutorialCount and then waits one second; the
    /// count is raised inside the sequences. From 4 upward the default branch only advances:
    /// starting at 4, three ExitSeq passes raise the stored count to 5, 6 and 7, and the loop then
    /// ends.
    /// </summary>
    private IEnumerator TutorialPlay()
    {
        while(true)
        {
            switch (tutorialCount)
            {
                case 0:
                    yield return StartCoroutine(Seq000());
                    yield return StartCoroutine(CmdWait(1.0f));
                    break;
                case 1:
                    // Cases after the first fade the screen in over 0.5 seconds before their
                    // sequence; case 0 does not.
                    Fade.SharedInstance.In(0.5f, null);
                    yield return StartCoroutine(Seq002());
                    yield return StartCoroutine(CmdWait(1.0f));
                    break;
                case 2:
                    Fade.SharedInstance.In(0.5f, null);
                    yield return StartCoroutine(Seq003());
                    yield return StartCoroutine(CmdWait(1.0f));
                    break;
                case 3:
                    Fade.SharedInstance.In(0.5f, null);
                    yield return StartCoroutine(Seq004());
                    yield return StartCoroutine(CmdWait(1.0f));
                    break;
                default:
                    yield return StartCoroutine(ExitSeq());
                    break;
            }

            // The exit test reads the stored player value, which NextSeq and Seq000 keep equal to
            // tutorialCount.
            if (GameDataManager.LoginPlayer.tutorial_count >= 7) // 最終値
            {
                break;
            }
        }
        EndTutorial();
	}
    /// <summary>
    /// 汎用チュートリアルス
    /// </summary>
    private IEnumerator TutorialSkip()
    {
        // Advances one NextSeq at a time without running any sequence until the stored count
        // reaches 7, then ends the tutorial the same way TutorialPlay does.
        while (true)
        {
            yield return StartCoroutine(NextSeq());

            if (GameDataManager.LoginPlayer.tutorial_count >= 7) // 最終値
            {
                break;
            }
        }

        EndTutorial();
    }

	/// <summary>
	/// Common closing step: removes the single arrow and every tracked arrow, advances and reports
	/// the count, then closes the message window.
	/// </summary>
	private IEnumerator ExitSeq()
	{
		yield return StartCoroutine(CmdArrowClose());
		yield return StartCoroutine(CmdArrowCloseEX());
		yield return StartCoroutine(NextSeq());
		yield return StartCoroutine(CmdWindowClose());
	}

	IEnumerator CmdWait(float sec)
	{
		yield return new WaitForSeconds(sec);
	}

	private IEnumerator CmdWindowOpen()
	{
		// An existing window is reused, so several steps can call this back to back without
		// stacking windows.
		if (messageObject != null) {
			yield break;
		}
		messageObject = Instantiate(messagePrefab) as GameObject;
		messageObject.transform.parent = this.transform;
		messageObject.transform.localPosition = Vector3.zero;

		var sysLabel = messageObject.transform.Find("Label").GetComponent<UISysFontLabel>();
		sysLabel.Text = string.Empty;
	}
	private IEnumerator CmdWindowClose()
	{
		if (messageObject == null) {
			yield break;
		}
		Destroy(messageObject);
		messageObject = null;
	}
	private void SetMessage(string key)
	{
		// messageObject must already exist, so CmdWindowOpen has to run before any message call.
		var sysLabel = messageObject.transform.Find("Label").GetComponent<UISysFontLabel>();
		sysLabel.Text = Localization.instance.Get(key);

		// 決定ボタンが必要
		var button = messageObject.GetComponent<UIButtonMessage>();
		// Clicking the window makes UIButtonMessage call OnMessage on this object, which ends the
		// wait in CmdMessage.
		button.target = instance.gameObject;
		button.functionName = "OnMessage";
	}
	/// <summary>
	/// The window's collider is enabled only while this waits, and the coroutine resumes after
	/// OnMessage clears bMessage.
	/// </summary>
	private IEnumerator CmdMessage(string key)
	{
		// メッセージボタンは有効にする
		messageObject.GetComponent<BoxCollider>().enabled = true;
		SetMessage(key);
		// メッセージボタンで終了コール
		bMessage = true;
		while(bMessage)
		{
			yield return null;
		}
		// メッセージボタンは無効にする
		messageObject.GetComponent<BoxCollider>().enabled = false;
	}
	/// <summary>
	/// The text is shown but the collider stays off, so the calling sequence carries on while the
	/// player acts elsewhere.
	/// </summary>
	private IEnumerator CmdMessageAsync(string key)
	{
		SetMessage(key);
		// メッセージボタンは無効にする
		messageObject.GetComponent<BoxCollider>().enabled = false;
		yield break;
	}
	private bool bMessage;
	private void OnMessage()
	{
		bMessage = false;
	}

	// 解除対象のアイテムか？
	public static bool UnlockItem(int id)
	{
		// With no tutorial running every item is allowed; during it only the single unlockItemID
		// is.
		if (instance == null) {
			return true;
		}
		if (unlockItemID == id) {
			return true;
		}
		return false;
	}

	// ボタンを押せるか？
	public static bool UnlockButton(ButtonID id)
	{
		// Follows the same rule as UnlockItem: everything is open when no tutorial runs, otherwise
		// only the exact match.
		if (instance == null) {
			return true;
		}
		if (unlockButtonID == id) {
			return true;
		}
		return false;
	}

	// 矢印によるボタン＋ボタンロックの状態で同時に使う専用
	Vector3 GetMapObjectCenterPosition(MapObject[] obj)
	{
		// Averages the local positions: objects at (0,0,0) and (100,50,0) give (50,25,0). The
		// array must be non-empty; Seq002 returns early when it is.
		Vector3 center = Vector3.zero;
		for (var i = 0; i < obj.Length; ++i) {
			center += obj[i].transform.localPosition;
		}
		center.x /= obj.Length;
		center.y /= obj.Length;
		center.z /= obj.Length;
		return center;
	}

	private IEnumerator CmdArrowOpen(Transform parent, Vector3 lpos, int lrot)
	{
		// Only one simple arrow is tracked, so a second open replaces the reference that
		// CmdArrowClose will destroy.
		arrowObject = Instantiate(arrowPrefab) as GameObject;
		arrowObject.transform.parent = parent;
		arrowObject.transform.localScale = Vector3.one;
		arrowObject.transform.localPosition = lpos;
		arrowObject.transform.localRotation = Quaternion.Euler(0, 0, lrot);
		yield break;
	}
	private IEnumerator CmdArrowClose()
	{
		Destroy(arrowObject);
		yield break;
	}

	// 汎用的な矢印オープンオプション
	private IEnumerator CmdArrowOpenEXMapObject(MapObject[] objs, Vector3 lpos)
	{
		arrowObjectList = new List<GameObject>();
		for (var i = 0; i < objs.Length; ++i) {
			arrowObject = Instantiate(arrowPrefab) as GameObject;
			arrowObject.transform.parent = objs[i].transform;
			arrowObject.transform.localPosition = lpos;
			// SetLayerRecursively puts the arrow and all of its children on the CameraGame layer,
			// the same layer used to find camGame.
			SetLayerRecursively(arrowObject, (int)ClientDefine.Layer.CameraGame);
			arrowObjectList.Add(arrowObject);
		}
		yield break;
	}
	
	void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach(Transform transform in go.transform)
		{
			SetLayerRecursively(transform.gameObject, layer);
		}
	}

	// 露店で使うアイテム専用
	private IEnumerator CmdArrowOpenEXMarket(int itemID)
	{
		arrowObjectList = new List<GameObject>();
		// Polls once per frame until the market has created the item's object, then attaches
		// exactly one arrow and ends; the calling sequence waits until then.
		while(true)
		{
			var obj = Market.GetItemObjectFromID(itemID);
			if (obj != null) {
				arrowObject = Instantiate(arrowPrefab) as GameObject;
				arrowObject.transform.parent = obj.transform;
				arrowObject.transform.localPosition = new Vector3(0, 32, -10); // Local Z -1がレイヤが一番手前で見えなくなるのでそれを回避
				arrowObject.transform.localScale = Vector3.one;
				arrowObjectList.Add(arrowObject);
				break;
			}
			yield return null;
		}
	}

	private IEnumerator CmdArrowCloseEX()
	{
		if (arrowObjectList == null) {
			yield break;
		}
		foreach (var obj in arrowObjectList.ToArray()) {
			Destroy(obj);
		}
	}

	// 指定した画面になるまで待つ
	private IEnumerator CmdWaitScene(SceneID id)
	{
		// Both wait helpers poll topScene once per frame.
		while (id != topScene) {
			yield return null;
		}
	}

	// 指定した画面以外になるまで待つ
	private IEnumerator CmdWaitSceneOut(SceneID id)
	{
		while (id == topScene) {
			yield return null;
		}
	}

	// 使用したアイテムをＭＡＰ上に配置するまで待つ
	private IEnumerator CmdWaitItemPut(int itemID, int itemCount)
	{
		while(true)
		{
			// Waits for a count of placed objects: with an itemCount of 2 it keeps waiting while
			// only one such object is on the map.
			var obj = Map.GetMapObjectFromID(itemID);
			if (obj.Length >= itemCount) {
				break;
			}
			yield return null;
		}
	}

	// 次のチュートリアルに行く前の共通処理
	private IEnumerator NextSeq()
	{
        tutorialCount++;
		GameDataManager.LoginPlayer.tutorial_count = tutorialCount;
		// The count is updated locally first, then reported, and the coroutine waits while the
		// request is connecting.
		var apiReq = (ReqAddTutorialCount)TalroraNetCommand.REQ_ADD_TUTORIAL_COUNT.ToRequest();
		apiReq.Connect(null, 1000);
		while(apiReq.IsConnecting) {
			yield return null;
		}
		if (apiReq.IsError) {
		}
	}

	private IEnumerator CmdCameraMove(Vector3 pos)
	{
		// CameraController.bFlag is off for the duration of the move and is set back on after it.
		CameraController.bFlag = false;
		while(true)
		{
			// Moves 10% of the remaining x/y distance per frame and leaves z alone. From 100 units
			// away the steps are 10, 9, 8.1 and so on, and it stops once a step is under 0.01,
			// within 0.1 units of the target.
			Vector3 delta = (pos - camGame.cachedCamera.transform.localPosition) * 0.1f;
			delta.z = 0;
			camGame.cachedCamera.transform.localPosition += delta;
			if (delta.magnitude < 0.01f) {
				break;
			}
			yield return null;
		}
		CameraController.bFlag = true;
	}

	private IEnumerator Seq000()
	{
        // Processing Send to Net.
        tutorialCount++;
        GameDataManager.LoginPlayer.tutorial_count = tutorialCount; // 値をさらに加算しとく
        // The request is sent but not awaited; after one frame the quest scene is loaded with a
        // path and the scene to return to.
        ReqAddTutorialCount req = (ReqAddTutorialCount)TalroraNetCommand.REQ_ADD_TUTORIAL_COUNT.ToRequest();
        req.Connect(null, 1000);
        yield return null;

		// クエストシーン遷移
		var param = new Hashtable();
		param["Path"] = "00800000";	// 花を咲かせよう
		param["NextScene"] = "Scene_GameMain";
		TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_MainQuest", param);
	}

	/// <summary>
	/// Waits one frame and then runs the common closing ExitSeq.
	/// </summary>
	private IEnumerator Seq001()
	{
		yield return null;

		// 矢印のクローズ
		yield return StartCoroutine(ExitSeq());
	}

	private IEnumerator Seq002()
	{
		// 蕾あるか？
		var obj = Map.GetMapObjectFromID(0x110000);
		// obj is fetched once and reused on every pass, so the loop follows the states of these
		// same objects; with none on the map the sequence ends at once.
		if (obj.Length == 0) {
			yield break;
		}

		int step = 0;
		while(true)
		{
			// 収穫アクション実施か？
			if ((actionFlag & (int)ActionID.Harvest) != 0) {
				break;
			}

			// 配置状態を調べる
			int state = 0;
			// state summarizes the objects: 2 if any is BlowFlower, else 1 if any is GrowFlower,
			// else 0. A GrowFlower followed by a BlowFlower gives 2, because the BlowFlower check
			// stops the scan.
			int i;
			for (i = 0; i < obj.Length; ++i) {
				// 「成長」
				if (obj[i].state == MapObjectPutList.State.BlowFlower) {
					state = 2;
					break;
				}
				// 「蕾」
				if (obj[i].state == MapObjectPutList.State.GrowFlower) {
					state = 1;
				}
			}

			// Step 0 explains and moves the camera, 1 unlocks and points at the flowers, 2 waits
			// for the sowing window, 3 points at the watering item, and 4 waits for the main
			// screen. Steps 5 to 8 wait for blooming and unlock its button; steps 6 and 8 restart
			// at 0 when state drops to 0.
			switch(step)
			{
			case 0:
				// 「romただ水をやってないだけ〜」
				if (state == 1) {
					// Flowers already past the first stage skip the introduction: state 1 jumps to
					// step 5 and state 2 to step 7.
					step = 5;
					break;
				}
				// 「rom開花」
				if (state == 2) {
					step = 7;
					break;
				}
				// romお前さんの作った花は・・・
				yield return StartCoroutine(CmdWindowOpen());
				yield return StartCoroutine(CmdMessage("TUTORIAL_000"));
				yield return StartCoroutine(CmdMessageAsync("TUTORIAL_001"));

				// カメラの移動
				yield return StartCoroutine(CmdCameraMove(GetMapObjectCenterPosition(obj)));
				step = 1;
				break;

			case 1:
				// 水やりロック解除
				unlockButtonID = ButtonID.MapWaitFlower;
				unlockItemID  = 0x110000;  // 蕾ネギ

				// 格納を促す水滴とMAPオブジェクト
				yield return StartCoroutine(CmdArrowOpenEXMapObject(obj, new Vector3(0, 0, -1)));
				step = 2;
				break;
			case 2:
				// 植える画面が上がったら終了
				if (topScene != SceneID.SubWindowSowing) {
					break;
				}
				yield return StartCoroutine(CmdWindowClose());
				yield return StartCoroutine(CmdArrowCloseEX());
				step = 3;
				break;
				
			case 3:
				// ロック解除
				unlockButtonID = ButtonID.None;
				unlockItemID   = 0x200000;  // 水やり
				// 画面遷移を待って如雨露の場所を指す
				GameObject gobj = SubWindowSowing.GetItemObjectFromID(unlockItemID);
				// The sowing window may not have created the item yet; step stays at 3 and is
				// retried on the next frame.
				if (gobj == null) {
					break;
				}
				yield return StartCoroutine(CmdArrowOpen(gobj.transform, new Vector3(-140, -50, -2), 90));
				step = 4;
				break;

			case 4:
				// メインのメニューまで戻ったら終了
				if (topScene != SceneID.Main) {
					break;
				}
				yield return StartCoroutine(CmdArrowClose());
				step = 5;
				break;
			
			case 5:
				// 「rom花は生きてるよ。一定時間ごとに水をやろう」
				yield return StartCoroutine(CmdWindowOpen());
				yield return StartCoroutine(CmdMessageAsync("TUTORIAL_006"));
				step = 6;
				break;
			
			case 6:
				// 花が無くなったら
				if (state == 0) {
					// やり直し
					step = 0;
					break;
				}
				// 蕾
				if (state == 1) {
					break;
				}
				// 開花
				step = 7;
				break;

			case 7:
				// 「rom開花」
				yield return StartCoroutine(CmdWindowOpen());
				yield return StartCoroutine(CmdMessageAsync("TUTORIAL_007"));
				unlockButtonID = ButtonID.MapBlowFlower;
				step = 8;
				break;
			
			case 8:
				// 花が無くなったら
				if (state == 0) {
					// やり直し
					step = 0;
					break;
				}
				break;
			}
			// Each pass yields one frame, so the Harvest check and the state scan run every frame.
			yield return null;
		}
		// ExitSeq raises the count, and the endless wait below then keeps TutorialPlay suspended
		// in this case, so it never reaches its exit check.
		yield return StartCoroutine(ExitSeq());

		// 時間が来たのでここから飛ばさせる
		while(true) {
			yield return null;
		}
	}

	private IEnumerator Seq003()
	{
		// The stall ID is the only unlocked item during this sequence, and the loop ends as soon
		// as at least one is on the map.
		unlockItemID = shopID;
		int step = 0;
		while(true)
		{
			// 屋台は配置されてるか？
			var obj = Map.GetMapObjectFromID(unlockItemID);
			if (obj.Length >= 1) {
				break;
			}
			switch(step)
			{
			case 0:
				// 「romたしか、花を売りさばいていた屋台があったはず」
				yield return StartCoroutine(CmdWindowOpen());
				yield return StartCoroutine(CmdMessageAsync("TUTORIAL_003"));
				step = 1;
				break;

			case 1:
				// 「rom露店から配置しよう」
				yield return StartCoroutine(CmdArrowOpen(transform, new Vector3(412, -190, 0), 0));
				unlockButtonID = ButtonID.Market;	// ロック解除
				step = 2;
				break;
			
			case 2:
				if (topScene != SceneID.Market) {
					break;
				}

				yield return StartCoroutine(CmdWindowClose());
				yield return StartCoroutine(CmdArrowClose());
				unlockButtonID = ButtonID.None;

				// 朝顔に回転する屋台
				PutMenuController.bRotateFlag = 1;
				// When the market opens, the rotate flag is set and the camera jumps straight to a
				// fixed position instead of using CmdCameraMove.
				camGame.cachedCamera.transform.localPosition = new Vector3(-544, -160, 0);

				step = 3;
				break;
			
			case 3:
				// 「rom露店を好きな場所に配置しよう」
				unlockButtonID = ButtonID.None;
				yield return StartCoroutine(CmdArrowOpenEXMarket(unlockItemID));
				step = 4;
				break;

			case 4:
				// マーケットに戻ったら終了
				if (topScene != SceneID.Market) {
					break;
				}
				step = 5;
				break;
			// Steps 4 and 5 only wait; the placement check at the top of the loop is what ends the
			// sequence.
			case 5:
				break;

			}
			yield return null;
		}
		yield return StartCoroutine(ExitSeq());
	}

	private IEnumerator Seq004()
	{
		// 屋台があるか？
		var obj = Map.GetMapObjectFromID(shopID);
		if (obj.Length == 0) {
			yield break;
		}
		int step = 0;
		while(true)
		{
			// 屋台未完成か？
			int i;
			for(i = 0; i < obj.Length; ++i) {
				// 建築中
				if (obj[i].state == MapObjectPutList.State.Building) {
					break;
				}
				// 建築完了（申請中：未申請）
				if (obj[i].state == MapObjectPutList.State.BuildCompletion) {
					break;
				}
			}
			// i < obj.Length after the scan means some stall is Building or BuildCompletion; the
			// sequence ends only when that holds and the main screen is on top.
			if ((i < obj.Length) && (topScene == SceneID.Main)) {
				break;
			}

			switch(step)
			{
			case 0:
				// 建築ロック解除
				unlockButtonID = ButtonID.MapBuilding;

				// 「rom屋台を作成しよう」
				yield return StartCoroutine(CmdWindowOpen());
				yield return StartCoroutine(CmdMessageAsync("TUTORIAL_004"));

				// 屋台兼フキダシ
				yield return StartCoroutine(CmdArrowOpenEXMapObject(obj, new Vector3(0, 0, -1)));
				step = 1;
				break;

			case 1:
				// 屋台を作成画面が上がったら終了
				if (topScene != SceneID.SubWindowBuilding) {
					break;
				}
				yield return StartCoroutine(CmdWindowClose());
				yield return StartCoroutine(CmdArrowCloseEX());
				step = 2;
				break;
				
			case 2:
				// ドラフトと会話
				yield return StartCoroutine(CmdArrowOpen(transform, new Vector3(365, -190, 0), 0));
				step = 3;
				break;

			case 3:
				// メインのメニューまで戻ったらやり直し
				if (topScene == SceneID.Main) {
					step = 0;
					break;
				}
				// 会話に到達したら終了
				if (topScene == SceneID.Dialog) {
					yield return StartCoroutine(CmdArrowClose());
					step = 4;
					break;
				}
				break;

			case 4:
				// 会話状態でなくなったらやり直し
				if (topScene != SceneID.Dialog) {
					step = 2;
					break;
				}
				break;

			}
			yield return null;
		}
		yield return StartCoroutine(ExitSeq());

		// ここで強制チュートリアル会話１
		yield return StartCoroutine(CmdWindowOpen());
		// These messages block one after another in the same window, each waiting for its own
		// click.
		yield return StartCoroutine(CmdMessage("TUTORIAL_005"));
		yield return StartCoroutine(CmdMessage("TUTORIAL_008"));
		yield return StartCoroutine(CmdMessage("TUTORIAL_009"));
		yield return StartCoroutine(CmdMessage("TUTORIAL_010"));
		yield return StartCoroutine(CmdMessage("TUTORIAL_011"));
		yield return StartCoroutine(CmdWindowClose());
		yield return StartCoroutine(CmdWait(1.0f));
	}

	private IEnumerator Seq005()
	{
		// 屋台があるか？
		var obj = Map.GetMapObjectFromID(shopID);
		// Same layout as Seq004, but it ends only on BuildCompletion with the main screen on top,
		// and its opening message blocks before the arrows appear.
		if (obj.Length == 0) {
			yield break;
		}
		int step = 0;
		while(true)
		{
			// 販売画面に進んだか？
			int i;
			for(i = 0; i < obj.Length; ++i) {
				// 建築完了（申請中：未申請）
				if (obj[i].state == MapObjectPutList.State.BuildCompletion) {
					break;
				}
			}
			if ((i < obj.Length) && (topScene == SceneID.Main)) {
				break;
			}

			switch(step)
			{
			case 0:
				// 屋台販売ロック解除
				unlockButtonID = ButtonID.MapShopSale;

				// 「romまずは屋台の販売申請をしよう」
				yield return StartCoroutine(CmdWindowOpen());
				yield return StartCoroutine(CmdMessage("TUTORIAL_006"));
				yield return StartCoroutine(CmdWindowClose());

				// 屋台兼フキダシ
				yield return StartCoroutine(CmdArrowOpenEXMapObject(obj, new Vector3(0, 0, -1)));
				step = 1;
				break;

			case 1:
				// 販売画面が上がったら終了
				if (topScene != SceneID.SubWindowShopSale) {
					break;
				}
				yield return StartCoroutine(CmdArrowCloseEX());
				step = 2;
				break;
				
			case 2:
				// ドラフトと会話
				yield return StartCoroutine(CmdArrowOpen(transform, new Vector3(365, -190, 0), 0));
				step = 3;
				break;

			case 3:
				// メインのメニューまで戻ったらやり直し
				if (topScene == SceneID.Main) {
					step = 0;
					break;
				}
				// 会話に到達したら終了
				if (topScene == SceneID.Dialog) {
					yield return StartCoroutine(CmdArrowClose());
					step = 4;
					break;
				}
				break;

			case 4:
				// 会話状態でなくなったらやり直し
				if (topScene != SceneID.Dialog) {
					step = 2;
					break;
				}
				break;

			}
			yield return null;
		}
		yield return StartCoroutine(ExitSeq());
	}

	private IEnumerator Seq006()
	{
		// 屋台があるか？
		var obj = Map.GetMapObjectFromID(shopID);
		if (obj.Length == 0) {
			yield break;
		}
		int step = 0;
		while(true)
		{
			// 屋台販売したか？
			if ((actionFlag & (int)ActionID.ShopSales) != 0) {
				break;
			}

			switch(step)
			{
			case 0:
				// 屋台販売ロック解除
				unlockButtonID = ButtonID.MapShopSales;

				// 「romあとは待つだけだ」
				yield return StartCoroutine(CmdWindowOpen());
				yield return StartCoroutine(CmdMessage("TUTORIAL_007"));
				yield return StartCoroutine(CmdWindowClose());

				// 販売を促す水滴とMAPオブジェクト
				yield return StartCoroutine(CmdArrowOpenEXMapObject(obj, new Vector3(0, 128, -1)));
				step = 1;
				break;

			case 1:
				break;

			}
			yield return null;
		}
		yield return StartCoroutine(ExitSeq());

		// ここで強制チュートリアル会話２
		yield return StartCoroutine(CmdWindowOpen());
		yield return StartCoroutine(CmdMessage("TUTORIAL_008"));
		yield return StartCoroutine(CmdWindowClose());
		yield return StartCoroutine(CmdWait(1.0f));
	}
}
