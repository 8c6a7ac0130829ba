/*
 * Holds the friend-shop table as tm_friend_shop_list_list rows built by
 * MsgPackHelper.ParseArrayList.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_friend_shop_list : IMsgPack {
		public tm_friend_shop_list_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_friend_shop_list_list>( obj );
		}
	}
}
