/*
 * One house row of fifteen ints. Parse reads them from a positional array in declaration order,
 * elements 0 to 14.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_house_info_list : IMsgPack {
		public int item_template_id;
		public int area_type;
		public int map_type;
		public int payment;
		public int price;
		public int sell_flag;
		public int back_flag;
		public int set_max;
		public int set_exp;
		public int set_time;
		public int next_item_template_id;
		public int way_type;
		public int pretty_type;
		public int pretty_value;
		public int character_id;

		/// <summary>
		/// The first fourteen columns line up with tm_planter_info_list, with character_id added as
		/// element 14. tm_object_info_list has end_payment at element 10, which moves the next four
		/// columns up by one. Adding or moving a column here changes every later index.
		/// </summary>
		public void Parse( object[] obj ){
			item_template_id = System.Convert.ToInt32( obj[ 0 ] );
			area_type = System.Convert.ToInt32( obj[ 1 ] );
			map_type = System.Convert.ToInt32( obj[ 2 ] );
			payment = System.Convert.ToInt32( obj[ 3 ] );
			price = System.Convert.ToInt32( obj[ 4 ] );
			sell_flag = System.Convert.ToInt32( obj[ 5 ] );
			back_flag = System.Convert.ToInt32( obj[ 6 ] );
			set_max = System.Convert.ToInt32( obj[ 7 ] );
			set_exp = System.Convert.ToInt32( obj[ 8 ] );
			set_time = System.Convert.ToInt32( obj[ 9 ] );
			next_item_template_id = System.Convert.ToInt32( obj[ 10 ] );
			way_type = System.Convert.ToInt32( obj[ 11 ] );
			pretty_type = System.Convert.ToInt32( obj[ 12 ] );
			pretty_value = System.Convert.ToInt32( obj[ 13 ] );
			character_id = System.Convert.ToInt32( obj[ 14 ] );
		}
	}
}
