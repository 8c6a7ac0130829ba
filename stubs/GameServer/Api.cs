// The game-server stand-in's game API: a small in-memory state per player and one plain rule per command.
// Answers [result, entries ...] with each entry [class code, fields ...] in the field order of the client's roc_* Parse.
using System;
using System.Collections.Generic;
using System.Linq;
using Talrora.Net;
using F = System.Collections.Generic.Dictionary<string, string>;

namespace GameServer
{
	/// <summary>A placed object, planter, shop, puzzle or house; Start/End/Dead as the roc_*_list rows carry them (End and Dead are durations).</summary>
	public class Placed { public uint Id, Seed, Deco; public int Pos, Way, Status; public long Start, End, Dead; }

	public class Present { public int Index, Type, Ticket, Money, Exp, Piece, Count; public uint From, Item; public string FromName = ""; public long Time; }

	public class Player
	{
		public uint Id, SizeupFlag;
		public string Udid, Session = "0", Name = "", InviteCode, DeviceToken;
		public bool Created;
		/// <summary>The player whose invite code this one typed at name entry (0: none).</summary>
		public uint InvitedBy;
		/// <summary>get_invite_info's flag: 1 shows the player's own code on the invitation screen.</summary>
		public int InviteFlag = 1;
		public int RewardFlag, Tutorial, Level = 1, LoginCount, ReviewAndroid, LastTweetLv, LastLineLv, SizeupPos, NextPresent = 1;
		public long Money = 1000, Tickets = 10, TicketPiece, Exp, LoginDay, TweetDay, LineDay, LastFriendTapTime, SizeupStart, SizeupEnd;
		/// <summary>Seed id -> how many of it the player has harvested.</summary>
		public Dictionary<uint, int> Harvested = new Dictionary<uint, int>();
		public List<Placed> Placed = new List<Placed>();
		public Dictionary<uint, int> Back = new Dictionary<uint, int>();
		public List<uint> Decorations = new List<uint>(), Gachas = new List<uint>();
		public List<Present> Presents = new List<Present>();
		/// <summary>quest id -> [status (ServerDefine.QUEST_STATUS_*), value]</summary>
		public Dictionary<uint, int[]> Quests = new Dictionary<uint, int[]>();
		/// <summary>gacha_play_info rows [gacha_id, get_index] and friend_tap_player_info rows [tapper id, name, ticket piece, time].</summary>
		public List<object[]> GachaPlays = new List<object[]>(), TappedBy = new List<object[]>();
		/// <summary>roc_total_info counters, in its field order.</summary>
		public int[] Total = new int[9];
		/// <summary>Day (JST) on which this player last watered / sent a present to a player id.</summary>
		public Dictionary<uint, long> TapDay = new Dictionary<uint, long>(), SentDay = new Dictionary<uint, long>();
		public Dictionary<string, string> Sns = new Dictionary<string, string>();
		/// <summary>Receipt ids handed out by android_payment_start -> shop item id.</summary>
		public Dictionary<string, uint> Receipts = new Dictionary<string, uint>();
		public HashSet<string> Used = new HashSet<string>();
	}

	public partial class Server
	{
		delegate IEnumerable<object[]> Rule(Player p, F f);

		class Fail : Exception { public ServerResultCode Code; public Fail(ServerResultCode c) { Code = c; } }

		/// <summary>Every player by id; lock it while reading from another thread.</summary>
		public Dictionary<uint, Player> Players = new Dictionary<uint, Player>();
		/// <summary>The second player, whose town the friend jobs visit.</summary>
		public Player Friend;
		/// <summary>When set, login answers ERROR_MAINTENANCE and get_maintenance an hour from now.</summary>
		public bool Maintenance;
		/// <summary>The tutorial count a new account starts with (0: the tutorial plays).</summary>
		public int NewPlayerTutorial;
		/// <summary>When set, login answers ERR_ACCOUNT_MISMATCH: the device's account (gid) and this one (uuid) both match; use_gid / use_uuid keep one.</summary>
		public Player Mismatch;
		string mismatchKey;
		uint nextId = 1;
		readonly Dictionary<string, Rule> rules;
		static readonly string[] NoPlayerApis = { "get_maintenance", "get_server_time", "get_player_info_gid_uuid", "use_gid", "use_uuid" };
		static readonly object[][] AndroidShop = { R(0x900000u, "ticket_010", 10u, 0L, (long)Never, (byte)1, (byte)0, (byte)0), R(0x900001u, "ticket_055", 55u, 0L, (long)Never, (byte)1, (byte)1, (byte)0) };

