/*
 * Exercises the client's network layer against the in-process game server that Game sets up. It
 * covers wire decoding into the result cache, form packing and URL encoding, the secret key the
 * server checks, the saved offline queue, version and template checks, login and the error paths.
 * Most tests boot or make a new player, build a request from a TalroraNetCommand, call Connect and
 * pump Host.Run until the request settles. They then read what the server stored through
 * Game.LastRequest and Game.Player. Tests that expect an error pop-up load a two-key text table
 * first and clear Host.LastPopUp, so the shown text can be compared.
 */
using Example;
using Talrora.Net;
using Talrora.Net.Cache;
using UnityEngine;
using Xunit;

namespace Talrora.Tests
{
	/// <summary>The network layer: response decoding, request packing and signing, validation, the saved queue, versions, templates, login, server errors.</summary>
	public class NetTests
	{
		/// <summary>
		/// The one request manager every test here reaches through its shared instance.
		/// </summary>
		static TalroraRequestManager Rm => TalroraRequestManager.SharedInstance;

		/// <summary>Gives Localization a text table, so a pop-up shows text and not its key.</summary>
		static void Texts()
		{
			// Each line of the asset is a key = text pair, so the error pop-ups below resolve
			// CONNECTION_ERROR_000 and CONNECTION_ERROR_010 to readable text.
			Localization.instance.languages = new[] { new TextAsset("CONNECTION_ERROR_000 = Could not connect.\nCONNECTION_ERROR_010 = Session expired.") { name = "Test" } };
			Localization.instance.currentLanguage = "Test";
		}

		/// <summary>
		/// Counts every request the server has logged for that API name. The log is shared with the
		/// server thread, so it is read under its lock. Tests compare the count before and after to
		/// see whether a request went out.
		/// </summary>
		static int Sent(string api) { lock (Game.Server.Requests) return Game.Server.Requests.FindAll(r => r.Key == api).Count; }

		/// <summary>
		/// Decodes bytes the server's own encoder made, with no network. The first row carries the
		/// result base (code, player id, session), and the rows after it are class rows.
		/// </summary>
		[Fact]
		public void ServerResponseIsDecodedIntoTheCacheAsRocObjects()
		{
			// Both roc_server_time rows and the unknown class 99 are there on purpose, to show
			// what is kept and what is dropped.
			byte[] wire = GameServer.Server.Encode(new object[] {
				new object[] { 0x1000, 7u, "sess-7" },
				new object[] { (int)ServerClassCode.roc_server_time, 1111L },
				new object[] { (int)ServerClassCode.roc_invite_info, "T000007", 1 },
				new object[] { 99, "unknown class" },
				new object[] { (int)ServerClassCode.roc_server_time, 2222L } });
			var res = new TalroraNetResponse(TalroraNetCommand.REQ_GET_INVITE_INFO, wire);
			Assert.Equal(ServerResultCode.SUCCESS, res.ResultCode);
			// Player id 7 and session "sess-7" come from the first row.
			Assert.Equal((7u, "sess-7"), (res.ResultBase.PlayerID, res.ResultBase.NewSessionID));
			Assert.Equal("T000007", ((roc_invite_info)res.Result[ServerClassCode.roc_invite_info]).invite_code);
			// The per-response Result keeps the first roc_server_time row (1111).
			Assert.Equal(1111L, ((roc_server_time)res.Result[ServerClassCode.roc_server_time]).server_time);
			// Only the three rows of known classes are kept; class 99 is dropped.
			Assert.Equal(3, res.ResultFull.Count);
			// The shared cache ends up with the last roc_server_time row (2222), unlike Result
			// above.
			Assert.Equal(2222L, ((roc_server_time)TalroraNetCache.SharedInstance.Get(ServerClassCode.roc_server_time)).server_time);
		}

