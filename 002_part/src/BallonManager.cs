/*
 * Creates clickable balloon markers on the map, each an empty "balloon" GameObject placed under a
 * caller's parent with one prefab copy attached below it. Each static creator wires the prefab's
 * UIButtonMessage, so a click sends the function name `func` to the GameObject `tget`. The prefabs
 * are read through the static `instance`, so a manager must have run Awake before any creator is
 * called. The grow-flower variant is deferred: a coroutine waits until Start's asynchronous bundle
 * load has produced the thumbnail atlas, then builds the prefab. All creators except CreateAirship
 * return null outside the "Scene_GameMain" scene.
 */
using UnityEngine;
using System.Collections;

/**
 * ★吹き出しマネージャ.
 */
public class BallonManager : MonoBehaviour {
    public GameObject ballonPrefab = null;
    public GameObject ballonShopSalesPrefab = null;
    public GameObject ballonCharacterPrefab = null;
    public GameObject ballonRoofPrefab = null;
    public GameObject ballonAirShipPrefab = null;

    /// <summary>
    /// Stays null until the load callback in Start succeeds; CreateGrowFlowerObject_ polls it every
    /// frame and builds nothing before it is set.
    /// </summary>
    GameObject thmAtlas = null;

    // ★吹き出しのタイプ
    public enum Type {
        Field = 0, // ★吹き出しデフォルト
        ShopSales, // お店開店
        Character, // キャラクターパネル
    }

    // インスタンスメンバ.
    public static BallonManager instance = null;
	
    void Awake() {
        // インスタンスを登録する.
        if (instance == null) {
            // The first manager to wake becomes the shared instance; any later copy destroys its
            // own GameObject.
            instance = this;
        } else {
            Destroy(this.gameObject);
        }
    }

    /**
     * 開始.
     */
    void Start() {
        // サムネイルのAtlasを読み込む
        TalroraApp.SharedInstance.MapAssetManager.Load( "Thm_Gardening_Atlas" + Talrora.ClientDefine.AssetBundleExtension, (bundle, IsError) => {
            // On a load error or a null bundle the atlas stays null, and any pending grow-flower
            // coroutines keep waiting.
            if ( IsError || bundle == null) return;
            
            //ボール生成    
            this.thmAtlas = Instantiate(bundle) as GameObject;
            // Parenting the atlas copy under the manager ties its lifetime to the manager's
            // GameObject.
            this.thmAtlas.transform.parent = this.transform;
        });
    }

    /**
     * ★吹き出しを生成する.
     */
    #region Create Balloon
    public static GameObject CreateBallon(Transform parent, Vector3 localPosition) {
        // Nested initializers run in order, so the parent is set before localPosition, and the
        // position is then relative to the new parent.
        return new GameObject() {
            name = "balloon",
            layer = 9,
            transform = { parent = parent, localPosition = localPosition }
        };
    }
    #endregion
    
    #region グロー成長中
    public static GameObject CreateGrowFlower(Transform parent, Vector3 localPosition, GameObject tget, string func, int itemID)
    {
        // Returning null here means callers must handle a missing balloon.
        if (Application.loadedLevelName != "Scene_GameMain") return null;

        var balloon = CreateBallon(parent, localPosition);
        // The empty balloon is returned at once, while its prefab child is only attached once the
        // atlas is ready, possibly several frames later.
        BallonManager.instance.CreateGrowFlowerObject(balloon.transform, tget, func, itemID);
        return balloon;
    }

    void CreateGrowFlowerObject(Transform parent, GameObject tget, string func, int itemID) {
        this.StartCoroutine(BallonManager.instance.CreateGrowFlowerObject_(parent, tget, func, itemID));
    }

    IEnumerator CreateGrowFlowerObject_(Transform parent, GameObject tget, string func, int itemID) {
        // Waits one frame per pass until Start's load callback has stored the atlas.
        while (null == this.thmAtlas) {
            yield return null;
        }

        // ボールのプレハブをインスタンス化する
        GameObject prefab = Instantiate(ballonPrefab) as GameObject;
        prefab.transform.parent = parent;
        prefab.transform.localPosition = Vector3.zero;
        // The prefab must contain a child named "thmbnail" with a UISprite on it.
        UISprite sprite = prefab.transform.Find("thmbnail").GetComponent<UISprite>();
        sprite.atlas = this.thmAtlas.GetComponent<UIAtlas>();
        // The sprite name is the id as 8 uppercase hex digits plus "_th"; for example, item 255
        // gives "000000FF_th".
        sprite.spriteName = itemID.ToString("X8") + "_th";

        UIButtonMessage msg = prefab.GetComponent<UIButtonMessage>();
        // A click on the prefab sends `func` as a message to `tget`.
        msg.target = tget;
        msg.functionName = func;
    }
    #endregion

    #region ショップ開店中
    public static GameObject CreateShopSales(Transform parent, Vector3 localPosition, GameObject tget, string func)
    {
        if (Application.loadedLevelName != "Scene_GameMain") return null;

        var balloon = CreateBallon(parent, localPosition);
        GameObject prefab = Instantiate(instance.ballonShopSalesPrefab) as GameObject;
        prefab.transform.parent = balloon.transform;
        prefab.transform.localPosition = Vector3.zero;
        UIButtonMessage msg = prefab.GetComponent<UIButtonMessage>();
        msg.target = tget;
        msg.functionName = func;
        return balloon;
    }
    #endregion

    #region 屋根
    public static GameObject CreateRoof(Transform parent, Vector3 localPosition, GameObject tget, string func)
    {
        if (Application.loadedLevelName != "Scene_GameMain") return null;

        var balloon = CreateBallon(parent, localPosition);
        GameObject prefab = Instantiate(instance.ballonRoofPrefab) as GameObject;
        prefab.transform.parent = balloon.transform;
        prefab.transform.localPosition = Vector3.zero;
        UIButtonMessage msg = prefab.GetComponent<UIButtonMessage>();
        msg.target = tget;
        msg.functionName = func;
        return balloon;
    }
    #endregion

    #region 飛行船
    /// <summary>
    /// Builds the airship balloon in any scene; apart from that, the steps match CreateShopSales.
    /// </summary>
    public static GameObject CreateAirship(Transform parent, Vector3 localPosition, GameObject tget, string func)
    {

        var balloon = CreateBallon(parent, localPosition);
        GameObject prefab = Instantiate(instance.ballonAirShipPrefab) as GameObject;
        prefab.transform.parent = balloon.transform;
        prefab.transform.localPosition = Vector3.zero;
        UIButtonMessage msg = prefab.GetComponent<UIButtonMessage>();
        msg.target = tget;
        msg.functionName = func;
        return balloon;
    }
    #endregion
    
    #region キャラクターパネル
    public static GameObject CreateCharacter(Transform parent, Vector3 localPosition, GameObject tget, string func)
    {

        // Returns null while the tutorial flag is set, before the scene check.
        if (TutorialCompletion.PlayFlag()) return null;
        if (Application.loadedLevelName != "Scene_GameMain") return null;

        var balloon = CreateBallon(parent, localPosition);
        GameObject prefab = Instantiate(instance.ballonCharacterPrefab) as GameObject;
        prefab.transform.parent = balloon.transform;
        prefab.transform.localPosition = Vector3.zero;
        // In this prefab the button sits on a child named "balloon", not on the root.
        UIButtonMessage msg = prefab.transform.Find("balloon").GetComponent<UIButtonMessage>();
        msg.target = tget;
        msg.functionName = func;
        return balloon;
    }
    #endregion
}
