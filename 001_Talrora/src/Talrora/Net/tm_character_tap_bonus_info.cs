/*
 * Parses tap bonus rows, finds one by bonus_id, or draws a weighted random normal row.
 */
using UnityEngine;
using System.Collections.Generic;
using MsgPack;
namespace Talrora.Net
{
	public class tm_character_tap_bonus_info : IMsgPack {
		public tm_character_tap_bonus_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_character_tap_bonus_info_list>( obj );
		}

		public tm_character_tap_bonus_info_list Get( int id ){
			foreach ( tm_character_tap_bonus_info_list item in items )
			{
				if ( id == item.bonus_id )
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// bonus_type 0 (normal) rows, one drawn with rate as its weight; null when none has a rate.
		/// </summary>
		public tm_character_tap_bonus_info_list GetBonusNormal(){
			List<tm_character_tap_bonus_info_list> pool = new List<tm_character_tap_bonus_info_list>();
			int total = 0;
			foreach ( tm_character_tap_bonus_info_list item in items )
			{
				if ( item.bonus_type != 0 || item.rate <= 0 ) continue;
				pool.Add( item );
				total += item.rate;
			}
			if ( total <= 0 ) return null;
			// Unity's integer Random.Range excludes the upper bound, so r runs from 0 to total-1.
			int r = Random.Range( 0, total );
			foreach ( tm_character_tap_bonus_info_list item in pool )
			{
				// Walking the pool subtracts each rate: rates 3 and 7 give total 10; r=5 skips the
				// first (5 is not below 3, r becomes 2) and picks the second.
				if ( r < item.rate ) return item;
				r -= item.rate;
			}
			return null;
		}
	}
}
