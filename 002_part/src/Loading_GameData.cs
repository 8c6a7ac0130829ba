/*
 * Loads the player's own game data before the main scene. Start adds a RequestHelper, then runs
 * Req and LoadChara side by side and fades in. Req waits for any earlier request to finish, then
 * runs the helper's batch. After that it sends two extra requests, the device token and the store
 * inventory, and counts each in finishedAddReqs for the bar. It then waits for the fade and
 * LoadChara to finish, prepares the map-object lists, and fades out to Scene_News or
 * Scene_GameMain. OnLevelWasLoaded decides whether news may be shown.
 */
using UnityEngine;
using Talrora;
using Talrora.Net;
using Talrora.Net.Cache;

public class Loading_GameData : MonoBehaviour 
{
	public UnityEngine.Transform loadBar;

	/// <summary>
	/// Set by the fade-in callback. Req waits for it before leaving the scene.
	/// </summary>
	private bool bFadeFinish;
	/// <summary>
	/// Set when LoadChara has finished, whether or not its loads succeeded.
	/// </summary>
	private bool bCharLoaded;

	private RequestHelper reqHelper;

	//ニュースを抑制する
	private bool bDisableNews;

	//RequestHelperとは別で通信する場合に加算する
	private int finishedAddReqs;

	// Use this for initialization
	private void Start () 
	{
		reqHelper = this.gameObject.AddComponent<RequestHelper>() as RequestHelper;
		StartCoroutine(Req());
		StartCoroutine(LoadChara());
		
		bFadeFinish = false;
		Fade.SharedInstance.In(0.5f, () => {
			bFadeFinish = true;
			UICamera.allowInput = true;
		});
	}

	private System.Collections.IEnumerator Req()
	{
		//前回通信中だったら待つ
		while(TalroraRequestManager.SharedInstance.IsRequest){
			yield return null;
		}
		
		//エラー無効モードリセット
		TalroraRequestManager.SharedInstance.IsForceIgnoreServerError = false;

		reqHelper.RequestGameDataAll();
		// Started by name so that StopCoroutine("BarScale") below can stop it.
		StartCoroutine("BarScale");
		while(reqHelper.IsBlocking){
			yield return null;
		}

		// A failed batch stops the bar and ends Req, so the scene never changes from here.
		if(reqHelper.FailedReq != null){
			StopCoroutine("BarScale");
			yield break;
		}

		//androidのみ
		yield return StartCoroutine(this.ReqUpdateDeviceToken());
		finishedAddReqs++;

		yield return StartCoroutine(this.ReqInventory());
		finishedAddReqs++;

		while(!bFadeFinish){
			yield return null;
		}

		while(!bCharLoaded){
			yield return null;
		}
		
		//量が多い配置データの確認
		MapObjectPutList.Init();
		MapObjectPutList.Load();
		//倉庫リストをロードしておく
		MapObjectWarehouseList.Load();
		//キャラクターデータの確認
		CharaDataCacheManager.Clear();

		Fade.SharedInstance.Out(0.5f, () => { 
			// News is shown only if it was not disabled by a scene option and
			// Scene_News.IsShowNews allows it.
			if(!bDisableNews && Scene_News.IsShowNews()){
				TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_News");
			} else {
				TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_GameMain");
			}
		});
	}

	private System.Collections.IEnumerator LoadChara() {
		
		tm_character_list list = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_character_list>();
		
		var items = list.GetItems(CharacterKind.Kitty);
		// A kind is loaded only when exactly one item of that kind exists. The callback ignores
		// IsError and only marks completion.
		if(items.Count == 1) {
			bool bLoad = false;
			// The asset name is the id as eight lowercase hex digits, so 255 becomes "000000ff",
			// followed by the bundle extension.
			TalroraApp.SharedInstance.CharaAssetManager.Load(items[0].Id.ToString("x8") + ClientDefine.AssetBundleExtension, delegate(Object bundle, bool IsError) {
				bLoad = true;
			});
			while(!bLoad){
				yield return null;
			}
		}
		
		items = list.GetItems(CharacterKind.NaviCat);
		if(items.Count == 1) {
			bool bLoad = false;
			TalroraApp.SharedInstance.CharaAssetManager.Load(items[0].Id.ToString("x8") + ClientDefine.AssetBundleExtension, delegate(Object bundle, bool IsError) {
				bLoad = true;
			});
			while(!bLoad){
				yield return null;
			}
		}
		
		bCharLoaded = true;
	}

