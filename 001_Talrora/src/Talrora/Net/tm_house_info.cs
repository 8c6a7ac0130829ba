/*
 * Holds the house table as tm_house_info_list rows built by MsgPackHelper.ParseArrayList.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_house_info : IMsgPack {
		public tm_house_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_house_info_list>( obj );
		}
	}
}
