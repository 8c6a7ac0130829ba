/*
 * Decodes a class code and a list of presents, each read from twelve positions: sender, reward
 * amounts, item, comment id and time.
 */
using System;
using System.Text;

namespace Talrora.Net
{
	public class roc_present_list : IMsgPack
	{
		public int class_code;
		public present_info[] roc_present_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_present_info = MsgPackHelper.ParseArrayList<present_info>( obj[1] as object[] );
		}
	}

	public class present_info : IMsgPack
	{
		public int item_index;
		public int type;
		public uint target_player_id;
		public string target_name;
		public short get_ticket;
		public short get_money;
		public short get_exp;
		public int get_ticket_piece;
		public uint get_item_template_id;
		public short get_item_count;
		public int comment_id;
		public int get_time;

		public void Parse( object[] obj )
		{
			this.item_index = Convert.ToInt32( obj[0] );
			// ServerDefine.PRESENT_*
			this.type = Convert.ToInt32( obj[1] );
			this.target_player_id = Convert.ToUInt32( obj[2] );
			// The sender name arrives as UTF-8 bytes; a non-byte[] element turns into null and
			// GetString throws.
			this.target_name = Encoding.UTF8.GetString( obj[3] as byte[] );
			// get_ticket, get_money, get_exp and get_item_count are Int16, so they throw outside
			// -32768 to 32767, while get_ticket_piece takes any int.
			this.get_ticket = Convert.ToInt16( obj[4] );
			this.get_money = Convert.ToInt16( obj[5] );
			this.get_exp = Convert.ToInt16( obj[6] );
			this.get_ticket_piece = Convert.ToInt32( obj[7] );
			this.get_item_template_id = Convert.ToUInt32( obj[8] );
			this.get_item_count = Convert.ToInt16( obj[9] );
			this.comment_id = Convert.ToInt32( obj[10] );
			this.get_time = Convert.ToInt32( obj[11] );
		}
	}
}
