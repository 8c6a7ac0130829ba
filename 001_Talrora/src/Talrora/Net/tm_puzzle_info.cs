/*
 * Holds the puzzle table as tm_puzzle_info_list rows built by MsgPackHelper.ParseArrayList.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_puzzle_info : IMsgPack {
		public tm_puzzle_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_puzzle_info_list>( obj );
		}
	}
}
