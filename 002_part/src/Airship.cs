/*
 * Plays a short airship takeoff scene between two worlds and then moves on to a target scene.
 * Flight stores the target scene and both world numbers in static fields before the scene change,
 * so the Airship created in Scene_Airship can read them. Start launches AirshipPlay, which loads
 * two characters, runs AirshipTakeoff only if both loaded, and then loads gotoScene with
 * IsDisableNews set. A press via AirshipUI calls OnSkip, which fades out and jumps straight to
 * gotoScene; the static bSkip flag then holds back the fade coroutines and blocks a second skip.
 */
using System.Collections;
using UnityEngine;
using Talrora.Net;

public class Airship : MonoBehaviour
{
	/// <summary>
	/// Size of charaObject; CharaOpen fills slot 0 and slot 1.
	/// </summary>
	public const int CharaObjectMAX = 2;
	/// <summary>
	/// Layer given to the balloon, characters, effects and background through SetLayerRecursively.
	/// </summary>
	private const int LayerAirship2D = 9;
	public static int prevWorld = 0;
	public static int nextWorld = 0;
	/// <summary>
	/// Target scene read after the airship sequence or a skip; static so it outlives the scene
	/// change that Flight starts.
	/// </summary>
	public static string gotoScene = "Scene_Airship";

	UnityEngine.GameObject bgObject;
	/// <summary>
	/// Rebuilt in Start on each run; a slot stays null when its character failed to load.
	/// </summary>
	public static UnityEngine.GameObject[] charaObject;
	UnityEngine.GameObject cameraGame;
	UnityEngine.GameObject airshipObject;

	public UnityEngine.GameObject effeMokoFast;
	public UnityEngine.GameObject effeMokoSlow;
	public UnityEngine.AnimationClip takeoffAnime;

	/// <summary>
	/// Flight.
	/// </summary>
	public static void Flight( string _gotoScene, int _prevWorld, int _nextWorld, bool skipFlight )
	{
		// Stored before the fade so the next scene's Airship instance sees them.
		gotoScene = _gotoScene;
		prevWorld = _prevWorld;
		nextWorld = _nextWorld;

		// Both branches fade out for 0.2 s and clear the character cache. Skipping loads the
		// target directly; otherwise Scene_Airship plays first and moves on to gotoScene itself.
		if( skipFlight ) {
			Fade.SharedInstance.Out( 0.2f, () => {
				CharaDataCacheManager.Clear();
				TalroraApp.SharedInstance.SceneManager.GoToScene( gotoScene, null );
			});
		} else {
			//--- 飛行する
			Fade.SharedInstance.Out( 0.2f, () => {
				CharaDataCacheManager.Clear();
				TalroraApp.SharedInstance.SceneManager.GoToScene( "Scene_Airship", null );
			});
		}
	}

	public static Airship instance { get; private set; }

	void Awake()
	{
		instance = this; 
	}

	void Start() {
		// bSkip is static, so a skip left set from an earlier run would otherwise keep FadeIN and
		// FadeOUT waiting.
		bSkip = false;
		charaObject = new UnityEngine.GameObject[ CharaObjectMAX ];
		cameraGame = UnityEngine.GameObject.Find( "Camera (Game)" );
		// GetAirshipPosition looks under Balloon/Pos, and the TakeOff animation plays on this
		// Balloon object.
		airshipObject = transform.Find( "Balloon" ).gameObject;

		SetLayerRecursively( airshipObject, LayerAirship2D );
	
		StartCoroutine( AirshipPlay() );

		// Input is switched on here so AirshipUI can receive the skip press.
		UICamera.allowInput = true;
	}
	
	private static bool bSkip;
	private static bool bWait;
	private static bool bFade;
	public static void OnSkip()
	{
		// AirshipUI calls this on both press and release, so the guard lets only the first call
		// start a fade and a scene change.
		if( bSkip ) {
			return;
		}

		bSkip = true;

		Fade.SharedInstance.Out( 0.2f, () => {
			Hashtable opt = new Hashtable();
			opt[ "IsDisableNews" ] = true;
			TalroraApp.SharedInstance.SceneManager.GoToScene( gotoScene, opt );
		});
	}

	IEnumerator AirshipPlay() {
		yield return null;		// Unity側のリソース設定が反映される時間が必要。
	
		yield return StartCoroutine( CharaOpen( 0, "00600000" ));
		yield return StartCoroutine( CharaOpen( 1, "00600001" ));
	
		// If either character failed to load, the takeoff is skipped and the scene change below
		// runs at once.
		if( charaObject[0] != null && charaObject[1] != null ) {
			yield return StartCoroutine( AirshipTakeoff());
		}

		Hashtable opt = new Hashtable();
		opt[ "IsDisableNews" ] = true;
		TalroraApp.SharedInstance.SceneManager.GoToScene( gotoScene, opt );
	}


