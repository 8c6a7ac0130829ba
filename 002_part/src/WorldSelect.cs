/*
 * Drives the world selection popup. Start chooses where the shared town data comes from, wires the
 * back button, and starts a coroutine that creates one WorldSelectItem per world under named
 * anchor transforms. The static townInfo, mode and isLoading fields are shared with
 * WorldSelectItem, which reads unlock and sizeup state and calls back into WorldReleseCheck and
 * OnSelectItem. Selecting a world sets Map.world and starts an Airship flight.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MeldavelMC.Unity;
using UnityEngine;
using Talrora;
using Talrora.Net;
using Talrora.Net.Cache;

public class WorldSelect : MonoBehaviour
{
    public enum Mode
    {
        Airship,
        PutObject,
    }

    public GameObject itemPrefab;

    /// <summary>
    /// These are static, so every item reads the same town data, and its values persist after the
    /// popup is destroyed.
    /// </summary>
    public static roc_town_info townInfo = null;
    public static Mode mode = Mode.Airship;
    public static bool isLoading = false;

    // 画面を閉じた時のコールバック
    private System.Action finishedCallback = null;

    public void Init(System.Action _finishedCallback = null)
    {
        finishedCallback = _finishedCallback;
    }

    // Use this for initialization
    void Start()
    {
        // 閲覧システムの時
        if (Application.loadedLevelName == "Scene_FriendTown")
        {
            townInfo = TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_town_info) as roc_town_info;
        }
        else
        {
            townInfo = GameDataManager.TownInfo;
        }
    
        UIButtonMessage button_back = transform.Find("PageTitle/Button_back").GetComponent<UIButtonMessage>();
        button_back.target = gameObject;
        button_back.functionName = "OnBackButton";

        BoxCollider popupCollider = gameObject.AddComponent<BoxCollider>();
        popupCollider.size = new Vector3(960, 640, 0);

		StartCoroutine( AddItem() );
    }

	IEnumerator AddItem()
	{
		// Waits one second, then adds the base world (null template) followed by one template
		// entry per frame.
		yield return new WaitForSeconds(1.0f);

		tm_town_sizeup_info list = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_town_sizeup_info>() as tm_town_sizeup_info;

		AddListItem( null );

		yield return null;

		for(int i = 0, imax = list.items.Length ; i < imax ; i++)
		{
			AddListItem( list.items[i] );

			yield return null;
		}
	}

	private void AddListItem(tm_town_sizeup_info_list itemInfo)
	{
		int world = itemInfo == null ? 0 : itemInfo.size;
			
		// 貸出システムの時
		if(Application.loadedLevelName == "Scene_FriendTown")
		{
			if( WorldReleseCheck(world) == false ) return;
		}
		
		// Anchors are named by world + 1 in two-digit hex: world 0 uses "World01" and world 10
		// uses "World0B". Worlds with no anchor get no item.
		Transform parent = transform.Find("Pos/World" + (world + 1).ToString("X2"));

		if( parent == null) return;

		GameObject item = Instantiate( itemPrefab ) as GameObject;
		item.transform.parent = parent;
		item.transform.localPosition = new Vector3( 0f, 0f, -5f);
		
		WorldSelectItem script = item.GetComponent<WorldSelectItem>();
		
		script.Init( itemInfo );
	}

    public static bool WorldReleseCheck(int world)
    {
        // World 0 is always available. World n checks bit n - 1, so world 3 tests the mask 4.
        if (world == 0) return true;

        // sizeup_flagは最初0の世界がONになっているから1から始める
        if ((townInfo.sizeup_flag & (1 << (world - 1))) != 0)
        {
            return true;
        }
        return false;
    }

    public void Destroy()
    {
        Destroy(gameObject);
        CameraController.bFlag = true;
    }

    private void OnBackButton()
    {
        SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);

        if (finishedCallback != null) finishedCallback();

        Destroy();
    }
	
	public static bool LoadingCheck()
	{
		// Returns true only when isLoading is set and the current scene is not Scene_FriendTown.
		if( isLoading == false ) return false;
		
		// 閲覧システムの時
		if(Application.loadedLevelName != "Scene_FriendTown" ) return true;
		
		return false;
	}

    public static void OnSelectItem(int world, bool bSkipAirShip)
    {
        // Choosing the current world only plays the cancel sound and changes nothing.
        if (Map.world == world)
        {
            SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
            return;
        }
		
		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);

        UICamera.allowInput = false;

        int nowWorld = Map.world;
        int nextWorld = world;
		
		// Map.world is updated before the flight starts. The previous value is kept in nowWorld
		// for the flight call.
		Map.world = world;

		if( LoadingCheck() )
		{
			// isLoading is cleared before the flight, so only the first world change after a
			// purchase routes through the loading scene.
			isLoading = false;
			Airship.Flight("Scene_LoadingGameData", nowWorld, nextWorld, bSkipAirShip);
			return;
		}
		
        Airship.Flight(Application.loadedLevelName, nowWorld, nextWorld, bSkipAirShip);
    }

    public static void SetMode(Mode _mode)
    {
        mode = _mode;
    }
}
