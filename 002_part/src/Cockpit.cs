/*
 * Runs the cockpit overlay of the main town screen. Each frame it shows or hides the present badge
 * animation, the gacha button with its NEW badge, and a put-out button that depends on the
 * tutorial flag; about once a second it picks which of three quest buttons to show. Start sends a
 * present code taken from the URL scheme to the server and requests the present list. OnClickHide
 * and OnClickAppear play the cockpit's own animation backwards or forwards, turn every child
 * collider off or on, and create or reverse a separate put-in button, while bHide records which
 * state the overlay is in.
 */
using UnityEngine;
using System.Collections;
using Talrora;

public class Cockpit : MonoBehaviour {

	public GameObject	questButton00;
	public GameObject	questButton01;
	public GameObject	questButton02;
	public GameObject	presentButton;
	public Animation	presentButtonAnimation;
	public GameObject	buttonGacha;
	public Animation	gachaNewAnimation;
	public GameObject	cockpitPutInPrefab;
	public GameObject	buttonPutoutGo;
	public SimpleWorldSelect	simlpeWorldSelect;

	/// <summary>
	/// Static, so it is shared by every Cockpit. UpdateTimerReset sets it to zero, which makes the
	/// next Update run UpdateQuestButton at once instead of waiting out the rest of its one-second
	/// interval.
	/// </summary>
	static float updateTimer;
	/// <summary>
	/// Read once in Awake. UpdateGachaButton then uses it every frame to list the gacha entries
	/// whose IDs are checked for NEW.
	/// </summary>
	Talrora.Net.tm_gacha_list	gachaList;

	// 画面外に撤去されているかどうか.
	private	bool		bHide;

	// -------------------
	// 初期化
	// -------------------
	void Awake()
	{
		// 初期化する.
		bHide = false;

		gachaList = TalroraApp.SharedInstance.ItemTemplateManager.Get<Talrora.Net.tm_gacha_list>();
	}

	// -------------------
	// 開始
	// -------------------
	private void Start()
	{
		// ボタンの状態を更新する.
		UpdateTimerReset();

		// URLスキームをチェック
		string present_code = UrlScheme.GetParam( "kittykawaii", "id");
		if( !string.IsNullOrEmpty( present_code) )
		{
			// The scheme entry is removed before the request is sent, so a later Start does not
			// read the same present code again.
			UrlScheme.Remove( "kittykawaii" );

			Talrora.Net.ReqStartUpPresent req = Talrora.Net.TalroraNetCommandExtension.ToRequest( Talrora.Net.TalroraNetCommand.REQ_START_UP_PRESENT) as Talrora.Net.ReqStartUpPresent;
			req.present_code	= present_code;
			req.Connect( null, 1000 );
		}

		// プレゼント情報を更新しましょう.
		PresentGet.ReqPresentList();
		// The badge starts off. From the next frame UpdatePresentButton turns it on only while the
		// present count is above zero.
		presentButtonAnimation.enabled = false;
	}

	// -------------------
	// コックピットボタンの状態を更新する.
	// -------------------
	public static void UpdateTimerReset()
	{
		updateTimer = 0.0f;
	}

	// -------------------
	// 更新処理
	// -------------------
	private void OnEnable()
	{
		// 退避させた場合.
		if(bHide == true)
		{
			// 「出す」ボタンを生成して初期化する.
			MakePutIn();
		}

		// ワールドの状態を更新する.
		simlpeWorldSelect.Enable();
	}

	/// <summary>
	/// 退避ボタンをクリックした.
	/// </summary>
	private void	OnClickHide()
	{
		// 出し入れボタンの作成.
		if(bHide == true)
		{
			// もう退避してあるので処理しない.
			return;
		}

		// 再生しているアニメーションがあるかどうかを取得.
		if(this.animation == null)
		{
			// Without an Animation component the hide is abandoned before bHide is set, so the
			// cockpit stays usable and a later click tries again.
			return;
		}

		// 現在のコライダーを全部死なせる.
		Collider[]	coliders	= base.gameObject.GetComponentsInChildren<Collider>();
		// Every collider under the cockpit, its buttons included, is disabled while the overlay
		// slides out of view. OnClickAppear enables them all again.
		foreach(Collider colider in coliders)
		{
			colider.enabled	= false;
		}
		
		// キーフレームを逆再生させます。
		foreach( AnimationState state in this.animation )
		{
			// 逆再生
			state.speed = -1.0f;
			// 時間最後尾に設定
			state.time = state.length;
		}
		
		// 再生.
		this.animation.Play();

		// 待機してあげるといいかも.
		StartCoroutine(WaitHideAnimation());

		// 退避済みを記録.
		bHide = true;
	}

