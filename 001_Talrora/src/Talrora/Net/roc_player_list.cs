/*
 * Decodes a class code and a list of player ids; each nested array carries only an unsigned id at
 * position 0.
 */
using System;

namespace Talrora.Net
{
	public class roc_player_list : IMsgPack
	{
		public int class_code;
		public player_simple_info[] roc_player_simple_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_player_simple_info = MsgPackHelper.ParseArrayList<player_simple_info>( obj[1] as object[] );
		}
	}

	public class player_simple_info : IMsgPack
	{
		public uint player_id;

		public void Parse( object[] obj )
		{
			this.player_id = Convert.ToUInt32( obj[0] );
		}
	}
}
