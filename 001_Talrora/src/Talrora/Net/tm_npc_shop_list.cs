/*
 * Holds the NPC shop rows and finds one by its item template id.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_npc_shop_list : IMsgPack {
		public tm_npc_shop_list_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_npc_shop_list_list>( obj );
		}

		/// <summary>
		/// Returns the first row in array order whose item_template_id equals id, or null when none
		/// matches.
		/// </summary>
		public tm_npc_shop_list_list Get( int id ){
			foreach ( tm_npc_shop_list_list item in items )
			{
				if ( id == item.item_template_id )
				{
					return item;
				}
			}
			return null;
		}
	}
}
