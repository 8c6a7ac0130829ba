/*
 * One NPC shop row of seven ints, read by position from elements 0 to 6 of the received array.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_npc_shop_list_list : IMsgPack {
		public int item_template_id;
		/// <summary>
		/// The numbers are named in tm_npc_shop_list_shop_tag, and the values in that enum skip 1.
		/// </summary>
		public int shop_tag;
		/// <summary>
		/// Compared with tm_npc_shop_list_draw_flag, where 0 is VIEW_OFF.
		/// </summary>
		public int draw_flag;
		public int view_priority;
		public int new_arrived;
		public int payment;
		public int price;

		public void Parse( object[] obj ){
			item_template_id = System.Convert.ToInt32( obj[ 0 ] );
			shop_tag = System.Convert.ToInt32( obj[ 1 ] );
			draw_flag = System.Convert.ToInt32( obj[ 2 ] );
			view_priority = System.Convert.ToInt32( obj[ 3 ] );
			new_arrived = System.Convert.ToInt32( obj[ 4 ] );
			payment = System.Convert.ToInt32( obj[ 5 ] );
			price = System.Convert.ToInt32( obj[ 6 ] );
		}
	}
}
