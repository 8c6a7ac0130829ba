/*
 * Shows one market entry that trades tickets for in-game money. Init reads the shop record, then
 * sets up the thumbnail, the New badge, the price label and the click target. Update recolours the
 * price every frame against the player's current tickets. SelectItem checks the tutorial, the
 * money cap and the ticket balance, then asks for confirmation. On yes, it sends the exchange
 * request and updates the local balances. LateUpdate shrinks the entry the further it sits from
 * the horizontal centre.
 */
using UnityEngine;
using Talrora;
using Talrora.Net;

public class MarketItemCoin : MonoBehaviour {
	public MapObjectInfo.Item	itemInfo;

	public tm_change_money_list_list shopInfo;
	public int itemID;

	UISysFontLabel		moneyLabel;
	public int				unlockFlag = 0;

	public static MainMenuController	menu;

	void Awake()
	{
		// Every instance writes the same static field, so the last entry to wake sets the shared
		// reference.
		menu	= GameObject.Find("Menus").GetComponent<MainMenuController>();
	}
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init(tm_change_money_list_list _shopInfo)
	{
		shopInfo	= _shopInfo;
		itemID		= shopInfo.item_template_id;
		
		UISprite	spThumbnail	= transform.Find("Root/thumbnail").GetComponent<UISprite>();
		// The sprite name uses the template id as eight uppercase hex digits, e.g. id 255 gives
		// "coin_000000FF".
		spThumbnail.spriteName	= "coin_" + itemID.ToString("X8");

		if (shopInfo.new_arrived == 0) {
			transform.Find("Root/New").gameObject.SetActiveRecursively(false);
		}
		else {
			transform.Find("Root/New").gameObject.SetActiveRecursively(true);
		}
		transform.Find("Root/NoPurchase").gameObject.SetActiveRecursively(false);
		if (GameDataManager.PlayerInfo.total_ticket < shopInfo.payment)
		{
			// Sets bit 2 (value 4) when tickets fall short; Init never clears the bit, so it
			// reflects the balance at initialisation only.
			unlockFlag |= 1<<2;
		}


		UIButtonMessage	btn	= transform.Find("Root").GetComponent<UIButtonMessage>();
		btn.target			= gameObject;
		// The button finds the handler by this name string, so renaming SelectItem silently breaks
		// the click.
		btn.functionName	= "SelectItem";

		moneyLabel			= transform.Find("Root/money").GetComponent<UISysFontLabel>();
		moneyLabel.Text		= "" + shopInfo.payment;


	}
	void Update()
	{
		// Checked every frame, so the price turns red as soon as the balance drops below the
		// payment, with no re-Init needed.
		if (GameDataManager.PlayerInfo.total_ticket < shopInfo.payment)
		{
			moneyLabel.color = new Color(1, 0, 0, 1);
		}
		else
		{
			moneyLabel.color = new Color(0.35294117647058823529411764705882f, 0.21568627450980392156862745098039f, 0.11764705882352941176470588235294f, 1f);
		}
	}

	void SelectItem()
	{
		if (TutorialCompletion.PlayFlag() == true) {
			return;
		}

		// Refuses purchases that would push money past 99999999, e.g. 99999000 held plus 1000
		// gives 100000000 and is rejected.
		if ((GameDataManager.PlayerInfo.money + shopInfo.money) > 99999999) {
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);

			PopUpWindowFactory.CreateOkLocalize("MARKET_014", null, false);
			return;
		}

		if (GameDataManager.PlayerInfo.total_ticket < shopInfo.payment) {
			SoundPlayer.PlaySE(SoundPlayer.SE.SYS_CANCEL);
			
			// Choosing yes switches the market to the ticket tab; choosing no does nothing.
			PopUpWindowFactory.CreateYesNoLocalize("MARKET_005", () => {
				Market.SelectTabTicket();
			}, () => {} , false);
			return;
		}

		SoundPlayer.PlaySE(SoundPlayer.SE.SYS_KETTEI);

		string strText	= string.Format( Localization.instance.Get( "GARDENING_003" ) );
		PopUpWindowFactory.CreateYesNo(strText,
		() => {
			ReqPaymentChange	req	= (ReqPaymentChange)TalroraNetCommand.REQ_PAYMENT_CHANGE.ToRequest();
			req.item_template_id = (uint)itemID;
			req.time = (uint)MeldavelMC.Unity.MCSystem.GetUnixTimeServerTime();
			req.Connect(null, 1000);

			// Local balances change right after Connect is called, without waiting for the
			// server's reply.
			GameDataManager.AddTicket( -shopInfo.payment );
			GameDataManager.AddMoney(shopInfo.money);
			Market.instance.UpdateTicketLabel();

		}, () => {} , false );
	}

	void LateUpdate()
	{
		float	span	= 1280;
		//-1280to1280
		float	x	= (span - Mathf.Abs(transform.position.x)) / span;
		x = Mathf.Clamp(x, 0, 1);
		transform.Find("Root").localScale = new Vector3(x, x, 1);

	}
}
