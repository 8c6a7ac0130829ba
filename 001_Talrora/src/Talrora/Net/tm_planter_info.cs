/*
 * Holds the planter table as tm_planter_info_list rows built by MsgPackHelper.ParseArrayList.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_planter_info : IMsgPack {
		public tm_planter_info_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_planter_info_list>( obj );
		}
	}
}
