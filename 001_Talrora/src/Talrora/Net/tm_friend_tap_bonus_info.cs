/*
 * Holds the friend tap-bonus rows. It finds a row by bonus_id, or draws one at random with each
 * row's rate as its weight, from either the daily or the normal rows.
 */
using UnityEngine;
using System.Collections.Generic;
using MsgPack;
namespace Talrora.Net
{
	public class tm_friend_tap_bonus_info : IMsgPack {
		public tm_friend_tap_bonus_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_friend_tap_bonus_info_list>( obj );
		}

		/// <summary>
		/// This is a linear scan: the first row with a matching bonus_id wins, and null means no
		/// match.
		/// </summary>
		public tm_friend_tap_bonus_info_list GetFromId( int id ){
			foreach ( tm_friend_tap_bonus_info_list item in items )
			{
				if ( id == item.bonus_id )
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Draws from the daily pool (daily_flag != 0) or the normal pool, with rate as the weight.
		/// </summary>
		public tm_friend_tap_bonus_info_list GetRandom( bool isDaily ){
			List<tm_friend_tap_bonus_info_list> pool = new List<tm_friend_tap_bonus_info_list>();
			int total = 0;
			foreach ( tm_friend_tap_bonus_info_list item in items )
			{
				// A row is skipped when its daily flag differs from isDaily. A row whose rate is
				// zero or negative is also skipped, so it can never be drawn.
				if ( ( item.daily_flag != 0 ) != isDaily || item.rate <= 0 ) continue;
				pool.Add( item );
				total += item.rate;
			}
			// With no eligible row, or a zero total, null is returned without consuming a random
			// number.
			if ( total <= 0 ) return null;
			// Unity's integer Random.Range excludes the maximum, so r lies in 0 to total-1.
			int r = Random.Range( 0, total );
			foreach ( tm_friend_tap_bonus_info_list item in pool )
			{
				// Walks the pool, subtracting each rate from r. Example: with rates 3 and 1, total
				// is 4. An r of 0 to 2 picks the first row. An r of 3 becomes 0 after subtracting
				// 3, and 0 < 1 picks the second row.
				if ( r < item.rate ) return item;
				r -= item.rate;
			}
			return null;
		}
	}
}