		public Server()
		{
			rules = Rules();
			Friend = NewPlayer("friend");
			Friend.Created = true; Friend.Name = "Friend"; Friend.Level = 3; Friend.Exp = 150;
			Friend.Decorations.Add(0x150001);
			Friend.Placed[0].Deco = 0x150001;
			Friend.Placed[1].Status = 3; Friend.Placed[1].Seed = 0x200000; Friend.Placed[1].Start = Now; Friend.Placed[1].End = 30; Friend.Placed[1].Dead = 3600;
			Friend.Placed.Add(new Placed { Id = 0x120000, Pos = P(0, 105, 100), Status = 2, Start = Now, End = 60 });
			Friend.Placed.Add(new Placed { Id = 0x100000, Pos = P(0, 98, 106), Status = 2 });
			Friend.Placed.Add(new Placed { Id = 0x130000, Pos = P(0, 99, 106) });
		}

		public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		static long Day(long t) => (t + 9 * 3600) / 86400;
		static int P(int world, int x, int y) => world << 24 | x << 12 | y;
		static uint Kind(uint id) => id & 0xFF0000;

		/// <summary>A new account: a house, an empty planter and the airship in world 0, two open quests, two presents.</summary>
		Player NewPlayer(string udid)
		{
			var p = new Player { Id = nextId++, Udid = udid, Tutorial = NewPlayerTutorial };
			p.InviteCode = "T" + p.Id.ToString("D6");
			p.Placed.Add(new Placed { Id = 0x140000, Pos = P(0, 100, 100), Status = 2 });
			p.Placed.Add(new Placed { Id = 0x110000, Pos = P(0, 95, 100), Status = 2 });
			p.Placed.Add(new Placed { Id = 0x108000, Pos = P(0, 100, 94), Status = 2 });
			p.Quests[0x300000] = new[] { 1, 0 };
			p.Quests[0x320000] = new[] { 1, 0 };
			Give(p, 0, null, ticket: 5);
			Give(p, 0, null, item: 0x100000, count: 1);
			Players[p.Id] = p;
			return p;
		}

		byte[] Api(string api, string raw)
		{
			var form = ParseForm(raw);
			lock (Players)
			{
				object[] answer = Answer(api, raw, form);
				// Listed once answered, so whoever sees the request sees what it changed.
				lock (Requests) Requests.Add(new KeyValuePair<string, F>(api, form));
				return Encode(answer);
			}
		}

		object[] Answer(string api, string raw, F f)
		{
			bool login = api == "login_player_udid";
			if (!login && !rules.ContainsKey(api)) return Result(ServerResultCode.ERR_CALL_API, null);
			Players.TryGetValue(U(f, "player_id"), out Player p);
			string sid = login || U(f, "player_id") == 0 ? "0" : p?.Session;
			int cut = raw.LastIndexOf("&secret_key=", StringComparison.Ordinal);
			if (sid == null || cut < 0 || SecretKey(raw.Substring(0, cut), sid) != raw.Substring(cut + 12)) return Result(ServerResultCode.ERROR_MEM_SESSION_ID, null);
			if (!login && p == null && !NoPlayerApis.Contains(api)) return Result(ServerResultCode.ERROR_MEM_SESSION_ID, null);
			try
			{
				IEnumerable<object[]> entries;
				if (login) entries = Login(f, out p);
				else entries = rules[api](p, f);
				return new[] { Result(ServerResultCode.SUCCESS, p)[0] }.Concat(entries.ToList()).ToArray();
			}
			catch (Fail e) { return Result(e.Code, p); }
		}

		static object[] Result(ServerResultCode code, Player p) => new object[] { new object[] { (int)code.ToHexCode(), p?.Id ?? 0u, p?.Session ?? "0" } };