	private System.Collections.IEnumerator BarScale()
	{
		loadBar.localScale = new Vector3(0, 1, 1);
		while(true){
			if(reqHelper.ReqMaxCount+1 > 0){
				// The denominator adds 2 for the two extra requests. For example, with ReqMaxCount
				// 10, ten helper requests done and one extra request done, the target is 11/12,
				// about 0.92.
				float v = (float)(reqHelper.ReqFinishCount+finishedAddReqs) / (float)(reqHelper.ReqMaxCount+2);
				Vector3 scale = loadBar.localScale;
				if(scale.x != v){
					scale.x += (v - scale.x) * 0.2f;
					if(v - scale.x < 0.0017793594f){
						scale.x = v;
					}
					loadBar.localScale = scale;
				}
			}
			yield return null;
		}
	}

	private System.Collections.IEnumerator ReqInventory()
	{
		// The inventory query is skipped entirely when payment is unavailable.
		if(StoreKitEventListener.IsCanPayment == false){
			yield break;
		}

		UICamera.allowInput = false;

		//使用可能な商品リスト(Android本番）の場合
		roc_android_shop_list shopList = Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_android_shop_list) as roc_android_shop_list;
		// The cached shop list is used first, and only on a miss is it requested from the server.
		// A failed request ends the method.
		if(shopList == null) {

			//本番リストが取れない場合は、一通り通信を行なう。
			ReqGetAndroidShopList req = TalroraNetCommand.REQ_GET_ANDROID_SHOP_LIST.ToRequest() as ReqGetAndroidShopList;
			req.Connect();
			while(req.IsConnecting){
				yield return null;
			}
			
			if(req.IsError) {
				yield break;
			}

			shopList = req.Response.Result[ServerClassCode.roc_android_shop_list] as roc_android_shop_list;
		}

		System.Collections.Generic.List<string> skus = new System.Collections.Generic.List<string>();
		foreach(android_shop_info info in shopList.roc_android_shop_info)
		{
			// Product ids containing "android.test" are left out of the query.
			if(info.product_id.Contains("android.test")) {
				continue;
			}
			skus.Add(info.product_id);
		}

		if(skus.Count <= 0){
			yield break;
		}

		SystematicLoading.Create();
		// The flag is set here, and the wait below lasts until it is cleared outside this file.
		StoreKitEventListener.IsInventoryProccessing = true;
		IABPlugin.queryInventory(skus.ToArray());

		//一覧取得待ち
		while(StoreKitEventListener.IsInventoryProccessing == true){
			yield return null;
		}
		SystematicLoading.Destroy();
		UICamera.allowInput = true;
	}

	private System.Collections.IEnumerator ReqUpdateDeviceToken()
	{
		var req = TalroraNetCommand.REQ_UPDATE_DEVICE_TOKEN_ANDROID.ToRequest() as ReqUpdateDeviceTokenAndroid;
		// An empty string is sent when there is no registration id.
		req.device_token = GCMManager.RegistrationId != null ? GCMManager.RegistrationId : string.Empty;
		req.language_id = (int)NCLanguageHelper.GetCurrentLanguage();
		// Push notification is 1 unless the PushNotifDisable preference equals 1.
		req.is_push_notification = (uint) (PlayerPrefs.GetInt("PushNotifDisable") != 1 ? 1 : 0);

		req.Connect();
		while(req.IsConnecting){
			yield return null;
		}
	}
	
	/// <summary>
	/// bDisableNews is true only when the scene options contain IsDisableNews set to true. A
	/// missing option map or a missing key leaves it false.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		this.bDisableNews = false;
		if(TalroraApp.SharedInstance.SceneManager.sceneOptions != null &&
		   TalroraApp.SharedInstance.SceneManager.sceneOptions.ContainsKey("IsDisableNews") &&
		   (bool)TalroraApp.SharedInstance.SceneManager.sceneOptions["IsDisableNews"]
		   ) {
			this.bDisableNews = true;
		}
	}
}
