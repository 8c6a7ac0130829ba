/*
 * Decodes a class code and the list of shops, whose entries use the same six-field layout and
 * types as object_info in roc_object_list.
 */
using System;

namespace Talrora.Net
{
	public class roc_shop_list : IMsgPack
	{
		public int class_code;
		public shop_info[] roc_shop_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_shop_info = MsgPackHelper.ParseArrayList<shop_info>( obj[1] as object[] );
		}
	}

	public class shop_info : IMsgPack
	{
		public uint item_template_id;
		public int item_index_x_y;
		public int way_type;
		public int status;
		public long start_time;
		public long end_time;

		public void Parse( object[] obj )
		{
			this.item_template_id = Convert.ToUInt32( obj[0] );
			this.item_index_x_y = Convert.ToInt32( obj[1] );
			this.way_type = Convert.ToInt32( obj[2] );
			// Positions past 5 are ignored; an array with fewer than six elements throws
			// IndexOutOfRangeException.
			this.status = Convert.ToInt32( obj[3] );
			this.start_time = Convert.ToInt64( obj[4] );
			this.end_time = Convert.ToInt64( obj[5] );
		}
	}
}
