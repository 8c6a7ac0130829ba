/*
 * One seed row, filled from a nine-value MessagePack array.
 */
using UnityEngine;

using MsgPack;

namespace Talrora.Net
{
	public class tm_seed_info_list : IMsgPack {
		public int item_template_id;
		public int type;
		public int payment;
		public int price;
		
		public int grow_time;
		public int dead_time;
		
		public int get_now_payment;
		public int get_money;
		public int get_exp;

		/// <summary>
		/// item_template_id
		/// </summary>
		/// <value>The item I.</value>
		public int itemID
		{
			// This returns item_template_id, so lookups by itemID and by item_template_id give the
			// same result.
			get{
				return item_template_id;
			}
		}

		/// <summary>
		/// Indices 0 to 8 map to the fields in declaration order. Each value goes through
		/// Convert.ToInt32, so any numeric MessagePack type is accepted.
		/// </summary>
		public void Parse( object[] obj ){
			item_template_id = System.Convert.ToInt32( obj[ 0 ] );
			type = System.Convert.ToInt32( obj[ 1 ] );
			payment = System.Convert.ToInt32( obj[ 2 ] );
			price = System.Convert.ToInt32( obj[ 3 ] );
			grow_time = System.Convert.ToInt32( obj[ 4 ] );
			dead_time = System.Convert.ToInt32( obj[ 5 ] );
			get_now_payment = System.Convert.ToInt32( obj[ 6 ] );
			get_money = System.Convert.ToInt32( obj[ 7 ] );
			get_exp = System.Convert.ToInt32( obj[ 8 ] );
		}
	}
}
