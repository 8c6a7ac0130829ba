/*
 * Decodes a class code and a list pairing each player id with an account id string, the latter
 * sent as UTF-8 bytes at position 1.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_tw_fb_player_list : IMsgPack
	{
		public int class_code;
		public tw_fb_player_info[] roc_tw_fb_player_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_tw_fb_player_info = MsgPackHelper.ParseArrayList<tw_fb_player_info>( obj[1] as object[] );
		}
	}

	public class tw_fb_player_info : IMsgPack
	{
		public uint player_id;
		public string account_id;

		public void Parse( object[] obj )
		{
			this.player_id = Convert.ToUInt32( obj[0] );
			this.account_id = Encoding.UTF8.GetString( obj[1] as byte[] );
		}
	}
}
