/*
 * A list of shop item rows, parsed from a MessagePack array, with lookup by item template id.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_shop_info : IMsgPack {
		public tm_shop_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_shop_info_list>( obj );
		}

		/// <summary>
		/// This returns the first row whose item_template_id equals id, or null.
		/// </summary>
		public tm_shop_info_list Get( int id ){
			foreach ( tm_shop_info_list item in items )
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
