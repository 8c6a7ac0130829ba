/*
 * Unlock trigger rows parsed from a MessagePack array. They can be searched by item template id or
 * by town level. An item may have several rows, so both single and multiple lookups are provided.
 */
using UnityEngine;
using System.Collections.Generic;
using MsgPack;

namespace Talrora.Net
{
	public class tm_unlock_trigger_info : IMsgPack
	{
		public tm_unlock_trigger_info_list[] items;
		
		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_unlock_trigger_info_list>( obj );
		}
		/// <summary>
		/// This returns only the first row for the id, or null. Use GetsFromID when an item can
		/// have more than one trigger.
		/// </summary>
		public tm_unlock_trigger_info_list GetFromID (int id)
		{
			foreach (tm_unlock_trigger_info_list item in items) {
				if (item.itemID == id) {
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// This collects every row whose itemID matches, in table order. If nothing matches, it
		/// returns an empty array, not null.
		/// </summary>
		public tm_unlock_trigger_info_list[] GetsFromID (int id)
		{
			List<tm_unlock_trigger_info_list> resultItems = new List<tm_unlock_trigger_info_list>();
			foreach (tm_unlock_trigger_info_list item in items) {
				if (item.itemID == id) {
					resultItems.Add( item );
				}
			}
			return resultItems.ToArray();
		}
		/// <summary>
		/// 街レベルでアンロック対象のものを抜きます
		/// </summary>
		/// <param name="level">Level.</param>
		public tm_unlock_trigger_info_list[] GetUnlockTownLevelItems( short level )
		{
			List<tm_unlock_trigger_info_list> resultItems = new List<tm_unlock_trigger_info_list>();
			foreach (tm_unlock_trigger_info_list item in items) {
				// A row is kept only if its unlock_type equals the integer value of
				// ServerDefine.PLAYER_INVALID_ID and its unlock_value equals the level exactly.
				// Rows for lower levels are left out.
				if (!item.IsType(ServerDefine.PLAYER_INVALID_ID)) continue;
				if (item.unlock_value != level) continue;
				resultItems.Add( item );;
			}
			return resultItems.ToArray();
		}
	}
}