		[Fact]
		public void PostDataCarriesTheFieldsAndASecretKeyTheServerAccepts()
		{
			Game.NewPlayer();
			int presents = Game.Player.Presents.Count;
			var req = (ReqStartUpPresent)TalroraNetCommand.REQ_START_UP_PRESENT.ToRequest();
			// A space, a slash and an ampersand check the form encoding.
			req.present_code = "Ab c/1&x";
			req.Connect();
			Host.Run(() => !req.IsConnecting, 300);
			Assert.False(req.IsError);
			var form = Game.LastRequest("start_up_present");
			Assert.Equal("Ab c/1&x", form["present_code"]);
			Assert.StartsWith("talrora_debug=0&player_id=" + ReqApiBase.CurrentPlayerID + "&", req.ToPostData());
			// Traced from the assertion: the space becomes "+", "/" becomes "%2f" and "&" becomes
			// "%26", and present_code comes last after os_version_id.
			Assert.EndsWith("&os_version_id=1&present_code=Ab+c%2f1%26x", req.ToPostData());
			Assert.Equal(ClientVersion.CurrentVersion.ToString() + ClientVersion.AndroidVersion, form["app_version_id"]);
			// The server computes the key from the same post data and the player's session, so a
			// match means signing and packing agree.
			Assert.Equal(GameServer.Server.SecretKey(req.ToPostData(), Game.Player.Session), form["secret_key"]);
			Assert.Equal(presents + 1, Game.Player.Presents.Count);
		}

		/// <summary>
		/// A present request built without setting present_code.
		/// </summary>
		[Fact]
		public void RequestMissingARequiredFieldIsNotSentAndEndsAtTheTitle()
		{
			Game.NewPlayer();
			Texts();
			Host.LastPopUp = null;
			int sent = Sent("start_up_present");
			var req = (ReqStartUpPresent)TalroraNetCommand.REQ_START_UP_PRESENT.ToRequest();
			req.Connect();
			// Waits for the pop-up instead of the request, because nothing is sent.
			Host.Run(() => Host.LastPopUp != null, 300);
			Assert.Equal("Could not connect.", Host.LastPopUp);
			// The count is unchanged: the request is refused on the client, before any network
			// call.
			Assert.Equal(sent, Sent("start_up_present"));
			Game.Tap(Application.loadedLevelName, "PopUpWindowOk", "DidTap");
			Assert.True(Host.RunUntilScene("Scene_Title"));
			Assert.True(req.IsError);
		}

		[Fact]
		public void AsyncRequestQueuedOfflineSurvivesSaveAndLoadThenReachesTheServer()
		{
			Game.NewPlayer();
			int sent = Sent("buy_seed");
			// Lets the failed async request be written out by SaveAsyncQueue below.
			Rm.IsAsyncQueueSavable = true;
			var version = TalroraApp.SharedInstance.VersionManager.RemoteVersions;
			string host = version.host_api;
			// Port 1 on loopback is expected to refuse the connection, so the request fails and
			// stays queued.
			version.host_api = "http://127.0.0.1:1";
			var req = (ReqBuySeed)TalroraNetCommand.REQ_BUY_SEED.ToRequest();
			(req.item_template_id, req.item_index_x_y, req.seed_id, req.exchange_flag, req.time) = (0x110000, 95 << 12 | 100, 0x200000, 1, 1700000000);
			req.Connect();
			Host.Run(() => !req.IsConnecting, 300);
			Assert.True(req.IsError);
			// Save, then clear, so that only the reloaded copy can produce the request that
			// reaches the server.
			Rm.SaveAsyncQueue();
			Rm.ClearAsyncQueue();
			// The real host goes back before loading, so the reloaded request is sent to the
			// server.
			version.host_api = host;
			Assert.True(Rm.LoadAsyncQueue());
			Rm.ForceRequestAsync();
			Assert.True(Host.Run(() => Sent("buy_seed") > sent, 300));
			var form = Game.LastRequest("buy_seed");
			// Each field survives the round trip as decimal text: 0x110000 = 1114112 and 0x200000
			// = 2097152.
			Assert.Equal(("1114112", "389220", "2097152", "1", "1700000000"), (form["item_template_id"], form["item_index_x_y"], form["seed_id"], form["exchange_flag"], form["time"]));
			Assert.Equal(ReqApiBase.CurrentPlayerID.ToString(), form["player_id"]);
		}

		[Fact]
		public void VersionChecksCompareTheDownloadedRowWithTheLocalOne()
		{
			Game.Boot();
			var vm = TalroraApp.SharedInstance.VersionManager;
			// Right after boot the downloaded and local app versions match.
			Assert.False(vm.CheckAppVersion());
			Game.Server.AndroidVersion++;
			// The server object is shared by every test, so its version is put back in finally
			// even when the download fails.
			try
			{
				bool done = false;
				vm.DownloadVersionFile(e => done = true);
				Host.Run(() => done, 300);
			}
			finally { Game.Server.AndroidVersion--; }
			// The downloaded row now holds the higher Android version, so an update is reported.
			Assert.True(vm.CheckAppVersion());
			vm.LoadLocalVersion();
			// Lowering only the local item version makes the item check report a change, while map
			// stays equal.
			vm.LocalVersions.item--;
			Assert.True(vm.CheckVersion(VersionType.item));
			Assert.False(vm.CheckVersion(VersionType.map));
		}

