/*
 * Holds the gacha prize rows. It finds one row by gacha_id and Index, or collects all rows of a
 * gacha_id.
 */
using UnityEngine;
using System.Collections.Generic;
using MsgPack;
namespace Talrora.Net
{
	public class tm_gacha_item_list : IMsgPack {
		public tm_gacha_item_list_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_gacha_item_list_list>( obj );
		}

		/// <summary>
		/// Both keys must match. The first matching row in array order is returned, or null when
		/// none matches.
		/// </summary>
		public tm_gacha_item_list_list Get( uint gacha_id, short index ){
			foreach ( tm_gacha_item_list_list item in items )
			{
				if ( gacha_id == item.gacha_id && index == item.Index )
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Keeps the table's order and returns an empty array, not null, when no row has that
		/// gacha_id.
		/// </summary>
		public tm_gacha_item_list_list[] Gets( uint gacha_id ){
			List<tm_gacha_item_list_list> resultItems = new List<tm_gacha_item_list_list>();
			foreach ( tm_gacha_item_list_list item in items )
			{
				if ( gacha_id == item.gacha_id )
				{
					resultItems.Add( item );
				}
			}
			return resultItems.ToArray();
		}
	}
}
