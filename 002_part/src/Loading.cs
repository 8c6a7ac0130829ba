/*
 * Downloads and refreshes the game's remote data, then moves on to the title scene. Start runs two
 * coroutines side by side: DispLoading fades the loading menu in, and StartDownload clears the
 * caches and calls DownloadAll. DownloadAll fetches the version file and then five asset managers,
 * one after another, with DownLoad driving the progress bar for each. The flags bError, bEnd and
 * bLoadFadeEnd link these coroutines. Any failure leads to a retry popup that restarts
 * StartDownload from scratch. On success, NextScene loads the localization bundle and fades out to
 * Scene_Title.
 */
using UnityEngine;
using Talrora;
using Talrora.Net;

public class Loading : MonoBehaviour {
	public GameObject loadingBarGo;

	public GameObject menuLoading;

	/// <summary>
	/// Set only by the fade-in callback in DispLoading. StartDownload waits for it before showing a
	/// popup or changing scene. Nothing clears it, so a retry does not wait for the fade again.
	/// </summary>
	private bool bLoadFadeEnd;
	private bool bError;
	private bool bEnd;
	/// <summary>
	/// Holds the code shown in the error popup. ErrorDownload picks CONNECTION_ERROR_002, and any
	/// other code picks CONNECTION_ERROR_003.
	/// </summary>
	private AbstractDownloader.ResultCode lastResultCode;

	void Awake()
	{
		bLoadFadeEnd = false;
		// The bar's x scale is the progress from 0 to 1, so it starts empty.
		loadingBarGo.transform.localScale = new Vector3(0f, 1f, 1f);
	}

	void Start()
	{
		StartCoroutine(StartDownload());
		StartCoroutine(DispLoading());
	}

	private System.Collections.IEnumerator DispLoading()
	{
		menuLoading.SetActiveRecursively(true);
		Fade.SharedInstance.In(0.5f, () => { bLoadFadeEnd = true; });
		yield break;
	}

	private System.Collections.IEnumerator StartDownload() {
		bError = false;
		lastResultCode = AbstractDownloader.ResultCode.Success;
		
		// Outstanding network work is stopped before the caches are cleared beneath it.
		MCNetManager.SharedInstance.StopAll();

		yield return StartCoroutine(TalroraApp.SharedInstance.ClearAllCache());

		//HTTPのキャッシュが溜まるのもまずそうなので。。。
		HttpRequestClient.RemoveAllCachedResponses();

		yield return StartCoroutine(DownloadAll());

		if(bEnd){
			yield break;
		}

		if(bError) {
			while(!bLoadFadeEnd){
				yield return null;
			}
			string text = Localization.instance.Get(lastResultCode == AbstractDownloader.ResultCode.ErrorDownload ? "CONNECTION_ERROR_002" : "CONNECTION_ERROR_003");
			PopUpWindowFactory.CreateOk(text + "\n(" + ((int)lastResultCode).ToString() + ")" , () => {
				// Each OK flips IsCdnError before retrying, so successive attempts alternate
				// between its two states.
				TalroraApp.SharedInstance.VersionManager.IsCdnError = !TalroraApp.SharedInstance.VersionManager.IsCdnError;
				// Cancels any leftover coroutines, such as a running BarScale, so the restart
				// begins with none of them active.
				StopAllCoroutines();
				StartCoroutine(StartDownload());
			}, false);
			yield break;
		}

		while(!bLoadFadeEnd){
			yield return null;
		}

		StartCoroutine(NextScene());
	}

	private System.Collections.IEnumerator DownloadAll() 
	{
		VersionManager vm = TalroraApp.SharedInstance.VersionManager;
		vm.LoadLocalVersion();
		vm.DownloadVersionFile(null);

		//通信中はまってとまる可能性もあんのかな。
		while(vm.IsConnecting){
			yield return null;
		}
		if(vm.IsError) {
			bError = true;
			// A failed version file carries no result code of its own, so ErrorUnknown is reported
			// instead.
			lastResultCode = AbstractDownloader.ResultCode.ErrorUnknown;
			yield break;
		}

		if(vm.CheckAppVersion()){
			PopUpWindowFactory.CreateOkLocalize("CONNECTION_ERROR_007", () => 
				{
					string url = vm.GetStore();
					if(url != null){
						Application.OpenURL(url);
						Application.Quit();
					}
				}
				, false);
			// bEnd makes StartDownload return without an error popup or a scene change, which
			// leaves only the store popup.
			bEnd = true;
			yield break;
		}

		//items
		yield return StartCoroutine(this.DownLoad(TalroraApp.SharedInstance.ItemTemplateManager, vm));
		if (bError){
			yield break;
		}

		//charas
		yield return StartCoroutine(this.DownLoad(TalroraApp.SharedInstance.CharaAssetManager, vm));
		if (bError){
			yield break;
		}

		//maps
		yield return StartCoroutine(this.DownLoad(TalroraApp.SharedInstance.MapAssetManager, vm));
		if (bError){
			yield break;
		}

		//localize
		yield return StartCoroutine(this.DownLoad(TalroraApp.SharedInstance.LocalizeAssetManager, vm));
		if (bError){
			yield break;
		}

		yield return StartCoroutine(this.DownLoad(TalroraApp.SharedInstance.GachaAssetManager, vm));
		if (bError){
			yield break;
		}

		if(vm.CheckVersion(VersionType.player)){
			TalroraRequestManager.SharedInstance.DeleteAsyncFile(true);
		}
		
		// AppDriverの初期化を行っておきます。
		AppDriverManager.StartAppDriver(ClientDefine.AppDriverSiteId, ClientDefine.AppDriverSiteKey);
		
		// Reached only when all five managers finished without bError being set.
		vm.SaveRemoteVersion();
		TalroraApp.SharedInstance.ItemTemplateManager.LoadAll();
	}

