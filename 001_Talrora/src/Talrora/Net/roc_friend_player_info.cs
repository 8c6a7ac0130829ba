/*
 * Decodes one friend's record from a fixed six-element array; the name arrives as UTF-8 bytes, and
 * the two flags stay ints rather than bools.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_friend_player_info : IMsgPack
	{
		public int class_code;
		public uint player_id;
		public string player_name;
		public int town_level;
		public int is_send_present;
		public int is_tap;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.player_id = Convert.ToUInt32( obj[1] );
			this.player_name = Encoding.UTF8.GetString( obj[2] as byte[] );
			this.town_level = Convert.ToInt32( obj[3] );
			this.is_send_present = Convert.ToInt32( obj[4] );
			this.is_tap = Convert.ToInt32( obj[5] );
		}
	}
}
