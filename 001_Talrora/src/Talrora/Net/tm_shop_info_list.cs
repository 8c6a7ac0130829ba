/*
 * One shop item row, filled from a 22-value MessagePack array.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_shop_info_list : IMsgPack
	{
		public int item_template_id;
		public int area_type;
		public int map_type;
		public int reserved_x;
		public int reserved_y;
		public int payment;
		public int price;
		public int sell_flag;
		public int back_flag;
		public int set_max;
		public int set_exp;
		public int set_time;
		public int end_payment;
		public int next_item_template_id;
		public int way_type;
		public int pretty_type;
		public int pretty_value;
		public int get_time;
		public int get_now_payment;
		public int get_ticket;
		public int get_money;
		public int get_exp;
		
		/// <summary>
		/// Indices 0 to 16 follow the same order as tm_puzzle_info_list.Parse, and indices 17 to 21
		/// add get_time, get_now_payment, get_ticket, get_money and get_exp. Because every value is
		/// read by position, the array must have at least 22 entries in exactly this order.
		/// Otherwise fields are misassigned, or an IndexOutOfRangeException is thrown after the
		/// earlier fields are already written.
		/// </summary>
		public void Parse (object[]obj)
		{
			item_template_id = System.Convert.ToInt32 (obj [0]);
			area_type = System.Convert.ToInt32 (obj [1]);
			map_type = System.Convert.ToInt32 (obj [2]);
			reserved_x = System.Convert.ToInt32 (obj [3]);
			reserved_y = System.Convert.ToInt32 (obj [4]);
			payment = System.Convert.ToInt32 (obj [5]);
			price = System.Convert.ToInt32 (obj [6]);
			sell_flag = System.Convert.ToInt32 (obj [7]);
			back_flag = System.Convert.ToInt32 (obj [8]);
			set_max = System.Convert.ToInt32 (obj [9]);
			set_exp = System.Convert.ToInt32 (obj [10]);
			set_time = System.Convert.ToInt32 (obj [11]);
			end_payment = System.Convert.ToInt32 (obj [12]);
			next_item_template_id = System.Convert.ToInt32 (obj [13]);
			way_type = System.Convert.ToInt32 (obj [14]);
			pretty_type = System.Convert.ToInt32 (obj [15]);
			pretty_value = System.Convert.ToInt32 (obj [16]);
			get_time = System.Convert.ToInt32 (obj [17]);
			get_now_payment = System.Convert.ToInt32 (obj [18]);
			get_ticket = System.Convert.ToInt32 (obj [19]);
			get_money = System.Convert.ToInt32 (obj [20]);
			get_exp = System.Convert.ToInt32 (obj [21]);
		}
	}
}
