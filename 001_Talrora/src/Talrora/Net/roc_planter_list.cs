/*
 * Decodes a class code and a list of planters; each entry shares its first four fields with
 * object_info, then reads seed_id before three long times.
 */
using System;

namespace Talrora.Net
{
	public class roc_planter_list : IMsgPack
	{
		public int class_code;
		public planter_info[] roc_planter_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_planter_info = MsgPackHelper.ParseArrayList<planter_info>( obj[1] as object[] );
		}
	}

	public class planter_info : IMsgPack
	{
		public uint item_template_id;
		public int item_index_x_y;
		public int way_type;
		public int status;
		public uint seed_id;
		public long start_time;
		public long end_time;
		public long dead_time;

		public void Parse( object[] obj )
		{
			this.item_template_id = Convert.ToUInt32( obj[0] );
			this.item_index_x_y = Convert.ToInt32( obj[1] );
			this.way_type = Convert.ToInt32( obj[2] );
			this.status = Convert.ToInt32( obj[3] );
			// Unlike object_info, position 4 here is the seed, so start_time sits at 5 and a shift
			// in the server's order would misread every later field.
			this.seed_id = Convert.ToUInt32( obj[4] );
			this.start_time = Convert.ToInt64( obj[5] );
			// end_time counts from start_time, dead_time from the end.
			this.end_time = Convert.ToInt64( obj[6] );
			this.dead_time = Convert.ToInt64( obj[7] );
		}
	}
}
