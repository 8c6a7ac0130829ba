/*
 * Drives the app's start-up path end to end through the Game and Host helpers, and checks what
 * shows up in the plugin call log, the server's request list, pop-ups and scene loads. Each test
 * sets up state with Game.Boot or Game.NewPlayer. It then steps frames with Host.Run or
 * Host.RunUntilScene until a condition holds or a scene loads, and reads results back from
 * Game.Server, PluginCalls.Calls and SaveDataManager. xUnit builds a new instance for each test,
 * so the constructor clears the shared static state before every test. Tests that change a server
 * flag put it back in a finally block so later tests start from the same server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using MeldavelMC.Unity;
using Talrora.Net;
using UnityEngine;
using Xunit;

namespace Talrora.Tests
{
	/// <summary>The jobs from the start: boot, version check, title, login, account choice, name entry, game-data load, news, maintenance, re-login, tutorial.</summary>
	public class StartJobsTests
	{
		/// <summary>
		/// Collects the lines the app prints once Host.Print points here. Tests search it for
		/// opened URLs, the quit call and scene-load lines.
		/// </summary>
		readonly List<string> trace = new List<string>();

		public StartJobsTests()
		{
			ForgetRequests();
			// Taken under the same lock as the other shared lists, so the clear cannot interleave
			// with a writer holding that lock.
			lock (PluginCalls.Calls) PluginCalls.Calls.Clear();
			Host.LastPopUp = null;
			// Left set, a mismatch from an account-choice test would send the next login into the
			// account prompt.
			Game.Server.Mismatch = null;
			TutorialCompletion.actionFlag = 0;   // a harvest in an earlier test of this process sets it
		}

		/// <summary>Starts the app again on the same device (data folder) and taps Start on the title.</summary>
		void LogInAgain()
		{
			Game.Start();
			// Hooked after the restart, so trace holds only output from this login onward.
			Host.Print = trace.Add;
			Game.Tap("Scene_Title", "Title", "OnClickStart");
		}

		/// <summary>Does the action and runs frames until a pop-up opens; gives its text.</summary>
		static string PopUpAfter(Action action)
		{
			// Cleared first so that a pop-up left over from an earlier step is not taken as the
			// answer.
			Host.LastPopUp = null;
			action();
			// If no pop-up opens within the frame limit given to Host.Run, this returns null, and
			// the caller's Assert.Equal or StartsWith reports that.
			Host.Run(() => Host.LastPopUp != null, 300);
			return Host.LastPopUp;
		}

		/// <summary>
		/// Clearing lets Sent and LastRequest see only requests made after this point.
		/// </summary>
		static void ForgetRequests() { lock (Game.Server.Requests) Game.Server.Requests.Clear(); }

		/// <summary>
		/// True once the server has recorded at least one request for api.
		/// </summary>
		static bool Sent(string api) => Game.LastRequest(api) != null;


		/// <summary>A message from the native side (system alert) to the object it names.</summary>
		static void FromNative(string target, string message, string arg)
		{
			// Frames before the call let the alert's target object be set up. Frames after let the
			// reply it triggers be handled.
			Game.Frames(10);
			// SendMessage calls the named method on every component of the object. If no active
			// object has that name, Find gives null and the test fails here.
			GameObject.Find(target).SendMessage(message, arg);
			Game.Frames(10);
		}

		// ---- J01-J03 ----

		[Fact]
		public void J01_BootSetsUpKeychainAdsAndPushThenOpensLoading()
		{
			Game.Boot("Scene_Loading");
			// The keychain is initialised in a folder under the caches directory.
			Assert.Contains("KeyChainBinding.Init(" + MCSystem.CachesDirectoryPath + "/keychain)", PluginCalls.Calls);
			Assert.Contains("GreeAdsReward.sendAction(YOUR_GREE_ADS_CAMPAIGN_ID, install, exampleappgreeads://)", PluginCalls.Calls);
			Assert.Contains("GCMManager.Register()", PluginCalls.Calls);
		}

		[Fact]
		public void J02_NewerAppOnTheServerAsksForTheUpdateAndOpensTheStore()
		{
			// Raising the server's Android version above the app's makes the version check fail.
			// The finally block lowers it again for other tests.
			Game.Server.AndroidVersion++;
			try
			{
				Assert.Equal("CONNECTION_ERROR_007", PopUpAfter(() => Game.Boot("Scene_Loading")));
				Host.Print = trace.Add;
				// OK on the update pop-up prints the store URL and Quit. The loaded scene does not
				// change, so it stays on loading.
				Game.Tap("Scene_Loading", "PopUpWindowOk", "DidTap");
				Assert.Contains("OpenURL " + Game.Server.BaseAddress + "/store/android", trace);
				Assert.Contains("Quit", trace);
				Assert.Equal("Scene_Loading", Application.loadedLevelName);
			}
			finally { Game.Server.AndroidVersion--; }
		}

		[Fact]
		public void J03_TitleShowsTheAnnouncementAndOpensItsLinksFullScreen()
		{
			Game.Boot();
			// Thirty frames give the title's web view time to load its page.
			Game.Frames(30);
			var page = GameObject.Find("WebViewObject").GetComponent<WebViewObject>();
			Assert.StartsWith(Game.Server.BaseAddress + "/site/web/menu.php?language_id=", page.Url);
			Assert.Contains("&gid_uuid=", page.Url);
			// A link from the announcement opens a second, full-screen web view and blocks UI
			// input while that view is open.
			page.Callback("http://help.example/faq");
			var full = GameObject.Find("FullScreenWebView WebViewObject").GetComponent<WebViewObject>();
			Assert.Equal("http://help.example/faq", full.Url);
			Assert.False(UICamera.allowInput);
			// The close message destroys the full-screen view. Two frames later, input is allowed
			// again.
			full.Callback("WebViewClose");
			Game.Frames(2);
			Assert.True(UICamera.allowInput);
			Assert.Null(GameObject.Find("FullScreenWebView WebViewObject"));
			// The option button still works after the overlay has closed.
			Game.Tap("Scene_Title", "Title", "OnClickOption");
			Assert.True(Host.RunUntilScene("Scene_Option"));
		}

		// ---- J04-J06 ----

		[Fact]
		public void J04_ExistingPlayerLogsInWithItsSaveDataAndSendsTheRequestsQueuedOffline()
		{
			Game.NewPlayer("Alice");
			LogInAgain();   // a returning player's session saves its offline queue
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			// Set before going offline so the last assertion can show the save data survives the
			// second login.
			SaveDataManager.SaveData.pictureUploadCount = 3;
			// Offline: the API host cannot be reached, so the async request stays queued.
			TalroraApp.SharedInstance.VersionManager.RemoteVersions.host_api = "http://127.0.0.1:1";
			var clear = (ReqQuestClear)TalroraNetCommand.REQ_QUEST_CLEAR.ToRequest();
			clear.quest_id = 0x300000;
			clear.time = (uint)MCSystem.GetUnixTimeServerTime();
			clear.Connect();
			// Waits until the failed attempt ends, leaving the request queued rather than in
			// flight.
			Host.Run(() => !clear.IsConnecting, 300);
			// A pause signal to every object is what saves the queue here. Nothing has reached the
			// server yet.
			EngineHost.SendToAll("OnApplicationPause", true);
			Assert.False(Sent("quest_clear"));

			LogInAgain();
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			// After the second login the queued clear is sent with its quest id, and the server
			// records the quest.
			Assert.Equal(0x300000.ToString(), Game.LastRequest("quest_clear")["quest_id"]);
			Assert.Equal(2, Game.Player.Quests[0x300000][0]);
			Assert.Equal(3, SaveDataManager.SaveData.pictureUploadCount);
		}

		[Fact]
		public void J05_AccountMismatchKeepsTheAccountThePlayerChooses()
		{
			Game.NewPlayer("Bob");
			var bob = Game.Player;
			Game.NewPlayer("Alice");
			// The server now reports the other player's account for this device. The login
			// therefore asks, through native alerts, which account to keep.
			Game.Server.Mismatch = bob;
			LogInAgain();
			// Waits for the lookup by gid_uuid, after which the choice alert is up.
			Host.Run(() => Sent("get_player_info_gid_uuid"), 300);
			FromNative("Title", "AlertCallback", "1");   // Bob's slot
			FromNative("Title", "AlertCallback", "1");   // confirm
			Game.ToTownMap();
			// Keeping the server-side account goes through use_uuid, and that player's data is
			// loaded.
			Assert.Equal("", Game.LastRequest("use_uuid")["uuid"]);
			Assert.Equal("Bob", Talrora.GameDataManager.PlayerInfo.player_name);
		}

		[Fact]
		public void J05_AccountChoiceCanBeTakenBackAndKeepsTheDevicesAccount()
		{
			Game.NewPlayer("Bob");
			var bob = Game.Player;
			Game.NewPlayer("Alice");
			Game.Server.Mismatch = bob;
			LogInAgain();
			Host.Run(() => Sent("get_player_info_gid_uuid"), 300);
			FromNative("Title", "AlertCallback", "1");
			FromNative("Title", "AlertCallback", "0");   // not sure: choose again
			FromNative("Title", "AlertCallback", "0");   // Alice's slot
			FromNative("Title", "AlertCallback", "1");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			// Keeping the device's own account sends use_gid and never use_uuid.
			Assert.True(Sent("use_gid"));
			Assert.False(Sent("use_uuid"));
			Assert.Equal("Alice", Talrora.GameDataManager.PlayerInfo.player_name);
		}

		[Fact]
		public void J06_NameEntryRefusesEmptyAndNgWordsThenCreatesThePlayerWithTheInviteCode()
		{
			Game.Boot();
			Game.Tap("Scene_Title", "Title", "OnClickStart");
			// Each pair is a name and the pop-up key it must raise. For the empty name the error
			// comes before the confirm dialog, so Yes is tapped only for the others.
			foreach (var (name, popUp) in new[] { ("", "NICKNAME_002"), ("admin", "NICKNAME_003"), ("Mybadword1", "NICKNAME_003") })
			{
				Assert.Equal(popUp, PopUpAfter(() =>
				{
					Game.Tap("Scene_NickName", "NickNameController", "OnClickOK", name);
					if (name != "") Game.Tap("Scene_NickName", "PopUpWindowYesNo", "DidTapYes");
				}));
				// Closes the error so the next name starts from the entry form.
				Game.Tap("Scene_NickName", "PopUpWindowOk", "DidTap");
			}
			// None of the three refused names creates a player.
			Assert.False(Sent("create_player_info"));
			Assert.Equal(1, GameDataManager.LoginPlayer.invite_flag);   // the name entry with the code field
			// Fills the code field with the server friend's invite code.
			Game.Find<NickNameController>().inputInviteCode.text = Game.Server.Friend.InviteCode;
			Game.Tap("Scene_NickName", "NickNameController", "OnClickOK", "Carol");
			Game.Tap("Scene_NickName", "PopUpWindowYesNo", "DidTapYes");
			Assert.True(Host.RunUntilScene("Scene_LoadingGameData"));
			var form = Game.LastRequest("create_player_info");
			Assert.Equal(("Carol", Game.Server.Friend.InviteCode), (form["player_name"], form["invite_code"]));
			// The invite gives exactly one present each way: one to the friend from the new
			// player, and one to the new player from the friend.
			Assert.Single(Game.Server.Friend.Presents, x => x.Type == 9 && x.From == Game.Player.Id);
			Assert.Single(Game.Player.Presents, x => x.Type == 10 && x.From == Game.Server.Friend.Id);
		}

		// ---- J07-J08 ----

		[Fact]
		public void J07_GameDataLoadFetchesEveryListTheDeviceTokenAndFindsNoUnpaidPurchase()
		{
			Game.NewPlayer("Alice");
			// With push disabled in prefs, the device-token update must report
			// is_push_notification as "0".
			PlayerPrefs.SetInt("PushNotifDisable", 1);
			PlayerPrefs.Save();
			// Kept so that the end can show no purchase was granted during the load.
			long tickets = Game.Player.Tickets;
			LogInAgain();
			Assert.True(Host.RunUntilScene("Scene_GameMain"));   // the billing stand-in's inventory is empty: the wait for it ends
			string[] lists = { "get_player_info", "get_town_info", "get_decoration_list", "get_house_list", "get_object_list", "get_planter_list", "get_puzzle_list",
				"get_shop_list", "get_quest_list", "get_total_info", "get_harvest_list", "get_friend_tap_player_list", "get_back_object_list", "get_gacha_list", "get_gacha_play_list" };
			// Keeps only these names in arrival order and takes the first fifteen. Each list must
			// therefore be fetched in exactly this order before any repeats. For example, a second
			// get_player_info before get_town_info would fail the check.
			lock (Game.Server.Requests) Assert.Equal(lists, Game.Server.Requests.Select(r => r.Key).Where(lists.Contains).Take(lists.Length));
			Assert.Equal("0", Game.LastRequest("update_device_token_android")["is_push_notification"]);
			Assert.True(Sent("get_android_shop_list"));
			// The inventory query went to the billing plugin. Because nothing is pending,
			// android_payment_end is never sent.
			Assert.Contains(PluginCalls.Calls, c => c.EndsWith(".queryInventory(System.String[])"));
			Assert.False(Sent("android_payment_end"));
			Assert.Equal(tickets, Game.Player.Tickets);
			// Every object the server has placed for the player appears in the map's put list.
			Assert.Equal(Game.Player.Placed.Count, MapObjectPutList.ToArray().Length);
			Assert.NotNull(Talrora.GameDataManager.QuestList);
		}

		/// <summary>A new player, past the tutorial, logs in again on the same device: the day's news opens.</summary>
		void OpenNews()
		{
			Game.NewPlayer("Alice", tutorial: 0);
			// Step 7 is where the tutorial ends, so the next login skips it and reaches the news.
			Game.Player.Tutorial = 7;
			LogInAgain();
			Assert.True(Host.RunUntilScene("Scene_News"));
			// Lets the news web view load before the tests read its URL.
			Game.Frames(30);
		}

		[Fact]
		public void J08_NewsOpensOnceADayAndItsShareButtonsGiveNoBonusWhileSnsIsNotLoggedIn()
		{
			OpenNews();
			Assert.Equal("http://appinfo.news-host.example/9/android/", GameObject.Find("WebViewObject").GetComponent<WebViewObject>().Url);
			Assert.True(Sent("get_tweet_time_text"));
			// Not being logged in to the service, the contribution dialog's OK shows SNS_008
			// instead of posting.
			Game.Tap("Scene_News", "Scene_News", "OnClickTwitter");
			Assert.Equal("SNS_008", PopUpAfter(() => Game.Tap("Scene_News", "SnsContributionDialog", "OnClickOk")));
			Game.Tap("Scene_News", "PopUpWindowOk", "DidTap");
			// The second share button sends text through a plugin, beginning with the player's
			// name. Neither share asks the server for a bonus.
			Game.Tap("Scene_News", "Scene_News", "OnClickLine");
			Game.Tap("Scene_News", "PopUpWindowOk", "DidTap");
			Game.Frames(10);
			Assert.Contains(PluginCalls.Calls, c => c.StartsWith("Line.SendText(Alice"));
			Assert.False(Sent("tweet_time_bonus") || Sent("line_time_bonus"));

			Game.Tap("Scene_News", "Scene_News", "OnClickCancel");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			// lastShowNews must be within 60 seconds either side of the server's current time.
			Assert.InRange((long)SaveDataManager.SaveData.lastShowNews, GameServer.Server.Now - 60, GameServer.Server.Now + 60);
			LogInAgain();
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			// Only the trace after the last title load is searched, which covers just the second
			// login. The news is not shown again that day.
			Assert.DoesNotContain("scene loaded: Scene_News", trace.Skip(trace.LastIndexOf("scene loaded: Scene_Title")));
		}

		[Fact]
		public void NewsClosedByItsOwnPageRecordsTheShow()
		{
			OpenNews();
			// The page's own close message records the show just as the cancel button does.
			GameObject.Find("WebViewObject").GetComponent<WebViewObject>().Callback("WebViewClose");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			Assert.InRange((long)SaveDataManager.SaveData.lastShowNews, GameServer.Server.Now - 60, GameServer.Server.Now + 60);
		}

		// ---- J43-J45 ----

		[Fact]
		public void J43_MaintenanceShowsItsTimesAndStaysOnTheTitle()
		{
			Game.Boot();
			// Set after boot, so only the login step meets maintenance.
			Game.Server.Maintenance = true;
			try
			{
				// The pop-up is the maintenance key, a blank line, then the times from
				// get_maintenance.
				Assert.StartsWith("CONNECTION_ERROR_011\n\n", PopUpAfter(() => Game.Tap("Scene_Title", "Title", "OnClickStart")));
				Assert.Equal(((int)NCLanguage.Japanese).ToString(), Game.LastRequest("get_maintenance")["language_id"]);
				Game.Tap("Scene_Title", "PopUpWindowOk", "DidTap");
				Game.Frames(10);
				Assert.Equal("Scene_Title", Application.loadedLevelName);
				// After OK the title stays loaded and takes input again.
				Assert.True(UICamera.allowInput);
			}
			finally { Game.Server.Maintenance = false; }
		}

		[Fact]
		public void J44_ResumeOnTheSameDayCorrectsTheServerTime()
		{
			Game.NewPlayer("Alice");
			// A large gap that the time resync must bring back to within five either way.
			MCSystem.ServerTimeGap = 5000;
			EngineHost.SendToAll("OnApplicationPause", true);
			// A pause followed by a resume on the same day asks only for the server time, and the
			// scene is left as it was.
			EngineHost.SendToAll("OnApplicationPause", false);
			Host.Run(() => Sent("get_server_time"), 100);
			Game.Frames(10);
			Assert.InRange(MCSystem.ServerTimeGap, -5, 5);
			Assert.Equal("Scene_GameMain", Application.loadedLevelName);
		}

		static void ResumeNextDay()
		{
			// Reflection moves the private static lastLoginTime back 86400 seconds, one day, so
			// the resume counts as a new day. If the field is renamed, GetField returns null and
			// SetValue throws.
			typeof(ReqLoginHelper).GetField("lastLoginTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.SetValue(null, MCSystem.GetUnixTimeNow() - 86400);
			EngineHost.SendToAll("OnApplicationPause", true);
			EngineHost.SendToAll("OnApplicationPause", false);
			Assert.True(Host.RunUntilScene("Scene_ReLogin"));
		}

		[Fact]
		public void J44_ResumeOnANewDayLogsInAgainAndReloadsTheGameData()
		{
			Game.NewPlayer("Alice");
			ForgetRequests();
			ResumeNextDay();
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			Assert.True(Sent("login_player_udid") && Sent("get_gacha_play_list"));
			// A new-day resume logs in again instead of only fixing the time.
			Assert.False(Sent("get_server_time"));
			Assert.Equal("Alice", Talrora.GameDataManager.PlayerInfo.player_name);
		}

		[Fact]
		public void J44_ReLoginDuringMaintenanceGoesBackToTheTitle()
		{
			Game.NewPlayer("Alice");
			Game.Server.Maintenance = true;
			try
			{
				// ResumeNextDay itself asserts that the re-login scene loads, and the maintenance
				// pop-up then opens there.
				Assert.StartsWith("CONNECTION_ERROR_011", PopUpAfter(ResumeNextDay));
				Game.Tap("Scene_ReLogin", "PopUpWindowOk", "DidTap");
				Assert.True(Host.RunUntilScene("Scene_Title"));
			}
			finally { Game.Server.Maintenance = false; }
		}

		[Fact]
		public void J45_NewPlayersTutorialRunsThroughTheFirstHarvestsLevelUpToItsEnd()
		{
			Game.NewPlayer("Alice", tutorial: 0);
			// A new player created with tutorial 0 is already at step 1.
			Assert.Equal(1, Game.Player.Tutorial);
			Game.Tap("Scene_GameMain", "TutorialCompletion", "OnMessage");   // TUTORIAL_000 read
			// While the tutorial waits for planting, only that button is unlocked and the market
			// stays locked.
			Assert.True(Host.Run(() => TutorialCompletion.unlockButtonID == TutorialCompletion.ButtonID.MapWaitFlower, 300));
			Assert.False(TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Market));
			var planter = Map.GetMapObjectFromID(0x110000)[0].gameObject;
			planter.SendMessage("SelectObject");
			Game.Frames();
			// Single fails if the seed is missing or shown twice.
			var seed = Game.Find<SubWindowSowing>().GetComponentsInChildren<SubWindowSowingItem>().Single(r => r.itemID == 0x200000);
			// A press followed by a release acts as a tap on the seed.
			seed.SendMessage("OnPress", true);
			seed.SendMessage("OnPress", false);
			MCSystem.ServerTimeGap += 31;   // the flower blooms
			Assert.True(Host.Run(() => TutorialCompletion.unlockButtonID == TutorialCompletion.ButtonID.MapBlowFlower, 300));
			planter.SendMessage("SelectObject");   // the harvest levels the player up
			Assert.True(Host.RunUntilScene("Scene_Levelup"));
			Game.Tap("Scene_Levelup", "Levelup", "OnClickBack");
			Assert.True(Host.Run(() => TutorialCompletion.unlockButtonID == TutorialCompletion.ButtonID.Market, 600));
			Game.Tap("Scene_GameMain", "MainMenuController", "OnClickMarket");   // the stall
			Game.Frames();
			Market.GetItemObjectFromID(0x120000).SendMessage("SelectItem");
			Game.Frames();
			Game.Find<PutMenuController>().SendMessage("OnClickDecide");
			// Each message must appear in this order before it is tapped away.
			foreach (string key in new[] { "TUTORIAL_005", "TUTORIAL_008", "TUTORIAL_009", "TUTORIAL_010", "TUTORIAL_011" })
			{
				Assert.True(Host.Run(() => TutorialCompletion.instance?.GetComponentsInChildren<UISysFontLabel>().Any(l => l.Text == key) == true, 600), key);
				Game.Tap("Scene_GameMain", "TutorialCompletion", "OnMessage");
			}
			// The tutorial object is destroyed at the end, the player is at step 7, and the market
			// button is unlocked.
			Assert.True(Host.Run(() => TutorialCompletion.instance == null, 600));
			Assert.Equal(7, Game.Player.Tutorial);
			Assert.True(TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Market));
		}

		[Fact]
		public void J45_TutorialResumesAtTheSavedStepAndEndsAtSeven()
		{
			Game.NewPlayer("Alice");
			var player = Game.Player;
			// Resuming at step 4 and ending at 7 means three steps, hence three add_tutorial_count
			// requests.
			player.Tutorial = 4;
			LogInAgain();
			// The result is not checked here. The following asserts report any timeout.
			Host.Run(() => player.Tutorial == 7 && TutorialCompletion.instance == null, 600);
			Assert.Equal(7, player.Tutorial);
			Assert.Equal(3, Game.Server.Requests.Count(r => r.Key == "add_tutorial_count"));
			Assert.True(TutorialCompletion.UnlockButton(TutorialCompletion.ButtonID.Market));
		}

		// ---- error paths ----

		[Fact]
		public void NoApiServerAddressShowsTheErrorAndStartsAgainFromBoot()
		{
			Game.Boot();
			// With no API host, the start fails before any login request is made.
			TalroraApp.SharedInstance.VersionManager.RemoteVersions.host_api = "";
			Assert.Equal("CONNECTION_ERROR_000", PopUpAfter(() => Game.Tap("Scene_Title", "Title", "OnClickStart")));
			Game.Tap("Scene_Title", "PopUpWindowOk", "DidTap");
			// OK restarts from boot, and the app comes back to the title.
			Assert.True(Host.RunUntilScene("Scene_Boot"));
			Assert.True(Host.RunUntilScene("Scene_Title"));
			Assert.False(Sent("login_player_udid"));
		}

		[Fact]
		public void ServerErrorDuringTheGameDataLoadShowsItsMessageAndLeavesTheLoad()
		{
			Game.NewPlayer("Alice");
			LogInAgain();
			Assert.True(Host.RunUntilScene("Scene_LoadingGameData"));
			ForgetRequests();
			// Changing the session on the server makes the next load request fail with the session
			// error, whose text starts the pop-up.
			Assert.StartsWith(ServerResultCodeHelper.ToErrorString(ServerResultCode.ERROR_MEM_SESSION_ID), PopUpAfter(() => Game.Player.Session = "logged-in-elsewhere"));
			Game.Tap("Scene_LoadingGameData", "PopUpWindowOk", "DidTap");
			Assert.True(Host.RunUntilScene("Scene_Title"));
			// The load is abandoned, so the later lists are never fetched.
			Assert.False(Sent("get_gacha_play_list"));
		}

		[Fact]
		public void MissingLocalizationBundleShowsTheErrorInsteadOfWaitingForever()
		{
			Game.Boot();
			// Without the bundle, the restart shows error 003 with a detail in parentheses and
			// stays on loading instead of waiting.
			Game.LoseBundle(TalroraApp.SharedInstance.LocalizeAssetManager, "Localization");
			Assert.StartsWith("CONNECTION_ERROR_003\n(", PopUpAfter(Game.Start));
			Assert.Equal("Scene_Loading", Application.loadedLevelName);
		}

		[Fact]
		public void FailedVersionDownloadShowsTheErrorAndRetriesFromTheOtherHost()
		{
			Game.Boot("Scene_Loading");
			// An unreachable version host makes the download fail. The address is restored before
			// OK, so the retry succeeds and the CDN error flag stays set.
			Assert.StartsWith("CONNECTION_ERROR_003\n(", PopUpAfter(() => EngineHost.Addresses[Host.VersionHost] = "http://127.0.0.1:1"));
			EngineHost.Addresses[Host.VersionHost] = Game.Server.BaseAddress;
			Game.Tap("Scene_Loading", "PopUpWindowOk", "DidTap");
			Assert.True(Host.RunUntilScene("Scene_Title"));
			Assert.True(TalroraApp.SharedInstance.VersionManager.IsCdnError);
		}
	}
}
