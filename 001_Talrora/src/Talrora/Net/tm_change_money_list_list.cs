/*
 * One row of that table: six ints read in order, from item template id through view priority and
 * flags to payment and money, with the id signed here.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_change_money_list_list : IMsgPack {
		public int item_template_id;
		public int draw_flag;
		public int view_priority;
		public int new_arrived;
		public int payment;
		public int money;

		public void Parse( object[] obj ){
			item_template_id = System.Convert.ToInt32( obj[ 0 ] );
			draw_flag = System.Convert.ToInt32( obj[ 1 ] );
			view_priority = System.Convert.ToInt32( obj[ 2 ] );
			new_arrived = System.Convert.ToInt32( obj[ 3 ] );
			payment = System.Convert.ToInt32( obj[ 4 ] );
			money = System.Convert.ToInt32( obj[ 5 ] );
		}
	}
}
