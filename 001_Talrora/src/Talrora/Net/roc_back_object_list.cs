/*
 * Decodes a response holding a class code and a list of item template ids with counts, each entry
 * parsed by back_object_info from its own nested array.
 */
using System;

namespace Talrora.Net
{
	public class roc_back_object_list : IMsgPack
	{
		public int class_code;
		public back_object_info[] roc_back_object_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_back_object_info = MsgPackHelper.ParseArrayList<back_object_info>( obj[1] as object[] );
		}
	}

	public class back_object_info : IMsgPack
	{
		public uint item_template_id;
		public int count;

		public void Parse( object[] obj )
		{
			this.item_template_id = Convert.ToUInt32( obj[0] );
			this.count = Convert.ToInt32( obj[1] );
		}
	}
}
