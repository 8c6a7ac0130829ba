/*
 * Parses the character table rows, then answers lookups by linear scan over them in table order.
 */
using UnityEngine;
using System.Collections.Generic;
using MsgPack;
namespace Talrora.Net
{
	public class tm_character_list : IMsgPack {
		public tm_character_list_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_character_list_list>( obj );
		}

		public tm_character_list_list GetFromID( int id ){
			foreach ( tm_character_list_list item in items )
			{
				// First match wins, so with duplicate ids later rows are never returned; no match
				// gives null.
				if ( id == item.Id )
				{
					return item;
				}
			}
			return null;
		}

		public List<tm_character_list_list> GetItems( CharacterKind kind ){
			// A new list each call, in table order; empty when no row has that kind.
			List<tm_character_list_list> resultItems = new List<tm_character_list_list>();
			foreach ( tm_character_list_list item in items )
			{
				if ( item.Kind == kind )
				{
					resultItems.Add( item );
				}
			}
			return resultItems;
		}
	}
}
