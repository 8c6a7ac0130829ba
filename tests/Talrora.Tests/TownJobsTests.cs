/*
 * Plays a new player's town from xUnit the way a player would and checks both the client's state
 * and what the local game server recorded. The helpers turn taps, long presses and one-finger
 * drags into the messages and touches the UI receives, then run frames so the game can react.
 * Server calls are found through Mine and Sent. Sent reads the server's request list for the
 * current player and moves the static mark past each match, so calls are consumed once and in
 * order. Later moves the client's server clock forward to finish construction, growing and shop
 * timers. The constructor and Dispose reset the two pieces of static state.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using MeldavelMC.Unity;
using Talrora.Net;
using UnityEngine;
using Xunit;

namespace Talrora.Tests
{
	/// <summary>The town jobs J09-J19 on a new player's map: market, placing, storage, construction, shops, flowers, roofs, characters.</summary>
	public class TownJobsTests : System.IDisposable
	{
		/// <summary>
		/// Template ids used in the market, on the map and in request forms; the tests compare them
		/// with map objects' ids and with the decimal text of form fields.
		/// </summary>
		const int Object = 0x100000, TicketObject = 0x100001, Planter = 0x110000, Shop = 0x120000, House = 0x140000, Seed = 0x200000;

		/// <summary>
		/// Returns null for an empty cell; any cell an object covers returns that object, as the
		/// house at (100, 100) is also found at (103, 103).
		/// </summary>
		static MapObject At(int x, int y) => Map.GetCell(x, y).mapObject;
		/// <summary>
		/// Camera of UI layer 9, used both to turn cells into screen points and, in Pan, to move
		/// the view.
		/// </summary>
		static Camera GameCamera => UICamera.FindCameraForLayer(9).cachedCamera;
		/// <summary>
		/// Cell to world through the map, then world to screen through the game camera, with z
		/// dropped by the conversion to Vector2; the result depends on where Pan last left the
		/// camera.
		/// </summary>
		static Vector2 Screen(int x, int y) => GameCamera.WorldToScreenPoint(Map.GridToWorld(new Map.Grid(x, y)));

		/// <summary>Sends a message as the button or list row carrying that handler would, then runs frames.</summary>
		static void Send(Component target, string handler, object value = null)
		{
			// With DontRequireReceiver a handler name that nothing answers is a silent no-op, so a
			// wrong name only shows up in later asserts.
			target.gameObject.SendMessage(handler, value, SendMessageOptions.DontRequireReceiver);
			// The frames let the handler's work, and any request it queues, run before the caller
			// reads state.
			Game.Frames();
		}

		/// <summary>A press and release on a row or map cell (OnPress handlers).</summary>
		static void Press(Component target) { Send(target, "OnPress", true); Send(target, "OnPress", false); }

		/// <summary>
		/// Looks up the target by name in the main game scene and calls the handler; the following
		/// frames let popups and windows appear.
		/// </summary>
		static void Tap(string target, string handler) { Game.Tap("Scene_GameMain", target, handler); Game.Frames(); }
		/// <summary>
		/// Confirms the yes/no popup that ticket payments and storing a growing planter raise.
		/// </summary>
		static void Yes() => Tap("PopUpWindowYesNo", "DidTapYes");

		/// <summary>Index of the first server request that Sent has not yet looked at; each test starts afresh.</summary>
		static int mark;

		/// <summary>
		/// xUnit builds a new instance for each test, so mark is reset here; Mine also filters by
		/// the current player's id, so requests from other players in the same server list are
		/// skipped.
		/// </summary>
		public TownJobsTests() => mark = 0;

		/// <summary>The put menu keeps the last rotation in a static field; a turn made here stays with this test.</summary>
		public void Dispose() => PutMenuController.bRotateFlag = 0;

		/// <summary>This player's requests for that API that the server got from index <paramref name="from"/> on.</summary>
		static List<(int index, Dictionary<string, string> form)> Mine(string api, int from = 0)
		{
			// The server keeps form fields as strings, so the player id is compared as its decimal
			// text.
			string me = ReqApiBase.CurrentPlayerID.ToString();
			// The index is attached before Skip, so it stays the position in the whole list, which
			// Sent stores in mark. The list is read under a lock on it, and ToList copies the
			// matches before the lock is released.
			lock (Game.Server.Requests)
				return Game.Server.Requests.Select((r, i) => (i, r)).Skip(from).Where(x => x.r.Key == api && x.r.Value["player_id"] == me).Select(x => (x.i, x.r.Value)).ToList();
		}

		/// <summary>Flushes the request queue as the program does and waits for the server to have answered a new request for that API.</summary>
		static Dictionary<string, string> Sent(string api)
		{
			// Requests can sit in the client's queue; forcing them out keeps the wait below from
			// depending on the queue's own timing.
			TalroraRequestManager.SharedInstance.ForceRequestAsync();
			// Polls until a matching request at or after mark exists, failing with the API name
			// after 600 of Host.Run's waits.
			Assert.True(Host.Run(() => Mine(api, mark).Count > 0, 600), api + " not sent");
			// When several requests match, the last one wins and the earlier ones are consumed
			// with it. Example: matches at indexes 4 and 7 return the form of 7 and set mark to 8,
			// so the next Sent for that API waits for a newer request.
			var last = Mine(api, mark).Last();
			mark = last.index + 1;
			// This frame lets the client apply the server's answer before asserts read money,
			// tickets or states.
			Game.Frames();
			return last.form;
		}

		/// <summary>Server time moves on by that many seconds.</summary>
		static void Later(int seconds) { MCSystem.ServerTimeGap += seconds; Game.Frames(); }

		/// <summary>The user pans the map so the cell is in the middle of the screen.</summary>
		static void Pan(int x, int y)
		{
			Vector3 p = Map.GridToWorld(new Map.Grid(x, y));
			// Only x and y change; z keeps the camera's distance to the map. Buy and the storage
			// test rely on the item appearing at the centred cell.
			GameCamera.transform.localPosition = new Vector3(p.x, p.y, GameCamera.transform.localPosition.z);
		}

		static MarketItem OpenMarketItem(int id, string tab = "SelectTabDecoration")
		{
			// Opens the market from the main menu; the tab message then picks the category, and
			// shops and houses are under SelectTabHouse.
			Tap("Menus", "OnClickMarket");
			Send(Market.instance, tab);
			// Finds the item's row by template id, so the id must be listed under the chosen tab.
			return Market.GetItemObjectFromID(id).GetComponent<MarketItem>();
		}

		/// <summary>Buys an item in the market and places it on the cell (x, y).</summary>
		static MapObject Buy(int id, int x, int y, string tab = "SelectTabDecoration")
		{
			var item = OpenMarketItem(id, tab);
			// Panning comes before selecting because the put menu starts the item at the centred
			// cell, which At(x, y) reads after deciding.
			Pan(x, y);
			Send(item, "SelectItem");
			// Deciding places the item and queues the purchase; callers still use Sent to check
			// that request and consume it.
			Send(Game.Find<PutMenuController>(), "OnClickDecide");
			// After a coin purchase a put menu is still open and callers cancel it; after a ticket
			// purchase none is left.
			return At(x, y);
		}

		/// <summary>Long press on a placed object opens the put menu for it (TouchWorld).</summary>
		static PutMenuController LongPress(int x, int y)
		{
			// TouchWorld reads the press position from lastTouchPosition, so it has to be set
			// before the press.
			UICamera.lastTouchPosition = Screen(x, y);
			Send(TouchWorld.instance, "OnPress", true);
			// Holding for 60 frames between press and release makes this a long press rather than
			// a tap.
			Game.Frames(60);
			Send(TouchWorld.instance, "OnPress", false);
			return Game.Find<PutMenuController>();
		}

		/// <summary>One finger drags the object on the put menu from one cell to another.</summary>
		static void Drag(int x, int y, int toX, int toY)
		{
			// Both points are taken from the same camera position before the finger goes down.
			Vector2 from = Screen(x, y), to = Screen(toX, toY);
			// Two frames after each of down, move and up let the put menu's update see every touch
			// phase.
			Input.HostTouches.Add(new Touch { position = from });
			Game.Frames(2);
			Input.HostTouches[0] = new Touch { position = to };
			Game.Frames(2);
			// Clearing the list lifts the finger; the last frames let the drop settle before the
			// caller decides.
			Input.HostTouches.Clear();
			Game.Frames(2);
		}

		[Fact]
		public void J09_TownMapShowsTheWorldsObjectsPrettyTotalsAndHeader()
		{
			Game.NewPlayer("Town");
			// Counts only world-0 entries; the world is kept above bit 24 of a position, as
			// ServerRowsBecomeStatesByTheirTimes shows.
			Assert.Equal(3, MapObjectPutList.ToArray().Count(p => p.world == 0));
			Assert.Equal(House, At(103, 103).id);
			// The planter at (95, 100) starts empty, waiting for a seed; the Sow helper uses it.
			Assert.Equal(MapObjectPutList.State.WaitFlower, At(95, 100).state);
			Assert.Equal(0x108000, At(100, 94).id);
			Assert.Null(At(104, 104));
			// Pretty totals by index on a new map: 12, 10 and 2. Buying Object raises index 0 to
			// 13 and removing it brings it back to 12.
			Assert.Equal(12, Map.GetPrettyValue(0));
			Assert.Equal(10, Map.GetPrettyValue(1));
			Assert.Equal(2, Map.GetPrettyValue(5));
			var header = Game.Find<PlayerInfoController>();
			Assert.Equal("Town", header.labelPlayerName.Text);
			Assert.Equal("1000", header.labelMoney.Text);
			Assert.Equal("10", header.labelTicket.Text);
			Assert.Equal("1", header.labelLevel.Text);
			// A finished shop is needed for guests; Later(11) passes its 10 seconds of
			// construction.
			BuildShop();
			Later(11);
			Sent("end_set_object");
			// The long wait is because guests walk into shops on their own timing.
			Assert.True(Host.Run(() => Game.Find<CharacterObjectGuest>()?.State == CharaData.State.InShop, 300000), "no guest went into the shop");
			Assert.True(Host.Run(() => Game.Find<CharacterObjectGuest>().State != CharaData.State.InShop, 60), "the guest stayed in the shop");
		}

		/// <summary>Stores every map object still waiting for its model but the last, in the frame in which the seventeenth load waits
		/// (its LateUpdate runs after the map objects', as it is made after them).</summary>
		class StoreWaitingObjects : MonoBehaviour
		{
			/// <summary>
			/// The one object left on the map; static so the test can read it after the helper has
			/// destroyed itself.
			/// </summary>
			public static MapObject kept;
			void LateUpdate()
			{
				// Does nothing until more than 16 loads are in progress, and nothing at all once
				// kept is set.
				if (kept != null || MapObject.loadingCount <= 16) return;
				// The 20 objects the test placed at x 70, 72, ... 108 on row 80; those without a
				// modelGo are still loading.
				var waiting = Enumerable.Range(0, 20).Select(i => At(70 + 2 * i, 80)).Where(o => o.modelGo == null).ToList();
				kept = waiting.Last();
				// Removing all but the last while their loads are in flight is the case under
				// test; the last one must still finish loading.
				foreach (var o in waiting.Take(waiting.Count - 1)) Map.RemoveObject(o);
				// Destroying the helper stops it from running in later frames.
				Destroy(gameObject);
			}
		}

		[Fact]
		public void J09_AnObjectStoredWhileItWaitsAnExtraFrameToLoadDoesNotStopTheOthersLoading()
		{
			Game.NewPlayer();
			lock (Game.Server.Players)
				for (int i = 0; i < 20; i++) Game.Player.Placed.Add(new GameServer.Placed { Id = Object, Pos = (70 + 2 * i) << 12 | 80, Status = 2 });
			// The game starts only after the rows are on the server, so the town loads all 20.
			Game.Start();
			Game.Tap("Scene_Title", "Title", "OnClickStart");
			Assert.True(Host.Run(() => Map.GetCell(70, 80)?.mapObject != null, 3000), "the town was not built");
			// Reset because the field is static and would otherwise keep an earlier run's object.
			StoreWaitingObjects.kept = null;
			// Made after the map objects, so its LateUpdate runs after theirs in the same frame.
			new GameObject("player").AddComponent<StoreWaitingObjects>();
			Assert.True(Host.Run(() => StoreWaitingObjects.kept != null, 3000), "no seventeenth load in one frame");
			Assert.True(Host.Run(() => StoreWaitingObjects.kept.modelGo != null, 60), "the last object's model never loaded");
		}

		[Fact]
		public void J10_MarketBuysAndPlacesWithCoins()
		{
			Game.NewPlayer();
			var placed = Buy(Object, 90, 90);
			var req = Sent("buy_object");
			Assert.Equal(Object.ToString(), req["item_template_id"]);
			Assert.Equal((90 << 12 | 90).ToString(), req["item_index_x_y"]);
			// Way 0 is an unturned object; one rotation in J11 sends "1".
			Assert.Equal("0", req["way"]);
			Assert.Equal(Object, placed.id);
			// The player starts with 1000 coins and Object costs 30; client and server must agree.
			Assert.Equal(970u, GameDataManager.PlayerInfo.money);
			Assert.Equal(970, Game.Player.Money);
			Assert.Equal(1u, GameDataManager.TownInfo.experience);
			Assert.Contains(MapObjectPutList.ToArray(), p => p.templateId == Object && p.gridX == 90 && p.gridY == 90);
			Assert.Equal(13, Map.GetPrettyValue(0));
		}

		[Fact]
		public void MarketWhoseThumbnailAtlasIsMissingStillTakesInput()
		{
			Game.NewPlayer();
			// Removes the market's thumbnail bundle from the map asset manager so the thumbnails
			// cannot load.
			Game.LoseBundle(TalroraApp.SharedInstance.MapAssetManager, "Thm_Building_Atlas");
			Tap("MainMenuController", "OnClickMarket");
			// The market must still open and UICamera.allowInput come back on within 100 waits.
			Assert.True(Host.Run(() => Game.Find<Market>() != null && UICamera.allowInput, 100));
		}

		[Fact]
		public void J10_MarketBuysAndPlacesWithTickets()
		{
			Game.NewPlayer();
			Buy(TicketObject, 90, 90);
			// A ticket item goes through payment_object, not buy_object: tickets go from 10 to 9
			// and money stays at 1000.
			var req = Sent("payment_object");
			Assert.Equal(TicketObject.ToString(), req["item_template_id"]);
			Assert.Equal(9u, GameDataManager.PlayerInfo.total_ticket);
			Assert.Equal(9, Game.Player.Tickets);
			Assert.Equal(1000u, GameDataManager.PlayerInfo.money);
			Assert.Null(Game.Find<PutMenuController>());
		}

		[Fact]
		public void J11_MovesAndRotatesAPlacedObject()
		{
			Game.NewPlayer();
			var obj = Buy(Object, 90, 90);
			// Closes the put menu left open by the coin purchase so the long press opens one for
			// the placed object.
			Send(Game.Find<PutMenuController>(), "OnClickCancel");
			var menu = LongPress(90, 90);
			Drag(90, 90, 85, 88);
			// One turn after the drag; the rotation stays in a static field until Dispose clears
			// it.
			Send(menu, "OnClickRotate");
			Send(menu, "OnClickDecide");
			var req = Sent("move_object");
			// Both old and new positions use the packed x << 12 | y form.
			Assert.Equal((90 << 12 | 90).ToString(), req["old_item_index_x_y"]);
			Assert.Equal((85 << 12 | 88).ToString(), req["new_item_index_x_y"]);
			Assert.Equal("1", req["way"]);
			// The same instance moves, rather than a new object being made at the target cell.
			Assert.Same(obj, At(85, 88));
			Assert.Null(At(90, 90));
			Assert.Equal(1, obj.rotate);
			Assert.Contains(Game.Player.Placed, o => o.Id == Object && o.Pos == (85 << 12 | 88) && o.Way == 1);
		}

		[Fact]
		public void J11_RemovesAPlacedObject()
		{
			Game.NewPlayer();
			Buy(Object, 90, 90);
			Send(Game.Find<PutMenuController>(), "OnClickCancel");
			var menu = LongPress(90, 90);
			Send(menu, "OnClickRemove");
			// The removal is confirmed through the put menu's own RemoveYes, not the yes/no popup.
			Send(menu, "RemoveYes");
			var req = Sent("delete_object");
			Assert.Equal((90 << 12 | 90).ToString(), req["item_index_x_y"]);
			Assert.Null(At(90, 90));
			Assert.DoesNotContain(MapObjectPutList.ToArray(), p => p.templateId == Object);
			Assert.DoesNotContain(Game.Player.Placed, o => o.Id == Object);
			Assert.Equal(12, Map.GetPrettyValue(0));
		}

		[Fact]
		public void J12_StoresAnObjectInTheStorageBoxAndTakesItOut()
		{
			Game.NewPlayer();
			Buy(Object, 90, 90);
			Send(Game.Find<PutMenuController>(), "OnClickCancel");
			// Storing needs no confirmation; the object leaves the map at once.
			Send(LongPress(90, 90), "OnClickWarehouse");
			Assert.Equal((90 << 12 | 90).ToString(), Sent("push_object")["item_index_x_y"]);
			Assert.Null(At(90, 90));
			Assert.Equal(1, MapObjectWarehouseList.GetItemFromID(Object).item_count);
			// The server keeps stored counts by unsigned template id.
			Assert.Equal(1, Game.Player.Back[(uint)Object]);

			Tap("Menus", "OnClickStorageBox");
			Send(Game.Find<StorageBox>(), "OnSelectTabNormal");
			// As with Buy, the pan decides the cell where the stored object comes back out.
			Pan(80, 92);
			// Pressing the storage row opens the put menu for that item.
			Press(Game.Find<StorageBoxItem>());
			Send(Game.Find<PutMenuController>(), "OnClickDecide");
			var req = Sent("pop_object");
			Assert.Equal((80 << 12 | 92).ToString(), req["item_index_x_y"]);
			Assert.Equal(Object, At(80, 92).id);
			// Once the count reaches zero the client's storage entry is gone, while the server
			// still keeps a zero count.
			Assert.Null(MapObjectWarehouseList.GetItemFromID(Object));
			Assert.Equal(0, Game.Player.Back[(uint)Object]);
			Assert.Contains(Game.Player.Placed, o => o.Id == Object && o.Pos == (80 << 12 | 92));
		}

		/// <summary>A shop bought in the market: 100 coins and 10 seconds of construction.</summary>
		static MapObject BuildShop()
		{
			var shop = Buy(Shop, 90, 90, "SelectTabHouse");
			// Consumes the buy_object request so later calls to Sent only match what comes after
			// it.
			Sent("buy_object");
			return shop;
		}

		[Fact]
		public void J13_ConstructionFinishesWhenItsTimeIsUp()
		{
			Game.NewPlayer();
			var shop = BuildShop();
			Assert.Equal(MapObjectPutList.State.Building, shop.state);
			// 1000 coins less the shop's 100; experience is only paid when construction ends.
			Assert.Equal(900u, GameDataManager.PlayerInfo.money);
			Assert.Equal(0u, GameDataManager.TownInfo.experience);
			// 11 seconds is past the 10-second build, so the client sends end_set_object on its
			// own.
			Later(11);
			Assert.Equal((90 << 12 | 90).ToString(), Sent("end_set_object")["item_index_x_y"]);
			Assert.Equal(MapObjectPutList.State.ShopSale, shop.state);
			// Finishing pays 5 experience, and the server row moves to status 2.
			Assert.Equal(5u, GameDataManager.TownInfo.experience);
			Assert.Equal(5, Game.Player.Exp);
			Assert.Equal(2, Game.Player.Placed.Single(o => o.Id == Shop).Status);
		}

		[Fact]
		public void J13_HouseUnderConstructionShowsTheScaffoldAndGetsItsRoofWhenBuilt()
		{
			Game.NewPlayer();
			// Changed before Game.Start so the client loads this player data; without the starting
			// house, the bought one is the only house on the map.
			lock (Game.Server.Players) { Game.Player.Placed.RemoveAll(o => o.Id == House); Game.Player.Level = 3; Game.Player.Money = 2000; }
			Game.Start();
			Game.Tap("Scene_Title", "Title", "OnClickStart");
			Game.ToTownMap();
			var house = Buy(0x140001, 90, 90, "SelectTabHouse");
			Sent("buy_object");
			Assert.Equal(MapObjectPutList.State.Building, house.state);
			// While building, every child transform is active and none is named Roof; the second
			// argument names a failing transform.
			Assert.All(house.modelGo.GetComponentsInChildren<Transform>(true), t => Assert.True(t.gameObject.active && t.name != "Roof", t.name));
			// 61 seconds passes this house's construction time.
			Later(61);
			Sent("end_set_object");
			Assert.Contains(house.modelGo.GetComponentsInChildren<Transform>(true), t => t.name == "Roof");
		}

		[Fact]
		public void J13_ConstructionFinishesAtOnceWithTickets()
		{
			Game.NewPlayer();
			var shop = BuildShop();
			Send(shop, "SelectObject");
			// OnEndTime asks to finish with tickets, and Yes pays.
			Send(Game.Find<SubWindowBuilding>(), "OnEndTime");
			Yes();
			Assert.Equal(Shop.ToString(), Sent("payment_end_set_object")["item_template_id"]);
			// After the payment the client still sends end_set_object, as with a timed finish.
			Sent("end_set_object");
			Assert.Equal(MapObjectPutList.State.ShopSale, shop.state);
			Assert.Null(Game.Find<SubWindowBuilding>());
			Assert.Equal(9u, GameDataManager.PlayerInfo.total_ticket);
			Assert.Equal(9, Game.Player.Tickets);
			Assert.Equal(5, Game.Player.Exp);
		}

		[Fact]
		public void J14_ShopProceedsAfterFinishingEarly()
		{
			Game.NewPlayer();
			var shop = BuildShop();
			Later(11);
			Send(shop, "SelectObject");
			// The store window's OnEndTime pays a ticket to end the sale timer early, leaving
			// proceeds ready in ShopSales.
			Send(Game.Find<SubWindowStore>(), "OnEndTime");
			Yes();
			Assert.Equal(Shop.ToString(), Sent("payment_receive_proceeds")["item_template_id"]);
			Assert.Equal(MapObjectPutList.State.ShopSales, shop.state);
			Assert.Equal(9u, GameDataManager.PlayerInfo.total_ticket);
			Send(shop, "SelectObject");
			// Selecting the shop again collects the proceeds.
			Assert.Equal((90 << 12 | 90).ToString(), Sent("receive_proceeds")["item_index_x_y"]);
			Assert.Equal(MapObjectPutList.State.ShopSale, shop.state);
			// 900 + 50 proceeds = 950 coins and 5 + 5 = 10 experience; tickets stay at 9.
			Assert.Equal(950u, GameDataManager.PlayerInfo.money);
			Assert.Equal(10u, GameDataManager.TownInfo.experience);
			Assert.Equal(950, Game.Player.Money);
			Assert.Equal(9, Game.Player.Tickets);
			Assert.Equal(10, Game.Player.Exp);
		}

		[Fact]
		public void J14_ShopRanksUp()
		{
			Game.NewPlayer();
			var shop = BuildShop();
			Later(11);
			Send(shop, "SelectObject");
			var window = Game.Find<SubWindowStore>();
			Send(window, "OnRankUP");
			// OnRankUP asks and RankupOK confirms the rank-up.
			Send(window, "RankupOK");
			Assert.Equal(Shop.ToString(), Sent("lvup_shop")["item_template_id"]);
			// The shop takes the next template id and starts building again.
			Assert.Equal(0x120001, shop.id);
			Assert.Equal(MapObjectPutList.State.Building, shop.state);
			// 900 less 200 for the rank-up.
			Assert.Equal(700u, GameDataManager.PlayerInfo.money);
			Assert.Equal(700, Game.Player.Money);
			Later(11);
			Sent("end_set_object");
			// The second completion pays 10 experience: 5 + 10 = 15.
			Assert.Equal(15u, GameDataManager.TownInfo.experience);
			Assert.Equal(15, Game.Player.Exp);
			Assert.Equal(0x120001u, Game.Player.Placed.Single(o => o.Pos == (90 << 12 | 90)).Id);
		}

		/// <summary>
		/// Reads the cell each time, so callers see the planter's current state.
		/// </summary>
		static MapObject Planted => At(95, 100);

		/// <summary>Taps the empty planter and the seed's row of the sowing window.</summary>
		static void Sow(int seed = Seed, bool magicCan = false)
		{
			Send(Planted, "SelectObject");
			// The checkbox turns on the magic watering can before the seed is picked.
			if (magicCan) Send(Game.Find<SubWindowSowing_MagicWateringCan_Check>(), "OnActivateWateringCanCheck", true);
			var rows = Game.Find<SubWindowSowing>().GetComponentsInChildren<SubWindowSowingItem>();
			// Single requires exactly one row for that seed.
			Press(rows.Single(r => r.itemID == seed));
		}

		[Fact]
		public void J15_SowsASeedInTheEmptyPlanter()
		{
			Game.NewPlayer();
			Sow();
			var req = Sent("buy_seed");
			Assert.Equal(Planter.ToString(), req["item_template_id"]);
			Assert.Equal((95 << 12 | 100).ToString(), req["item_index_x_y"]);
			Assert.Equal(Seed.ToString(), req["seed_id"]);
			Assert.Equal("0", req["exchange_flag"]);
			Assert.Equal(MapObjectPutList.State.GrowFlower, Planted.state);
			// This seed grows for 30 seconds and costs 10 coins.
			Assert.Equal(30, Planted.endTime - Planted.startTime);
			Assert.Equal(990u, GameDataManager.PlayerInfo.money);
			Assert.Equal(990, Game.Player.Money);
			// Status 3 is a growing planter on the server; 2 is an empty one.
			Assert.Equal(3, Game.Player.Placed.Single(o => o.Id == Planter).Status);
			Assert.Null(Game.Find<SubWindowSowing>());
		}

		[Fact]
		public void J15_MagicWateringCanHalvesTheGrowTime()
		{
			Game.NewPlayer();
			// Client and server both get 2 ticket pieces, so the can can be used and the counts
			// stay equal.
			GameDataManager.PlayerInfo.ticket_piece = 2;
			lock (Game.Server.Players) Game.Player.TicketPiece = 2;
			Sow(magicCan: true);
			Assert.Equal("1", Sent("buy_seed")["exchange_flag"]);
			// The can costs one piece and halves 30 seconds to 15.
			Assert.Equal(15, Planted.endTime - Planted.startTime);
			Assert.Equal(1u, GameDataManager.PlayerInfo.ticket_piece);
			Assert.Equal(1, Game.Player.TicketPiece);
			Assert.Equal(15, Game.Player.Placed.Single(o => o.Id == Planter).End);
		}

		[Fact]
		public void J16_FlowerGrowsAndIsHarvested()
		{
			Game.NewPlayer();
			Sow();
			// 31 seconds is past the 30-second growth, so the flower is in bloom.
			Later(31);
			Assert.Equal(MapObjectPutList.State.BlowFlower, Planted.state);
			Send(Planted, "SelectObject");
			// Selecting a blooming flower harvests it at once, paying 50 experience before the
			// request is checked.
			Assert.Equal(MapObjectPutList.State.WaitFlower, Planted.state);
			Assert.Equal(50u, GameDataManager.TownInfo.experience);
			Assert.Equal(Seed.ToString(), Sent("harvest_flower")["seed_id"]);
			// The level-up scene follows the harvest's experience.
			Assert.True(Host.RunUntilScene("Scene_Levelup"));   // 50 exp: level 2, 200 coins
			Sent("lvup_town");
			// 990 after sowing + 30 from the harvest + 200 for level 2 = 1220.
			Assert.Equal((1220u, 1220L, 50L), (GameDataManager.PlayerInfo.money, Game.Player.Money, Game.Player.Exp));
			Assert.Equal(2, Game.Player.Placed.Single(o => o.Id == Planter).Status);
		}

		[Fact]
		public void J16_InstantGrowWithTickets()
		{
			Game.NewPlayer();
			Sow();
			Send(Planted, "SelectObject");
			Send(Game.Find<SubWindowGrowFlower>(), "OnEndTime");
			Yes();
			Assert.Equal(Seed.ToString(), Sent("payment_harvest_flower")["seed_id"]);
			// Paying for instant growth brings the flower to bloom; it is not harvested until
			// selected again.
			Assert.Equal(MapObjectPutList.State.BlowFlower, Planted.state);
			Assert.Equal(9u, GameDataManager.PlayerInfo.total_ticket);
			Assert.Equal(9, Game.Player.Tickets);
		}

		[Fact]
		public void J16_DeadFlowerIsDumped()
		{
			Game.NewPlayer();
			Sow();
			// 3600 seconds past bloom is beyond this seed's dead time; a dead time counts from
			// start + grow time, as ServerRowsBecomeStatesByTheirTimes shows.
			Later(31 + 3600);
			Assert.Equal(MapObjectPutList.State.DeadFlower, Planted.state);
			Send(Planted, "SelectObject");
			Assert.Equal(Seed.ToString(), Sent("dump_dead_flower")["seed_id"]);
			Assert.Equal(MapObjectPutList.State.WaitFlower, Planted.state);
			Assert.Equal(2, Game.Player.Placed.Single(o => o.Id == Planter).Status);
		}

		static CharacterObjectKitty Kitty()
		{
			// Kitty appears on her own, so the wait is for her to exist and finish IsInit.
			Assert.True(Host.Run(() => Game.Find<CharacterObjectKitty>() != null && Game.Find<CharacterObjectKitty>().IsInit, 600), "Kitty did not come out");
			return Game.Find<CharacterObjectKitty>();
		}

		[Fact]
		public void J17_KittyWatersTheNewlySownPlanter()
		{
			Game.NewPlayer();
			var kitty = Kitty();
			Sow();
			// Sowing makes Kitty start watering at once.
			Assert.Equal(CharaData.State.Watering, kitty.State);
		}

		[Fact]
		public void J17_WateringAFriendsGrowingFlowerGivesTheFriendTapBonus()
		{
			Game.NewPlayer();
			var friend = Game.Server.Friend;
			// Setting the server row's Start to now makes the friend's planter a growing one when
			// the friend's town loads.
			lock (Game.Server.Players) friend.Placed.Single(o => o.Id == Planter).Start = GameServer.Server.Now;
			// Puts the friend on the local friend list so the list scene shows the friend.
			SaveDataManager.SaveData.friendList.addFriendInfoByTwitter(friend.Id, "Friend", 3, "9001", "friend_tw");
			Game.Tap("Scene_GameMain", "MainMenuController", "OnClickFriendList");
			Game.Tap("Scene_FriendList", "OnClickDelegate", "OnClick");
			// The failure message names the scene that was loaded instead.
			Assert.True(Host.Run(() => GameObject.Find("MagicWateringCan") != null, 3000), "no watering can in " + Application.loadedLevelName);
			// FriendWatering reads the tap position from lastTouchPosition, aimed here at the
			// friend's planter.
			UICamera.lastTouchPosition = Screen(95, 100);
			Game.Tap("Scene_FriendTown", "FriendWatering", "OnClick");
			Game.Frames();
			var req = Sent("friend_tap_bonus");
			Assert.Equal(friend.Id.ToString(), req["target_player_id"]);
			Assert.Equal("11", req["item_template_id"]);
			// The bonus ends with one ticket piece on both client and server.
			Assert.Equal(1u, GameDataManager.PlayerInfo.ticket_piece);
			Assert.Equal(1, Game.Player.TicketPiece);
			// The friend's TappedBy records this player's id in each entry's first element.
			Assert.Contains(friend.TappedBy, t => (uint)t[0] == Game.Player.Id);
		}

		[Fact]
		public void J18_BuysARoofWithTicketsAndChangesBack()
		{
			Game.NewPlayer();
			var house = At(100, 100);
			// Opens the house window afresh for each choice and picks the row by decoration id.
			SubWindowHouseItem Row(int id)
			{
				Send(house, "SelectObject");
				return Game.Find<SubWindowHouse>().GetComponentsInChildren<SubWindowHouseItem>().Single(r => r.itemID == id);
			}
			Press(Row(0x150002));
			Yes();
			var req = Sent("payment_decoration");
			Assert.Equal(House.ToString(), req["item_template_id"]);
			Assert.Equal(0x150002.ToString(), req["decoration_id"]);
			// An old id of 0 means the house had the default roof.
			Assert.Equal("0", req["old_decoration_id"]);
			Assert.Equal(0x150002u, house.putData.decorationId);
			// This roof costs two tickets: 10 go to 8.
			Assert.Equal(8u, GameDataManager.PlayerInfo.total_ticket);
			Assert.Equal(8, Game.Player.Tickets);
			Assert.Equal(0x150002u, Game.Player.Placed.Single(o => o.Id == House).Deco);

			// Row 0 is the default roof; going back needs no confirmation and is sent as
			// change_decoration.
			Press(Row(0));
			req = Sent("change_decoration");
			Assert.Equal("0", req["decoration_id"]);
			Assert.Equal(0x150002.ToString(), req["old_decoration_id"]);
			Assert.Equal(0u, house.putData.decorationId);
			Assert.Equal(0u, Game.Player.Placed.Single(o => o.Id == House).Deco);
			// The bought roof stays among the player's decorations after it is taken off.
			Assert.Contains(0x150002u, Game.Player.Decorations);
		}

		[Fact]
		public void J19_TappingAGuestsBalloonGivesTheTapBonus()
		{
			Game.NewPlayer();
			lock (Game.Server.Players)   // seven shops selling: a guest goes from shop to shop and now and then comes out with a balloon
				for (int i = 0; i < 7; i++) Game.Player.Placed.Add(new GameServer.Placed { Id = Shop, Pos = (80 + 4 * i) << 12 | 90, Status = 2, Start = GameServer.Server.Now, End = 86400 });
			Game.Start();
			Game.Tap("Scene_Title", "Title", "OnClickStart");
			Game.ToTownMap();
			UIButtonMessage balloon = null;
			// The balloon is a UIButtonMessage whose function is TouchBalloon on some guest;
			// guests walk on their own, so the wait is long.
			Assert.True(Host.Run(() => (balloon = Game.Find<CharacterObjectGuest>()?.GetComponentsInChildren<UIButtonMessage>().FirstOrDefault(b => b.functionName == "TouchBalloon")) != null, 900000), "no guest's balloon");
			Send(balloon, "OnClick");
			var req = Sent("character_tap_bonus");
			// The bonus row comes from the server's table by the sent bonus_id; columns 3 and 4
			// are the coins and experience checked below.
			var bonus = (object[])GameServer.Server.Row("tm_character_tap_bonus_info", int.Parse(req["bonus_id"]));
			Assert.Equal(1000 + (int)bonus[3], (int)GameDataManager.PlayerInfo.money);
			Assert.Equal(1000 + (int)bonus[3], Game.Player.Money);
			Assert.Equal((int)bonus[4], Game.Player.Exp);
			Assert.NotNull(Game.Find<SubWindowCharacter>());
		}

		// ---- the rules these jobs rest on ----

		[Fact]
		public void PutMenuRefusesCellsThatAreTakenOrBlockedByTheBackground()
		{
			Game.NewPlayer();
			var item = OpenMarketItem(Object);
			Pan(101, 101);
			Send(item, "SelectItem");
			var menu = Game.Find<PutMenuController>();
			// Deciding on the house's cell at (101, 101) is refused and the put menu stays open.
			Send(menu, "OnClickDecide");
			// Cell index 80 * mapGridX + 90 is row 80, column 90, that is cell (90, 80), which the
			// background then blocks.
			Map.BgFlagSetup((80 * Map.mapGridX + 90).ToString());
			Drag(101, 101, 90, 80);
			Send(menu, "OnClickDecide");
			Assert.Null(At(90, 80));
			Assert.Equal(House, At(101, 101).id);
			Assert.Equal(1000u, GameDataManager.PlayerInfo.money);
			// Neither refusal spends money or sends buy_object.
			Assert.Empty(Mine("buy_object"));
			// One cell to the right is free and not blocked, so that placement is accepted.
			Drag(90, 80, 91, 80);
			Send(menu, "OnClickDecide");
			Assert.Equal(Object, At(91, 80).id);
		}

		[Fact]
		public void MovingAnObjectMayReuseItsOwnCells()
		{
			Game.NewPlayer();
			var house = At(100, 100);
			var menu = LongPress(100, 100);
			// The house moves one cell right, so its new cells overlap its old ones; the move is
			// still accepted.
			Drag(100, 100, 101, 100);
			Send(menu, "OnClickDecide");
			Assert.Equal((101 << 12 | 100).ToString(), Sent("move_object")["new_item_index_x_y"]);
			Assert.Same(house, At(104, 103));
			Assert.Null(At(100, 100));
		}

		/// <summary>
		/// 20 coins are below Object's 30 (MARKET_004_2); no tickets for the ticket item
		/// (MARKET_005); 0x130000 with enough of both shows no popup but also opens no put menu.
		/// </summary>
		[Theory]
		[InlineData(Object, 20u, 10u, "MARKET_004_2")]
		[InlineData(TicketObject, 1000u, 0u, "MARKET_005")]
		[InlineData(0x130000, 1000u, 10u, null)]
		public void MarketRefusesWhatThePlayerCannotPayOrHasNotUnlocked(int id, uint money, uint tickets, string popUp)
		{
			Game.NewPlayer();
			// Cleared so the third case reads null only when no popup appeared at all.
			Host.LastPopUp = null;
			// Only the client is changed, since nothing should reach the server.
			GameDataManager.PlayerInfo.money = money;
			GameDataManager.PlayerInfo.total_ticket = tickets;
			Send(OpenMarketItem(id), "SelectItem");
			Game.Frames();
			Assert.Equal(popUp, Host.LastPopUp);
			Assert.Null(Game.Find<PutMenuController>());
		}

		[Fact]
		public void FlowerDoesNotBloomBeforeItsGrowTimeIsUp()
		{
			Game.NewPlayer();
			Sow();
			// 20 seconds is less than the 30-second growth.
			Later(20);
			Assert.Equal(MapObjectPutList.State.GrowFlower, Planted.state);
			Send(Planted, "SelectObject");
			// Selecting a growing planter opens the grow window instead of harvesting.
			Assert.NotNull(Game.Find<SubWindowGrowFlower>());
			Assert.Empty(Mine("harvest_flower"));
		}

		[Fact]
		public void ServerRowsBecomeStatesByTheirTimes()
		{
			// The client's server clock, so the times compare the same way they do in the game.
			long now = MCSystem.GetUnixTimeServerTime();
			// 1 << 24 | 5 << 12 | 7 unpacks to world 1, x 5, y 7.
			var growing = MapObjectPutList.SetPlanterInfo(new planter_info { item_template_id = Planter, item_index_x_y = 1 << 24 | 5 << 12 | 7, status = 3, seed_id = Seed, start_time = now, end_time = 30, dead_time = 100 });
			Assert.Equal((1, 5, 7), (growing.world, growing.gridX, growing.gridY));
			Assert.Equal((int)MapObjectPutList.State.GrowFlower, growing.state);
			// start + end_time + dead_time = now + 30 + 100.
			Assert.Equal(now + 130, growing.deadTime);
			// A status 2 planter is empty whatever its times are.
			Assert.Equal((int)MapObjectPutList.State.WaitFlower, MapObjectPutList.SetPlanterInfo(new planter_info { status = 2 }).state);
			Assert.Equal((int)MapObjectPutList.State.ShopSale, MapObjectPutList.SetShopInfo(new shop_info { status = 2, start_time = now, end_time = 60 }).state);
			// Started 61 seconds ago with a 60-second sale, so the proceeds are ready (ShopSales);
			// at now it is still ShopSale.
			Assert.Equal((int)MapObjectPutList.State.ShopSales, MapObjectPutList.SetShopInfo(new shop_info { status = 2, start_time = now - 61, end_time = 60 }).state);
			// Status 1 stays Building even after its time has passed.
			Assert.Equal((int)MapObjectPutList.State.Building, MapObjectPutList.SetShopInfo(new shop_info { status = 1, start_time = now - 61, end_time = 60 }).state);
		}

		[Fact]
		public void ConstructionFinishedWhileAwayIsShownOnReturn()
		{
			Game.NewPlayer();
			GameDataManager.LoginPlayer.tutorial_count = 7;
			BuildShop();
			// Leaves the town during construction and lets the time pass in the friend list.
			Game.Tap("Scene_GameMain", "MainMenuController", "OnClickFriendList");
			Assert.True(Host.RunUntilScene("Scene_FriendList"));
			Later(11);
			Game.Tap("Scene_FriendList", "FriendList", "OnClickBack");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			// On return a BuildingScene appears and sends end_set_object itself.
			Assert.True(Host.Run(() => Game.Find<BuildingScene>() != null, 300), "no BuildingScene");
			Assert.Equal((90 << 12 | 90).ToString(), Sent("end_set_object")["item_index_x_y"]);
			Assert.True(Host.Run(() => Game.Find<BuildingScene>() == null, 3000), "BuildingScene did not end");
			Assert.Equal(MapObjectPutList.State.ShopSale, At(90, 90).state);
			Assert.Equal(5u, GameDataManager.TownInfo.experience);
			// Input must be on again once the scene has ended.
			Assert.True(UICamera.allowInput);
		}

		[Fact]
		public void MultiSelectStoresTappedObjectsButNotOnesUnderConstruction()
		{
			Game.NewPlayer();
			BuildShop();
			// A shop still under construction and a planter with a growing flower.
			Sow();
			Tap("Menus", "OnClickStorageBox");
			// In multi-select mode StorageBoxMultiBox takes presses at lastTouchPosition.
			Send(Game.Find<StorageBox>(), "OnClickMultiSelect");
			var multi = Game.Find<StorageBoxMultiBox>();
			UICamera.lastTouchPosition = Screen(90, 90);
			Press(multi);
			// The building shop is refused with an OK popup (CONSTRUCTION_005).
			Assert.Equal("CONSTRUCTION_005", Host.LastPopUp);
			Tap("PopUpWindowOk", "DidTap");
			UICamera.lastTouchPosition = Screen(95, 100);
			Press(multi);
			// The growing planter asks for confirmation (CONSTRUCTION_007), and Yes stores it.
			Assert.Equal("CONSTRUCTION_007", Host.LastPopUp);
			Yes();
			Assert.Equal(Planter.ToString(), Sent("push_object")["item_template_id"]);
			Assert.Null(At(95, 100));
			// The shop stays on the map.
			Assert.NotNull(At(90, 90));
			Assert.Equal(1, MapObjectWarehouseList.GetItemFromID(Planter).item_count);
		}
	}
}