	/// <summary>
	/// フェードIN
	/// </summary>
	IEnumerator FadeIN( float seq )
	{
		// While a skip is under way, this waits instead of starting a fade next to the fade-out
		// that OnSkip began.
		while( bSkip ) {
			yield return null;
		}

		// bFade is cleared by the Fade callback, and polling it turns that callback into a
		// coroutine wait.
		bFade = true;
		Fade.SharedInstance.In( seq, () => {
			bFade = false;
		});

		while( bFade ) {
			yield return null;
		}
	}

	/// <summary>
	/// エフェクトを再生する
	/// </summary>
	void EffectPlay( UnityEngine.GameObject prefab, UnityEngine.Vector3 lpos )
	{
		// An empty root at lpos under the airship holds the effect, so the instance itself sits at
		// the root's origin with unit scale.
		UnityEngine.GameObject go = new UnityEngine.GameObject ( prefab.name + "_root" );
		go.transform.parent = this.transform;
		go.transform.localPosition = lpos;

		UnityEngine.GameObject inst = UnityEngine.Object.Instantiate ( prefab ) as UnityEngine.GameObject;
		inst.transform.parent = go.transform;
		inst.transform.localPosition = UnityEngine.Vector3.zero;
		inst.transform.localScale = UnityEngine.Vector3.one;

		//--- レイヤー設定
		SetLayerRecursively( inst, LayerAirship2D );
	}

	IEnumerator FadeOUT( float seq )
	{
		while( bSkip ) {
			yield return null;
		}

		bFade = true;
		Fade.SharedInstance.Out( seq, () => {
			bFade = false;
		});

		while( bFade ) {
			yield return null;
		}
	}