		[Fact]
		public void TemplateTableLoadsThroughItemTemplateManager()
		{
			Game.Boot();
			var seeds = TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_seed_info>();
			// The client's table holds as many rows as the server sent.
			Assert.Equal(GameServer.Server.Tables["tm_seed_info"].Length, seeds.items.Length);
			var seed = seeds.GetFromID(0x200001);
			// These are the field values the server's table gives for seed 0x200001.
			Assert.Equal((0, 1, 0, 120, 7200, 2, 200, 10), (seed.type, seed.payment, seed.price, seed.grow_time, seed.dead_time, seed.get_now_payment, seed.get_money, seed.get_exp));
			// An id with no row gives null, not an exception.
			Assert.Null(seeds.GetFromID(0x2fffff));
		}

		[Fact]
		public void LoginReachesTheServerAndTheClientKeepsPlayerIdAndSession()
		{
			Game.Boot();
			Game.Tap("Scene_Title", "Title", "OnClickStart");
			Assert.True(Host.RunUntilScene("Scene_NickName"));
			// The login request carries this device's unique identifier as udid.
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, Game.LastRequest("login_player_udid")["udid"]);
			GameServer.Player player;
			lock (Game.Server.Players) player = Game.Server.Players[ReqApiBase.CurrentPlayerID];
			// EndsWith rather than Equal: the server stores the udid with something before the
			// device identifier.
			Assert.EndsWith(SystemInfo.deviceUniqueIdentifier, player.Udid);
			Assert.Equal(player.Session, TalroraNetCache.SharedInstance.ResultBase.NewSessionID);
			// The server hands out a real session, not the "0" a client may hold before login.
			Assert.NotEqual("0", player.Session);
		}

		[Fact]
		public void WrongSecretKeyGetsTheSessionErrorAndTheClientGoesBackToTheTitle()
		{
			Game.NewPlayer();
			// Lets the requests from reaching the town map finish, so they do not meet the stale
			// session below.
			Host.Run(() => !Rm.IsRequest, 300);
			Texts();
			Host.LastPopUp = null;
			// The client will sign with a session the server never issued, so the server's
			// secret-key check fails.
			TalroraNetCache.SharedInstance.ResultBase.NewSessionID = "stale";
			var req = TalroraNetCommand.REQ_GET_PLAYER_INFO.ToRequest();
			req.Connect();
			Host.Run(() => Host.LastPopUp != null, 300);
			// The server's code 8203 is shown in brackets after the text for CONNECTION_ERROR_010.
			Assert.Equal("Session expired. (8203)", Host.LastPopUp);
			Game.Tap(Application.loadedLevelName, "PopUpWindowOk", "DidTap");
			Assert.True(Host.RunUntilScene("Scene_Title"));
			Assert.Equal(ServerResultCode.ERROR_MEM_SESSION_ID, req.Response.ResultCode);
		}

		[Fact]
		public void RequestWithoutAnApiHostShowsTheConnectionErrorAndRestartsFromBoot()
		{
			Game.NewPlayer();
			Texts();
			Host.LastPopUp = null;
			// With an empty host the request cannot be sent at all.
			TalroraApp.SharedInstance.VersionManager.RemoteVersions.host_api = "";
			bool called = false;
			// The callback's first argument is the error flag; the test checks that the callback
			// still runs on this failure.
			TalroraNetCommand.REQ_GET_PLAYER_INFO.ToRequest().Connect((error, res) => called = error);
			Host.Run(() => Host.LastPopUp != null, 100);
			Assert.Equal("Could not connect.", Host.LastPopUp);
			Game.Tap(Application.loadedLevelName, "PopUpWindowOk", "DidTap");
			// This error restarts from Scene_Boot, not from the title as the session error does.
			Assert.True(Host.RunUntilScene("Scene_Boot"));
			Assert.True(called);
		}
	}
}
