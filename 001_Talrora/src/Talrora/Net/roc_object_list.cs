/*
 * Decodes a class code and the list of placed objects, each with template id, item_index_x_y,
 * way_type, status and start and end times.
 */
using System;

namespace Talrora.Net
{
	public class roc_object_list : IMsgPack
	{
		public int class_code;
		public object_info[] roc_object_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_object_info = MsgPackHelper.ParseArrayList<object_info>( obj[1] as object[] );
		}
	}

	public class object_info : IMsgPack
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
			// world << 24 | x << 12 | y
			this.item_index_x_y = Convert.ToInt32( obj[1] );
			this.way_type = Convert.ToInt32( obj[2] );
			this.status = Convert.ToInt32( obj[3] );
			// Both times are read as 64-bit longs; shop_info reads the same six fields in the same
			// order.
			this.start_time = Convert.ToInt64( obj[4] );
			// A duration counted from start_time.
			this.end_time = Convert.ToInt64( obj[5] );
		}
	}
}
