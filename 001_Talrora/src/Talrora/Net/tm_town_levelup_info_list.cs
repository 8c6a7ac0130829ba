/*
 * One town level row, filled from an 11-value MessagePack array.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_town_levelup_info_list : IMsgPack
	{
		public int lv;
		public int exp;
		public int town_size;
		public int add_ticket;
		public int add_money;
		public int add_item_template_id_0;
		public int add_item_template_id_1;
		public int add_item_template_id_2;
		public int add_count_0;
		public int add_count_1;
		public int add_count_2;

		/// <summary>
		/// lv, exp, town_size, add_ticket and add_money come from indices 0 to 4. The three
		/// add_item_template_id values come from indices 5 to 7, and the three add_count values
		/// come from indices 8 to 10. The order must match the sending side exactly.
		/// </summary>
		public void Parse (object[] obj)
		{
			lv = System.Convert.ToInt32 (obj [0]);
			exp = System.Convert.ToInt32 (obj [1]);
			town_size = System.Convert.ToInt32 (obj [2]);
			add_ticket = System.Convert.ToInt32 (obj [3]);
			add_money = System.Convert.ToInt32 (obj [4]);
			add_item_template_id_0 = System.Convert.ToInt32 (obj [5]);
			add_item_template_id_1 = System.Convert.ToInt32 (obj [6]);
			add_item_template_id_2 = System.Convert.ToInt32 (obj [7]);
			add_count_0 = System.Convert.ToInt32 (obj [8]);
			add_count_1 = System.Convert.ToInt32 (obj [9]);
			add_count_2 = System.Convert.ToInt32 (obj [10]);

		}
	}
}
