using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	/// <summary>
	/// One friend-shop row of eight ints. Parse fills them in declaration order from elements 0 to
	/// 7 of the received array.
	/// </summary>
	public class tm_friend_shop_list_list : IMsgPack {
		public int item_template_id;
		public int draw_flag;
		public int view_priority;
		public int payment;
		public int price;
		public int send_ticket;
		public int send_money;
		public int send_exp;

		/// <summary>
		/// Every element passes through Convert.ToInt32. A value outside the int range throws
		/// OverflowException, and a missing element throws IndexOutOfRangeException.
		/// </summary>
		public void Parse( object[] obj ){
			item_template_id = System.Convert.ToInt32( obj[ 0 ] );
			draw_flag = System.Convert.ToInt32( obj[ 1 ] );
			view_priority = System.Convert.ToInt32( obj[ 2 ] );
			payment = System.Convert.ToInt32( obj[ 3 ] );
			price = System.Convert.ToInt32( obj[ 4 ] );
			send_ticket = System.Convert.ToInt32( obj[ 5 ] );
			send_money = System.Convert.ToInt32( obj[ 6 ] );
			send_exp = System.Convert.ToInt32( obj[ 7 ] );
		}
	}
}
