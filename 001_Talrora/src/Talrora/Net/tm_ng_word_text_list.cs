/*
 * One word row. Parse decodes element 0, which must be a byte array, as UTF-8.
 */
using UnityEngine;
using MsgPack;
namespace Talrora.Net
{
	public class tm_ng_word_text_list : IMsgPack {
		public string ng_word;

		public void Parse( object[] obj ){
			ng_word = System.Text.Encoding.UTF8.GetString( obj[ 0 ] as byte[] );
		}
	}
}
