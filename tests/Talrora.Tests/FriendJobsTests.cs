/*
 * Xunit tests that drive the game through taps, given as a scene, an object name and a handler,
 * against the in-process test server Game.Server. That server holds the players, a second player
 * Game.Server.Friend and a log of requests. After the taps the tests check the requests logged
 * (Game.LastRequest, Sent), the server's player data, the save data, the last pop-up key in
 * Host.LastPopUp and the plugin calls in PluginCalls.Calls. Twitter is faked by giving
 * Twitter.Account a delegate that answers by URL, and each test that sets it resets it in a
 * finally block. Server player data is changed or read under a lock on Game.Server.Players.
 * Host.LastPopUp is cleared just before the tap whose pop-up is awaited, so an earlier pop-up
 * can't satisfy the wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Talrora.Tests
{
	/// <summary>Jobs J31-J40 and J46: friends, visits, presents, invitations, town expansion, screenshots, options, debug screens.</summary>
	public class FriendJobsTests
	{
		/// <summary>The test's own sign-in: a Twitter account whose one mutual follower is the server's second player.</summary>
		static void SignInTwitter(string myId, string friendId)
		{
			// The fake answers by how the URL ends. The friend-ids call gives the one friend id
			// with no further page. The lookup says that id follows and is followed back. The
			// credentials call gives myId. Any other URL gets null.
			Twitter.Account = (url, p) =>
				url.EndsWith("friends/ids.json") ? "{\"ids\":[" + friendId + "],\"next_cursor_str\":\"0\"}" :
				url.EndsWith("friendships/lookup.json") ? "[{\"id_str\":\"" + friendId + "\",\"screen_name\":\"friend_tw\",\"connections\":[\"following\",\"followed_by\"]}]" :
				url.EndsWith("verify_credentials.json") ? "{\"id\":" + myId + ",\"screen_name\":\"me_tw\"}" : null;
		}

		static void GoFriendList()
		{
			// Taps the main menu's friend-list button and fails the test unless the friend list
			// scene loads.
			Game.Tap("Scene_GameMain", "MainMenuController", "OnClickFriendList");
			Assert.True(Host.RunUntilScene("Scene_FriendList"));
		}

		[Fact]
		public void J31_TwitterFriendSearchRegistersAccountAndListsTheFriend()
		{
			Game.NewPlayer("Alice");
			// Prefixing 7 to the player id gives each test player its own Twitter id; a player id
			// of 12 gives "712".
			string me = "7" + Game.Player.Id;
			// The server's second player is linked to Twitter id 9001, the id SignInTwitter
			// reports as the mutual follower, so the search can find him.
			Game.Server.Friend.Sns["twitter"] = "9001";
			try
			{
				SignInTwitter(me, "9001");
				GoFriendList();
				Host.LastPopUp = null;
				Game.Tap("Scene_FriendList", "FriendList", "OnClickTwitter");
				// The search is taken as finished when pop-up FRIENDLIST_011 appears; the requests
				// and save data checked below must be in place by then.
				Assert.True(Host.Run(() => Host.LastPopUp == "FRIENDLIST_011", 300));
			}
			finally { Twitter.Account = null; }
			// Registration sends the player's own Twitter id, and the player search sends the
			// follower ids Twitter returned.
			Assert.Equal(me, Game.LastRequest("register_twitter")["twitter_id"]);
			Assert.Equal("9001", Game.LastRequest("select_twitter_player_list")["twitter_ids"]);
			// The friend stored first is the server's second player, with his name from the server
			// and his display name from the Twitter lookup.
			var f = SaveDataManager.SaveData.friendList.getFriendInfo(0);
			Assert.Equal(Game.Server.Friend.Id, f.playerId);
			Assert.Equal("Friend", f.playerName);
			Assert.Equal("friend_tw", f.twitterDisplayName);
			Assert.Equal(me, SaveDataManager.SaveData.snsAccountInfo.twitterId);
		}

		/// <summary>From the town map through the friend list (with the server's second player saved as a friend) into his town.</summary>
		static void VisitFriend()
		{
			// The friend is put straight into the save data, so no Twitter search is needed before
			// tapping his row in the list.
			SaveDataManager.SaveData.friendList.addFriendInfoByTwitter(Game.Server.Friend.Id, "Friend", 3, "9001", "friend_tw");
			GoFriendList();
			Game.Tap("Scene_FriendList", "OnClickDelegate", "OnClick");
			Assert.True(Host.RunUntilScene("Scene_FriendTown"), "stopped in " + Application.loadedLevelName);
			Game.Frames(60);
		}

		[Fact]
		public void J32_RandomVisitAsksForOnePlayerAndOpensHisTown()
		{
			Game.NewPlayer("Bob");
			GoFriendList();
			Game.Tap("Scene_FriendList", "FriendList", "OnClickRandom");
			Assert.True(Host.RunUntilScene("Scene_FriendTown"));
			// The random visit asks the server for exactly one player id.
			Assert.Equal("1", Game.LastRequest("get_random_player_id")["count"]);
			// The player shown is read from the net cache; it must not be the visitor himself, and
			// his town's planters must be asked for by his id.
			var shown = (Talrora.Net.roc_friend_player_info)Talrora.Net.Cache.TalroraNetCache.SharedInstance.Get(Talrora.Net.ServerClassCode.roc_friend_player_info);
			Assert.NotEqual(Game.Player.Id, shown.player_id);
			Assert.Equal(shown.player_id.ToString(), Game.LastRequest("get_friend_planter_list")["target_player_id"]);
		}

		[Fact]
		public void J33_VisitingAFriendLoadsHisTownInFriendMode()
		{
			Game.NewPlayer("Carol");
			VisitFriend();
			string id = Game.Server.Friend.Id.ToString();
			// Each of these seven friend-data requests must name the visited friend as target, or
			// part of the town would come from another player.
			foreach (var api in new[] { "get_friend_player_info", "get_friend_town_info", "get_friend_house_list", "get_friend_shop_list",
				"get_friend_object_list", "get_friend_puzzle_list", "get_friend_planter_list" })
				Assert.Equal(id, Game.LastRequest(api)["target_player_id"]);
			// Each of these two object ids must appear exactly once in the friend's town.
			Assert.Single(Map.GetMapObjectFromID(0x120000));
			Assert.Single(Map.GetMapObjectFromID(0x130000));
			// The name label in the town's info panel must show "Friend", the name the server
			// holds for that player.
			Assert.Equal("Friend", GameObject.Find("Scene_FriendTown").transform.Find("Friend_info/Label/Label_name").GetComponent<UISysFontLabel>().Text);
		}

		[Theory]
		[InlineData("ListItem_0", "buy_friend_present", 100, 0)]
		[InlineData("ListItem_1", "payment_friend_present", 0, 1)]
		public void J34_SendingAPresentPaysAndGivesTheFriendAGift(string row, string api, long coins, long tickets)
		{
			Game.NewPlayer("Dave");
			VisitFriend();
			// Balances are read before the purchase; with 1000 coins, row 0 must leave 900 coins
			// and the tickets unchanged.
			long money = Game.Player.Money, ticket = Game.Player.Tickets;
			Game.Tap("Scene_FriendTown", "FriendTown", "OnClickPresent");
			Game.Tap("Scene_FriendTown", row, "OnClickItem");
			Host.LastPopUp = null;
			Game.Tap("Scene_FriendTown", "PopUpWindowYesNo", "DidTapYes");
			Assert.True(Host.Run(() => Host.LastPopUp == "FRIENDTOWN_010", 300));
			Assert.Equal(Game.Server.Friend.Id.ToString(), Game.LastRequest(api)["target_player_id"]);
			Assert.Equal(money - coins, Game.Player.Money);
			Assert.Equal(ticket - tickets, Game.Player.Tickets);
			// The friend's present list on the server must hold at least one present from this
			// player.
			Assert.Contains(Game.Server.Friend.Presents, x => x.From == Game.Player.Id);
		}

		/// <summary>The app starts again on the same device and the player taps Start: his data is loaded anew.</summary>
		static void Restart()
		{
			// Game.Start launches again on the same device, so the title's Start loads the
			// player's data from the server anew.
			Game.Start();
			Assert.True(Host.RunUntilScene("Scene_Title"));
			Game.Tap("Scene_Title", "Title", "OnClickStart");
			Game.ToTownMap();
		}

		[Fact]
		public void J35_HistoryOfWhoWateredMyTownShowsOnceAndLeadsToHisTown()
		{
			Game.NewPlayer("Erin");
			// The history entry is dated 120 s before the server's clock.
			int sent = (int)GameServer.Server.Now - 120;
			lock (Game.Server.Players)
			{
				Game.Player.Tutorial = 7;
				// The entry holds the friend's id, his name, 1 and the time; it is added before
				// Restart so the fresh login receives it.
				Game.Player.TappedBy.Add(new object[] { Game.Server.Friend.Id, "Friend", 1, sent });
			}
			Restart();
			var row = GameObject.Find("0").GetComponent<FriendHistoryItem>();
			// The history row's label must read the two text keys joined by two spaces.
			Assert.Equal("WATER_SUPPLY_005  WATER_SUPPLY_001", row.labelTimeName.Text);
			Game.Tap("Scene_GameMain", "0", "OnClickGoFriendTown");
			Assert.True(Host.RunUntilScene("Scene_FriendTown"));
			Assert.Equal(Game.Server.Friend.Id.ToString(), Game.LastRequest("get_friend_town_info")["target_player_id"]);
			// The saved history time is the entry's own time, not the time of viewing.
			Assert.Equal(sent, SaveDataManager.SaveData.lastGetFriendHistoryTime);
		}

		[Fact]
		public void J36_InvitationScreenCopiesTheInviteCodeAndOpensTheMailComposer()
		{
			Game.NewPlayer("Finn");
			// Clearing the plugin log leaves only calls made by this test for the checks below.
			PluginCalls.Calls.Clear();
			string code = Game.Player.InviteCode;
			GoFriendList();
			Game.Tap("Scene_FriendList", "FriendList", "OnClickInvitation");
			Host.LastPopUp = null;
			Game.Tap("Scene_FriendInvitation", "FriendInvitation", "CopyInvitationId");
			Assert.True(Host.Run(() => Host.LastPopUp == "FRIENDLIST_021", 100));
			// The pasteboard gets the INVITE_ID_002 text with the player's invite code appended
			// directly.
			Assert.Contains("Java jp.co.meldavel.pasteboardplugin.PasteBoardPlugin.Set(INVITE_ID_002" + code + ")", PluginCalls.Calls);
			Game.Tap("Scene_FriendInvitation", "PopUpWindowOk", "DidTap");
			Game.Tap("Scene_FriendInvitation", "FriendInvitation", "OnClickMail");
			Game.Frames(30);
			// The mail dialog gets an empty first argument, the invite name and mail texts, and
			// the icon file.
			Assert.Contains("MailClient.showPopUpMailDialog(, INVITE_NAME, INVITE_MAIL, icon01_tw.png)", PluginCalls.Calls);
		}

		[Fact]
		public void J37_FriendRelationRequestsCarryTheTargetPlayer()
		{
			// The API names follow the TalroraNetCommand values from REQ_GET_FRIEND_LIST onward,
			// so adding i to it picks the i-th command.
			string[] apis = { "get_friend_list", "friend_application", "friend_cancel", "friend_ok", "friend_ng", "friend_kill" };
			for (int i = 0; i < apis.Length; i++)
			{
				var req = Talrora.Net.TalroraNetCommandExtension.ToRequest(Talrora.Net.TalroraNetCommand.REQ_GET_FRIEND_LIST + i);
				Assert.Equal(apis[i], req.ApiName);
				req.app_version_id = "";   // set when it connects
				// Every command after get_friend_list has a target_player_id property; it is set
				// to 42 through reflection.
				if (i > 0) req.GetType().GetProperty("target_player_id").SetValue(req, 42u);
				var form = GameServer.Server.ParseForm(req.ToPostData());
				Assert.Equal(i > 0 ? "42" : null, form.GetValueOrDefault("target_player_id"));
				// The posted form has 12 fields, or 13 when the target is included; friend_ok, for
				// example, must post 13 fields with target_player_id "42".
				Assert.Equal(i > 0 ? 13 : 12, form.Count);
			}
		}

		/// <summary>A press and release on a touch target, as UICamera delivers them.</summary>
		static void Press(GameObject go)
		{
			// A press down and then a release, as one tap on the target.
			go.SendMessage("OnPress", true);
			go.SendMessage("OnPress", false);
		}

		static WorldSelectItem WorldItem(int world)
		{
			WorldSelectItem found = null;
			// World 1 is looked for as "World02", since the object names count from 1. The result
			// is kept from inside the wait's condition, and the test fails if no such object
			// appears within 300.
			Assert.True(Host.Run(() => (found = GameObject.Find("World0" + (world + 1))?.GetComponentInChildren<WorldSelectItem>()) != null, 300));
			return found;
		}

		[Fact]
		public void J38_ExpandingTheTownThenFlyingTheAirshipToTheNewWorld()
		{
			Game.NewPlayer("Gina");
			// Tutorial 7, level 2 and 50 exp are set on the server before Restart, so the
			// restarted client loads them.
			lock (Game.Server.Players) { Game.Player.Tutorial = 7; Game.Player.Level = 2; Game.Player.Exp = 50; }
			Restart();
			long money = Game.Player.Money;
			// Selecting the first map object with id 0x108000 opens the world selection that
			// WorldItem looks in.
			Map.GetMapObjectFromID(0x108000)[0].gameObject.SendMessage("SelectObject");
			Assert.Equal("1000", WorldItem(1).transform.Find("Accessory/Label_Num").GetComponent<UISysFontLabel>().Text);   // the coin price
			Press(WorldItem(1).gameObject);
			Game.Tap("Scene_GameMain", "PopUpWindowYesNo", "DidTapYes");
			// The purchase is counted on the server and must be sent exactly once.
			Assert.True(Host.Run(() => Sent("buy_sizeup_town") == 1, 300));
			Assert.Equal("1", Game.LastRequest("buy_sizeup_town")["size_flag"]);
			lock (Game.Server.Players) Assert.Equal(money - 1000, Game.Player.Money);
			// The expansion takes 60 s of server time.
			MeldavelMC.Unity.MCSystem.ServerTimeGap += 61;
			// Once the client's server time has been moved past the 60 s, the client must send
			// end_sizeup_town on its own, without a tap.
			Assert.True(Host.Run(() => Sent("end_sizeup_town") == 1, 300));
			lock (Game.Server.Players) Assert.Equal(1u, Game.Player.SizeupFlag);
			// Pressing the expanded world a second time now leads to the airship scene, and
			// pressing the airship flies to that world.
			Press(WorldItem(1).gameObject);
			Assert.True(Host.RunUntilScene("Scene_Airship"));
			Press(GameObject.Find("Airship"));
			Assert.True(Host.RunUntilScene("Scene_GameMain"), "stopped in " + Application.loadedLevelName);
			Game.Frames(60);
			// Both the loaded map and the saved last world must be world 1 afterwards.
			Assert.Equal(1, Map.world);
			Assert.Equal(1, SaveDataManager.SaveData.lastWorld);
		}

		[Fact]
		public void J39_ScreenshotIsSavedToTheAlbumAndPostedWithItsImage()
		{
			Game.NewPlayer("Hank");
			Hashtable posted = null;
			string postedTo = null;
			try
			{
				// The fake keeps the URL and parameters of the last call it gets and answers with
				// an empty JSON object.
				Twitter.Account = (url, p) => { postedTo = url; posted = p; return "{}"; };
				Game.Tap("Scene_GameMain", "MainMenuController", "OnClickMarket");
				Game.Tap("Scene_GameMain", "Market", "OnClickCamera");
				Game.Tap("Scene_GameMain", "ScreenShot_Sec0", "OnClickCapture");
				Game.Tap("Scene_GameMain", "ScreenShot_Sec1", "OnClickTwitter");
				Game.Tap("Scene_GameMain", "SnsContributionDialog", "OnClickOk");
				Assert.True(Host.Run(() => SaveDataManager.SaveData.pictureUploadCount == 1, 300));
			}
			finally { Twitter.Account = null; }
			// The screenshot is written as ss.png in the persistent data folder; the album plugin
			// must be given that path.
			string shot = Application.persistentDataPath + "/ss.png";
			Assert.Contains("PhotoAlbumPlugin.SaveFromPath(" + shot + ")", PluginCalls.Calls);
			Assert.Equal("https://api.twitter.com/1.1/statuses/update_with_media.json", postedTo);
			// The tweet text is three text keys joined by spaces.
			Assert.Equal("INVITE_SS_TW SNS_URL_AND SNS_006", posted["status"]);
			// The image posted must be exactly the bytes of the saved screenshot file.
			Assert.Equal(System.IO.File.ReadAllBytes(shot), posted["media_data[],upload_image.png"]);
		}

		/// <summary>Taps an option checkbox, wired to its Option handler as the scene file wires it (when the screen left it enabled).</summary>
		static void TapCheckbox(string box, string handler)
		{
			var option = (Option)UnityEngine.Object.FindObjectOfType(typeof(Option));
			// The checkbox is read by field name through reflection; a name that is not an Option
			// field makes GetField return null, and this line then throws.
			var checkbox = (UICheckbox)typeof(Option).GetField(box).GetValue(option);
			// Only an enabled box is wired to the handler; a disabled one is tapped with whatever
			// wiring it already has.
			if (checkbox.enabled) { checkbox.eventReceiver = option.gameObject; checkbox.functionName = handler; }
			Game.Tap("Scene_Option", box, "OnClick");
		}

		static void GoOptionsFromTheGame()
		{
			// Options are reached through the market's return to the title and then the title's
			// option button.
			Game.Tap("Scene_GameMain", "MainMenuController", "OnClickMarket");
			Game.Tap("Scene_GameMain", "Market", "ButtonGoToTitle");
			Game.Tap("Scene_Title", "Title", "OnClickOption");
			Assert.True(Host.RunUntilScene("Scene_Option"));
		}

		[Fact]
		public void J40_OptionsTurnSoundAndNotificationsOffAndGoBackToTheTitle()
		{
			Game.NewPlayer("Iris");
			// Volume starts at 1, so the 0 checked later can only come from the tap on the SE box.
			NGUITools.soundVolume = 1;
			GoOptionsFromTheGame();
			TapCheckbox("checkboxSound", "OnActivateSound");
			TapCheckbox("checkboxLocalNotif", "OnActivateLocalNotif");
			TapCheckbox("checkboxPushNotif", "OnActivatePushNotif");
			TapCheckbox("checkboxSe", "OnActivateSe");
			// After the four taps, the sound, local and push notification flags in PlayerPrefs
			// must each be 1, and the effect volume must be 0.
			Assert.Equal(1, PlayerPrefs.GetInt("BgmDisable"));
			Assert.Equal(1, PlayerPrefs.GetInt("NortificationDisable"));
			Assert.Equal(1, PlayerPrefs.GetInt("PushNotifDisable"));
			Assert.Equal(0f, NGUITools.soundVolume);
			lock (PluginCalls.Calls) PluginCalls.Calls.Clear();
			EngineHost.SendToAll("OnApplicationPause", true);   // in the same launch
			// With local notifications switched off, pausing the app must schedule no
			// notification; the call log is read under its lock.
			lock (PluginCalls.Calls) Assert.DoesNotContain(PluginCalls.Calls, c => c.Contains("ScheduleNotification("));
			Game.Tap("Scene_Option", "Option", "OnBack");
			Assert.True(Host.RunUntilScene("Scene_Title"));
		}

		[Fact]
		public void J46_DebugScreenOpensAnyPlayersTownByTheIdTypedIn()
		{
			Game.NewPlayer("Kate");
			// The debug screen is not part of the game scene, so it is placed on a placeholder
			// object before being tapped.
			GameObject.CreatePlaceholder("DebugScene_OtherPlayer").AddComponent<DebugScene_OtherPlayer>();
			// The extra argument is the id typed into the screen: the server's second player.
			Game.Tap("Scene_GameMain", "DebugScene_OtherPlayer", "OnClickOK", Game.Server.Friend.Id.ToString());
			Assert.True(Host.RunUntilScene("Scene_FriendTown"));
			Assert.Equal(Game.Server.Friend.Id.ToString(), Game.LastRequest("get_friend_puzzle_list")["target_player_id"]);
		}

		// ---- the rules these jobs rest on ----

		/// <summary>How many requests of that API the server got from the current player.</summary>
		static int Sent(string api)
		{
			string id = Game.Player.Id.ToString();
			// Only requests whose player_id is the current player's count, so requests logged for
			// other players on the same server are left out.
			lock (Game.Server.Requests) return Game.Server.Requests.Count(r => r.Key == api && r.Value.GetValueOrDefault("player_id") == id);
		}

		[Theory]
		[InlineData("OnClickTwitter", "register_twitter", "Twitter.signIn()")]
		[InlineData("OnClickFacebook", "register_facebook", "Java jp.co.meldavel.facebookplugin.FacebookPlugin.login()")]
		public void FriendSearchWithoutSnsLoginRegistersNothing(string handler, string api, string login)
		{
			Game.NewPlayer("Liam");
			PluginCalls.Calls.Clear();
			GoFriendList();
			Host.LastPopUp = null;
			Game.Tap("Scene_FriendList", "FriendList", handler);
			Game.Frames(60);
			// Without a fake account, the tap only calls the platform's login.
			Assert.Contains(login, PluginCalls.Calls);
			Assert.Equal(0, Sent(api));
			Assert.Null(Host.LastPopUp);
			// No registration request, no pop-up and no friend may follow from that tap alone.
			Assert.Equal(0, SaveDataManager.SaveData.friendList.getFriendCount());
		}

		[Fact]
		public void TwitterAccountLinkedToAnotherPlayerIsTakenOverOnYes()
		{
			Game.NewPlayer("Mia");
			string me = "8" + Game.Player.Id;
			// Another player, with id 100000 above this one's, already holds the Twitter id the
			// sign-in will report.
			var holder = new GameServer.Player { Id = 100000 + Game.Player.Id, Sns = { ["twitter"] = me } };
			lock (Game.Server.Players) { Game.Server.Players[holder.Id] = holder; Game.Server.Friend.Sns["twitter"] = "9001"; }
			try
			{
				SignInTwitter(me, "9001");
				GoFriendList();
				Host.LastPopUp = null;
				Game.Tap("Scene_FriendList", "FriendList", "OnClickTwitter");
				// FRIENDLIST_013 is the question raised when the Twitter id is already linked;
				// answering yes must carry on to the finished search.
				Assert.True(Host.Run(() => Host.LastPopUp == "FRIENDLIST_013", 300));
				Game.Tap("Scene_FriendList", "PopUpWindowYesNo", "DidTapYes");
				Assert.True(Host.Run(() => Host.LastPopUp == "FRIENDLIST_011", 300));
			}
			finally { Twitter.Account = null; }
			// The take-over is sent as update_twitter, and on the server the link moves from the
			// other player to this one.
			Assert.Equal(me, Game.LastRequest("update_twitter")["twitter_id"]);
			Assert.Equal(me, Game.Player.Sns["twitter"]);
			Assert.False(holder.Sns.ContainsKey("twitter"));
			// The search then runs as usual and saves the mutual follower as the first friend.
			Assert.Equal(Game.Server.Friend.Id, SaveDataManager.SaveData.friendList.getFriendInfo(0).playerId);
			Assert.Equal(me, SaveDataManager.SaveData.snsAccountInfo.twitterId);
		}

		[Fact]
		public void TwitterAccountLinkedToAnotherPlayerStaysThereOnNoAndIsNotSavedAsLinked()
		{
			Game.NewPlayer("Mia");
			string me = "8" + Game.Player.Id;
			var holder = new GameServer.Player { Id = 100000 + Game.Player.Id, Sns = { ["twitter"] = me } };
			// Unlike the yes case, the friend is not linked here, so only the take-over question
			// is awaited.
			lock (Game.Server.Players) Game.Server.Players[holder.Id] = holder;
			try
			{
				SignInTwitter(me, "9001");
				GoFriendList();
				Host.LastPopUp = null;
				Game.Tap("Scene_FriendList", "FriendList", "OnClickTwitter");
				Assert.True(Host.Run(() => Host.LastPopUp == "FRIENDLIST_013", 300));
				Game.Tap("Scene_FriendList", "PopUpWindowYesNo", "DidTapNo");
				// After No, the Twitter object must be gone and input allowed again before the
				// checks below.
				Assert.True(Host.Run(() => Game.Find<TALRORATwitter>() == null && UICamera.allowInput, 300));
			}
			finally { Twitter.Account = null; }
			Assert.Equal(me, holder.Sns["twitter"]);
			// The other player keeps the link, and this player's save data stores no Twitter id.
			Assert.Null(SaveDataManager.SaveData.snsAccountInfo.twitterId);
		}

		[Fact]
		public void TwitterSearchDropsTwitterFriendsNoLongerFoundAndKeepsTheRestAcrossARestart()
		{
			Game.NewPlayer("Nora");
			lock (Game.Server.Players) Game.Server.Friend.Sns["twitter"] = "9001";
			var list = SaveDataManager.SaveData.friendList;
			// Id 999 is a Twitter friend the search will not return; id 998 was added through
			// Facebook, so a Twitter search must not touch it.
			list.addFriendInfoByTwitter(999, "Gone", 1, "t999", "gone_tw");
			list.addFriendInfoByFacebook(998, "Fb", 2, "f998", "fb_friend");
			try
			{
				SignInTwitter("7" + Game.Player.Id, "9001");
				GoFriendList();
				Host.LastPopUp = null;
				Game.Tap("Scene_FriendList", "FriendList", "OnClickTwitter");
				Assert.True(Host.Run(() => Host.LastPopUp == "FRIENDLIST_011", 300));
			}
			finally { Twitter.Account = null; }
			// Loading the save data again, as a restart would, checks what was written to disk and
			// not just what is held in memory.
			SaveDataManager.Load((int)Game.Player.Id);
			var ids = SaveDataManager.SaveData.friendList.getFriendIdList();
			// 999 must be dropped while 998 and the found friend stay; both lists are sorted
			// first, so their order is not tested.
			Assert.Equal(new[] { 998u, Game.Server.Friend.Id }.OrderBy(i => i), ids.OrderBy(i => i));
			Assert.Equal("friend_tw", SaveDataManager.SaveData.friendList.getFriendInfo(ids.IndexOf(Game.Server.Friend.Id)).twitterDisplayName);
		}

		[Fact]
		public void RandomVisitFromAFriendsTownGoesOnToAnotherTown()
		{
			Game.NewPlayer("Omar");
			VisitFriend();
			// The count before the tap leaves out the get_random_player_id request the visit
			// itself may have made.
			int before = Sent("get_random_player_id");
			Game.Tap("Scene_FriendTown", "FriendTown", "OnClickRandomFriend");
			// The planter list is asked for a second time when the next town loads, the first
			// being the visit to the friend.
			Assert.True(Host.Run(() => Sent("get_friend_planter_list") == 2 && Application.loadedLevelName == "Scene_FriendTown", 600));
			Assert.Equal(before + 1, Sent("get_random_player_id"));
			Assert.Equal("1", Game.LastRequest("get_random_player_id")["count"]);
		}

		[Fact]
		public void TownOfAnUnknownPlayerIsNotOpened()
		{
			Game.NewPlayer("Pia");
			// Player 999999 does not exist on the test server.
			SaveDataManager.SaveData.friendList.addFriendInfoByTwitter(999999, "Nobody", 1, "t1", "nobody");
			GoFriendList();
			Game.Tap("Scene_FriendList", "OnClickDelegate", "OnClick");
			Game.Frames(120);
			// The visit must stop in the loading scene after the player info request, without
			// asking for his town.
			Assert.Equal("Scene_LoadingFriendGameData", Application.loadedLevelName);
			Assert.Equal(1, Sent("get_friend_player_info"));
			Assert.Equal(0, Sent("get_friend_town_info"));
		}

		[Fact]
		public void LeavingAFriendsTownGoesBackThroughTheListToMyOwnTown()
		{
			Game.NewPlayer("Quinn");
			VisitFriend();
			Game.Tap("Scene_FriendTown", "FriendTown", "OnBackButton");
			Game.Tap("Scene_FriendList", "FriendList", "OnClickBack");
			Assert.True(Host.RunUntilScene("Scene_GameMain"));
			Game.Frames(30);
			// Back home, the 0x140000 object must be there once and the friend's 0x120000 object
			// must be gone.
			Assert.Single(Map.GetMapObjectFromID(0x140000));
			Assert.Empty(Map.GetMapObjectFromID(0x120000));
			// The player info must be this player's own again, not the friend's.
			Assert.Equal("Quinn", GameDataManager.PlayerInfo.player_name);
		}

		[Fact]
		public void SecondPresentOnTheSameDayIsRefused()
		{
			Game.NewPlayer("Rosa");
			VisitFriend();
			Game.Tap("Scene_FriendTown", "FriendTown", "OnClickPresent");
			Game.Tap("Scene_FriendTown", "ListItem_0", "OnClickItem");
			// The first present is bought and its OK pop-up closed.
			Game.Tap("Scene_FriendTown", "PopUpWindowYesNo", "DidTapYes");
			Game.Tap("Scene_FriendTown", "PopUpWindowOk", "DidTap");
			Host.LastPopUp = null;
			// The second attempt is made after leaving the town and visiting it again from the
			// list.
			Game.Tap("Scene_FriendTown", "FriendTown", "OnBackButton");
			Game.Tap("Scene_FriendList", "OnClickDelegate", "OnClick");
			Assert.True(Host.RunUntilScene("Scene_FriendTown"));
			Game.Tap("Scene_FriendTown", "FriendTown", "OnClickPresent");
			Game.Frames(30);
			// The refusal comes as pop-up FRIENDTOWN_009 without opening the present screen, and
			// the server sees only the one purchase.
			Assert.Equal("FRIENDTOWN_009", Host.LastPopUp);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(FriendSendPresent)));
			Assert.Equal(1, Sent("buy_friend_present"));
		}

		[Theory]
		[InlineData("ListItem_0", "FRIENDTOWN_006")]
		[InlineData("ListItem_1", "FRIENDTOWN_005")]
		public void PresentCostingMoreThanThePlayerHasIsNotSent(string row, string message)
		{
			Game.NewPlayer("Sam");
			VisitFriend();
			// Coins and tickets are emptied only in the client's copy, so the refusal must come
			// from the client before any request is sent.
			GameDataManager.PlayerInfo.money = 0;
			GameDataManager.PlayerInfo.total_ticket = 0;
			Game.Tap("Scene_FriendTown", "FriendTown", "OnClickPresent");
			Host.LastPopUp = null;
			Game.Tap("Scene_FriendTown", row, "OnClickItem");
			Game.Frames(30);
			Assert.Equal(message, Host.LastPopUp);
			Assert.Equal(0, Sent("buy_friend_present") + Sent("payment_friend_present"));
		}

		[Fact]
		public void HistoryIsNotShownAgainOnceSeen()
		{
			Game.NewPlayer("Tess");
			lock (Game.Server.Players)
			{
				Game.Player.Tutorial = 7;
				// An entry 60 s old is added before Restart, so the restarted game shows the
				// history once.
				Game.Player.TappedBy.Add(new object[] { Game.Server.Friend.Id, "Friend", 1, (int)GameServer.Server.Now - 60 });
			}
			Restart();
			Game.Tap("Scene_GameMain", "FriendHistory", "OnClickBack");
			Game.Frames(30);
			// Closing the history must remove it, and it must not be shown again on the way to the
			// friend list.
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(FriendHistory)));
			Game.Tap("Scene_GameMain", "MainMenuController", "OnClickFriendList");
			Game.Tap("Scene_FriendList", "FriendList", "OnClickFriendHistory");   // its History button opens it on demand
			Assert.NotNull(Game.Find<FriendHistory>());
		}

		[Fact]
		public void InvitationWithoutTheInviteFlagCarriesNoCode()
		{
			Game.NewPlayer("Ugo");
			PluginCalls.Calls.Clear();
			// With the invite flag 0 on the server, the player has no invite code to hand out.
			lock (Game.Server.Players) Game.Player.InviteFlag = 0;
			GoFriendList();
			Game.Tap("Scene_FriendList", "FriendList", "OnClickInvitation");
			Game.Tap("Scene_FriendInvitation", "FriendInvitation", "OnClickMail");
			Game.Frames(30);
			// The mail then uses the INVITE_NO_ID_MAIL text, and the pasteboard gets the
			// INVITE_ID_002 text with nothing appended.
			Assert.Contains("MailClient.showPopUpMailDialog(, INVITE_NAME, INVITE_NO_ID_MAIL, icon01_tw.png)", PluginCalls.Calls);
			Game.Tap("Scene_FriendInvitation", "FriendInvitation", "CopyInvitationId");
			Assert.Contains("Java jp.co.meldavel.pasteboardplugin.PasteBoardPlugin.Set(INVITE_ID_002)", PluginCalls.Calls);
		}

		[Fact]
		public void TwitterInvitationTweetsWithTheIconWhenSignedIn()
		{
			Game.NewPlayer("Vera");
			Hashtable posted = null;
			try
			{
				// Only the update_with_media call sets the posted parameters; other calls leave
				// the value as it was.
				Twitter.Account = (url, p) => { posted = url.EndsWith("update_with_media.json") ? p : posted; return "{}"; };
				GoFriendList();
				Game.Tap("Scene_FriendList", "FriendList", "OnClickInvitation");
				Game.Tap("Scene_FriendInvitation", "FriendInvitation", "OnClickTwitter");
				Host.LastPopUp = null;
				Game.Tap("Scene_FriendInvitation", "PopUpWindowYesNo", "DidTapYes");
				// FRIENDLIST_016 marks the invitation tweet as done.
				Assert.True(Host.Run(() => Host.LastPopUp == "FRIENDLIST_016", 300));
			}
			finally { Twitter.Account = null; }
			Assert.Equal("INVITE_TW", posted["status"]);
			// The tweet must carry image bytes under the media key.
			Assert.IsType<byte[]>(posted["media_data[],upload_image.png"]);
		}

		[Fact]
		public void LockedWorldCannotBeExpanded()
		{
			// A new player without the level set in J38 has world 1 still locked.
			Game.NewPlayer("Walt");
			Map.GetMapObjectFromID(0x108000)[0].gameObject.SendMessage("SelectObject");
			Host.LastPopUp = null;
			Press(WorldItem(1).gameObject);
			Game.Frames(30);
			// Pressing the locked world must neither ask anything nor send a purchase.
			Assert.Null(Host.LastPopUp);
			Assert.Equal(0, Sent("buy_sizeup_town"));
		}

		[Fact]
		public void ExpansionShortOfCoinsIsRefusedByTheServer()
		{
			Game.NewPlayer("Hugo");
			// 300 coins is below the 1000-coin price of world 1 shown in J38.
			lock (Game.Server.Players) { Game.Player.Tutorial = 7; Game.Player.Level = 2; Game.Player.Exp = 50; Game.Player.Money = 300; }
			Restart();
			Map.GetMapObjectFromID(0x108000)[0].gameObject.SendMessage("SelectObject");
			Press(WorldItem(1).gameObject);
			Host.LastPopUp = null;
			Game.Tap("Scene_GameMain", "PopUpWindowYesNo", "DidTapYes");
			// The server refuses the purchase, and the pop-up is the error text for ERR_MONEY_00.
			Assert.True(Host.Run(() => Host.LastPopUp == Talrora.Net.ServerResultCodeHelper.ToErrorString(Talrora.Net.ServerResultCode.ERR_MONEY_00), 300));
			// The server must keep the coins and the expansion position as they were.
			lock (Game.Server.Players) Assert.Equal((300L, 0), (Game.Player.Money, Game.Player.SizeupPos));
			WorldSelect.isLoading = false; // the flight through the loading scene that the purchase set up is not taken here
		}

		[Fact]
		public void OnlyOneWorldIsExpandedAtATime()
		{
			Game.NewPlayer("Xena");
			// Level 4 and 9000 coins let the player choose world 2 as well.
			lock (Game.Server.Players) { Game.Player.Tutorial = 7; Game.Player.Level = 4; Game.Player.Exp = 300; Game.Player.Money = 9000; }
			Restart();
			Map.GetMapObjectFromID(0x108000)[0].gameObject.SendMessage("SelectObject");
			Press(WorldItem(1).gameObject);
			Game.Tap("Scene_GameMain", "PopUpWindowYesNo", "DidTapYes");
			Host.LastPopUp = null;
			// World 2 is pressed while world 1's expansion is under way.
			Press(WorldItem(2).gameObject);
			Game.Frames(30);
			// The second expansion is refused with WORLD_SELECT_001, and the server sees only one
			// purchase, for position 1.
			Assert.Equal("WORLD_SELECT_001", Host.LastPopUp);
			Assert.True(Host.Run(() => Sent("buy_sizeup_town") == 1, 300));
			lock (Game.Server.Players) Assert.Equal(1, Game.Player.SizeupPos);
			WorldSelect.isLoading = false; // the flight through the loading scene that the purchase set up is not taken here
		}

		[Fact]
		public void FailedOrUnavailablePostingLeavesTheUploadCountAlone()
		{
			Game.NewPlayer("Yuri");
			PluginCalls.Calls.Clear();
			Game.Tap("Scene_GameMain", "MainMenuController", "OnClickMarket");
			Game.Tap("Scene_GameMain", "Market", "OnClickCamera");
			Game.Tap("Scene_GameMain", "ScreenShot_Sec0", "OnClickCapture");
			Game.Tap("Scene_GameMain", "ScreenShot_Sec1", "OnClickLine");
			Game.Frames(30);
			// Posting to LINE must call no Line plugin method.
			Assert.DoesNotContain(PluginCalls.Calls, c => c.StartsWith("Line."));
			Game.Tap("Scene_GameMain", "ScreenShot_Sec1", "OnClickFacebook");
			Game.Tap("Scene_GameMain", "SnsContributionDialog", "OnClickOk");
			Game.Frames(60);
			// Facebook posting without a login only calls the plugin's login.
			Assert.Contains("Java jp.co.meldavel.facebookplugin.FacebookPlugin.login()", PluginCalls.Calls);
			Assert.Equal(0, SaveDataManager.SaveData.pictureUploadCount);
			var sec2 = (ScreenShot_Sec2)UnityEngine.Object.FindObjectOfType(typeof(ScreenShot_Sec2));
			// Neither post raises the upload count, and the result screen shows the PHOTO_002
			// text.
			Assert.Equal("PHOTO_002", sec2.labelScSho.GetComponent<UISysFontLabel>().Text);
		}

		[Fact]
		public void TwitterLogOutInOptionsForgetsTheAccount()
		{
			Game.NewPlayer("Zoe");
			try
			{
				SignInTwitter("7" + Game.Player.Id, "9001");
				GoFriendList();
				Game.Tap("Scene_FriendList", "FriendList", "OnClickTwitter");
				// The Twitter search links the account first; its OK pop-up is closed before
				// leaving the list.
				Game.Tap("Scene_FriendList", "PopUpWindowOk", "DidTap");
				Game.Tap("Scene_FriendList", "FriendList", "OnClickBack");
				GoOptionsFromTheGame();
				PluginCalls.Calls.Clear();
				// The Facebook box is tapped first so the test can check that no Facebook logout
				// follows.
				TapCheckbox("checkboxFacebook", "OnActivateFacebook");
				Host.LastPopUp = null;
				TapCheckbox("checkboxTwitter", "OnActivateTwitter");
				// Unticking Twitter signs out and raises pop-up OPTION_012 within 60.
				Assert.True(Host.Run(() => Host.LastPopUp == "OPTION_012", 60));
			}
			finally { Twitter.Account = null; }
			Assert.DoesNotContain(PluginCalls.Calls, c => c.Contains("FacebookPlugin.logout"));
			Assert.Contains("Twitter.signOut()", PluginCalls.Calls);
			// After a reload from disk, the Twitter id must be gone from the save data.
			SaveDataManager.Load((int)Game.Player.Id);
			Assert.Null(SaveDataManager.SaveData.snsAccountInfo.twitterId);
		}

		[Fact]
		public void DebugOverlaysShowThePlayerTheVersionAndTheLog()
		{
			Game.NewPlayer("Abe");
			// The three debug overlays are created by the test itself and read from their labels
			// after two frames.
			var info = new GameObject("DebugGameInfo").AddComponent<DebugGameInfo>();
			var version = new GameObject("DebugVersionInfo").AddComponent<DebugVersionInfo>();
			var log = new GameObject("DebugLog").AddComponent<DebugLog>();
			GameObject.CreatePlaceholder("PopUpWindowTest").AddComponent<PopUpWindowTest>();
			Game.Tap("Scene_GameMain", "PopUpWindowTest", "OnPressOk");
			// The test pop-up's OK writes a line to the log, and closing it leaves the log to be
			// redrawn.
			Game.Tap("Scene_GameMain", "PopUpWindowOk", "DidTap");
			// The log page is redrawn while a finger is on the screen.
			Input.HostTouches.Add(new Touch());
			// The touch is removed even on failure, so later frames and tests see no finger on the
			// screen.
			try { Game.Frames(2); } finally { Input.HostTouches.Clear(); }
			// The info overlay's text begins with the player id line.
			Assert.StartsWith("player_id = " + Game.Player.Id + "\n", info.GetComponent<UISysFontLabel>().Text);
			// The version overlay joins the current client version and the Android version after
			// "ver.".
			Assert.Equal("ver." + Talrora.ClientVersion.CurrentVersion + "." + Talrora.ClientVersion.AndroidVersion, version.GetComponent<UISysFontLabel>().Text);
			Assert.Contains("tapped ok button.", log.transform.Find("Log").GetComponent<UISysFontLabel>().Text);
		}

		[Fact]
		public void DebugMenuSaveTestAddsFakeFriendsBeforeTheMenuRemovesItself()
		{
			Game.NewPlayer("Bea");
			var menu = new GameObject("DebugMenuKino").AddComponent<DebugMenuKino>();
			menu.OnPressSaveData();
			Game.Frames(2);
			// A destroyed Unity object compares as false, so the menu must have removed itself
			// within the two frames.
			Assert.False(menu);
			SaveDataManager.Load((int)Game.Player.Id);
			// The three fake friends are in the saved data, in this order, when it is loaded
			// again.
			Assert.Equal(new[] { "hoge", "fooo", "yahoo" }, SaveDataManager.SaveData.friendList.items.Select(i => i.playerName).ToArray());
		}
	}
}
