/*
 * Decodes a class code and the server time, widened to a 64-bit long.
 */
using System;

namespace Talrora.Net
{
	public class roc_server_time : IMsgPack
	{
		public int class_code;
		public long server_time;

		public void Parse( object[] obj )
		{
			this.class_code = Convert.ToInt32( obj[0] );
			this.server_time = Convert.ToInt64( obj[1] );
		}
	}
}
