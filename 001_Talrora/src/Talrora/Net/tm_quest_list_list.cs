/*
 * One quest row, filled from an 18-value MessagePack array, with a check on its quest type.
 */
using UnityEngine;
using MsgPack;

namespace Talrora.Net
{
	public class tm_quest_list_list : IMsgPack {
		public int quest_id;
		public int quest_level;
		public int quest_type;
		public int text_type;
		public int draw_flag;
		public int get_ticket;
		public int get_money;
		public int get_exp;
		public int get_ticket_piece;
		public int get_item;
		public int get_item_count;
		public int clear_type;
		public int value_0;
		public int value_1;
		public int value_2;
		public int value_3;
		public int value_4;
		public int value_5;

		/// <summary>
		/// Values are taken by position from indices 0 to 17 and converted to int. A reorder on the
		/// sending side would shift every later field, and an array with fewer than 18 entries
		/// throws partway through.
		/// </summary>
		public void Parse( object[] obj ){
			quest_id = System.Convert.ToInt32( obj[ 0 ] );
			quest_level = System.Convert.ToInt32( obj[ 1 ] );
			quest_type = System.Convert.ToInt32( obj[ 2 ] );
			text_type = System.Convert.ToInt32( obj[ 3 ] );
			draw_flag = System.Convert.ToInt32( obj[ 4 ] );
			get_ticket = System.Convert.ToInt32( obj[ 5 ] );
			get_money = System.Convert.ToInt32( obj[ 6 ] );
			get_exp = System.Convert.ToInt32( obj[ 7 ] );
			get_ticket_piece = System.Convert.ToInt32( obj[ 8 ] );
			get_item = System.Convert.ToInt32( obj[ 9 ] );
			get_item_count = System.Convert.ToInt32( obj[ 10 ] );
			clear_type = System.Convert.ToInt32( obj[ 11 ] );
			value_0 = System.Convert.ToInt32( obj[ 12 ] );
			value_1 = System.Convert.ToInt32( obj[ 13 ] );
			value_2 = System.Convert.ToInt32( obj[ 14 ] );
			value_3 = System.Convert.ToInt32( obj[ 15 ] );
			value_4 = System.Convert.ToInt32( obj[ 16 ] );
			value_5 = System.Convert.ToInt32( obj[ 17 ] );
		}

		/// <summary>
		/// This compares quest_type with the integer value of the given ServerDefine member. For
		/// example, a member whose value is 3 matches only rows with quest_type 3.
		/// </summary>
		public bool IsType(ServerDefine questType) {
			return quest_type == (int)questType ? true : false;
		}
	}
}
