/*
 * Shows one Android ticket-shop entry in one of two modes. In reward mode, a click opens the web
 * offer window. In paid mode, Init stores the shop record and allows purchase only while current
 * plus offered tickets stay within 9999. A blocked entry gets a dimmed thumbnail and the
 * NoPurchase overlay. A click on a paid item blocks UI input and shows loading. It then runs a
 * coroutine that fetches a receipt id from the server and hands it to the billing plugin.
 * UpdatePurchaseState re-applies the cap check after balances change.
 */
using UnityEngine;
using System.Collections;
using Talrora;
using Talrora.Net;

public class MarketItemPurchase : MonoBehaviour {
	public GameObject goThumbnail;
	public GameObject goMoney;
	public GameObject goNew;
	public GameObject goNoPurchase;

	private android_shop_info	purchaseInfo;
	private int		num = -1;

	/// <summary>
	/// Captured in Init so that dimming always halves the original colour and UpdatePurchaseState
	/// can restore it.
	/// </summary>
	private Color	originColor;

	private bool  bPurchase = true;

	public bool IsRewardItem{ get; private set; }

	/// <summary>
	/// 初期化報酬アイテム.
	/// </summary>
	public void InitRewardItem()
	{
		IsRewardItem = true;

		bPurchase = true;

		UISysFontLabel	labelMoney = goMoney.GetComponent<UISysFontLabel>();
		labelMoney.Text = "";
		UISprite	spThumbnail	= goThumbnail.GetComponent<UISprite>();
		spThumbnail.spriteName	= "ticket_Free";
		originColor	= spThumbnail.color;
		goNew.SetActiveRecursively(false);
		// Reward entries are always purchasable, so the overlay stays hidden.
		DispNoPurchase( bPurchase );

		
		UIButtonMessage	btn	= transform.Find("Root").GetComponent<UIButtonMessage>();
		btn.target			= gameObject;
		btn.functionName	= "SelectItemReward";
	}
	/// <summary>
	/// 報酬アイテム選択.
	/// </summary>
	void SelectItemReward()
	{
		SoundPlayer.PlaySE( SoundPlayer.SE.SYS_KETTEI );
		AppDriverManager.OpenWebWindow(ClientDefine.AppDriverMediaId, GameDataManager.PlayerInfo.player_id.ToString());
	}
	/// <summary>
	/// IDゲッター.
	/// </summary>
	public int ID{
		get{
			if(IsRewardItem == true){
				// Reward entries report int.MaxValue; paid entries report their template id, or 0
				// before Init supplies a record.
				return int.MaxValue;
			}
			else{
				if(purchaseInfo == null)
				{
					return 0;
				}
				else{
					return (int)purchaseInfo.item_template_id;
				}
			}
		}
	}
	/// <summary>
	/// タイトル名ゲッター.
	/// </summary>
	public string Title{
		get{
			if(IsRewardItem == true){
				return Localization.instance.Get( "MARKET_017" );
			}
			else{
				if(purchaseInfo == null){
					return "";
				}
				else{
					// The localized MARKET_015 pattern receives the ticket count as its argument.
					return string.Format( Localization.instance.Get( "MARKET_015" ), purchaseInfo.ticket );
				}
			}
		}
	}
	/// <summary>
	/// チケット数ゲッター.
	/// </summary>
	public uint TicketNum{
		get{
			if(purchaseInfo == null)
			{
				return 0;
			}
			else{
				return purchaseInfo.ticket;
			}
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init(int _num
	)
	{
		num	= _num;
	}
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init(android_shop_info _purchaseInfo
	                 )
	{
		purchaseInfo	= _purchaseInfo;

		// Purchase is blocked once the total would exceed 9999, e.g. 9990 held plus 10 offered
		// gives 10000, so bPurchase is false.
		bPurchase	= (GameDataManager.PlayerInfo.total_ticket + TicketNum) <= 9999;
		

		UISysFontLabel	labelMoney			= goMoney.GetComponent<UISysFontLabel>();
		labelMoney.Text						= "";


		UISprite	spThumbnail	= goThumbnail.GetComponent<UISprite>();
		// Only the low 16 bits of ID are used, as four hex digits; e.g. ID 0x00210005 gives
		// "ticket_00210005".
		spThumbnail.spriteName	= "ticket_0021" + (ID & 0xffff).ToString("X4");
		
		originColor	= spThumbnail.color;
		if(bPurchase == false){
			// Halves RGB but keeps alpha, so a blocked item looks darker without becoming
			// transparent.
			spThumbnail.color	= new Color( originColor.r/2.0f, originColor.g/2.0f, originColor.b/2.0f, originColor.a );
		}
		
		goNew.SetActiveRecursively((purchaseInfo.new_arrived == 0) ? false:true);
		
		
		DispNoPurchase( bPurchase );

		
		UIButtonMessage	btn	= transform.Find("Root").GetComponent<UIButtonMessage>();
		btn.target			= gameObject;
		btn.functionName	= "SelectItem";
	}
	/// <summary>
	/// 選択.
	/// </summary>
	void SelectItem()
	{
		if(bPurchase == false){
			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_CANCEL );
			return;
		}else{
			SoundPlayer.PlaySE( SoundPlayer.SE.SYS_KETTEI );
		}

		// These three settings stay in force until the request finishes; the error branch of
		// RequestPaymentStart restores them.
		GameMainManager.bDisableFixTime = true;

		UICamera.allowInput = false;
		SystematicLoading.Create();
		StartCoroutine(RequestPaymentStart());
	}

	/// <summary>
	/// シリアルコード決済情報取得.
	/// </summary>
	IEnumerator RequestPaymentStart()
	{

		// Frees unused assets and runs garbage collection before the purchase flow starts.
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();

		ReqAndroidPaymentStart	req	= TalroraNetCommand.REQ_ANDROID_PAYMENT_START.ToRequest() as ReqAndroidPaymentStart;
		req.item_template_id	= (int)purchaseInfo.item_template_id;	// 購入するアイテムのID

		req.Connect(null, 1000);

		// Polls once per frame until the connection ends.
		while(req.IsConnecting){
			yield return null;
		}




		if(req.IsError){
			SystematicLoading.Destroy();
			UICamera.allowInput = true;
			GameMainManager.bDisableFixTime = false;
			yield break;
		}
		
		// The server's receipt id is passed with the product id so the billing purchase can be
		// matched to this request.
		roc_payment_android_start	ro	= req.Response.Result[ServerClassCode.roc_payment_android_start] as roc_payment_android_start;
		
		IABPlugin.purchaseProduct(purchaseInfo.product_id, ro.talrora_receipt_id);
	}

	/// <summary>
	/// 現在所持可能チケットから購入不可能かどうかを更新する.
	/// </summary>
	public void UpdatePurchaseState()
	{
		// Uses the same 9999 rule as Init; call it after ticket totals change.
		bPurchase	= (GameDataManager.PlayerInfo.total_ticket + TicketNum) <= 9999;

		UISprite	spThumbnail	= goThumbnail.GetComponent<UISprite>();
		if(bPurchase == false){
			spThumbnail.color	= new Color( originColor.r/2.0f, originColor.g/2.0f, originColor.b/2.0f, originColor.a );
		}else{
			spThumbnail.color	= originColor;
		}

		DispNoPurchase( bPurchase );
	}

	/// <summary>
	/// 購入不可能表示.
	/// </summary>
	/// <param name="_bPurchase">If set to <c>true</c> b purchase.</param>
	private void DispNoPurchase( bool _bPurchase )
	{
		goNoPurchase.SetActiveRecursively(!_bPurchase);

		if(_bPurchase == false){
			// The label text is only set while the overlay is shown.
			UISysFontLabel labelNoPurchase = goNoPurchase.GetComponentInChildren<UISysFontLabel>();
			labelNoPurchase.Text = Localization.instance.Get( "MARKET_009" );
		}
	}
	void LateUpdate()
	{
		float	span	= 1280;
		//-1280to1280
		float	x	= (span - Mathf.Abs(transform.position.x)) / span;
		// Unlike the coin entry, x is not clamped and scales this object itself, so at x position
		// 1920 it becomes -0.5.
		transform.localScale = new Vector3(x, x, 1);
	}
}
