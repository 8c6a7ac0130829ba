/*
 * Holds the word table as tm_ng_word_text_list rows built by MsgPackHelper.ParseArrayList.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_ng_word_text : IMsgPack {
		public tm_ng_word_text_list[] items;

		public void Parse( object[] obj ){
			items = MsgPackHelper.ParseArrayList<tm_ng_word_text_list>( obj );
		}
	}
}
