/*
 * Holds the decoration rows parsed by MsgPackHelper.ParseArrayList and looks them up by template
 * id.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_decoration_info : IMsgPack {
		public tm_decoration_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_decoration_info_list>( obj );
		}

		/// <summary>
		/// Scans in array order and returns the first row whose item_template_id matches, or null.
		/// Parse must have run first.
		/// </summary>
		public tm_decoration_info_list GetFromId( int id ){
			foreach ( tm_decoration_info_list item in items )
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
