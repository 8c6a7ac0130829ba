/*
 * A list of quest rows, parsed from a MessagePack array, with lookup by quest id.
 */
using UnityEngine;

using MsgPack;

namespace Talrora.Net
{
	public class tm_quest_list : IMsgPack {
		public tm_quest_list_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_quest_list_list>( obj );
		}
		
		/// <summary>
		/// This is a linear scan that returns the first row whose quest_id matches, or null. Parse
		/// must run first so that items is set.
		/// </summary>
		public tm_quest_list_list Get( int id ){
			foreach ( tm_quest_list_list item in items )
			{
				if ( id == item.quest_id )
				{
					return item;
				}
			}
			return null;
		}
	}
}
