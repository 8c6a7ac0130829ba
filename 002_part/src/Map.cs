/*
 * Keeps one live Map component and a static 200 by 200 grid of isometric cells, builds the current
 * world's map objects into that grid, and converts between world positions, screen positions and
 * cell coordinates. Awake allocates the cells. Start then loads item templates, picks the world,
 * builds objects from the local put list or from a friend's cached server lists, and loads the
 * background asset, whose text list marks blocked cells. Each created object is kept in the shared
 * static list mapObjs and written into the cells it covers. Cell flag bit 1 means occupied and bit
 * 2 means blocked by the background. The class also keeps pretty-value totals and plays reward
 * popups as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Talrora.Net;
using Talrora;
using Talrora.Net.Cache;
using MeldavelMC.Unity;

public class Map : MonoBehaviour
{
    /// <summary>
    /// Camera のスクロール範囲.
    /// </summary>
    public static float ScrollXMin = -1920f;
    /// <summary>
    /// These bounds are also used by Start for the camera clip rectangle, by IsMapOut, and by
    /// GetGate, which places points 64 units outside them.
    /// </summary>
    public static float ScrollXMax = 1920f;
    public static float ScrollYMin = -1000f;
    public static float ScrollYMax = 1000f;

    /// <summary>
    /// マップ全体のGrid個数.
    /// </summary>
    public static int mapGridX = 200;
    /// <summary>
    /// Awake sizes the cell array from these two values, and GridToIndex indexes it row by row, so
    /// both must stay fixed once Awake has run.
    /// </summary>
    public static int mapGridY = 200;

    /// <summary>
    /// A cell's diamond is 64 units wide and 40 tall. GridToWorld and its helpers use the
    /// half-steps 32 and 20 directly.
    /// </summary>
    public const int GridW = 64;
    public const int GridH = 40;

    /// <summary>
    /// Length of prettyValue. Slot 0 holds the total and the other slots hold per-pretty_type sums,
    /// so pretty_type must be below 11.
    /// </summary>
    public const int PrettyKind = 11;
    /// <summary>
    /// Index of the world being shown. Put data and server records are filtered against it, and
    /// Start resets it to 0 when its unlock bit is not set.
    /// </summary>
    public static int world;

    public GameObject effectCoinGet;

    /// <summary>
    /// Stays null until PrettyElementSet runs, so GetPrettyValue, PrettyValueAdd and PrettyValueSub
    /// need a map build first.
    /// </summary>
    public static int[] prettyValue;

    public static Map sharedInstance { get; private set; }
    /// <summary>
    /// Set in Start. GetZ and GetGridDistance read these values, so they must not be called before
    /// Start.
    /// </summary>
    static Camera cachedCameraGame;
    static float z_min;
    static float z_max;

    void Awake()
    {
        if (sharedInstance != null) {
        }
        // A newer instance replaces the static reference that the static helpers use.
        sharedInstance = this;
        MapObject.loadingFlag = false;

        // Each Awake allocates fresh cells with flag 0, so every cell starts walkable and
        // unblocked.
        cell = new MapCell[mapGridX * mapGridY];
        for (int i = 0; i < cell.Length; ++i)
        {
            cell[i] = new MapCell();
        }
    }

    void OnDestroy()
    {
        // Only the reference and the object list are cleared. The static cell array remains until
        // the next Awake.
        sharedInstance = null;
        mapObjs.Clear();
    }

    void Start()
    {
        cachedCameraGame = UICamera.FindCameraForLayer((int)ClientDefine.Layer.CameraGame).cachedCamera;
        // The near and far planes become the depth range that GetZ maps map y onto.
        z_min = cachedCameraGame.nearClipPlane;
        z_max = cachedCameraGame.farClipPlane;
        MapObjectInfo.Init();
        // Template lists are added only when not in editor mode. Without them, GetItemFromID
        // cannot resolve IDs and CreateObject skips those items.
        if(MapEditor.bFlag == false)
        {
            MapObjectInfo.AddShopList(TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_shop_info>());
            MapObjectInfo.AddHouseList(TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_house_info>());
            MapObjectInfo.AddObjectList(TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_object_info>());
            MapObjectInfo.AddPuzzleList(TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_puzzle_info>());
            MapObjectInfo.AddPlanterList(TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_planter_info>());
            MapObjectInfo.AddDecorationList(TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_decoration_info>());
        }

        // The player's own town reads GameDataManager and saves the world. The friend town reads
        // the network cache and saves nothing.
        if(Application.loadedLevelName != "Scene_FriendTown") {
            roc_town_info town_info = GameDataManager.TownInfo;
            // Bit (world-1) of sizeup_flag gates each world. For world 3 the test is bit 2 (value
            // 4), and if it is clear the map falls back to world 0.
            if((town_info.sizeup_flag & (ulong)(1 << (world-1))) == 0)
            {
                world = 0;
            }
            MapCreate();
            // The world chosen after the unlock check is stored and saved, so a locked world is
            // recorded as 0.
            SaveDataManager.SaveData.lastWorld = world;
            SaveDataManager.Save();
        } else {
            // Same unlock test, but the town info comes from the cached server record.
            roc_town_info town_info = (roc_town_info)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_town_info);
            if((town_info.sizeup_flag & (ulong)(1 << (world-1))) == 0)
            {
                world = 0;
            }
            MapCreateFriend(FriendTown.playerID);
        }
        // Clip is packed as (xMin, yMin, xMax, yMax).
        CameraController.clip = new Vector4(ScrollXMin,ScrollYMin,ScrollXMax,ScrollYMax);
        // The asset name is "bg" plus the world as two uppercase hex digits, so world 10 loads
        // "bg0A".
        string BG_FileName = "bg" + world.ToString("X2");
        TalroraApp.SharedInstance.MapAssetManager.Load(BG_FileName + Talrora.ClientDefine.AssetBundleExtension,
            (UnityEngine.Object bundle, bool IsError) =>
        {
            if(IsError || bundle == null) return;
            // The load finishes asynchronously and may return after this Map is destroyed. Unity's
            // destroyed-object test stops instantiation in that case.
            if(!this) return;
            var go = (GameObject)Instantiate(bundle);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            // The layer is applied to the whole hierarchy so the game camera renders every child.
            SetLayerRecursively(go,(int)ClientDefine.Layer.CameraGame);
            // Blocked-cell flags only exist once the background has loaded. Until then no cell has
            // bit 2 set.
            BgFlagLoad(go);
            return;
        });
    }
    /// <summary>
    /// Backgrounds without a MapBg component leave the cells unblocked.
    /// </summary>
    void BgFlagLoad(GameObject bgObject) {
        MapBg mapBg = bgObject.GetComponent<MapBg>();
        if(mapBg == null) return;
        BgFlagSetup(mapBg.InvalidCellList.text);
    }

    /// <summary>
    /// Splits the list on spaces, commas, tabs and line breaks, and sets flag bit 2 on the cell at
    /// each parsed index. For example "0, 205" blocks cells (0,0) and (5,1), because 205 % 200 = 5
    /// and 205 / 200 = 1. A non-numeric token makes int.Parse throw.
    /// </summary>
    public static void BgFlagSetup(string list) {
        char[] delimiterChars = { ' ', ',', '\t', '\n', '\r' };
        var words = list.Split(delimiterChars,StringSplitOptions.RemoveEmptyEntries);
        if(words.Length == 0) return;
        for(int i = 0; i < words.Length; i++) {
            cell[int.Parse(words[i])].flag |= 2;
        }
    }

    void Update()
    {
        // Resetting this every frame turns MapObject.loadingCount into a per-frame counter.
        MapObject.loadingCount = 0;
    }

    void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    /// <summary>
    /// Rebuilds the whole map from the put list. It destroys the current objects and clears the
    /// cells except bit 2. It then creates and places every entry of the current world, skipping
    /// template IDs it cannot resolve. Finally it recomputes the pretty totals.
    /// </summary>
    public static void MapCreate()
    {
        foreach (var mapObj in mapObjs)
        {
            Destroy(mapObj.gameObject);
        }
        mapObjs.Clear();
        CellClear(null);
        foreach (var putData in MapObjectPutList.ToArray())
        {
            if (putData.world != world)
            {
                continue;
            }
            var obj = CreateObject(putData);
            if (obj == null)
            {
                continue;
            }
            if (obj.state == MapObjectPutList.State.Building)
            {
                // Builds whose end time has passed on server time become BuildCompletion before
                // placement.
                if( obj.endTime <= MCSystem.GetUnixTimeServerTime() ){
                    obj.state = MapObjectPutList.State.BuildCompletion;
                }
            }
            CellCreate(obj);
        }
        // Totals are computed after the state update because PrettyValueCheck excludes Building
        // and BuildCompletion objects.
        PrettyElementSet();
    }

    /// <summary>
    /// Same reset as MapCreate. The objects come from five cached server lists: shops, houses,
    /// objects, puzzles and planters. Each record is converted through the matching
    /// MapObjectPutList setter.
    /// </summary>
    public static void MapCreateFriend(uint pID) {
        foreach (var mapObj in mapObjs) {
            Destroy(mapObj.gameObject);
        }
        mapObjs.Clear();
        CellClear(null);

        ///////////////////////////
        // タウン情報.
        {
            var newData = (roc_shop_list)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_shop_list);
            foreach (var data in newData.roc_shop_info)
            {
                // The top byte of item_index_x_y carries the world number, so 0x03xxxxxx belongs
                // to world 3.
                if (((data.item_index_x_y >> 24) & 0xff) != world)
                {
                    continue;
                }
                var obj = CreateObject(MapObjectPutList.SetShopInfo(data));
                if (obj == null)
                {
                    continue;
                }
                CellCreate(obj);
            }

            var newData2 = (roc_house_list)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_house_list);
            foreach (var data in newData2.roc_house_info)
            {
                if (((data.item_index_x_y >> 24) & 0xff) != world)
                {
                    continue;
                }
                var obj = CreateObject(MapObjectPutList.SetHouseInfo(data));
                if (obj == null)
                {
                    continue;
                }
                CellCreate(obj);
            }
            var newData3 = (roc_object_list)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_object_list);
            foreach (var data in newData3.roc_object_info)
            {
                if (((data.item_index_x_y >> 24) & 0xff) != world)
                {
                    continue;
                }
                var obj = CreateObject(MapObjectPutList.SetObjectInfo(data));
                if (obj == null)
                {
                    continue;
                }
                CellCreate(obj);
            }

            var newData4 = (roc_puzzle_list)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_puzzle_list);
            foreach (var data in newData4.roc_puzzle_info)
            {
                if (((data.item_index_x_y >> 24) & 0xff) != world)
                {
                    continue;
                }
                var obj = CreateObject(MapObjectPutList.SetPuzzleInfo(data));
                if (obj == null)
                {
                    continue;
                }
                CellCreate(obj);
            }

            var newData5 = (roc_planter_list)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_planter_list);
            {
                foreach (var data in newData5.roc_planter_info)
                {
                    if (((data.item_index_x_y >> 24) & 0xff) != world)
                    {
                        continue;
                    }
                    var obj = CreateObject(MapObjectPutList.SetPlanterInfo(data));
                    if (obj == null)
                    {
                        continue;
                    }
                    CellCreate(obj);
                    // This runs after each planter is placed, so FriendWatering.Init is called
                    // once per planter in this world.
                    if(FriendWatering.SharedInstance != null) {
                        FriendWatering.SharedInstance.Init();
                    }
                }
            }
        }
        PrettyElementSet();
    }
    /// <summary>
    /// Returns null for a template ID unknown to MapObjectInfo. Otherwise it creates a child of the
    /// Map on the game camera layer, names it after the template, adds and initializes a MapObject,
    /// and registers it in mapObjs. It does not touch the cells, so callers follow with CellCreate.
    /// It needs sharedInstance to be set.
    /// </summary>
    public static MapObject CreateObject(MapObjectPutList.Item putData)
    {
        var info = MapObjectInfo.GetItemFromID(putData.templateId);
        if (info == null)
        {
            // ダウングレードなどにより知らないIDのアイテムを設定してきた場合、除外する.
            return null;
        }

        var putObject = new GameObject();
        putObject.transform.parent = sharedInstance.gameObject.transform;
        putObject.layer = (int)ClientDefine.Layer.CameraGame;
        putObject.name = info.Name;
        var mapObj = putObject.AddComponent("MapObject") as MapObject;
        mapObj.Init(putData);
        mapObjs.Add(mapObj);
        return mapObj;
    }

    void ReqError()
    {
        // After the popup's OK, input is disabled so nothing can be pressed during the 0.5 s fade
        // to the title scene.
        PopUpWindowFactory.CreateOkLocalize("CONNECTION_ERROR_000", delegate()
        {
            UICamera.allowInput = false;
            Fade.SharedInstance.Out(0.5f, () => { TalroraApp.SharedInstance.SceneManager.GoToScene("Scene_Title", null); });
        },false);
    }

    /// <summary>
    /// Order matters here. The cells are cleared and neighbours flagged while the object is still
    /// intact, and only then is it unlisted and destroyed. Temporary objects were never in the put
    /// list, so nothing is removed from it for them.
    /// </summary>
    public static void RemoveObject(MapObject obj)
    {
        if (obj == null)
        {
            return;
        }
        if (!obj.isTemporary)
        {
            MapObjectPutList.RemoveItem(obj.putData);
        }
        CellClear(obj);
        ReloadWay(obj.id, obj.mapGrid.x, obj.mapGrid.y);
        mapObjs.Remove(obj);
        Destroy(obj.gameObject);
    }

    /// <summary>
    /// Inverse of GridToWorld. It undoes the 6400 x shift, stretches y by 64/40 so the diamonds
    /// become squares, rotates by 45 degrees, and divides by the diagonal (about 45.25), adding
    /// half a cell for rounding. For example, GridToWorld(1,0) = (-6368, 20) becomes (32, -32),
    /// rotates to (45.25, 0), and gives grid (1,0). The out grid is always assigned, even when the
    /// result is false.
    /// </summary>
    public static bool WorldToGrid(Vector3 pos, out Grid grid)
    {
        grid = new Grid();

        pos.x += 6400f;

        float gridSize = GridW * Mathf.Cos(45.0f * Mathf.Deg2Rad);

        var m = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, 45f), Vector3.one);
        var rotPos = m.MultiplyPoint3x4(new Vector3(pos.x, -pos.y * GridW / GridH, 0f));

        grid.x = (int)((rotPos.x + gridSize / 2f) / gridSize);
        grid.y = (int)((rotPos.y + gridSize / 2f) / gridSize);

        return grid.isValid;
    }

    /// <summary>
    /// An outside position still returns false, but the grid is pulled to the nearest edge cell so
    /// callers can use it.
    /// </summary>
    public static bool WorldToGridClamp(Vector3 pos, out Grid grid)
    {
        if (!WorldToGrid(pos, out grid))
        {
            grid.x = Mathf.Clamp(grid.x,0,mapGridX-1);
            grid.y = Mathf.Clamp(grid.y,0,mapGridY-1);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each x step moves (+32, +20) and each y step moves (+32, -20). For example, grid (10,5)
    /// gives x = 480 - 6400 = -5920 and y = 200 - 100 = 100, and z comes from GetZ.
    /// </summary>
    public static Vector3 GridToWorld(Grid grid, bool bAddCenter = true)
    {
        Vector3 pos = Vector3.zero;

        pos.x = (grid.x * 32 + grid.y * 32);
        pos.y = (grid.x * 20 + grid.y * -20);

        pos.z = GetZ(pos.y);
        pos.x -= 6400;
        return pos;
    }

    /// <summary>
    /// Offset from an object's anchor cell to the middle of its footprint, which is half the vector
    /// spanning sizeX-1 and sizeY-1 steps. A 2x2 footprint gives (32, 0), and 1x1 gives zero.
    /// </summary>
    public static Vector3 GridSizeToOffset(int sizeX,int sizeY) {
        sizeX--;
        sizeY--;
        Vector3 pos = Vector3.zero;
        pos.x = (sizeX * 32 + sizeY * 32);
        pos.y = (sizeX * 20 + sizeY * -20);
        pos.x *= 0.5f;
        pos.y *= 0.5f;
        return pos;
    }

    /// <summary>
    /// Maps y linearly onto the camera clip range. The map spans y from -4000 to 4000 (200 * 40 /
    /// 2), which maps from z_min to z_max, so y = 0 lands at the midpoint and larger y gives larger
    /// z.
    /// </summary>
    public static float GetZ(float y)
    {
        return z_min + (z_max-z_min) * (0.5f+y/(mapGridY*GridH));
    }

    /// <summary>
    /// Projects the cell's world point to the screen, so pos must already be in screen coordinates.
    /// </summary>
    public static float GetGridDistance(Vector3 pos, int gridX, int gridY)
    {
        Vector3 wp = Vector3.zero;

        wp.x = (gridX * 32 + gridY * 32);
        wp.y = (gridX * 20 + gridY * -20);
        wp.x -= 6400;
        wp = cachedCameraGame.WorldToScreenPoint(wp);

        return Vector3.Distance(pos,wp);
    }

    /// <summary>
    /// Scans all 40,000 cells. Among occupied cells within 128 units (GridW*2) of the screen point,
    /// it keeps the nearest one. On equal distance a later cell replaces the earlier one. It
    /// returns null if none is near, and a multi-cell object is tested at each of its cells.
    /// </summary>
    public static MapObject GetMapObjectFromDistance(Vector3 pos)
    {
        pos.z = 0;
        MapObject selectedObject = null;
        float selectedDistance = 0;

        for (int y = 0; y < mapGridY; ++y)
        {
            for (int x = 0; x < mapGridX; ++x)
            {
                var checkObject = GetCell(x, y).mapObject;
                if (checkObject == null)
                {
                    continue;
                }
                var dist = GetGridDistance(pos,x,y);
                if (dist > GridW*2)
                {
                    continue;
                }
                if (selectedObject != null)
                {
                    if(selectedDistance < dist) continue;
                }
                selectedObject = checkObject;
                selectedDistance = dist;
            }
        }
        return selectedObject;
    }

    public static MapObject GetMapObjectFromGrid(Grid grid)
    {
        return Map.GetCell(grid.x, grid.y).mapObject;
    }

    public static bool IsExistObjectInGrid(Grid grid, List<MapObject> ignoreObjects = null)
    {
        // True when the cell holds any object.
        return (GetMapObjectFromGrid(grid))? true:false;
    }

    /// <summary>
    /// A mutable reference type, so == compares references. Use IsEqual to compare coordinates.
    /// </summary>
    public class Grid
    {
        public int x;
        public int y;

        public Grid()
        {
        }

        public Grid(int _x, int _y)
        {
            x = _x;
            y = _y;
        }

        public Grid(Grid g)
        {
            x = g.x;
            y = g.y;
        }

        public bool isValid
        {
            get
            {
                return x>=0 && y>=0 && x<mapGridX && y<mapGridY;
            }
        }
        public bool IsEqual(Grid b)
        {
            return x == b.x && y == b.y;
        }
    }

    /// <summary>
    /// flag bit 1 is set by CellCreate for occupied cells. Bit 2 is set by BgFlagSetup for blocked
    /// cells and survives CellClear. moveCost is only read while bit 1 is set.
    /// </summary>
    public class MapCell
    {
        public int flag;
        public int moveCost;
        public int itemIndex;
        public MapObject mapObject;
        public MapCell()
        {
        }

        public bool IsMove()
        {
            return (flag & 1) == 0;
        }

        /// <summary>
        /// Blocked cells cost 4096 whatever else is set. Free cells cost 64. Occupied cells use the
        /// cost CellCreate stored.
        /// </summary>
        public int GetMoveCost()
        {
            if ((flag & 2) != 0)
            {
                return 4096;
            }
            if ((flag & 1) == 0)
            {
                return GridW;
            }
            return moveCost;
        }
    }

    public static int GridToIndex(Grid grid)
    {
        // Row-major index, so grid (5,1) is index 205.
        return grid.y * mapGridX + grid.x;
    }

    public static Grid IndexToGrid(int index)
    {
        int x = index % mapGridX;
        int y = index / mapGridX;
        return new Grid(x,y);
    }

    /// <summary>
    /// Holds every object made by CreateObject. It is static, so every lookup, count and pretty
    /// total reads it.
    /// </summary>
    static List<MapObject> mapObjs = new List<MapObject>();

    public static Map GetRoot()
    {
        return sharedInstance;
    }

    public static MapCell GetCell(int gridX, int gridY)
    {
        int index = GridToIndex(new Grid(gridX, gridY));
        return cell[index];
    }

    /// <summary>
    /// When rotate is nonzero the template's width and height are swapped, so a 3x2 item covers 2
    /// columns and 3 rows. Each covered cell gets bit 1 and points to this object, overwriting any
    /// earlier owner. Templates without item info mark nothing.
    /// </summary>
    public static void CellCreate(MapObject mapObject)
    {
        var info = mapObject.itemInfo;
        if(info == null) return;

        int width = (mapObject.rotate == 0 ? info.GridWidth : info.GridHeight);
        int height = (mapObject.rotate == 0 ? info.GridHeight : info.GridWidth);

        Grid tempGrid = new Grid(0,0);
        for (int row = 0; row < height; ++row)
        {
            for (int column = 0; column < width; ++column)
            {
                tempGrid.x = mapObject.mapGrid.x + column;
                tempGrid.y = mapObject.mapGrid.y + row;

                int index = GridToIndex(tempGrid);

                cell[index].flag |= 1;
                // The last decimal digit of map_type picks the cost: 0 gives 4096, 1 gives 64, and
                // anything else gives 1. For example, map_type 21 gives 64.
                int type = info.map_type % 10;
                if (type == 0)
                {
                    cell[index].moveCost = 4096;
                }
                else if (type == 1)
                {
                    cell[index].moveCost = GridW;
                }
                else
                {
                    cell[index].moveCost = 1;
                }
                cell[index].mapObject = mapObject;
            }
        }
    }

    /// <summary>
    /// With null it resets every cell. Otherwise it resets only the cells owned by that object.
    /// Each reset swaps in a new MapCell that keeps bit 2 alone, so MapCell references held
    /// elsewhere go stale.
    /// </summary>
    public static void CellClear(MapObject mapObject)
    {
        Grid grid = new Grid(0,0);
        for (int row = 0; row < mapGridY; ++row)
        {
            for (int column = 0; column < mapGridX; ++column)
            {
                grid.x = column;
                grid.y = row;

                int index = GridToIndex(grid);
                if (mapObject != null)
                {
                    if (mapObject != cell[index].mapObject)
                    {
                        continue;
                    }
                }

                //地形(浮き島かどうか)に反映すべき情報
                int saveFlag = cell[index].flag & 2;
				cell[index] = new MapCell();
                cell[index].flag = saveFlag;
            }
        }
    }

    /// <summary>
    /// Returns a 4-bit mask of the neighbours holding an object with the same id: bit 0 is y-1, bit
    /// 1 is x+1, bit 2 is y+1, and bit 3 is x-1. Same-id neighbours at x+1 and y+1 give 2|4 = 6.
    /// delAction, if given, runs on each match.
    /// </summary>
    public static int GetWayID(int itemID, int gridX, int gridY, Action<MapObject> delAction)
    {
        int[] xPositions = { 0, 1, 0, -1 };
        int[] yPositions = { -1, 0, 1, 0 };

        int number = 0;
        for (int i = 0; i < 4; ++i)
        {
            var mapCell = GetCell(gridX + xPositions[i], gridY + yPositions[i]);
            if (mapCell.mapObject == null)
            {
                continue;
            }
            if (mapCell.mapObject.id != itemID)
            {
                continue;
            }
            number |= (1 << (i & 31));
            if (delAction != null)
            {
                delAction(mapCell.mapObject);
            }
        }
        return number;
    }

    /// <summary>
    /// Uses the same neighbour order as GetWayID and flags matching neighbours to reload, as
    /// RemoveObject does after clearing an object.
    /// </summary>
    public static void ReloadWay(int itemID, int gridX, int gridY)
    {
        int[] xPositions = { 0, 1, 0, -1 };
        int[] yPositions = { -1, 0, 1, 0 };

        for (int i = 0; i < 4; ++i)
        {
            var mapCell = GetCell(gridX + xPositions[i], gridY + yPositions[i]);
            if (mapCell.mapObject == null)
            {
                continue;
            }
            if (mapCell.mapObject.id != itemID)
            {
                continue;
            }
            mapCell.mapObject.reloadFlag = true;
        }
    }

	public static Vector2 GetGate()
	{
        float offset = 64f;
		float x = 0f;
		float y = 0f;

		// The integer Range excludes its maximum, so this picks one of four sides, each equally
		// likely.
		switch(UnityEngine.Random.Range(0, 4))
		{
			case 0: // left
			x = ScrollXMin - offset;
			y = UnityEngine.Random.Range(ScrollYMin, ScrollYMax);
			break;
			case 1: // right
			x = ScrollXMax + offset;
			y = UnityEngine.Random.Range(ScrollYMin, ScrollYMax);
			break;
			case 2:
			x = UnityEngine.Random.Range(ScrollXMin, ScrollXMax);
			y = ScrollYMin - offset;
			break;
			case 3:
			x = UnityEngine.Random.Range(ScrollXMin, ScrollXMax);
			y = ScrollYMax + offset;
			break;
		}

		return new Vector2(x, y);
    }

    public static MapObject[] GetMapObjectFromType(MapObjectInfo.Type type)
    {
        // Each of these filters returns a new array. Later changes to mapObjs do not alter it.
        return mapObjs.Where(p => p.type == type).ToArray();
    }

    public static MapObject[] GetMapObjectFromState(MapObjectPutList.State state)
    {
        return mapObjs.Where(p => p.state == state).ToArray();
    }

    public static MapObject[] GetMapObjectFromTypeAndState(
        MapObjectInfo.Type type, MapObjectPutList.State state)
    {
        return mapObjs.Where(p => p.type == type && p.state == state).ToArray();
    }

    public static MapObject[] GetMapObjectFromID(int itemID)
    {
        MapObject[] objectList = mapObjs.Where(p => p.id == itemID).ToArray();
        return (objectList);
    }

    public static MapObject GetMapObjectFromIndex(int itemIndex)
    {
        // Returns the first object with that itemIndex in list order, or null when there is none.
        MapObject[] objectList = mapObjs.Where(p => p.itemIndex == itemIndex).ToArray();
        if (objectList.Length <= 0)
        {
            return null;
        }
        return objectList[0];
    }

    /// <summary>
    /// House IDs have their low 4 bits masked, so houses 0x1230 through 0x123F all count toward
    /// itemID 0x1230. Other types must match exactly.
    /// </summary>
    public static int GetMapObjectBuildCount(int itemID)
    {
        int count = 0;

        foreach (var mapObject in mapObjs)
        {
            int code;
            if (mapObject.itemInfo.Type == MapObjectInfo.Type.House)
            {
                code = (int)(mapObject.itemInfo.ID & 0xfffffff0);
            }
            else
            {
                code = mapObject.itemInfo.ID;
            }
            if (itemID != code)
            {
                continue;
            }
            count++;
        }
        return count;
    }

    public static bool IsMapOut(Vector3 pos)
    {
        // The bounds are inclusive, so a point exactly on an edge counts as inside.
        return !(Map.ScrollXMin <= pos.x && pos.x <= Map.ScrollXMax
                && Map.ScrollYMin <= pos.y && pos.y <= Map.ScrollYMax);
    }

    public void GetCoinXP(Vector3 worldPosition, int coinValue, int xpValue)
    {
        StartCoroutine(sharedInstance.GetPlay(worldPosition, coinValue, xpValue, 0, 0));
    }
    public void GetCoinXpTicketAndPiece(Vector3 pos, int coin, int xp, int ticket, int ticket_piece)
    {
        StartCoroutine(GetPlay(pos, coin, xp, ticket, ticket_piece));
    }
    /// <summary>
    /// Plays the nonzero rewards in turn, waiting 1.5 s after each one except the ticket piece.
    /// Zero values add no delay. For example, coin 10, xp 0 and ticket 1 show coins at 0 s and the
    /// ticket at 1.5 s.
    /// </summary>
    IEnumerator GetPlay(Vector3 worldPosition, int coinValue, int xpValue, int ticketValue, int ticketPieceValue)
    {
        if (coinValue != 0)
        {
            StartCoroutine(sharedInstance.GetEffect(sharedInstance.coinPrefab, worldPosition, coinValue));
            yield return new
            WaitForSeconds(1.5f);
        }
        if (xpValue != 0)
        {
            StartCoroutine(sharedInstance.GetEffect(sharedInstance.xpPrefab, worldPosition, xpValue));
            yield return new
            WaitForSeconds(1.5f);
        }

        if (ticketValue != 0) {
            StartCoroutine(GetEffect(getTicketPrefab, worldPosition, ticketValue));
            yield return new
            WaitForSeconds(1.5f);
        }
        if (ticketPieceValue != 0) {
            StartCoroutine(GetEffect(getMagPrefab, worldPosition, ticketPieceValue));
        }
    }

    /// <summary>
    /// Spawns the popup at z 10 with text "+n" for positive values, or the plain number for zero
    /// and negatives ("-3"). It rises 64 units over 3 s at a constant rate while EffectFade runs
    /// alongside, then it is destroyed. The prefab needs a child named "Label" with a UILabel.
    /// </summary>
    IEnumerator GetEffect(GameObject obj, Vector3 pos, int val)
    {
        var prefab = Instantiate(obj) as GameObject;
        prefab.transform.parent = sharedInstance.transform;
        prefab.transform.localPosition = new Vector3(pos.x,pos.y,10);
        var sysLabel = prefab.transform.Find("Label").GetComponent<UILabel>();
        if (val > 0)
        {
            sysLabel.text = "+" + val;
        } else
        {
            sysLabel.text = "" + val;
        }

        float sx = pos.x;
        float sy = pos.y;
        float ex = pos.x;
        float ey = pos.y + 64;
        float time = 3;
        float starttime = Time.time;
        float endtime = Time.time + time;
        StartCoroutine(EffectFade(prefab,endtime,time));
        while(Time.time < endtime)
        {
            float now = Time.time - starttime;
            float rate = now / time;
            float x = sx + (ex-sx) * rate;
            float y = sy + (ey-sy) * rate;
            prefab.transform.localPosition = new Vector3(x,y,10);
            yield return null;
        }
        Destroy(prefab);
    }

    IEnumerator EffectFade(GameObject go,float endTime,float time)
    {
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
        if(widgets.Length <= 0) yield break;
        // The widgets stay opaque for the first two thirds and fade out over the last third. For a
        // 3 s effect that means a wait of 2 s, then alpha going from 1 to 0 between 2 and 3 s.
        time /= 3f;
        yield return new WaitForSeconds(time*2);
        float startTime = Time.time;
        while(Time.time < endTime)
        {
            // GetEffect may destroy the object first, so the loop stops once it is gone.
            if(!go) yield break;
            float now = Time.time - startTime;
            float rate = 1f - now / time;
            foreach(var w in widgets) {
                w.color = new Color(w.color.r, w.color.g, w.color.b, rate);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Reallocates a zeroed array and adds every listed object, so totals always reflect a full
    /// recount.
    /// </summary>
    public static void PrettyElementSet()
    {
        prettyValue = new int[PrettyKind];
        foreach (var mapObject in mapObjs)
        {
            PrettyValueAdd(mapObject);
        }
    }
    public static bool PrettyValueCheck(MapObject obj)
    {
        if (obj.state == MapObjectPutList.State.Building)
        {
            return false;
        }
        if (obj.state == MapObjectPutList.State.BuildCompletion)
        {
            return false;
        }
        return true;
    }

    public static void PrettyValueAdd(MapObject obj)
    {
        if(PrettyValueCheck(obj) == false) return;

        int val = obj.itemInfo.pretty_value;
        int type = obj.itemInfo.pretty_type;
        // The value always goes into total slot 0 and also into its own type slot. Value 5 of type
        // 3 raises slots 3 and 0 by 5.
        if(type != 0) prettyValue[type] += val;
        prettyValue[0] += val;
    }

    public static void PrettyValueSub(MapObject obj)
    {
        // Uses the same state filter as PrettyValueAdd. A removal only balances an earlier add if
        // the object's state has not moved into or out of the building states in between.
        if(PrettyValueCheck(obj) == false) return;

        int val = obj.itemInfo.pretty_value;
        int type = obj.itemInfo.pretty_type;
        if (type != 0) prettyValue[type] -= val;
        prettyValue[0] -= val;
    }

    public static int GetPrettyValue(int type)
    {
        return prettyValue[type];
    }

    public void EffectCoinGet(Vector3 pos)
    {
        StartCoroutine(sharedInstance.EffectCoinGetEX(pos));
    }

    /// <summary>
    /// Waits for the child "coin_get" Animation to stop before destroying the popup. If it is not
    /// playing on the first check, the popup is destroyed immediately.
    /// </summary>
    IEnumerator EffectCoinGetEX(Vector3 pos)
    {
        var prefab = Instantiate(sharedInstance.effectCoinGet) as GameObject;
        prefab.transform.parent = sharedInstance.transform;
        prefab.transform.localPosition = new Vector3(pos.x,pos.y,10);
        var anm = prefab.transform.Find("coin_get").GetComponent<Animation>();
        while(anm.isPlaying) {
            yield return null;
        }
        Destroy(prefab);
        yield break;
    }

    public GameObject coinPrefab;
    public GameObject xpPrefab;
    public GameObject getTicketPrefab;
    public GameObject getMagPrefab;

    public GameObject worldSelectPrefab;
    /// <summary>
    /// Turns CameraController.bFlag off, then spawns the world select prefab at z -10 and passes
    /// the callback to its Init.
    /// </summary>
    public static void WorldSelectOpen(Action finishedCallback = null)
    {
        CameraController.bFlag = false;
        var tmpObj = (GameObject)Instantiate(sharedInstance.worldSelectPrefab);
        tmpObj.transform.localPosition = new Vector3(0,0,-10);
        tmpObj.GetComponent<WorldSelect>().Init(finishedCallback);
    }

    ///////////////////////////////////////////////////// マップデータ構造
    public static MapCell[] cell;
    public TextAsset[] BgFlagList;
}
