/*
 * Drives the shop and reward features end to end: the market's coin and ticket tabs with in-app
 * billing, gacha, quests, level-up, login bonus, present box, review, launch-URL present codes and
 * local notifications. Each test makes a player through Game or the local NewPlayer, which lets a
 * setup action change the server-side account between first login and name entry. It then taps UI
 * handlers and checks both the client's GameDataManager figures and the server's Player record.
 * Plugin calls are read back from PluginCalls as strings, and the billing store's replies are sent
 * to the IABReceiver object by hand. The constructor clears the shared logs so each test sees only
 * its own traffic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using MeldavelMC.Unity;
using Talrora.Net;
using Talrora.Net.Cache;
using UnityEngine;
using Xunit;

namespace Talrora.Tests
{
	/// <summary>Coins, tickets, gacha, quests, level-up, login bonus, presents, review and notifications (J20-J30, J41, J42).</summary>
	public class ShopJobsTests
	{
		/// <summary>
		/// Prefixes of the strings PluginCalls records for the notification and billing plugins.
		/// Calls and the asserts match on these.
		/// </summary>
		const string Notifier = "Java jp.co.meldavel.localnotificationplugin.LocalNotificationPlugin.", Billing = "Java jp.co.nowpro.inappbillingplugin.InAppBillingPlugin.";
		/// <summary>
		/// Lines the host prints, collected only by tests that point Host.Print at it.
		/// </summary>
		readonly List<string> trace = new List<string>();

		public ShopJobsTests()
		{
			// xUnit makes a new instance for each test, so this runs before every one. The server
			// and plugin logs are process-wide, so without clearing them LastRequest and Calls
			// would see an earlier test's entries.
			lock (Game.Server.Requests) Game.Server.Requests.Clear();
			lock (PluginCalls.Calls) PluginCalls.Calls.Clear();
			Host.LastPopUp = null;
		}

		/// <summary>
		/// Closes an OK pop-up and lets the scene react before the next step.
		/// </summary>
		static void Ok(string scene = "Scene_GameMain") { Game.Tap(scene, "PopUpWindowOk", "DidTap"); Game.Frames(); }
		static void Yes(string scene = "Scene_GameMain") => Game.Tap(scene, "PopUpWindowYesNo", "DidTapYes");
		/// <summary>
		/// Every recorded plugin call starting with prefix, in call order, copied under the log's
		/// lock.
		/// </summary>
		static string[] Calls(string prefix) { lock (PluginCalls.Calls) return PluginCalls.Calls.Where(c => c.StartsWith(prefix)).ToArray(); }

		/// <summary>Flushes the request queue as the program does and waits for the server to get that API.</summary>
		static Dictionary<string, string> Sent(string api)
		{
			// Async requests wait in the queue, so they are pushed out now instead of on the
			// manager's own schedule.
			TalroraRequestManager.SharedInstance.ForceRequestAsync();
			// Fails with the API name if the server has not logged the request within the run
			// limit.
			Assert.True(Host.Run(() => Game.LastRequest(api) != null, 600), api + " not sent");
			Game.Frames();
			// Returns the latest form for that API, after the client has handled the reply.
			return Game.LastRequest(api);
		}

		/// <summary>A new player as Game.NewPlayer makes one; the server-side account is set up right after the first login.</summary>
		static void NewPlayer(Action<GameServer.Player> setup)
		{
			// Unlike Game.NewPlayer, the steps stop at name entry so the account already exists on
			// the server when setup runs.
			Game.Boot();
			Game.Tap("Scene_Title", "Title", "OnClickStart");
			Assert.True(Host.RunUntilScene("Scene_NickName"));
			// Game.Player is looked up from the client's current player id, which login has just
			// set.
			lock (Game.Server.Players) setup(Game.Player);
			Game.Tap("Scene_NickName", "NickNameController", "OnClickOK", "Shop");
			Yes("Scene_NickName");
			Game.ToTownMap();
		}

		/// <summary>Starts the app again on the same device and logs in.</summary>
		static void Relogin()
		{
			// Game.Start keeps the data folder, so the same device and account log in again.
			Game.Start();
			Game.Tap("Scene_Title", "Title", "OnClickStart");
			Game.ToTownMap();
		}

		/// <summary>
		/// Each call takes the next present index from the player, so indices stay unique. Type 5
		/// is the type the history test keeps as a friend's gift.
		/// </summary>
		static GameServer.Present FriendPresent(GameServer.Player p, int money = 0, int exp = 0) => new GameServer.Present
			{ Index = p.NextPresent++, Type = 5, From = Game.Server.Friend.Id, FromName = "Friend", Money = money, Exp = exp, Time = GameServer.Server.Now };

		/// <summary>A message to the billing receiver object, as the Java side sends it: this test's own, not the stand-in's.</summary>
		static void FromStore(string message, string json)
		{
			// Found by name: Game.Start makes one IABReceiver object if none exists.
			GameObject.Find("IABReceiver").SendMessage(message, json);
			Game.Frames(10);
		}

		/// <summary>
		/// The store's reply shape, with purchaseData as a JSON string nested inside JSON, so its
		/// quotes are escaped twice. The receipt rides in developerPayload, and purchaseState is 0.
		/// </summary>
		static string Purchase(string product, string receipt) =>
			"{\"purchaseData\":\"{\\\"productId\\\":\\\"" + product + "\\\",\\\"purchaseState\\\":0,\\\"developerPayload\\\":\\\"" + receipt + "\\\"}\",\"signature\":\"sig\"}";

		static Market OpenMarket(Action selectTab)
		{
			// selectTab runs once the market has had a few frames to open. The tab's rows are then
			// read from Market.itemObject.
			Game.Tap("Scene_GameMain", "Menus", "OnClickMarket");
			Game.Frames();
			selectTab();
			Game.Frames();
			return Market.instance;
		}

		/// <summary>The market's ticket tab (the billing stand-in supports billing); the list comes from the server.</summary>
		static MarketItemPurchase[] TicketTab()
		{
			// Clearing first makes the wait below see only the shop list this open requests.
			lock (Game.Server.Requests) Game.Server.Requests.Clear();
			OpenMarket(Market.SelectTabTicket);
			Assert.True(Host.Run(() => Game.LastRequest("get_android_shop_list") != null, 300));
			Game.Frames();
			// One MarketItemPurchase for each row the server's list produced.
			return Market.itemObject.Select(o => o.GetComponent<MarketItemPurchase>()).ToArray();
		}

		static PresentGetItem[] OpenPresentBox()
		{
			Game.Tap("Scene_GameMain", "Menus", "OnClickPresent");
			Game.Frames();
			// Returns every present row the box built, read from the open PresentGet.
			return PresentGet.instance.GetComponentsInChildren<PresentGetItem>();
		}

		/// <summary>Picks a gacha box, draws and closes the prize pop-ups; gives the prize the server answered.</summary>
		static roc_get_gacha_info Draw(int box)
		{
			// Box objects are named GachaListBox_000, GachaListBox_001 and so on, and may take
			// some frames to appear.
			Assert.True(Host.Run(() => GameObject.Find("GachaListBox_00" + box) != null, 60));
			GameObject.Find("GachaListBox_00" + box).SendMessage("OnClick");
			Game.Frames();
			Game.Tap("Scene_Gacha", "Gacha", "OnClickEnter");
			Yes("Scene_Gacha");
			Assert.True(Host.Run(() => Game.Find<GachaGetPop>() != null, 600));
			// The prize is read from the cache while the pop-up is up, before closing it, since
			// closing leads to more requests.
			var info = (roc_get_gacha_info)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_get_gacha_info);
			// At most six pop-ups are closed, one per pass, stopping early once no GachaGetPop is
			// left.
			for (int i = 0; i < 6 && Game.Find<GachaGetPop>() is GachaGetPop pop; i++) { pop.SendMessage("OnClickOk"); Game.Frames(); }
			Game.Frames(60);
			return info;
		}

		/// <summary>
		/// The warehouse count for an item, or 0 when the warehouse has no entry for it.
		/// </summary>
		static int Stored(int item) => MapObjectWarehouseList.GetItemFromID(item)?.item_count ?? 0;

		// ---- one test a job ----

		[Fact]
		public void J20_CoinTabExchangesTicketsForCoins()
		{
			Game.NewPlayer();
			var market = OpenMarket(Market.SelectTabCoin);
			Market.itemObject[0].SendMessage("SelectItem");   // 1 ticket -> 1000 coins
			Yes();
			Assert.Equal(0x910000.ToString(), Sent("payment_change")["item_template_id"]);
			// A new player starts with 1000 coins and 10 tickets, so one exchange gives 1000 +
			// 1000 = 2000 coins and 10 - 1 = 9 tickets.
			Assert.Equal((2000u, 9u), (GameDataManager.PlayerInfo.money, GameDataManager.PlayerInfo.total_ticket));
			Assert.Equal("9", market.transform.Find("label/label_ticket").GetComponent<UISysFontLabel>().Text);
			// The server's record agrees with the client.
			Assert.Equal((2000L, 9L), (Game.Player.Money, Game.Player.Tickets));
		}

		[Fact]
		public void J21_TicketPurchaseShowsTheProductsEndsUnpaidAndAddsTicketsOnlyWhenTheStorePays()
		{
			Game.NewPlayer();
			var items = TicketTab();
			// Two products, with 10 and 55 tickets, in the server's order.
			Assert.Equal(new uint[] { 10, 55 }, items.Select(i => i.TicketNum));
			items[0].SendMessage("SelectItem");
			Assert.Equal(0x900000.ToString(), Sent("android_payment_start")["item_template_id"]);
			// The server made exactly one receipt at payment start, and it is passed to the
			// billing plugin.
			string receipt = Game.Player.Receipts.Keys.Single();
			Assert.Equal(new[] { Billing + "purchaseProduct(ticket_010, " + receipt + ")" }, Calls(Billing + "purchase"));
			Assert.True(UICamera.allowInput);   // the buyer cancelled in the store
			Assert.Null(Game.LastRequest("android_payment_end"));
			// With no store reply, the player still has the 10 starting tickets on both sides.
			Assert.Equal((10u, 10L), (GameDataManager.PlayerInfo.total_ticket, Game.Player.Tickets));

			items[0].SendMessage("SelectItem");
			Sent("android_payment_start");
			// Last is the receipt from this second start.
			receipt = Game.Player.Receipts.Keys.Last();
			FromStore("purchaseSucceeded", Purchase("ticket_010", receipt));   // this test's own call makes the store pay
			var end = Sent("android_payment_end");
			// The end request carries the product and the server's receipt back to the server.
			Assert.Equal(("ticket_010", receipt), (end["productId"], end["talrora_receipt_id"]));
			// The product is consumed only after the server accepted the purchase.
			Assert.Contains(Billing + "consumeProduct(ticket_010)", PluginCalls.Calls);
			FromStore("consumePurchaseSucceeded", Purchase("ticket_010", receipt));
			Assert.Equal("MARKET_010", Host.LastPopUp);
			// The consume reply adds the product's 10 tickets: 10 + 10 = 20 on both sides.
			Assert.Equal((20u, 20L), (GameDataManager.PlayerInfo.total_ticket, Game.Player.Tickets));
		}

		[Fact]
		public void J22_RewardEntryAndPresentBoxBannerOpenTheOfferWall()
		{
			// RewardFlag 1 on the server account makes the ticket tab's first row the reward
			// entry.
			NewPlayer(p => p.RewardFlag = 1);
			// The exact call string both entries must record, with the media id and the player's
			// id.
			string wall = "AppDriverManager.OpenWebWindow(" + ClientDefine.AppDriverMediaId + ", " + Game.Player.Id + ")";
			var reward = TicketTab()[0];
			Assert.True(reward.IsRewardItem);
			reward.SendMessage("SelectItemReward");
			Assert.Equal(new[] { wall }, Calls("AppDriverManager.OpenWebWindow"));
			Game.Find<Market>().SendMessage("ButtonReturn");
			Game.Frames();
			OpenPresentBox();
			Game.Tap("Scene_GameMain", "PresentGet", "OnClickReward");
			// The present box banner makes the same call a second time.
			Assert.Equal(new[] { wall, wall }, Calls("AppDriverManager.OpenWebWindow"));
		}

		[Fact]
		public void J23_GachaDrawsWithCoinsAndWithTicketsAndStoresTheItemsWon()
		{
			Game.NewPlayer();
			Game.Tap("Scene_GameMain", "Menus", "OnClickGacha");
			Assert.True(Host.RunUntilScene("Scene_Gacha"));
			var coins = Draw(0);
			Assert.Equal("1", Game.LastRequest("buy_gacha")["gacha_id"]);
			// Worked value: 1000 starting coins, minus the 300-coin box, plus any coins the prize
			// gives.
			Assert.Equal(1000 - 300 + coins.get_money, (int)GameDataManager.PlayerInfo.money);
			// Item prizes are only checked when the draw gave one.
			if (coins.get_item > 0) Assert.Equal(coins.get_item_count, Stored(coins.get_item));

			var tickets = Draw(1);   // first draw costs first_payment (1), later ones payment (3)
			var form = Game.LastRequest("payment_gacha");
			Assert.Equal(("2", "1"), (form["gacha_id"], form["first_payment_flag"]));
			// 10 starting tickets minus the first-draw price of 1, plus any tickets won. The
			// server must agree.
			Assert.Equal(10 - 1 + tickets.get_ticket, (int)GameDataManager.PlayerInfo.total_ticket);
			Assert.Equal(Game.Player.Tickets, GameDataManager.PlayerInfo.total_ticket);
			if (tickets.get_item > 0) Assert.Equal(tickets.get_item_count, Stored(tickets.get_item));
			// After the first ticket draw the button shows the later price of 3.
			Assert.Equal("3", Game.Find<Gacha>().labelButtonEnterNum.Text);
			// The draw is recorded in the play list under gacha 2 with the index the server
			// returned.
			Assert.NotNull(GameDataManager.GachaPlayList.GetItem(2, tickets.get_index));

			Game.Tap("Scene_Gacha", "Gacha", "OnClickBack");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
		}

		[Fact]
		public void J24_QuestListClearsADoneQuestWithItsReward()
		{
			NewPlayer(p => p.Quests[0x320000][1] = 1);   // the server has counted the one object (value_1) it asks for
			Game.Tap("Scene_GameMain", "Menus", "OnClickQuest");
			Assert.True(Host.RunUntilScene("Scene_Quest"));
			Game.Frames();
			// Picks the row of quest 0x320000 among the rows the list built.
			var row = Game.Find<Quest>().scrollView.GetComponentsInChildren<QuestListItem>().Single(q => q.QuestInfo.quest_id == 0x320000);
			Assert.False(row.expGo.active);   // the reward button in place of the progress bar
			row.SendMessage("OnClickDone");
			Game.Frames();
			// Rewards pop up one at a time, coins first and then exp, each closed before the next
			// shows.
			Assert.Equal("QUEST_003", Host.LastPopUp);   // 50 coins
			Ok("Scene_Quest");
			Assert.Equal("QUEST_005", Host.LastPopUp);   // 5 exp
			Ok("Scene_Quest");
			Assert.Equal(0x320000.ToString(), Sent("quest_clear")["quest_id"]);
			// 1000 + 50 coins and 0 + 5 exp.
			Assert.Equal((1050u, 5u), (GameDataManager.PlayerInfo.money, GameDataManager.TownInfo.experience));
			// Once cleared, only the main quest 0x300000 is left on display.
			Assert.Equal(new uint[] { 0x300000 }, GameDataManager.QuestList.Displays().Select(q => q.quest_id));
			// The server's entry for the quest now holds 2.
			Assert.Equal(2, Game.Player.Quests[0x320000][0]);
			Assert.Equal(1050, Game.Player.Money);
		}

		[Fact]
		public void J25_MainQuestPlaysItsScriptFromAFadeOnceThenGoesOnToTheQuestList()
		{
			Game.NewPlayer();
			Game.Tap("Scene_GameMain", "Menus", "OnClickQuest");
			Assert.True(Host.Run(() => Game.Find<MainQuest>() != null, 300));
			// The script is replaced before it is read, with a short one that starts with a fade,
			// so the scene ends quickly.
			Game.Find<MainQuest>().questText[0] = new TextAsset("FadeOUT 0.5\nWait 1") { name = "00300000" };   // begins with a fade
			Game.Frames(15);
			Assert.Equal("Scene_MainQuest", Application.loadedLevelName);
			Assert.True(Host.RunUntilScene("Scene_Quest", 60));
			// The save records that the main quest's script has been shown.
			Assert.True(SaveDataManager.SaveData.questList.IsShowProduction(0x300000));

			Game.Tap("Scene_Quest", "Quest", "OnClickBack");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			trace.Clear();
			// Prints from here on are collected, so the second visit's scene loads can be checked.
			Host.Print = trace.Add;
			Game.Tap("Scene_GameMain", "Menus", "OnClickQuest");
			Assert.True(Host.RunUntilScene("Scene_Quest"));
			// Going to the quests again does not load the main quest scene a second time.
			Assert.DoesNotContain("scene: Scene_MainQuest", trace);
		}

		[Fact]
		public void J26_LevelUpPaysTheRewardsShowsTheUnlocksAndSharesNothingWhileSnsIsLoggedOut()
		{
			// 45 exp plus a friend's 5 exp gives 50, the threshold the level test shows for level
			// 2.
			NewPlayer(p => { p.Exp = 45; p.Presents.Add(FriendPresent(p, exp: 5)); });
			OpenPresentBox().Single(i => i.itemInfo.get_exp == 5).SendMessage("OnSelectItem");
			Ok();
			Assert.True(Host.RunUntilScene("Scene_Levelup"));
			Game.Frames();
			// The level-up is reported to the server.
			Assert.NotNull(Sent("lvup_town"));
			Assert.Equal(2, GameDataManager.TownInfo.level);
			Assert.Equal((1200u, 11u), (GameDataManager.PlayerInfo.money, GameDataManager.PlayerInfo.total_ticket));   // level 2: 200 coins, 1 ticket
			Assert.Equal((2, 1200L, 11L), (Game.Player.Level, Game.Player.Money, Game.Player.Tickets));
			// Four rows are expected in the level-up list.
			Assert.Equal(4, Game.Find<Levelup>().scrollView.ItemCount);   // two objects, a quest, the ticket
			Assert.Contains(GameDataManager.QuestList.Displays(), q => q.quest_id == 0x320001);

			Game.Tap("Scene_Levelup", "Levelup", "OnClickTwitter");
			Game.Tap("Scene_Levelup", "SnsContributionDialog", "OnClickOk");
			Game.Frames();
			// The first share is refused with SNS_008 while logged out.
			Assert.Equal("SNS_008", Host.LastPopUp);
			Ok("Scene_Levelup");
			Game.Tap("Scene_Levelup", "Levelup", "OnClickLine");
			Ok("Scene_Levelup");
			// The second share still reaches its plugin once.
			Assert.Single(Calls("Line.SendText"));
			// Neither share earns a bonus request.
			Assert.Null(Game.LastRequest("tweet_lv_bonus") ?? Game.LastRequest("line_lv_bonus"));
			Game.Tap("Scene_Levelup", "Levelup", "OnClickBack");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
		}

		[Fact]
		public void J27_LoginBonusPopsUpOnTheFirstLoginOfADay()
		{
			Game.NewPlayer();
			// LoginDay 0 makes the next login count as a new day. Tutorial 7 keeps the account
			// past the tutorial.
			lock (Game.Server.Players) { Game.Player.Tutorial = 7; Game.Player.LoginDay = 0; }
			Relogin();
			var bonus = Game.Find<LoginBonus>();
			Assert.NotNull(bonus);
			// Second login count, 100 coins and no tickets for it.
			Assert.Equal((2, 100, 0), (LoginBonus.loginCount, LoginBonus.getMoney, LoginBonus.getTicket));
			Assert.Equal("LOGIN_001", bonus.transform.Find("Wnd/Sprite_Message/Message001").GetComponent<UISysFontLabel>().Text);
			// The cockpit stays hidden while the bonus window is open, and shows again once it is
			// closed.
			Assert.False(Game.Find<MainMenuController>().cockpitGo.active);
			bonus.SendMessage("OnDecide");
			Game.Frames();
			Assert.Null(Game.Find<LoginBonus>());
			Assert.True(Game.Find<MainMenuController>().cockpitGo.active);
		}

		[Fact]
		public void J28_PresentBoxReceivesCurrencyAndObjectsAndKeepsFriendsGiftsInTheHistory()
		{
			NewPlayer(p => p.Presents.Add(FriendPresent(p, money: 50)));
			var rows = OpenPresentBox();
			// The new-player presents plus the one added in setup.
			Assert.Equal(4, rows.Length);   // 5 tickets, an object, the login bonus, the friend's coins
			var ticket = rows.Single(i => i.itemInfo.get_ticket == 5).itemInfo;
			// Rows are found again each time, because the box rebuilds them after each receipt.
			PresentGetItem Row(present_info x) => PresentGet.instance.GetComponentsInChildren<PresentGetItem>().Single(i => i.itemInfo == x);
			Row(ticket).SendMessage("OnSelectItem");
			Game.Frames();
			Ok();
			// The receipt request names the present by its index.
			Assert.Equal(ticket.item_index.ToString(), Game.LastRequest("receive_present")["item_index"]);
			// 10 + 5 = 15 tickets on both sides.
			Assert.Equal((15u, 15L), (GameDataManager.PlayerInfo.total_ticket, Game.Player.Tickets));
			Row(rows.Single(i => i.itemInfo.type == 5).itemInfo).SendMessage("OnSelectItem");
			Game.Frames();
			Ok();
			// The friend's 50 coins: 1000 + 50.
			Assert.Equal(1050u, GameDataManager.PlayerInfo.money);

			var obj = rows.Single(i => i.itemInfo.get_item_template_id == 0x100000).itemInfo;
			Row(obj).SendMessage("OnSelectItem");
			// The object is placed where the camera points, so moving the camera chooses the cell.
			var camera = UICamera.FindCameraForLayer(9).cachedCamera.transform;   // the user pans to a free cell
			Vector3 cell = Map.GridToWorld(new Map.Grid(90, 90));
			camera.localPosition = new Vector3(cell.x, cell.y, camera.localPosition.z);
			Ok();
			Game.Find<PutMenuController>().SendMessage("OnClickDecide");
			var form = Sent("receive_present_object");
			// Worked value: grid (90, 90) packs to 90 << 12 | 90 = 368640 + 90 = 368730.
			Assert.Equal((obj.item_index.ToString(), 0x100000.ToString(), (90 << 12 | 90).ToString()), (form["item_index"], form["item_template_id"], form["item_index_x_y"]));
			Assert.Contains(Game.Player.Placed, o => o.Id == 0x100000 && o.Pos == (90 << 12 | 90));
			// One present is left on the server: of the four, only the login bonus was not
			// received.
			Assert.Single(Game.Player.Presents);

			Game.Tap("Scene_GameMain", "Menus", "OnClickPresent");
			Game.Tap("Scene_GameMain", "PresentGet", "OnHistroy");
			Game.Frames();
			var history = PresentGet.instance.GetComponentsInChildren<PresentHistoryItem>();
			Assert.Single(history);
			// Only the friend's gift is logged, with the name and coins from FriendPresent.
			Assert.Equal(("Friend", (short)50), (SaveDataManager.SaveData.presentLog.GetItem(0).target_name, SaveDataManager.SaveData.presentLog.GetItem(0).get_money));
		}

		[Fact]
		public void J29_PresentCodeFromTheLaunchUrlIsSentOnceAtTheTownMap()
		{
			// The launch URL is set before name entry, so the first arrival at the town map reads
			// it.
			NewPlayer(p => EngineHost.LaunchUrl = "kittykawaii://present?id=GIFT42");
			// The id from the URL goes to the server as the present code.
			Assert.Equal("GIFT42", Sent("start_up_present")["present_code"]);
			// The server answers with a present of type 7 worth one ticket.
			Assert.Contains(Game.Player.Presents, x => x.Type == 7 && x.Ticket == 1);
			Game.Tap("Scene_GameMain", "Menus", "OnClickQuest");   // the town map loads again
			Assert.True(Host.RunUntilScene("Scene_Quest"));
			Game.Tap("Scene_Quest", "Quest", "OnClickBack");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			TalroraRequestManager.SharedInstance.ForceRequestAsync();
			Game.Frames(120);
			// Loading the town map again does not send the code a second time.
			lock (Game.Server.Requests) Assert.Single(Game.Server.Requests, r => r.Key == "start_up_present");
		}

		[Fact]
		public void J30_ReviewEntryOpensTheStoreAndBringsTheReviewPresent()
		{
			Game.NewPlayer();
			Host.Print = trace.Add;
			// The box opens with three rows before the review.
			Assert.Equal(3, OpenPresentBox().Length);
			Game.Tap("Scene_GameMain", "PresentGet", "OnReview");
			// The second present list request is the box refreshing after the review was reported.
			Assert.True(Host.Run(() => Game.Server.Requests.Count(r => r.Key == "get_present_list") == 2, 300));
			Game.Frames();
			Assert.NotNull(Game.LastRequest("review_android"));
			Assert.Contains("OpenURL http://play.google.com/store/apps/details?id=com.example.giftapp", trace);
			// The client marks the review as done.
			Assert.Equal(1, GameDataManager.PlayerInfo.is_review_android);
			var rows = PresentGet.instance.GetComponentsInChildren<PresentGetItem>();
			// The refresh adds a fourth row, the review's present of 2 tickets.
			Assert.Equal(4, rows.Length);
			Assert.Contains(rows, i => i.itemInfo.type == 1 && i.itemInfo.get_ticket == 2);
			// The review entry is gone from the box.
			Assert.Null(PresentGet.instance.GetComponentsInChildren<UIButtonMessage>().FirstOrDefault(b => b.functionName == "OnReview"));
		}

		[Fact]
		public void J41_PausingSchedulesTheComeBackReminders()
		{
			Game.NewPlayer();
			// Clears the calls made while reaching the town map, so index 0 below is the pause's
			// first call.
			lock (PluginCalls.Calls) PluginCalls.Calls.Clear();
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			EngineHost.SendToAll("OnApplicationPause", true);
			// Pausing cancels earlier notifications before scheduling new ones.
			Assert.Equal(Notifier + "CancelNotification()", Calls(Notifier)[0]);
			// Splits each ScheduleNotification(...) string into its arguments: id, three texts and
			// the firing time in Unix seconds.
			var scheduled = Calls(Notifier + "ScheduleNotification(").Select(c => c.TrimEnd(')').Split('(')[1].Split(", ")).ToArray();
			// Five reminders, with ids 3 to 7.
			Assert.Equal(new[] { "3", "4", "5", "6", "7" }, scheduled.Select(s => s[0]));
			Assert.All(scheduled, s => Assert.Equal(new[] { "NOTIFICATION_003", "Kitty Kawaii", "NOTIFICATION_003" }, s[1..4]));
			// The first fires one day (86400 s) after now and the last 14 days after, each within
			// 5 seconds.
			Assert.InRange(long.Parse(scheduled[0][4]) - now, 86400 - 5, 86400 + 5);
			Assert.InRange(long.Parse(scheduled[4][4]) - now, 14 * 86400 - 5, 14 * 86400 + 5);
		}

		[Fact]
		public void J42_GameDataLoadSendsThePushDeviceToken()
		{
			Game.NewPlayer();
			var form = Game.LastRequest("update_device_token_android");
			// The token is empty, push is on, and the language id is Japanese's enum value.
			Assert.Equal(("", "1", ((int)NCLanguage.Japanese).ToString()), (form["device_token"], form["is_push_notification"], form["language_id"]));
			Assert.Equal("", Game.Player.DeviceToken);
		}

		// ---- the rules these jobs rest on ----

		[Fact]
		public void CoinExchangeRefusesWithTooFewTicketsOrPastTheCoinCap()
		{
			// Three tickets, fewer than the second coin item's price.
			NewPlayer(p => p.Tickets = 3);
			OpenMarket(Market.SelectTabCoin);
			Market.itemObject[1].SendMessage("SelectItem");   // costs 5 tickets
			Game.Frames();
			Assert.Equal("MARKET_005", Host.LastPopUp);
			// Agreeing on the shortage pop-up switches to the ticket tab, whose first row is the
			// 10-ticket product.
			Yes();
			Game.Frames();
			Assert.Equal(10u, Market.itemObject[0].GetComponent<MarketItemPurchase>().TicketNum);   // sent to the ticket tab
			// Set on the client only, so the check that adds 1000 coins is made on the client.
			GameDataManager.PlayerInfo.money = 99999000;
			Market.SelectTabCoin();
			Game.Frames();
			Market.itemObject[0].SendMessage("SelectItem");
			Game.Frames();
			Assert.Equal("MARKET_014", Host.LastPopUp);
			// Neither refusal sends an exchange request.
			Assert.Null(Game.LastRequest("payment_change"));
		}

		[Fact]
		public void BillingFailuresReleaseTheScreenAndOnlyAnErrorShowsAPopUp()
		{
			Game.NewPlayer();
			var items = TicketTab();
			items[1].SendMessage("SelectItem");
			Sent("android_payment_start");
			// With no reply from the store, input comes back and no pop-up is shown.
			Assert.True(UICamera.allowInput);   // the buyer's cancel shows nothing
			Assert.Null(Game.Find<PopUpWindowOk>());
			FromStore("purchaseFailed", "{\"response\":6}");
			// Only a failure reply shows a pop-up, with the store's response code in brackets.
			Assert.Equal("MARKET_008(6)", Host.LastPopUp);
			Ok();
			// A receipt the server never handed out is refused: nothing is consumed or added.
			FromStore("purchaseSucceeded", Purchase("ticket_055", "forged"));
			// The end request is still sent, but the server refuses the receipt.
			Sent("android_payment_end");
			Assert.Empty(Calls(Billing + "consume"));
			// Tickets stay at the starting 10 on both sides.
			Assert.Equal((10u, 10L), (GameDataManager.PlayerInfo.total_ticket, Game.Player.Tickets));
		}

		[Fact]
		public void GachaChecksTheBalanceBeforeDrawingAndSendsThePlayerToTheMarket()
		{
			// 100 coins is below the 300-coin box and 0 tickets below the 1-ticket box. The
			// client's tutorial count is set too, so the account counts as past the tutorial.
			NewPlayer(p => { p.Money = 100; p.Tickets = 0; GameDataManager.LoginPlayer.tutorial_count = 7; });   // past the tutorial
			// The login bonus window is closed before the menu is tapped.
			Game.Tap("Scene_GameMain", "LoginBonus", "OnDecide");
			Game.Tap("Scene_GameMain", "Menus", "OnClickGacha");
			Assert.True(Host.RunUntilScene("Scene_Gacha"));
			Game.Frames();
			GameObject.Find("GachaListBox_000").SendMessage("OnClick");   // 300 coins
			Game.Frames();
			Game.Tap("Scene_Gacha", "Gacha", "OnClickEnter");
			Game.Frames();
			// The shortage is caught before any draw request.
			Assert.Equal("MARKET_016", Host.LastPopUp);
			Game.Tap("Scene_Gacha", "PopUpWindowYesNo", "DidTapNo");
			GameObject.Find("GachaListBox_001").SendMessage("OnClick");   // 1 ticket on the first draw
			Game.Frames();
			// With no tickets the button shows the GACHA_015 key instead of a price.
			Assert.Equal("GACHA_015", Game.Find<Gacha>().labelButtonEnterNum.Text);
			Game.Tap("Scene_Gacha", "Gacha", "OnClickEnter");
			Game.Frames();
			Assert.Equal("MARKET_005", Host.LastPopUp);
			Yes("Scene_Gacha");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			// After going back to the town map the market opens by itself.
			Assert.True(Host.Run(() => Market.instance != null, 300));
			Game.Frames();
			Assert.Equal(10u, Market.itemObject[0].GetComponent<MarketItemPurchase>().TicketNum);   // the ticket tab
			// No draw request of either kind was sent.
			Assert.Null(Game.LastRequest("buy_gacha") ?? Game.LastRequest("payment_gacha"));
		}

		[Fact]
		public void QuestProgressCountsFromTheLoadAndClosedQuestsStayClosed()
		{
			Game.NewPlayer();
			var quests = GameDataManager.QuestList;
			// A new player's main quest is 0x300000, and nothing has changed since the load.
			Assert.Equal(0x300000, quests.GetMainQuestId());
			Assert.Equal(roc_quest_list.QuestUpdateState.NONE, quests.Update());
			GameDataManager.TotalInfo.AddBuyObjectCount(1);   // 0x320000 asks for one object
			// One bought object completes 0x320000, reported as a sub-quest change.
			Assert.Equal(roc_quest_list.QuestUpdateState.SUB, quests.Update());
			Assert.Equal(0, quests.Displays().Single(q => q.quest_id == 0x320000).Left());
			quests.Done(0x320000);
			quests.Fire(0x320000);
			quests.Fire(0x320001);   // 100 coins from shops
			// Done and Fire take 0x320000 off the display, and firing 0x320001 adds it.
			Assert.Equal(new uint[] { 0x300000, 0x320001 }, quests.Displays().Select(q => q.quest_id));
			var shops = quests.Displays()[1];
			GameDataManager.TotalInfo.AddReceiveProceedsMoney(30);
			// Progress counts from the quest being fired: 30 of 100, with 70 left.
			Assert.Equal((30, 70), (shops.GetProgress(), shops.Left()));
			GameDataManager.TotalInfo.AddReceiveProceedsMoney(100);
			// Progress may pass the goal (130), while Left stops at 0.
			Assert.Equal((130, 0), (shops.GetProgress(), shops.Left()));
		}

		[Fact]
		public void LevelRisesOneStepAtATimeAtTheTableThresholdsAndStopsAtTheTop()
		{
			Game.NewPlayer();
			var town = GameDataManager.TownInfo;
			int ups = 0;
			Action up = () => ups++;
			GameDataManager.LevelupDelegate += up;
			try
			{
				// 49 exp stays below the 50 needed for level 2.
				GameDataManager.AddTownExp(49);
				Assert.Equal((1, 0), ((int)town.level, ups));
				GameDataManager.AddTownExp(1);
				// Level 2 starts at 50 exp, and level 3 is reached at 150.
				Assert.Equal((2, 1, 50u, 150u), ((int)town.level, ups, town.base_exp, town.next_exp));
				GameDataManager.AddTownExp(1000);   // past level 5 at once: still one step
				// One call raises the level by at most one, however much exp it adds.
				Assert.Equal((3, 2), ((int)town.level, ups));
				GameDataManager.AddTownExp(1);
				GameDataManager.AddTownExp(1);
				// At level 5 base and next are both 500, the top of the table.
				Assert.Equal((5, 4, 500u, 500u), ((int)town.level, ups, town.base_exp, town.next_exp));
				uint exp = town.experience;
				GameDataManager.AddTownExp(10);
				// At the top, added exp is no longer counted.
				Assert.Equal(exp, town.experience);
			}
			finally { GameDataManager.LevelupDelegate -= up; }
		}

		[Fact]
		public void PresentHistoryKeepsOnlyFriendsGiftsAndTheLatestSixteen()
		{
			Game.NewPlayer();
			var log = SaveDataManager.SaveData.presentLog;
			// Types 3 and 0 are not friends' gifts, so the log stays empty.
			PresentGet.AddPresentLog(new present_info { type = 3, get_money = 100 });
			PresentGet.AddPresentLog(new present_info { type = 0, get_ticket = 5 });
			Assert.Equal(0, log.GetItemCount());
			for (int i = 0; i < 18; i++)
				PresentGet.AddPresentLog(new present_info { type = new[] { 5, 9, 10 }[i % 3], target_name = "P" + i, get_time = i });
			Assert.Equal(16, log.GetItemCount());
			// The two oldest, P0 and P1, are dropped, leaving P2 to P17.
			Assert.Equal(("P2", "P17"), (log.GetItem(0).target_name, log.GetItem(15).target_name));
		}

		[Fact]
		public void NotificationsFollowTheEarliestTimersAndStayOffWhenDisabled()
		{
			Game.NewPlayer();
			long now = MCSystem.GetUnixTimeServerTime();
			// Three placed objects in state 6 (600 s, 300 s and one already past) and two in state
			// 1 (900 s and 1200 s).
			foreach (var (state, left) in new[] { (6, 600), (6, 300), (6, -10), (1, 900), (1, 1200) })
				MapObjectPutList.AddItem(new MapObjectPutList.Item { templateId = 0x110000, state = state, endTime = now + left });
			lock (PluginCalls.Calls) PluginCalls.Calls.Clear();
			EngineHost.SendToAll("OnApplicationPause", true);
			var at = Calls(Notifier + "ScheduleNotification(").Select(c => c.TrimEnd(')').Split('(')[1].Split(", ")).ToDictionary(s => s[0], s => long.Parse(s[4]));
			// Notification 1 follows the earliest future state-6 timer, 300 s; the one already
			// past is skipped.
			Assert.InRange(at["1"] - now, 300 - 5, 300 + 5);
			// Notification 2 follows the earliest state-1 timer, 900 s.
			Assert.InRange(at["2"] - now, 900 - 5, 900 + 5);
			lock (PluginCalls.Calls) PluginCalls.Calls.Clear();
			ApplicatinEventsBridge.isDisable = 1;   // NortificationDisable, as Start reads it
			try { EngineHost.SendToAll("OnApplicationPause", true); }
			finally { ApplicatinEventsBridge.isDisable = 0; }
			// With notifications disabled, pausing only cancels and schedules nothing.
			Assert.Equal(new[] { Notifier + "CancelNotification()" }, Calls(Notifier));
		}
	}
}
