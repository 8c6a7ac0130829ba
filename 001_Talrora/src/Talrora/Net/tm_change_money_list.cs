/*
 * Parses a whole table as rows, with no class code at position 0.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_change_money_list : IMsgPack {
		public tm_change_money_list_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_change_money_list_list>( obj );
		}
	}
}
