/*
 * Shows a flower model under a map object, picking a stage from the map object's state and growth
 * time rate on each LateUpdate. When the stage changes, it destroys the old model and loads the
 * matching asset bundle asynchronously. It then parents the new instance to this object and sets
 * its layer. Open creates the host object and links the map object.
 */
using UnityEngine;
using Talrora;

/// <summary>
/// フラワーオブジェクト
/// </summary>
public class FlowerObject : MonoBehaviour
{
	public enum State
	{
		None,
		Seed,
		Bud,
		Grow,
		Dead
	}

	public int itemID;
	public MapObject mapObject;

	//花のモデル
	private GameObject flowerModel;
	//ロード中かどうか
	bool bLoading;
	//現在の状態
	public State state;

	/// <summary>
	/// Runs after other updates each frame. It skips while no map object is linked or while a load
	/// is pending, so only one load is in flight at a time.
	/// </summary>
	void LateUpdate()
	{
		if(mapObject == null)
		{
			return;
		}
		if(bLoading)
		{
			return;
		}

		//花の状態をみる
		State setState = State.None;
		if(mapObject.state == MapObjectPutList.State.GrowFlower)
		{
			// A time rate below 0.2 shows the first stage; for example, 0.1 gives Seed and 0.5
			// gives Bud.
			if(mapObject.GetTimeRate() < 0.2f)
			{
				setState = State.Seed;
			}
			else
			{
				setState = State.Bud;
			}
		}
		else if(mapObject.state == MapObjectPutList.State.BlowFlower)
		{
			setState = State.Grow;
		}
		else if(mapObject.state == MapObjectPutList.State.DeadFlower)
		{
			setState = State.Dead;
		}

		//状態が変わったかチェック
		if(state == setState)
		{
			return;
		}

		//以前のモデルを削除
		state = setState;
		if(flowerModel != null)
		{
			GameObject.Destroy(flowerModel);
		}

		//アセットの読み込み
		string flowerName = string.Empty;
		switch (state)
		{
		case State.Seed:
			flowerName = "0011tane";
			break;
		case State.Bud:
			flowerName = "0011me";
			break;
		case State.Grow:
			// Formats the id as eight uppercase hex digits, so 255 becomes "000000FF".
			flowerName = mapObject.putData.flowerId.ToString("X8");
			break;
		case State.Dead:
			flowerName = "0011kare";
			break;
		// None leaves the old model destroyed and loads nothing.
		default:
			return;
		}
		//※ロード中にオブジェクトが削除されるとnullになって落ちるので、ロード中を管理パラメータで保持
		bLoading = true;
		TalroraApp.SharedInstance.MapAssetManager.Load(flowerName + ClientDefine.AssetBundleExtension, (bundle,IsError) => {
			// The flag is cleared on every completion, including errors, but a failed load is not
			// retried while the stage stays the same, because state was already updated.
			bLoading=false;
			if( IsError || bundle == null)
			{
				return;
			}
			//オブジェクトが消失したら終了
			if( ! this)
			{
				return;
			}
			flowerModel = (GameObject)GameObject.Instantiate( bundle );
			flowerModel.transform.parent = this.gameObject.transform;
			flowerModel.transform.localPosition = Vector3.zero;
			flowerModel.transform.localScale = Vector3.one;
			SetLayerRecursively(flowerModel, (int)ClientDefine.Layer.FlowerObject);
		});
	}
	/// <summary>
	/// Sets the layer on the object and then, depth first, on every descendant.
	/// </summary>
	private void SetLayerRecursively(GameObject go,int layer)
	{
		go.layer = layer;
		foreach (Transform t in go.transform)
		{
			SetLayerRecursively(t.gameObject, layer);
		}
	}
	/// <summary>
	/// Places the host one unit along the parent's local z axis and sets itemID to -1.
	/// </summary>
	static public void Open(Transform parent, MapObject _mapObject )
	{
		GameObject go = new GameObject();
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(0,0,1);
		go.layer = (int)ClientDefine.Layer.FlowerObject;
		go.name = "FlowerObject";

		FlowerObject flowerObject = go.AddComponent("FlowerObject") as FlowerObject;
		flowerObject.mapObject = _mapObject;
		flowerObject.itemID = -1;
	}


}
