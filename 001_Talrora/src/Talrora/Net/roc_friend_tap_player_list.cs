/*
 * Decodes a class code and a list of friend taps, each with target, name, ticket pieces and send
 * time; GetLastSendTime then scans the parsed entries.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_friend_tap_player_list : IMsgPack
	{
		public int class_code;
		public friend_tap_player_info[] roc_friend_tap_player_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_friend_tap_player_info = MsgPackHelper.ParseArrayList<friend_tap_player_info>( obj[1] as object[] );
		}

		/// <summary>
		/// Newest send_time in the list, 0 when it is empty.
		/// </summary>
		public int GetLastSendTime()
		{
			// Starting at 0 means zero or negative send times never win: times 5, 12 and 9 give
			// 12, while -3 alone gives 0. Calling this before Parse throws, since the array is
			// still null.
			int last = 0;
			foreach ( friend_tap_player_info info in roc_friend_tap_player_info )
			{
				if ( last < info.send_time )
				{
					last = info.send_time;
				}
			}
			return last;
		}
	}

	public class friend_tap_player_info : IMsgPack
	{
		public uint target_player_id;
		public string target_name;
		public int get_ticket_piece;
		public int send_time;

		public void Parse( object[] obj )
		{
			this.target_player_id = Convert.ToUInt32( obj[0] );
			this.target_name = Encoding.UTF8.GetString( obj[1] as byte[] );
			this.get_ticket_piece = Convert.ToInt32( obj[2] );
			this.send_time = Convert.ToInt32( obj[3] );
		}
	}
}