	// -------------------
	// ハイド
	// -------------------
	private IEnumerator WaitHideAnimation()
	{
		// 再生中なら待つ.
		if(this.animation != null)
		{
			// Polls once per frame. MakePutIn runs only after the reversed animation has stopped,
			// or at once if the Animation component is gone.
			while(this.animation.isPlaying == true)
			{
				// 再生中は待とう.
				yield return null;
			}
		}
		// 退避が終了したので、「出す」ボタンを生成する.
		MakePutIn();
	}

	/// <summary>
	/// 出すボタンをクリックした.
	/// </summary>
	private void OnClickAppear()
	{
		// 退避させてない.
		if(bHide == false)
		{
			// When the cockpit is not hidden there is nothing to bring back, so repeated clicks do
			// nothing.
			return;
		}

		// 再生しているアニメーションがあるかどうかを取得.
		if(this.animation == null)
		{
			return;
		}
		
		// 現在のコライダーを全部有効にする.
		Collider[]	coliders	= base.gameObject.GetComponentsInChildren<Collider>();
		foreach(Collider colider in coliders)
		{
			colider.enabled	= true;
		}

		// キーフレームを通常再生する.
		foreach( AnimationState state in this.animation )
		{
			// This undoes the -1 speed set by OnClickHide. Stop rewinds the states so that Play
			// runs the forward clip from its start.
			state.speed = 1.0f;
		}
		
		// 再生.
		this.animation.Stop();
		this.animation.Play();

		// 「出す」ボタンのアニメーションを再生する.
		Animation	animation	= GetPutInAnimation();
		if(animation != null)
		{
			// The put-in button's own animation is played in reverse. When it ends,
			// ActiveAnimation calls FinishedPutIn on this object, which destroys the button.
			ActiveAnimation	aniActive	= ActiveAnimation.Play(animation, string.Empty, AnimationOrTween.Direction.Reverse);
			aniActive.eventReceiver		= this.gameObject;
			aniActive.callWhenFinished	= "FinishedPutIn";
		}

		// 退避フラグの消去.
		bHide = false;
	}

	// 「出す」ボタンを生成してアニメーションを実行する.
	private void MakePutIn()
	{
		// 生成する.
		if(GetPutInAnimation() == null)
		{
			// 退避させるボタン.
			GameObject	obj	= Instantiate(cockpitPutInPrefab) as GameObject;
			// GetPutInAnimation finds the button by this exact child name. The null check above
			// therefore also keeps a second button from being created.
			obj.name		= "Cockpit_PutIn";
			obj.transform.parent	= this.transform;

			// メッセージ受信させるオブジェクトは地味に重要。
			obj.GetComponent<UIButtonMessage>().target	= this.gameObject;
		}

		// 実行させて、ボタンを移動させる
		Animation	animation	= GetPutInAnimation();
		// At this point the child exists, either just created or left from before, and its root
		// must carry an Animation for this call to work.
		animation.Play();
	}

	// ボタンのAnimationを返す.
	// ない可能性もあるので気を付けること.
	private Animation GetPutInAnimation()
	{
		// Find with a plain name looks only at direct children of the cockpit.
		Transform	trans	= this.transform.Find("Cockpit_PutIn");
		if(trans == null) return null;
		return trans.animation;
	}

	private void FinishedPutIn()
	{
		// 出る処理が終了したので破棄する.
		Animation	active	= GetPutInAnimation();
		if(active != null)
		{
			// The whole button object is destroyed, so the next MakePutIn instantiates a fresh one
			// from the prefab.
			GameObject.Destroy(active.gameObject);
		}
	}

