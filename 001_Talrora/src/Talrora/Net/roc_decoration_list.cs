/*
 * Decodes a class code followed by a list of decorations, each nested array supplying only an
 * unsigned item template id at position 0.
 */
using System;

namespace Talrora.Net
{
	public class roc_decoration_list : IMsgPack
	{
		public int class_code;
		public decoration_info[] roc_decoration_info;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.roc_decoration_info = MsgPackHelper.ParseArrayList<decoration_info>( obj[1] as object[] );
		}
	}

	public class decoration_info : IMsgPack
	{
		public uint item_template_id;

		public void Parse( object[] obj )
		{
			this.item_template_id = Convert.ToUInt32( obj[0] );
		}
	}
}
