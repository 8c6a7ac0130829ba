// The game-server stand-in's downloads: filelist.dat per kind, the item template tables and placeholder bundles.
// Ids follow the ranges of ServerDefine: object 0x100000 (airship 0x108000), planter 0x110000, shop 0x120000,
// puzzle 0x130000, house 0x140000, roof decoration 0x150000, seed 0x200000, quest 0x300000/0x320000, character 0x600000.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		const int Never = 2000000000;

		/// <summary>Each table's rows, every row in the column order of its row class's Parse.</summary>
		public static readonly Dictionary<string, object[][]> Tables = new Dictionary<string, object[][]>
		{
			// character_id, kind (0 Kitty, 1 NaviCat, 2 Guest), pretty_type, pretty_value
			["tm_character_list"] = new[] { R(0x600000, 0, 0, 0), R(0x600001, 1, 0, 0), R(0x600002, 2, 1, 10) },
			// comment_id, character_id, pretty_type, pretty_min, pretty_max
			["tm_comment_list"] = new[] { R(0x700000, 0x600002, 1, 0, 9999) },
			// item_template_id, character_id, payment, price, next_item_template_id, pretty_type, pretty_value
			["tm_decoration_info"] = new[] { R(0x150000, 0x600002, 0, 0, 0, 1, 5), R(0x150001, 0x600002, 0, 300, 0, 1, 10), R(0x150002, 0x600002, 2, 0, 0, 1, 20) },
			// item_template_id, area_type, map_type, payment, price, sell_flag, back_flag, set_max, set_exp, set_time, next, way_type, pretty_type, pretty_value, character_id
			["tm_house_info"] = new[] { R(0x140000, 0x44, 0, 0, 0, 0, 0, 1, 10, 0, 0, 0, 1, 10, 0x600002), R(0x140001, 0x44, 0, 0, 2000, 1, 0, 1, 30, 60, 0, 0, 1, 20, 0x600002) },
			["tm_ng_word_part_text"] = new[] { R("badword") },
			["tm_ng_word_text"] = new[] { R("admin") },
			// item_template_id, shop_tag, draw_flag, view_priority, new_arrived, payment, price
			["tm_npc_shop_list"] = new[] { R(0x140001, 4, 1, 1, 1, 0, 2000), R(0x120000, 2, 1, 2, 0, 0, 100), R(0x100000, 0, 1, 3, 0, 0, 30),
				R(0x100001, 0, 1, 4, 1, 1, 0), R(0x130000, 3, 1, 5, 0, 0, 10), R(0x110000, 1, 1, 6, 0, 0, 50), R(0x150001, 5, 1, 7, 0, 0, 300),
				R(0x150002, 5, 1, 8, 1, 2, 0), R(0x200000, 6, 1, 9, 0, 0, 10), R(0x200001, 6, 1, 10, 1, 1, 0) },
			// item_template_id, area_type, map_type, payment, price, sell_flag, back_flag, set_max, set_exp, set_time, end_payment, next, way_type, pretty_type, pretty_value
			["tm_object_info"] = new[] { R(0x100000, 0x11, 1, 0, 30, 1, 0, 999, 1, 0, 0, 0, 1, 3, 1), R(0x100001, 0x11, 1, 1, 0, 1, 0, 999, 2, 0, 0, 0, 0, 3, 3),
				R(0x108000, 0x33, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0) },
			// item_template_id, area_type, map_type, payment, price, sell_flag, back_flag, set_max, set_exp, set_time, next, way_type, pretty_type, pretty_value
			["tm_planter_info"] = new[] { R(0x110000, 0x22, 0, 0, 50, 1, 0, 10, 2, 0, 0, 0, 5, 2) },
			// item_template_id, area_type, map_type, reserved_x, reserved_y, payment, price, sell_flag, back_flag, set_max, set_exp, set_time, end_payment, next, way_type, pretty_type, pretty_value
			["tm_puzzle_info"] = new[] { R(0x130000, 0x11, 2, 0, 0, 0, 10, 1, 0, 999, 1, 0, 0, 0, 0, 4, 1) },
			// item_template_id, type, payment, price, grow_time, dead_time, get_now_payment, get_money, get_exp
			["tm_seed_info"] = new[] { R(0x200000, 0, 0, 10, 30, 3600, 1, 30, 50), R(0x200001, 0, 1, 0, 120, 7200, 2, 200, 10) },
			// as tm_puzzle_info, then get_time, get_now_payment, get_ticket, get_money, get_exp
			["tm_shop_info"] = new[] { R(0x120000, 0x22, 0, 0, 0, 0, 100, 1, 0, 5, 5, 10, 1, 0x120001, 0, 2, 5, 60, 1, 0, 50, 5),
				R(0x120001, 0x22, 0, 0, 0, 0, 200, 1, 0, 5, 10, 10, 1, 0, 0, 2, 10, 60, 2, 0, 120, 10) },
			// item_template_id, unlock_lv, payment, price, next_item_template_id
			["tm_shop_levelup_info"] = new[] { R(0x120000, 1, 0, 200, 0x120001) },
			// lv, exp, town_size, add_ticket, add_money, add_item_template_id_0..2, add_count_0..2
			["tm_town_levelup_info"] = new[] { R(1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0), R(2, 50, 0, 1, 200, 0, 0, 0, 0, 0, 0), R(3, 150, 1, 1, 300, 0, 0, 0, 0, 0, 0),
				R(4, 300, 1, 2, 500, 0, 0, 0, 0, 0, 0), R(5, 500, 2, 3, 1000, 0, 0, 0, 0, 0, 0) },
			// size (world), payment, price, unlock_lv, set_time, end_payment
			["tm_town_sizeup_info"] = new[] { R(1, 0, 1000, 2, 60, 3), R(2, 0, 5000, 4, 300, 5) },
			// item_template_id, unlock_type (0 = town level), unlock_value
			["tm_unlock_trigger_info"] = new[] { R(0x140000, 0, 1), R(0x120000, 0, 1), R(0x100000, 0, 1), R(0x110000, 0, 1), R(0x130000, 0, 2),
				R(0x150001, 0, 2), R(0x140001, 0, 3), R(0x200001, 0, 3), R(0x320001, 0, 2) },
			// quest_id, quest_level, quest_type (0 main, 1 normal), text_type, draw_flag, get_ticket, get_money, get_exp, get_ticket_piece, get_item, get_item_count, clear_type, value_0..5
			["tm_quest_list"] = new[] { R(0x300000, 1, 0, 0, 1, 1, 100, 10, 0, 0, 0, 15, 0x200000, 1, 0, 0, 0, 0), R(0x320000, 1, 1, 0, 1, 0, 50, 5, 0, 0, 0, 0, 0x100000, 1, 0, 0, 0, 0),
				R(0x320001, 2, 1, 0, 1, 1, 0, 10, 0, 0, 0, 9, 100, 0, 0, 0, 0, 0) },
			// bonus_id, bonus_type, rate, get_money, get_exp
			["tm_character_tap_bonus_info"] = new[] { R(1, 0, 70, 10, 1), R(2, 0, 30, 30, 2) },
			// item_template_id, draw_flag, view_priority, payment, price, send_ticket, send_money, send_exp
			["tm_friend_shop_list"] = new[] { R(0x800001, 1, 1, 0, 100, 0, 50, 0), R(0x800002, 1, 2, 1, 0, 1, 0, 0) },
			// bonus_id, daily_flag, rate, get_money, get_exp, get_ticket, get_ticket_piece
			["tm_friend_tap_bonus_info"] = new[] { R(11, 1, 100, 0, 5, 0, 1), R(12, 0, 100, 20, 2, 0, 0) },
			// item_template_id, draw_flag, view_priority, new_arrived, payment, money
			["tm_change_money_list"] = new[] { R(0x910000, 1, 1, 0, 1, 1000), R(0x910001, 1, 2, 1, 5, 6000) },
			// Id, draw_flag, view_priority, payment, first_payment, price, start_time, end_time
			["tm_gacha_list"] = new[] { R(1, 1, 1, 0, 0, 300, 0, Never), R(2, 1, 2, 3, 1, 0, 0, Never) },
			// gacha_id, Index, rarity, get_item, get_item_count, get_ticket, get_money, get_exp, get_ticket_piece
			["tm_gacha_item_list"] = new[] { R(1, 1, 1, 0x100000, 1, 0, 0, 0, 0), R(1, 2, 1, 0, 0, 0, 200, 0, 0), R(1, 3, 2, 0x130000, 3, 0, 0, 5, 0),
				R(2, 1, 1, 0x100001, 1, 0, 0, 0, 0), R(2, 2, 2, 0x140001, 1, 0, 0, 0, 0), R(2, 3, 1, 0, 0, 0, 0, 0, 2) },
		};

		static object[] R(params object[] row) => row;

		/// <summary>The row of a table whose first column is id (the first column that matches when several do).</summary>
		public static object[] Row(string table, long id) => Tables[table].FirstOrDefault(r => Convert.ToInt64(r[0]) == id);

		static int Col(object[] row, int i) => row == null || i < 0 ? 0 : Convert.ToInt32(row[i]);

		/// <summary>A placeable's costs and timings, read from its table: payment, price, set_exp, set_time, end_payment, next,
		/// and for shops get_time, get_now_payment, get_money, get_exp.</summary>
		public static int[] Item(uint id)
		{
			string table; int[] cols;
			switch (id & 0xFF0000)
			{
				case 0x110000: table = "tm_planter_info"; cols = new[] { 3, 4, 8, 9, -1, 10 }; break;
				case 0x120000: table = "tm_shop_info"; cols = new[] { 5, 6, 10, 11, 12, 13, 17, 18, 20, 21 }; break;
				case 0x130000: table = "tm_puzzle_info"; cols = new[] { 5, 6, 10, 11, 12, 13 }; break;
				case 0x140000: table = "tm_house_info"; cols = new[] { 3, 4, 8, 9, -1, 10 }; break;
				default: table = "tm_object_info"; cols = new[] { 3, 4, 8, 9, 10, 11 }; break;
			}
			var row = Row(table, id);
			var v = new int[10];
			for (int i = 0; i < cols.Length; i++) v[i] = Col(row, cols[i]);
			return v;
		}

		/// <summary>Names of the files a kind lists in its filelist.dat.</summary>
		static IEnumerable<string> FileNames(string kind)
		{
			IEnumerable<string> names;
			IEnumerable<long> Ids(string t) => Tables[t].Select(r => Convert.ToInt64(r[0]));
			switch (kind)
			{
				case "item": return Tables.Keys.Select(t => t + ".dat");
				case "chara": names = Ids("tm_character_list").Select(i => i.ToString("x8")); break;
				case "localize": names = new[] { "Localization" }; break;
				case "gacha": names = new[] { "GachaThumbnail" }.Concat(Ids("tm_gacha_list").Select(i => i.ToString("X8"))); break;
				case "map":
					var placed = new[] { "tm_house_info", "tm_object_info", "tm_planter_info", "tm_puzzle_info", "tm_shop_info" }.SelectMany(Ids).ToList();
					names = new[] { "bg00", "bg01", "bg02", "Thm_Building_Atlas", "Thm_Gardening_Atlas", "Thm_RoofDeco_Atlas", "0011tane", "0011me", "0011kare", "bld00" }
						.Concat(placed.SelectMany(i => new[] { i.ToString("X8"), i.ToString("X8") + "_R", (i & 0xFFFFFFF0).ToString("X8") + "_0" }))
						// 0x151001: the default roof of house 0x140001 (MapObject.GetRoofDefaultID)
						.Concat(Ids("tm_decoration_info").Concat(new long[] { 0x151001 }).Select(i => (i & 0xFFFF0FFF).ToString("X8")))
						.Concat(Ids("tm_seed_info").Select(i => i.ToString("X8")));
					break;
				default: return new string[0];
			}
			return names.Distinct().Select(n => n + ".dat");
		}

		/// <summary>A template table as TemplateDataManager reads it: flag byte 154^1, then zlib(MsgPack(rows)) XOR 154.</summary>
		static byte[] TemplateFile(string table)
		{
			byte[] data = Ionic.Zlib.ZlibStream.CompressBuffer(new MsgPack.BoxingPacker().Pack(Tables[table]));
			var file = new byte[data.Length + 1];
			file[0] = 154 ^ 1;
			for (int i = 0; i < data.Length; i++) file[i + 1] = (byte)(data[i] ^ 154);
			return file;
		}

		static byte[] FileBytes(string kind, string name) =>
			kind == "item" ? TemplateFile(name.Substring(0, name.Length - 4)) : Encoding.UTF8.GetBytes("placeholder bundle " + kind + "/" + name);

		/// <summary>"kind/version/001/filelist.dat" (JSON name -> size) or "kind/version/001/name".</summary>
		byte[] DownloadFile(string path)
		{
			string[] parts = path.Split('/');
			if (parts.Length != 4) return null;
			string kind = parts[0], name = parts[3];
			var names = FileNames(kind).ToList();
			if (name == "filelist.dat")
				return Encoding.UTF8.GetBytes("{" + string.Join(",", names.Select(n => "\"" + n + "\":" + FileBytes(kind, n).Length)) + "}");
			return names.Contains(name) ? FileBytes(kind, name) : null;
		}
	}
}