	// -------------------
	/// 更新
	// -------------------
	private void Update()
	{
		UpdatePresentButton();

		UpdateGachaButton();

		// The put-out button is shown only outside the tutorial. The active checks avoid a
		// recursive activation call on every frame.
		if(TutorialCompletion.PlayFlag() == true)
		{
			if(buttonPutoutGo.active == true)
			{
				buttonPutoutGo.SetActiveRecursively(false);
			}
		}
		else
		{
			if(buttonPutoutGo.active == false)
			{
				buttonPutoutGo.SetActiveRecursively(true);
			}
		}

		// もうネットワークの更新間隔もあるので、 
		updateTimer -= Time.deltaTime;
		
		// まだ時間が経過していない.
		if(updateTimer > 0.0f) {
			return;
		}
		// At 60 frames per second the timer drops by about 0.0167 each frame, so the quest buttons
		// refresh about every 60 frames.
		updateTimer = 1.0f;

		UpdateQuestButton();
	}

	// -------------------
	// プレゼントボタンの状態を更新する.
	// -------------------
	private void UpdatePresentButton()
	{
		if(presentButtonAnimation == null) return;

		if( TutorialCompletion.PlayFlag() )
		{
			presentButtonAnimation.enabled = false;
			return;
		}

		// The badge animation runs only while at least one present is waiting to be received.
		if( PresentGet.GetPresentCount() > 0 )
		{
			presentButtonAnimation.enabled = true;
		}
		else
		{
			presentButtonAnimation.enabled = false;
		}
	}
	// -------------------
	// クエストボタンの状態を更新する.
	// -------------------
	private void UpdateQuestButton()
	{
		// クエスト状態を更新する.
		if( TutorialCompletion.PlayFlag() )
		{
			// During the tutorial the third quest button is forced on, whatever the quest state
			// is.
			questButton00.SetActiveRecursively( false );
			questButton01.SetActiveRecursively( false );
			questButton02.SetActiveRecursively( true );
		}
		else
		{
			// Each of the three states leaves exactly one button active. Any other value leaves
			// the buttons as they were.
			switch(GameDataManager.UpdateQuest())
			{
			case Talrora.Net.roc_quest_list.QuestUpdateState.NONE:
				if(questButton00.active == false)
				{
					questButton00.SetActiveRecursively( true );
				}
				questButton01.SetActiveRecursively( false );
				questButton02.SetActiveRecursively( false );
				break;
			case Talrora.Net.roc_quest_list.QuestUpdateState.MAIN:
				questButton00.SetActiveRecursively( false );
				if(questButton01.active == false)
				{
					questButton01.SetActiveRecursively( true );
				}
				questButton02.SetActiveRecursively( false );
				break;
			case Talrora.Net.roc_quest_list.QuestUpdateState.SUB:
				questButton00.SetActiveRecursively( false );
				questButton01.SetActiveRecursively( false );
				if(questButton02.active == false)
				{
					questButton02.SetActiveRecursively( true );
				}
				break;
			}
		}
	}

	// -------------------
	// ガチャボタンの状態を更新する.
	// -------------------
	private void UpdateGachaButton()
	{
		// チュートリアル中は非アクティブ.
		if( TutorialCompletion.PlayFlag() )
		{
			buttonGacha.SetActiveRecursively( false );
			return;
		}

		buttonGacha.SetActiveRecursively( true );

		// Runs every frame outside the tutorial. The display items' IDs are copied into a plain
		// array for the save data's NEW check.
		Talrora.Net.tm_gacha_list_list[]	gachaItems	= gachaList.GetDisplayItems();
		uint[]	GachaIdArray	= new uint[ gachaItems.Length ];
		for( int i=0; i<gachaItems.Length; ++i )
		{
			GachaIdArray[ i ] = gachaItems[ i ].Id;
		}

		// NEWのチェック.
		SetActiveGachaNewButton( SaveDataManager.SaveData.gachaList.IsNewGacha( GachaIdArray ) );
	}

	// ガチャNEWボタンの有効、無効.
	private void SetActiveGachaNewButton( bool flag )
	{
		gachaNewAnimation.enabled = flag;
		
		if(flag == true)
		{
			// 再生していなければ再生する.
			if(gachaNewAnimation.isPlaying == false)
			{
				// Play is called only when the badge is not already playing, so a running cycle is
				// not restarted on every frame.
				gachaNewAnimation.Play();
			}
		}
	}
}
