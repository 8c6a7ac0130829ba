/*
 * One row of the character tap-bonus table. Parse reads the five ints by position: element 0 goes
 * to bonus_id, and element 4 goes to get_exp.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_character_tap_bonus_info_list : IMsgPack {
		public int bonus_id;
		public int bonus_type;
		public int rate;
		public int get_money;
		public int get_exp;

		/// <summary>
		/// An array shorter than five elements throws IndexOutOfRangeException, and a null element
		/// becomes 0.
		/// </summary>
		public void Parse( object[] obj ){
			bonus_id = System.Convert.ToInt32( obj[ 0 ] );
			bonus_type = System.Convert.ToInt32( obj[ 1 ] );
			rate = System.Convert.ToInt32( obj[ 2 ] );
			get_money = System.Convert.ToInt32( obj[ 3 ] );
			get_exp = System.Convert.ToInt32( obj[ 4 ] );
		}
	}
}
