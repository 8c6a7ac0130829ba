/*
 * A list of shop level-up rows parsed from a MessagePack array.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_shop_levelup_info : IMsgPack {
		public tm_shop_levelup_info_list[] items;
		
		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_shop_levelup_info_list>( obj );
		}
	}
}
