/*
 * One town size-up row, filled from a six-value MessagePack array.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_town_sizeup_info_list : IMsgPack {
		public int size;
		public int payment;
		public int price;
		public int unlock_lv;
		public int set_time;
		public int end_payment;

		/// <summary>
		/// Indices 0 to 5 map to size, payment, price, unlock_lv, set_time and end_payment, in that
		/// order.
		/// </summary>
		public void Parse( object[] obj ){
			size = System.Convert.ToInt32( obj[ 0 ] );
			payment = System.Convert.ToInt32( obj[ 1 ] );
			price = System.Convert.ToInt32( obj[ 2 ] );
			unlock_lv = System.Convert.ToInt32( obj[ 3 ] );
			set_time = System.Convert.ToInt32( obj[ 4 ] );
			end_payment = System.Convert.ToInt32( obj[ 5 ] );
		}
		
	}
}
