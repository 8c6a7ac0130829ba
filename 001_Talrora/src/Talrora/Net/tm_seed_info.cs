/*
 * A list of seed rows, parsed from a MessagePack array, with lookup by item template id.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_seed_info : IMsgPack {
		public tm_seed_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_seed_info_list>( obj );
		}
		/// <summary>
		/// This returns the first row whose itemID matches, or null if none does.
		/// </summary>
		public tm_seed_info_list GetFromID (int id)
		{
			foreach (tm_seed_info_list item in items) {
				if (item.itemID == id) {
					return item;
				}
			}
			return null;
		}
		
	}
}
