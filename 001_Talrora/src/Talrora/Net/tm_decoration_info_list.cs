/*
 * One decoration row of seven ints. Parse reads them by position, from item_template_id at element
 * 0 to pretty_value at element 6.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_decoration_info_list : IMsgPack {
		public int item_template_id;
		public int character_id;
		public int payment;
		public int price;
		public int next_item_template_id;
		public int pretty_type;
		public int pretty_value;

		/// <summary>
		/// character_id is element 1 here, but the last element (14) in tm_house_info_list. Every
		/// table keeps its own column order.
		/// </summary>
		public void Parse( object[] obj ){
			item_template_id = System.Convert.ToInt32( obj[ 0 ] );
			character_id = System.Convert.ToInt32( obj[ 1 ] );
			payment = System.Convert.ToInt32( obj[ 2 ] );
			price = System.Convert.ToInt32( obj[ 3 ] );
			next_item_template_id = System.Convert.ToInt32( obj[ 4 ] );
			pretty_type = System.Convert.ToInt32( obj[ 5 ] );
			pretty_value = System.Convert.ToInt32( obj[ 6 ] );
		}
	}
}
