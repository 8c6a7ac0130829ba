/*
 * When visiting a friend's map, places a watering-can object on each planter that is in the
 * GrowFlower state and whose grid is not yet recorded. A click on such a planter forwards the
 * click to its can and records the planter's grid. Init starts the placement at most once per
 * instance, and only when the cached friend info's is_tap is zero. The recorded grids are static,
 * so they outlive this component until ResetWateringGrid clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Talrora.Net;

public class FriendWatering : MonoBehaviour
{
    public GameObject magicWateringCan;

    public static FriendWatering SharedInstance { get; private set; }

    public roc_friend_player_info CurrentFriendPlayerInfo { get; private set; }
    /// <summary>
    /// Static, so grids watered on an earlier visit are still skipped by a new instance's scan.
    /// </summary>
    private static List<Map.Grid> wateredMapGrids = new List<Map.Grid>();

    #region MonoBehaviour

    void Awake()
    {
        SharedInstance = this;
        bInitialized = false;

        CurrentFriendPlayerInfo = Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_friend_player_info) as roc_friend_player_info;
    }

    void OnDestroy()
    {
        SharedInstance = null;
    }

    #endregion
    private Camera _gc;
    private Camera gameCamera
    {
        get
        {
            // Looked up on first use; Unity's null check also repeats the lookup if the cached
            // camera was destroyed.
            if (_gc == null)
            {
                _gc = UICamera.FindCameraForLayer((int)Talrora.ClientDefine.Layer.CameraGame).cachedCamera;
            }
            return _gc;
        }
    }
    private bool bInitialized;

    public void Init()
    {
        // The flag is set before the is_tap check, so later Init calls do nothing even when the
        // first one placed no cans.
        if (bInitialized) return;
        bInitialized = true;

        if (CurrentFriendPlayerInfo.is_tap != 0) return;

        StartCoroutine(WaitStateChange());
    }

    IEnumerator WaitStateChange()
    {
        yield return null;
        yield return null;
        yield return null;

        // The scan runs on the fourth frame after Init.
        MapObject[] planters = Map.GetMapObjectFromType(MapObjectInfo.Type.Planter);
        foreach (MapObject o in planters)
        {
            // Only planters with a growing flower and whose grid is not already recorded get a can.
            if (!IsWatering(o)) continue;
            GameObject go = Instantiate(magicWateringCan) as GameObject;
            go.name = "MagicWateringCan";
            go.transform.parent = o.transform;
            go.transform.localPosition = new Vector3(0, 0, -1);

            GameObjectUtil.SetLayerRecursively(go.transform, (int)Talrora.ClientDefine.Layer.CameraGame);
            go.AddComponent<FriendMagicWateringCan>();
        }
    }

    private void OnClick()
    {
        // The click is ignored unless the map root exists and the touched grid holds a planter
        // that has a can child.
        if (Map.GetRoot() == null) return;

        Map.Grid grid = GetTouchGrid();
        if(grid == null) return;

        MapObject obj = Map.GetMapObjectFromGrid(grid);
        if (obj == null || obj.itemInfo == null) return;
        if (obj.type != MapObjectInfo.Type.Planter) return;

        FriendMagicWateringCan can = obj.GetComponentInChildren<FriendMagicWateringCan>();
        if (can == null) return;

        can.Click();
        // The same grid can be added more than once; the lookup only tests whether any match
        // exists.
        wateredMapGrids.Add(obj.mapGrid);
    }

    private Map.Grid GetTouchGrid()
    {
        if (gameCamera == null) return null;

        // The 10 is the distance from the camera at which the touch point is projected.
        Vector3 pos = gameCamera.ScreenToWorldPoint(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y, 10.0f));
        // Converted into map-root local space before WorldToGrid.
        Vector3 localPos = Map.GetRoot().transform.worldToLocalMatrix.MultiplyPoint3x4(pos);

        Map.Grid grid;
        Map.WorldToGrid(localPos, out grid);

        return grid;
    }

    private bool IsWatering(MapObject obj)
    {
        if (IsAlreadyWatering(obj.mapGrid)) return false;
        return obj.state == MapObjectPutList.State.GrowFlower;
    }

    private bool IsAlreadyWatering(Map.Grid grid)
    {
        // Grids are matched by IsEqual, not by reference.
        return wateredMapGrids.Exists(row => { return row.IsEqual(grid); });
    }

    public static void ResetWateringGrid()
    {
        wateredMapGrids.Clear();
    }
}
