/*
 * One friend tap-bonus row of seven ints, read by position from elements 0 to 6.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_friend_tap_bonus_info_list : IMsgPack {
		public int bonus_id;
		/// <summary>
		/// Any nonzero value puts the row in the daily pool of GetRandom.
		/// </summary>
		public int daily_flag;
		/// <summary>
		/// The weight in GetRandom. A value of zero or below excludes the row from every draw.
		/// </summary>
		public int rate;
		public int get_money;
		public int get_exp;
		public int get_ticket;
		public int get_ticket_piece;

		public void Parse( object[] obj ){
			bonus_id = System.Convert.ToInt32( obj[ 0 ] );
			daily_flag = System.Convert.ToInt32( obj[ 1 ] );
			rate = System.Convert.ToInt32( obj[ 2 ] );
			get_money = System.Convert.ToInt32( obj[ 3 ] );
			get_exp = System.Convert.ToInt32( obj[ 4 ] );
			get_ticket = System.Convert.ToInt32( obj[ 5 ] );
			get_ticket_piece = System.Convert.ToInt32( obj[ 6 ] );
		}
	}
}