		IEnumerable<object[]> Login(F f, out Player p)
		{
			if (Maintenance) throw new Fail(ServerResultCode.ERROR_MAINTENANCE);
			string key = S(f, "udid");
			if (Mismatch != null) { mismatchKey = key; throw new Fail(ServerResultCode.ERR_ACCOUNT_MISMATCH); }
			p = Players.Values.FirstOrDefault(x => x.Udid == key) ?? NewPlayer(key);
			p.Session = Guid.NewGuid().ToString("N");
			var bonus = new List<object[]>();
			if (p.LoginDay != Day(Now))
			{
				p.LoginDay = Day(Now);
				bonus.Add(R(++p.LoginCount, (short)0, 100));
				Give(p, 3, null, money: 100);
			}
			return new[] { E(ServerClassCode.roc_login_player, p.Created ? 1 : 0, p.Tutorial, p.Created ? 0 : 1, Now), L(ServerClassCode.roc_loginbonus_list, bonus) };
		}

		// ---- entries ----
		static object[] E(ServerClassCode c, params object[] fields) => new object[] { (int)c }.Concat(fields).ToArray();
		static object[] L(ServerClassCode c, IEnumerable<object[]> rows) => new object[] { (int)c, rows.ToArray() };
		static IEnumerable<object[]> Info(Player p) => new[] { PlayerInfo(p) };
		static int Today(long day) => day == Day(Now) ? 1 : 0;

		static object[] PlayerInfo(Player p) => E(ServerClassCode.roc_player_info, p.Id, p.Name, (uint)p.Money, (uint)p.Tickets, (uint)p.TicketPiece, p.Level, p.RewardFlag,
			0, (byte)p.ReviewAndroid, Today(p.TweetDay), 0, Today(p.LineDay), (short)p.LastTweetLv, (short)0, (short)p.LastLineLv, (int)p.LastFriendTapTime);

		static object[] TownInfo(Player p) => E(ServerClassCode.roc_town_info, (short)p.Level, (uint)p.Exp, (uint)LevelExp(p.Level), (uint)LevelExp(p.Level + 1),
			p.SizeupFlag, (short)p.SizeupPos, (int)p.SizeupStart, (int)p.SizeupEnd);

		/// <summary>The experience a level starts at, as tm_town_levelup_info.GetExp reads the table.</summary>
		static long LevelExp(int level) => Tables["tm_town_levelup_info"].Skip(1).Where(r => Col(r, 0) <= level).Select(r => (long)Col(r, 1)).LastOrDefault();

		static object[] PlacedList(Player p, ServerClassCode c, uint kind, Func<Placed, object[]> row) => L(c, p.Placed.Where(o => Kind(o.Id) == kind).Select(row));
		static object[] Objects(Player p) => PlacedList(p, ServerClassCode.roc_object_list, 0x100000, o => R(o.Id, o.Pos, o.Way, o.Status, o.Start, o.End));
		static object[] Planters(Player p) => PlacedList(p, ServerClassCode.roc_planter_list, 0x110000, o => R(o.Id, o.Pos, o.Way, o.Status, o.Seed, o.Start, o.End, o.Dead));
		static object[] Shops(Player p) => PlacedList(p, ServerClassCode.roc_shop_list, 0x120000, o => R(o.Id, o.Pos, o.Way, o.Status, o.Start, o.End));
		static object[] Puzzles(Player p) => PlacedList(p, ServerClassCode.roc_puzzle_list, 0x130000, o => R(o.Id, o.Pos, o.Way));
		static object[] Houses(Player p) => PlacedList(p, ServerClassCode.roc_house_list, 0x140000, o => R(o.Id, o.Pos, o.Way, o.Deco));

		static object[] PresentRow(Present x) => R(x.Index, x.Type, x.From, x.FromName, (short)x.Ticket, (short)x.Money, (short)x.Exp, x.Piece, x.Item, (short)x.Count, x.Type, (int)x.Time);

		// ---- state changes ----
		static string S(F f, string k) => f.TryGetValue(k, out string v) ? v : "";
		static int I(F f, string k) => int.TryParse(S(f, k), out int v) ? v : 0;
		static uint U(F f, string k) => uint.TryParse(S(f, k), out uint v) ? v : 0;
		static long T(F f) => I(f, "time") > 0 ? I(f, "time") : Now;

		static void Pay(Player p, long money, long tickets)
		{
			if (p.Money < money) throw new Fail(ServerResultCode.ERR_MONEY_00);
			if (p.Tickets < tickets) throw new Fail(ServerResultCode.ERR_TICKET_00);
			p.Money -= money; p.Tickets -= tickets;
		}
		static void Gain(Player p, long money, long tickets, long exp, long piece = 0) { p.Money += money; p.Tickets += tickets; p.Exp += exp; p.TicketPiece += piece; }

