/*
 * A list of town size-up rows parsed from a MessagePack array.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_town_sizeup_info : IMsgPack {
		public tm_town_sizeup_info_list[] items;
		
		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_town_sizeup_info_list>( obj );
		}
	}
	
}
