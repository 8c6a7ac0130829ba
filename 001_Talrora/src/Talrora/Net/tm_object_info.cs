/*
 * Holds the object table as tm_object_info_list rows built by MsgPackHelper.ParseArrayList.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_object_info : IMsgPack {
		public tm_object_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_object_info_list>( obj );
		}
	}
}