		static void Give(Player to, int type, Player from, int ticket = 0, int money = 0, int exp = 0, int piece = 0, uint item = 0, int count = 0) =>
			to.Presents.Add(new Present { Index = to.NextPresent++, Type = type, From = from?.Id ?? 0, FromName = from?.Name ?? "", Ticket = ticket, Money = money,
				Exp = exp, Piece = piece, Item = item, Count = count, Time = Now });

		static Placed At(Player p, F f, string pos = "item_index_x_y") => p.Placed.FirstOrDefault(o => o.Pos == I(f, pos) && o.Id == U(f, "item_template_id"));

		/// <summary>Tickets to finish a timer now, as MapObject.GetEndTimeTicket rounds them.</summary>
		static int EndTicket(int tickets, Placed o, long now) => o.End <= 0 ? 0 : (int)(tickets * Math.Clamp((o.Start + o.End - now) / (double)o.End, 0, 1) + 0.999999);

		/// <summary>Places an item as the client does: under construction when it has a build time, else built (shops start selling).</summary>
		static void Place(Player p, uint id, int pos, int way, long t, bool charge)
		{
			int[] it = Item(id);
			if (charge) Pay(p, it[1], it[0]);
			var o = new Placed { Id = id, Pos = pos, Way = way, Status = 2, Start = t };
			if (it[3] > 0) { o.Status = 1; o.End = it[3]; }
			else { p.Exp += it[2]; if (Kind(id) == 0x120000) o.End = it[6]; }
			p.Placed.Add(o);
		}

		static void Built(Placed o, long t) { o.Status = 2; o.Start = t; o.End = Kind(o.Id) == 0x120000 ? Item(o.Id)[6] : 0; o.Seed = 0; o.Dead = 0; }

		static void SetDecoration(Player p, uint house, uint decoration)
		{
			foreach (var o in p.Placed.Where(o => o.Id == house)) o.Deco = decoration;
		}

		Player Target(F f) => Players.TryGetValue(U(f, "target_player_id"), out Player t) ? t : throw new Fail(ServerResultCode.ERR_PLAYER_GET);

		IEnumerable<object[]> OtherPlayers(Player p, F f) =>
			new[] { L(ServerClassCode.roc_player_list, Players.Values.Where(x => x != p && x.Created).OrderBy(x => Guid.NewGuid()).Take(I(f, "count") > 0 ? I(f, "count") : 10).Select(x => R(x.Id))) };

		static Rule Do(Action<Player, F> change) => (p, f) => { change(p, f); return Info(p); };

