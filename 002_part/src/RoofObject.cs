/*
 * Keeps a roof model in step with a map object. Open attaches a RoofObject under a parent, and
 * LateUpdate compares the map object's decoration ID, or a default for its object ID, and its
 * rotation with the values last built. On a change it destroys the old models and loads the roof
 * asset asynchronously. It then instantiates the asset twice: a front copy under the map object
 * and a back copy under the Roof node of the map object's second child. While a load is pending,
 * bLoading stops further checks.
 */
using UnityEngine;
using Talrora;

public class RoofObject : MonoBehaviour {
	/// <summary>
	/// itemID and rotate hold the values last requested. Open sets itemID to -1 so that the first
	/// LateUpdate always builds.
	/// </summary>
	public	int		itemID	= 0;
	public	int		rotate	= 0;
	public	MapObject	mapObject = null;

	// 3Dモデル.
	private	GameObject	roofModel	= null;

	// 奥の3Dモデル.
	private	GameObject	backRoofModel	= null;

	// ロード中.
	private	bool	bLoading	= false;

	/// <summary>
	/// 更新.
	/// </summary>
	private void LateUpdate()
	{
		if(mapObject == null)
		{
			return;
		}

		if(bLoading == true)
		{
			return;
		}

		int id;
		// A decorationId of zero falls back to GetDefaultID for the map object's ID.
		if(mapObject.putData.decorationId == 0) {
			id = GetDefaultID(mapObject.id);
		} else {
			id = (int)mapObject.putData.decorationId;
		}

		int rot = mapObject.rotate;

		// A change in either the ID or the rotation triggers a rebuild. Both are stored before
		// loading, so the same values are not requested again while the load runs.
		if((itemID != id) || (rotate != rot)) {
			// 変更チェック
			itemID	= id;
			rotate	= rot;

			// 作り直す場合は、古い屋根は破棄する.
			if(roofModel != null)
			{
				Destroy(roofModel);
			}
			if(backRoofModel != null)
			{
				Destroy(backRoofModel);
			}

			// 読み込みパスを行う.
			string	roofId	= GetFilePath(itemID);
			string	assetPath	= roofId + ClientDefine.AssetBundleExtension;
			bLoading	= true;
			TalroraApp.SharedInstance.MapAssetManager.Load(assetPath, delegate (Object bundle, bool IsError) {
				// Cleared first, so every return path below ends the loading state.
				this.bLoading	= false;
				
				if((IsError==true) || (bundle==null)) {
					return;
				}

				// 存在をチェック.
				if(!this)
				{
					return;
				}
				
				// 生成して、データの内容で更新する.
                GameObject g = (GameObject)Instantiate(bundle);
				roofModel = g;

				// 親の設定を行う.
				g.transform.parent = mapObject.transform;
				// The front copy sits 5 units forward and the back copy 5 units back, so the two
				// copies straddle the building.
				g.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);	// 手前に持ってくる.
				g.transform.localScale = Vector3.one;

				// 当たりは手前の屋根から持ってくる.
				g.transform.GetChild(1).localScale	= Vector3.zero;

				SetLayerRecursively(g, (int)ClientDefine.Layer.CameraGame);

				GameObject otherRoofModel	= (GameObject)Instantiate(bundle);
				backRoofModel	= otherRoofModel;

				// The back copy depends on the map object having a second child with a Roof node.
				otherRoofModel.transform.parent	= mapObject.transform.GetChild(1).Find("Roof");
				
				otherRoofModel.transform.localPosition	= new Vector3(0.0f, 0.0f, 5.0f);	// 奥に押し出す.
				otherRoofModel.transform.localScale		= Vector3.one;
				
				// 当たりは手前の屋根から持ってくる.
				otherRoofModel.transform.GetChild(0).localScale	= Vector3.zero;
					
				SetLayerRecursively(otherRoofModel, (int)ClientDefine.Layer.CameraGame);
			});
		}
	}

	// ====================================================

	// -------------------
	// レイヤーを全部同じにする.
	// -------------------
	private void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;	// 同じレイヤーのハズ.

		foreach(Transform childTrans in go.transform)
		{
			SetLayerRecursively(childTrans.gameObject, layer);
		}
	}

	// -------------------
	// 屋根の生成.
	// -------------------
	public static void Open(Transform parent, MapObject _mapObject)
	{
		GameObject g		= new GameObject();
		g.transform.parent	= parent;
		g.transform.localPosition	= new Vector3(0.0f, 0.0f, 1.0f);	// 手前に弾く.
		g.layer				= 9;
		g.name				= "RoofObject";

		RoofObject roof	=	g.AddComponent("RoofObject") as RoofObject;
		roof.mapObject		= _mapObject;
		// No real roof ID is -1, so the first LateUpdate comparison always differs and builds the
		// roof.
		roof.itemID			= -1;
	}

	// -------------------
	// デフォルトの屋根IDを取得
	// -------------------
	public static int GetDefaultID(int itemID)
	{
		// Only these two object IDs have a default roof; every other ID returns 0.
		if(itemID == 1310720)
		{
        	return	1376256;
		}
		else if(itemID == 1310721)
		{
			return 1380353;
		}
		else
		{
			return	0;
		}
	}

	// -------------------
	// IDで指定した屋根Assetのファイル名を取得.
	// -------------------
	public static string GetFilePath(int roofID)
	{
		// The mask clears the fourth hex digit from the right and the result is formatted as eight
		// uppercase hex digits. For example, 0x12345678 gives 12340678.
		return ((int)(roofID & 0xFFFF0FFFL)).ToString("X8");
	}
}
