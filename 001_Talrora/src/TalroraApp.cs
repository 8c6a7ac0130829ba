/*
 * The app's root component. Awake creates the scene and version managers and publishes the
 * instance through SharedInstance. Start builds one asset bundle manager per version type and an
 * item template manager, then sets IsInitialized. The game is saved when the application is
 * paused. ClearAllCache stops every manager and then clears each bundle cache in turn.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using Talrora.Net;

public class TalroraApp : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so other objects can use it from their own Start. The Start-built
	/// managers are available only once IsInitialized is true.
	/// </summary>
	public static TalroraApp SharedInstance { get; private set; }
	public bool IsInitialized { get; private set; }
	
	public SceneManager SceneManager { get; private set; }
	
	public VersionManager VersionManager { get; private set; }
	
	public AssetBundleManager CharaAssetManager { get; private set; }
	public AssetBundleManager MapAssetManager { get; private set; }
	public AssetBundleManager LocalizeAssetManager { get; private set; }
	public AssetBundleManager GachaAssetManager { get; private set; }
	public ItemTemplateManager ItemTemplateManager { get; private set; }
	
	void Awake()
	{
		this.SceneManager = new SceneManager();
		this.VersionManager = new VersionManager();
		SharedInstance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Each manager pairs a VersionType with its local cache directory from ClientDefine.
		this.CharaAssetManager = new AssetBundleManager( VersionType.chara, ClientDefine.LocalCharaAssetBundleDirectory );
		this.MapAssetManager = new AssetBundleManager( VersionType.map, ClientDefine.LocalMapAssetBundleDirectory );
		this.LocalizeAssetManager = new AssetBundleManager( VersionType.localize, ClientDefine.LocalLocalizeAssetBundleDirectory );
		this.GachaAssetManager = new AssetBundleManager( VersionType.gacha, ClientDefine.LocalGachaAssetBundleDirectory );
		this.ItemTemplateManager = new ItemTemplateManager( );
		this.IsInitialized = true;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnApplicationPause( bool pause )
	{
		if( pause == true ) {
			// Only pausing saves, and resuming does nothing.
			SaveDataManager.Save();
		}
		else {
			// resume
		}
	}
	
	void OnApplicationQuit()
	{
	}

	/// <summary>
	/// Run this as a coroutine. It stops all five managers first, and then waits for each of the
	/// four bundle managers to finish clearing before it starts the next one.
	/// </summary>
	public IEnumerator ClearAllCache()
	{
		this.CharaAssetManager.StopAll();
		this.MapAssetManager.StopAll();
		this.LocalizeAssetManager.StopAll();
		this.GachaAssetManager.StopAll();
		this.ItemTemplateManager.StopAll();
		
		yield return StartCoroutine(this.CharaAssetManager.ClearCacheAll());
		yield return StartCoroutine(this.MapAssetManager.ClearCacheAll());
		yield return StartCoroutine(this.LocalizeAssetManager.ClearCacheAll());
		yield return StartCoroutine(this.GachaAssetManager.ClearCacheAll());
	}
}