		Dictionary<string, Rule> Rules()
		{
			var r = new Dictionary<string, Rule>();
			// account and the game-data load
			r["create_player_info"] = Do((p, f) =>
			{
				p.Name = S(f, "player_name"); p.Created = true;
				var inviter = Players.Values.FirstOrDefault(x => x != p && x.InviteCode == S(f, "invite_code"));
				if (inviter != null && p.InvitedBy == 0) { p.InvitedBy = inviter.Id; Give(inviter, 9, p, ticket: 1); Give(p, 10, inviter, ticket: 1); }
			});
			r["add_tutorial_count"] = Do((p, f) => p.Tutorial++);
			r["get_player_info"] = (p, f) => Info(p);
			r["get_town_info"] = (p, f) => new[] { TownInfo(p) };
			r["get_decoration_list"] = (p, f) => new[] { L(ServerClassCode.roc_decoration_list, p.Decorations.Select(d => R(d))) };
			r["get_house_list"] = (p, f) => new[] { Houses(p) };
			r["get_object_list"] = (p, f) => new[] { Objects(p) };
			r["get_planter_list"] = (p, f) => new[] { Planters(p) };
			r["get_puzzle_list"] = (p, f) => new[] { Puzzles(p) };
			r["get_shop_list"] = (p, f) => new[] { Shops(p) };
			r["get_quest_list"] = (p, f) => new[] { L(ServerClassCode.roc_quest_list, p.Quests.Select(q => R(q.Key, q.Value[0], q.Value[1]))) };
			r["get_total_info"] = (p, f) => new[] { E(ServerClassCode.roc_total_info, p.Total.Cast<object>().ToArray()) };
			r["get_harvest_list"] = (p, f) => new[] { L(ServerClassCode.roc_picture_book_list, p.Harvested.Select(h => R(h.Key, h.Value))) };
			r["get_friend_tap_player_list"] = (p, f) => new[] { L(ServerClassCode.roc_friend_tap_player_list, p.TappedBy) };
			r["get_back_object_list"] = (p, f) => new[] { L(ServerClassCode.roc_back_object_list, p.Back.Where(b => b.Value > 0).Select(b => R(b.Key, b.Value))) };
			r["get_gacha_list"] = (p, f) => new[] { L(ServerClassCode.roc_gacha_list, p.Gachas.Select(g => R(g))) };
			r["get_gacha_play_list"] = (p, f) => new[] { L(ServerClassCode.roc_gacha_play_list, p.GachaPlays) };
			r["get_server_time"] = (p, f) => new[] { E(ServerClassCode.roc_server_time, Now) };
			r["get_maintenance"] = (p, f) => new[] { E(ServerClassCode.roc_maintenance_info, Maintenance ? (ulong)Now : 0UL, Maintenance ? (ulong)Now + 3600 : 0UL) };
			r["get_invite_info"] = (p, f) => new[] { E(ServerClassCode.roc_invite_info, p.InviteCode, p.InviteFlag) };
			r["get_player_info_gid_uuid"] = (p, f) => new[] { PlayerInfo(Players.Values.FirstOrDefault(x => x.Udid == mismatchKey) ?? new Player()), PlayerInfo(Mismatch ?? new Player()) };
			r["use_gid"] = (p, f) => { Mismatch = null; return new object[0][]; };
			r["use_uuid"] = (p, f) => { foreach (var x in Players.Values.Where(x => x.Udid == mismatchKey)) x.Udid = ""; Mismatch.Udid = mismatchKey; Mismatch = null; return new object[0][]; };
			r["update_device_token_android"] = Do((p, f) => p.DeviceToken = S(f, "device_token"));
			// presents
			r["get_present_list"] = (p, f) => new[] { L(ServerClassCode.roc_present_list, p.Presents.Select(PresentRow)) };
			Present Take(Player p, F f) { var x = p.Presents.FirstOrDefault(y => y.Index == I(f, "item_index")) ?? throw new Fail(ServerResultCode.ERR_PRESENT_GET); p.Presents.Remove(x); return x; }
			r["receive_present"] = Do((p, f) => { var x = Take(p, f); Gain(p, x.Money, x.Ticket, x.Exp, x.Piece); });
			r["receive_present_object"] = Do((p, f) => { Take(p, f); Place(p, U(f, "item_template_id"), I(f, "item_index_x_y"), I(f, "way"), Now, false); });
			r["start_up_present"] = Do((p, f) => { if (p.Used.Add("code:" + S(f, "present_code"))) Give(p, 7, null, ticket: 1); });
			r["review_android"] = Do((p, f) => { if (p.ReviewAndroid == 0) Give(p, 1, null, ticket: 2); p.ReviewAndroid = 1; });
			// placing, moving, storing
			r["buy_object"] = r["payment_object"] = Do((p, f) => { Place(p, U(f, "item_template_id"), I(f, "item_index_x_y"), I(f, "way"), T(f), true); p.Total[0]++; });
			r["end_set_object"] = Do((p, f) => { var o = At(p, f); if (o != null && o.Status == 1) { p.Exp += Item(o.Id)[2]; Built(o, T(f)); } });
			r["payment_end_set_object"] = Do((p, f) => { var o = At(p, f); if (o != null) { Pay(p, 0, EndTicket(Item(o.Id)[4], o, T(f))); o.End = T(f) - o.Start; } });
			r["move_object"] = Do((p, f) => { var o = At(p, f, "old_item_index_x_y"); if (o != null) { o.Pos = I(f, "new_item_index_x_y"); o.Way = I(f, "way"); p.Total[1]++; } });
			r["delete_object"] = Do((p, f) => p.Placed.Remove(At(p, f)));
			r["push_object"] = Do((p, f) => { var o = At(p, f); if (o != null && p.Placed.Remove(o)) p.Back[o.Id] = p.Back.GetValueOrDefault(o.Id) + 1; });
			r["pop_object"] = Do((p, f) =>
			{
				uint id = U(f, "item_template_id");
				if (p.Back.GetValueOrDefault(id) <= 0) return;
				p.Back[id]--;
				var o = new Placed { Id = id, Pos = I(f, "item_index_x_y"), Way = I(f, "way") };
				Built(o, T(f));
				p.Placed.Add(o);
			});
			// flowers
			Rule sow(bool tickets) => Do((p, f) =>
			{
				var o = At(p, f); var seed = Row("tm_seed_info", U(f, "seed_id"));
				if (o == null || seed == null) return;
				Pay(p, tickets ? 0 : Col(seed, 3), tickets ? Col(seed, 2) : 0);
				if (I(f, "exchange_flag") == 1) p.TicketPiece = Math.Max(0, p.TicketPiece - 1);
				o.Status = 3; o.Seed = U(f, "seed_id"); o.Start = T(f); o.End = Col(seed, 4) / (I(f, "exchange_flag") == 1 ? 2 : 1); o.Dead = Col(seed, 5);
			});
			r["buy_seed"] = sow(false);
			r["payment_seed"] = sow(true);
			r["harvest_flower"] = Do((p, f) =>
			{
				var o = At(p, f); if (o == null) return;
				var seed = Row("tm_seed_info", o.Seed);
				Gain(p, Col(seed, 7), 0, Col(seed, 8));
				p.Harvested[o.Seed] = p.Harvested.GetValueOrDefault(o.Seed) + 1;
				foreach (var q in p.Quests.Where(q => Col(Row("tm_quest_list", q.Key), 11) is 6 or 15)) q.Value[1]++;
				Built(o, T(f));
			});
			r["payment_harvest_flower"] = Do((p, f) => { var o = At(p, f); if (o != null) { Pay(p, 0, EndTicket(Col(Row("tm_seed_info", o.Seed), 6), o, T(f))); o.End = T(f) - o.Start; } });
			r["dump_dead_flower"] = Do((p, f) => { var o = At(p, f); if (o != null) { Built(o, T(f)); p.Total[5]++; } });
			// shops
			r["receive_proceeds"] = Do((p, f) =>
			{
				var o = At(p, f); if (o == null) return;
				int[] it = Item(o.Id);
				Gain(p, it[8], 0, it[9]);
				p.Total[2]++; p.Total[3] += it[8];
				o.Start = T(f); o.End = it[6];
			});
			r["payment_receive_proceeds"] = Do((p, f) => { var o = At(p, f); if (o != null) { Pay(p, 0, EndTicket(Item(o.Id)[7], o, T(f))); o.End = T(f) - o.Start; } });
			Rule rankUp(bool tickets) => Do((p, f) =>
			{
				var o = At(p, f); var row = o == null ? null : Row("tm_shop_levelup_info", o.Id);
				if (row == null) return;
				Pay(p, tickets ? 0 : Col(row, 3), tickets ? Col(row, 2) : 0);
				o.Id = (uint)Col(row, 4);
				if (Item(o.Id)[3] > 0) { o.Status = 1; o.Start = T(f); o.End = Item(o.Id)[3]; }
			});
			r["lvup_shop"] = rankUp(false);
			r["payment_lvup_shop"] = rankUp(true);
			// roofs
			Rule roof(int priceCol) => Do((p, f) =>
			{
				uint d = U(f, "decoration_id"); var row = Row("tm_decoration_info", d);
				Pay(p, priceCol == 3 ? Col(row, 3) : 0, priceCol == 2 ? Col(row, 2) : 0);
				if (priceCol >= 0 && !p.Decorations.Contains(d)) p.Decorations.Add(d);
				SetDecoration(p, U(f, "item_template_id"), d);
			});
			r["buy_decoration"] = roof(3);
			r["payment_decoration"] = roof(2);
			r["change_decoration"] = roof(-1);
			// coins, gacha, quests, level, town size, tap bonuses
			r["payment_change"] = Do((p, f) => { var row = Row("tm_change_money_list", U(f, "item_template_id")); Pay(p, 0, Col(row, 4)); Gain(p, Col(row, 5), 0, 0); });
			Rule gacha(bool tickets) => (p, f) =>
			{
				uint g = U(f, "gacha_id");
				var row = Row("tm_gacha_list", g) ?? throw new Fail(ServerResultCode.ERR_GACHA_GET);
				bool first = !p.Gachas.Contains(g);
				Pay(p, tickets ? 0 : Col(row, 5), !tickets ? 0 : first && I(f, "first_payment_flag") == 1 && Col(row, 4) > 0 ? Col(row, 4) : Col(row, 3));
				var items = Tables["tm_gacha_item_list"].Where(x => Col(x, 0) == g).ToArray();
				var it = items[Random.Shared.Next(items.Length)];
				uint item = (uint)Col(it, 3);
				if (item != 0) { p.Back[item] = p.Back.GetValueOrDefault(item) + Col(it, 4); p.Exp += Item(item)[2] * Col(it, 4); }
				Gain(p, Col(it, 6), Col(it, 5), Col(it, 7), Col(it, 8));
				if (first) p.Gachas.Add(g);
				if (!p.GachaPlays.Any(x => (uint)x[0] == g && (short)x[1] == Col(it, 1))) p.GachaPlays.Add(R(g, (short)Col(it, 1)));
				return new[] { E(ServerClassCode.roc_get_gacha_info, g, (short)Col(it, 1), Col(it, 3), (short)Col(it, 4), Col(it, 6), Col(it, 5), Col(it, 8), Col(it, 7)),
					E(ServerClassCode.roc_ticket_info, (int)p.Tickets, 0), PlayerInfo(p) };
			};
			r["buy_gacha"] = gacha(false);
			r["payment_gacha"] = gacha(true);
			r["quest_clear"] = Do((p, f) =>
			{
				if (!p.Quests.TryGetValue(U(f, "quest_id"), out int[] q) || q[0] == 2) return;
				q[0] = 2;
				var row = Row("tm_quest_list", U(f, "quest_id"));
				Gain(p, Col(row, 6), Col(row, 5), Col(row, 7));
			});
			r["lvup_town"] = (p, f) =>
			{
				var row = Row("tm_town_levelup_info", p.Level + 1);
				if (row != null)
				{
					p.Level++;
					p.Exp = Math.Max(p.Exp, LevelExp(p.Level));
					Gain(p, Col(row, 4), Col(row, 3), 0);
					foreach (var u in Tables["tm_unlock_trigger_info"].Where(u => Col(u, 1) == 0 && Col(u, 2) == p.Level && (Col(u, 0) & 0xF00000) == 0x300000))
						if (!p.Quests.ContainsKey((uint)Col(u, 0))) p.Quests[(uint)Col(u, 0)] = new[] { 1, 0 };
				}
				return new[] { PlayerInfo(p), TownInfo(p) };
			};
			Rule size(bool start) => (p, f) =>
			{
				int w = I(f, "size_flag");
				var row = Row("tm_town_sizeup_info", w) ?? throw new Fail(ServerResultCode.ERR_TOWN_GET);
				if (start) { Pay(p, Col(row, 2), 0); p.SizeupPos = w; p.SizeupStart = T(f); p.SizeupEnd = T(f) + Col(row, 4); }
				else { p.SizeupFlag |= 1u << (w - 1); p.SizeupPos = 0; }
				return new[] { PlayerInfo(p), TownInfo(p) };
			};
			r["buy_sizeup_town"] = size(true);
			r["end_sizeup_town"] = size(false);
			r["character_tap_bonus"] = Do((p, f) => { var row = Row("tm_character_tap_bonus_info", I(f, "bonus_id")); Gain(p, Col(row, 3), 0, Col(row, 4)); p.Total[4] += Col(row, 3); });
			r["friend_tap_bonus"] = Do((p, f) =>
			{
				var t = Target(f); var row = Row("tm_friend_tap_bonus_info", I(f, "item_template_id"));
				Gain(p, Col(row, 3), Col(row, 5), Col(row, 4), Col(row, 6));
				if (Col(row, 5) > 0 || Col(row, 6) > 0) p.LastFriendTapTime = Now;
				p.Total[6]++; p.Total[7] += Col(row, 3);
				p.TapDay[t.Id] = Day(Now);
				t.TappedBy.Add(R(p.Id, p.Name, Col(row, 6), (int)Now));
			});
			// friends
			r["get_friend_player_info"] = (p, f) => { var t = Target(f); return new[] { E(ServerClassCode.roc_friend_player_info, t.Id, t.Name, t.Level,
				p.SentDay.GetValueOrDefault(t.Id) == Day(Now) ? 1 : 0, p.TapDay.GetValueOrDefault(t.Id) == Day(Now) ? 1 : 0) }; };
			r["get_friend_town_info"] = (p, f) => new[] { TownInfo(Target(f)) };
			r["get_friend_house_list"] = (p, f) => new[] { Houses(Target(f)) };
			r["get_friend_object_list"] = (p, f) => new[] { Objects(Target(f)) };
			r["get_friend_planter_list"] = (p, f) => new[] { Planters(Target(f)) };
			r["get_friend_puzzle_list"] = (p, f) => new[] { Puzzles(Target(f)) };
			r["get_friend_shop_list"] = (p, f) => new[] { Shops(Target(f)) };
			r["get_random_player_id"] = OtherPlayers;
			Rule send(bool tickets) => Do((p, f) =>
			{
				var t = Target(f); var row = Row("tm_friend_shop_list", U(f, "item_template_id"));
				Pay(p, tickets ? 0 : Col(row, 4), tickets ? Col(row, 3) : 0);
				Give(t, 5, p, ticket: Col(row, 5), money: Col(row, 6), exp: Col(row, 7));
				p.SentDay[t.Id] = Day(Now); p.Total[8]++;
			});
			r["buy_friend_present"] = send(false);
			r["payment_friend_present"] = send(true);
			r["register_twitter"] = Do((p, f) =>
			{
				if (Players.Values.Any(x => x != p && x.Sns.GetValueOrDefault("twitter") == S(f, "twitter_id"))) throw new Fail(ServerResultCode.ERROR_TWFB_OTHER_REGISTER);
				p.Sns["twitter"] = S(f, "twitter_id");
			});
			r["update_twitter"] = Do((p, f) => { foreach (var x in Players.Values.Where(x => x.Sns.GetValueOrDefault("twitter") == S(f, "twitter_id"))) x.Sns.Remove("twitter"); p.Sns["twitter"] = S(f, "twitter_id"); });
			r["select_twitter_player_list"] = (p, f) =>
			{
				var ids = S(f, "twitter_ids").Split(',');
				var rows = Players.Values.Where(x => x.Sns.ContainsKey("twitter") && ids.Contains(x.Sns["twitter"])).Select(x => R(x.Id, x.Sns["twitter"])).ToList();
				if (rows.Count == 0) throw new Fail(ServerResultCode.ERROR_TWFB_NO_REGISTER);
				return new[] { L(ServerClassCode.roc_tw_fb_player_list, rows) };
			};
			// SNS share bonuses
			r["get_tweet_time_text"] = (p, f) => new[] { E(ServerClassCode.roc_tweet_info, p.Name + " - town level " + p.Level) };
			r["tweet_time_bonus"] = Do((p, f) => { if (p.TweetDay != Day(Now)) { p.TweetDay = Day(Now); Give(p, 12, null, piece: 1); } });
			r["line_time_bonus"] = Do((p, f) => { if (p.LineDay != Day(Now)) { p.LineDay = Day(Now); Give(p, 16, null, piece: 1); } });
			r["tweet_lv_bonus"] = Do((p, f) => { p.LastTweetLv = I(f, "town_lv"); Give(p, 13, null, money: 100); });
			r["line_lv_bonus"] = Do((p, f) => { p.LastLineLv = I(f, "town_lv"); Give(p, 17, null, money: 100); });
			// ticket purchase: tickets only for a receipt this server handed out, once
			r["get_android_shop_list"] = (p, f) => new[] { L(ServerClassCode.roc_android_shop_list, AndroidShop) };
			r["android_payment_start"] = (p, f) =>
			{
				string id = "R" + p.Id + "-" + (p.Receipts.Count + 1);
				p.Receipts[id] = U(f, "item_template_id");
				return new[] { E(ServerClassCode.roc_payment_android_start, id) };
			};
			r["android_payment_end"] = (p, f) =>
			{
				string id = S(f, "talrora_receipt_id");
				if (!p.Receipts.TryGetValue(id, out uint item)) throw new Fail(ServerResultCode.ERROR_ANDROID_CHECK_RECEIPT);
				if (!p.Used.Add("receipt:" + id)) throw new Fail(ServerResultCode.ERROR_ANDROID_TICKET_END);
				int add = AndroidShop.Where(x => (uint)x[0] == item).Select(x => (int)(uint)x[2]).FirstOrDefault();
				p.Tickets += add;
				return new[] { E(ServerClassCode.roc_ticket_info, (int)p.Tickets, add), PlayerInfo(p) };
			};
			return r;
		}
	}
}
