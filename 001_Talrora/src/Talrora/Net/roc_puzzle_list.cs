/*
 * Decodes a class code and a list of puzzles holding only the first three placed-item fields:
 * template id, item_index_x_y and way_type, in that order.
 */
using System;

namespace Talrora.Net
{
	public class roc_puzzle_list : IMsgPack
	{
		public int class_code;
		public puzzle_info[] roc_puzzle_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_puzzle_info = MsgPackHelper.ParseArrayList<puzzle_info>( obj[1] as object[] );
		}
	}

	public class puzzle_info : IMsgPack
	{
		public uint item_template_id;
		public int item_index_x_y;
		public int way_type;

		public void Parse( object[] obj )
		{
			this.item_template_id = Convert.ToUInt32( obj[0] );
			this.item_index_x_y = Convert.ToInt32( obj[1] );
			this.way_type = Convert.ToInt32( obj[2] );
		}
	}
}