	IEnumerator LoadBgObject( int world )
	{
		// Cleared on every result, errors included, so the wait loop at the end always ends.
		bWait = true;
		// X2 gives two uppercase hex digits: world 10 becomes bg0A, and world 3 becomes bg03.
		string bgPath = "bg" + world.ToString("X2");

		TalroraApp.SharedInstance.MapAssetManager.Load( bgPath + Talrora.ClientDefine.AssetBundleExtension, (bundle, IsError) => {
			bWait = false;
			if (IsError || bundle == null) {
				return;
			}

			//--- シーン遷移中はもう行われないよう
			if( !this) {
				return;
			}
			
			UnityEngine.GameObject bg_PB = (GameObject)Instantiate ( bundle );
			bg_PB.transform.parent = this.transform.Find("Bg");
			bg_PB.transform.localPosition = Vector3.zero;
			bg_PB.transform.localScale = Vector3.one;
			bg_PB.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, 0.0f ));
			
			SetLayerRecursively( bg_PB, LayerAirship2D );

			// The new background is in place before the old one is destroyed.
			if( bgObject != null ) {
				Destroy( bgObject );
			}
			bgObject = bg_PB;
		});

		while( bWait ) {
			yield return null;
		}
	}

	/// <summary>
	/// 飛行船の離陸
	/// </summary>
	IEnumerator AirshipTakeoff()
	{
		//--- 前シーンの背景
		yield return StartCoroutine( LoadBgObject( prevWorld ));
		
		//--- 子ともっこキャラの位置
		yield return StartCoroutine( CharaMove( 0, GetAirshipPosition("LP00"), 0f ));
		// Speed 0 makes CharaMove place both characters on LP00 at once.
		yield return StartCoroutine( CharaMove( 1, GetAirshipPosition("LP00"), 0f ));
		
		//--- 子はもっこの座るモーション
		yield return StartCoroutine( CharaAnime( 0, "f_idle00_l" ));
		yield return StartCoroutine( CharaAnime( 1, "f_idle00_l" ));

		//--- カメラに離陸アニメーションを追加して再生
		UnityEngine.Animation cameraAnim = cameraGame.AddComponent<UnityEngine.Animation>();
		// The clip is registered under its own name, and Play then looks up the clip named
		// Eve_WS_Camera.
		cameraAnim.AddClip( takeoffAnime, takeoffAnime.name );
		cameraAnim.Play( "Eve_WS_Camera" );
		
		//--- 飛行モコエフェクト
		EffectPlay( effeMokoSlow, new Vector3( 0f, 0f, 0f ));
		EffectPlay( effeMokoFast, new Vector3( 0f, 0f, 0f ));
		
		//--- フェードイン
		yield return StartCoroutine( FadeIN( 0.2f ));
		
		 //--- 子ともが乗る: 離陸をメインに実施する
		StartCoroutine( CharaRide( 0 ));	//--- すでに座っているのでウエイトなし

		//--- 間ウエイト
		yield return new WaitForSeconds( (float)1.0f );
		// CharaRide is started without yield, so both riders move at the same time, the second
		// starting 1 s after the first, while this coroutine runs its own timed waits.
		StartCoroutine( CharaRide( 1 ));

		//--- ゆっくり加速するタイミング（適当）
		yield return new WaitForSeconds( (float)5.0f );
		
		//--- 子ともモーションを止めるタイミング
		yield return StartCoroutine( CharaAnime( 0, null ));
		// A null name matches no child, so CharaAnime hides every child of both characters.
		yield return StartCoroutine( CharaAnime( 1, null ));
		
		//--- 離陸用モーション再生
		airshipObject.animation.Play( "TakeOff" );		//--- ループアニメーションに差し込むと切り替わらなかったので止める仕様に変更
		
		//--- 加速後は一時停止
		yield return new WaitForSeconds( 2.0f );
		
		// TakeOff gets 5 s in total before the 1 s fade-out.
		yield return new WaitForSeconds( 3.0f );

		//--- フェードアウト
		yield return StartCoroutine( FadeOUT( 1.0f ));
	}

	/// <summary>
	/// 子ともが乗る
	/// </summary>
	IEnumerator CharaRide( int index )
	{
		//--- 基本は歩くモーション
		yield return StartCoroutine( CharaAnime( index, "f_walk00_l" ));
		
		//--- 基本は走る速度
		yield return StartCoroutine( CharaMove( index, GetAirshipPosition("LP01"), 80f ));
		// Each leg waits for the one before it, so LP01, LP02 and LP03 are reached in order at 80
		// units per second.
		yield return StartCoroutine( CharaMove( index, GetAirshipPosition("LP02"), 80f ));
		yield return StartCoroutine( CharaMove( index, GetAirshipPosition("LP03"), 80f ));
	}

	/// <summary>
	/// 飛行船の着陸
	/// </summary>
	IEnumerator AirshipLanding()
	{
		// Same fade pattern as the takeoff, with the next world's background and a 3 s hold.
		yield return StartCoroutine( LoadBgObject( nextWorld ));
		
		yield return StartCoroutine( FadeIN( 0.2f ));
		
		//--- 時間稼ぎ
		yield return new WaitForSeconds( (float)3.0f );
		
		//--- フェードアウト
		yield return StartCoroutine( FadeOUT( 0.2f ));
	}

	/// <summary>
	/// レイヤー設定
	/// </summary>
	void SetLayerRecursively( UnityEngine.GameObject go, int layer )
	{
		// Depth-first, so every descendant gets the layer, not only direct children.
		go.layer = layer;
		foreach ( Transform child in go.transform ) {
			SetLayerRecursively( child.gameObject, layer );
		}
	}

	/// <summary>
	/// Charas the open.
	/// </summary>
	IEnumerator CharaOpen( int index, string path )
	{
		// Local flag, separate from the static bWait used by LoadBgObject.
		bool bWait = true;
		TalroraApp.SharedInstance.CharaAssetManager.Load (path + Talrora.ClientDefine.AssetBundleExtension, (bundle, IsError) =>
		{
			// On a failed load the flag is cleared and no instance is made.
			if (IsError || bundle == null)
			{
				bWait = false;
				return;
			}

			UnityEngine.GameObject go = (GameObject)Instantiate( bundle );
			go.transform.parent = this.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			// AirshipChara keeps the character turned to match the game camera.
			go.AddComponent<AirshipChara>();
			charaObject[index] = go;

			bWait = false;
		});

		while( bWait ) {
			yield return null;
		}

		// A failed load leaves the slot null, and AirshipPlay checks both slots to decide whether
		// to fly.
		if( charaObject[index] == null ) {
			yield break;
		}

		yield return null;
		SetLayerRecursively( charaObject[index], LayerAirship2D );
	}

	/// <summary>
	/// Gets the position.
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="lp">Lp.</param>
	Vector3 GetAirshipPosition( string lp )
	{
		// Path is relative to the Airship object; the marker's local position under Pos is
		// returned.
		return transform.Find( "Balloon/Pos/" + lp ).localPosition;
	}

	/// <summary>
	/// Charas the move.
	/// </summary>
	IEnumerator CharaMove( int index, Vector3 epos, float speed )
	{
		// The character moves in a straight line at constant speed from its current local
		// position; a 160-unit leg at speed 80 takes 2 s.
		Vector3 spos = charaObject[index].transform.localPosition;

		Vector3 _pos = epos-spos;
		float _dis = _pos.magnitude;
		float starttime = Time.time;

		while( true ) {
			// A speed of zero or less skips the motion and snaps to epos below.
			if( speed <= 0.0f ) {
				break;
			}
			
			float now = Time.time - starttime;
			float seq = now * speed;
			// The loop stops once the distance covered passes the leg length, and the final
			// assignment lands exactly on epos.
			if( seq > _dis ) {
				break;
			}
			
			Vector3 npos = _pos.normalized * seq;
			charaObject[index].transform.localPosition = spos + npos;
			yield return null;
		}
		
		charaObject[index].transform.localPosition = epos;
	}

	/// <summary>
	/// Charas the animation.
	/// </summary>
	IEnumerator CharaAnime( int index, string anim )
	{
		// Only the child named anim is shown, with its Animation set to loop, and every other
		// child is hidden; the coroutine finishes in the same frame.
		foreach (Transform t in charaObject[index].transform ) {
			if( t.gameObject.name == anim ) {
				t.gameObject.SetActiveRecursively( true );

				Animation anm = t.gameObject.GetComponent<Animation>();
				if( anm != null ) {
					anm.wrapMode = WrapMode.Loop;
				}
			} else {
				t.gameObject.SetActiveRecursively( false );
			}
		}

		yield break;
	}
}
