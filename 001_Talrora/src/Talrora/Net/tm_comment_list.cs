/*
 * Holds the comment table as tm_comment_list_list rows, which Parse builds through
 * MsgPackHelper.ParseArrayList.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_comment_list : IMsgPack {
		public tm_comment_list_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_comment_list_list>( obj );
		}
	}
}
