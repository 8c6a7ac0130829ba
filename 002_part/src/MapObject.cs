/*
 * Drives one placed map object from its put record, which holds its grid position, rotation, state
 * and timers, and from its template record. Each LateUpdate first runs Lifecycle, which moves the
 * state on once endTime passes, using server time. Then, when the state has changed, it rebuilds
 * the model and balloon icon. Model loads from all map objects go through the static loadingFlag,
 * so only one bundle loads at a time. SelectObject handles taps, and its name is passed to the
 * balloon icons. It sends a server request for each collect, harvest or dump action.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using Talrora.Net;

public class MapObject : MonoBehaviour
{
	private GameObject mapIcon;

	
	public int id { get; private set; }
	/// <summary>
	/// Starts at (-1,-1) so that the first real grid assigned in Init differs and gets copied into
	/// putData.
	/// </summary>
	private Map.Grid _grid = new Map.Grid(-1,-1);
	public Map.Grid mapGrid {
		get { return _grid; }
		set {
			// Writes to putData only when the grid really changes, so _put_data must already be
			// set when a different grid is assigned.
			if ( !_grid.IsEqual( value ) ) {
				_grid = value;
				putData.gridX = _grid.x;
				putData.gridY = _grid.y;
			}
		}
	}

	/// <summary>
	/// 0 means unrotated. Any other value swaps the footprint's width and height, and
	/// GetLocalPosition uses it as a child index, so in practice it is 0 or 1.
	/// </summary>
	public int rotate {
		get { return putData.rotate; }
		set { putData.rotate = value; }
	}
	public int world {
		get { return putData.world; }
		set { putData.world = value; }
	}
	public int itemIndex { get { return putData.itemIndex; } }
	
	public GameObject modelGo { get; protected set; }

	private MapObjectParam param;

	private MapObjectInfo.Item _template_data;
	public MapObjectInfo.Item itemInfo;
	public MapObjectInfo.Item templateData { get { return _template_data; } }

	private MapObjectPutList.Item _put_data;
	public MapObjectPutList.Item putData { get { return _put_data; } }
	public MapObjectPutList.State state {
		get { return (MapObjectPutList.State)putData.state; }
		set { putData.state = (int)value; }
	}

	public MapObjectInfo.Type type { get { return itemInfo.Type; } }

	public long startTime {
		get { return putData.startTime; }
		set { putData.startTime = value; }
	}
	public long endTime {
		get { return putData.endTime; }
		set { putData.endTime = value; }
	}
	public long deadTime {
		get { return putData.deadTime; }
		set { putData.deadTime = value; }
	}

	public bool reloadFlag;
	/// <summary>
	/// The state the current model and icon were built for; -1 matches no state, so it forces a
	/// rebuild.
	/// </summary>
	private int localState = -1;

	public bool isTemporary { get; private set; }
	/// <summary>
	/// _put_data is assigned before mapGrid because the mapGrid setter writes into putData.
	/// </summary>
	public virtual void Init( MapObjectPutList.Item _putData )
	{
		id = _putData.templateId;
		_template_data = MapObjectInfo.GetItemFromID( id );
		itemInfo = _template_data;
		_put_data = _putData;
		mapGrid = new Map.Grid( _putData.gridX, _putData.gridY );

		Retransform();

		if ( itemInfo.Type == MapObjectInfo.Type.Planter ) {
			FlowerObject.Open( gameObject.transform, this );
		}
	}

	/// <summary>
	/// Switches to a new template, and starts a construction timer if it has a build time, or else
	/// a sale timer if it is a shop. For example, a BuildTime of 60 at server time 1000 gives
	/// endTime 1060 and the Building state. reloadFlag makes LateUpdate rebuild the model even when
	/// the state value is unchanged.
	/// </summary>
	public void Rankup( int _id )
	{
		id = _id;
		putData.templateId = _id;
		_template_data = MapObjectInfo.GetItemFromID( _id );
		itemInfo = _template_data;
		if ( itemInfo.BuildTime > 0 ) {
			SoundPlayer.PlaySE( SoundPlayer.SE.CONSTRUCTION );
			startTime = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			endTime = startTime + itemInfo.BuildTime;
			state = MapObjectPutList.State.Building;
		} else if( itemInfo.Type == MapObjectInfo.Type.Shop ) {
			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_SELECT );
			startTime = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			endTime = startTime + itemInfo.get_time;
			state = MapObjectPutList.State.ShopSale;
		}

		reloadFlag = true;
	}

	private void SetLayerRecursively( GameObject go, int layer )
	{
		go.layer = layer;
		foreach ( Transform child in go.transform ) {
			SetLayerRecursively( child.gameObject, layer );
		}
	}

	/// <summary>
	/// Rotation swaps the footprint: a 2-by-3 template with rotate 1 is placed as 3 wide and 2
	/// high. The grid origin plus the footprint offset gives the position, and z is derived from y.
	/// </summary>
	public void Retransform()
	{

		var itemSize = new Vector2(
			rotate == 0 ? templateData.GridWidth : templateData.GridHeight,
			rotate == 0 ? templateData.GridHeight : templateData.GridWidth );
		var pos = Map.GridToWorld( mapGrid ) + Map.GridSizeToOffset( (int)itemSize.x, (int)itemSize.y );
		pos.z = Map.GetZ( pos.y );
		gameObject.transform.localPosition = pos;
	}

	void LateUpdate()
	{
		// Lifecycle runs first, so a timer that expires this frame rebuilds the model in the same
		// frame.
		Lifecycle();

		if ( reloadFlag ) {
			localState = -1;
			reloadFlag = false;
		}
		
		if ( localState == putData.state )
			return;

		localState = putData.state;

		if( mapIcon != null )
		{
			Destroy( mapIcon );
		}
		
		// State checks come before the type checks, so a house or airship under construction shows
		// the scaffold model and no balloon.
		if ( state == MapObjectPutList.State.Building ) {
			
			// Building and BuildCompletion both load the scaffold without activeFlag, so none of
			// its children are switched on or off.
			StartCoroutine( LoadBaseModel( "bld00" ) );
		} else if ( state == MapObjectPutList.State.BuildCompletion ) {

			StartCoroutine( LoadBaseModel( "bld00" ) );
		} else if ( state == MapObjectPutList.State.GrowFlower ) {

			StartCoroutine(LoadBaseModel( templateData.File, true) );

		} else if ( state == MapObjectPutList.State.BlowFlower ) {

			StartCoroutine(LoadBaseModel( templateData.File, true) );
			mapIcon = BallonManager.CreateGrowFlower( gameObject.transform, new Vector3( 0f, 64f, -20f ), gameObject, "SelectObject", putData.flowerId );
		} else if ( state == MapObjectPutList.State.DeadFlower ) {
			
			StartCoroutine(LoadBaseModel( templateData.File, true) );

		} else if ( state == MapObjectPutList.State.ShopSales ) {

			StartCoroutine(LoadBaseModel( templateData.File, true) );
			mapIcon = BallonManager.CreateShopSales( gameObject.transform, new Vector3( 0f, 128f, -20f ), gameObject, "SelectObject" );
		} else if ( itemInfo.Type == MapObjectInfo.Type.House ) {

			// During the tutorial no roof balloon is made; otherwise one appears until the first
			// house tap sets bHouseTap.
			if( TutorialCompletion.PlayFlag() )
			{
			} else if( !SaveDataManager.SaveData.bHouseTap ) {
				mapIcon = BallonManager.CreateRoof( gameObject.transform, new Vector3( 0f, 128f, -20f ), gameObject, "SelectObject" );
			}
			
			StartCoroutine( LoadBaseModel( templateData.File, true ) );

		} else if ( id == (int)ServerDefine.OBJECT_AIRSHIP_ID ) {

			StartCoroutine( LoadBaseModel( templateData.File, true ) );
			mapIcon = BallonManager.CreateAirship( gameObject.transform, new Vector3( 0f, 128f, -20f ), gameObject, "SelectObject" );
		} else {
			
			StartCoroutine( LoadBaseModel( templateData.File, true ) );

		}
	}

	private string GetBaseModelPath()
	{
		return rotate == 0 ? templateData.File : templateData.File + "_R";
	}

	IEnumerator LoadBaseModel( string path, bool activeFlag = false )
	{
		// loadingFlag is static and is cleared only in the load callback, so objects load their
		// models one at a time across the whole map.
		while ( loadingFlag ) {
			yield return null;
		}
		loadingFlag = true;
		loadingCount++;
		// After 16 loads, each further load waits one extra frame; OnDisable hands the flag back
		// if the object goes during it.
		if ( loadingCount > 16 ) {
			waitingLoadFrame = true;
			yield return null;
			waitingLoadFrame = false;
		}

		// Any previous model is removed before loading, so a state change never leaves two models
		// in place.
		if ( modelGo != null ) {
			Destroy( modelGo );
		}

		TalroraApp.SharedInstance.MapAssetManager.Load( path + ClientDefine.AssetBundleExtension, ( bundle, IsError ) => {
			loadingFlag = false;
			if ( IsError || bundle == null ) {
				return;
			}
			if ( this == null ) {//読み込み中に破棄されることがある
				return;
			}

			modelGo = (GameObject)Instantiate( bundle );
			// Setting Transform.parent keeps the world position, so the prefab's local position is
			// saved first and restored after parenting. The x scale of -1 mirrors the model.
			var pos = modelGo.transform.localPosition;
			modelGo.transform.parent = gameObject.transform;
			modelGo.transform.localPosition = pos;
			modelGo.transform.localScale = new Vector3( -1f, 1f, 1f );

			SetLayerRecursively( modelGo, 9 );//カメラ判定を行わせないため

			Retransform();

			if ( activeFlag ) {
				// Integer division picks map_type values 10 to 19. Those objects show the child
				// named after their way id, for example File_3 for way id 3, or plain File when it
				// is 0.
				if ( itemInfo.map_type / 10 == 1 ) {
					//同期して動かしたいオブジェクトはWayIDで判定
					int wayID = Map.GetWayID( putData.templateId, putData.gridX, putData.gridY, (obj) => {
					} );

					if ( wayID == 0 ) {
						SetActiveName( modelGo, templateData.File );
					} else {
						SetActiveName( modelGo, templateData.File + "_" + wayID.ToString( "0" ) );
					}
				} else {
					// The other objects show the child for their rotation, either File or File_R.
					SetActiveName( modelGo, GetBaseModelPath() );
				}
			}
			// A house's own model (not the construction scaffold) first hides every child ("null"
			// matches none), then shows the right one once the roof has loaded.
			if ( activeFlag && itemInfo.Type == MapObjectInfo.Type.House ) {
				SetActiveName( modelGo, "null" );
				LoadRoofModel( modelGo, (int)putData.decorationId );
			}
			// Kept for ShopAnimePlay, which picks its animation names from it.
			param = modelGo.GetComponentInChildren<MapObjectParam>();
		});
	}

	/// <summary>
	/// A roofID of 0 falls back to the template's default roof, which is itself 0 for templates
	/// GetRoofDefaultID does not list.
	/// </summary>
	private void LoadRoofModel( GameObject itemModel, int roofID )
	{
		int id;
		if ( roofID == 0 ) {
			id = GetRoofDefaultID( this.id );
		} else {
			id = roofID;
		}

		TalroraApp.SharedInstance.MapAssetManager.Load( GetRoofFilePath( id ) + ClientDefine.AssetBundleExtension, ( bundle, IsError ) => {
			if ( IsError || bundle == null ) {
				return;
			}
			if ( this == null ) {//読み込み中に破棄されることがある
				return;
			}
			
			var obj = (GameObject)Instantiate( bundle );
			
			SetLayerRecursively( obj, 9 );
			// The roof prefab holds one child per orientation. The child that does not match the
			// rotation is destroyed, and the roof goes under the model's matching Roof node.
			if ( rotate == 0 ) {
				obj.transform.parent = itemModel.transform.GetChild( 0 ).Find( "Roof" );
				obj.transform.localPosition = new Vector3( 0f, 0f, -5f );
				obj.transform.localScale = Vector3.one;
				
				Destroy(obj.transform.GetChild(1).gameObject);
				
			} else {
				obj.transform.parent = itemModel.transform.GetChild( 1 ).Find( "Roof" );
				obj.transform.localPosition = new Vector3( 0f, 0f, 5f );
				obj.transform.localScale = Vector3.one;
				
				Destroy(obj.transform.GetChild(0).gameObject);
			}

			SetActiveName( itemModel, GetBaseModelPath() );//屋根デフォルトの表示
		});
	}

	public static string GetObjectPath( MapObjectInfo.Item info, int rotateFlag )
	{
		// Same naming as GetBaseModelPath, but for any template and rotation.
		return rotateFlag == 0 ? info.File : info.File + "_R";
	}

	/// <summary>
	/// Only direct children are checked: one whose name matches exactly is activated and every
	/// other child is deactivated, so a name that matches none hides them all.
	/// </summary>
	public static void SetActiveName( GameObject obj, string name )
	{
		foreach ( Transform child in obj.transform ) {
			if ( child.gameObject.name == name ) {
				child.gameObject.SetActiveRecursively( true );
			} else {
				child.gameObject.SetActiveRecursively( false );
			}
		}
	}

	/// <summary>
	/// Shared by every MapObject; true while some object's bundle load is in flight.
	/// </summary>
	static public bool loadingFlag = false;
	static public int loadingCount = 0;
	/// <summary>
	/// True only while LoadBaseModel sits in its extra frame holding loadingFlag.
	/// </summary>
	private bool waitingLoadFrame;

	/// <summary>
	/// Disabling or destroying stops LoadBaseModel; one stopped in its extra frame would keep
	/// loadingFlag and block every later load, so the flag is freed and the model reloads on enable.
	/// </summary>
	void OnDisable()
	{
		if ( waitingLoadFrame ) {
			waitingLoadFrame = false;
			loadingFlag = false;
			reloadFlag = true;
		}
	}

	/// <summary>
	/// Returns true only when it changed the state. While endTime is still ahead it does nothing,
	/// and states with no transition return false every frame.
	/// </summary>
	bool Lifecycle()
	{
		if ( putData.endTime > (long)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime() ) {
			return false;
		}

		// During the tutorial, BuildCompletion finishes like Building.
		if ( TutorialCompletion.PlayFlag() && state == MapObjectPutList.State.BuildCompletion ) {
			state = MapObjectPutList.State.Building;
		}

		if ( state == MapObjectPutList.State.Building ) {
			// In a friend's town, construction is never completed or reported.
			if( Application.loadedLevelName == "Scene_FriendTown" ) {
				return false;
			}
			var reqEndSetObject = (Talrora.Net.ReqEndSetObject)TalroraNetCommand.REQ_END_SET_OBJECT.ToRequest();
			reqEndSetObject.item_template_id = (uint)id;
			reqEndSetObject.item_index_x_y = itemIndex;
			reqEndSetObject.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			reqEndSetObject.Connect( null, 1000 );
			// After the end request is sent, BuildCompletion picks the next state and its timer,
			// and the build XP is then granted.
			BuildCompletion();
			AddBuildXP();

			SoundPlayer.PlaySE( SoundPlayer.SE.COMPLETION );
			Effect.instance.Play( Effect.Type.Open, transform.localPosition );
		} else if ( state == MapObjectPutList.State.ShopSale ) {
			// The sale timer has run out, so proceeds are waiting to be collected by a tap.
			state = MapObjectPutList.State.ShopSales;
		} else if ( state == MapObjectPutList.State.GrowFlower ) {

			state = MapObjectPutList.State.BlowFlower;
			// Bloom starts when growth ends and lasts until deadTime, so the next pass moves BlowFlower
			// to DeadFlower at deadTime.
			putData.startTime = putData.endTime;
			putData.endTime = putData.deadTime;

			SoundPlayer.PlaySE( SoundPlayer.SE.DECORATION );
		} else if ( state == MapObjectPutList.State.BlowFlower ) {

			// DeadFlower has no transition here; only a tap in SelectObject clears it.
			state = MapObjectPutList.State.DeadFlower;

		} else {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Every branch except DeadFlower returns early when the tutorial keeps that button locked.
	/// Each state change here also makes the next LateUpdate rebuild the model and its icon.
	/// </summary>
	public void SelectObject()
	{
		if ( state == MapObjectPutList.State.ShopSale ) {
			
			if( !TutorialCompletion.UnlockButton( TutorialCompletion.ButtonID.MapShopSale ) ) {
				return;
			}
			MainMenuController.GoSubWindowStore( this );

			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_SELECT );
		} else if ( state == MapObjectPutList.State.ShopSales ) {

			if( !TutorialCompletion.UnlockButton( TutorialCompletion.ButtonID.MapShopSales ) ) {
				return;
			}
			// Proceeds are granted locally before the request is sent. The sale timer then
			// restarts: for example, get_time 300 at time 1000 gives endTime 1300.
			TutorialCompletion.actionFlag |= (int)TutorialCompletion.ActionID.ShopSales;

			Talrora.GameDataManager.AddMoney( itemInfo.get_money );
			Talrora.GameDataManager.AddTownExp( (uint)itemInfo.get_exp );

			Map.sharedInstance.GetCoinXP( transform.localPosition, itemInfo.get_money, itemInfo.get_exp );
			Effect.instance.Play( Effect.Type.CoinGet, transform.localPosition );

			state = MapObjectPutList.State.ShopSale;
			putData.startTime = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			putData.endTime = putData.startTime + itemInfo.get_time;

			var req = (Talrora.Net.ReqReceiveProceeds)TalroraNetCommand.REQ_RECEIVE_PROCEEDS.ToRequest();
			req.item_template_id = (uint)id;
			req.item_index_x_y = itemIndex;
			req.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			req.Connect( null, 1000 );

			SoundPlayer.PlaySE( SoundPlayer.SE.GET_MONEY );
		} else if ( state == MapObjectPutList.State.WaitFlower ) {
			
			if( !TutorialCompletion.UnlockButton( TutorialCompletion.ButtonID.MapWaitFlower ) ) {
				return;
			}
			MainMenuController.GoSubWindowSowing( this );
			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_SELECT );
		} else if ( state == MapObjectPutList.State.GrowFlower ) {

			if( !TutorialCompletion.UnlockButton( TutorialCompletion.ButtonID.MapGrowFlower ) ) {
				return;
			}
			MainMenuController.GoSubWindowGrowFlower( this );
			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_SELECT );
		} else if ( state == MapObjectPutList.State.BlowFlower ) {

			if( !TutorialCompletion.UnlockButton( TutorialCompletion.ButtonID.MapBlowFlower ) ) {
				return;
			}
			TutorialCompletion.actionFlag |= (int)TutorialCompletion.ActionID.Harvest;

			// The reward comes from the seed template named by flowerId, not from the planter's
			// own template.
			var tmFlower = TalroraApp.SharedInstance.ItemTemplateManager.Get<Talrora.Net.tm_seed_info>();
			var flowerItem = tmFlower.GetFromID(putData.flowerId);
			Talrora.GameDataManager.AddMoney( flowerItem.get_money );
			Talrora.GameDataManager.AddTownExp( (uint)flowerItem.get_exp );

			Map.sharedInstance.GetCoinXP( transform.localPosition,  flowerItem.get_money, flowerItem.get_exp );
			Effect.instance.Play( Effect.Type.CoinGet, transform.localPosition );

			state = MapObjectPutList.State.WaitFlower;

			var req = (Talrora.Net.ReqHarvestFlower)TalroraNetCommand.REQ_HARVEST_FLOWER.ToRequest();
			req.item_template_id = (uint)id;
			req.item_index_x_y = itemIndex;
			req.seed_id = (uint)putData.flowerId;
			req.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			req.Connect( null, 1000 );

			SoundPlayer.PlaySE( SoundPlayer.SE.GET_MONEY );

		} else if ( state == MapObjectPutList.State.DeadFlower ) {

			state = MapObjectPutList.State.WaitFlower;

			var req = (Talrora.Net.ReqDumpDeadFlower)TalroraNetCommand.REQ_DUMP_DEAD_FLOWER.ToRequest();
			req.item_template_id = (uint)id;
			req.item_index_x_y = itemIndex;
			req.seed_id = (uint)putData.flowerId;
			req.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			req.Connect( null, 1000 );

			SoundPlayer.PlaySE( SoundPlayer.SE.SE_clear );

		} else if ( state == MapObjectPutList.State.Building ) {

			if( !TutorialCompletion.UnlockButton( TutorialCompletion.ButtonID.MapBuilding ) ) {
				return;
			}
			MainMenuController.GoSubWindowBuilding( this );
			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_SELECT );
		} else if ( itemInfo.Type == MapObjectInfo.Type.House ) {

			if( TutorialCompletion.PlayFlag() ) {
				return;
			}
			MainMenuController.GoSubWindowHouse( this );
			
			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_SELECT );
			// The first house tap is saved, so the roof balloon is not created again, and the
			// balloon that is showing now is removed.
			if( !SaveDataManager.SaveData.bHouseTap ) {
				SaveDataManager.SaveData.bHouseTap = true;
				SaveDataManager.Save();
			}
			
			if( mapIcon != null )
			{
				Destroy( mapIcon );
			}
		} else if ( id == (int)ServerDefine.OBJECT_AIRSHIP_ID ) {

			WorldSelect.SetMode( WorldSelect.Mode.Airship );
			Map.WorldSelectOpen( null );
			
			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_SELECT );
		}
	}

	public int GetTimeLeft()
	{
		// Seconds until endTime, clamped to the range 0 to 356400.
		return Mathf.Clamp( (int)(putData.endTime - (long)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime()), 0, 356400 );
	}
	public float GetTimeRate()
	{
		// Fraction of the timer that has elapsed: start 1000, end 1100 and now 1025 give 0.25. If
		// start equals end, the division gives ±infinity, which is clamped to 1 or 0; if now also
		// equals start, NaN passes through unclamped.
		float allTime = putData.endTime - putData.startTime;
		float nowTime = (long)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime() - putData.startTime;
		float rate = nowTime / allTime;

		if ( rate > 1f ) {
			rate = 1f;
		} else if ( rate < 0f ) {
			rate = 0f;
		}

		return rate;
	}

	public void BuildCompletion()
	{
		// Shops start their sale timer right away and planters wait for a seed. Every other type,
		// including the airship, goes to None.
		if ( itemInfo.Type == MapObjectInfo.Type.Shop ) {
			putData.startTime = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			putData.endTime = putData.startTime + itemInfo.get_time;
			state = MapObjectPutList.State.ShopSale;
		} else if ( itemInfo.Type == MapObjectInfo.Type.Planter ) {
			state = MapObjectPutList.State.WaitFlower;
		} else if ( id == (int)ServerDefine.OBJECT_AIRSHIP_ID ) {
			state = MapObjectPutList.State.None;
		} else {
			state = MapObjectPutList.State.None;
		}
	}

	public void AddBuildXP()
	{
		Talrora.GameDataManager.AddTownExp( (uint)itemInfo.BuildXP );
		
		Map.sharedInstance.GetCoinXP( transform.localPosition, 0, itemInfo.BuildXP );
	}

	/// <summary>
	/// Scales the ticket count by the fraction of time still left and rounds up. For example, 10
	/// tickets with a time rate of 0.25 give 7.5 + 0.999999, which truncates to 8; a finished timer
	/// gives 0.
	/// </summary>
	public int GetEndTimeTicket( int nTicket )
	{
		var rate = 1f - GetTimeRate();
		return (int)(nTicket * rate + 0.999999f);
	}

	//ローカル座標
	public Vector3 GetLocalPosition( string path )
	{
		if ( modelGo == null )
			return Vector3.zero;

		// Assumes the model's first child is the unrotated variant and its second the rotated one.
		var obj = modelGo.transform.GetChild( rotate ).Find( path );
		if ( obj == null )
			return Vector3.zero;

		return obj.localPosition;
	}

	//ワールド座標
	public Vector3 GetWorldPosition( string path )
	{
		if ( modelGo == null )
			return gameObject.transform.localPosition;

		// The point is looked up under the child for the current rotation. Its origin is turned
		// into world space, and z is derived from y as in Retransform. If the model or point is
		// missing, the object's own position is returned.
		var obj = modelGo.transform.Find( GetObjectPath( itemInfo, rotate ) + "/" + path );
		if ( obj == null )
			return gameObject.transform.localPosition;

		var pos = obj.localToWorldMatrix.MultiplyPoint3x4( Vector3.zero );
		return new Vector3( pos.x, pos.y, Map.GetZ( pos.y ) );
	}

	public virtual Vector3 GetEntrancePosition()
	{
		return GetWorldPosition( "LP00" );
	}

	public void ShopAnimePlay()
	{
		// With no animation names set, the bundle name is the id with its low four bits cleared,
		// as 8 hex digits plus _0: id 0x00123456 gives 00123450_0.
		var _id = (int)(id & 0xFFFFFFF0);
		var filePath = _id.ToString( "X8" ) + "_0";
		if ( param != null && param.animeNames.Length > 0 ) {
			filePath = param.animeNames[UnityEngine.Random.Range( 0, param.animeNames.Length )];
		}

		TalroraApp.SharedInstance.MapAssetManager.Load( filePath + ClientDefine.AssetBundleExtension, ( bundle, IsError ) => {
			if ( IsError || bundle == null ) {
				return;
			}
			if ( this == null ) {//読み込み中に破棄されることがある
				return;
			}

			StartCoroutine(ShopAnimePlay_( bundle ));
		});
	}

	/// <summary>
	/// Plays the animation once at the entrance point, under the map root and mirrored when
	/// unrotated, then destroys it. Without an Animation component it is destroyed at once.
	/// </summary>
	IEnumerator ShopAnimePlay_( Object obj )
	{
		var body = new GameObject();
		body.transform.parent = Map.GetRoot().transform;
		body.transform.localPosition = GetEntrancePosition();
		body.transform.localScale = new Vector3( rotate == 0 ? -1 : 1, 1, 1 );
		
		var model = (GameObject)Instantiate( obj );
		model.transform.parent = body.transform;
		SetLayerRecursively( body, 9 );

		var anm = model.GetComponent<Animation>();
		if (anm == null) {
			Destroy(body);
			yield break;
		}
		
		anm.wrapMode = WrapMode.Once;
		
		while ( anm.isPlaying ) {
			yield return null;
		}
		
		Destroy( body );
	}

	/// <summary>
	/// Only these two templates have a default roof; any other id gives 0.
	/// </summary>
	public static int GetRoofDefaultID( int itemID )
	{
		int id = 0;
		

		if ( itemID == 0x140000 ) {
			id = 0x150000;
		} else if ( itemID == 0x140001 ) {
			id = 0x151001;
		}

		return id;
	}

	public static string GetRoofFilePath( int roofID )
	{
		// Clears the fourth hex digit from the right before formatting: 0x151001 becomes 00150001.
		return ((int)(roofID & 0xFFFF0FFF)).ToString( "X8" );
	}
}
