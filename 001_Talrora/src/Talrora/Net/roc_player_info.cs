/*
 * Decodes the player's profile from seventeen fixed positions: name as UTF-8 bytes, currency
 * counts unsigned, the daily flags as ints and the last_*_lv levels as shorts.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_player_info : IMsgPack
	{
		public int class_code;
		public uint player_id;
		public string player_name;
		public uint money;
		public uint total_ticket;
		public uint ticket_piece;
		public int town_level;
		public int reward_flag;
		public int is_review_ios;
		public byte is_review_android;
		public int is_tweet_today;
		public int is_feed_today;
		public int is_line_today;
		public short last_tweet_lv;
		public short last_feed_lv;
		public short last_line_lv;
		public int last_friend_tap_time;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.player_id = Convert.ToUInt32( obj[1] );
			this.player_name = Encoding.UTF8.GetString( obj[2] as byte[] );
			// money, total_ticket and ticket_piece are uint, so a negative value throws
			// OverflowException instead of wrapping.
			this.money = Convert.ToUInt32( obj[3] );
			this.total_ticket = Convert.ToUInt32( obj[4] );
			this.ticket_piece = Convert.ToUInt32( obj[5] );
			this.town_level = Convert.ToInt32( obj[6] );
			this.reward_flag = Convert.ToInt32( obj[7] );
			this.is_review_ios = Convert.ToInt32( obj[8] );
			// This flag alone is read as a byte, so anything above 255 throws where is_review_ios,
			// an int, would not.
			this.is_review_android = Convert.ToByte( obj[9] );
			this.is_tweet_today = Convert.ToInt32( obj[10] );
			this.is_feed_today = Convert.ToInt32( obj[11] );
			this.is_line_today = Convert.ToInt32( obj[12] );
			this.last_tweet_lv = Convert.ToInt16( obj[13] );
			this.last_feed_lv = Convert.ToInt16( obj[14] );
			this.last_line_lv = Convert.ToInt16( obj[15] );
			// last_friend_tap_time is an int, the same type as friend_tap_player_info.send_time.
			this.last_friend_tap_time = Convert.ToInt32( obj[16] );
		}
	}
}