	private System.Collections.IEnumerator DownLoad(Talrora.Net.AbstractAssetManager manager, VersionManager vm) {

		loadingBarGo.transform.localScale = new Vector3(0f, 1f, 1f);

		// The callback runs on completion. On failure it stops the manager and records the code,
		// and the checks after each DownLoad call then abort DownloadAll.
		manager.CheckVersionAndDownload(vm, (AbstractDownloader.ResultCode resultCode) => {
			if(resultCode != AbstractDownloader.ResultCode.Success){
				manager.StopAll();
				bError = true;
				lastResultCode = resultCode;
			}
		});

		// Started by name because the string form of StopCoroutine below can only stop a coroutine
		// that was started by name.
		StartCoroutine("BarScale", manager);

		//通信中はまってとまる可能性もあんのかな。
		while(manager.IsConnecting){
			yield return null;
		}
		StopCoroutine("BarScale");
		yield return null;
	}

	private System.Collections.IEnumerator BarScale(AbstractDownloader manager)
	{
		// The bar stays at the zero that DownLoad set until the manager reports its first
		// progress.
		while(manager.DownloadedProgress <= 0){
			yield return null;
		}

		while(true){
			if(!manager.IsConnecting) yield break;
			
			float v = manager.DownloadedProgress;
			v = Mathf.Clamp01(v);
			
			Vector3 scale = loadingBarGo.transform.localScale;
			if(scale.x != v){
				// The bar moves 20% of the remaining gap each frame. From 0 toward 1 it goes 0.2,
				// 0.36, 0.488 and so on, until it is within the threshold and snaps.
				scale.x += (v - scale.x) * 0.2f;
				// When the target is below the current width the difference is negative, so the
				// bar snaps down at once.
				if(v - scale.x < 0.0017793594f){
					scale.x = v;
				}
				loadingBarGo.transform.localScale = scale;
			}
			yield return null;
		}
	}

	private System.Collections.IEnumerator NextScene()
	{
		loadingBarGo.transform.localScale = new Vector3(1f, 1f, 1f);
		yield return StartCoroutine(this.LoadLocalize());
		Fade.SharedInstance.Out(0.5f, () => { TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title"); });
	}

	private System.Collections.IEnumerator LoadLocalize()
	{
		// This local bEnd hides the field and only tracks this one bundle load.
		bool bEnd = false;
		TalroraApp.SharedInstance.LocalizeAssetManager.Load("Localization" + ClientDefine.AssetBundleExtension, delegate(Object bundle, bool IsError) {
			// On failure bEnd stays false; the popup's retry stops this coroutine and restarts the
			// whole sequence.
			if(bundle == null || IsError) {
				PopUpWindowFactory.CreateOk(Localization.instance.Get("CONNECTION_ERROR_003") + "\n(" + ((int)AbstractDownloader.ResultCode.ErrorUnknown).ToString() + ")", () => {
					StopAllCoroutines();
					StartCoroutine(StartDownload());
				}, false);
				
			} else {
				// The existing Localization object is destroyed before the bundle is instantiated,
				// so the old and new instances never exist side by side.
				Localization localizeControllerG = GameObject.FindObjectOfType(typeof(Localization)) as Localization;
				if(localizeControllerG != null) {
					Object.DestroyImmediate(localizeControllerG.gameObject);
				}
				Object.Instantiate(bundle);
				bEnd = true;
			}
		});
		while(!bEnd){
			yield return null;
		}
		// Waits one more frame after the instantiate before setting the device language.
		yield return null;
		LocalizationHelper.SetDeviceLanguage();
	}
}
