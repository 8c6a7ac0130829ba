/*
 * Holds the gacha table and builds the list to display: shown rows that have not yet ended,
 * ordered by view_priority.
 */
using UnityEngine;
using System.Collections.Generic;
using MeldavelMC.Unity;
using MsgPack;
namespace Talrora.Net
{
	public class tm_gacha_list : IMsgPack {
		public tm_gacha_list_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_gacha_list_list>( obj );
		}

		/// <summary>
		/// Rows with draw_flag set and not yet ended, in ascending view_priority.
		/// </summary>
		public tm_gacha_list_list[] GetDisplayItems(){
			List<tm_gacha_list_list> resultItems = new List<tm_gacha_list_list>();
			long now = MCSystem.GetUnixTimeServerTime();
			foreach ( tm_gacha_list_list item in items )
			{
				// A draw_flag of 0 (VIEW_OFF) hides the row. Any other value shows it.
				if ( item.draw_flag == (int)tm_npc_shop_list_draw_flag.VIEW_OFF ) continue;
				// Only the end is checked here, so a gacha whose start_time is still ahead is
				// listed too.
				if ( item.end_time <= now ) continue;
				resultItems.Add( item );
			}
			// Ascending view_priority. List.Sort is not stable, so rows with equal priority have
			// no fixed order.
			resultItems.Sort( ( tm_gacha_list_list a, tm_gacha_list_list b ) => a.view_priority - b.view_priority );
			return resultItems.ToArray();
		}
	}
}
